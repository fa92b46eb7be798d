/*
 * Drives the tournament screen against a TournamentServer that each test starts and disposes
 * through using. Game.StartReturning must run before OpenDuels, which goes from the splash to the
 * menu and opens the screen. A new player then passes Welcome, and PlayMatch plays the selected
 * tournament and collects the coins. Results are checked on the screen print, through DuelsPanel,
 * and in PlayerPrefs. Remote settings that a test changes are cleared in finally or stay changed
 * for the rest of that test. One test keeps the server's state in a file, so a second server sees
 * the first server's players and tokens.
 */
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The tournament screen (DuelsManager) against the stand-in tournament server, from the menu's
/// PanelManager.EnableScreen(PanelID.Duels) to the prize.
/// </summary>
public class DuelsTests
{
    /// <summary>A returning player at the menu opens the tournament screen.</summary>
    private static void OpenDuels()
    {
        // The 0.2 s wait gives the screen's first server call time to answer before anything is
        // checked.
        Game.Do("press UI_Splash.ProceedToGame", "wait 1", "press PanelManager.EnableScreen Duels", "wait 0.2");
    }

    /// <summary>The welcome screen: the player's name typed into its field, then accepted.</summary>
    private static void Welcome(string _name)
    {
        // The name is typed into the field before acceptance. It is then stored under
        // DuelsPlayerName, as the first test checks.
        Game.Do("type Text_PlayerName " + _name, "press DuelsManager.WelcomeScreenAccepted", "wait 0.2");
    }

    /// <summary>Plays the selected tournament: the run ends when an enemy reaches the player (no torch), then the coins are collected.</summary>
    private static void PlayMatch()
    {
        // The fixed 60 s assumes the run is over by then. CollectCoins 0 leaves the end-of-round
        // panel, and the final wait lets the screen settle.
        Game.Do("press TournamentDetails.PlayTournament", "wait 60", "press UI_EOR.CollectCoins 0", "wait 2");
    }

    /// <summary>The tournament screen's part of the screen's print.</summary>
    private static string DuelsPanel(string _screen)
    {
        // Starting one character past the match lets the next IndexOf find the following panel
        // instead of this one. For example, "panel: Duels\nX\npanel: Menu" leaves "anel:
        // Duels\nX\n". Another panel must follow, or Substring throws.
        string panel = _screen.Substring(_screen.IndexOf("panel: Duels") + 1);
        return panel.Substring(0, panel.IndexOf("panel: "));
    }

    [Fact]
    public void FirstOpeningRegistersTheNamedPlayerAndListsLiveTournamentsFeaturedFirst()
    {
        using (TournamentServer server = TournamentServer.Start().MapForGame())
        {
            Game.StartReturning();
            OpenDuels();
            Assert.Contains("欢迎参加锦标赛", Game.Screen());

            Welcome("Ana");

            string screen = Game.Screen();
            // The featured Voucher Cup is listed before Night Run, and an ended tournament is left
            // out.
            Assert.True(screen.IndexOf("Voucher Cup") >= 0 && screen.IndexOf("Voucher Cup") < screen.IndexOf("Night Run"), screen);
            Assert.DoesNotContain("Harvest Run", screen);
            Assert.DoesNotContain("欢迎参加锦标赛", screen);
            // The welcome name is stored locally, which together with the token lets later
            // openings skip the welcome.
            Assert.Equal("Ana", PlayerPrefs.GetString("DuelsPlayerName"));

            // The next opening authenticates with the stored token, without the welcome screen.
            Game.Do("press DuelsManager.CloseDuels", "wait 0.2", "press PanelManager.EnableScreen Duels", "wait 0.2");
            screen = Game.Screen();
            Assert.DoesNotContain("欢迎参加锦标赛", screen);
            Assert.Contains("Night Run", screen);
            Game.AssertNoExceptions();
        }
    }

    [Fact]
    public void NoLiveTournamentShowsTheEmptyMessage()
    {
        using (TournamentServer server = TournamentServer.Start().MapForGame())
        {
            // Ending both live tournaments leaves nothing to list.
            server.EndTournament("night-run");
            server.EndTournament("voucher-cup");
            Game.StartReturning();
            OpenDuels();
            Welcome("Ana");

            string screen = Game.Screen();
            Assert.Contains("暂无锦标赛", screen);
            Assert.DoesNotContain("Night Run", screen);
            Game.AssertNoExceptions();
        }
    }

