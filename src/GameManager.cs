/*
 * Runs the game's round loop as a scene-wide singleton and holds the shared state that other
 * managers read through static fields. StartGame resets round data, builds the level and switches
 * to InGame. GameOver scores the round, spawns a marker and, after a short delay, shows the
 * end-of-round screen. CollectCoins or OpenMenuFromJackpot then pay out and return to the menu
 * through OpenMenuAfterEOR. Coin rewards, upgrade costs and offline earnings are all BigInteger
 * values scaled by floats through MultiplierBigIntByFloat, and subscription status changes those
 * multipliers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Keiwando.BigInteger;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake and never replaced, so a second GameManager in the scene would run
    /// but not be reachable through Instance.
    /// </summary>
    public static GameManager Instance = null;
    public static float SCREEN_WIDTH;
    public static float SCREEN_HEIGHT;

    public int CurrentScore
    {
        get => currentScore;
        private set => currentScore = value;
    }

    public BigInteger CoinsThisRound => coinsThisRound;
    public int DistanceThisRound => distanceThisRound;
    public BigInteger CoinsEarnedThisRound { get; set; }

    /// <summary>
    /// Each read calls CheckIfSubscriptionActive, which also saves the status and may queue the
    /// cancellation popup, so reading it is not free of side effects.
    /// </summary>
    public static bool IsSubscriptionActive => CheckIfSubscriptionActive();
    /// <summary>
    /// Holds the subscription status seen on the previous check, so CheckIfSubscriptionActive can
    /// spot an active-to-inactive change and show its popup only once per change.
    /// </summary>
    public static bool SubscriptionActiveOnStart { get; set; }

    [Header("Delay Until EOR")] [SerializeField]
    private float timeUntilEOR = 1f;

    /// <summary>
    /// Static so code elsewhere can test the state through IsCurrentGameState without a reference
    /// to the instance.
    /// </summary>
    public static GameState currentGameState;
    public static GameState previousState;

    [Header("Highscore Prefab")] [SerializeField]
    private GameObject highscorePrefab;

    private GameObject currentHighscoreMarker;
    [SerializeField] private GameObject deathPrefab;
    /// <summary>
    /// Holds either a highscore-style or a death-style marker from the last round, and StartGame
    /// destroys it at the start of the next round.
    /// </summary>
    [HideInInspector] public GameObject currentDeathMarker;

    private int currentScore;
    private int powerupsThisRound;
    private int distanceThisRound;
    /// <summary>
    /// Captured in ResetRoundData as the milestone index at round start; it is only written in this
    /// class.
    /// </summary>
    private int previousMilestoneValue;

    //Currency and Upgrade Cost Variables
    [Header("Currency UI Adjustments")] [SerializeField]
    private string[] currencyDivisions;

    private bool isFirstInteraction;

    private BigInteger coinsThisRound = 0;

    //Coin Increase Data
    [Header("Currency Price Increase Data")] private float baseCoinsPerCheckpoint = 200f;
    [SerializeField] private float maxCoinsPerCheckpoint = 400f;
    [Range(0.1f, 0.9f)] [SerializeField] private float percentageIncreaseOnCoins = 0.2f;
    /// <summary>
    /// Recomputed by CalculateCurrentMultiplier and saved through SaveData; it scales distance into
    /// coins in CalculateCoinsEarned.
    /// </summary>
    [HideInInspector] public float currentCurrencyMultiplier = 1f;

    //Upgrade Increase Data
    [Header("Upgrade Cost Increase Data")] [SerializeField]
    private float baseDamageUpgradeCost = 100;

    [SerializeField] private float baseLengthUpgradeCost = 125;
    [SerializeField] private float baseLifeUpgradeCost = 150;
    [SerializeField] private float baseCriticalUpgradeCost = 200;
    [Range(0.1f, 0.9f)] [SerializeField] private float percentageIncreaseOnUpgrades = 0.25f;

    /// <summary>
    /// BigInteger copies of the float base costs, refilled by truncation in Start so Inspector
    /// edits to the float fields take effect.
    /// </summary>
    private BigInteger bigBaseDamageUpgradeCost = 100;
    private BigInteger bigBaseLengthUpgradeCost = 125;
    private BigInteger bigBaseLifeUpgradeCost = 150;
    private BigInteger bigBaseCriticalUpgradeCost = 200;

    //Minutes can go without clicking before coins go unavailable
    [Header("Coins While Offline")] [SerializeField]
    private long maxOfflineMinutes = 720; //12 hours --> 720

    //Ad Variables
    [HideInInspector] public float adCooldown = 90f;

    //Coin Data
    private BigInteger damageStartCost = 0;
    private BigInteger lengthStartCost = 0;
    private BigInteger lifeStartCost = 0;
    private BigInteger criticalStartCost = 0;

    public static Action GameOverEvent;

    /// <summary>
    /// Left at DateTime's default until the first interstitial ends, so the first cooldown check
    /// always passes.
    /// </summary>
    public static DateTime previousAdWatchTime;
    public static bool adWaiting = false;
    public static bool watchingAd = false;

    /// <summary>
    /// Set once ResetInGameData has run for a round and cleared by StartGame, so repeated
    /// end-of-round calls clean up only once.
    /// </summary>
    [HideInInspector] public bool gameDataReset;

    public static long currentCoins = 0;

    /// <summary>
    /// Set when coins are collected on the end-of-round screen and cleared when the next round
    /// starts.
    /// </summary>
    public static bool awaitingAdPlay = false;
    /// <summary>
    /// Compared with Time.time in OnApplicationPause to tell whether the app resumed within 90
    /// seconds of an ad ending.
    /// </summary>
    public static float lastWatchAdEndTime = 0f;

    /// <summary>
    /// Filled through AddCharacterThisRun during play, cleared in ResetRoundData and read after the
    /// round by CheckForCharacterUnlocks.
    /// </summary>
    public static List<string> charactersUnlockedThisRun = new List<string>();

    public static bool iOS11Device = false;
    public static bool hapticsOff = false;

    public static bool eventsActive = true;
    public static int eventsVersion = 1;

    /// <summary>
    /// Set by GameOver when the round beat the saved highscore; SpawnDeathMarker uses it to pick
    /// the highscore prefab over the death prefab.
    /// </summary>
    private bool newHighscoreThisRound = false;


    /// <summary>
    /// Accumulates only while in InGame or MiniBoss, is loaded from SaveData at round start and
    /// saved at game over, so it counts total play time across sessions.
    /// </summary>
    public static float gamePlayTimer = 0;

    /// <summary>
    /// Set to 2 or 1 by CheckForSubscription and applied last in CalculateCoinsEarned.
    /// </summary>
    private int subscriptonMultipier;
    /// <summary>
    /// Set to 1.25 or 1 by CheckForSubscription and applied to offline earnings in
    /// UpdateOfflineCoins.
    /// </summary>
    private float subscriptonMultipierOfflineCoins;

    private void Awake()
    {
        // Only the first instance claims the singleton; the rest of Awake still runs for every
        // instance.
        if (Instance == null)
        {
            Instance = this;
        }

        MMVibrationManager.iOSInitializeHaptics();

        // Subscribes the instance method to the remote settings event so later remote updates
        // change the ad cooldown and event flags.
        RemoteSettingsHandler.UpdateRemoteVariables += UpdateRemoteVariables;

        AchievementManager.Init();

        SCREEN_WIDTH = Screen.width;
        SCREEN_HEIGHT = Screen.height;

        // Low-end devices render at a reduced resolution and a 30 fps cap; all others target 60
        // fps.
        if (LowEndDevice.IsLowEnd())
        {
            LowEndDevice.SetResolution(0.8f);
            Application.targetFrameRate = 30;
        }
        else
        {
            Application.targetFrameRate = 60;
        }
    }

    // ReSharper disable Unity.PerformanceAnalysis
    private void Start()
    {
        CheckForIOS11();
        SetGameState(GameState.Menu);

        ChangeFogColour(DesignManager.Instance.startingEnvironment);

        // The casts truncate any fractional part of the Inspector cost values before they become
        // BigInteger.
        bigBaseDamageUpgradeCost = (int)baseDamageUpgradeCost;
        bigBaseLengthUpgradeCost = (int)baseLengthUpgradeCost;
        bigBaseLifeUpgradeCost = (int)baseLifeUpgradeCost;
        bigBaseCriticalUpgradeCost = (int)baseCriticalUpgradeCost;

        // A missing key reads as 0, so a fresh install counts as not yet touched and
        // CheckForInteraction will log the first tap.
        isFirstInteraction = PlayerPrefs.GetInt("FirstTouch", 0) == 0;

        AudioController.SetGlobalVolume(SaveData.IsGameMuted() ? 0 : 1);

        hapticsOff = SaveData.AreHapticsOff();

        // The multiplier must be current before the offline rate is shown, since both read the
        // saved milestone and the upgrade system.
        CalculateCurrentMultiplier();
        BigInteger offlineCoins = GetCoinsPerMinuteOffline();
        UIManager.UI_MainMenu.SetOfflineCoinsText(GetCurrencyForUI(offlineCoins) + "/分钟");

        UIManager.UI_Store.RemoveRentedItems();

        SubscriptionActiveOnStart = SaveData.IsSubscriptionActive();

        Debug.Log("Sub Active: " + SubscriptionActiveOnStart);
        // Screen size is sampled again a tenth of a second later, so SCREEN_WIDTH and
        // SCREEN_HEIGHT hold the size after the low-end resolution change in Awake.
        Invoke(nameof(LateStart), 0.1f);

        CheckForSubscription();

        //Temporary UI Fixes - can be removed once new art imported

        Transform[] highScoreAll = highscorePrefab.transform.GetComponentsInChildren<Transform>();
        // Finds children by name in the highscore prefab asset and toggles them; the change is
        // made to the prefab itself, so every marker instantiated later inherits it.
        for (var i1 = 0; i1 < highScoreAll.Length; i1++)
        {
            
            Debug.Log("高分死亡预设=highscorePrefab="+highScoreAll[i1].name);
            
            if (highScoreAll[i1].name == "Panel_Coins" || highScoreAll[i1].name == "GameCenterButton")
            {
                
                highScoreAll[i1].gameObject.SetActive(true);
            }

            if (highScoreAll[i1].name == "BestDistanceText")
            {
                highScoreAll[i1].gameObject.SetActive(false);
            }

            // 墓碑
            if (highScoreAll[i1].name == "General_Death_TombStone_Mesh")
            {
                highScoreAll[i1].gameObject.SetActive(false);
            }
        }

        // The same by-name toggling on the death prefab, leaving BestDistanceText as it is.
        Transform[] deathPrefabAll = deathPrefab.transform.GetComponentsInChildren<Transform>();
        for (var i1 = 0; i1 < deathPrefabAll.Length; i1++)
        {
            Debug.Log("死亡预设=deathPrefab="+deathPrefabAll[i1].name);
            if ( deathPrefabAll[i1].name == "Panel_Coins" || deathPrefabAll[i1].name == "GameCenterButton")
            {
                deathPrefabAll[i1].gameObject.SetActive(true);
            }

            if (deathPrefabAll[i1].name == "General_Death_TombStone_Mesh")
            {
                deathPrefabAll[i1].gameObject.SetActive(false);
            }
        }  
      
        
        //Main Manager
        Transform[] managerAll = transform.GetComponentsInChildren<Transform>();
        // The same toggling applied to the objects under this manager in the scene.
        for (var i1 = 0; i1 < managerAll.Length; i1++)
        {
            Debug.Log("游戏管理=Start="+managerAll[i1].name);
            
            if (managerAll[i1].name == "Panel_Coins" || managerAll[i1].name == "GameCenterButton")
            {
                managerAll[i1].gameObject.SetActive(true);
            }
            if (managerAll[i1].name == "General_Death_TombStone_Mesh")
            {
                managerAll[i1].gameObject.SetActive(false);
            }
        }
    }

    private void LateStart()
    {
        SCREEN_WIDTH = Screen.width;
        SCREEN_HEIGHT = Screen.height;
    }

    public void CheckForSubscription()
    {
        // Reads IsSubscriptionActive twice, and each read runs the full subscription check again.
        subscriptonMultipier = IsSubscriptionActive ? 2 : 1;
        subscriptonMultipierOfflineCoins = !IsSubscriptionActive ? 1 : 1.25f;
    }

    //Helps control major events if any game breaking bugs are found
    private void UpdateRemoteVariables()
    {
        //Update the ad cooldown here to allow us to change paramteres without pushing the game again
        adCooldown = RemoteSettingsHandler.GetFloat(RemoteSettingsHandler.AdCooldown, 90f);
        //Based on a killswitch number, determine if events will be active or not
        eventsActive = RemoteSettingsHandler.GetInt(RemoteSettingsHandler.EventsKillswitch, 1) == 1;

        //If events are active, get a version number --> Will be used to spawn only specific event kits
        eventsVersion = RemoteSettingsHandler.GetInt(RemoteSettingsHandler.EventsVersion, 1);
    }

    private void Update()
    {
        CheckForInteraction();

        DebugKeys();

        // Play time counts only during gameplay states, not in menus, pauses or end-of-round
        // screens.
        if (IsCurrentGameState(GameState.InGame, GameState.MiniBoss)) gamePlayTimer += Time.deltaTime;
    }

    #region GameState

    public void SetGameState(GameState _state)
    {
        // The outgoing state is kept in previousState so other code can see which state came
        // before.
        previousState = currentGameState;
        currentGameState = _state;
    }

    public static bool IsCurrentGameState(GameState _state)
    {
        return _state == currentGameState;
    }

    /// <summary>
    /// True when any of the listed states matches; with no arguments it returns false.
    /// </summary>
    public static bool IsCurrentGameState(params GameState[] _states)
    {
        foreach (var state in _states)
        {
            if (state == currentGameState) return true;
        }

        return false;
    }

    #endregion

    #region General Gameplay

    public void StartGame()
    {
        // Clears minigame data for a normal round, so the minigameActive check further down always
        // takes the normal-round branch here.
        MinigameManager.minigameActive = false;
        MinigameManager.currentMinigameData = null;
        MinigameManager.currentMinigame = MinigameType.Normal;

        DesignManager.Instance.SetChestTimer();

        // At milestone 0 the multiplier is reset to 1 and saved; otherwise the saved multiplier is
        // used.
        if (SaveData.GetCurrentMilestone() == 0)
        {
            currentCurrencyMultiplier = 1f;
            SaveData.SetCurrentCoinsMultiplier(currentCurrencyMultiplier);
        }
        else currentCurrencyMultiplier = SaveData.GetCurrentCoinMultiplier();

        gamePlayTimer = SaveData.GetGameplayTimer();

        // Round counters must be cleared before markers and checkpoints are set up, because
        // GameOver and CalculateCoinsEarned read them later.
        ResetRoundData();

        Player.Instance.LoadBody(SaveData.GetCurrentCharacterString());
        Player.Instance.ResetPlayer();

        SetGameState(GameState.InGame);

        UI3DBackground.Instance.ToggleVisibility(false);

        RemoveHighscoreMarker();

        CheckpointManager.Instance.ClearCheckpoints();

        if (!MinigameManager.minigameActive)
        {
            // When the current milestone has data, its target is used as the checkpoint distance;
            // otherwise the saved milestone value is used.
            CheckpointManager.Instance.AddCheckpoint(!DataManager.MilestoneAvailable(SaveData.GetCurrentMilestone())
                ? SaveData.GetCurrentMilestoneValue()
                : DataManager.GetMilestoneData(SaveData.GetCurrentMilestone()).milestoneTarget);
            SpawnHighscoreMarker();
        }

        // Removes the marker left by the previous round's SpawnDeathMarker.
        if (currentDeathMarker != null)
        {
            Destroy(currentDeathMarker.gameObject);
            currentDeathMarker = null;
        }

        DesignManager.Instance.globalKitDifficulty = (ObsKitDifficulty)SaveData.GetCurrentKitDifficulty();

        EnvKitSpawner.Instance.SpawnInitialKits();
        ObsKitSpawner.Instance.SpawnInitialKits();


        // SetScore also refreshes the HUD and distance UI, so it runs after UI_Distance is set up
        // for the new round.
        SetScore(0);
        CameraRig.Instance.ResetCamera();
        // Fog is set right away to the tint of the environment type that EnvKitSpawner starts in,
        // with no fade.
        RenderSettings.fogColor = DesignManager.tintColours[EnvKitSpawner.Instance.currentEnvironmentType].fogTintColour;

        if (EnvPFXManager.Instance) EnvPFXManager.Instance.InitEnvParticles();

        UIManager.UI_Upgrades.ToggleUpgradeMenu(false);
        UIManager.UI_Distance.BeginGame(MinigameType.Normal);

        MinibossManager.Instance.ResetValues();

        gameDataReset = false;
        // A new round: the end-of-round flow that was waiting for its ad is over.
        awaitingAdPlay = false;

        // The first-time tutorial starts half a second after the round starts, and PlayFTUE checks
        // again whether it is complete.
        if (!SaveData.ISFTUEComplete()) Invoke(nameof(PlayFTUE), 0.5f);
    }

    public void GameOver(Enemy _killer)
    {
        // Guards against several killers ending the same round, which would save and spawn markers
        // twice.
        if (IsCurrentGameState(GameState.GameOver)) return;

        SetGameState(GameState.GameOver);

        SaveData.SetGameplayTimer(gamePlayTimer);

        Player.Instance.RemoveBody();

        EnemyManager.Instance.RemoveEnemiesForBoss();

        int highscore = SaveData.GetHighscore();

        // A score equal to or above the highscore passes the marker, so it is removed even when no
        // new record is set.
        if (CurrentScore >= highscore)
        {
            RemoveHighscoreMarker();
        }

        // A record needs a strictly higher score and is never saved from a minigame round.
        if (CurrentScore > highscore && !MinigameManager.minigameActive)
        {
            SaveData.SetHighscore(CurrentScore);
            newHighscoreThisRound = true;

            AchievementManager.RegisterAchievement(AchievementType.AchieveScore, CurrentScore, 0);
        }

        // The multiplier is recomputed from the saved milestone before coins are scored, so this
        // round's payout uses the current value.
        CalculateCurrentMultiplier();
        CoinsEarnedThisRound = CalculateCoinsEarned();

        SpawnDeathMarker();

        SendAnalytics(_killer);

        PanelManager.Instance.DisableScreen(PanelID.HUD);
        CameraRig.Instance.GoToDeathPos();

        UIManager.UI_Store.RemoveRentedItems();
        UIManager.UI_Store.CheckForSubscriptions();

        // GameOverFinished runs after timeUntilEOR seconds, 1 by default, which gives the camera
        // time to move to the death view.
        Invoke(nameof(GameOverFinished), timeUntilEOR);
    }

    public void GameOverFinished()
    {
        // The jackpot counter rises by one per finished round and stops at DesignManager's
        // timeUntilJackpot; for example, with a limit of 5 and a saved 5, it stays at 5.
        float jackpotTime = SaveData.GetCurrentJackpot();
        jackpotTime += 1;

        if (jackpotTime >= DesignManager.Instance.timeUntilJackpot)
        {
            jackpotTime = DesignManager.Instance.timeUntilJackpot;
        }

        SaveData.SetCurrentJackpot(jackpotTime);

        ShowDoubleCoins();
        // Passes false so ReturnToMenu skips the panel switch, cleanup and ad; those happen later
        // in OpenMenuAfterEOR, once coins are collected.
        ReturnToMenu(PanelID.EOR, false);

        SaveData.SetGamesPlayed(SaveData.GetGamesPlayed() + 1);

        MinibossManager.Instance.ResetValues();

        StopCoroutine(nameof(ChangeFogColour));

        AchievementManager.Save();

        AudioController.SetCategoryVolume("Music", 0);

        GameOverEvent?.Invoke();
    }

    public void OpenMenuFromJackpot()
    {
        // The player goes back to the duels screen only if the duel is waiting for a score
        // submission.
        bool backToDuels = DuelsManager.startState == DuelsManager.StartStates.SubmitScore;
        StartCoroutine(OpenMenuAfterEOR(true, backToDuels));
    }

    private IEnumerator OpenMenuAfterEOR(bool _fromJackpot = false, bool _backToDuels = false)
    {
        UIManager.UI_EOR.PlayCollectPFX();

        // Without the jackpot path, the half-second wait lets the collect particles play before
        // the screen changes.
        if (!_fromJackpot) yield return new WaitForSeconds(0.5f);

        if (_backToDuels)
        {
            // The score sent to the duel depends on the mode: score for normal rounds, waves
            // passed for the boss battle, distance for the horde mode.
            if (DuelsManager.startState == DuelsManager.StartStates.SubmitScore)
            {
                //Add points here before switching screens
                switch (MinigameManager.currentMinigame)
                {
                    case MinigameType.Normal:
                        DuelsManager.GameHasFinished(CurrentScore);
                        break;
                    case MinigameType.BossBattle:
                        DuelsManager.GameHasFinished(MinibossManager.wavesPassed);
                        break;
                    case MinigameType.Horde:
                        DuelsManager.GameHasFinished(distanceThisRound);
                        break;
                }

                PanelManager.Instance.SwitchToScreen(PanelID.EOR, PanelID.Duels);
            }
        }
        else
        {
            PanelManager.Instance.SwitchToScreen(PanelID.EOR, PanelID.MainMenu);
        }

        SetGameState(GameState.Menu);
        UIManager.UI_Upgrades.ToggleUpgradeMenu(true);
        UI3DBackground.Instance.ToggleVisibility(true);

        // The checkpoint analytics event and the cleanup run after the state returns to Menu.
        UpdateMilestone();
        ResetInGameData();

        // The first-purchase round-end hook runs only when no character unlock popups were queued.
        if (!CheckForCharacterUnlocks()) FirstPurchasePackage.instance.RoundEnd();

        if (MinigameManager.minigameActive) MinigameManager.Instance.FinishMinigame();

        ShowUpgradesFTUEIfNeccessary();

        //If Halloween - Check for end of event popup
        if (RemoteSettingsHandler.GetBool("Halloween")) CheckForUpdateNotification();
    }

    public void ShowUpgradesFTUEIfNeccessary()
    {
        if (SaveData.ISUpgradesFTUEComplete()) return;

        //Show Upgrade FTUE if the player is rich and it hasnt been seen yet
        if (Player.Instance.upgradeSystem != null && UIManager.UI_Upgrades.CheckIfAnythingAffordable() &&
            !PanelManager.Instance.panels[(int)PanelID.Stats].gameObject.activeSelf &&
            !PanelManager.Instance.panels[(int)PanelID.Options].gameObject.activeSelf)
        {
            if (!SaveData.ISUpgradesFTUEComplete()) UIManager.UI_FTUE.DisplayUpgradesFTUE();
        }
    }

    private void CheckForUpdateNotification()
    {
        // Shown at most once: it returns if already seen or if the highscore or options panel is
        // open, and marks itself seen after queueing.
        if (SaveData.GetUpdateSeen()) return;
        if (PanelManager.Instance.panels[(int)PanelID.GlobalHighscore].gameObject.activeSelf) return;
        if (PanelManager.Instance.panels[(int)PanelID.Options].gameObject.activeSelf) return;

        PopupMessageBase.PopupInfo popup = new PopupMessageBase.PopupInfo()
        {
            popupID = PopupWindowContainer.PopupIDs.Update,
        };

        PopupWindowUI.instance.PopupOrQueue(popup);
        SaveData.SetUpdateSeen();
    }

    /// <summary>
    /// Hides the HUD and shows the end-of-round panel, where the player chooses between the plain
    /// and the multiplied payout.
    /// </summary>
    private void ShowDoubleCoins()
    {
        PanelManager.Instance.SwitchToScreen(PanelID.HUD, PanelID.EOR);
    }

    //Called From UI, When Main Menu Screen Popup and Button Clicked
    public void CollectCoins(bool _double)
    {
        // The doubled option pays three times the round's coins; for example, 1,000 earned pays
        // 3,000.
        if (_double)
        {
            CurrencyManager.AddCurrency(CoinsEarnedThisRound * 3);
        }
        else
        {
            CurrencyManager.AddCurrency(CoinsEarnedThisRound);
        }

        bool backToDuels = DuelsManager.startState == DuelsManager.StartStates.SubmitScore;
        StartCoroutine(OpenMenuAfterEOR(false, backToDuels));

        awaitingAdPlay = true;
    }

    /// <summary>
    /// Called from both OpenMenuAfterEOR and ReturnToMenu, so the gameDataReset flag makes only the
    /// first call per round clear enemies, kits, powerups and effects.
    /// </summary>
    private void ResetInGameData()
    {
        if (gameDataReset) return;

        gameDataReset = true;

        EnemyManager.Instance.ClearAllEnemies();

        UIManager.UI_HUD.DeleteIndicatorUI();

        EnvKitSpawner.Instance.EORReset();
        ObsKitSpawner.Instance.EORReset();

        DesignManager.Instance.ResetDesign();
        PowerupManager.Instance.EORReset();
        Player.Instance.calledForMiniboss = false;

        MinibossManager.Instance.PlayerDied();

        if (EnvPFXManager.Instance) EnvPFXManager.Instance.StopEnvParticles();
    }

    public void ReturnToMenu(PanelID _fromScreen, bool _switchState = true)
    {
        // Leaving through pause skips GameOver, so the highscore is saved here instead, and in
        // minigames as well.
        if (_fromScreen == PanelID.Pause)
        {
            if (CurrentScore > SaveData.GetHighscore()) SaveData.SetHighscore(CurrentScore);
        }

        // The panel switch, cleanup, interstitial ad check and Menu state happen only when asked;
        // GameOverFinished passes false.
        if (_switchState)
        {
            if (DuelsManager.startState == DuelsManager.StartStates.SubmitScore)
                PanelManager.Instance.SwitchToScreen(_fromScreen, PanelID.Duels);
            else
                PanelManager.Instance.SwitchToScreen(_fromScreen, PanelID.MainMenu);

            UI3DBackground.Instance.ToggleVisibility(true);

            ResetInGameData();
            CheckForAd();

            SetGameState(GameState.Menu);
        }

        UIManager.UI_Upgrades.ToggleUpgradeMenu(true);


        UIManager.UI_Upgrades.SetTabActive(0);

        Player.Instance.RemoveBody();

        StartCoroutine(ClearGC());

        AchievementManager.Save();
    }

    /// <summary>
    /// Forces a garbage collection at the end of each of 8 frames after returning to the menu.
    /// </summary>
    public IEnumerator ClearGC()
    {
        //limiting this so it's not clearing gc constantly
        for (int i = 0; i < 8; i++)
        {
            GC.Collect();
            yield return new WaitForEndOfFrame();
        }
    }

    //Called When Returning Back to Main Menu from EOR Screen
    public void UpdateMilestone()
    {
        // The multiplier is refreshed before the checkpoint event is sent.
        CalculateCurrentMultiplier();

        UpgradeSystem us = Player.Instance.upgradeSystem;

        // Sends the milestone index, each upgrade counter and total play time with the event.
        Dictionary<string, object> eventPayload = new Dictionary<string, object>()
        {
            {"Checkpoint Number", SaveData.GetCurrentMilestone()},
            {"Damage Upgrade", us.DamageCounter},
            {"Length Upgrade", us.BatteryLengthCounter},
            {"Life Upgrade", us.BatteryLifeCounter},
            {"Critical Upgrade", us.CriticalCounter},
            {"Time Played", gamePlayTimer}
        };

        AnalyticsManager.PayloadCustomEvent("Checkpoint Reached", eventPayload);
    }

    private bool CheckForCharacterUnlocks()
    {
        // The count is taken once, so one popup is queued per character unlocked this run; the
        // list itself is not changed here.
        int count = charactersUnlockedThisRun.Count;

        for (int i = 0; i < count; i++)
        {
            if (charactersUnlockedThisRun.Count == 0) return false;

            //We have not seen this character in the store yet, show popup
            PopupMessageBase.PopupInfo info = new PopupMessageBase.PopupInfo
            {
                closePopup = new System.Action(EquipNewCharacter), continueCoroutine = new System.Action(CheckForMultipleCharacters)
            };

            info.popupID = PopupWindowContainer.PopupIDs.FreeCharacter;

            PopupWindowUI.instance.PopupOrQueue(info);
        }

        return count > 0;
    }

    private void CheckForMultipleCharacters()
    {
        // Sets up the free-character popup with the next character while any remain in the list.
        if (charactersUnlockedThisRun.Count > 0)
        {
            FreeCharacterPopup.Instance.InitCharacter();
        }

        // With the popup queue empty, control returns to the main menu's own popups.
        if (PopupWindowUI.instance.PopupQueue.Count <= 0)
        {
            UIManager.UI_MainMenu.HandleMenuPopups();
        }
    }

    public void EquipNewCharacter()
    {
        UI_Store.SelectCharacter(FreeCharacterPopup.Instance.currentCharacterString);
        CheckForMultipleCharacters();
    }

    public void CheckForAd()
    {
        // Players who bought ad removal never see interstitials.
        if (SaveData.GetNoAds()) return;

        // An interstitial shows only after adCooldown seconds since the last one; ResetAdData
        // restarts the timer when it ends.
        if (DateTime.Now > previousAdWatchTime.AddSeconds(adCooldown))
        {
            AdManager.ShowIntersitialAd(ResetAdData);
        }
    }

    /// <summary>
    /// Rewarded video for the triple payout: success collects with the multiplier, failure only
    /// logs, and the third callback collects the plain amount.
    /// </summary>
    private void ShowAd()
    {
        string eventName = "rewarded_ad";

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "Reward_Type", "Triple Coins" }
        };

        AnalyticsManager.PayloadCustomEvent(eventName, parameters);

        AdManager.ShowVideoAd(
            () => { CollectCoins(true); },
            () => { Debug.Log("Ad Failed"); },
            () => { CollectCoins(false); });
    }

    private void ResetAdData()
    {
        previousAdWatchTime = DateTime.Now;
    }

    #endregion

    #region Round Data

    public void ResetRoundData()
    {
        newHighscoreThisRound = false;
        coinsThisRound = 0;
        powerupsThisRound = 0;
        distanceThisRound = 0;
        charactersUnlockedThisRun.Clear();
        CoinsEarnedThisRound = 0;
        previousMilestoneValue = SaveData.GetCurrentMilestone();
        CheckpointManager.Instance.bossesFoughtThisCheckpoint = 0;
    }

    public void AddScore(int _value)
    {
        // The raw value is scaled by DesignManager's score multiplier before it reaches
        // achievements and the score; for example, 3 at multiplier 2 adds 6.
        int scoreToAdd = _value * DesignManager.Instance.currentScoreMultiplier;

        AchievementManager.RegisterAchievement(AchievementType.AchieveScore, 0, scoreToAdd);

        CurrentScore += scoreToAdd;
        UIManager.UI_HUD.UpdateScoreText();
    }

    public void SetScore(int _value)
    {
        CurrentScore = _value;
        UIManager.UI_HUD.UpdateScoreText();
        UIManager.UI_Distance.UpdateScoreValues();
    }

    public void SetDistanceThisRound(int _amount)
    {
        distanceThisRound = _amount;
    }

    public void AddCoinsThisRound(BigInteger _amount)
    {
        coinsThisRound += _amount;
    }

    public void AddPowerupsThisRound(int _amount)
    {
        powerupsThisRound += _amount;
    }


    /// <summary>
    /// No marker is placed until a highscore above 0 exists; the marker sits at z equal to the
    /// highscore, the same axis the score is measured on.
    /// </summary>
    private void SpawnHighscoreMarker()
    {
        int highscore = SaveData.GetHighscore();
        if (highscore <= 0) return;

        GameObject newMarker = Instantiate(highscorePrefab);
        newMarker.transform.position = new Vector3(0, 0, highscore);

        currentHighscoreMarker = newMarker;
    }

    public void RemoveHighscoreMarker()
    {
        if (currentHighscoreMarker != null)
        {
            Destroy(currentHighscoreMarker.gameObject);
            currentHighscoreMarker = null;
        }
    }

    private void SpawnDeathMarker()
    {
        // Only one round-end marker exists at a time; the old one is destroyed first.
        if (currentDeathMarker != null)
        {
            Destroy(currentDeathMarker.gameObject);
            currentDeathMarker = null;
        }

        GameObject markerPrefab = newHighscoreThisRound ? highscorePrefab : deathPrefab;


        GameObject newMarker = Instantiate(markerPrefab);
        // The marker is placed at the death point, since score is used as distance along z.
        newMarker.transform.position = new Vector3(0, 0, CurrentScore);

        currentDeathMarker = newMarker;
    }

    #endregion

    public static void AddCharacterThisRun(string _id)
    {
        charactersUnlockedThisRun.Add(_id);
    }

    public BigInteger CalculateCoinsEarned()
    {
        //Uses Differculty Times 5 rounded down at index 0
        float difficultyModifier = (SaveData.GetCurrentDifficultyIndex() - 1) * 5;

        if (difficultyModifier <= 1) difficultyModifier = 1f;

        BigInteger coinsToAdd = 0;

        // Boss battle rounds pay a share of the upgrade system's reward per wave passed; horde and
        // normal rounds both pay distance times the multiplier times the difficulty modifier.
        if (MinigameManager.minigameActive)
        {
            switch (MinigameManager.currentMinigameData.minigameType)
            {
                case MinigameType.BossBattle:
                    int wavesPassed = MinibossManager.wavesPassed;
                    coinsToAdd = MultiplierBigIntByFloat(Player.Instance.upgradeSystem.CalculateRewardForOwl(),
                                     DesignManager.Instance.percentageOfOwlForBossMinigame) *
                               wavesPassed;
                    break;
                case MinigameType.Horde:
                    coinsToAdd = MultiplierBigIntByFloat(distanceThisRound, currentCurrencyMultiplier);
                    coinsToAdd = MultiplierBigIntByFloat(coinsToAdd, difficultyModifier);
                    break;
            }
        }
        else
        {
            // For example, 500 distance with a 2.0 multiplier and modifier 10 gives 500 * 2 =
            // 1,000, then 1,000 * 10 = 10,000.
            coinsToAdd = MultiplierBigIntByFloat(distanceThisRound, currentCurrencyMultiplier);
            coinsToAdd = MultiplierBigIntByFloat(coinsToAdd, difficultyModifier);
        }

        // The subscription multiplier is at least 1, so the same 10,000 becomes 20,000 with a
        // subscription active.
        if (subscriptonMultipier <= 1) subscriptonMultipier = 1;

        return MultiplierBigIntByFloat(coinsToAdd, subscriptonMultipier);
    }

    public void CalculateCurrentMultiplier()
    {
        // Compounds the per-checkpoint coins by percentageIncreaseOnCoins once per milestone; with
        // defaults, milestone 2 gives 400 to 480 to 576, and 576 / 200 = 2.88.
        float currentOwlIncrease = maxCoinsPerCheckpoint;

        int current = SaveData.GetCurrentMilestone();

        for (int i = 0; i < current; i++)
        {
            currentOwlIncrease += percentageIncreaseOnCoins * currentOwlIncrease;
        }

        currentCurrencyMultiplier = currentOwlIncrease / baseCoinsPerCheckpoint;
        SaveData.SetCurrentCoinsMultiplier(currentCurrencyMultiplier);
    }

    public BigInteger GetUpgradeCost(int _upgradeAmount, AttributeType _type)
    {
        BigInteger cost = 0;

        //Starting cost of each upgrade is divided by 2
        bool b_newUpgrade = _upgradeAmount <= 0;

        switch (_type)
        {
            case AttributeType.Damage:
                // BigInteger division truncates, so an odd base such as 125 gives 62 for the first
                // level.
                cost = b_newUpgrade ? BigInteger.Divide(bigBaseDamageUpgradeCost, 2) : bigBaseDamageUpgradeCost;
                break;
            case AttributeType.BatteryLife:
                cost = b_newUpgrade ? BigInteger.Divide(bigBaseLifeUpgradeCost, 2) : bigBaseLifeUpgradeCost;
                break;
            case AttributeType.BatteryLength:
                cost = b_newUpgrade ? BigInteger.Divide(bigBaseLengthUpgradeCost, 2) : bigBaseLengthUpgradeCost;
                break;
            case AttributeType.CriticalHit:
                cost = b_newUpgrade ? BigInteger.Divide(bigBaseCriticalUpgradeCost, 2) : bigBaseCriticalUpgradeCost;
                break;
        }

        if (b_newUpgrade) return cost;

        //Formula: Start CostPlus 25%(percentageIncreaseOnUpgrades) times how many levels are purchased
        BigInteger newCost = cost;

        // Each level past the first adds percentageIncreaseOnUpgrades of the running cost; with
        // base 100 and 0.25, level 3 costs 100 to 125 to 156, since 125 * 0.25 truncates to 31.
        for (int i = 1; i < _upgradeAmount; i++)
        {
            newCost += MultiplierBigIntByFloat(newCost, percentageIncreaseOnUpgrades);
        }

        return newCost;
    }

    /// <summary>
    /// Keeps three decimal places of the float: 7 * 1.25 becomes 7 * 1250 / 1000 = 8, and the
    /// fraction is dropped.
    /// </summary>
    public static BigInteger MultiplierBigIntByFloat(BigInteger _lhs, float _rhs)
    {

        // The float is cast to int after scaling, so factors above about 2.1 million overflow the
        // int.
        float newValue = _rhs * 1000;
        
        return (_lhs * (int)newValue) / 1000;
    }

    #region General Helpers

    public void ChangeFogColour(EnvironmentType _type)
    {
        StartCoroutine(LerpFogColour(_type));
    }

    /// <summary>
    /// Fades fog from its current colour to the environment tint over 3 seconds; progress is (3 -
    /// timer) / 3, so after 1.5 seconds the colour is halfway.
    /// </summary>
    private IEnumerator LerpFogColour(EnvironmentType _type)
    {
        Color startColour = RenderSettings.fogColor;
        Color newColour = DesignManager.tintColours[_type].fogTintColour;

        float countdown = 3f;
        float timer = countdown;

        while (timer >= 0)
        {
            // The fade stops where it is if the round ends or the game returns to the menu.
            if (IsCurrentGameState(GameState.GameOver, GameState.Menu)) yield break;

            timer -= Time.deltaTime;
            RenderSettings.fogColor = Color.Lerp(startColour, newColour, (countdown - timer) / countdown);
            yield return null;
        }
    }

    private void SendAnalytics(Enemy _killer)
    {
        // One dictionary is reused for three events and cleared between them, so keys from one
        // event do not leak into the next.
        Dictionary<string, object> eventPayload = new Dictionary<string, object>
        {
            { "Coins", coinsThisRound.ToString() }
        };

        AnalyticsManager.PayloadCustomEvent("CoinsCollectedInRound", eventPayload);
        eventPayload.Clear();

        eventPayload.Add("Powerups", powerupsThisRound);
        AnalyticsManager.PayloadCustomEvent("PowerupsCollectedInRound", eventPayload);
        eventPayload.Clear();

        if (_killer.kitSpawnedIn)
        {
            // The kit details are added only when the killer came from a kit, and the instance
            // suffix is stripped so kits group by prefab name.
            eventPayload.Add("Kit Name", _killer.kitSpawnedIn.name.Replace("(Clone)", string.Empty));
            eventPayload.Add("Kit Difficulty", _killer.kitSpawnedIn.currentDifficulty);
        }

        eventPayload.Add("Enemy", _killer.type);
        eventPayload.Add("Score on Death", CurrentScore);

        AnalyticsManager.PayloadCustomEvent("Game Over", eventPayload);
    }

    private void CheckForInteraction()
    {
        // Reports the first tap once per install; the saved FirstTouch flag stops it on later
        // launches.
        if (isFirstInteraction)
        {
            if (Input.GetMouseButtonDown(0))
            {
                isFirstInteraction = false;
                AnalyticsEvent.FirstInteraction();
                PlayerPrefs.SetInt("FirstTouch", 1);
                PlayerPrefs.Save();
            }
        }
    }

    private void PlayFTUE()
    {
        if (SaveData.ISFTUEComplete()) return;

        UIManager.UI_Upgrades.ToggleUpgradeMenu(false);
        UIManager.UI_FTUE.StartFTUE();
    }


    private void CheckForIOS11()
    {
    }

    //Press F to do a thing
    private void DebugKeys()
    {
        // Holding F runs the game at ten times normal speed, and releasing it returns to normal
        // speed.
        if (Input.GetKeyDown(KeyCode.F))
        {
            Time.timeScale = 10;
        }


        if (Input.GetKeyUp(KeyCode.F))
        {
            Time.timeScale = 1;
        }
    }

    public void UpdateOfflineCoins()
    {
        // Offline coins wait until the tutorial is done and the upgrade system exists, since the
        // rate depends on it.
        if (!SaveData.ISFTUEComplete()) return;

        if (Player.Instance.upgradeSystem == null) return;

        //If first time played game, don't show popup --> Set player pref
        if (PlayerPrefs.GetInt("FirstPlayPopup", 0) == 0)
        {
            PlayerPrefs.SetInt("FirstPlayPopup", 1);
            return;
        }

        if (PanelManager.Instance.panels[(int)PanelID.Options].gameObject.activeSelf) return;

        DateTime lastPlayed = SaveData.GetLastPlayedTime();

        // Absence is measured from the last-played time saved on pause and quit, and capped at
        // maxOfflineMinutes.
        double lastPlayedMinutes = DateTime.Now.Subtract(lastPlayed).TotalMinutes;


        if (lastPlayedMinutes > maxOfflineMinutes) lastPlayedMinutes = maxOfflineMinutes;

        // Less than a minute away pays nothing, and the last-played time is left unchanged.
        if (lastPlayedMinutes < 1) return;

        BigInteger owlPerMinute = GetCoinsPerMinuteOffline();

        // Truncates the minutes to whole minutes.
        BigInteger owlEarned = (int)lastPlayedMinutes * owlPerMinute;

        if (subscriptonMultipierOfflineCoins <= 1) subscriptonMultipierOfflineCoins = 1;

        owlEarned = MultiplierBigIntByFloat(owlEarned, subscriptonMultipierOfflineCoins);

        if (owlEarned <= 0) return;

        // The amount is handed to the offline coins panel through a static field before the panel
        // is shown.
        UI_OfflineCoins.lastOfflineCoins = owlEarned;

        PanelManager.Instance.EnableScreen(PanelID.OfflineCoins);

        // The timestamp is reset only after a payout is shown, so a skipped popup leaves the
        // absence counting.
        SaveData.UpdateLastPlayedTime();
    }

    public BigInteger GetCoinsPerMinuteOffline()
    {
        // maxOfflineMinutes / 60 is integer division on long; the default 720 gives 12.
        float maxTime = maxOfflineMinutes / 60;

        // The reward is scaled by the hour count and then split over the minute cap; for example,
        // a reward of 6,000 gives 6,000 * 12 / 720 = 100 per minute.
        return MultiplierBigIntByFloat(Player.Instance.upgradeSystem.CalculateRewardForOwl(), maxTime) / maxOfflineMinutes;
    }

    public string GetCurrencyForUI(BigInteger _coins)
    {
        // Counts three-digit groups beyond the first: 1,234,567 has 7 digits, so (7 - 1) / 3 = 2
        // and the suffix comes from index 1.
        int totalDivisions = (_coins.ToString().Length - 1) / 3;

        // Amounts under 100,000 are shown in full with no suffix.
        if (_coins < 100_000) return _coins.ToString();

        string divisionString = string.Empty;

        if (totalDivisions <= currencyDivisions.Length)
        {
            divisionString = currencyDivisions[totalDivisions - 1];
        }
        else
        {
            // Amounts with more groups than currencyDivisions has suffixes fall back to the "c"
            // suffix.
            divisionString = "c";
        }

        string fullString = _coins.ToString();
        // Puts the point after the leading group and keeps two decimals: 1,234,567 gives "1.23",
        // and 123,456 gives "123.45", each followed by its suffix.
        int startSpot = (fullString.Length - 1) % 3 + 1;

        string withPeriod = fullString.Insert(startSpot, ".");
        string finalString = withPeriod.Substring(0, startSpot + 3);
        finalString += divisionString;
        return finalString;
    }

    #endregion

    #region Check / Reset Subscription Data

    private static bool CheckIfSubscriptionActive()
    {
        // With no IAP manager the subscription counts as inactive and nothing is saved.
        if (IAPManager.instance == null) return false;

        bool subscriptionActive = IAPManager.instance.IsSubscriptionActive("ghostpop_subscription");

        //No Iap's initialized, early return
        if (!IAPManager.IsInitialized()) return false;


        // The live result is saved so SaveData.IsSubscriptionActive returns it on the next launch.
        SaveData.SetSubscription(subscriptionActive ? 1 : 0);

        if (SubscriptionActiveOnStart)
        {
            // The cancellation popup is shown only when the subscription was active on the
            // previous check, is now inactive and the player is not in gameplay.
            if (!subscriptionActive && currentGameState != GameState.InGame && currentGameState != GameState.MiniBoss)
            {
                PopupMessageBase.PopupInfo subPopup = new PopupMessageBase.PopupInfo(
                    LocIDs.Sub_Cancelled_Title,
                    null,
                    LocIDs.Sub_Cancelled_Body,
                    LocIDs.Confirm_Yes,
                    PopupWindowContainer.PopupIDs.Default,
                    null,
                    ResetAllSubscriptionValues,
                    null);

                PanelManager.Instance.popupController.PopupOrQueue(subPopup);
            }
        }

        // Storing the new status means the popup is not shown again for the same cancellation.
        SubscriptionActiveOnStart = subscriptionActive;

        return subscriptionActive;
    }

    private static void ResetAllSubscriptionValues()
    {
    }

    #endregion

    #region OnApplication

    
     void OnApplicationFocus(bool focus)
    {
        // Achievement progress is saved whenever focus changes, in either direction.
        AchievementManager.Save();
    } 

    void OnApplicationPause(bool pause)
    {
        AchievementManager.Save();
        // Going to the background saves the last-played time, and coming back pays offline coins.
        if (pause)
        {
            SaveData.UpdateLastPlayedTime();
        }
        else
        {
            // An ad that ended under 90 seconds ago counts as recent.
            bool isAdOn = (Time.time - lastWatchAdEndTime) < 90 ? true : false;

            // Offline coins are skipped only when an ad is playing and it ended recently; in every
            // other case the payout check runs.
            if (!watchingAd || !isAdOn)
            {
                UpdateOfflineCoins();
            }
        }
    }

    private void OnApplicationQuit()
    {
        AchievementManager.Save();
        // Saves the last-played time on quit, so the next launch can measure time away for offline
        // coins.
        SaveData.UpdateLastPlayedTime();
    }

    #endregion
}
