// Stand-in for Unity's VideoPlayer and VideoClip (engine), written for this project: no decoding and no playback;
// the game only stops the player, asks whether it plays and clears its clip.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
    }

    public class VideoPlayer : MonoBehaviour
    {
        public VideoClip clip;

        public bool isPlaying { get; private set; }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
