/// <summary>
/// The screens PanelManager switches. The value is the index into PanelManager.panels, so the
/// scene's panels array follows this order.
/// </summary>
public enum PanelID
{
    Splash,
    Loading,
    MainMenu,
    HUD,
    EOR,
    Pause,
    Store,
    /// <summary>
    /// The upgrades screen (UI_Upgrades).
    /// </summary>
    Stats,
    /// <summary>
    /// The settings screen (UI_Settings).
    /// </summary>
    Options,
    /// <summary>
    /// The same screen as Options under its other name: both are asked "is the settings screen
    /// open?" (GameManager before the FTUE, update and offline-coins popups; UI_MainMenu before the
    /// back-key quit prompt), and there is one settings screen.
    /// </summary>
    Settings = Options,
    Achievements,
    Distance,
    Duels,
    FTUE,
    GlobalHighscore,
    OfflineCoins,
    /// <summary>
    /// The popup layer (PopupWindowUI).
    /// </summary>
    Popups
}
