// Stand-in for Unity's engine (Bounds value type: an axis-aligned box), written for this project.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 _center, Vector3 _size) { m_Center = _center; m_Extents = _size * 0.5f; }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
        public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

        public void SetMinMax(Vector3 _min, Vector3 _max)
        {
            m_Extents = (_max - _min) * 0.5f;
            m_Center = _min + m_Extents;
        }

        public static bool operator ==(Bounds _a, Bounds _b) { return _a.center == _b.center && _a.extents == _b.extents; }
        public static bool operator !=(Bounds _a, Bounds _b) { return !(_a == _b); }
        public bool Equals(Bounds _o) { return m_Center.Equals(_o.m_Center) && m_Extents.Equals(_o.m_Extents); }
        public override bool Equals(object _o) { return _o is Bounds b && Equals(b); }
        public override int GetHashCode() { return m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2); }
        public override string ToString() { return "Center: " + m_Center + ", Extents: " + m_Extents; }
    }
}
