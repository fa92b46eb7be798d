// Stand-in for Unity's engine (PlayerPrefs), written for this project: key/value pairs kept in the file
// "playerprefs.txt" under StandIn.Settings.PersistentDataPath, written on every change and on Save. One line
// per key: type (i/f/s), key and value separated by tabs, with \t, \n, \r and \\ escaped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using StandIn;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        public const string FileName = "playerprefs.txt";

        private static readonly object gate = new object();
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string loadedFrom;

        public static string FilePath => Path.Combine(Settings.PersistentDataPath, FileName);

        /// <summary>Reads the file again (Engine.Reset, or after the persistent path changed).</summary>
        internal static void Reload()
        {
            lock (gate)
            {
                values.Clear();
                loadedFrom = FilePath;
                if (!File.Exists(loadedFrom))
                {
                    return;
                }
                foreach (string line in File.ReadAllLines(loadedFrom, Encoding.UTF8))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length != 3)
                    {
                        continue;
                    }
                    string key = Unescape(parts[1]);
                    string text = Unescape(parts[2]);
                    switch (parts[0])
                    {
                        case "i":
                            int i;
                            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) values[key] = i;
                            break;
                        case "f":
                            float f;
                            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) values[key] = f;
                            break;
                        case "s":
                            values[key] = text;
                            break;
                    }
                }
            }
        }

        private static void Ensure()
        {
            if (loadedFrom != FilePath)
            {
                Reload();
            }
        }

        private static void Write()
        {
            var text = new StringBuilder();
            foreach (var pair in values)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture)
                    : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            Directory.CreateDirectory(Settings.PersistentDataPath);
            string temp = FilePath + ".tmp";
            File.WriteAllText(temp, text.ToString(), new UTF8Encoding(false));
            File.Move(temp, FilePath, true);
            loadedFrom = FilePath;
        }

        private static string Escape(string _s)
        {
            return _s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string _s)
        {
            var sb = new StringBuilder(_s.Length);
            for (int i = 0; i < _s.Length; i++)
            {
                char c = _s[i];
                if (c == '\\' && i + 1 < _s.Length)
                {
                    char n = _s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        private static void Set(string _key, object _value)
        {
            if (_key == null)
            {
                throw new ArgumentNullException("key");
            }
            lock (gate)
            {
                Ensure();
                values[_key] = _value;
                // Unity keeps PlayerPrefs changes in memory and writes them to disk only on Save
                // or when the application quits. Here every SetInt, SetFloat and SetString
                // rewrites the whole file before it returns, so values set before a crash are
                // still on disk.
                Write();
            }
        }

        private static T Get<T>(string _key, T _default)
        {
            lock (gate)
            {
                Ensure();
                object value;
                return _key != null && values.TryGetValue(_key, out value) && value is T t ? t : _default;
            }
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static bool HasKey(string key)
        {
            lock (gate)
            {
                Ensure();
                return key != null && values.ContainsKey(key);
            }
        }

        public static void DeleteAll()
        {
            lock (gate)
            {
                Ensure();
                values.Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                Ensure();
                Write();
            }
        }
    }
}
