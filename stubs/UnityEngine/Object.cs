// Stand-in for Unity's engine (UnityEngine.Object), written for this project: names, instance ids, Instantiate,
// Destroy, and Unity's null rule (a destroyed object compares equal to null and is false as a bool).
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId;

        internal int m_InstanceID;
        internal string m_Name;
        internal bool m_Destroyed;
        internal bool m_Destroying;

        public Object()
        {
            // Ids only count up from 1, so every id is positive; Unity gives objects made at run
            // time negative ids.
            m_InstanceID = System.Threading.Interlocked.Increment(ref nextInstanceId);
        }

        internal void ResetIdentity()
        {
            m_InstanceID = System.Threading.Interlocked.Increment(ref nextInstanceId);
            m_Destroyed = false;
            m_Destroying = false;
        }

        public string name
        {
            // A destroyed object still reports its name here, where Unity throws a
            // MissingReferenceException.
            get
            {
                if (this is Component c && !ReferenceEquals(c.m_GameObject, null))
                {
                    return c.m_GameObject.m_Name;
                }
                return m_Name ?? "";
            }
            set
            {
                if (this is Component c && !ReferenceEquals(c.m_GameObject, null))
                {
                    c.m_GameObject.m_Name = value;
                }
                else
                {
                    m_Name = value;
                }
            }
        }

        public int GetInstanceID()
        {
            if (m_InstanceID == 0)
            {
                // Objects made without a constructor (blank assets) get their id on first use.
                m_InstanceID = System.Threading.Interlocked.Increment(ref nextInstanceId);
            }
            return m_InstanceID;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object _other)
        {
            var other = _other as Object;
            if (_other != null && other == null && !(_other is Object))
            {
                return false;
            }
            return this == other;
        }

        public override int GetHashCode()
        {
            return GetInstanceID();
        }

        #region Null rule

        private static bool Alive(Object _o)
        {
            return !ReferenceEquals(_o, null) && !_o.m_Destroyed;
        }

        public static bool operator ==(Object _a, Object _b)
        {
            bool aNull = ReferenceEquals(_a, null);
            bool bNull = ReferenceEquals(_b, null);
            if (aNull && bNull)
            {
                return true;
            }
            if (bNull)
            {
                return !Alive(_a);
            }
            if (aNull)
            {
                return !Alive(_b);
            }
            return ReferenceEquals(_a, _b);
        }

        public static bool operator !=(Object _a, Object _b)
        {
            return !(_a == _b);
        }

        public static implicit operator bool(Object _exists)
        {
            return Alive(_exists);
        }

        #endregion

        #region Instantiate

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Instantiate(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        #endregion

        #region Destroy and find

        /// <summary>Destroyed at the end of the frame (after _t seconds of game time when given).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            Runtime.Destroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Runtime.DestroyImmediate(obj);
        }

        /// <summary>One scene only: nothing to keep across loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        /// <summary>Active scene objects (components on active objects, or active GameObjects) of that type.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Runtime.SceneOrder())
            {
                if (!go.m_ActiveInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }

        #endregion
    }
}
