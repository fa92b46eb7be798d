/*
 * Drives whole runs through the scripted game and checks what the player sees and what the game
 * state holds: walking, turning, the torch battery, enemies burning or reaching the player,
 * pausing, the end-of-round screen and checkpoints. Each test starts a returning player through
 * StartRun, which optionally edits the save data first and then presses through the splash and the
 * main menu. The script's waits and steps move game time on before each assertion. The Rules tests
 * clear or place enemies with the helpers, and most of them turn on god mode with key G so the
 * player survives while the torch or the distance is measured.
 */
using System.Linq;
using Keiwando.BigInteger;
using UnityEngine;
using Xunit;

/// <summary>
/// The run: start, walk, steer, torch, enemies, death, end of round, pause.
/// </summary>
public class RunTests
{
    #region Helpers
    /// <summary>
    /// _prepare is handed to Game.StartReturning so it runs on the save data before the scene reads
    /// it; the one-second wait lets the menu come up before StartGame is pressed.
    /// </summary>
    private static void StartRun(System.Action _prepare = null)
    {
        Game.StartReturning(_prepare);
        Game.Do("press UI_Splash.ProceedToGame", "wait 1", "press UI_MainMenu.StartGame");
    }

    /// <summary>
    /// Takes the first kit under the spawner's kitParent; First throws if no kit has spawned yet,
    /// so call this only after a run has started.
    /// </summary>
    private static OBSKit FirstKit()
    {
        return ObsKitSpawner.Instance.kitParent.GetComponentsInChildren<OBSKit>().First();
    }

    /// <summary>
    /// Picks the first enemy prefab in the first kit that carries a T component; First throws when
    /// that kit has no such prefab, which is why the burning test switches to Extreme kits.
    /// </summary>
    private static GameObject EnemyPrefab<T>() where T : Enemy
    {
        return FirstKit().enemyPrefabs.First(p => p.GetComponent<T>() != null);
    }

    /// <summary>
    /// _x moves the spawn sideways and _ahead forward along z from the player's node; for example
    /// (2.5, 3) puts an enemy 2.5 units to the side and 3 units ahead.
    /// </summary>
    private static Enemy SpawnAhead(GameObject _prefab, float _x, float _ahead)
    {
        Vector3 pos = Player.Instance.GetNodePositon() + new Vector3(_x, 0f, _ahead);
        return EnemyManager.Instance.SpawnEnemy(_prefab, pos, null);
    }
    #endregion

