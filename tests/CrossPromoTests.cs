/*
 * Tests the cross-promotion popups with their promos served by a CrossPromoHost. It also covers
 * the leaderboard radio tabs, the back key and the main menu's leaderboards button. Each promo
 * test starts the host before the game and disposes it through using. The remote-settings test
 * sets its values before the game starts and clears them in finally, so later tests start without
 * them.
 */
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Cross promotion with the stand-in file host, and the leaderboard radio tabs, the back key and the leaderboards button.
/// </summary>
public class CrossPromoTests
{
    /// <summary>Starts the game with the cross-promo host up (the promo videos come from it).</summary>
    private static CrossPromoHost StartWithHost(System.Action _prepare = null)
    {
        // The host is started and mapped before the game launches, so it is already serving when
        // the game starts.
        CrossPromoHost host = CrossPromoHost.Start().MapForGame();
        Game.StartReturning(_prepare);
        // Gives the game one second of running before the caller acts.
        Game.Do("wait 1");
        return host;
    }

    [Fact]
    public void TheShippedBundleLoadsAndItsPromosShowAndOpenTheirTrackingAddress()
    {
        using (StartWithHost())
        {
            Game.Do("press CrossPromoPopUp.ShowSmallIcon", "wait 0.2");
            string screen = Game.Screen();
            Assert.Contains("panel: IconWindow", screen);
            // The promo shown is chosen by weight, so any one of the three bundled titles may
            // appear.
            Assert.True(screen.Contains("Lantern Trail") || screen.Contains("Ghost Garden") || screen.Contains("Moth Night"));
            // Clearing the log leaves only the lines caused by the following click.
            Log.Clear();
            Game.Do("click IconWindow");
            // The opened address is a click-tracking link that carries the device's advertising id
            // as a query value.
            Assert.Contains(Log.Lines, l => l.StartsWith("OpenURL: https://track.tenjin.io/v0/click/") && l.Contains("-code?advertising_id=38400000-8cf0-11bd-b23e-10b96e40000d"));

            // Each popup is closed before the next kind is shown, so the screen holds only one
            // popup window.
            Game.Do("press CrossPromoPopUp.ClosePopup", "press CrossPromoPopUp.ShowPromoPanel");
            Assert.Contains("panel: PanelWindow", Game.Screen());
            Log.Clear();
            Game.Do("click PanelImage");
            Assert.Contains(Log.Lines, l => l.StartsWith("OpenURL: https://track.tenjin.io/v0/click/"));

            Game.Do("press CrossPromoPopUp.ClosePopup", "press CrossPromoPopUp.ShowMultiPromoBanners");
            Assert.Contains("panel: TripleWindow", Game.Screen());
            // Besides the panel name, the popup records which layout it is showing.
            Assert.Equal(CrossPromoPopUp.PopupTypes.TripleWindow, CrossPromoPopUp.instance.currentPopupType);
            Log.Clear();
            Game.Do("click Banner_3");
            Assert.Contains(Log.Lines, l => l.StartsWith("OpenURL: https://track.tenjin.io/v0/click/"));
            Game.AssertNoExceptions();
        }

        // A promo the game drops (not on this platform) leaves its weight to the others, evenly when they have none.
        PromoDataProbabilitySet promos = new PromoDataProbabilitySet(new PromoData());
        // Three promos with no weights are in the set before the removal.
        promos.Add(new PromoData());
        promos.Add(new PromoData());
        promos.RemoveAt(0);
        // The two that remain split the total evenly, 50 each.
        Assert.Equal(new[] { 50f, 50f }, promos.weightings);
    }

    [Fact]
    public void RemoveSmallIconHidesTheIconThenCallsBack()
    {
        using (StartWithHost())
        {
            Game.Do("press CrossPromoPopUp.ShowSmallIcon", "wait 0.2");
            bool removed = false;
            // RemoveSmallIcon takes a callback that runs once the icon is hidden.
            CrossPromoPopUp.instance.RemoveSmallIcon(() => removed = true);
            // The wait gives the hiding time to finish before the flag is checked.
            Game.Do("wait 0.2");
            Assert.True(removed);
            Assert.DoesNotContain("panel: IconWindow", Game.Screen());
            Game.AssertNoExceptions();
        }
    }

