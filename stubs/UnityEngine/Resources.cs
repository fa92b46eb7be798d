// Stand-in for Unity's engine (Resources), written for this project: assets are files under
// <app dir>/Resources (the build copies src/Resources there; setting "resourcesPath" may point elsewhere).
// Load finds "<path>.<any extension>" (or the exact file): a TextAsset holds the file's text; any other asset
// type is a blank instance named after the file. Loads are cached like Unity's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        internal static void Reset()
        {
            cache.Clear();
        }

        public static string Root => Settings.Get("resourcesPath", Path.Combine(AppContext.BaseDirectory, "Resources"));

        private static string FindFile(string _path)
        {
            if (string.IsNullOrEmpty(_path))
            {
                return null;
            }
            string full = Path.Combine(Root, _path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (dir == null || !Directory.Exists(dir))
            {
                return null;
            }
            return Directory.GetFiles(dir)
                .Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                .Where(f => Path.GetFileNameWithoutExtension(f) == stem || Path.GetFileName(f) == stem)
                .OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault();
        }

        private static Object Make(string _file, string _name, Type _type)
        {
            if (_type == typeof(TextAsset) || _type == typeof(Object))
            {
                var text = new TextAsset(File.ReadAllBytes(_file));
                text.name = _name;
                return text;
            }
            if (_type == typeof(GameObject))
            {
                return Assets.NewPrefab(_name);
            }
            if (!typeof(Object).IsAssignableFrom(_type) || typeof(Component).IsAssignableFrom(_type))
            {
                return null;
            }
            return Placeholders.BlankAsset(_type, _name);
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object cached;
            if (cache.TryGetValue((path, systemTypeInstance), out cached) && cached)
            {
                return cached;
            }
            string file = FindFile(path);
            if (file == null)
            {
                return null;
            }
            Object asset = Make(file, Path.GetFileNameWithoutExtension(file), systemTypeInstance);
            if (asset != null)
            {
                cache[(path, systemTypeInstance)] = asset;
            }
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unity's operation runs over later frames and frees assets that nothing references.
            // This one is already complete when it is returned and frees nothing; only Reset
            // empties the load cache.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>
        /// Unity removes the asset from memory here; this body does nothing, so a later Load with
        /// the same path and type still returns the cached object.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }
    }
}
