/// <summary>
/// Kind of run. The number arrives in the tournament metadata JSON (MinigameData.minigameType),
/// where 0 means "the main game" (DuelsManager.StartGameplay). The game names the main game both
/// None (DuelsManager, UI_Distance.UpdateScoreValues) and Normal (GameManager.StartGame), so the
/// two names share the value 0.
/// </summary>
public enum MinigameType
{
    None = 0,
    Normal = None,
    BossBattle = 1,
    Horde = 2
}
