// Stand-in for Unity's engine (Mathf), written for this project.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float NegativeInfinity = float.NegativeInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float _f) { return (float)Math.Sin(_f); }
        public static float Cos(float _f) { return (float)Math.Cos(_f); }
        public static float Tan(float _f) { return (float)Math.Tan(_f); }
        public static float Asin(float _f) { return (float)Math.Asin(_f); }
        public static float Acos(float _f) { return (float)Math.Acos(_f); }
        public static float Atan(float _f) { return (float)Math.Atan(_f); }
        public static float Atan2(float _y, float _x) { return (float)Math.Atan2(_y, _x); }
        public static float Sqrt(float _f) { return (float)Math.Sqrt(_f); }
        public static float Abs(float _f) { return Math.Abs(_f); }
        public static int Abs(int _i) { return Math.Abs(_i); }
        public static float Min(float _a, float _b) { return _a < _b ? _a : _b; }
        public static int Min(int _a, int _b) { return _a < _b ? _a : _b; }
        public static float Min(params float[] _v) { if (_v.Length == 0) return 0f; float m = _v[0]; foreach (float f in _v) if (f < m) m = f; return m; }
        public static int Min(params int[] _v) { if (_v.Length == 0) return 0; int m = _v[0]; foreach (int f in _v) if (f < m) m = f; return m; }
        public static float Max(float _a, float _b) { return _a > _b ? _a : _b; }
        public static int Max(int _a, int _b) { return _a > _b ? _a : _b; }
        public static float Max(params float[] _v) { if (_v.Length == 0) return 0f; float m = _v[0]; foreach (float f in _v) if (f > m) m = f; return m; }
        public static int Max(params int[] _v) { if (_v.Length == 0) return 0; int m = _v[0]; foreach (int f in _v) if (f > m) m = f; return m; }
        public static float Pow(float _f, float _p) { return (float)Math.Pow(_f, _p); }
        public static float Exp(float _p) { return (float)Math.Exp(_p); }
        public static float Log(float _f) { return (float)Math.Log(_f); }
        public static float Log(float _f, float _p) { return (float)Math.Log(_f, _p); }
        public static float Log10(float _f) { return (float)Math.Log10(_f); }
        public static float Ceil(float _f) { return (float)Math.Ceiling(_f); }
        public static float Floor(float _f) { return (float)Math.Floor(_f); }
        public static float Round(float _f) { return (float)Math.Round(_f); }
        public static int CeilToInt(float _f) { return (int)Math.Ceiling(_f); }
        public static int FloorToInt(float _f) { return (int)Math.Floor(_f); }
        public static int RoundToInt(float _f) { return (int)Math.Round(_f); }
        public static float Sign(float _f) { return _f >= 0f ? 1f : -1f; }

        public static float Clamp(float _v, float _min, float _max) { return _v < _min ? _min : _v > _max ? _max : _v; }
        public static int Clamp(int _v, int _min, int _max) { return _v < _min ? _min : _v > _max ? _max : _v; }
        public static float Clamp01(float _v) { return _v < 0f ? 0f : _v > 1f ? 1f : _v; }

        public static float Lerp(float _a, float _b, float _t) { return _a + (_b - _a) * Clamp01(_t); }
        public static float LerpUnclamped(float _a, float _b, float _t) { return _a + (_b - _a) * _t; }
        public static float LerpAngle(float _a, float _b, float _t) { return _a + DeltaAngle(_a, _b) * Clamp01(_t); }
        public static float InverseLerp(float _a, float _b, float _v) { return _a != _b ? Clamp01((_v - _a) / (_b - _a)) : 0f; }
        public static float SmoothStep(float _from, float _to, float _t)
        {
            _t = Clamp01(_t);
            _t = -2f * _t * _t * _t + 3f * _t * _t;
            return _to * _t + _from * (1f - _t);
        }

        public static float MoveTowards(float _current, float _target, float _maxDelta)
        {
            if (Math.Abs(_target - _current) <= _maxDelta) return _target;
            return _current + Sign(_target - _current) * _maxDelta;
        }
        public static float MoveTowardsAngle(float _current, float _target, float _maxDelta)
        {
            float d = DeltaAngle(_current, _target);
            if (-_maxDelta < d && d < _maxDelta) return _target;
            return MoveTowards(_current, _current + d, _maxDelta);
        }

        /// <summary>t wrapped into [0, length).</summary>
        public static float Repeat(float _t, float _length) { return Clamp(_t - Floor(_t / _length) * _length, 0f, _length); }
        public static float PingPong(float _t, float _length)
        {
            _t = Repeat(_t, _length * 2f);
            return _length - Math.Abs(_t - _length);
        }
        /// <summary>Shortest signed difference from _current to _target in degrees, in [-180, 180].</summary>
        public static float DeltaAngle(float _current, float _target)
        {
            float d = Repeat(_target - _current, 360f);
            return d > 180f ? d - 360f : d;
        }

        public static bool Approximately(float _a, float _b)
        {
            return Math.Abs(_b - _a) < Math.Max(1e-6f * Math.Max(Math.Abs(_a), Math.Abs(_b)), Epsilon * 8f);
        }

        public static float SmoothDamp(float _current, float _target, ref float _velocity, float _smoothTime)
        {
            return SmoothDamp(_current, _target, ref _velocity, _smoothTime, float.PositiveInfinity, Time.deltaTime);
        }
        public static float SmoothDamp(float _current, float _target, ref float _velocity, float _smoothTime, float _maxSpeed)
        {
            return SmoothDamp(_current, _target, ref _velocity, _smoothTime, _maxSpeed, Time.deltaTime);
        }
        /// <summary>Critically damped spring: eases towards _target over about _smoothTime seconds, never passing it.</summary>
        public static float SmoothDamp(float _current, float _target, ref float _velocity, float _smoothTime, float _maxSpeed, float _deltaTime)
        {
            _smoothTime = Math.Max(0.0001f, _smoothTime);
            float omega = 2f / _smoothTime;
            float k = omega * _deltaTime;
            float decay = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
            float maxChange = _maxSpeed * _smoothTime;
            float change = Clamp(_current - _target, -maxChange, maxChange);
            float goal = _current - change;
            float temp = (_velocity + omega * change) * _deltaTime;
            _velocity = (_velocity - omega * temp) * decay;
            float output = goal + (change + temp) * decay;
            if ((_target - _current > 0f) == (output > _target))
            {
                output = _target;
                _velocity = 0f;
            }
            return output;
        }

        public static float SmoothDampAngle(float _current, float _target, ref float _velocity, float _smoothTime)
        {
            return SmoothDampAngle(_current, _target, ref _velocity, _smoothTime, float.PositiveInfinity, Time.deltaTime);
        }
        public static float SmoothDampAngle(float _current, float _target, ref float _velocity, float _smoothTime, float _maxSpeed)
        {
            return SmoothDampAngle(_current, _target, ref _velocity, _smoothTime, _maxSpeed, Time.deltaTime);
        }
        public static float SmoothDampAngle(float _current, float _target, ref float _velocity, float _smoothTime, float _maxSpeed, float _deltaTime)
        {
            return SmoothDamp(_current, _current + DeltaAngle(_current, _target), ref _velocity, _smoothTime, _maxSpeed, _deltaTime);
        }
    }
}
