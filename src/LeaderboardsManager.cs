using UnityEngine;

/// <summary>
/// Opens the device's game-services leaderboard screen through Unity's Social API.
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
        Social.ShowLeaderboardUI();
    }
}
