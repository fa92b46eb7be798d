// Stand-in for Unity's engine (host side), written for this project: the object registry and the rules that
// drive MonoBehaviour messages (Awake/OnEnable/Start/OnDisable/OnDestroy), active-state propagation,
// AddComponent and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    /// <summary>
    /// Keeps its own lists of registered objects and components and drives Awake, OnEnable, Start,
    /// OnDisable and OnDestroy from flags on each behaviour: Sync turns a behaviour's awake,
    /// enabled and active state into the due messages and queues Start, RunPendingStarts later runs
    /// queued Starts in execution order, and destroying first marks a whole subtree as destroying,
    /// then sends all OnDisable calls, then all OnDestroy calls, before flagging objects destroyed
    /// and leaving the registry lists to Compact; Awake and OnEnable wait while Building is set.
    /// </summary>
    internal static class Runtime
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> Colliders = new List<Collider>();
        internal static readonly List<Animator> Animators = new List<Animator>();
        internal static readonly List<ParticleSystem> Particles = new List<ParticleSystem>();
        internal static readonly List<Camera> Cameras = new List<Camera>();
        internal static readonly List<MonoBehaviour> PendingStarts = new List<MonoBehaviour>();

        /// <summary>True while Engine.LoadScene runs the scene's build: Awake/OnEnable wait until it ends.</summary>
        internal static bool Building;
        internal static List<Component> BuildList = new List<Component>();

        private static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();
        private static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        private static long serial;
        private static bool behavioursDirty;
        private static bool needsCompact;

        #region Registry

        internal static void Register(GameObject _go)
        {
            Objects.Add(_go);
        }

        internal static void Register(Component _c)
        {
            _c.m_Serial = ++serial;
            Components.Add(_c);
            if (_c is MonoBehaviour mb)
            {
                Behaviours.Add(mb);
                behavioursDirty = true;
            }
            else if (_c is Collider col)
            {
                Colliders.Add(col);
            }
            else if (_c is Animator anim)
            {
                Animators.Add(anim);
            }
            else if (_c is ParticleSystem ps)
            {
                Particles.Add(ps);
            }
            else if (_c is Camera cam)
            {
                Cameras.Add(cam);
            }
            if (Building)
            {
                BuildList.Add(_c);
            }
        }

        internal static void SetExecutionOrder(Type _type, int _order)
        {
            executionOrder[_type] = _order;
            behavioursDirty = true;
        }

        internal static int OrderOf(Type _type)
        {
            int order;
            return executionOrder.TryGetValue(_type, out order) ? order : 0;
        }

        /// <summary>Script execution order, then creation order.</summary>
        internal static int Compare(Component _a, Component _b)
        {
            // Behaviours with equal execution order run here by creation serial, a fixed order,
            // whereas Unity does not define the order among scripts that share the same execution
            // order.
            int c = OrderOf(_a.GetType()).CompareTo(OrderOf(_b.GetType()));
            return c != 0 ? c : _a.m_Serial.CompareTo(_b.m_Serial);
        }

        internal static MonoBehaviour[] SortedBehaviours()
        {
            if (behavioursDirty)
            {
                Behaviours.Sort(Compare);
                behavioursDirty = false;
            }
            return Behaviours.ToArray();
        }

        internal static void Compact()
        {
            if (!needsCompact)
            {
                return;
            }
            needsCompact = false;
            Objects.RemoveAll(o => o.m_Destroyed);
            Components.RemoveAll(o => o.m_Destroyed);
            Behaviours.RemoveAll(o => o.m_Destroyed);
            Colliders.RemoveAll(o => o.m_Destroyed);
            Animators.RemoveAll(o => o.m_Destroyed);
            Particles.RemoveAll(o => o.m_Destroyed);
            Cameras.RemoveAll(o => o.m_Destroyed);
        }

        /// <summary>Forgets every object without messages (Engine.Reset).</summary>
        internal static void Clear()
        {
            foreach (GameObject go in Objects)
            {
                go.m_Destroyed = true;
            }
            foreach (Component c in Components)
            {
                c.m_Destroyed = true;
            }
            Objects.Clear();
            Components.Clear();
            Behaviours.Clear();
            Colliders.Clear();
            Animators.Clear();
            Particles.Clear();
            Cameras.Clear();
            PendingStarts.Clear();
            destroyQueue.Clear();
            BuildList = new List<Component>();
            Building = false;
            needsCompact = false;
        }

        /// <summary>Scene objects in hierarchy order: roots in creation order, each followed by its subtree.</summary>
        internal static IEnumerable<GameObject> SceneOrder()
        {
            foreach (GameObject root in Objects.ToArray())
            {
                if (!root.m_Destroyed && !root.m_IsAsset && root.transform.m_Parent == null)
                {
                    foreach (GameObject go in Subtree(root))
                    {
                        yield return go;
                    }
                }
            }
        }

        internal static List<GameObject> Subtree(GameObject _root)
        {
            var list = new List<GameObject>();
            AddSubtree(_root, list);
            return list;
        }

        private static void AddSubtree(GameObject _go, List<GameObject> _list)
        {
            _list.Add(_go);
            foreach (Transform child in _go.transform.m_Children.ToArray())
            {
                AddSubtree(child.m_GameObject, _list);
            }
        }

        #endregion

        #region Components and messages

        internal static Component AddComponent(GameObject _go, Type _type, bool _activate)
        {
            if (_type == null || !typeof(Component).IsAssignableFrom(_type) || _type.IsAbstract || _type.IsInterface)
            {
                Debug.LogError("AddComponent: '" + _type + "' is not a component type that can be added.");
                return null;
            }
            if (_type == typeof(Transform))
            {
                return _go.transform;
            }
            if (_type == typeof(RectTransform))
            {
                return _go.EnsureRectTransform();
            }
            foreach (Type required in RequiredTypes(_type))
            {
                if (_go.GetComponent(required) == null)
                {
                    AddComponent(_go, required, _activate);
                }
            }
            var component = (Component)Serial.Create(_type);
            component.m_GameObject = _go;
            _go.m_Components.Add(component);
            Register(component);
            if (_activate)
            {
                AfterAdd(component);
            }
            return component;
        }

        private static IEnumerable<Type> RequiredTypes(Type _type)
        {
            foreach (object attribute in _type.GetCustomAttributes(true))
            {
                if (attribute.GetType().Name != "RequireComponent")
                {
                    continue;
                }
                foreach (var field in attribute.GetType().GetFields())
                {
                    if (field.FieldType == typeof(Type) && field.GetValue(attribute) is Type t && !t.IsAbstract)
                    {
                        yield return t;
                    }
                }
                foreach (var property in attribute.GetType().GetProperties())
                {
                    if (property.PropertyType == typeof(Type) && property.GetValue(attribute) is Type t && !t.IsAbstract)
                    {
                        yield return t;
                    }
                }
            }
        }

        /// <summary>A component was added outside a clone: engine hooks, then (outside a scene build) the
        /// placeholders and Awake/OnEnable.</summary>
        internal static void AfterAdd(Component _c)
        {
            GameObject go = _c.m_GameObject;
            if (go.m_ActiveInHierarchy && !go.m_IsAsset)
            {
                _c.StandInActiveChanged(true);
            }
            if (Building || !(_c is MonoBehaviour mb))
            {
                return;
            }
            Placeholders.Fill(mb);
            Sync(mb);
        }

        /// <summary>Brings a MonoBehaviour's messages up to date with its state: Awake on first activation,
        /// OnEnable/OnDisable when "enabled and active in hierarchy" changes, Start queued once.</summary>
        internal static void Sync(MonoBehaviour _mb)
        {
            for (int pass = 0; pass < 3; pass++)
            {
                if (Building || _mb.m_Destroyed || _mb.m_Destroying)
                {
                    return;
                }
                GameObject go = _mb.m_GameObject;
                if (go == null || go.m_IsAsset || go.m_Destroyed)
                {
                    return;
                }
                MessageSet messages = Messages.For(_mb.GetType());
                if (go.m_ActiveInHierarchy && !_mb.m_Awoken)
                {
                    _mb.m_Awoken = true;
                    Messages.Call(_mb, messages.Awake);
                    if (_mb.m_Destroyed || _mb.m_Destroying)
                    {
                        return;
                    }
                }
                bool want = _mb.m_Awoken && go.m_ActiveInHierarchy && _mb.m_Enabled;
                if (want == _mb.m_EnabledNotified)
                {
                    return;
                }
                _mb.m_EnabledNotified = want;
                if (want)
                {
                    Messages.Call(_mb, messages.OnEnable);
                    if (!_mb.m_Started && !_mb.m_StartQueued)
                    {
                        _mb.m_StartQueued = true;
                        PendingStarts.Add(_mb);
                    }
                }
                else
                {
                    Messages.Call(_mb, messages.OnDisable);
                }
            }
        }

        internal static void RunPendingStarts()
        {
            for (int guard = 0; guard < 100 && PendingStarts.Count > 0; guard++)
            {
                var batch = PendingStarts.ToList();
                PendingStarts.Clear();
                batch.Sort(Compare);
                foreach (MonoBehaviour mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || mb.m_Started || !mb.m_EnabledNotified)
                    {
                        continue;
                    }
                    mb.m_Started = true;
                    object result = Messages.Call(mb, Messages.For(mb.GetType()).Start);
                    if (result is IEnumerator routine)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
        }

        /// <summary>Calls a per-frame message on every started, enabled, active behaviour in execution order.</summary>
        internal static void CallAll(Func<MessageSet, System.Reflection.MethodInfo> _pick)
        {
            foreach (MonoBehaviour mb in SortedBehaviours())
            {
                if (mb.m_Destroyed || !mb.m_Started || !mb.m_EnabledNotified)
                {
                    continue;
                }
                var method = _pick(Messages.For(mb.GetType()));
                if (method != null)
                {
                    Messages.Call(mb, method);
                }
            }
        }

        /// <summary>Application messages go to every awake behaviour on an active object.</summary>
        internal static void Broadcast(Func<MessageSet, System.Reflection.MethodInfo> _pick, params object[] _args)
        {
            foreach (MonoBehaviour mb in SortedBehaviours())
            {
                if (mb.m_Destroyed || !mb.m_Awoken || mb.m_GameObject == null || !mb.m_GameObject.m_ActiveInHierarchy)
                {
                    continue;
                }
                var method = _pick(Messages.For(mb.GetType()));
                if (method != null)
                {
                    Messages.Call(mb, method, _args);
                }
            }
        }

        #endregion

        #region Active state

        /// <summary>Recomputes activeInHierarchy below _go (after SetActive or a parent change) and sends the
        /// messages for every object whose state changed, parents before children.</summary>
        internal static void HierarchyChanged(GameObject _go)
        {
            var changed = new List<GameObject>();
            Recompute(_go, changed);
            foreach (GameObject g in changed)
            {
                if (g.m_Destroyed)
                {
                    continue;
                }
                bool active = g.m_ActiveInHierarchy;
                if (!active)
                {
                    Scheduler.StopCoroutinesOn(g);
                }
                if (!g.m_IsAsset)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (!(c is MonoBehaviour) && !c.m_Destroyed)
                        {
                            c.StandInActiveChanged(active);
                        }
                    }
                }
                if (!Building && !g.m_IsAsset)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour mb)
                        {
                            Sync(mb);
                        }
                    }
                }
            }
        }

        private static void Recompute(GameObject _go, List<GameObject> _changed)
        {
            Transform parent = _go.transform.m_Parent;
            bool now = _go.m_ActiveSelf && (parent == null || parent.m_GameObject.m_ActiveInHierarchy);
            if (now == _go.m_ActiveInHierarchy)
            {
                return;
            }
            _go.m_ActiveInHierarchy = now;
            _changed.Add(_go);
            foreach (Transform child in _go.transform.m_Children.ToArray())
            {
                Recompute(child.m_GameObject, _changed);
            }
        }

        /// <summary>Marks a tree as asset (a prefab's part): never awakened, updated or found.</summary>
        internal static void MarkAsset(GameObject _root)
        {
            foreach (GameObject g in Subtree(_root))
            {
                g.m_IsAsset = true;
            }
        }

        #endregion

        #region Destroy

        internal static bool IsDead(Object _o)
        {
            return ReferenceEquals(_o, null) || _o.m_Destroyed;
        }

        internal static void Destroy(Object _o, float _delay)
        {
            if (IsDead(_o))
            {
                return;
            }
            if (_o is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + _o.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            destroyQueue.Add(new KeyValuePair<Object, double>(_o, Time.s_Time + Math.Max(0f, _delay)));
        }

        internal static void ProcessDestroyQueue()
        {
            for (int guard = 0; guard < 10; guard++)
            {
                var due = destroyQueue.Where(e => e.Value <= Time.s_Time + 1e-9).ToList();
                if (due.Count == 0)
                {
                    return;
                }
                destroyQueue.RemoveAll(e => e.Value <= Time.s_Time + 1e-9);
                foreach (var entry in due)
                {
                    DestroyImmediate(entry.Key);
                }
            }
        }

        internal static void DestroyImmediate(Object _o)
        {
            if (IsDead(_o))
            {
                return;
            }
            if (_o is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (_o is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                _o.m_Destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject _go)
        {
            if (_go.m_Destroying)
            {
                return;
            }
            List<GameObject> tree = Subtree(_go);
            foreach (GameObject g in tree)
            {
                g.m_Destroying = true;
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroying = true;
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_EnabledNotified)
                    {
                        mb.m_EnabledNotified = false;
                        Messages.Call(mb, Messages.For(mb.GetType()).OnDisable);
                    }
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_Awoken)
                    {
                        Messages.Call(mb, Messages.For(mb.GetType()).OnDestroy);
                    }
                }
            }
            Transform parent = _go.transform.m_Parent;
            if (parent != null)
            {
                parent.m_Children.Remove(_go.transform);
                _go.transform.m_Parent = null;
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    c.StandInDestroyed();
                    if (c is MonoBehaviour mb)
                    {
                        Scheduler.Kill(mb);
                    }
                    c.m_Destroyed = true;
                }
                g.m_Destroyed = true;
                g.m_ActiveInHierarchy = false;
            }
            needsCompact = true;
        }

        private static void DestroyComponent(Component _c)
        {
            if (_c is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + _c.name + "'.");
                return;
            }
            if (_c.m_Destroying)
            {
                return;
            }
            _c.m_Destroying = true;
            if (_c is MonoBehaviour mb)
            {
                if (mb.m_EnabledNotified)
                {
                    mb.m_EnabledNotified = false;
                    Messages.Call(mb, Messages.For(mb.GetType()).OnDisable);
                }
                if (mb.m_Awoken)
                {
                    Messages.Call(mb, Messages.For(mb.GetType()).OnDestroy);
                }
                Scheduler.Kill(mb);
            }
            _c.StandInDestroyed();
            _c.m_GameObject?.m_Components.Remove(_c);
            _c.m_Destroyed = true;
            needsCompact = true;
        }

        #endregion
    }
}
