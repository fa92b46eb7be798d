// Stand-in for Unity's engine (small sub-namespaces the game imports: SceneManagement, Assertions, SocialPlatforms),
// written for this project. The game imports these namespaces but calls nearly nothing in them.
namespace UnityEngine.SceneManagement
{
    public struct Scene { }
}

namespace UnityEngine.Assertions
{
    public static class Assert { }
}

namespace UnityEngine.SocialPlatforms
{
    public enum UserScope { Global, FriendsOnly }
}
