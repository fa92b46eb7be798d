using System;
using System.IO;
using StandIn;

/// <summary>
/// The start: the host's part and no more. The engine stand-in reads its settings (the
/// "standin.settings" file or $STANDIN_SETTINGS) itself; this starts the stand-in tournament server
/// (its state in the file the setting tournamentServerState names, by default beside the saved-data folder)
/// and cross-promo file host (and maps the game's hosts to them), loads the game's scene and hands standard input to the
/// player loop until `quit` or the end of the input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        string tournamentState = Settings.Get("tournamentServerState") ?? Path.TrimEndingDirectorySeparator(Settings.PersistentDataPath) + ".tournament-server.json";
        using (TournamentServer tournaments = TournamentServer.Start(tournamentState).MapForGame())
        using (CrossPromoHost crossPromo = CrossPromoHost.Start().MapForGame())
        {
            Engine.LoadScene(GameScene.Build);
            Engine.RunConsole(Console.In);
        }
    }
}
