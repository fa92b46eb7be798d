// Stand-in for Unity's engine (RemoteSettings: Unity's remote config service), written for this project.
// A key's value comes from the setting "remote.<key>" (e.g. remote.CrossPromoBundleVersion=2), else the caller's default.
// Updated is raised by ForceUpdate (the moment Unity's service would deliver the values); the engine stand-in raises it
// once in the first frame after a scene loads.
using System.Globalization;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        private static string Raw(string _key) { return _key == null ? null : StandIn.Settings.Get("remote." + _key, null); }

        public static bool GetBool(string _key, bool _default = false)
        {
            string s = Raw(_key);
            if (s == null) return _default;
            s = s.Trim();
            bool b;
            if (bool.TryParse(s, out b)) return b;
            int i;
            return int.TryParse(s, out i) ? i != 0 : _default;
        }

        public static int GetInt(string _key, int _default = 0)
        {
            string s = Raw(_key);
            int i;
            return s != null && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : _default;
        }

        public static float GetFloat(string _key, float _default = 0f)
        {
            string s = Raw(_key);
            float f;
            return s != null && float.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : _default;
        }

        public static string GetString(string _key, string _default = "")
        {
            return Raw(_key) ?? _default;
        }

        /// <summary>A new start (StandIn.Engine.Reset): the handlers of the objects that were destroyed are dropped.</summary>
        internal static void Reset()
        {
            foreach (System.Delegate handler in Updated?.GetInvocationList() ?? new System.Delegate[0])
            {
                if (handler.Target is Object)
                {
                    Updated -= (UpdatedEventHandler)handler;
                }
            }
        }

        /// <summary>Delivers the values, as the service does after a fetch: raises Updated.</summary>
        public static void ForceUpdate()
        {
            Updated?.Invoke();
        }
    }
}
