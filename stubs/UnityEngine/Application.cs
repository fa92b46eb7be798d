// Stand-in for Unity's engine (Application, RuntimePlatform), written for this project: an Android phone.
// Paths and identity come from StandIn.Settings; OpenURL only prints the address.
using System;
using System.IO;
using StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        internal static void Reset()
        {
            targetFrameRate = -1;
            runInBackground = false;
        }

        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static bool isEditor => false;

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Settings.PersistentDataPath);
                return Settings.PersistentDataPath;
            }
        }

        public static string streamingAssetsPath => Settings.Get("streamingAssetsPath", Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));

        public static string identifier => Settings.Get("identifier", "com.standin.game");

        public static string productName => Settings.Get("productName", "Game");

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static void OpenURL(string url)
        {
            Log.Write("OpenURL: " + url);
        }

        /// <summary>Calls back at once with the device's advertising id (setting "advertisingId").</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            string id = Settings.Get("advertisingId", "38400000-8cf0-11bd-b23e-10b96e40000d");
            delegateMethod?.Invoke(id, true, "");
            return true;
        }
    }
}
