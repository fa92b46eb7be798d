/*
 * Runs the main menu screen. Start plays the intro music and adjusts header elements by name. Each
 * OnEnable sets the menu game state and refreshes the coin, highscore, alert and button
 * visibility. StartGame hands over to the HUD and switches from intro to game music. The store and
 * achievements open from either the end-of-round or the main menu screen, depending on game state.
 * Update turns a back or Escape press into a queued quit prompt when no other screen or back
 * handler is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class UI_MainMenu : MonoBehaviour
{
    [Header("Achievments Alert")]
    [SerializeField] private GameObject achievementAlert;

    [Header("GameObejcts")]
    [SerializeField] private GameObject noAdsButton;
    [SerializeField] private GameObject rateUsButton;
    [SerializeField] private GameObject eventsButton;
    [SerializeField] private GameObject subscriptionButton;

    [Header("Text Hookup")]
    public Text coinText;
    [SerializeField] private Text highscoreText;
    [SerializeField] private Text offlineCoinsText;

    [Header("Start Button")]
    [SerializeField] private Button startButton;

    private bool startGamePressed = false;

	public void Start () {
        // 游戏开始之前播放背景音乐
        AudioController.Play("Music_Intro");
        UIManager.UI_Upgrades.CheckIfAnythingAffordable(CurrencyCheckType.Normal);

        // Without the true argument only active children are listed, so name matches apply to
        // active objects only.
        Transform[] panelArray = this.transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < panelArray.Length; i++)
        {
            UnityEngine.Debug.Log("GameMenuControl主页=" + panelArray[i].name + "=i=" + i);
            if (panelArray[i].name == "Panel_Coins" || panelArray[i].name == "GameCenterButton")
            {
                panelArray[i].gameObject.SetActive(true);
            }
            if (panelArray[i].name == "Btn Leaderboards")//隐藏排行榜按钮
            {
                panelArray[i].gameObject.SetActive(false);
            }
        }
    }

    private void OnEnable()
    {
        // Runs each time the menu is shown, not only once, so all displayed values are refreshed
        // here.
        UI3DBackground.Instance.ToggleVisibility(true);
        GameManager.Instance.SetGameState(GameState.Menu);
        OwlLogic.Instance.CheckIfOwlAvailable();

     
        CheckForAchievementAlert();
        SetTextValues();
        SetNoAdsButton();
        CheckForSubscription();

        if (GameManager.iOS11Device)
        {
            // The rate button shows only on flagged devices and only while the saved counter is
            // below 5.
            rateUsButton.SetActive((SaveData.GetRateButtonCounter() < 5));
        }
        else
        {
            rateUsButton.SetActive(false);
        }

        if(GameManager.eventsActive == false)
        {
            eventsButton.SetActive(false);
        }
        else
        {
            eventsButton.SetActive(false);
        }

        coinText.text = GameManager.Instance.GetCurrencyForUI(CurrencyManager.CurrentCoins);
    }

    public void CheckForSubscription()
    {
        // Always hides the subscription button.
        subscriptionButton.SetActive(false);
    }

    public void SetNoAdsButton()
    {
        // Always hides the no-ads button.
        noAdsButton.SetActive(false);
    }

    private void SetTextValues()
    {
        coinText.text = GameManager.Instance.GetCurrencyForUI(CurrencyManager.CurrentCoins);
        // The highscore is shown with the 米 suffix, unlike the HUD's "m".
        highscoreText.text = SaveData.GetHighscore().ToString() + "米";
    }

    public void HandleMenuPopups()
    {

    }

    public void StartGame()
    {
        // Starts the run before switching screens from the main menu to the HUD.
        GameManager.Instance.StartGame();
        PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.HUD);
     
        AudioController.Stop("Music_Intro");
        // If game music is already playing, it is not restarted; only the Music category volume
        // goes back to 1.
        if (!AudioController.IsPlaying("Music_Game"))
        {
            AudioController.Play("Music_Game");
        }
        else
        {
            AudioController.SetCategoryVolume("Music", 1);

        }
    }
    public void OpenLeaderboards()
    {
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary.Add("Screen:", "Leaderborads");
        AnalyticsManager.PayloadCustomEvent("Screen Visited", dictionary);
        LeaderboardsManager.instance.ShowLeaderboards();
    }

    private void CheckForFreeCharacter()
    {

    }
    public void EquipNewCharacter()
    {
        UI_Store.SelectCharacter(FreeCharacterPopup.Instance.currentCharacterString);
        UICharacterSpawner.Instance.PopulateCharacter();
    }

    private void CheckForRateMe()
    {
    }

    public void CheckForAchievementAlert()
    {
        // The alert is hidden first. It shows again only once the achievement manager is
        // initialised and reports an achievement ready to unlock.
        achievementAlert.SetActive(false);
        if(AchievementManager.IsInitialised == false) { return; }
        if (AchievementManager.AchievementReadyForUnlock())
        {
            achievementAlert.SetActive(true);
        }
    }

    public void OpenStore()
    {
        // The screen to leave depends on state: end of round in GameOver, otherwise the main menu.
        // The Distance screen is hidden in both cases.
        if (GameManager.IsCurrentGameState(GameState.GameOver))
        {
            PanelManager.Instance.SwitchToScreen(PanelID.EOR, PanelID.Store);
        }
        else
        {
            PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.Store);
        }
        PanelManager.Instance.DisableScreen(PanelID.Distance);
    }

    public void OpenAchievements()
    {
        if (GameManager.IsCurrentGameState(GameState.GameOver))
        {
            PanelManager.Instance.SwitchToScreen(PanelID.EOR, PanelID.Achievements);
        }
        else
        {
            PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.Achievements);
        }
        PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.Achievements);

        PanelManager.Instance.DisableScreen(PanelID.Distance);
    }

    public void DebugClearData()
    {
        //清除所有游戏数据
        SaveData.ClearAllData();
        // Reloads right after clearing so in-memory data matches the emptied save.
        DataManager.Instance.LoadSaveData();
    }

    public void SetOfflineCoinsText(string _text)
    {
        offlineCoinsText.text = _text;
        Debug.Log("金币汉化=SetOfflineCoinsText="+offlineCoinsText.text);
    }

    public void ShowRateMe()
    {
    }

    void Update()
    {
        // On Android, Unity reports the back button as KeyCode.Escape.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if (!PanelManager.Instance.IsScreenEnabled(PanelID.Popups) &&
                   !PanelManager.Instance.IsScreenEnabled(PanelID.Settings) &&
                   !PanelManager.Instance.IsScreenEnabled(PanelID.Duels) &&
                   !PanelManager.Instance.IsScreenEnabled(PanelID.OfflineCoins) &&
                    AndroidBack.ActiveBackButtons == 0)
            {
                PanelManager.Instance.DisableScreen(PanelID.Loading);
                // If popups are already queued, it returns without queueing the quit prompt again.
                if (PopupWindowUI.instance.PopupQueue.Count > 0)
                {
                    return;
                }
                PopupWindowUI.instance.PopupOrQueue(new PopupMessageBase.PopupInfo(LocIDs.Popup_Quit_Title, null, LocIDs.Popup_Quit, LocIDs.Confirm_Ok, PopupWindowContainer.PopupIDs.YesNo, null, quitGame, null));
            }
        }
    }
    /// <summary>
    /// The quit prompt's confirm: closes the game through the Android activity.
    /// </summary>
    private static System.Action quitGame = () =>
              new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").CallStatic("QuiteGame");

    public void BuySubscripton()
    {
        // Returns when a subscription is already active; otherwise it queues the subscription
        // popup with no text IDs.
        if (GameManager.IsSubscriptionActive)
            return;
        // 打开订阅窗口
        PopupMessageBase.PopupInfo fullKeyTestEmailPopup = new PopupMessageBase.PopupInfo(LocIDs.None, null, LocIDs.None, LocIDs.None, PopupWindowContainer.PopupIDs.Subscription, null, null, null);
        AudioController.Play("UI_FPP");
        PopupWindowUI.instance.PopupOrQueue(fullKeyTestEmailPopup);
    }
}
