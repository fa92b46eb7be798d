/*
 * Runs the first-time tutorial. StartFTUE shows the first serialized panel, sets fixed child
 * texts, pauses scaled time and sets the FTUE game state. Each NextPanel call then hides the
 * current panel and shows the next one. After the last panel, FinishFTUE restores time and state
 * and saves completion. DisplayUpgradesFTUE shows the separate upgrades panel instead. It saves
 * its flag first and neither pauses time nor changes state. currentPanel is shared by both paths
 * so NextPanel knows what to hide.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class UI_FTUE : MonoBehaviour
{
    [Header("FTUE Data")]
    [SerializeField] private FTUEPanelData[] ftueData;

    [Header("Upgrades FTUE")]
    [SerializeField] private FTUEPanelData upgradesFTUE;

    [Header("Button Text")]
    [SerializeField] private Text buttonText;

    /// <summary>
    /// Position in ftueData of the panel on screen. StartFTUE sets it to 0 and NextPanel advances
    /// it; reaching ftueData.Length ends the tutorial.
    /// </summary>
    private int currentPanelIndex;
    /// <summary>
    /// The panel NextPanel hides next; set by StartFTUE, NextPanel and DisplayUpgradesFTUE.
    /// </summary>
    private FTUEPanelData currentPanel;

    // 初始化FTUE并启动第一个引导界面
    public void StartFTUE()
    {
        // Hides every tutorial panel, including the upgrades one, so only the panel enabled below
        // is visible.
        TurnOffAllPanels();

        PanelManager.Instance.EnableScreen(PanelID.FTUE);

        FTUEPanelData panelToEnable = ftueData[0];
        panelToEnable.panel.SetActive(true);
        // The array holds the panel's own transform at index 0, then its descendants depth-first,
        // so the fixed positions used below depend on the prefab hierarchy.
        Transform[] panelArray = panelToEnable.panel.transform.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < panelArray.Length; i++)
        {
            UnityEngine.Debug.Log("新玩家=StartFTUE=" + panelArray[i].name + "=i=" + i);
            if (panelArray[i].name == "Panel_Coins" || panelArray[i].name == "GameCenterButton")//显示金币和游戏中心按钮
            {
                panelArray[i].gameObject.SetActive(true);
            }
            if (panelArray[i].name == "Image_PlusCoins") {//隐藏 +金币 按钮
                panelArray[i].gameObject.SetActive(false);
            }
        }
        // Precondition: the panel has at least 26 transforms, and the positions used below carry
        // Text components; otherwise the indexing or GetComponent calls throw.
        Transform[] panelnewArray = panelArray[19].transform.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < panelnewArray.Length; i++)
        {
            UnityEngine.Debug.Log("提示内容==" + panelnewArray[i].name + "=i=" + i);
        }
        panelArray[15].gameObject.GetComponent<Text>().text = "玩法提示";//显示玩法提示文字
        panelArray[25].gameObject.GetComponent<Text>().text = "好的";
        panelnewArray[1].gameObject.GetComponent<Text>().text = "滑动以旋转手电筒";
        
        // Restarts the entry animation from normalized time 0 on layer 0.
        panelToEnable.animator.Play(panelToEnable.animToPlay, 0, 0f);

        currentPanel = panelToEnable;
        currentPanelIndex = 0;
        AnalyticsEvent.TutorialStart("gameplay");
        GameManager.Instance.SetGameState(GameState.FTUE);
        // Scaled time stays at 0 for the whole tutorial; only FinishFTUE sets it back to 1.
        Time.timeScale = 0;
    }

    public void DisplayUpgradesFTUE()
    {
        // Completion is saved when the panel is shown, not when it is dismissed.
        SaveData.SetUpgradesFTUEComplete();

        TurnOffAllPanels();

        PanelManager.Instance.EnableScreen(PanelID.FTUE);

        FTUEPanelData ftueToPlay = upgradesFTUE;
        ftueToPlay.panel.SetActive(true);
        // Inactive children are included, as in StartFTUE, so the indices below stay fixed.
        Transform[] panelArray = ftueToPlay.panel.transform.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < panelArray.Length; i++)
        {
            UnityEngine.Debug.Log("新玩家=DisplayUpgradesFTUE=" + panelArray[i].name + "=i=" + i);
            if (panelArray[i].name == "Panel_Coins" || panelArray[i].name == "GameCenterButton")
            {
                panelArray[i].gameObject.SetActive(true);
            }
            if (panelArray[i].name == "Image_PlusCoins")
            {
                panelArray[i].gameObject.SetActive(false);
            }
        }
        // These positions differ from StartFTUE because the upgrades panel has its own child
        // layout.
        panelArray[21].gameObject.SetActive(false);
        panelArray[27].gameObject.GetComponent<Text>().text = "好的";
        
        panelArray[15].gameObject.GetComponent<Text>().text = "玩法提示";

        ftueToPlay.animator.Play(ftueToPlay.animToPlay, 0, 0f);
        currentPanel = ftueToPlay;
        AnalyticsEvent.TutorialStart("upgrades");
    }

    public void NextPanel()
    {
        // Hides the panel first, so on the finishing call nothing stays on screen.
        currentPanel.panel.SetActive(false);
        currentPanelIndex++;
        // Example with 3 panels: calls move the index 0→1 and 1→2, where the button reads PLAY.
        // The third call reaches 3 and finishes.
        if (currentPanelIndex >= ftueData.Length)
        {
            FinishFTUE();
            return;
        }
        FTUEPanelData panelToPlay = ftueData[currentPanelIndex];
        panelToPlay.panel.SetActive(true);
        panelToPlay.animator.Play(panelToPlay.animToPlay, 0, 0f);
        if (currentPanelIndex == ftueData.Length - 1)
        {
            buttonText.text = "PLAY";
        }
        else
        {
            buttonText.text = "NEXT";
        }
        currentPanel = panelToPlay;
    }

    /// <summary>
    /// Undoes StartFTUE's pause and game state, then saves completion and closes the FTUE screen.
    /// </summary>
    private void FinishFTUE()
    {
        GameManager.Instance.SetGameState(GameState.InGame);
        Time.timeScale = 1;
        SaveData.SetFTUEComplete();
        AnalyticsEvent.TutorialComplete();//解说全部完毕
        PanelManager.Instance.DisableScreen(PanelID.FTUE);
    }

    /// <summary>
    /// Hides each panel in ftueData and the upgrades panel.
    /// </summary>
    public void TurnOffAllPanels()
    {
        for (int i = 0, l = ftueData.Length; i < l; i++)
        {
            ftueData[i].panel.SetActive(false);
        }
        upgradesFTUE.panel.SetActive(false);
    }
}
