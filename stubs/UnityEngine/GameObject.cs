// Stand-in for Unity's engine (GameObject), written for this project: components, hierarchy active state
// (activeSelf/activeInHierarchy with OnEnable/OnDisable propagation), tags, layers, finds and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_ActiveInHierarchy;
        internal bool m_IsAsset;
        internal string m_Tag = "Untagged";
        internal int m_Layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, false)
        {
        }

        /// <summary>_raw: a clone under construction (inactive in hierarchy until the clone is activated).</summary>
        internal GameObject(string _name, bool _rect, bool _raw)
        {
            m_Name = _name;
            m_Transform = _rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            m_ActiveInHierarchy = !_raw;
            Runtime.Register(this);
            Runtime.Register(m_Transform);
        }

        public GameObject gameObject => this;

        public Transform transform => m_Transform;

        #region Active state

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy => m_ActiveInHierarchy && !m_Destroyed;

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            Runtime.HierarchyChanged(this);
        }

        #endregion

        #region Tags and layers

        public string tag
        {
            get { return m_Tag; }
            // Any non-empty string is stored as the tag, and null or empty becomes "Untagged".
            // Unity instead reports an error for a tag that is not defined in the project's tag
            // list.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public int layer
        {
            get { return m_Layer; }
            // Any int is stored as the layer here. Unity accepts only layers 0 to 31 and logs an
            // error for any other value.
            set { m_Layer = value; }
        }

        public bool CompareTag(string tag)
        {
            // This is a plain string comparison, so an undefined tag just gives false here. Unity
            // reports an error for a tag that is not defined.
            return m_Tag == tag;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindWithTag(tag);
        }

        /// <summary>Active scene objects with that tag, in hierarchy order.</summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array here, so FindWithTag returns null. In
            // Unity both throw for an undefined tag.
            return Runtime.SceneOrder().Where(g => g.m_ActiveInHierarchy && g.m_Tag == tag).ToArray();
        }

        /// <summary>An active scene object by name, or by path "A/B/C" from a root.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in Runtime.SceneOrder().Where(g => g.transform.m_Parent == null && g.m_Name == parts[0]))
                {
                    Transform found = root.transform.Find(parts[1]);
                    if (found != null && found.m_GameObject.m_ActiveInHierarchy)
                    {
                        return found.m_GameObject;
                    }
                }
                return null;
            }
            return Runtime.SceneOrder().FirstOrDefault(g => g.m_ActiveInHierarchy && g.m_Name == name);
        }

        #endregion

        #region Components

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed)
            {
                return null;
            }
            return Runtime.AddComponent(this, componentType, true);
        }

        /// <summary>Replaces the plain Transform with a RectTransform (AddComponent&lt;RectTransform&gt;).</summary>
        internal RectTransform EnsureRectTransform()
        {
            if (m_Transform is RectTransform rect)
            {
                return rect;
            }
            Transform old = m_Transform;
            rect = new RectTransform();
            rect.m_GameObject = this;
            rect.CopyLocalFrom(old);
            rect.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                int index = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[index] = rect;
            }
            rect.m_Children.AddRange(old.m_Children);
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rect;
            }
            old.m_Children.Clear();
            m_Components[m_Components.IndexOf(old)] = rect;
            m_Transform = rect;
            old.m_Destroyed = true;
            Runtime.Register(rect);
            return rect;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return InChildren(type, includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return InChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            return InParents(type, includeInactive).FirstOrDefault();
        }

        /// <summary>This object and its descendants depth first; inactive objects skipped unless asked for.</summary>
        private IEnumerable<Component> InChildren(Type _type, bool _includeInactive)
        {
            if (!_includeInactive && !m_ActiveInHierarchy)
            {
                yield break;
            }
            foreach (Component c in m_Components.ToArray())
            {
                if (!c.m_Destroyed && _type.IsInstanceOfType(c))
                {
                    yield return c;
                }
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                foreach (Component c in child.m_GameObject.InChildren(_type, _includeInactive))
                {
                    yield return c;
                }
            }
        }

        private IEnumerable<Component> InParents(Type _type, bool _includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!_includeInactive && !go.m_ActiveInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed && _type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        #endregion

        #region Messages

        /// <summary>Calls the method by name on every MonoBehaviour of this object (disabled ones included).</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                {
                    var method = Messages.FindByName(mb.GetType(), methodName);
                    if (method != null)
                    {
                        received = true;
                        Messages.Call(mb, method, Messages.ArgsFor(method, value));
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        #endregion
    }
}
