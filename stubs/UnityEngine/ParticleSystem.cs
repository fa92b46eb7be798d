// Stand-in for Unity's engine (ParticleSystem), written for this project: no particles. It keeps its settings
// and a playing state whose time runs with game time: a non-looping system stops by itself after its duration
// plus start lifetime (isStopped becomes true). Stand-in defaults: duration 1 s, not looping, lifetime 0,
// play on awake (when its object becomes active).
using System;
using StandIn;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1,
    }

    public enum ParticleSystemGradientMode
    {
        Color = 0,
        Gradient = 1,
        TwoColors = 2,
        TwoGradients = 3,
        RandomColor = 4,
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }

            public MinMaxGradient(Color color)
            {
                mode = ParticleSystemGradientMode.Color;
                this.color = color;
                colorMin = color;
                colorMax = color;
            }

            public MinMaxGradient(Color min, Color max)
            {
                mode = ParticleSystemGradientMode.TwoColors;
                color = max;
                colorMin = min;
                colorMax = max;
            }

            public Color Evaluate(float time)
            {
                return color;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
                constantMin = constant;
                constantMax = constant;
            }

            public float Evaluate(float time)
            {
                return constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        /// <summary>A view onto the system's main settings (a struct, as in Unity: writes go to the system).</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem _system)
            {
                system = _system;
            }

            public MinMaxGradient startColor { get { return system.startColorValue; } set { system.startColorValue = value; } }
            public float duration { get { return system.durationValue; } set { system.durationValue = value; } }
            public bool loop { get { return system.loopValue; } set { system.loopValue = value; } }
            public bool playOnAwake { get { return system.playOnAwakeValue; } set { system.playOnAwakeValue = value; } }
            public MinMaxCurve startLifetime { get { return system.lifetimeValue; } set { system.lifetimeValue = value.constant; } }
            public float startLifetimeMultiplier { get { return system.lifetimeValue; } set { system.lifetimeValue = value; } }
            public MinMaxCurve startSize { get { return system.startSizeValue; } set { system.startSizeValue = value.constant; } }
            public MinMaxCurve startSpeed { get { return system.startSpeedValue; } set { system.startSpeedValue = value.constant; } }
            public MinMaxCurve startDelay { get { return 0f; } set { } }
            public float simulationSpeed { get { return system.simulationSpeedValue; } set { system.simulationSpeedValue = value; } }
            public bool useUnscaledTime { get { return system.unscaledValue; } set { system.unscaledValue = value; } }
            public int maxParticles { get { return system.maxParticlesValue; } set { system.maxParticlesValue = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem _system)
            {
                system = _system;
            }

            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return system.rateValue; } set { system.rateValue = value.constant; } }
            public float rateOverTimeMultiplier { get { return system.rateValue; } set { system.rateValue = value; } }
        }

        private MinMaxGradient startColorValue = new MinMaxGradient(Color.white);
        private float durationValue = 1f;
        private bool loopValue;
        private bool playOnAwakeValue = true;
        private float lifetimeValue;
        private float startSizeValue = 1f;
        private float startSpeedValue = 5f;
        private float simulationSpeedValue = 1f;
        private bool unscaledValue;
        private int maxParticlesValue = 1000;
        private bool emissionEnabled = true;
        private float rateValue = 10f;

        private bool playing;
        private bool paused;
        private bool emitting;
        private float elapsed;

        public MainModule main => new MainModule(this);

        public EmissionModule emission => new EmissionModule(this);

        public bool isPlaying => playing && !paused;

        public bool isPaused => paused;

        public bool isStopped => !playing && !paused;

        public bool isEmitting => playing && emitting && !paused;

        public float time
        {
            get { return elapsed; }
            set { elapsed = value; }
        }

        public float duration => durationValue;

        public int particleCount => isPlaying ? 1 : 0;

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            if (!paused)
            {
                elapsed = 0f;
            }
            playing = true;
            paused = false;
            emitting = true;
            if (withChildren)
            {
                ForChildren(p => p.Play(false));
            }
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren)
        {
            Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            playing = false;
            paused = false;
            emitting = false;
            if (withChildren)
            {
                ForChildren(p => p.Stop(false, stopBehavior));
            }
        }

        public void Pause(bool withChildren = true)
        {
            if (playing)
            {
                paused = true;
            }
            if (withChildren)
            {
                ForChildren(p => p.Pause(false));
            }
        }

        public void Clear(bool withChildren = true)
        {
            if (withChildren)
            {
                ForChildren(p => p.Clear(false));
            }
        }

        public void Emit(int count)
        {
        }

        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            if (restart)
            {
                elapsed = 0f;
            }
            Advance(t);
        }

        public bool IsAlive(bool withChildren = true)
        {
            return playing;
        }

        private void ForChildren(Action<ParticleSystem> _action)
        {
            if (m_GameObject == null)
            {
                return;
            }
            foreach (ParticleSystem child in m_GameObject.GetComponentsInChildren<ParticleSystem>(true))
            {
                if (!ReferenceEquals(child, this))
                {
                    _action(child);
                }
            }
        }

        private void Advance(float _dt)
        {
            if (!playing || paused)
            {
                return;
            }
            elapsed += _dt * simulationSpeedValue;
            if (!loopValue && elapsed >= durationValue + lifetimeValue)
            {
                playing = false;
                emitting = false;
            }
        }

        internal override void StandInActiveChanged(bool _active)
        {
            if (_active)
            {
                if (playOnAwakeValue)
                {
                    Play(false);
                }
            }
            else
            {
                playing = false;
                paused = false;
                emitting = false;
            }
        }

        /// <summary>Once a frame after Update.</summary>
        internal void StandInStep()
        {
            if (m_Destroyed || m_GameObject == null || m_GameObject.m_IsAsset || !m_GameObject.activeInHierarchy)
            {
                return;
            }
            Advance(unscaledValue ? Time.unscaledDeltaTime : Time.deltaTime);
        }
    }
}
