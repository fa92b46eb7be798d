/*
 * Covers the two tutorials and the debug keys. The first-run tutorial starts a moment after a new
 * player enters the game, freezes time until its two pages are paged through, and is marked
 * complete so it is not shown again. The upgrades tutorial shows once, back in the menu, when
 * coins cover an upgrade, and not while another menu panel is open. Key G toggles god mode,
 * holding F runs the game at ten times speed, and the debug clear resets the save data.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
    [Fact]
    public void FirstRunTutorialStopsTimeStepsThroughItsPagesAndNeverShowsAgain()
    {
        Game.Start();
        // A new player goes straight from the splash into a run; after 0.4 s the tutorial is not
        // up yet.
        Game.Do("press UI_Splash.ProceedToGame", "wait 0.4");
        Assert.DoesNotContain("panel: FTUE", Game.Screen());
        Assert.Equal(GameState.InGame, GameManager.currentGameState);

        Game.Do("wait 0.2");
        string screen = Game.Screen();
        Assert.Contains("panel: FTUE", screen);
        Assert.Contains("滑动以旋转手电筒", screen);
        // While the tutorial is shown, the time scale is 0 and the round's distance does not grow
        // over a one-second wait.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(GameState.FTUE, GameManager.currentGameState);
        int distance = GameManager.Instance.DistanceThisRound;
        Game.Do("wait 1");
        Assert.Equal(distance, GameManager.Instance.DistanceThisRound);

        Game.Do("press UI_FTUE.NextPanel");
        screen = Game.Screen();
        Assert.DoesNotContain("滑动以旋转手电筒", screen);
        Assert.Contains("PLAY", screen);
        // The second page alone does not yet mark the tutorial complete.
        Assert.False(SaveData.ISFTUEComplete());

        Game.Do("press UI_FTUE.NextPanel", "wait 1");
        Assert.DoesNotContain("panel: FTUE", Game.Screen());
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(GameState.InGame, GameManager.currentGameState);
        Assert.True(SaveData.ISFTUEComplete());
        Assert.True(GameManager.Instance.DistanceThisRound > distance);

        // The next run goes on without it.
        Game.Do("press UI_Distance.PauseGame", "press UI_Pause.ReturnToMenu", "wait 1", "press UI_MainMenu.StartGame", "wait 2");
        Assert.DoesNotContain("panel: FTUE", Game.Screen());
        Assert.Equal(GameState.InGame, GameManager.currentGameState);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void UpgradesTutorialShowsOnceWhenAffordableAndTheMenusPanelsAreClosed()
    {
        Game.StartReturning();
        // Right after the splash, asking for the upgrades tutorial shows nothing, since there are
        // no coins to spend.
        Game.Do("press UI_Splash.ProceedToGame", "wait 1", "press GameManager.ShowUpgradesFTUEIfNeccessary");
        Assert.DoesNotContain("panel: FTUE", Game.Screen());

        // A round's coins pay for an upgrade: back in the menu the tutorial shows, once.
        Game.Do("press UI_MainMenu.StartGame", "key G", "hold F", "wait 10", "key G", "wait 10", "unhold F", "press UI_EOR.CollectCoins 0", "wait 2");
        Assert.Contains("用金币升级你的手电筒", Game.Screen());
        Assert.True(SaveData.ISUpgradesFTUEComplete());
        GameObject.Find("Btn_OK").GetComponent<Button>().onClick.Invoke();
        Game.Do("press UI_MainMenu.StartGame", "hold F", "wait 10", "unhold F", "press UI_EOR.CollectCoins 0", "wait 2");
        Assert.Contains("panel: MainMenu", Game.Screen());
        Assert.DoesNotContain("panel: FTUE", Game.Screen());

        // A second session with 1000 coins but the settings panel open must not show the tutorial
        // or mark it complete.
        Game.StartReturning(() => PlayerPrefs.SetString("BigIntCoins", "1000"));
        Game.Do("press UI_Splash.ProceedToGame", "wait 1");
        GameObject.Find("Btn_Settings").GetComponent<Button>().onClick.Invoke();
        Game.Do("press GameManager.ShowUpgradesFTUEIfNeccessary");
        Assert.DoesNotContain("panel: FTUE", Game.Screen());
        Assert.False(SaveData.ISUpgradesFTUEComplete());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void DebugKeysSpeedUpAndToggleGodModeAndClearDataResetsTheSave()
    {
        Game.StartReturning(() =>
        {
            SaveData.UnlockCharacter("character_bat");
            SaveData.SetHighscore(500);
        });
        Game.Do("press UI_Splash.ProceedToGame", "wait 1", "press UI_MainMenu.StartGame", "key G");
        Assert.True(Player.Instance.godMode);

        int distance = GameManager.Instance.DistanceThisRound;
        Game.Do("wait 2");
        int normal = GameManager.Instance.DistanceThisRound - distance;
        Game.Do("hold F");
        Assert.Equal(10f, Time.timeScale);
        distance = GameManager.Instance.DistanceThisRound;
        Game.Do("wait 1");
        // Ten times speed makes one second of wait worth ten game seconds, about five times the
        // two-second normal distance; more than three times is required.
        Assert.True(GameManager.Instance.DistanceThisRound - distance > normal * 3);
        Game.Do("unhold F");
        Assert.Equal(1f, Time.timeScale);

        Game.Do("key G");
        Assert.False(Player.Instance.godMode);

        Game.Do("press UI_Distance.PauseGame", "press UI_Pause.ReturnToMenu", "wait 1");
        Assert.Contains("panel: MainMenu", Game.Screen());
        Assert.Equal(CharacterLockState.Unlocked, DataManager.characterData["character_bat"].lockState);
        // The debug clear relocks the bat and resets the highscore and the first-run tutorial.
        Assert.Equal("", Game.Do("press UI_MainMenu.DebugClearData"));
        Assert.Equal(CharacterLockState.Locked, DataManager.characterData["character_bat"].lockState);
        Assert.Equal(0, SaveData.GetHighscore());
        Assert.False(SaveData.ISFTUEComplete());
        Game.AssertNoExceptions();
    }
}
