using System;
using System.Globalization;
using Heyzap;
using Keiwando.BigInteger;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Upgrades, offline coins, the jackpot, the ads (end of round, interstitial, owl) and the share reward.
/// Prices with the scene's values: level 1 of damage 50, then 100, 125, ...; the owl
/// reward is the four next prices together (50 + 62 + 75 + 100 = 287 at level 0), offline coins 287 x 12 / 720
/// = 4 a minute.
/// </summary>
public class UpgradeTests
{
    private static BigInteger Coins => CurrencyManager.CurrentCoins;

    private static void ReturningWithCoins(long _coins, Action _prepare = null)
    {
        Game.StartReturning(() =>
        {
            // The balance is written in the invariant culture so the string parses the same way on
            // any machine locale.
            PlayerPrefs.SetString("BigIntCoins", _coins.ToString(CultureInfo.InvariantCulture));
            SaveData.SetUpgradesFTUEComplete();
            _prepare?.Invoke();
        });
        Game.Do("press UI_Splash.ProceedToGame", "wait 1");
    }

    /// <summary>The app comes back after _minutes away (the pause stamps the time; it is set back here).</summary>
    private static void AwayFor(double _minutes)
    {
        Game.Do("pause");
        // The time is stored as a DateTime.ToBinary value, written after the pause so the resume
        // reads the rewound time.
        PlayerPrefs.SetString("LastPlayedTime", DateTime.Now.AddMinutes(-_minutes).ToBinary().ToString(CultureInfo.InvariantCulture));
        Game.Do("resume", "wait 1");
    }

    /// <summary>A run without the torch: the first enemy reaches the player and the end-of-round screen shows.</summary>
    private static void PlayRoundToEOR()
    {
        // Without the torch, eight seconds are enough for the first enemy to reach the player.
        Game.Do("press UI_MainMenu.StartGame", "wait 8");
        Assert.Contains("panel: EOR", Game.Screen());
    }

    /// <summary>Where the owl's perch is seen on the screen, through the menu's 3D camera.</summary>
    private static string OwlOnScreen()
    {
        Vector3 point = UI3DBackground.Instance.Camera3D.WorldToScreenPoint(GameObject.Find("Owl").transform.position);
        // The screen point's x and y become the coordinates of a tap command.
        return point.x.ToString(CultureInfo.InvariantCulture) + " " + point.y.ToString(CultureInfo.InvariantCulture);
    }

    private static void OpenUpgrades(int _tab)
    {
        // Tab 0 is damage, 1 torch length and 2 battery life.
        Game.Do("press PanelManager.EnableScreen Stats", "press UI_Upgrades.SetTabActive " + _tab);
    }

