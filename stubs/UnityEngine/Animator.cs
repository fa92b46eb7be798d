// Stand-in for Unity's engine (Animator, AnimatorStateInfo), written for this project: no animation. It keeps
// its parameters and a current state. The scene describes states with AddState(name, length, next) and
// animation events with AddEvent(state, time, function); Play(name) and SetTrigger(name) enter the state of
// that name when one is defined, events call the function by name on the behaviours of the animator's object
// (like SendMessage) when the state's time passes them, and after its length a state goes on to its next one.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        UnscaledTime = 2,
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_Length;
        internal float m_NormalizedTime;
        internal float m_Speed;

        public bool IsName(string name)
        {
            return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
        }

        public float length => m_Length;
        public float normalizedTime => m_NormalizedTime;
    }

    public class Animator : Behaviour
    {
        private sealed class State
        {
            public string Name;
            public float Length;
            public string Next;
            public List<KeyValuePair<float, string>> Events = new List<KeyValuePair<float, string>>();
        }

        private Dictionary<string, State> states = new Dictionary<string, State>();
        private string defaultState;
        private Dictionary<int, object> parameters = new Dictionary<int, object>();
        private State current;
        private float stateTime;
        private bool justEntered;

        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }

        /// <summary>Stable hash of a name (parameters and states are stored by it).</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name ?? "")
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (int)hash;
            }
        }

        #region Scene description (stand-in)

        /// <summary>Defines a state; the first one defined is the default state. After _length seconds (when
        /// _length > 0 and _next is given) the state goes to _next.</summary>
        public void AddState(string _name, float _length = 0f, string _next = null)
        {
            State state;
            if (!states.TryGetValue(_name, out state))
            {
                state = new State { Name = _name };
                states[_name] = state;
            }
            state.Length = _length;
            state.Next = _next;
            if (defaultState == null)
            {
                defaultState = _name;
                if (current == null && m_GameObject != null && m_GameObject.activeInHierarchy)
                {
                    Enter(state, 0f);
                }
            }
        }

        /// <summary>An animation event: _function is called on the object's behaviours when the state's time
        /// reaches _time (defines the state if needed).</summary>
        public void AddEvent(string _state, float _time, string _function)
        {
            if (!states.ContainsKey(_state))
            {
                AddState(_state);
            }
            states[_state].Events.Add(new KeyValuePair<float, string>(_time, _function));
            states[_state].Events.Sort((a, b) => a.Key.CompareTo(b.Key));
        }

        public string CurrentStateName => current?.Name;

        #endregion

        #region Parameters

        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { parameters[id] = value; }

        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { parameters[id] = value; }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        /// <summary>A trigger whose name is a state's enters that state (and is used up); otherwise it stays set.</summary>
        public void SetTrigger(int id)
        {
            State state = FindState(id);
            if (state != null)
            {
                parameters.Remove(id);
                Enter(state, 0f);
            }
            else
            {
                parameters[id] = true;
            }
        }

        #endregion

        #region States

        private State FindState(int _hash)
        {
            foreach (State s in states.Values)
            {
                if (StringToHash(s.Name) == _hash || StringToHash("Base Layer." + s.Name) == _hash)
                {
                    return s;
                }
            }
            return null;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(StripLayer(stateName)), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            State state = FindState(stateNameHash);
            if (state == null)
            {
                return;
            }
            float start = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * state.Length;
            Enter(state, start);
        }

        private static string StripLayer(string _name)
        {
            return _name != null && _name.StartsWith("Base Layer.") ? _name.Substring("Base Layer.".Length) : _name;
        }

        private void Enter(State _state, float _time)
        {
            current = _state;
            stateTime = _time;
            justEntered = true;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (current == null)
            {
                return new AnimatorStateInfo { m_Speed = speed };
            }
            float normalized = current.Length > 0f ? stateTime / current.Length : 0f;
            return new AnimatorStateInfo { m_Name = current.Name, m_Length = current.Length, m_NormalizedTime = normalized, m_Speed = speed };
        }

        /// <summary>Back to the default state (parameters kept).</summary>
        public void Rebind()
        {
            current = null;
            State state;
            if (defaultState != null && states.TryGetValue(defaultState, out state))
            {
                Enter(state, 0f);
            }
        }

        /// <summary>Advances by deltaTime now (events fire).</summary>
        public void Update(float deltaTime)
        {
            Advance(deltaTime * speed);
        }

        #endregion

        #region Player loop

        internal override void StandInActiveChanged(bool _active)
        {
            if (_active && !keepAnimatorControllerStateOnDisable)
            {
                Rebind();
            }
        }

        /// <summary>Once a frame after Update (scaled time unless updateMode is UnscaledTime).</summary>
        internal void StandInStep()
        {
            if (m_Destroyed || !enabled || m_GameObject == null || m_GameObject.m_IsAsset || !m_GameObject.activeInHierarchy)
            {
                return;
            }
            float dt = updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            Advance(dt * speed);
        }

        private void Advance(float _dt)
        {
            for (int guard = 0; guard < 16 && current != null; guard++)
            {
                State state = current;
                float from = justEntered ? stateTime - 1e-6f : stateTime;
                justEntered = false;
                stateTime += _dt;
                _dt = 0f;
                foreach (var e in state.Events.ToArray())
                {
                    if (e.Key > from && e.Key <= stateTime)
                    {
                        Fire(e.Value);
                        if (current != state || justEntered || m_Destroyed)
                        {
                            break;
                        }
                    }
                }
                if (current != state || justEntered)
                {
                    continue;
                }
                State next;
                if (state.Next != null && state.Length > 0f && stateTime >= state.Length && states.TryGetValue(state.Next, out next))
                {
                    float overflow = stateTime - state.Length;
                    Enter(next, 0f);
                    _dt = overflow;
                    continue;
                }
                break;
            }
        }

        private void Fire(string _function)
        {
            if (m_GameObject == null)
            {
                return;
            }
            m_GameObject.SendMessage(_function, null, SendMessageOptions.DontRequireReceiver);
        }

        #endregion
    }
}
