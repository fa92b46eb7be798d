// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityAction) (engine), written for this project:
// runtime listeners only (the scene code wires buttons with AddListener); Invoke calls them in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 _arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized: a copied event (Instantiate) starts without them, as in Unity.
        [NonSerialized] private List<Delegate> listeners;
        private List<Delegate> Listeners => listeners ?? (listeners = new List<Delegate>());

        protected void Add(Delegate _call)
        {
            if (_call != null) Listeners.Add(_call);
        }

        /// <summary>Listeners as they were when Invoke began, so a listener may add or remove others.</summary>
        protected Delegate[] Snapshot()
        {
            return Listeners.ToArray();
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction _call) { Add(_call); }

        public void Invoke()
        {
            foreach (Delegate d in Snapshot()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 _arg0)
        {
            foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(_arg0);
        }
    }
}
