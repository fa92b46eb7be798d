// Stand-in for the Heyzap ads SDK (HZIncentivizedAd, HZInterstitialAd) (third-party), written for this project:
// no network. An ad is ready after Fetch() and until it is shown; Show() plays it at once and completes it:
// the rewarded ad's listener gets "show", then "incentivized_result_complete", then "hide".
// Test-only switches: NextResult (the next rewarded ad ends with that state instead, e.g.
// "incentivized_result_incomplete" = the user skipped it), FailNextFetch() (the next fetch reports "fetch_failed").
namespace Heyzap
{
    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string _state, string _tag);

        public const string DefaultTag = "default";

        private static AdDisplayListener listener;
        private static bool ready;
        private static bool failNextFetch;

        /// <summary>Test-only: the state the next shown ad ends with instead of "incentivized_result_complete".</summary>
        public static string NextResult;

        /// <summary>Rewarded ads shown so far (for tests).</summary>
        public static int ShownCount { get; private set; }

        public static void SetDisplayListener(AdDisplayListener _listener)
        {
            listener = _listener;
        }

        /// <summary>Test-only: the next Fetch fails ("fetch_failed") and leaves no ad ready.</summary>
        public static void FailNextFetch()
        {
            failNextFetch = true;
        }

        public static void Fetch()
        {
            if (failNextFetch)
            {
                failNextFetch = false;
                ready = false;
                Notify("fetch_failed");
                return;
            }
            if (ready) return;
            ready = true;
            Notify("available");
        }

        public static bool IsAvailable()
        {
            return ready;
        }

        public static void Show()
        {
            if (!ready)
            {
                Notify("failed");
                return;
            }
            ready = false;
            ShownCount++;
            string result = NextResult ?? "incentivized_result_complete";
            NextResult = null;
            UnityEngine.Debug.Log("Ad: incentivized shown");
            Notify("show");
            Notify(result);
            Notify("hide");
        }

        /// <summary>No ad ready, no listener, switches cleared.</summary>
        public static void Reset()
        {
            listener = null;
            ready = false;
            failNextFetch = false;
            NextResult = null;
            ShownCount = 0;
        }

        private static void Notify(string _state)
        {
            listener?.Invoke(_state, DefaultTag);
        }
    }

    public static class HZInterstitialAd
    {
        private static bool ready;

        public static int ShownCount { get; private set; }

        public static void Fetch()
        {
            ready = true;
        }

        public static bool IsAvailable()
        {
            return ready;
        }

        public static void Show()
        {
            if (!ready) return;
            ready = false;
            ShownCount++;
            UnityEngine.Debug.Log("Ad: interstitial shown");
        }

        public static void Reset()
        {
            ready = false;
            ShownCount = 0;
        }
    }
}
