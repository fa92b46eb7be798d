// Stand-in for Unity's VideoPlayer and VideoClip (engine), written for this project: no decoding; a playing video
// advances its time with the frames and ends (or loops) at the clip's length.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        /// <summary>Length in seconds (0 = unknown: plays until stopped).</summary>
        public double length;
    }

    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer _source);

        public VideoClip clip;
        public string url = "";
        public bool isLooping;
        public bool playOnAwake = true;

        /// <summary>Raised when a non-looping video reaches its end, and at each wrap of a looping one.</summary>
        [field: System.NonSerialized] public event EventHandler loopPointReached;

        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public double time { get; set; }

        private bool HasSource => clip != null || !string.IsNullOrEmpty(url);

        public void Play()
        {
            if (!HasSource) return;
            isPlaying = true;
            isPaused = false;
        }

        public void Stop()
        {
            isPlaying = false;
            isPaused = false;
            time = 0;
        }

        private void Start()
        {
            if (playOnAwake) Play();
        }

        private void Update()
        {
            if (!isPlaying) return;
            if (!HasSource)
            {
                Stop();
                return;
            }
            time += Time.deltaTime;
            double length = clip != null ? clip.length : 0;
            if (length <= 0 || time < length) return;
            if (isLooping)
            {
                time %= length;
            }
            else
            {
                isPlaying = false;
                time = length;
            }
            loopPointReached?.Invoke(this);
        }
    }
}
