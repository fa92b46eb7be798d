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
        StopEmitting = 1,
    }

    public enum ParticleSystemGradientMode
    {
        Color = 0,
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

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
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
        }

        private MinMaxGradient startColorValue = new MinMaxGradient(Color.white);
        private float durationValue = 1f;
        private bool loopValue;
        private bool playOnAwakeValue = true;
        private float lifetimeValue;
        private float simulationSpeedValue = 1f;
        private bool unscaledValue;

        private bool playing;
        private bool paused;
        private bool emitting;
        private float elapsed;

        public MainModule main => new MainModule(this);

        public bool isPlaying => playing && !paused;

        public bool isStopped => !playing && !paused;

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
