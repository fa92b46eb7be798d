/*
 * Tests here start a run at a chosen milestone, with an optional prepare step and an optional god
 * mode. They then walk the player, move them forward or hold the torch, and check the coins,
 * power-up state, milestone data and unlocks. The helpers carry the shared steps: StartRunAtStage
 * sets the save data and starts the run, WaitForSpecial polls for a placed chest or power-up, and
 * BurnWhenAhead holds the torch on it until it is destroyed. EndRoundAndCollect waits for the
 * end-of-round screen and collects the coins. Every loop is bounded, so a run that never reaches
 * the expected state fails instead of hanging.
 */
using System;
using System.Linq;
using Keiwando.BigInteger;
using UnityEngine;
using Xunit;

/// <summary>
/// Chests, power-ups and coins in a run, checkpoints and milestones, the unlocks and the
/// free-item popups after the round.
/// </summary>
public class PickupTests
{
    #region Flows
    [Fact]
    public void ChestBurnedInRunPaysCoinsWithPopupAndCounter()
    {
        // Milestone 5 at 2000 with god mode on lets the player keep walking until a chest is
        // placed and reached.
        StartRunAtStage(5, 2000, true);

        GameObject chest = WaitForSpecial<ChestLogic>();
        BigInteger before = CurrencyManager.CurrentCoins;
        string screen = BurnWhenAhead(chest);

        // The payout is the chest amount scaled by the round's currency multiplier. The same value
        // must appear in the total, in the screen's "+" text and in the round's coin count.
        BigInteger pay = GameManager.MultiplierBigIntByFloat(DesignManager.Instance.chestCoinAmount, GameManager.Instance.currentCurrencyMultiplier);
        Assert.True(pay > 0);
        Assert.Equal(before + pay, CurrencyManager.CurrentCoins);
        Assert.Contains("text: +" + GameManager.Instance.GetCurrencyForUI(pay), screen);
        Assert.Contains("text: " + GameManager.Instance.GetCurrencyForUI(CurrencyManager.CurrentCoins), screen);
        Assert.Equal(pay, GameManager.Instance.CoinsThisRound);
        // A burned chest is taken out of the list of active special items.
        Assert.DoesNotContain(chest, PowerupManager.Instance.activeSpecialItems);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void PowerupBurnedRunsItsEffectThenEnds()
    {
        StartRunAtStage(5, 2000, true);

        GameObject pickup = WaitForSpecial<Powerup>();
        // The type is read before burning because the pickup object is destroyed once it bursts.
        PowerUpType type = pickup.GetComponent<Powerup>().powerupType;
        Assert.NotEqual(PowerUpType.None, type);
        string screen = BurnWhenAhead(pickup);

        Assert.Equal(type, PowerupManager.Instance.currentActivePowerup);
        string[] popup = { "TRIPLE SCORE!", LocManager.instance.Get(LocIDs.Powerup_Damage), LocManager.instance.Get(LocIDs.Powerup_Coins) };
        // The popup text is picked by the type's position in the array: SuperScore is 0,
        // SuperCharge is 1 and CoinFrenzy is 2.
        Assert.Contains("text: " + popup[new[] { PowerUpType.SuperScore, PowerUpType.SuperCharge, PowerUpType.CoinFrenzy }.ToList().IndexOf(type)], screen);
        Assert.NotNull(GameObject.Find("PowerupBar"));
        Assert.NotNull(GameObject.Find(type == PowerUpType.CoinFrenzy ? "PowerupCoin" : type == PowerUpType.SuperCharge ? "PowerupSupercharge" : "PowerupScore"));

        // The torch burns on a full battery while the power-up lasts.
        Game.Do("touch 540 1500", "wait 3");
        // After 3 seconds with the torch on, the timer still equals the full on-time times the
        // battery multiplier, to 3 decimal places. The power-up keeps the battery from draining.
        Assert.Equal(DesignManager.Instance.torchOnTime * Player.Instance.upgradeSystem.BatteryLifeMultiplier, Player.Instance.torchTimer, 3);
        Assert.Equal(type, PowerupManager.Instance.currentActivePowerup);

        // Waiting one whole active time after releasing the torch is enough for the power-up to
        // end and its bar to go away.
        Game.Do("release", "wait " + DesignManager.Instance.powerupActiveTime);
        Assert.Equal(PowerUpType.None, PowerupManager.Instance.currentActivePowerup);
        Assert.Null(GameObject.Find("PowerupBar"));
        Game.AssertNoExceptions();
    }

    [Fact]
    public void ReachingTheMilestoneRaisesDifficultyAndSetsTheNextTarget()
    {
        // The run starts at milestone 0, whose target is 200. Placing the player at 190 leaves 10
        // to walk within the 4-second wait.
        StartRunAtStage(0, 200, true);
        PlacePlayer(190f);
        Assert.Contains("text: 200米", Game.Screen());

        Game.Do("wait 4");

        // Reaching 200 moves the save to milestone 1 with target 450 and kit difficulty 1, which
        // the design side reads as Easy. The distance animator plays StageCleared, and both the
        // old target and the new one are shown.
        Assert.Equal(1, SaveData.GetCurrentMilestone());
        Assert.Equal(450, SaveData.GetCurrentMilestoneValue());
        Assert.Equal(1, SaveData.GetCurrentKitDifficulty());
        Assert.Equal(ObsKitDifficulty.Easy, DesignManager.Instance.globalKitDifficulty);
        Assert.True(EnemyManager.Instance.globalEnemyDifficultyMultiplier > 1f);
        Assert.Equal("StageCleared", UIManager.UI_Distance.GetComponent<Animator>().CurrentStateName);
        string screen = Game.Screen();
        Assert.Contains("text: 450米", screen);
        Assert.Contains("text: 200米", screen);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void MilestoneUnlockIsSavedAndEquippedFromTheFreeItemPopup()
    {
        // Without god mode an enemy can end the run, which EndRoundAndCollect waits for.
        StartRunAtStage(0, 200, false);
        PlacePlayer(190f);
        Game.Do("wait 4");

        Assert.Equal(CharacterLockState.Unlocked, SaveData.IsCharacterUnlocked("character_bat"));
        // The unlock is saved the moment the milestone is reached, but its popup only appears
        // after the round.
        Assert.DoesNotContain("免费解锁！", Game.Screen());

        EndRoundAndCollect();

        Assert.Contains("免费解锁！", Game.Screen());
        Assert.Equal("character_bat", FreeCharacterPopup.Instance.currentCharacterString);
        // The popup shows exactly one model of the unlocked character.
        Assert.Equal(1, GameObject.Find("CharacterLocation").transform.childCount);

        Game.Do("press PopupWindowUI.PopupConfirmed", "wait 1");

        Assert.Equal("character_bat", SaveData.GetCurrentCharacterString());
        string screen = Game.Screen();
        Assert.DoesNotContain("免费解锁！", screen);
        Assert.Contains("panel: MainMenu", screen);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void TwoUnlocksQueueTwoPopups()
    {
        // Milestone 4 at 1500 unlocks both a character and a torch. The torch's popup is shown
        // first and the character's popup waits as the one queued entry.
        StartRunAtStage(4, 1500, false);
        PlacePlayer(1490f);
        Game.Do("wait 4");

        Assert.Equal(CharacterLockState.Unlocked, SaveData.IsCharacterUnlocked("character_pumpkin"));
        Assert.Equal(CharacterLockState.Unlocked, SaveData.IsTorchUnlocked("torch_halloween"));

        EndRoundAndCollect();

        Assert.Contains("免费解锁！", Game.Screen());
        Assert.Equal("torch_halloween", FreeCharacterPopup.Instance.currentCharacterString);
        Assert.Single(PopupWindowUI.instance.PopupQueue);
        Game.Do("press PopupWindowUI.PopupConfirmed", "wait 0.5");

        Assert.Equal("torch_halloween", SaveData.GetCurrentTorchString());
        Assert.Contains("免费解锁！", Game.Screen());
        Assert.Equal("character_pumpkin", FreeCharacterPopup.Instance.currentCharacterString);
        Assert.Equal(1, GameObject.Find("CharacterLocation").transform.childCount);
        Game.Do("press PopupWindowUI.PopupConfirmed", "wait 0.5");

        Assert.Equal("character_pumpkin", SaveData.GetCurrentCharacterString());
        Assert.DoesNotContain("免费解锁！", Game.Screen());
        Game.AssertNoExceptions();
    }
    #endregion

    #region Rules
    [Fact]
    public void CoinFrenzyPaysEveryKillIntoTheCounterAndTheRound()
    {
        // Milestone 5 at 2000 with god mode on, so the touches below burn enemies without the run
        // ending.
        StartRunAtStage(5, 2000, true);
        BigInteger before = CurrencyManager.CurrentCoins;

        // What burning a CoinFrenzy pickup starts (Powerup.TriggerPowerup).
        PowerupManager.Instance.SetActivePowerUp(PowerUpType.CoinFrenzy);
        // The screen is read half a second before the frenzy ends, so the coin total it shows is
        // the one earned while the frenzy was active.
        Game.Do("touch 540 1500", "wait " + (DesignManager.Instance.powerupActiveTime - 0.5f));
        string screen = Game.Screen();
        Game.Do("release");

        BigInteger perKill = GameManager.MultiplierBigIntByFloat(DesignManager.Instance.coinFrenzyAmount, GameManager.Instance.currentCurrencyMultiplier);
        BigInteger earned = CurrencyManager.CurrentCoins - before;
        Assert.True(earned > 0, "no enemy was burned during the frenzy");
        // Each kill pays the frenzy amount times the multiplier. With a per-kill value of 10, for
        // example, 30 earned means three kills, while 25 would fail.
        Assert.True(earned % perKill == 0, earned + " is not a whole number of kills at " + perKill);
        Assert.Equal(earned, GameManager.Instance.CoinsThisRound);
        Assert.Contains("text: " + GameManager.Instance.GetCurrencyForUI(CurrencyManager.CurrentCoins), screen);

        // Once it ended, kills pay nothing (no critical upgrade yet).
        Game.Do("wait 1");
        // One more second lets the frenzy end. After that, 4 seconds of burning must leave the
        // coin total unchanged.
        BigInteger after = CurrencyManager.CurrentCoins;
        Game.Do("touch 540 1500", "wait 4", "release");
        Assert.Equal(after, CurrencyManager.CurrentCoins);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void LeavingTheRoundDuringAPowerupEndsItAndClearsThePickups()
    {
        StartRunAtStage(5, 2000, true);
        BurnWhenAhead(WaitForSpecial<Powerup>());
        Assert.NotEqual(PowerUpType.None, PowerupManager.Instance.currentActivePowerup);

        // Pausing and returning to the menu mid-power-up must end it, empty the active items and
        // reset both spawn timers to their intervals. The new run started after that shows no
        // leftover bar.
        Game.Do("press UI_Distance.PauseGame", "wait 0.5", "press UI_Pause.ReturnToMenu", "wait 1");

        Assert.Contains("panel: MainMenu", Game.Screen());
        Assert.Equal(PowerUpType.None, PowerupManager.Instance.currentActivePowerup);
        Assert.Empty(PowerupManager.Instance.activeSpecialItems);
        Assert.Equal(DesignManager.Instance.chestSpawnInterval, DesignManager.Instance.chestTimer);
        Assert.Equal(DesignManager.Instance.powerupSpawnInterval, DesignManager.Instance.powerupTimer);

        Game.Do("press UI_MainMenu.StartGame", "wait 1");
        Assert.Contains("panel: HUD", Game.Screen());
        Assert.Null(GameObject.Find("PowerupBar"));
        Assert.Equal(PowerUpType.None, PowerupManager.Instance.currentActivePowerup);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void PastTheTableTheTargetMovesOnByTwoHundredAndAFastArrivalJumpsToHard()
    {
        // Milestone 6 at 2200 lies beyond the table. The run starts at the previous target, about
        // 2000, and reaching 2200 sets the next target 200 further on, at 2400.
        StartRunAtStage(6, 2200, true);
        Assert.InRange(Player.Instance.GetNodePositon().z, 2000f, 2010f);
        PlacePlayer(2190f);
        Game.Do("wait 4");

        Assert.Equal(7, SaveData.GetCurrentMilestone());
        Assert.Equal(2400, SaveData.GetCurrentMilestoneValue());
        // Arriving there raises the difficulty index to 1 and jumps the kit difficulty to 2, and
        // nothing is unlocked.
        Assert.Equal(1, SaveData.GetCurrentDifficultyIndex());
        Assert.Equal(2, SaveData.GetCurrentKitDifficulty());
        Assert.Empty(GameManager.charactersUnlockedThisRun);
        string screen = Game.Screen();
        Assert.Contains("text: 2400米", screen);
        Assert.Contains("text: 2200米", screen);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void AMilestoneUnlocksOnlyWhatIsLockedAndARentalBecomesOwned()
    {
        StartRunAtStage(4, 1500, true, () =>
        {
            SaveData.UnlockCharacter("character_pumpkin");
            // The torch is rented for one more hour rather than owned, and the character is
            // already unlocked. This checks that the milestone grants only what is still locked.
            PlayerPrefs.SetString("rentTorchtorch_halloween", DateTime.Now.AddHours(1).ToString());
        });
        // A run after a checkpoint starts at the last one reached.
        Assert.InRange(Player.Instance.GetNodePositon().z, 1100f, 1110f);
        PlacePlayer(1490f);
        Game.Do("wait 4");

        Assert.Equal(new[] { "torch_halloween" }, GameManager.charactersUnlockedThisRun);
        Assert.Equal(CharacterLockState.Unlocked, SaveData.IsTorchUnlocked("torch_halloween"));
        // Becoming owned moves the rental's end time into the past.
        Assert.True(DateTime.Parse(PlayerPrefs.GetString("rentTorchtorch_halloween")) < DateTime.Now);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void ClosingAFreeItemPopupEquipsNothingAndShowsTheNext()
    {
        StartRunAtStage(4, 1500, false);
        string torch = SaveData.GetCurrentTorchString();
        PlacePlayer(1490f);
        Game.Do("wait 4");
        EndRoundAndCollect();

        // Cancelling the torch popup keeps the torch that was equipped before and brings up the
        // queued character popup.
        Game.Do("press PopupWindowUI.PopupCancelled", "wait 0.5");
        Assert.Equal(torch, SaveData.GetCurrentTorchString());
        Assert.Contains("免费解锁！", Game.Screen());
        Assert.Equal("character_pumpkin", FreeCharacterPopup.Instance.currentCharacterString);

        Game.Do("press PopupWindowUI.PopupCancelled", "wait 0.5");
        Assert.NotEqual("character_pumpkin", SaveData.GetCurrentCharacterString());
        string screen = Game.Screen();
        Assert.DoesNotContain("免费解锁！", screen);
        Assert.Contains("panel: MainMenu", screen);
        Game.AssertNoExceptions();
    }
    #endregion

    #region Helpers
    /// <summary>
    /// A returning player whose next milestone is _milestone at _value metres starts a run (the
    /// run begins at the previous milestone); _godMode presses G so that no enemy ends it.
    /// </summary>
    private static void StartRunAtStage(int _milestone, int _value, bool _godMode, Action _prepare = null)
    {
        // The milestone and its target are written inside the prepare step, before the scene loads
        // and reads them.
        Game.StartReturning(() =>
        {
            SaveData.SetCurrentMilestone(_milestone);
            SaveData.SetCurrentMilestoneValue(_value);
            _prepare?.Invoke();
        });
        Game.Do("press UI_Splash.ProceedToGame", "wait 1", "press UI_MainMenu.StartGame", "wait 0.5");
        if (_godMode)
        {
            // The G key turns god mode on after the run has started.
            Game.Do("key G");
        }
    }

    /// <summary>
    /// Puts the player at _z metres (past the graveyard of the stage, so that no miniboss comes).
    /// </summary>
    private static void PlacePlayer(float _z)
    {
        // The position is written straight to the node's transform. The single step lets the game
        // run one update with the new position.
        Player.Instance.GetNodeTransform().localPosition = new Vector3(0f, 0f, _z);
        Game.Do("step");
    }

    private static GameObject WaitForSpecial<T>() where T : Component
    {
        // Polls for up to 120 half-second waits, or 60 seconds of game time, and skips list
        // entries that compare equal to null.
        for (int i = 0; i < 120; i++)
        {
            GameObject item = PowerupManager.Instance.activeSpecialItems.FirstOrDefault(g => g != null && g.GetComponent<T>() != null);
            if (item != null)
            {
                return item;
            }
            Game.Do("wait 0.5");
        }
        throw new Exception("no " + typeof(T).Name + " was placed");
    }

    /// <summary>
    /// Walks on until _item is 4 m ahead, holds the torch on it until it bursts, and returns the
    /// screen of that moment.
    /// </summary>
    private static string BurnWhenAhead(GameObject _item)
    {
        // Walks in 0.1-second waits for at most 60 seconds until the item is within 4 m ahead,
        // then turns the torch on.
        for (int i = 0; i < 600 && _item.transform.position.z - Player.Instance.GetNodePositon().z > 4f; i++)
        {
            Game.Do("wait 0.1");
        }
        Game.Do("touch 540 1500");
        // Once the item is destroyed it compares equal to null. This gives the torch up to 4
        // seconds to burst it before the assertion fails and lists the logged exceptions.
        for (int i = 0; i < 40 && _item != null; i++)
        {
            Game.Do("wait 0.1");
        }
        Assert.True(_item == null, "the torch did not burn " + _item?.name + ": " + string.Join("\n", StandIn.Log.Exceptions));
        // The screen is read before releasing so that the pickup's popup texts are still shown.
        string screen = Game.Screen();
        Game.Do("release");
        return screen;
    }

    /// <summary>
    /// Walks on with the torch off until an enemy ends the run, then collects the coins on the
    /// end-of-round screen.
    /// </summary>
    private static void EndRoundAndCollect()
    {
        // Waits up to 60 seconds of game time for the end-of-round panel, then asserts it is shown
        // before collecting, so a run that did not end fails here.
        for (int i = 0; i < 120 && !UIManager.UI_EOR.gameObject.activeInHierarchy; i++)
        {
            Game.Do("wait 0.5");
        }
        Assert.Contains("panel: EOR", Game.Screen());
        Game.Do("press UI_EOR.CollectCoins 0", "wait 1");
    }
    #endregion
}
