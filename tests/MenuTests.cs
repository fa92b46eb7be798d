/*
 * Each test drives the menu through the same typed commands a player would use, such as presses,
 * keys and waits. It then checks three things: the printed screen text, the save data read back
 * through SaveData and PlayerPrefs, and the lines in Log. Every test begins with Game.Start or one
 * of its helpers. That gives a fresh save folder, restored static fields and random seed 1, so no
 * test depends on another. Tests that set a remote value clear it again in a finally block, so the
 * tests after them start without it.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu shell: settings, reset, restore, language, the back key, rate-me, the update
/// popup, the popup queue, the save data.
/// </summary>
public class MenuTests
{
    /// <summary>A returning player on the main menu.</summary>
    private static void ToMenu(System.Action _prepare = null)
    {
        // StartReturning marks the tutorial done, so pressing the splash's proceed button leads to
        // the main menu. The one-second wait lets the menu become the shown panel before the
        // caller reads the screen.
        Game.StartReturning(_prepare);
        Game.Do("press UI_Splash.ProceedToGame", "wait 1");
    }

    [Fact]
    public void SettingsMuteAndHapticsAreSavedAndTheirLabelsChange()
    {
        ToMenu();
        // The half-second wait after opening Options lets the panel become active before the
        // screen is read; reading sooner would not list its texts.
        Game.Do("press PanelManager.EnableScreen Options", "wait 0.5");
        Assert.Contains("text: Mute", Game.Screen());
        Assert.Contains("text: Haptics:On", Game.Screen());

        // Both toggles are pressed before anything is read, so the single screen read afterwards
        // checks both labels together.
        Game.Do("press UI_Settings.ToggleMute", "press UI_Settings.ToggleHaptics");

        string screen = Game.Screen();
        Assert.Contains("text: Unmute", screen);
        Assert.Contains("text: Haptics:Off", screen);
        Assert.True(SaveData.IsGameMuted());
        Assert.True(SaveData.AreHapticsOff());
        // Muting sets the global volume to 0 and turning haptics off sets GameManager.hapticsOff.
        // The saved flags and the live state are checked separately because either one could
        // change without the other.
        Assert.Equal(0f, AudioController.GetGlobalVolume());
        Assert.True(GameManager.hapticsOff);

        // A second press of each toggle is expected to undo the first, bringing the volume back to
        // 1.
        Game.Do("press UI_Settings.ToggleMute", "press UI_Settings.ToggleHaptics");
        Assert.False(SaveData.IsGameMuted());
        Assert.False(SaveData.AreHapticsOff());
        Assert.Equal(1f, AudioController.GetGlobalVolume());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void SettingsDebugToolsAreHiddenButUnlockEverythingAndToggleGodMode()
    {
        ToMenu();
        Game.Do("press PanelManager.EnableScreen Options", "wait 0.5");
        // The debug buttons have no visible label on the Options screen, yet pressing them by name
        // still works.
        Assert.DoesNotContain("God Mode", Game.Screen());

        Game.Do("press UI_Settings.DebugUnlockAllCharacters", "press UI_Settings.DebugUnlockAllTorches", "press UI_Settings.ToggleGodMode");

        Assert.All(DataManager.characterStrings, id => Assert.Equal(CharacterLockState.Unlocked, SaveData.IsCharacterUnlocked(id)));
        Assert.All(DataManager.torchStrings, id => Assert.Equal(CharacterLockState.Unlocked, SaveData.IsTorchUnlocked(id)));
        Assert.True(Player.Instance.godMode);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void ResetDataAsksThenClearsEverythingAndReturnsToTheSplash()
    {
        // The highscore is written inside the prepare step, before the scene loads, as a returning
        // player's save would hold it. The coins are added once the menu is up.
        ToMenu(() => SaveData.SetHighscore(500));
        CurrencyManager.AddCurrency(1000);
        Game.Do("press PanelManager.EnableScreen Options", "wait 0.5", "press UI_Settings.ResetDataPopup", "wait 0.5");
        Assert.Contains("All progress will be deleted. Are you sure?", Game.Screen());

        // The two-second wait covers the popup closing and the return to the splash. After it,
        // neither the menu nor the popup panel may still be shown.
        Game.Do("press PopupWindowUI.PopupConfirmed", "wait 2");

        string screen = Game.Screen();
        Assert.Contains("panel: Splash", screen);
        Assert.DoesNotContain("panel: MainMenu", screen);
        Assert.DoesNotContain("panel: Popups", screen);
        Assert.Equal(0, SaveData.GetHighscore());
        // The tutorial flag is cleared as well, so the player counts as new again.
        Assert.False(SaveData.ISFTUEComplete());
        Assert.True(CurrencyManager.CurrentCoins == 0);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void RestorePurchasesGoesToTheStoreWhichHasNothingToRestore()
    {
        ToMenu();
        Game.Do("press PanelManager.EnableScreen Options", "wait 0.5");
        // The log is cleared only after Options is open, so the assertion below can only match
        // lines written by the restore itself.
        Log.Clear();

        Game.Do("press UI_Settings.RestorePurchases", "wait 0.5");

        Assert.Contains(Log.Lines, l => l.Contains("IAP: restore finished: True"));
        Assert.False(SaveData.GetNoAds());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void LanguageNextPreviousAndByIndexChangeTheTexts()
    {
        ToMenu();
        Game.Do("press PanelManager.EnableScreen Options", "wait 0.5");
        Assert.Contains("text: Close", Game.Screen());

        // Index 1 selects French. The chosen index is also saved under the CurrentLanguage key,
        // which the next assertion reads back.
        Game.Do("press LocNotifier.ChangeLanguage 1");
        Assert.Contains("text: Fermer", Game.Screen());
        // The haptics label is read only after SetMuteAndHapticText rewrites it, and both steps
        // happen inside the same Do call.
        Assert.Contains("text: Vibrations:Activé", Game.Do("press UI_Settings.SetMuteAndHapticText", "screen"));
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLanguage"));
        // The language's own image and address.
        Assert.Equal("Logo_FR", PanelManager.Instance.panels[(int)PanelID.Splash].transform.Find("Logo").GetComponent<UnityEngine.UI.Image>().overrideSprite.name);
        Assert.Contains("OpenURL: https://example.com/fr/privacy", Game.Do("press LocalisedURLOpener.OpenURL"));

        // From French, the next language is Italian, which the CurrentLanguage key confirms.
        Game.Do("press LocNotifier.ChangeToNextLanguage");
        Assert.Contains("text: Close", Game.Screen());
        Assert.Equal((int)LocManager.Languages.Italian, PlayerPrefs.GetInt("CurrentLanguage"));

        Game.Do("press LocNotifier.ChangeToPreviousLanguage");
        Assert.Contains("text: Fermer", Game.Screen());

        // English wraps back to the last language.
        Game.Do("press LocNotifier.ChangeLanguage 0", "press LocNotifier.ChangeToPreviousLanguage");
        Assert.Equal(LocManager.Languages.Arabic, LocManager.instance.currentLanguage);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void BackKeyOnTheMenuAsksToQuitAndCallsTheActivity()
    {
        ToMenu();
        Log.Clear();

        // Escape on the main menu opens the quit prompt. That prompt shows the Ok label rather
        // than Yes, and the Halloween decoration stays hidden because no remote flag was set.
        Game.Do("key Escape", "wait 0.2");

        string screen = Game.Screen();
        Assert.Contains("panel: Popups", screen);
        Assert.Contains("Do you want to quit?", screen);
        Assert.Contains("text: " + LocManager.instance.Get(LocIDs.Confirm_Ok), screen);
        Assert.DoesNotContain("text: " + LocManager.instance.Get(LocIDs.Confirm_Yes), screen);
        Assert.DoesNotContain("panel: HalloweenDecoration", screen);

        // A second back while the prompt is up asks nothing more; closing it leaves the menu.
        Game.Do("key Escape", "wait 0.2", "press PopupWindowUI.PopupCancelled", "wait 0.2");
        screen = Game.Screen();
        Assert.DoesNotContain("panel: Popups", screen);
        Assert.Contains("panel: MainMenu", screen);
        // Cancelling the prompt must not reach the call that closes the app, so no log line from
        // it may appear.
        Assert.DoesNotContain(Log.Lines, l => l.Contains("QuiteGame"));

        // Only the prompt's confirm closes the game.
        Game.Do("key Escape", "wait 0.2", "press PopupWindowUI.PopupConfirmed");
        Assert.Contains(Log.Lines, l => l.Contains("QuiteGame"));
        Game.AssertNoExceptions();
    }

    [Fact]
    public void RateMeFeedbackLaterAndSeen()
    {
        // The menu's rate button shows only on iOS 11 (UI_MainMenu), so the popup is asked for directly.
        ToMenu();
        // PopupOrQueue shows the rate popup at once because no other popup is open.
        PopupWindowUI.instance.PopupOrQueue(PopupWindowContainer.PopupIDs.RateMe);
        Game.Do("wait 0.2");
        Assert.Contains("喜欢这个游戏吗？", Game.Screen());

        // Not enjoying: feedback goes to analytics and the popup closes.
        Log.Clear();
        // Argument 1 is expected to log feedback carrying the Too_Many_Ads reason, and the popup
        // then closes.
        Game.Do("press RateMePopup.SendFeedback 1", "wait 0.2");
        Assert.Contains(Log.Lines, l => l.Contains("Feedback Given") && l.Contains("Too_Many_Ads"));
        Assert.DoesNotContain("panel: Popups", Game.Screen());

        // Later: remembered, and the later button is gone the next time.
        PopupWindowUI.instance.PopupOrQueue(PopupWindowContainer.PopupIDs.RateMe);
        // RateMeLater only records the choice; the cancel press is what closes the popup. The next
        // time the popup opens, the later button's text is no longer on screen.
        Game.Do("wait 0.2", "press RateMePopup.RateMeLater", "press PopupWindowUI.PopupCancelled", "wait 0.2");
        Assert.True(SaveData.RateMeLater());
        PopupWindowUI.instance.PopupOrQueue(PopupWindowContainer.PopupIDs.RateMe);
        Game.Do("wait 0.2");
        Assert.DoesNotContain("以后再说", Game.Screen());

        // Rate: seen is counted.
        Game.Do("press RateMePopup.RateMeSeen");
        // Pressing the rate button once raises the saved counter from 0 to 1.
        Assert.Equal(1, SaveData.GetRateButtonCounter());
        Game.AssertNoExceptions();
    }

    /// <summary>A run until the player dies, then the end-of-round claim back to the menu.</summary>
    private static void PlayARound()
    {
        Game.Do("press UI_MainMenu.StartGame");
        // At most 240 waits of half a second, so up to 120 seconds of game time, are spent waiting
        // for the player to die. After that the round's coins are collected and play returns to
        // the menu.
        for (int i = 0; i < 240 && GameManager.currentGameState != GameState.GameOver; i++)
        {
            Game.Do("wait 0.5");
        }
        Game.Do("wait 2", "press UI_EOR.CollectCoins 0", "wait 2");
    }

    [Fact]
    public void UpdatePopupShowsOnceAfterARoundWhileTheRemoteFlagIsOn()
    {
        // The remote Halloween flag is set before the start so the scene reads it while it loads.
        Settings.Set("remote.Halloween", "1");
        try
        {
            ToMenu();
            Assert.Contains("panel: HalloweenDecoration", Game.Screen());
            PlayARound();
            string screen = Game.Screen();
            Assert.Contains("panel: MainMenu", screen);
            Assert.Contains("panel: Popups", screen);
            Assert.Contains(LocManager.instance.Get(LocIDs.Popup_Version_Upgrade_Title), screen);
            // The update popup appears after the first round and is marked seen at the same time.
            // That is why the second round below ends with no popup.
            Assert.True(SaveData.GetUpdateSeen());

            Game.Do("press PopupWindowUI.PopupConfirmed", "wait 0.2");
            PlayARound();
            Assert.DoesNotContain("panel: Popups", Game.Screen());
            Game.AssertNoExceptions();
        }
        finally
        {
            // Passing null removes the remote flag, so the tests after this one load without it.
            Settings.Set("remote.Halloween", null);
        }
    }

    [Fact]
    public void TwoPopupsShowOneAfterAnother()
    {
        ToMenu();
        bool confirmed = false;
        // The first popup carries a confirm callback. It sets the local flag, which proves the
        // callback ran once that popup was confirmed.
        PopupWindowUI.instance.PopupOrQueue(new PopupMessageBase.PopupInfo(LocIDs.Error_Network, null, LocIDs.Error_Network_Message, LocIDs.Confirm_Ok, PopupWindowContainer.PopupIDs.Default, null, () => confirmed = true));
        PopupWindowUI.instance.PopupOrQueue(new PopupMessageBase.PopupInfo(LocIDs.Popup_Quit_Title, null, LocIDs.Popup_Quit, LocIDs.Confirm_Yes, PopupWindowContainer.PopupIDs.YesNo));
        Game.Do("wait 0.2");
        string first = Game.Screen();
        string firstTitle = LocManager.instance.Get(LocIDs.Error_Network);
        Assert.Contains(firstTitle, first);
        // While the first popup is shown, the second waits in the queue; only confirming the first
        // lets it appear.
        Assert.DoesNotContain("Do you want to quit?", first);

        Game.Do("press PopupWindowUI.PopupConfirmed", "wait 0.2");
        Assert.True(confirmed);
        string second = Game.Screen();
        Assert.Contains("Do you want to quit?", second);
        Assert.DoesNotContain(firstTitle, second);

        Game.Do("press PopupWindowUI.PopupCancelled", "wait 0.2");
        Assert.DoesNotContain("panel: Popups", Game.Screen());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void SaveDataGettersReadWhatTheirSettersWroteAndClearAllDataClearsIt()
    {
        // A plain start with no prepare step. The setters below therefore write over empty save
        // data, and each getter reads back exactly what its setter wrote.
        Game.Start();
        SaveData.SetCurrentCoinsMultiplier(2.5f);
        SaveData.SetPlayerDeathCount(7);
        SaveData.SetPlayerDeathMilestoneIndex(3);
        SaveData.SetMutedState(1);
        SaveData.SetHapticState(1);
        SaveData.SetRateMeSeen();
        SaveData.SetFPPEndTime("2030-01-01");
        SaveData.SetFPPPurchased();
        SaveData.SetAchievement("ach_defeat_enemy_1", "{}");

        Assert.Equal(2.5f, SaveData.GetCurrentCoinMultiplier());
        Assert.Equal(7, SaveData.GetTotalDeathCount());
        Assert.Equal(3, SaveData.GetPlayerDeathMilestone());
        Assert.True(SaveData.IsGameMuted());
        Assert.True(SaveData.AreHapticsOff());
        Assert.Equal(1, SaveData.GetRateButtonCounter());
        // The keys the game also reads raw.
        Assert.Equal("2030-01-01", PlayerPrefs.GetString("FPPEndTime"));
        Assert.True(PlayerPrefs.HasKey("FppPurchased"));
        Assert.True(PlayerPrefs.HasKey("ach_defeat_enemy_1"));

        // After ClearAllData the multiplier reads its default of 1, the counts read 0, and raw
        // keys such as the achievement key are gone.
        SaveData.ClearAllData();
        Assert.Equal(1f, SaveData.GetCurrentCoinMultiplier());
        Assert.Equal(0, SaveData.GetTotalDeathCount());
        Assert.False(SaveData.IsGameMuted());
        Assert.False(SaveData.IsFPPPurchased());
        Assert.False(PlayerPrefs.HasKey("ach_defeat_enemy_1"));
    }

    [Fact]
    public void RemoteSettingsArriveAfterTheStartAndReachTheGame()
    {
        // The remote value is set before the start and is expected to reach
        // GameManager.eventsVersion as 4.
        Settings.Set("remote.EventsVersion", "4");
        try
        {
            Game.Start();
            Assert.Equal(4, GameManager.eventsVersion);
        }
        finally
        {
            Settings.Set("remote.EventsVersion", null);
        }
        // Once the value is removed, a new start falls back to 1.
        Game.Start();
        Assert.Equal(1, GameManager.eventsVersion);
    }
}