    #region Flows
    [Fact]
    public void StartingARunWalksForwardAndShowsDistance()
    {
        StartRun();
        Game.Do("wait 3");

        string screen = Game.Screen();
        Assert.Contains("panel: HUD", screen);
        Assert.Contains("panel: Distance", screen);
        Assert.DoesNotContain("panel: MainMenu", screen);
        int score = GameManager.Instance.CurrentScore;
        // One second of menu wait plus three seconds of walking should give about ten metres; the
        // window allows two either way.
        Assert.InRange(score, 8, 12);
        // The distance is checked in both of its labels, the "m" one and the other localized one.
        Assert.Contains("text: " + score + "m", screen);
        Assert.Contains("text: " + score + "米", screen);
        // The follow camera stays 5 to 7 units behind the player along z.
        Assert.InRange(CameraRig.Instance.followCam.transform.position.z - Player.Instance.GetNodePositon().z, -7f, -5f);
        Assert.NotEmpty(EnemyManager.Instance.activeEnemies);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void DraggingTurnsThePlayer()
    {
        StartRun();
        // The drag is 200 pixels right of the touch point; ten steps let the rotation settle
        // before it is read.
        Game.Do("touch 540 1500", "step 2", "drag 740 1500", "step 10");
        float right = Player.Instance.artParent.rotationNode.localEulerAngles.y;
        Game.Do("drag 340 1500", "step 10", "release", "step");
        float left = Player.Instance.artParent.rotationNode.localEulerAngles.y;

        // localEulerAngles.y wraps into 0 to 360, so a right turn reads 20 to 180 and a left turn,
        // a negative angle, reads 180 to 340; for example -30 degrees reads 330.
        Assert.InRange(right, 20f, 180f);
        Assert.InRange(left, 180f, 340f);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void HoldingTheScreenDrainsTheTorchAndReleasingRechargesIt()
    {
        StartRun();
        UnityEngine.UI.Image fill = GameObject.Find("BatteryFill").GetComponent<UnityEngine.UI.Image>();

        Game.Do("touch 540 1500", "wait 2");
        Assert.True(Player.Instance.artParent.IsTorchOn());
        // After two seconds held, about 3 s of torch is left and the battery fill is at about 0.6
        // of the bar.
        Assert.InRange(Player.Instance.torchTimer, 2.9f, 3.1f);
        Assert.InRange(fill.fillAmount, 0.55f, 0.65f);

        Game.Do("release", "wait 1");
        Assert.False(Player.Instance.artParent.IsTorchOn());
        // One second released brings the timer back up by about one second, to 3.9 to 4.1.
        Assert.InRange(Player.Instance.torchTimer, 3.9f, 4.1f);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void AnEnemyInTheBeamBurnsAndDies()
    {
        StartRun();
        // The smallest z is the enemy nearest the player ahead, so this is the first one the beam
        // can reach.
        Enemy ghost = EnemyManager.Instance.activeEnemies.OrderBy(e => e.position.z).First();

        Game.Do("wait 2", "touch 540 1500", "wait 2.5", "release", "step");

        // Unity overloads == so a destroyed object compares equal to null; this is how every burn
        // test checks for a death.
        Assert.True(ghost == null);
        Assert.DoesNotContain(ghost, EnemyManager.Instance.activeEnemies);
        Assert.True(GameManager.IsCurrentGameState(GameState.InGame));
        // The death effect having been recycled shows that the kill went through the normal death
        // path.
        Assert.True(PFXManager.recycledPFX.ContainsKey("EnemyDeathPFX"));
        Game.AssertNoExceptions();
    }

    [Fact]
    public void ATorchTurnedAwayFromAnEnemyLetsItReachThePlayer()
    {
        StartRun();

        // The torch on, turned away as the first ghost comes from ahead: the beam misses it.
        Game.Do("wait 3", "touch 540 1500", "step 2", "drag 790 1500", "wait 3.5");

        // With the torch held but turned far to the right, the first ghost is not burned and
        // reaches the player within the 3.5 s, so the round ends.
        Assert.True(GameManager.IsCurrentGameState(GameState.GameOver));
        Game.AssertNoExceptions();
    }

    [Fact]
    public void AnEnemyReachingThePlayerEndsTheRoundAndItsCoinsArePaid()
    {
        StartRun();
        BigInteger coins = CurrencyManager.CurrentCoins;

        Game.Do("wait 8");
        Assert.True(GameManager.IsCurrentGameState(GameState.GameOver));
        int score = GameManager.Instance.CurrentScore;
        // The round's score becomes the saved highscore.
        Assert.Equal(score, SaveData.GetHighscore());
        string screen = Game.Screen();
        Assert.Contains("panel: EOR", screen);
        BigInteger earned = GameManager.Instance.CoinsEarnedThisRound;
        Assert.True(earned > 0);
        Assert.Contains("text: " + earned, screen);

        Game.Do("press UI_EOR.CollectCoins 0", "wait 1");
        screen = Game.Screen();
        Assert.Contains("panel: MainMenu", screen);
        Assert.DoesNotContain("panel: EOR", screen);
        // Collecting adds exactly the round's coins to the balance read before the run.
        Assert.Equal(coins + earned, CurrencyManager.CurrentCoins);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void PauseFreezesTheRunAndQuitsToTheMenu()
    {
        StartRun();
        Game.Do("wait 2", "press UI_Distance.PauseGame", "step");
        Assert.Contains("panel: Pause", Game.Screen());
        float z = Player.Instance.GetNodePositon().z;
        Game.Do("wait 1");
        // Position z not changing over a one-second wait shows the run is frozen while paused.
        Assert.Equal(z, Player.Instance.GetNodePositon().z);

        Game.Do("press UI_Pause.ResumeGame", "wait 1");
        Assert.True(Player.Instance.GetNodePositon().z > z);
        Assert.DoesNotContain("panel: Pause", Game.Screen());

        Game.Do("press UI_Distance.PauseGame", "step");
        int score = GameManager.Instance.CurrentScore;
        Game.Do("press UI_Pause.ReturnToMenu", "wait 1");
        string screen = Game.Screen();
        Assert.Contains("panel: MainMenu", screen);
        Assert.DoesNotContain("panel: HUD", screen);
        Assert.Equal(score, SaveData.GetHighscore());
        Assert.Empty(EnemyManager.Instance.activeEnemies);
        // Leaving from the pause screen must put the time scale back to 1, or the next run would
        // start frozen.
        Assert.Equal(1f, Time.timeScale);

        // The next run has its distance bar and pause button again.
        Game.Do("press UI_MainMenu.StartGame", "wait 1", "press UI_Distance.PauseGame", "step");
        Assert.Contains("panel: Pause", Game.Screen());
        Game.AssertNoExceptions();
    }
    #endregion
    #region Rules
    [Fact]
    public void AnEmptyBatteryTurnsTheTorchOffCoolsDownAndRechargesToFull()
    {
        StartRun();
        // Key G turns on god mode so the run survives; holding for 5.2 s runs the battery out.
        Game.Do("key G", "touch 540 1500", "wait 5.2");
        Assert.False(Player.Instance.artParent.IsTorchOn());
        // The torch goes into its cooldown, which at this point is between 1 s and
        // torchCooldownWhenDead.
        Assert.InRange(Player.Instance.torchCooldown, 1f, DesignManager.Instance.torchCooldownWhenDead);

        // Still held, but the cooldown keeps it off and nothing recharges yet.
        Game.Do("wait 1");
        Assert.True(Player.Instance.torchTimer <= 0f);
        Game.Do("release", "touch 540 1500", "step 2");
        // A fresh touch during the cooldown still does not light the torch.
        Assert.False(Player.Instance.artParent.IsTorchOn());

        Game.Do("release", "wait 6");
        // Six seconds released is enough to recharge from empty back to exactly torchOnTime.
        Assert.Equal(DesignManager.Instance.torchOnTime, Player.Instance.torchTimer);
        Game.Do("touch 540 1500", "step 2");
        Assert.True(Player.Instance.artParent.IsTorchOn());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void BurningRulesCriticalHitsExplodingGhoulsAndTheGoldenFairy()
    {
        // Extreme kits hold every kind of enemy; critical level 10000 always rolls a critical hit.
        StartRun(() =>
        {
            SaveData.SetCurrentKitDifficulty((int)ObsKitDifficulty.Extreme);
            // The critical counter is written as player attributes JSON before the scene loads.
            PlayerPrefs.SetString("PlayerAttributes", "{\"criticalCounter\":10000}");
        });
        Game.Do("key G");
        // The kit's own enemies are cleared so that only the spawned ones are in front of the
        // beam.
        EnemyManager.Instance.ClearAllEnemies();

        // A critical hit kills at once and pays criticalHitAmount (multiplier 1).
        BigInteger coins = CurrencyManager.CurrentCoins;
        Enemy skeleton = SpawnAhead(EnemyPrefab<Skeleton>(), 0f, 3f);
        Game.Do("touch 540 1500", "step 2", "release", "step 2");
        Assert.True(skeleton == null);
        Assert.Equal(coins + DesignManager.Instance.criticalHitAmount, CurrencyManager.CurrentCoins);

        // The ghoul takes the beast beside it along, but not the one far away.
        PlayerPrefs.SetString("PlayerAttributes", "{}");
        // Resetting the prefs alone does not change the running player, so a new UpgradeSystem
        // takes away the critical level before the ghoul part.
        Player.Instance.upgradeSystem = new UpgradeSystem();
        Enemy beast = SpawnAhead(EnemyPrefab<ForestBeast>(), 2.5f, 3f);
        // This beast is 8 units to the other side and 10 ahead, outside the ghoul's reach and
        // outside the beam.
        Enemy far = SpawnAhead(EnemyPrefab<ForestBeast>(), -8f, 10f);
        Enemy ghoul = SpawnAhead(EnemyPrefab<ExplodingGhoul>(), 0f, 3f);
        Game.Do("touch 540 1500", "step 2", "release", "step 2");
        Assert.True(ghoul == null);
        Assert.True(beast == null);
        Assert.False(far == null);

        // The golden fairy pays fairyCoinAmount.
        coins = CurrencyManager.CurrentCoins;
        Enemy fairy = SpawnAhead(EnemyPrefab<GoldenFairy>(), 0f, 3f);
        Game.Do("touch 540 1500", "step 2", "release", "step 2");
        Assert.True(fairy == null);
        Assert.Equal(coins + DesignManager.Instance.fairyCoinAmount, CurrencyManager.CurrentCoins);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void PastTheInstantKillDistanceAnEnemyBurnsForItsTimeToDieAndRecoversOutOfTheBeam()
    {
        StartRun();
        Game.Do("key G", "wait 8");
        EnemyManager.Instance.ClearAllEnemies();
        // With god mode on, 8 s carries the score past enemyInstantKillDistance, beyond which
        // enemies take their full time to die.
        Assert.True(GameManager.Instance.CurrentScore > EnemyManager.Instance.enemyInstantKillDistance);

        // Half a second in the beam and out again: the ghost (1.5 s to die) recovers.
        Enemy ghost = SpawnAhead(EnemyPrefab<Ghost>(), 0f, 6f);
        Game.Do("touch 540 1500", "wait 0.5", "release", "wait 0.5");
        Assert.False(ghost == null);

        // Then a full time to die in the beam burns it.
        Game.Do("touch 540 1500", "wait 1.2");
        // 1.2 s is short of the ghost's 1.5 s; with the extra 0.4 s it has had 1.6 s and burns.
        Assert.False(ghost == null);
        Game.Do("wait 0.4", "release", "step 2");
        Assert.True(ghost == null);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void EndOfRoundRestartReturnToMenuAndMarkers()
    {
        StartRun();
        Game.Do("wait 8", "press UI_EOR.CollectCoins 0", "wait 1");
        int best = SaveData.GetHighscore();
        // The first round sets a highscore, so a highscore marker is placed.
        Assert.NotNull(Object.FindObjectOfType<HighscoreMarker>());

        // Second round from the upgrades screen: dying short of the best leaves a death marker;
        // restarting works although the first round's coins were collected.
        Game.Do("press PanelManager.EnableScreen Stats", "press UI_Upgrades.StartGame", "wait 1");
        Game.Do("wait 8");
        Assert.True(GameManager.IsCurrentGameState(GameState.GameOver));
        Assert.NotNull(Object.FindObjectOfType<DeathMarker>());
        Game.Do("press UI_EOR.RestartGame", "wait 1");
        Assert.True(GameManager.IsCurrentGameState(GameState.InGame));
        Assert.Contains("panel: HUD", Game.Screen());

        // Back to the menu without the round's coins.
        // (RestartGame keeps the last round's kits, so the new ones start further ahead.)
        Game.Do("wait 11");
        Assert.Contains("panel: EOR", Game.Screen());
        BigInteger coins = CurrencyManager.CurrentCoins;
        best = GameManager.Instance.CurrentScore;
        Game.Do("press UI_EOR.ReturnToMenu", "wait 1");
        Assert.Contains("panel: MainMenu", Game.Screen());
        // Returning to the menu from the end-of-round screen pays none of the round's coins, but
        // the score is still saved as the highscore.
        Assert.Equal(coins, CurrencyManager.CurrentCoins);
        Assert.Equal(best, SaveData.GetHighscore());
        Game.AssertNoExceptions();
    }

    [Fact]
    public void ARunStartsAtTheLastCheckpointReachedAndKitsKeepComing()
    {
        StartRun(() =>
        {
            SaveData.SetCurrentMilestone(1);
            // The saved checkpoint is milestone 1 at 450; the run starts at z 200 to 205 and the
            // checkpoint object stands at z 450.
            SaveData.SetCurrentMilestoneValue(450);
        });
        Assert.InRange(Player.Instance.GetNodePositon().z, 200f, 205f);
        Assert.Equal(450f, GameObject.Find("Checkpoint(Clone)").transform.position.z);

        // With god mode on, 30 s of walking must keep kits coming.
        Game.Do("key G", "wait 30");
        float z = Player.Instance.GetNodePositon().z;
        OBSKit[] kits = ObsKitSpawner.Instance.kitParent.GetComponentsInChildren<OBSKit>();
        // The spawner holds exactly three kits here, at least one still ahead of the player.
        Assert.Equal(3, kits.Length);
        Assert.Contains(kits, k => k.transform.position.z > z);
        Assert.Contains(EnemyManager.Instance.activeEnemies, e => e.position.z > z);
        // Enemies more than 20 units behind the player have been removed.
        Assert.DoesNotContain(EnemyManager.Instance.activeEnemies, e => e.position.z < z - 20f);
        Game.AssertNoExceptions();
    }
    #endregion
}
