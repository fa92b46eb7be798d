// Stand-in for Unity's engine (host side), written for this project: the host's settings. They come from the
// file "standin.settings" (key=value lines, '#' comments) in the working directory, or the file named by
// $STANDIN_SETTINGS; code (tests) may override any of them.
//   persistentDataPath=<dir>            where PlayerPrefs' file lives (default <app dir>/persistent)
//   host.<name>=<address:port>          HostMap: URLs for host <name> go to http://<address:port>
//   any other key                       read with Settings.Get (game settings)
using System;
using System.Collections.Generic;
using System.IO;

namespace StandIn
{
    public static class Settings
    {
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static string PersistentDataPath;

        public static Dictionary<string, string> HostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The settings file that was read, or null when there was none.</summary>
        public static string SourceFile { get; private set; }

        static Settings()
        {
            string path = Environment.GetEnvironmentVariable("STANDIN_SETTINGS");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Directory.GetCurrentDirectory(), "standin.settings");
            }
            Load(path);
        }

        /// <summary>Reads a settings file (missing file: defaults only). Replaces the current values.</summary>
        public static void Load(string _path)
        {
            values.Clear();
            HostMap.Clear();
            SourceFile = null;
            if (!string.IsNullOrEmpty(_path) && File.Exists(_path))
            {
                SourceFile = Path.GetFullPath(_path);
                foreach (string raw in File.ReadAllLines(_path))
                {
                    string line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    int eq = line.IndexOf('=');
                    if (eq <= 0)
                    {
                        continue;
                    }
                    Set(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
                }
            }
            string dir = Get("persistentDataPath", null);
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.Combine(AppContext.BaseDirectory, "persistent");
            }
            else if (!Path.IsPathRooted(dir))
            {
                string baseDir = SourceFile != null ? Path.GetDirectoryName(SourceFile) : Directory.GetCurrentDirectory();
                dir = Path.Combine(baseDir, dir);
            }
            PersistentDataPath = Path.GetFullPath(dir);
        }

        public static string Get(string _key, string _default = null)
        {
            string value;
            return values.TryGetValue(_key, out value) ? value : _default;
        }

        /// <summary>Sets a value as if the settings file had the line key=value.</summary>
        public static void Set(string _key, string _value)
        {
            values[_key] = _value;
            if (_key.StartsWith("host.", StringComparison.OrdinalIgnoreCase))
            {
                HostMap[_key.Substring(5)] = _value;
            }
            if (string.Equals(_key, "persistentDataPath", StringComparison.OrdinalIgnoreCase) && PersistentDataPath != null)
            {
                PersistentDataPath = Path.GetFullPath(_value);
            }
        }
    }
}
