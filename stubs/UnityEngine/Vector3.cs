// Stand-in for Unity's engine (Vector3 value type), written for this project.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Vector3 : IEquatable<Vector3>
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float _x, float _y, float _z) { x = _x; y = _y; z = _z; }

        public float this[int _i]
        {
            get { switch (_i) { case 0: return x; case 1: return y; case 2: return z; default: throw new IndexOutOfRangeException("Invalid Vector3 index!"); } }
            set { switch (_i) { case 0: x = value; break; case 1: y = value; break; case 2: z = value; break; default: throw new IndexOutOfRangeException("Invalid Vector3 index!"); } }
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => Normalize(this);

        public static Vector3 Normalize(Vector3 _v)
        {
            float m = _v.magnitude;
            return m > 1e-5f ? _v / m : zero;
        }

        public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t) { return LerpUnclamped(_a, _b, Mathf.Clamp01(_t)); }
        public static Vector3 LerpUnclamped(Vector3 _a, Vector3 _b, float _t)
        {
            return new Vector3(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t, _a.z + (_b.z - _a.z) * _t);
        }
        public static Vector3 MoveTowards(Vector3 _current, Vector3 _target, float _maxDelta)
        {
            Vector3 d = _target - _current;
            float m = d.magnitude;
            if (m <= _maxDelta || m == 0f) return _target;
            return _current + d / m * _maxDelta;
        }
        public static Vector3 ClampMagnitude(Vector3 _v, float _max)
        {
            float sq = _v.sqrMagnitude;
            return sq > _max * _max ? _v / (float)Math.Sqrt(sq) * _max : _v;
        }
        public static float Distance(Vector3 _a, Vector3 _b) { return (_a - _b).magnitude; }
        public static float Dot(Vector3 _a, Vector3 _b) { return _a.x * _b.x + _a.y * _b.y + _a.z * _b.z; }
        public static Vector3 Cross(Vector3 _a, Vector3 _b)
        {
            return new Vector3(_a.y * _b.z - _a.z * _b.y, _a.z * _b.x - _a.x * _b.z, _a.x * _b.y - _a.y * _b.x);
        }

        /// <summary>Turns the direction of _current towards _target by at most _maxRadiansDelta and moves its length by at most _maxMagnitudeDelta.</summary>
        public static Vector3 RotateTowards(Vector3 _current, Vector3 _target, float _maxRadiansDelta, float _maxMagnitudeDelta)
        {
            float lc = _current.magnitude, lt = _target.magnitude;
            if (lc < 1e-6f || lt < 1e-6f) return MoveTowards(_current, _target, _maxMagnitudeDelta);
            Vector3 dc = _current / lc, dt = _target / lt;
            float angle = (float)Math.Acos(Mathf.Clamp(Dot(dc, dt), -1f, 1f));
            float len = Mathf.MoveTowards(lc, lt, _maxMagnitudeDelta);
            if (angle < 1e-6f) return dc * len;
            Vector3 axis = Cross(dc, dt);
            if (axis.sqrMagnitude < 1e-12f)
            {
                axis = Cross(dc, Math.Abs(dc.y) < 0.99f ? up : right);
            }
            float step = Math.Min(angle, _maxRadiansDelta);
            return Quaternion.AngleAxis(step * Mathf.Rad2Deg, axis.normalized) * dc * len;
        }

        public static Vector3 SmoothDamp(Vector3 _current, Vector3 _target, ref Vector3 _velocity, float _smoothTime, float _maxSpeed = float.PositiveInfinity)
        {
            return SmoothDamp(_current, _target, ref _velocity, _smoothTime, _maxSpeed, Time.deltaTime);
        }

        /// <summary>Critically damped spring towards _target (the same law as Mathf.SmoothDamp, on the whole vector).</summary>
        public static Vector3 SmoothDamp(Vector3 _current, Vector3 _target, ref Vector3 _velocity, float _smoothTime, float _maxSpeed, float _deltaTime)
        {
            _smoothTime = Math.Max(0.0001f, _smoothTime);
            float omega = 2f / _smoothTime;
            float k = omega * _deltaTime;
            float decay = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
            Vector3 change = ClampMagnitude(_current - _target, _maxSpeed * _smoothTime);
            Vector3 goal = _current - change;
            Vector3 temp = (_velocity + omega * change) * _deltaTime;
            _velocity = (_velocity - omega * temp) * decay;
            Vector3 output = goal + (change + temp) * decay;
            if (Dot(_target - _current, output - _target) > 0f)
            {
                output = _target;
                _velocity = zero;
            }
            return output;
        }

        public static Vector3 Scale(Vector3 _a, Vector3 _b) { return new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z); }

        public static Vector3 operator +(Vector3 _a, Vector3 _b) { return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
        public static Vector3 operator -(Vector3 _a, Vector3 _b) { return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z); }
        public static Vector3 operator -(Vector3 _a) { return new Vector3(-_a.x, -_a.y, -_a.z); }
        public static Vector3 operator *(Vector3 _a, float _d) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
        public static Vector3 operator *(float _d, Vector3 _a) { return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d); }
        public static Vector3 operator /(Vector3 _a, float _d) { return new Vector3(_a.x / _d, _a.y / _d, _a.z / _d); }
        public static bool operator ==(Vector3 _a, Vector3 _b) { return (_a - _b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector3 _a, Vector3 _b) { return !(_a == _b); }

        public bool Equals(Vector3 _o) { return x.Equals(_o.x) && y.Equals(_o.y) && z.Equals(_o.z); }
        public override bool Equals(object _o) { return _o is Vector3 v && Equals(v); }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
        public override string ToString() { return ToString("F1"); }
        public string ToString(string _format)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(" + x.ToString(_format, c) + ", " + y.ToString(_format, c) + ", " + z.ToString(_format, c) + ")";
        }
    }
}
