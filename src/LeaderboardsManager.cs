using UnityEngine;

/// <summary>
/// Opens the device's game-services leaderboard screen. The social service here is a stand-in:
/// there is no game-services account on this host, so showing the leaderboards writes
/// "Leaderboards: shown" to the log instead of opening the device's screen.
/// </summary>
public class LeaderboardsManager : MonoBehaviour
{
    public static LeaderboardsManager instance;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void ShowLeaderboards()
    {
        Debug.Log("Leaderboards: shown");
    }
}
