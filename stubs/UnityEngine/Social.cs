// Stand-in for Unity's engine (Social: the platform's game services), written for this project. There is no
// game-services account here: ShowLeaderboardUI prints the call instead of opening the device's screen.
using StandIn;

namespace UnityEngine
{
    public static class Social
    {
        public static void ShowLeaderboardUI()
        {
            Log.Write("Social.ShowLeaderboardUI");
        }
    }
}
