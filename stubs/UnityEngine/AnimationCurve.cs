// Stand-in for Unity's engine (AnimationCurve and Keyframe), written for this project.
// Evaluate interpolates cubic Hermite segments from the keys' tangents (an infinite tangent makes a step);
// before the first key and after the last the curve holds the end value.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float _time, float _value) { time = _time; value = _value; inTangent = 0f; outTangent = 0f; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] _keys) { keys = _keys; }

        /// <summary>A copy of the keys, sorted by time; setting replaces them all.</summary>
        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set
            {
                m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
                m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }
        public int length => m_Keys.Count;

        /// <summary>Adds a key at a time that has none; returns its index, or -1 if a key already sits there.</summary>
        public int AddKey(Keyframe _key)
        {
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time < _key.time) i++;
            if (i < m_Keys.Count && m_Keys[i].time == _key.time) return -1;
            m_Keys.Insert(i, _key);
            return i;
        }
        /// <summary>Replaces key _index; returns the index it ends at (keys stay sorted by time), or -1 if the time is taken.</summary>
        public int MoveKey(int _index, Keyframe _key)
        {
            Keyframe old = m_Keys[_index];
            m_Keys.RemoveAt(_index);
            int i = AddKey(_key);
            if (i < 0)
            {
                m_Keys.Insert(_index, old);
            }
            return i;
        }

        public float Evaluate(float _time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (n == 1 || _time <= m_Keys[0].time) return m_Keys[0].value;
            if (_time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 1;
            while (m_Keys[i].time < _time) i++;
            Keyframe a = m_Keys[i - 1], b = m_Keys[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (_time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f, h10 = s3 - 2f * s2 + s, h01 = -2f * s3 + 3f * s2, h11 = s3 - s2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }
    }
}
