// Stand-in for Unity's engine (Application, RuntimePlatform), written for this project: an Android phone.
// Paths and identity come from StandIn.Settings; OpenURL only prints the address; Quit asks the host to stop.
using System;
using System.IO;
using StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public enum SystemLanguage
    {
        Arabic = 1, Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23,
        Portuguese = 28, Russian = 30, Spanish = 34, Thai = 36, ChineseSimplified = 40, ChineseTraditional = 41,
        Unknown = 42,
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

        public static bool isMobilePlatform => true;

        public static bool isPlaying => true;

        public static bool isFocused => !Engine.Paused;

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Settings.PersistentDataPath);
                return Settings.PersistentDataPath;
            }
        }

        public static string streamingAssetsPath => Settings.Get("streamingAssetsPath", Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));

        public static string dataPath => Settings.Get("dataPath", AppContext.BaseDirectory.TrimEnd('/', '\\'));

        public static string temporaryCachePath => Settings.Get("temporaryCachePath", Path.Combine(Path.GetTempPath(), "standin-cache"));

        public static string identifier => Settings.Get("identifier", "com.standin.game");

        public static string productName => Settings.Get("productName", "Game");

        public static string companyName => Settings.Get("companyName", "Company");

        public static string version => Settings.Get("version", "1.0");

        public static string unityVersion => "2018.4.0f1";

        public static SystemLanguage systemLanguage
        {
            get
            {
                SystemLanguage language;
                return Enum.TryParse(Settings.Get("systemLanguage", "English"), true, out language) ? language : SystemLanguage.English;
            }
        }

        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static void OpenURL(string url)
        {
            Log.Write("OpenURL: " + url);
        }

        public static void Quit()
        {
            Engine.Quit();
        }

        public static void Quit(int exitCode)
        {
            Engine.Quit();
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