    [Fact]
    public void AMatchScoreReachesTheLeaderboardAndAfterTheEndTheFirstPrizePaysCoins()
    {
        using (TournamentServer server = TournamentServer.Start().MapForGame())
        {
            Game.StartReturning();
            OpenDuels();
            Welcome("Ana");
            // The second row (the featured Voucher Cup comes first).
            Game.Do("click selectButton 2", "wait 0.2");
            // The details show the prize for first place.
            Assert.Contains("#1: First Prize", Game.Screen());

            PlayMatch();

            // The leaderboard, ranked by the server from the scores sent: the run's score beats Mara's 3.
            string screen = Game.Screen();
            // The test reads the run's score from the saved high score.
            int score = SaveData.GetHighscore();
            Assert.True(score > 3);
            // The rows read tournament name, rank, player name and score, in rank order.
            Assert.Contains("text: Night Run\ntext: 1\ntext: Ana\ntext: " + score + "\ntext: 2\ntext: Mara\ntext: 3\n", screen);

            // Ending the tournament makes the result claimable on the next opening.
            server.EndTournament("night-run");
            string coins = CurrencyManager.CurrentCoins.ToString();
            Game.Do("press DuelsManager.CloseDuels", "wait 0.2", "press PanelManager.EnableScreen Duels", "wait 0.2");
            screen = Game.Screen();
            Assert.Contains("#1", screen);
            Assert.Contains("First Prize", screen);

            Game.Do("press RecentTournamentPopup.ClaimOrClose", "wait 0.2");
            // The first prize adds firstPrizeMinimum coins to the balance taken before the claim.
            Assert.Equal(int.Parse(coins) + DesignManager.Instance.firstPrizeMinimum, int.Parse(CurrencyManager.CurrentCoins.ToString()));
            Assert.DoesNotContain("First Prize", Game.Screen());
            // A claimed result is removed from the stored list of recent matches.
            Assert.DoesNotContain("matchId", PlayerPrefs.GetString("MatchesAndTournamentsRecentlyPlayed"));
            Game.AssertNoExceptions();
        }
    }

    [Fact]
    public void AFeaturedMatchIsAHordeRunAndItsRealWorldPrizeOpensTheClaimAddress()
    {
        using (TournamentServer server = TournamentServer.Start().MapForGame())
        {
            Game.StartReturning();
            OpenDuels();
            Welcome("Ana");
            // Row 1 is the featured Voucher Cup.
            Game.Do("click selectButton 1", "wait 0.2");
            Assert.Contains("#1: Gift Voucher", Game.Screen());

            Game.Do("press TournamentDetails.PlayTournament", "wait 1");
            // The featured tournament's run starts as the Horde minigame, not a normal run.
            Assert.Equal(MinigameType.Horde, MinigameManager.currentMinigame);
            Game.Do("wait 60", "press UI_EOR.CollectCoins 0", "wait 2");
            Assert.Contains("Voucher Cup", Game.Screen());

            server.EndTournament("voucher-cup");
            Game.Do("press DuelsManager.CloseDuels", "wait 0.2", "press PanelManager.EnableScreen Duels", "wait 0.2");
            Assert.Contains("Gift Voucher", Game.Screen());

            Log.Clear();
            Game.Do("press RecentTournamentPopup.ClaimOrClose", "wait 0.2");
            // A real-world prize is claimed by opening an address with the prize as a query value,
            // not by paying coins.
            Assert.Contains(Log.Lines, l => l.StartsWith("OpenURL: https://prizes.example.com/claim?prize="));

            // Claimed once, it is not offered again.
            Game.Do("press DuelsManager.CloseDuels", "wait 121", "press PanelManager.EnableScreen Duels", "wait 0.2");
            Assert.DoesNotContain("Gift Voucher", Game.Screen());
            Assert.DoesNotContain("matchId", PlayerPrefs.GetString("MatchesAndTournamentsRecentlyPlayed"));
            Game.AssertNoExceptions();
        }
    }

    [Fact]
    public void ARunEnteredWithNoAttemptLeftIsNotScored()
    {
        using (TournamentServer server = TournamentServer.Start().MapForGame())
        {
            Game.StartReturning();
            OpenDuels();
            Welcome("Ana");
            Game.Do("click selectButton 1", "wait 0.2");
            PlayMatch();
            // Two more matches after the first make three attempts at the same tournament.
            for (int i = 0; i < 2; i++)
            {
                Game.Do("press DuelsManager.CloseLeaderboardsScreen", "wait 0.2");
                PlayMatch();
            }
            // The board is saved as the baseline that the refused attempt must leave unchanged.
            string board = Game.Screen();

            // The Voucher Cup's 4th attempt: entering is refused, and the longer run (god mode) does not reach the leaderboard.
            Game.Do("press DuelsManager.CloseLeaderboardsScreen", "wait 0.2", "press TournamentDetails.PlayTournament", "wait 1", "key G", "wait 60", "key G", "wait 60", "press UI_EOR.CollectCoins 0", "wait 2");
            // Equal panels show that the fourth run changed no score on the board.
            Assert.Equal(DuelsPanel(board), DuelsPanel(Game.Screen()));
            Game.AssertNoExceptions();
        }
    }

