// Stand-in for Unity's engine (LayerMask and the project's layer table), written for this project.
// Built-in layers: 0 Default, 1 TransparentFX, 2 Ignore Raycast, 4 Water, 5 UI. Other layers (the game uses 11, 12, 14
// by number) have no name unless the settings file names them with "layer.<number>=<name>".
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int m_Mask;

        public static implicit operator int(LayerMask _mask) { return _mask.m_Mask; }

        private static string[] names;

        private static string[] Names
        {
            get
            {
                if (names == null)
                {
                    string[] n = new string[32];
                    n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
                    for (int i = 0; i < 32; i++)
                    {
                        string s = StandIn.Settings.Get("layer." + i, null);
                        if (!string.IsNullOrEmpty(s)) n[i] = s.Trim();
                    }
                    names = n;
                }
                return names;
            }
        }

        /// <summary>The layer number of _name, or -1 if no layer has that name.</summary>
        public static int NameToLayer(string _name)
        {
            return _name == null ? -1 : Array.IndexOf(Names, _name);
        }
    }
}
