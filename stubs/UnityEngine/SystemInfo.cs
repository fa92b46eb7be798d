// Stand-in for Unity's engine (SystemInfo: the device), written for this project.
// deviceUniqueIdentifier is 32 hex digits kept in the file "device-id" in the persistent data folder (so it is stable
// per PlayerPrefs folder); if that folder cannot be written it is derived from the machine and user names.
// The setting "deviceUniqueIdentifier" overrides it.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static string uniqueId;
        private static string uniqueIdFolder;

        public static string deviceUniqueIdentifier
        {
            get
            {
                string set = StandIn.Settings.Get("deviceUniqueIdentifier", null);
                if (!string.IsNullOrEmpty(set)) return set;
                string folder = StandIn.Settings.PersistentDataPath;
                if (uniqueId == null || uniqueIdFolder != folder)
                {
                    uniqueIdFolder = folder;
                    uniqueId = LoadOrCreateId(folder);
                }
                return uniqueId;
            }
        }

        private static string LoadOrCreateId(string _folder)
        {
            try
            {
                string file = Path.Combine(_folder, "device-id");
                if (File.Exists(file))
                {
                    string id = File.ReadAllText(file).Trim();
                    if (id.Length > 0) return id;
                }
                Directory.CreateDirectory(_folder);
                string created = Guid.NewGuid().ToString("N");
                File.WriteAllText(file, created);
                return created;
            }
            catch (Exception)
            {
                using (MD5 md5 = MD5.Create())
                {
                    byte[] h = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    return BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
                }
            }
        }
    }
}
