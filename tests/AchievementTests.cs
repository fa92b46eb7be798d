/*
 * Checks achievement progress as the game itself records it, driving the menus and the run through
 * scripted Game.Do input. Each test seeds saved rows from inside the Game.StartReturning callback.
 * It then reads the loaded rows through Ach and the stored JSON through SavedData, so each check
 * shows whether a value lives only in memory or has also been saved. The tests also check the
 * unlock popup, the menu's alert object and the achievements list screen.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AchievementTests
{
    private static void Saved(string _id, string _state, int _amount)
    {
        // Builds the JSON that SavedData reads back. For example, ("x", "NotAchieved", 999) gives
        // {"achievementState":"NotAchieved","savedAmount":999}. The tests call it only inside the
        // StartReturning callback, and the seeded values can then be read through Ach.
        SaveData.SetAchievement(_id, "{\"achievementState\":\"" + _state + "\",\"savedAmount\":" + _amount + "}");
    }

    private static Achievement Ach(string _id)
    {
        // First throws InvalidOperationException when no loaded row has the id, so a mistyped id
        // fails the test at once.
        return AchievementManager.AchievementsIterator.First(a => a.id == _id);
    }

    private static AchievementSaveData SavedData(string _id)
    {
        // Reads the persisted string rather than the live row, so it shows only what has actually
        // been saved.
        return JsonUtility.FromJson<AchievementSaveData>(SaveData.GetAchievement(_id));
    }

    [Fact]
    public void ARunsKillsAndScoreAreRegisteredAndSavedAtTheRoundsEnd()
    {
        Game.StartReturning(() =>
        {
            Saved("ach_achieve_score_3", "NotAchieved", 999);
        });
        // The first ghost is burned, then the run goes on without the torch until an enemy gets through.
        Game.Do("press UI_Splash.ProceedToGame", "wait 1", "press UI_MainMenu.StartGame", "wait 2", "touch 540 1500", "wait 2.5", "release");
        Assert.Equal(1, Ach("ach_defeat_enemy_1").savedAmount);
        // Holding F for ten seconds lets the run go on until an enemy ends it and the end-of-round
        // panel opens.
        Game.Do("hold F", "wait 10", "unhold F");

        Assert.Contains("panel: EOR", Game.Screen());
        int score = GameManager.Instance.CurrentScore;
        Assert.True(score > 0);
        Assert.Equal(score, Ach("ach_achieve_score_1").savedAmount);
        Assert.Equal(score, SavedData("ach_achieve_score_1").savedAmount);
        // The seeded 999 is still stored after the round's save.
        Assert.Equal(999, SavedData("ach_achieve_score_3").savedAmount);
        // The run's score stays below this row's goal, so the row is saved but not unlocked.
        Assert.Equal("NotAchieved", SavedData("ach_achieve_score_1").achievementState);
        Assert.True(SavedData("ach_defeat_enemy_1").savedAmount >= 1);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void SavedProgressReloadsAccumulativeRowsAddOthersKeepTheBestAndQuitSaves()
    {
        Game.StartReturning(() =>
        {
            Saved("ach_achieve_score_2", "NotAchieved", 300);
            Saved("ach_collect_boost_1", "Achieved", 5);
            Saved("ach_collect_boost_2", "NotAchieved", 7);
        });
        Assert.Equal(300, Ach("ach_achieve_score_2").savedAmount);
        Assert.Equal(AchievementState.Achieved, Ach("ach_collect_boost_1").AchievementState);
        Game.Do("press UI_Splash.ProceedToGame", "wait 1");
        // At start, no seeded row is AchievedButNotSeen, so the menu shows no alert.
        Assert.Null(GameObject.Find("AchievementAlert"));

        AchievementManager.RegisterAchievement(AchievementType.AchieveScore, 200, 0);
        Assert.Equal(200, Ach("ach_achieve_score_1").savedAmount);
        // For a best-score row, 200 replaces 0, but the saved 300 is kept because it is higher.
        Assert.Equal(300, Ach("ach_achieve_score_2").savedAmount);
        AchievementManager.RegisterAchievement(AchievementType.AchieveScore, 260, 0);
        Assert.Equal(AchievementState.AchievedButNotSeen, Ach("ach_achieve_score_1").AchievementState);
        // This row stays locked at 260 while holding 300, so its goal lies above 300.
        Assert.Equal(AchievementState.NotAchieved, Ach("ach_achieve_score_2").AchievementState);
        Assert.Equal(Ach("ach_achieve_score_1").DisplayString, UIManager.UI_AchievementsUnlock.achievementNameText.text);
        Assert.Equal("AchivUnlocked", UIManager.UI_AchievementsUnlock.controller.CurrentStateName);
        Assert.NotNull(GameObject.Find("AchievementAlert"));

        AchievementManager.RegisterAchievement(AchievementType.CollectBoost, 0, 1);
        AchievementManager.RegisterAchievement(AchievementType.CollectBoost, 0, 1);
        // A collect row adds to its saved amount: 7 + 1 + 1 = 9.
        Assert.Equal(9, Ach("ach_collect_boost_2").savedAmount);
        // A row already Achieved stops counting and stays at 5.
        Assert.Equal(5, Ach("ach_collect_boost_1").savedAmount);

        // Quitting writes the rows, including the unseen unlock.
        Game.Do("quit");
        Assert.Equal("AchievedButNotSeen", SavedData("ach_achieve_score_1").achievementState);
        Assert.Equal(9, SavedData("ach_collect_boost_2").savedAmount);
        Game.AssertNoExceptions();
    }

    [Fact]
    public void ListSortsRowsAndClaimPaysTheRewardAndMovesTheRowToCompleted()
    {
        Game.StartReturning(() =>
        {
            Saved("ach_defeat_enemy_1", "AchievedButNotSeen", 10);
            Saved("ach_defeat_enemy_2", "NotAchieved", 40);
            Saved("ach_defeat_fairy_1", "Achieved", 1);
        });
        Game.Do("press UI_Splash.ProceedToGame", "wait 1");
        // The row seeded AchievedButNotSeen is enough to show the menu alert.
        Assert.NotNull(GameObject.Find("AchievementAlert"));

        Game.Do("press UI_MainMenu.OpenAchievements", "wait 0.5");
        Assert.Contains("panel: Achievements", Game.Screen());
        AchievementItem[] rows = Object.FindObjectsOfType<AchievementItem>();
        Assert.Equal(AchievementManager.AchievementsIterator.Length, rows.Length);
        Assert.Equal(new[] { "ReadyToClaim" }, rows.Where(r => r.transform.parent.name == "ReadyToClaim").Select(r => r.transform.parent.name));
        Assert.Equal(1, rows.Count(r => r.transform.parent.name == "Completed"));
        Assert.Equal(rows.Length - 2, rows.Count(r => r.transform.parent.name == "InProgress"));
        // One progress bar reads 0.4, which comes from the partly done row seeded with 40.
        Assert.Contains(0.4f, rows.Select(r => r.GetComponentsInChildren<Image>(true).First(i => i.name == "ProgressBar").fillAmount));

        // Expected balance is taken before claiming, with a reward of 100.
        string coins = (CurrencyManager.CurrentCoins + 100).ToString();
        AchievementItem ready = rows.First(r => r.transform.parent.name == "ReadyToClaim");
        Game.Do("press AchievementItem.ClaimReward", "wait 1");
        Assert.Equal(coins, CurrencyManager.CurrentCoins.ToString());
        // The claimed row is moved under the Completed parent while the screen is still open.
        Assert.Equal("Completed", ready.transform.parent.name);
        Assert.Equal(AchievementState.Achieved, Ach("ach_defeat_enemy_1").AchievementState);

        Game.Do("key Escape", "wait 1");
        Assert.Contains("panel: MainMenu", Game.Screen());
        // With no unseen unlock left, the alert is gone after returning to the menu.
        Assert.Null(GameObject.Find("AchievementAlert"));
        Game.AssertNoExceptions();
    }
}
