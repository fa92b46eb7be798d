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

        public float this[int _i]
        {
            get { return _i == 0 ? x : _i == 1 ? y : throw new IndexOutOfRangeException("Invalid Vector2 index!"); }
            set { if (_i == 0) x = value; else if (_i == 1) y = value; else throw new IndexOutOfRangeException("Invalid Vector2 index!"); }
        }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 one => new Vector2(1f, 1f);
        public static Vector2 up => new Vector2(0f, 1f);
        public static Vector2 down => new Vector2(0f, -1f);
        public static Vector2 left => new Vector2(-1f, 0f);
        public static Vector2 right => new Vector2(1f, 0f);

        public float sqrMagnitude => x * x + y * y;
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public Vector2 normalized { get { Vector2 v = this; v.Normalize(); return v; } }

        public void Set(float _x, float _y) { x = _x; y = _y; }
        public void Normalize()
        {
            float m = magnitude;
            this = m > 1e-5f ? this / m : zero;
        }

        public static Vector2 Lerp(Vector2 _a, Vector2 _b, float _t) { return LerpUnclamped(_a, _b, Mathf.Clamp01(_t)); }
        public static Vector2 LerpUnclamped(Vector2 _a, Vector2 _b, float _t) { return new Vector2(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t); }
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
        public static float Distance(Vector2 _a, Vector2 _b) { return (_a - _b).magnitude; }
        public static float Dot(Vector2 _a, Vector2 _b) { return _a.x * _b.x + _a.y * _b.y; }
        public static float Angle(Vector2 _from, Vector2 _to)
        {
            float d = (float)Math.Sqrt(_from.sqrMagnitude * _to.sqrMagnitude);
            if (d < 1e-15f) return 0f;
            return (float)Math.Acos(Mathf.Clamp(Dot(_from, _to) / d, -1f, 1f)) * Mathf.Rad2Deg;
        }
        public static float SignedAngle(Vector2 _from, Vector2 _to) { return Angle(_from, _to) * Math.Sign(_from.x * _to.y - _from.y * _to.x); }
        public static Vector2 Scale(Vector2 _a, Vector2 _b) { return new Vector2(_a.x * _b.x, _a.y * _b.y); }
        public static Vector2 Min(Vector2 _a, Vector2 _b) { return new Vector2(Math.Min(_a.x, _b.x), Math.Min(_a.y, _b.y)); }
        public static Vector2 Max(Vector2 _a, Vector2 _b) { return new Vector2(Math.Max(_a.x, _b.x), Math.Max(_a.y, _b.y)); }
        public static Vector2 Perpendicular(Vector2 _v) { return new Vector2(-_v.y, _v.x); }
        public static Vector2 Reflect(Vector2 _dir, Vector2 _normal) { return _dir - 2f * Dot(_dir, _normal) * _normal; }
        public static Vector2 SmoothDamp(Vector2 _current, Vector2 _target, ref Vector2 _velocity, float _smoothTime, float _maxSpeed = float.PositiveInfinity)
        {
            return SmoothDamp(_current, _target, ref _velocity, _smoothTime, _maxSpeed, Time.deltaTime);
        }
        public static Vector2 SmoothDamp(Vector2 _current, Vector2 _target, ref Vector2 _velocity, float _smoothTime, float _maxSpeed, float _deltaTime)
        {
            Vector3 v = _velocity;
            Vector3 r = Vector3.SmoothDamp(_current, _target, ref v, _smoothTime, _maxSpeed, _deltaTime);
            _velocity = v;
            return r;
        }

        public static Vector2 operator +(Vector2 _a, Vector2 _b) { return new Vector2(_a.x + _b.x, _a.y + _b.y); }
        public static Vector2 operator -(Vector2 _a, Vector2 _b) { return new Vector2(_a.x - _b.x, _a.y - _b.y); }
        public static Vector2 operator *(Vector2 _a, Vector2 _b) { return new Vector2(_a.x * _b.x, _a.y * _b.y); }
        public static Vector2 operator /(Vector2 _a, Vector2 _b) { return new Vector2(_a.x / _b.x, _a.y / _b.y); }
        public static Vector2 operator -(Vector2 _a) { return new Vector2(-_a.x, -_a.y); }
        public static Vector2 operator *(Vector2 _a, float _d) { return new Vector2(_a.x * _d, _a.y * _d); }
        public static Vector2 operator *(float _d, Vector2 _a) { return new Vector2(_a.x * _d, _a.y * _d); }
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
