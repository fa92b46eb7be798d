/// <summary>
/// What an achievement counts. Column 0 of Resources/CSV/AllAchievements holds these names.
/// AchievementManager walks the types from DefeatEnemy up to MAX, so DefeatEnemy stays first and
/// MAX stays last; a new type goes between them.
/// </summary>
public enum AchievementType
{
    DefeatEnemy,
    DefeatFairy,
    CollectChest,
    CollectBoost,
    AchieveScore,
    UnlockCharacter,
    UnlockTorch,
    MAX
}