    [Fact]
    public void RemoteSettingsChooseTheDownloadedBundleOrTurnThePromoOff()
    {
        // Set before any game start, so the game reads version 2 from its first launch.
        Settings.Set("remote.CrossPromoBundleVersion", "2");
        try
        {
            using (StartWithHost())
            {
                // The download starts 2 s after the remote values arrive; the videos follow.
                Game.Do("wait 3");
                // The version of the downloaded bundle is stored in PlayerPrefs.
                Assert.Equal(2, PlayerPrefs.GetInt("CrossPromoVersion"));
                Game.Do("press CrossPromoPopUp.ShowSmallIcon", "wait 0.2");
                string screen = Game.Screen();
                // Titles ending in 2 can only come from the version-2 bundle. The screen text is
                // passed as the failure message.
                Assert.True(screen.Contains("Lantern Trail 2") || screen.Contains("Ghost Garden 2") || screen.Contains("Moth Night 2"), screen);
            }

            // The promo is switched off while the bundle version is still set to 2.
            Settings.Set("remote.CrossPromoEnabled", "0");
            using (StartWithHost())
            {
                Game.Do("wait 3", "press CrossPromoPopUp.ShowSmallIcon", "wait 0.2");
                // With the promo off, pressing ShowSmallIcon opens nothing.
                Assert.DoesNotContain("panel: IconWindow", Game.Screen());
            }
            Game.AssertNoExceptions();
        }
        finally
        {
            // Setting null clears the value, so the next test starts without it.
            Settings.Set("remote.CrossPromoBundleVersion", null);
            Settings.Set("remote.CrossPromoEnabled", null);
        }
    }

    [Fact]
    public void RadioTabsSwitchTheLeaderboardScreens()
    {
        Game.StartReturning();
        Game.Do("press UI_Splash.ProceedToGame", "wait 1", "press PanelManager.EnableScreen GlobalHighscore", "wait 0.5");
        // The high-score screen opens on its first tab, and the second tab's label is hidden.
        Assert.Contains("今日排行", Game.Screen());
        Assert.DoesNotContain("全部排行", Game.Screen());

        Game.Do("press RadioController.NextScreen", "wait 0.5");
        Assert.Contains("全部排行", Game.Screen());
        Assert.DoesNotContain("今日排行", Game.Screen());

        Game.Do("press RadioController.PreviousScreen", "wait 0.5");
        Assert.Contains("今日排行", Game.Screen());
        // SetScreen counts from zero, so 1 is the second tab.
        Game.Do("press RadioController.SetScreen 1", "wait 0.5");
        Assert.Contains("全部排行", Game.Screen());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void BackKeyPressesTheOpenScreensBackButton()
    {
        Game.StartReturning();
        Game.Do("press UI_Splash.ProceedToGame", "wait 1", "press PanelManager.EnableScreen Options", "wait 0.5");
        Assert.Contains("panel: Options", Game.Screen());

        // Escape acts like the Options screen's back button and returns to the main menu.
        Game.Do("key Escape", "wait 0.2");

        string screen = Game.Screen();
        Assert.DoesNotContain("panel: Options", screen);
        Assert.Contains("panel: MainMenu", screen);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void LeaderboardsButtonOpensTheLeaderboards()
    {
        Game.StartReturning();
        Game.Do("press UI_Splash.ProceedToGame", "wait 1");
        Log.Clear();
        Game.Do("press UI_MainMenu.OpenLeaderboards");
        // The button both opens the platform's leaderboard UI and logs a screen visit.
        Assert.Contains(Log.Lines, l => l == "Social.ShowLeaderboardUI");
        Assert.Contains(Log.Lines, l => l.Contains("Screen Visited"));
    }
}
