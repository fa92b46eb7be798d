/// <summary>
/// Progress of one achievement. Saved by name (ToString) and read back with ParseEnum, so the
/// names must not change.
/// </summary>
public enum AchievementState
{
    NotAchieved,
    Running,
    AchievedButNotSeen,
    Achieved
}
