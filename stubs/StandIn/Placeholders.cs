// Stand-in for Unity's engine (host side), written for this project: fills the serialized fields a scene left
// unset, the way Unity's deserializer would leave them (strings "", empty arrays and lists, new [Serializable]
// objects), and gives unset references to engine types a blank placeholder (a child object carrying the
// component, or a blank asset), so the scene code only sets what the game needs. Game types stay null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Placeholders
    {
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>();
        private static readonly ConditionalWeakTable<object, HashSet<string>> keepNull = new ConditionalWeakTable<object, HashSet<string>>();
        private static readonly ConditionalWeakTable<Object, object> made = new ConditionalWeakTable<Object, object>();

        /// <summary>These fields of _component stay null (an optional reference the game tests against null):
        /// no placeholder is made for them, and one already made is removed.</summary>
        internal static void KeepNull(Component _component, string[] _fields)
        {
            HashSet<string> names = keepNull.GetOrCreateValue(_component);
            foreach (string name in _fields)
            {
                names.Add(name);
                FieldInfo field = Serial.SerializedFields(_component.GetType()).FirstOrDefault(f => f.Name == name);
                if (field == null)
                {
                    throw new ArgumentException(_component.GetType().Name + " has no serialized field '" + name + "'");
                }
                var value = field.GetValue(_component) as Object;
                object unused;
                if (!ReferenceEquals(value, null) && made.TryGetValue(value, out unused))
                {
                    field.SetValue(_component, null);
                    GameObject holder = value as GameObject ?? (value as Component)?.m_GameObject;
                    if (holder != null)
                    {
                        Runtime.DestroyImmediate(holder);
                    }
                }
            }
        }

        /// <summary>Fills a game MonoBehaviour's unset serialized fields (the stand-in's own components keep theirs).</summary>
        internal static void Fill(MonoBehaviour _mb)
        {
            if (_mb == null || Serial.IsStubType(_mb.GetType()) || _mb.m_GameObject == null)
            {
                return;
            }
            FillObject(_mb, _mb.GetType(), _mb.m_GameObject, 0);
        }

        private static void FillObject(object _target, Type _type, GameObject _owner, int _depth)
        {
            HashSet<string> skip;
            keepNull.TryGetValue(_target, out skip);
            foreach (FieldInfo f in Serial.SerializedFields(_type))
            {
                if (skip != null && skip.Contains(f.Name))
                {
                    continue;
                }
                object value = f.GetValue(_target);
                object filled = FillValue(value, f.FieldType, f.Name, _owner, _depth);
                if (!ReferenceEquals(filled, value))
                {
                    f.SetValue(_target, filled);
                }
            }
        }

        private static object FillValue(object _value, Type _type, string _name, GameObject _owner, int _depth)
        {
            if (_type == typeof(string))
            {
                return _value ?? "";
            }
            if (Serial.IsLeaf(_type))
            {
                return _value;
            }
            if (typeof(Object).IsAssignableFrom(_type))
            {
                if (!ReferenceEquals(_value, null))
                {
                    return _value;
                }
                Object placeholder = Make(_type, _name, _owner);
                if (!ReferenceEquals(placeholder, null))
                {
                    made.AddOrUpdate(placeholder, null);
                }
                return placeholder;
            }
            Type element = Serial.ElementType(_type);
            if (element != null)
            {
                IList list = (IList)_value ?? Serial.NewList(_type, element, 0);
                if (_depth < MaxDepth && Serial.IsPlain(element) && !element.IsValueType)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        list[i] = FillValue(list[i], element, _name, _owner, _depth + 1);
                    }
                }
                return list;
            }
            if (Serial.IsPlain(_type) && !_type.IsValueType)
            {
                if (_depth >= MaxDepth)
                {
                    return _value;
                }
                object target = _value ?? Serial.Create(_type);
                if (!Serial.IsStubType(_type))
                {
                    FillObject(target, _type, _owner, _depth + 1);
                }
                return target;
            }
            return _value;
        }

        /// <summary>A blank object of an engine type: GameObject/Component types get a new active child of the
        /// owner named after the field; assets a blank instance. Game types: null.</summary>
        internal static Object Make(Type _type, string _name, GameObject _owner)
        {
            if (!Serial.IsStubType(_type))
            {
                return null;
            }
            Type type = Concrete(_type);
            if (type == null)
            {
                return null;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var child = new GameObject(_name);
                child.transform.SetParent(_owner.transform, false);
                if (type == typeof(GameObject))
                {
                    return child;
                }
                if (type == typeof(Transform))
                {
                    return child.transform;
                }
                return child.AddComponent(type);
            }
            return BlankAsset(type, _name);
        }

        /// <summary>A blank asset (Sprite, Material, Texture2D, ...) made without its usual arguments.</summary>
        internal static Object BlankAsset(Type _type, string _name)
        {
            Type type = Concrete(_type);
            if (type == null)
            {
                return null;
            }
            Object asset;
            try
            {
                asset = (Object)Serial.Create(type);
            }
            catch (Exception)
            {
                asset = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            }
            asset.name = _name;
            return asset;
        }

        /// <summary>The type itself, or for an abstract engine type its first concrete subclass (by name).</summary>
        private static Type Concrete(Type _type)
        {
            if (!_type.IsAbstract)
            {
                return _type;
            }
            if (_type == typeof(Renderer))
            {
                return typeof(MeshRenderer);
            }
            lock (concrete)
            {
                Type result;
                if (!concrete.TryGetValue(_type, out result))
                {
                    result = _type.Assembly.GetTypes()
                        .Where(t => !t.IsAbstract && _type.IsAssignableFrom(t) && !t.IsGenericTypeDefinition)
                        .OrderBy(t => Depth(t)).ThenBy(t => t.FullName, StringComparer.Ordinal)
                        .FirstOrDefault();
                    concrete[_type] = result;
                }
                return result;
            }
        }

        private static int Depth(Type _t)
        {
            int depth = 0;
            for (Type t = _t; t != null; t = t.BaseType)
            {
                depth++;
            }
            return depth;
        }
    }
}