    [Fact]
    public void ALaterLaunchOnTheSameSavedDataAndServerStateListsTheTournamentsWithoutTheWelcome()
    {
        // A fresh folder named by a 32-digit Guid keeps this state file apart from every other
        // run.
        string state = Path.Combine(Path.GetTempPath(), "duels-tests-" + System.Guid.NewGuid().ToString("N"), "server.json");
        string saved;
        using (TournamentServer server = TournamentServer.Start(state).MapForGame())
        {
            Game.StartReturning();
            // Saved so that the second launch uses the same player data.
            saved = Settings.PersistentDataPath;
            OpenDuels();
            Welcome("Ana");
            Assert.Contains("Night Run", Game.Screen());
            // Quitting writes the saved data before the first server is disposed.
            Game.Do("quit");
        }

        using (TournamentServer server = TournamentServer.Start(state).MapForGame())
        {
            // Game.Start reuses the earlier data path, so the stored token is sent to a server
            // rebuilt from the same state file.
            Game.Start(() => Settings.PersistentDataPath = saved);
            OpenDuels();
            string screen = Game.Screen();
            Assert.DoesNotContain("欢迎参加锦标赛", screen);
            Assert.DoesNotContain("Network Error", screen);
            Assert.Contains("Night Run", screen);
            Game.AssertNoExceptions();
        }
    }

    [Fact]
    public void AnEventsVersionTooNewAsksForAnUpdateAndClosesTheScreen()
    {
        using (TournamentServer server = TournamentServer.Start().MapForGame())
        {
            // A version of 4 is set before the screen opens.
            Settings.Set("remote.EventsVersion", "4");
            try
            {
                Game.StartReturning();
                OpenDuels();
            }
            finally
            {
                // Cleared right after opening, because the value only needs to be in place while
                // the screen checks it.
                Settings.Set("remote.EventsVersion", null);
            }

            string screen = Game.Screen();
            Assert.Contains("Update Required", screen);
            // The update prompt replaces the tournament screen instead of opening it.
            Assert.DoesNotContain("panel: Duels", screen);
            Game.AssertNoExceptions();
        }
    }

    [Fact]
    public void AFailedCallShowsTheNetworkErrorPopupAndClosesTheScreen()
    {
        using (TournamentServer server = TournamentServer.Start().MapForGame())
        {
            Game.StartReturning();
            OpenDuels();
            Welcome("Ana");
            Game.Do("press DuelsManager.CloseDuels", "wait 0.2");

            // The API key setting missing: the server refuses the call.
            Settings.Set("remote." + TournamentServer.ApiKeySetting, null);
            Game.Do("press PanelManager.EnableScreen Duels", "wait 0.2");
            string screen = Game.Screen();
            Assert.Contains("Network Error", screen);
            Assert.DoesNotContain("panel: Duels", screen);

            // The server gone: the call cannot reach it.
            server.Dispose();
            // Confirming dismisses the popup, so the next check sees only a popup raised by the
            // new attempt.
            Game.Do("press PopupWindowUI.DefaultConfirmCallback", "wait 0.2");
            Assert.DoesNotContain("Network Error", Game.Screen());
            Game.Do("press PanelManager.EnableScreen Duels", "wait 0.2");
            screen = Game.Screen();
            Assert.Contains("Network Error", screen);
            Assert.DoesNotContain("panel: Duels", screen);
            Game.AssertNoExceptions();
        }
    }

    [Fact]
    public void WithoutTheGamePublicKeySettingANewPlayerGetsTheNetworkErrorPopup()
    {
        using (TournamentServer server = TournamentServer.Start().MapForGame())
        {
            // Without this setting, a new player's registration after the welcome fails.
            Settings.Set("remote." + TournamentServer.PublicKeySetting, null);
            Game.StartReturning();
            OpenDuels();
            Welcome("Ana");

            string screen = Game.Screen();
            Assert.Contains("Network Error", screen);
            Assert.DoesNotContain("panel: Duels", screen);
            Game.AssertNoExceptions();
        }
    }
}
