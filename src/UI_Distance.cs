/*
 * Runs the in-game distance HUD: a slider between the previous and next milestone targets, a
 * high-score marker, checkpoint labels, and two boss markers that swap once progress passes a
 * threshold. InitUI, UpdateSlider and UpdateMilestones each compute the same milestone bounds from
 * SaveData and DataManager. UpdateScoreValues sends updates either to the slider or to the
 * minigame counters, depending on the current minigame. BeginGame shows the panel and only the
 * hierarchy that matches the minigame type. Focus changes open the pause screen once the
 * first-time flow is complete.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pairs a minigame type with the object that BeginGame shows for it.
/// </summary>
[System.Serializable]
public class DistanceHieracy
{
    public MinigameType currentType;
    public GameObject hierachy;
}

public class UI_Distance : MonoBehaviour
{
    [Header("Text Hookup")]
    [SerializeField] private Text currentScoreText;
    [SerializeField] private Text highscoreText;

    [SerializeField] private Text previousCheckpointText;
    [SerializeField] private Text nextCheckpointText;

    [SerializeField] private GameObject pauseButton;

    /// <summary>
    /// Index 0 is shown before the 0.41 progress point and index 1 after it, so the array needs at
    /// least two entries.
    /// </summary>
    [SerializeField] private GameObject[] bossMarkers;

    [SerializeField] private Animator distanceProgressAnim;

    [Header("Slider")]
    [SerializeField] private Slider currentScoreSlider;
    [SerializeField] private GameObject currentScoreMarker;

    [SerializeField] private RectTransform highScoreMarker;

    [Header("Minigame Hierachies")]
    [SerializeField] private DistanceHieracy[] distanceHierachies;

    [SerializeField] private Text wavesClearedText;
    [SerializeField] private Text distanceTravelledText;

    #region Monobehaviour Functions
    private void OnEnable()
    {
        InitUI();
    }
    #endregion

    public void InitUI()
    {
        float highScore = SaveData.GetHighscore();

        int currentMilestone = (SaveData.GetCurrentMilestone() - 1);
        int currentStageValue = SaveData.GetCurrentMilestoneValue();

        // The lower bound is the previous milestone's target when that data exists. Otherwise it
        // is the saved milestone value minus 200, floored at 0. For example, a saved value of 150
        // gives 0, and 500 gives 300.
        float currentMilestoneValue = DataManager.MilestoneAvailable(currentMilestone) ? DataManager.GetMilestoneData(currentMilestone).milestoneTarget : currentStageValue - 200 <= 0 ? 0 : SaveData.GetCurrentMilestoneValue() - 200;
        // The upper bound is the current milestone's target when available, otherwise the saved
        // milestone value itself.
        float nextMilestoneValue = DataManager.MilestoneAvailable(SaveData.GetCurrentMilestone()) ? DataManager.GetMilestoneData(SaveData.GetCurrentMilestone()).milestoneTarget : SaveData.GetCurrentMilestoneValue();

        if (highScore > 0)
        {
            // This places the high score between the bounds. For example, bounds of 300 and 500
            // with a high score of 400 give an anchor of 0.5.
            float anchorPoint = (highScore - currentMilestoneValue) / (nextMilestoneValue - currentMilestoneValue);

            highScoreMarker.anchorMin = new Vector2(anchorPoint, highScoreMarker.anchorMin.y);
            highScoreMarker.anchorMax = new Vector2(anchorPoint, highScoreMarker.anchorMax.y);

            highscoreText.text = highScore + "米";
            highScoreMarker.gameObject.SetActive(true);
        }
        else
            highScoreMarker.gameObject.SetActive(false);

        bossMarkers[0].SetActive(false);
        bossMarkers[1].SetActive(false);

        previousCheckpointText.text = currentMilestoneValue + "米";
        nextCheckpointText.text = nextMilestoneValue + "米";

        currentScoreSlider.value = 0;
        currentScoreText.text = currentMilestoneValue + "米";
    }

    public void BeginGame(MinigameType _type)
    {
        PanelManager.Instance.EnableScreen(PanelID.Distance);
        bossMarkers[0].SetActive(true);
        for (int i = 0; i < distanceHierachies.Length; i++)
        {
            // Each hierarchy is active only when its type equals the started minigame, so the
            // entries for other types are turned off.
            distanceHierachies[i].hierachy.SetActive(distanceHierachies[i].currentType == _type);
        }
    }

    #region Distance Updated
    /// <summary>
    /// Updates the distance slider and text for the player's current score
    /// </summary>
    public void UpdateSlider()
    {
        float currentDistance = GameManager.Instance.CurrentScore;
        int currentMilestone = (SaveData.GetCurrentMilestone() - 1);
        int currentStageValue = SaveData.GetCurrentMilestoneValue();

        float currentMilestoneValue = DataManager.MilestoneAvailable(currentMilestone) ? DataManager.GetMilestoneData(currentMilestone).milestoneTarget : currentStageValue - 200 <= 0 ? 0 : SaveData.GetCurrentMilestoneValue() - 200;
        float nextMilestoneValue = DataManager.MilestoneAvailable(SaveData.GetCurrentMilestone()) ? DataManager.GetMilestoneData(SaveData.GetCurrentMilestone()).milestoneTarget : SaveData.GetCurrentMilestoneValue();
        // This is the fraction of the stage covered. For example, a distance of 350 between 300
        // and 500 gives 0.25.
        float value = (currentDistance - currentMilestoneValue) / (nextMilestoneValue - currentMilestoneValue);

        currentScoreSlider.value = value;
        currentScoreText.text = currentDistance + "米";

        // Hiding the marker closes this branch, so the new high score effect plays at most once
        // until InitUI shows the marker again.
        if (highScoreMarker.gameObject.activeSelf && currentDistance > SaveData.GetHighscore())
        {
            highScoreMarker.gameObject.SetActive(false);
            ShowNewHighScore();
        }

        // At 0.41 of the stage the first boss marker hands over to the second. The check on marker
        // 0 makes this one-way until UpdateMilestones swaps them back.
        if (bossMarkers[0].activeSelf && value >= 0.41f)
        {
            bossMarkers[0].SetActive(false);
            bossMarkers[1].SetActive(true);
        }
    }

    public void UpdateMilestones()
    {
        int currentMilestone = (SaveData.GetCurrentMilestone() - 1);
        int currentStageValue = SaveData.GetCurrentMilestoneValue();

        float currentMilestoneValue = DataManager.MilestoneAvailable(currentMilestone) ? DataManager.GetMilestoneData(currentMilestone).milestoneTarget : currentStageValue - 200 <= 0 ? 0 : SaveData.GetCurrentMilestoneValue() - 200;
        float nextMilestoneValue = DataManager.MilestoneAvailable(SaveData.GetCurrentMilestone()) ? DataManager.GetMilestoneData(SaveData.GetCurrentMilestone()).milestoneTarget : SaveData.GetCurrentMilestoneValue();

        previousCheckpointText.text = currentMilestoneValue + "米";
        nextCheckpointText.text = nextMilestoneValue + "米";

        distanceProgressAnim.Play("StageCleared", 0, 0f);

        AudioController.Play("UI_NewStage");

        // A new stage restores the first boss marker if the second one had been reached.
        if (bossMarkers[1].activeSelf)
        {
            bossMarkers[0].SetActive(true);
            bossMarkers[1].SetActive(false);
        }
    }
    #endregion

    /// <summary>
    /// Shows a new highscore.
    /// </summary>
    public void ShowNewHighScore()
    {
        distanceProgressAnim.Play("Highscore", 0, 0f);
        AudioController.Play("UI_HighScore");
    }

    public void UpdateScoreValues()
    {
        // Minigame types not listed here leave every display unchanged.
        switch(MinigameManager.currentMinigame)
        {
            case MinigameType.None:
                UpdateSlider();
                break;
            case MinigameType.BossBattle:
                wavesClearedText.text = MinibossManager.wavesPassed.ToString();
                Debug.Log("文本=UpdateScoreValues=" + wavesClearedText.text);
                break;
            case MinigameType.Horde:
                distanceTravelledText.text = GameManager.Instance.CurrentScore.ToString();
                Debug.Log("文本=UpdateScoreValues=" + distanceTravelledText.text);
                break;
        }

    }

    #region Pausing Game
    public void PauseGame()
    {
        if (GameManager.IsCurrentGameState(GameState.InGame, GameState.MiniBoss))
        {
            PanelManager.Instance.EnableScreen(PanelID.Pause);
            AudioController.Play("UI_Select");
        }
    }
    #endregion

    #region Debugging
    public void DebugAddCoins()
    {
        if (Debug.isDebugBuild)
            CurrencyManager.AddCurrency(100000000000);
    }
    #endregion


    #region Lifecycle Callbacks
    private void OnApplicationFocus(bool focus)
    {
        // Focus handling stays off until the first-time flow is marked complete.
        if (!SaveData.ISFTUEComplete())
            return;

        // Regaining focus calls PauseGame, which opens the pause screen only in the in-game or
        // mini-boss state. Losing focus also covers an already paused game, and it freezes time
        // first.
        if (focus)
            PauseGame();
        else if (!focus && GameManager.IsCurrentGameState(GameState.InGame, GameState.MiniBoss, GameState.Paused))
        {
            Time.timeScale = 0;
            PanelManager.Instance.EnableScreen(PanelID.Pause);
        }
    }

    #endregion

    private void Start()
    {
        // GetComponentsInChildren includes this object at index 0 and skips inactive children, so
        // the fixed index below depends on the active hierarchy order.
        Transform[] children = transform.GetComponentsInChildren<Transform>();

        for (int i = 0; i < children.Length; i++)
        {
            Debug.Log("游戏距离=" + children[i].name + "=i=" + i);

            if (children[i].name == "Panel_Coins" || children[i].name == "GameCenterButton")
            {
                children[i].gameObject.SetActive(true);
            }

            if (children[i].name == "Image_PlusCoins")
            {
                children[i].gameObject.SetActive(false);
            }
        }

        // This sets the text of the sixth transform in that order, so reordering children changes
        // which label receives it.
        children[5].GetComponent<Text>().text = "下个阶段！";

        Debug.Log("新里程碑" + children[5].GetComponent<Text>().text);

    }
}
