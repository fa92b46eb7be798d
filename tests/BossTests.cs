using System.Linq;
using Keiwando.BigInteger;
using UnityEngine;
using Xunit;

/// <summary>
/// The miniboss fight in the graveyard and the minigame runs.
/// The way to the graveyard is walked with the game's debug key G (god mode) on; it is switched off
/// in the arena, where the waves are burned with the torch.
/// </summary>
public class BossTests
{
    [Fact]
    public void GraveyardStartsTheFightAndBurningTheWavesWinsIt()
    {
        StartRun("press UI_MainMenu.StartGame");
        Assert.True(GameObject.Find("BossMarker").activeInHierarchy);

        WalkToGraveyard();
        Assert.True(GameObject.Find("BossMarkerNear").activeInHierarchy);
        Assert.Empty(EnemyManager.Instance.activeEnemies);
        Assert.DoesNotContain(Player.TorchTurnedOff?.GetInvocationList() ?? new System.Delegate[0], d => d.Target is Enemy e && e == null);
        Assert.DoesNotContain(GameObject.Find("ObstacleKits").GetComponentsInChildren<OBSKit>(), k => k.gameObject.activeInHierarchy);

        Game.Do("wait 3");
        Assert.NotNull(GameObject.Find("Miniboss(Clone)"));
        Assert.True(MinibossManager.Instance.fightStarted);
        Assert.Equal(10f, CameraRig.Instance.followCam.transform.localPosition.y, 1);

        Burn(3);
        Game.Do("release", "wait 5");
        Assert.Equal(GameState.InGame, GameManager.currentGameState);
        Assert.Equal(3, MinibossManager.wavesPassed);
        Assert.Equal(1, CheckpointManager.Instance.bossesFoughtThisCheckpoint);
        Assert.Null(GameObject.Find("Miniboss(Clone)"));
        Assert.Equal(7f, CameraRig.Instance.followCam.transform.localPosition.y, 1);
        Assert.Contains(GameObject.Find("ObstacleKits").GetComponentsInChildren<OBSKit>(), k => k.gameObject.activeInHierarchy);
        float z = Player.Instance.GetNodePositon().z;
        Game.Do("wait 1");
        Assert.True(Player.Instance.GetNodePositon().z > z);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void DyingInTheFightEndsTheRun()
    {
        StartRun("press UI_MainMenu.StartGame");
        GameObject ghost = GameObject.Find("ObstacleKits").GetComponentsInChildren<OBSKit>().First().enemyPrefabs[0];
        WalkToGraveyard();

        // Caught while the camera still moves to the fight: it ends in the death pose.
        EnemyManager.Instance.SpawnEnemy(ghost, Player.Instance.GetNodePositon(), null);
        Game.Do("wait 3");
        Assert.Equal(4f, CameraRig.Instance.followCam.transform.localPosition.y, 1);
        Assert.Contains("panel: EOR", Game.Screen());

        StartRun("press UI_MainMenu.StartGame");
        WalkToGraveyard();
        Game.Do("wait 15");
        Assert.Equal(0, MinibossManager.wavesPassed);
        Assert.Contains("panel: EOR", Game.Screen());
        Assert.False(MinibossManager.Instance.fightStarted);
        Assert.Null(GameObject.Find("Miniboss(Clone)"));
        Game.AssertNoExceptions();
    }

    [Fact]
    public void BossBattlePaysTheOwlRewardPerWaveAndFinishRestoresTheNormalGame()
    {
        StartRun("press MinigameNotifier.StartMinigame");
        Assert.True(MinigameManager.minigameActive);
        Assert.Equal(MinigameType.BossBattle, MinigameManager.currentMinigame);
        Assert.Contains("波数", Game.Screen());

        WalkToGraveyard();
        Burn(2);
        Game.Do("release", "wait 15");

        BigInteger owl = Player.Instance.upgradeSystem.CalculateRewardForOwl();
        BigInteger expected = GameManager.MultiplierBigIntByFloat(owl, DesignManager.Instance.percentageOfOwlForBossMinigame) * MinibossManager.wavesPassed;
        Assert.True(MinibossManager.wavesPassed >= 2);
        Assert.Equal(expected, GameManager.Instance.CoinsEarnedThisRound);
        string screen = Game.Screen();
        Assert.Contains("panel: EOR", screen);
        Assert.Contains("WAVES BONUS", screen);
        Assert.Contains("text: " + MinibossManager.wavesPassed, screen);
        Assert.Equal(0, SaveData.GetHighscore());

        BigInteger coins = CurrencyManager.CurrentCoins;
        Game.Do("press UI_EOR.CollectCoins 0", "wait 2");
        Assert.False(MinigameManager.minigameActive);
        Assert.Equal(MinigameType.Normal, MinigameManager.currentMinigame);
        Assert.Equal(coins + expected, CurrencyManager.CurrentCoins);
        Game.Do("press UI_MainMenu.StartGame", "wait 1");
        Assert.Contains("下个阶段！", Game.Screen());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void HordePaysByDistancePlaysTheOverrideCharacterAndPassesNoCheckpoint()
    {
        Game.StartReturning();
        // The bat gets art of its own (every character shares one body here) so the played one shows.
        CharacterLoaderScriptable bat = DataManager.characterData["character_bat"];
        bat.artObj = Object.Instantiate(bat.artObj);
        bat.artObj.gameObject.SetActive(false);
        bat.artObj.name = "BatArt";
        Game.Do("press UI_Splash.ProceedToGame", "wait 1", "click Btn_Horde", "wait 1");

        Assert.Equal(MinigameType.Horde, MinigameManager.currentMinigame);
        Assert.StartsWith("BatArt", Player.Instance.artParent.name);
        Assert.Equal("character_default", SaveData.GetCurrentCharacterString());

        // Past the first checkpoint's 200 m (god mode, ten times speed): the normal game's progress stays.
        Game.Do("key G", "hold F", "wait 8", "unhold F", "key G");
        for (int i = 0; i < 120 && GameManager.currentGameState != GameState.GameOver; i++)
        {
            Game.Do("wait 0.5");
        }
        int distance = GameManager.Instance.DistanceThisRound;
        Assert.True(distance > 200);
        Game.Do("wait 2");
        Assert.Equal(GameManager.MultiplierBigIntByFloat(distance, GameManager.Instance.currentCurrencyMultiplier), GameManager.Instance.CoinsEarnedThisRound);
        Assert.Equal(0, SaveData.GetCurrentMilestone());
        string screen = Game.Screen();
        Assert.Contains("panel: EOR", screen);
        Assert.Contains("text: " + distance, screen);

        // Back on the menu the distance panel shows the normal bar, not the horde's counter.
        Game.Do("press UI_EOR.CollectCoins 0", "wait 2");
        screen = Game.Screen();
        Assert.Contains("panel: MainMenu", screen);
        Assert.Contains("下个阶段！", screen);
        Assert.DoesNotContain("距离", screen);
        Game.AssertNoExceptions();
    }

    /// <summary>A returning player from the menu into a run started by _button.</summary>
    private static void StartRun(string _button)
    {
        Game.StartReturning();
        Game.Do("press UI_Splash.ProceedToGame", "wait 1", _button, "wait 1");
    }

    /// <summary>Walks with god mode on until the graveyard's trigger starts the fight, then switches it off.</summary>
    private static void WalkToGraveyard()
    {
        Game.Do("key G");
        for (int i = 0; i < 240 && GameManager.currentGameState != GameState.MiniBoss; i++)
        {
            Game.Do("wait 0.25");
        }
        Game.Do("key G");
        Assert.Equal(GameState.MiniBoss, GameManager.currentGameState);
        Assert.False(Player.Instance.godMode);
    }

    /// <summary>Holds the torch on while an enemy is within the beam's reach, as a player does, until _waves waves are burned.</summary>
    private static void Burn(int _waves)
    {
        bool touching = false;
        for (int i = 0; i < 400 && MinibossManager.wavesPassed < _waves && GameManager.currentGameState == GameState.MiniBoss; i++)
        {
            bool near = EnemyManager.Instance.activeEnemies.Any(e => e.position.z - Player.Instance.GetNodePositon().z < 9.8f);
            if (near != touching)
            {
                Game.Do(near ? "touch 540 1400" : "release");
                touching = near;
            }
            Game.Do("wait 0.25");
        }
        Assert.Equal(_waves, MinibossManager.wavesPassed);
    }
}
