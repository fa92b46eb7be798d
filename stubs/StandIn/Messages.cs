// Stand-in for Unity's engine (host side), written for this project: finds the Unity messages (Awake, Update,
// OnTriggerEnter, ...) and by-name methods (Invoke, SendMessage, animation events) on a MonoBehaviour's type by
// reflection, private or public, declared on the type or a base class; cached per type.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    /// <summary>
    /// Finds by reflection the message methods a behaviour type declares and caches them per type.
    /// For fills one MessageSet per type through Find, which matches a name with exact parameter
    /// types, and leaves null where the type has no such message. FindByName caches name lookups,
    /// preferring a parameterless method over a one-parameter one. ArgsFor shapes the argument list
    /// for such a method. Call runs a found method and logs any exception, as Unity does, so the
    /// caller goes on.
    /// </summary>
    internal sealed class MessageSet
    {
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;
        public MethodInfo OnTriggerEnter, OnTriggerExit, OnTriggerStay;
        public MethodInfo OnApplicationPause, OnApplicationFocus, OnApplicationQuit;
    }

    internal static class Messages
    {
        private static readonly Dictionary<Type, MessageSet> sets = new Dictionary<Type, MessageSet>();
        private static readonly Dictionary<(Type, string), MethodInfo> byName = new Dictionary<(Type, string), MethodInfo>();

        internal static MessageSet For(Type _t)
        {
            lock (sets)
            {
                MessageSet set;
                if (sets.TryGetValue(_t, out set))
                {
                    return set;
                }
                set = new MessageSet
                {
                    Awake = Find(_t, "Awake"),
                    OnEnable = Find(_t, "OnEnable"),
                    Start = Find(_t, "Start"),
                    Update = Find(_t, "Update"),
                    LateUpdate = Find(_t, "LateUpdate"),
                    FixedUpdate = Find(_t, "FixedUpdate"),
                    OnDisable = Find(_t, "OnDisable"),
                    OnDestroy = Find(_t, "OnDestroy"),
                    OnTriggerEnter = Find(_t, "OnTriggerEnter", typeof(Collider)),
                    OnTriggerExit = Find(_t, "OnTriggerExit", typeof(Collider)),
                    OnTriggerStay = Find(_t, "OnTriggerStay", typeof(Collider)),
                    OnApplicationPause = Find(_t, "OnApplicationPause", typeof(bool)),
                    OnApplicationFocus = Find(_t, "OnApplicationFocus", typeof(bool)),
                    OnApplicationQuit = Find(_t, "OnApplicationQuit"),
                };
                sets[_t] = set;
                return set;
            }
        }

        /// <summary>An instance method of that name and exact parameter types, searched from the type up to
        /// (not including) MonoBehaviour.</summary>
        internal static MethodInfo Find(Type _t, string _name, params Type[] _params)
        {
            for (Type t = _t; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Serial.Declared))
                {
                    if (m.Name != _name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != _params.Length)
                    {
                        continue;
                    }
                    bool match = true;
                    for (int i = 0; i < ps.Length; i++)
                    {
                        if (ps[i].ParameterType != _params[i])
                        {
                            match = false;
                        }
                    }
                    if (match)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        /// <summary>A method by name for Invoke/SendMessage/animation events: no parameters preferred, else one.</summary>
        internal static MethodInfo FindByName(Type _t, string _name)
        {
            lock (byName)
            {
                MethodInfo result;
                if (byName.TryGetValue((_t, _name), out result))
                {
                    return result;
                }
                MethodInfo one = null;
                for (Type t = _t; t != null && t != typeof(object) && result == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Serial.Declared))
                    {
                        if (m.Name != _name || m.IsGenericMethodDefinition)
                        {
                            continue;
                        }
                        int count = m.GetParameters().Length;
                        if (count == 0)
                        {
                            result = m;
                            break;
                        }
                        if (count == 1 && one == null)
                        {
                            one = m;
                        }
                    }
                }
                result = result ?? one;
                byName[(_t, _name)] = result;
                return result;
            }
        }

        /// <summary>Calls a method of game code; an exception is logged (as Unity does) and the caller goes on.</summary>
        internal static object Call(object _target, MethodInfo _method, params object[] _args)
        {
            if (_method == null)
            {
                return null;
            }
            try
            {
                return _method.Invoke(_target, _args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                Debug.LogException(e.InnerException);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        /// <summary>Arguments for a by-name call: the value when the method takes one parameter, else none.</summary>
        internal static object[] ArgsFor(MethodInfo _method, object _value)
        {
            ParameterInfo[] ps = _method.GetParameters();
            if (ps.Length == 0)
            {
                return null;
            }
            Type t = ps[0].ParameterType;
            if (_value != null && t.IsInstanceOfType(_value))
            {
                return new[] { _value };
            }
            return new[] { t.IsValueType ? Activator.CreateInstance(t) : null };
        }
    }
}
