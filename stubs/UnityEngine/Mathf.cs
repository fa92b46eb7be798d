// Stand-in for Unity's engine (Mathf), written for this project.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static readonly float Epsilon = float.Epsilon;

        public static float Sin(float _f) { return (float)Math.Sin(_f); }
        public static float Atan2(float _y, float _x) { return (float)Math.Atan2(_y, _x); }
        public static float Sqrt(float _f) { return (float)Math.Sqrt(_f); }
        public static float Abs(float _f) { return Math.Abs(_f); }
        public static float Pow(float _f, float _p) { return (float)Math.Pow(_f, _p); }
        public static float Floor(float _f) { return (float)Math.Floor(_f); }
        public static int FloorToInt(float _f) { return (int)Math.Floor(_f); }
        public static int RoundToInt(float _f) { return (int)Math.Round(_f); }
        public static float Sign(float _f) { return _f >= 0f ? 1f : -1f; }

        public static float Clamp(float _v, float _min, float _max) { return _v < _min ? _min : _v > _max ? _max : _v; }
        public static int Clamp(int _v, int _min, int _max) { return _v < _min ? _min : _v > _max ? _max : _v; }
        public static float Clamp01(float _v) { return _v < 0f ? 0f : _v > 1f ? 1f : _v; }

        public static float Lerp(float _a, float _b, float _t) { return _a + (_b - _a) * Clamp01(_t); }

        public static float MoveTowards(float _current, float _target, float _maxDelta)
        {
            if (Math.Abs(_target - _current) <= _maxDelta) return _target;
            return _current + Sign(_target - _current) * _maxDelta;
        }

        /// <summary>t wrapped into [0, length).</summary>
        public static float Repeat(float _t, float _length) { return Clamp(_t - Floor(_t / _length) * _length, 0f, _length); }
        /// <summary>Shortest signed difference from _current to _target in degrees, in [-180, 180].</summary>
        public static float DeltaAngle(float _current, float _target)
        {
            float d = Repeat(_target - _current, 360f);
            return d > 180f ? d - 360f : d;
        }

        public static float SmoothDamp(float _current, float _target, ref float _velocity, float _smoothTime)
        {
            return SmoothDamp(_current, _target, ref _velocity, _smoothTime, float.PositiveInfinity, Time.deltaTime);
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
        public static float SmoothDampAngle(float _current, float _target, ref float _velocity, float _smoothTime, float _maxSpeed, float _deltaTime)
        {
            return SmoothDamp(_current, _current + DeltaAngle(_current, _target), ref _velocity, _smoothTime, _maxSpeed, _deltaTime);
        }
    }
}
