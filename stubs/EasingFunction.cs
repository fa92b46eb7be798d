// Stand-in for the EasingFunction drop-in script (third-party), written for this project: Penner's "back" ease-out.
public static class EasingFunction
{
    /// <summary>
    /// Eases from _start to _end as _value goes 0..1, overshooting past _end (about 10%) before settling.
    /// f(t) = 1 + (s + 1)(t - 1)^3 + s(t - 1)^2 with s = 1.70158; f(0) = 0, f(1) = 1.
    /// </summary>
    public static float EaseOutBack(float _start, float _end, float _value)
    {
        const float s = 1.70158f;
        float t = _value - 1f;
        return (_end - _start) * (t * t * ((s + 1f) * t + s) + 1f) + _start;
    }
}