    #region Flows
    [Fact]
    public void BuyingAnUpgradePaysRaisesTheLevelAndIsSaved()
    {
        ReturningWithCoins(1000);
        OpenUpgrades(0);
        string screen = Game.Screen();
        Assert.Contains("text: [1]", screen);
        Assert.Contains("text: 50", screen);
        Assert.Contains("text: Damage +0.0%", screen);

        Game.Do("press UI_Upgrades.PurchaseUpgrade");

        screen = Game.Screen();
        // 1000 − 50 = 950 after the first damage level.
        Assert.Equal(950, (int)Coins);
        Assert.Contains("text: 950", screen);
        Assert.NotNull(GameObject.Find("CounterIcon"));
        Assert.Contains("text: [2]", screen);
        Assert.Contains("text: 100", screen);
        Assert.Contains("text: Damage +10.0%", screen);
        // A new UpgradeSystem reads the saved counter, which shows the level was saved.
        Assert.Equal(1, new UpgradeSystem().DamageCounter);

        // The app is started again on the same saved data.
        Engine.Reset();
        Engine.LoadScene(GameScene.Build);
        Game.Do("wait 0.5", "press UI_Splash.ProceedToGame", "wait 1");
        OpenUpgrades(0);
        Assert.Contains("text: [2]", Game.Screen());
        Assert.Equal(950, (int)Coins);

        // An older version's balance moves over once: spent to zero, it is not paid again at the next start.
        Game.StartReturning(() =>
        {
            // The old "Coins" key holds 50; it is moved to the current balance once and, spent to
            // zero, it is not paid again after the restart.
            PlayerPrefs.SetString("Coins", "50");
            SaveData.SetUpgradesFTUEComplete();
        });
        Game.Do("press UI_Splash.ProceedToGame", "wait 1");
        Assert.Equal(50, (int)Coins);
        OpenUpgrades(0);
        Game.Do("press UI_Upgrades.PurchaseUpgrade");
        Assert.Equal(0, (int)Coins);
        Engine.Reset();
        Engine.LoadScene(GameScene.Build);
        Game.Do("wait 0.5");
        Assert.Equal(0, (int)Coins);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void UpgradesTakeEffectInTheRun()
    {
        ReturningWithCoins(1000);
        OpenUpgrades(0);
        Game.Do("press UI_Upgrades.PurchaseUpgrade");
        OpenUpgrades(2);
        Game.Do("press UI_Upgrades.PurchaseUpgrade");

        Game.Do("press UI_Upgrades.StartGame", "wait 2");

        // One level of damage gives a 1.1 burn multiplier and one of battery life gives 1.05 times
        // torchOnTime.
        Assert.Equal(1.1f, Player.Instance.TorchBurnMultiplier, 3);
        Assert.Equal(DesignManager.Instance.torchOnTime * 1.05f, Player.Instance.torchTimer, 3);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void OfflineCoinsAreOfferedOnResumeAndPaidOnceOrThreeTimesByAd()
    {
        ReturningWithCoins(0, () => PlayerPrefs.SetInt("FirstPlayPopup", 1));

        AwayFor(30);
        string screen = Game.Screen();
        Assert.Contains("panel: OfflineCoins", screen);
        // Thirty minutes at 4 coins a minute is 120, and the ad-for-triple offer shows 360.
        Assert.Contains("text: 120", screen);
        Assert.Contains("text: 360", screen);
        Game.Do("press UI_OfflineCoins.CollectCoins 0");
        Assert.Equal(120, (int)Coins);
        Assert.DoesNotContain("panel: OfflineCoins", Game.Screen());

        // The refetch after the ad fails: the ad still counts as watched, not as failed.
        AwayFor(30);
        HZIncentivizedAd.FailNextFetch();
        Game.Do("press UI_OfflineCoins.PlayAdForDouble");
        // The second absence adds the tripled 360 to the earlier 120, though the refetch after the
        // ad fails.
        Assert.Equal(120 + 360, (int)Coins);
        Assert.DoesNotContain("panel: OfflineCoins", Game.Screen());
        Assert.DoesNotContain("Ad Failed", Log.Lines);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void EndOfRoundTripleCoinsAdPaysThreeTimesTheRound()
    {
        ReturningWithCoins(0);
        PlayRoundToEOR();
        BigInteger before = Coins;
        BigInteger round = GameManager.Instance.CoinsEarnedThisRound;
        Assert.True(round > 0);

        Game.Do("press UI_EOR.PlayAdForDouble", "wait 1");

        // BigIntegers are compared as strings; the ad pays the round's coins three times.
        Assert.Equal((before + round * 3).ToString(), Coins.ToString());
        Assert.Contains("panel: MainMenu", Game.Screen());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void JackpotSpinPaysTheRoundTimesTheMultiplier()
    {
        ReturningWithCoins(0);
        PlayRoundToEOR();
        Assert.Equal(1f, SaveData.GetCurrentJackpot());
        BigInteger before = Coins;
        BigInteger round = GameManager.Instance.CoinsEarnedThisRound;

        Game.Do("press UI_EOR.OpenJackpot", "wait 1", "press UI_Jackpot.WatchAd", "wait 5");

        string screen = Game.Screen();
        // The multiplier is the first "text: x" after the popups panel in the screen text.
        int at = screen.IndexOf("text: x", screen.IndexOf("panel: Popups", StringComparison.Ordinal), StringComparison.Ordinal);
        Assert.True(at >= 0, screen);
        // at + 7 skips the seven characters of "text: x", and the number runs to the end of that
        // line.
        float multiplier = float.Parse(screen.Substring(at + 7).Split('\n')[0], CultureInfo.InvariantCulture);
        Assert.Contains(multiplier, new[] { 2f, 3f, 5f, 10f });
        Assert.Equal((before + GameManager.MultiplierBigIntByFloat(round, multiplier)).ToString(), Coins.ToString());
        // A spin spends the jackpot, from 1 down to 0.
        Assert.Equal(0f, SaveData.GetCurrentJackpot());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void InterstitialShowsOnReturningToTheMenuUnlessNoAds()
    {
        foreach (bool noAds in new[] { false, true })
        {
            ReturningWithCoins(0, () =>
            {
                if (noAds) SaveData.SetNoAds();
            });
            int shown = HZInterstitialAd.ShownCount;

            Game.Do("press UI_MainMenu.StartGame", "wait 3", "press UI_Distance.PauseGame", "wait 1", "press UI_Pause.ReturnToMenu", "wait 1");

            Assert.Contains("panel: MainMenu", Game.Screen());
            // An interstitial is shown on the way back to the menu, except when no-ads is owned.
            Assert.Equal(noAds ? shown : shown + 1, HZInterstitialAd.ShownCount);
        }
        Game.AssertNoExceptions();
    }

    [Fact]
    public void TappingTheOwlPlaysItsAdAndPaysTheOwlReward()
    {
        ReturningWithCoins(0);
        GameObject owl = GameObject.FindGameObjectWithTag("Owl");
        Assert.True(owl.activeInHierarchy);

        Game.Do("tap " + OwlOnScreen(), "wait 1");

        // At level 0 the owl pays 50 + 62 + 75 + 100 = 287.
        Assert.Equal(287, (int)Coins);
        Assert.Contains("text: 287", Game.Screen());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void ShareRewardPaysOncePerCooldown()
    {
        ReturningWithCoins(0);
        PlayRoundToEOR();
        Assert.Contains("panel: EOR", Game.Screen());
        BigInteger before = Coins;

        // Pressing share twice pays 287 only once.
        Game.Do("press UI_EOR.ShareReward", "press UI_EOR.ShareReward");
        Assert.Equal((before + 287).ToString(), Coins.ToString());

        Game.Do("press UI_EOR.CollectCoins 0", "wait 1");
        PlayRoundToEOR();
        before = Coins;
        Game.Do("press UI_EOR.ShareReward");
        // A share in the next round, still within the cooldown, pays nothing.
        Assert.Equal(before.ToString(), Coins.ToString());
        Game.AssertNoExceptions();
    }
    #endregion

    #region Rules
    [Fact]
    public void MaxedOrUnaffordableUpgradesCannotBeBought()
    {
        // Torch length is capped at a x2 multiplier; 200 levels are past it.
        ReturningWithCoins(10, () => PlayerPrefs.SetString("PlayerAttributes", "{\"batteryLengthCounter\":200}"));
        OpenUpgrades(1);
        UnityEngine.UI.Button buy = GameObject.Find("Btn_Upgrade").GetComponent<UnityEngine.UI.Button>();
        Assert.Contains("text: [MAX]", Game.Screen());
        // The label reads MAX and the buy button is disabled.
        Assert.False(buy.interactable);

        // Battery life reads its own multiplier against its own cap.
        Player.Instance.batteryLifeUpgradeIncrement.maxUpgradeAmount = 2f;
        OpenUpgrades(2);
        // Lowering the battery-life cap still shows level 1 on its own tab, because each upgrade
        // reads its own multiplier and cap.
        Assert.Contains("text: [1]", Game.Screen());

        OpenUpgrades(0);
        Game.Do("press UI_Upgrades.PurchaseUpgrade");
        // 10 coins do not cover the 50 for damage level 1, so nothing is paid and nothing is
        // saved.
        Assert.Equal(10, (int)Coins);
        Assert.Contains("text: [1]", Game.Screen());
        Assert.False(buy.interactable);
        Assert.Null(GameObject.Find("CounterIcon"));
        Assert.Equal(0, new UpgradeSystem().DamageCounter);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void OfflineCoinsNeedAMinuteAwayAndStopAtTheCap()
    {
        // The very first resume only marks the first play.
        ReturningWithCoins(0);
        // Without the FirstPlayPopup flag, the first resume only sets the flag and offers no
        // coins.
        AwayFor(30);
        Assert.DoesNotContain("panel: OfflineCoins", Game.Screen());

        ReturningWithCoins(0, () => PlayerPrefs.SetInt("FirstPlayPopup", 1));
        // Half a minute away is under the one-minute minimum.
        AwayFor(0.5);
        Assert.DoesNotContain("panel: OfflineCoins", Game.Screen());

        // Two days away pay maxOfflineMinutes (720) minutes.
        AwayFor(2 * 24 * 60);
        Assert.Contains("panel: OfflineCoins", Game.Screen());
        Game.Do("press UI_OfflineCoins.CollectCoins 0");
        // Two days are capped at 720 minutes: 720 × 4 = 2880 coins.
        Assert.Equal(720 * 4, (int)Coins);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void FailedOrCancelledAdsPayNoReward()
    {
        // No ad ready: the owl stays hidden and a tap on its place pays nothing.
        ReturningWithCoins(0, () => HZIncentivizedAd.FailNextFetch());
        // When the ad fetch fails, the owl character is not shown and a tap on its perch pays
        // nothing.
        Assert.Null(GameObject.Find("OwlCharacter"));
        Game.Do("tap " + OwlOnScreen());
        Assert.Equal(0, (int)Coins);

        // The owl's ad skipped.
        ReturningWithCoins(0);
        HZIncentivizedAd.NextResult = "incentivized_result_incomplete";
        Game.Do("tap " + OwlOnScreen(), "wait 1");
        Assert.Equal(0, (int)Coins);

        // The offline triple skipped: only the plain amount.
        ReturningWithCoins(0, () => PlayerPrefs.SetInt("FirstPlayPopup", 1));
        AwayFor(30);
        HZIncentivizedAd.NextResult = "incentivized_result_incomplete";
        Game.Do("press UI_OfflineCoins.PlayAdForDouble");
        // Skipping the triple ad still pays the plain 30 × 4 = 120.
        Assert.Equal(120, (int)Coins);

        // The jackpot's ad skipped: no spin, nothing paid, the jackpot kept.
        ReturningWithCoins(0);
        PlayRoundToEOR();
        BigInteger before = Coins;
        HZIncentivizedAd.NextResult = "incentivized_result_incomplete";
        Game.Do("press UI_EOR.OpenJackpot", "wait 1", "press UI_Jackpot.WatchAd", "wait 5");
        Assert.Equal(before.ToString(), Coins.ToString());
        // A skipped jackpot ad leaves the jackpot at 1 for a later spin.
        Assert.Equal(1f, SaveData.GetCurrentJackpot());
        Game.AssertNoExceptions();
    }
    #endregion
}
