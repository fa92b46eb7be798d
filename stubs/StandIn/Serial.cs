// Stand-in for Unity's engine (host side), written for this project: Unity's rules for which fields are
// serialized. Instantiate, the scene placeholders and JsonUtility share them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Serial
    {
        internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Assembly stubs = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> serializedCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, FieldInfo[]> stateCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> plainCache = new Dictionary<Type, bool>();

        /// <summary>Types of the engine stand-in (UnityEngine.*, TMPro, plugins): not the game's own.</summary>
        internal static bool IsStubType(Type _t)
        {
            return _t.Assembly == stubs;
        }

        /// <summary>The engine's own base classes: their fields are the runtime's bookkeeping, never copied.</summary>
        internal static bool IsEngineBase(Type _t)
        {
            return _t == typeof(object) || _t == typeof(Object) || _t == typeof(Component) || _t == typeof(Behaviour)
                || _t == typeof(MonoBehaviour) || _t == typeof(Transform) || _t == typeof(RectTransform)
                || _t == typeof(GameObject) || _t == typeof(ValueType);
        }

        private static List<Type> Chain(Type _t)
        {
            var chain = new List<Type>();
            for (Type t = _t; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            return chain;
        }

        /// <summary>[NonSerialized] (read from the field's attributes bit).</summary>
        private static bool NotSerialized(FieldInfo _f)
        {
#pragma warning disable SYSLIB0050
            return (_f.Attributes & FieldAttributes.NotSerialized) != 0;
#pragma warning restore SYSLIB0050
        }

        private static bool HasAttribute(MemberInfo _m, string _name)
        {
            foreach (object a in _m.GetCustomAttributes(true))
            {
                if (a.GetType().Name == _name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Fields Unity serializes: public or [SerializeField], not static/const/readonly/[NonSerialized],
        /// of a serializable type. Base class fields first, in declaration order.</summary>
        internal static FieldInfo[] SerializedFields(Type _t)
        {
            lock (serializedCache)
            {
                FieldInfo[] result;
                if (serializedCache.TryGetValue(_t, out result))
                {
                    return result;
                }
                var list = new List<FieldInfo>();
                foreach (Type t in Chain(_t))
                {
                    foreach (FieldInfo f in t.GetFields(Declared).OrderBy(f => f.MetadataToken))
                    {
                        if (f.IsLiteral || f.IsInitOnly || NotSerialized(f))
                        {
                            continue;
                        }
                        if (!f.IsPublic && !HasAttribute(f, "SerializeField") && !HasAttribute(f, "SerializeReference"))
                        {
                            continue;
                        }
                        if (!IsSerializableType(f.FieldType))
                        {
                            continue;
                        }
                        list.Add(f);
                    }
                }
                result = list.ToArray();
                serializedCache[_t] = result;
                return result;
            }
        }

        /// <summary>The state Instantiate copies: for the game's types the serialized fields; for the stand-in's own
        /// types every instance field that is not [NonSerialized], readonly ones included (their private fields are
        /// their serialized data).</summary>
        internal static FieldInfo[] StateFields(Type _t)
        {
            if (!IsStubType(_t))
            {
                return SerializedFields(_t);
            }
            lock (stateCache)
            {
                FieldInfo[] result;
                if (stateCache.TryGetValue(_t, out result))
                {
                    return result;
                }
                var list = new List<FieldInfo>();
                foreach (Type t in Chain(_t))
                {
                    foreach (FieldInfo f in t.GetFields(Declared).OrderBy(f => f.MetadataToken))
                    {
                        if (!f.IsLiteral && !NotSerialized(f))
                        {
                            list.Add(f);
                        }
                    }
                }
                result = list.ToArray();
                stateCache[_t] = result;
                return result;
            }
        }

        internal static bool IsSerializableType(Type _t)
        {
            if (IsLeaf(_t) || typeof(Object).IsAssignableFrom(_t))
            {
                return true;
            }
            Type element = ElementType(_t);
            if (element != null)
            {
                return ElementType(element) == null && (IsLeaf(element) || typeof(Object).IsAssignableFrom(element) || IsPlain(element));
            }
            return IsPlain(_t);
        }

        /// <summary>Numbers, bool, char, string and enums.</summary>
        internal static bool IsLeaf(Type _t)
        {
            return _t.IsPrimitive || _t.IsEnum || _t == typeof(string);
        }

        /// <summary>Element type of a one-dimensional array or a List&lt;T&gt;; null for anything else.</summary>
        internal static Type ElementType(Type _t)
        {
            if (_t.IsArray)
            {
                return _t.GetArrayRank() == 1 ? _t.GetElementType() : null;
            }
            if (_t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return _t.GetGenericArguments()[0];
            }
            return null;
        }

        /// <summary>A plain class or struct Unity serializes by value: [Serializable] (not a System type), the
        /// engine's value types (Vector3, Color, ...), AnimationCurve/Gradient-like engine classes and UnityEvents.</summary>
        internal static bool IsPlain(Type _t)
        {
            lock (plainCache)
            {
                bool result;
                if (plainCache.TryGetValue(_t, out result))
                {
                    return result;
                }
                result = ComputePlain(_t);
                plainCache[_t] = result;
                return result;
            }
        }

        private static bool ComputePlain(Type _t)
        {
            if (_t.IsAbstract || _t.IsInterface || _t.IsPointer || typeof(Delegate).IsAssignableFrom(_t)
                || typeof(Object).IsAssignableFrom(_t) || IsLeaf(_t) || _t.IsArray)
            {
                return false;
            }
            string ns = _t.Namespace ?? "";
            if (ns == "System" || ns.StartsWith("System."))
            {
                return false;
            }
            if (_t.IsDefined(typeof(SerializableAttribute), false))
            {
                return true;
            }
            if (IsStubType(_t))
            {
                if (_t.IsValueType && ns.StartsWith("UnityEngine"))
                {
                    return true;
                }
                for (Type t = _t; t != null; t = t.BaseType)
                {
                    if (t.Name == "UnityEventBase" || t.Name == "AnimationCurve" || t.Name == "Gradient" || t.Name == "RectOffset")
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>A new instance the way Unity's deserializer makes one: the parameterless constructor when there
        /// is one (field initializers run), else an uninitialized object.</summary>
        internal static object Create(Type _t)
        {
            if (_t.IsValueType)
            {
                return Activator.CreateInstance(_t);
            }
            ConstructorInfo ctor = _t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                return ctor.Invoke(null);
            }
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(_t);
        }

        internal static IList NewList(Type _listType, Type _element, int _count)
        {
            if (_listType.IsArray)
            {
                return Array.CreateInstance(_element, _count);
            }
            return (IList)Activator.CreateInstance(_listType);
        }
    }
}
