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
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
        public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

        public void SetMinMax(Vector3 _min, Vector3 _max)
        {
            m_Extents = (_max - _min) * 0.5f;
            m_Center = _min + m_Extents;
        }
        public void Encapsulate(Vector3 _p) { SetMinMax(Vector3.Min(min, _p), Vector3.Max(max, _p)); }
        public void Encapsulate(Bounds _b) { Encapsulate(_b.min); Encapsulate(_b.max); }
        public void Expand(float _amount) { m_Extents += new Vector3(_amount, _amount, _amount) * 0.5f; }
        public void Expand(Vector3 _amount) { m_Extents += _amount * 0.5f; }

        public bool Contains(Vector3 _p)
        {
            Vector3 lo = min, hi = max;
            return _p.x >= lo.x && _p.x <= hi.x && _p.y >= lo.y && _p.y <= hi.y && _p.z >= lo.z && _p.z <= hi.z;
        }
        public bool Intersects(Bounds _b)
        {
            Vector3 alo = min, ahi = max, blo = _b.min, bhi = _b.max;
            return alo.x <= bhi.x && ahi.x >= blo.x && alo.y <= bhi.y && ahi.y >= blo.y && alo.z <= bhi.z && ahi.z >= blo.z;
        }
        public Vector3 ClosestPoint(Vector3 _p) { return Vector3.Max(min, Vector3.Min(max, _p)); }
        public float SqrDistance(Vector3 _p) { return (ClosestPoint(_p) - _p).sqrMagnitude; }

        /// <summary>Slab test: true if the ray meets the box; _distance is where it enters (0 if it starts inside).</summary>
        public bool IntersectRay(Ray _ray, out float _distance)
        {
            _distance = 0f;
            float tMin = 0f, tMax = float.PositiveInfinity;
            Vector3 o = _ray.origin, d = _ray.direction, lo = min, hi = max;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            _distance = tMin;
            return true;
        }
        public bool IntersectRay(Ray _ray) { float d; return IntersectRay(_ray, out d); }

        public static bool operator ==(Bounds _a, Bounds _b) { return _a.center == _b.center && _a.extents == _b.extents; }
        public static bool operator !=(Bounds _a, Bounds _b) { return !(_a == _b); }
        public bool Equals(Bounds _o) { return m_Center.Equals(_o.m_Center) && m_Extents.Equals(_o.m_Extents); }
        public override bool Equals(object _o) { return _o is Bounds b && Equals(b); }
        public override int GetHashCode() { return m_Center.GetHashCode() ^ (m_Extents.GetHashCode() << 2); }
        public override string ToString() { return "Center: " + m_Center + ", Extents: " + m_Extents; }
    }
}
