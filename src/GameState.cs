/// <summary>
/// What the game is doing right now; GameManager.SetGameState switches it and the UI and gameplay
/// read it through GameManager.IsCurrentGameState.
/// </summary>
public enum GameState
{
    Menu,
    InGame,
    Paused,
    GameOver,
    MiniBoss,
    FTUE
}
