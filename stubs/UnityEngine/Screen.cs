// Stand-in for Unity's engine (Screen, Resolution), written for this project: a portrait phone, 1080x1920 at
// 420 dpi. SetResolution changes the rendering size (width/height); currentResolution stays the display's.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    public static class Screen
    {
        public const int NativeWidth = 1080;
        public const int NativeHeight = 1920;

        private static int renderWidth = NativeWidth;
        private static int renderHeight = NativeHeight;

        internal static void Reset()
        {
            renderWidth = NativeWidth;
            renderHeight = NativeHeight;
            fullScreen = true;
            sleepTimeout = -2;
            orientation = ScreenOrientation.Portrait;
        }

        public static int width => renderWidth;

        public static int height => renderHeight;

        public static float dpi => 420f;

        public static Resolution currentResolution => new Resolution { width = NativeWidth, height = NativeHeight, refreshRate = 60 };

        public static bool fullScreen { get; set; } = true;

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;

        public static int sleepTimeout { get; set; } = -2;

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            if (width > 0 && height > 0)
            {
                renderWidth = width;
                renderHeight = height;
            }
            // preferredRefreshRate is ignored here, and currentResolution always reports 60 Hz.
            // Unity passes the rate on to the display in full-screen mode where the platform
            // supports it.
            fullScreen = fullscreen;
        }
    }
}
