// Stand-in for Unity's engine (Random), written for this project.
// xorshift128 generator; seeded from the setting "randomSeed" if present, else from the clock. InitState reseeds.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint s0, s1, s2, s3;
        private static int lastSeed;
        private static bool seeded;

        public static void InitState(int _seed)
        {
            lastSeed = _seed;
            seeded = true;
            // spread the seed over the four words (an LCG, as any seeding of xorshift needs non-zero state)
            s0 = (uint)_seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
            if ((s0 | s1 | s2 | s3) == 0) s3 = 1u;
        }

        private static void EnsureSeeded()
        {
            if (seeded) return;
            int s;
            string setting = StandIn.Settings.Get("randomSeed", null);
            if (setting == null || !int.TryParse(setting.Trim(), out s)) s = Environment.TickCount;
            InitState(s);
        }

        private static uint NextUInt()
        {
            EnsureSeeded();
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        /// <summary>A number in [0, 1], both ends included.</summary>
        public static float value => (float)(NextUInt() / (double)uint.MaxValue);

        /// <summary>A float in [_min, _max], both ends included.</summary>
        public static float Range(float _min, float _max) { return _min + (_max - _min) * value; }

        /// <summary>An int in [_min, _max): the maximum is excluded; equal bounds give _min.</summary>
        public static int Range(int _min, int _max)
        {
            if (_min == _max) return _min;
            if (_max > _min) return (int)(_min + (long)(NextUInt() % (ulong)((long)_max - _min)));
            return (int)(_min - (long)(NextUInt() % (ulong)((long)_min - _max)));
        }
    }
}
