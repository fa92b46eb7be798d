// Stand-in for Unity's engine (Component), written for this project: the link to its GameObject and the
// GetComponent family, forwarded to the GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal long m_Serial;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject?.m_Transform;

        public bool CompareTag(string tag)
        {
            return m_GameObject != null && m_GameObject.CompareTag(tag);
        }

        /// <summary>The object became active/inactive in the hierarchy (engine components react; not messages).</summary>
        internal virtual void StandInActiveChanged(bool _active)
        {
        }

        /// <summary>The component is being destroyed (engine components let go of their runtime state).</summary>
        internal virtual void StandInDestroyed()
        {
        }

        #region GetComponent family

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        #endregion
    }
}
