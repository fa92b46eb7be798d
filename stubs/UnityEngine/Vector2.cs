// Stand-in for Unity's engine (Vector2 value type), written for this project.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;

        public Vector2(float _x, float _y) { x = _x; y = _y; }

        public static Vector2 zero => new Vector2(0f, 0f);

        public float sqrMagnitude => x * x + y * y;
        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public static Vector2 MoveTowards(Vector2 _current, Vector2 _target, float _maxDelta)
        {
            Vector2 d = _target - _current;
            float m = d.magnitude;
            if (m <= _maxDelta || m == 0f) return _target;
            return _current + d / m * _maxDelta;
        }
        public static Vector2 ClampMagnitude(Vector2 _v, float _max)
        {
            float sq = _v.sqrMagnitude;
            return sq > _max * _max ? _v / (float)Math.Sqrt(sq) * _max : _v;
        }

        public static Vector2 operator +(Vector2 _a, Vector2 _b) { return new Vector2(_a.x + _b.x, _a.y + _b.y); }
        public static Vector2 operator -(Vector2 _a, Vector2 _b) { return new Vector2(_a.x - _b.x, _a.y - _b.y); }
        public static Vector2 operator *(Vector2 _a, float _d) { return new Vector2(_a.x * _d, _a.y * _d); }
        public static Vector2 operator /(Vector2 _a, float _d) { return new Vector2(_a.x / _d, _a.y / _d); }
        public static bool operator ==(Vector2 _a, Vector2 _b) { return (_a - _b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector2 _a, Vector2 _b) { return !(_a == _b); }
        public static implicit operator Vector2(Vector3 _v) { return new Vector2(_v.x, _v.y); }
        public static implicit operator Vector3(Vector2 _v) { return new Vector3(_v.x, _v.y, 0f); }

        public bool Equals(Vector2 _o) { return x.Equals(_o.x) && y.Equals(_o.y); }
        public override bool Equals(object _o) { return _o is Vector2 v && Equals(v); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
        public override string ToString() { return ToString("F1"); }
        public string ToString(string _format)
        {
            return "(" + x.ToString(_format, CultureInfo.InvariantCulture) + ", " + y.ToString(_format, CultureInfo.InvariantCulture) + ")";
        }
    }
}
