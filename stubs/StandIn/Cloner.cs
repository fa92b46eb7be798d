// Stand-in for Unity's engine (host side), written for this project: Object.Instantiate. A GameObject is cloned
// with its whole tree and all components; serialized fields are copied, references into the cloned tree point
// at the clones, [Serializable] objects, arrays and lists are copied by value (as Unity's serializer does).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Cloner
    {
        private const int MaxDepth = 12;
        private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private sealed class Context
        {
            public readonly Dictionary<object, object> Map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        }

        internal static Object Instantiate(Object _original, Transform _parent, bool _worldStays, bool _hasPose, Vector3 _position, Quaternion _rotation)
        {
            if (Runtime.IsDead(_original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = _original as GameObject ?? (_original as Component)?.m_GameObject;
            if (sourceRoot == null)
            {
                return CloneAsset(_original);
            }
            var ctx = new Context();
            GameObject root = CloneTree(sourceRoot, null, ctx);
            root.name = sourceRoot.name + "(Clone)";
            Transform src = sourceRoot.transform;
            Transform dst = root.transform;
            if (_hasPose)
            {
                dst.SetParentRaw(_parent, false);
                dst.position = _position;
                dst.rotation = _rotation;
            }
            else if (_parent != null)
            {
                dst.SetParentRaw(_parent, false);
                if (_worldStays)
                {
                    dst.position = src.position;
                    dst.rotation = src.rotation;
                }
            }
            else
            {
                dst.localPosition = src.position;
                dst.localRotation = src.rotation;
            }
            CopyAllFields(ctx);
            ActivateClone(root);
            return _original is GameObject ? root : (Object)ctx.Map[_original];
        }

        private static GameObject CloneTree(GameObject _src, Transform _parent, Context _ctx)
        {
            var go = new GameObject(_src.name, _src.transform is RectTransform, true);
            go.m_Tag = _src.m_Tag;
            go.m_Layer = _src.m_Layer;
            go.m_ActiveSelf = _src.m_ActiveSelf;
            _ctx.Map[_src] = go;
            _ctx.Map[_src.transform] = go.transform;
            go.transform.CopyLocalFrom(_src.transform);
            if (_parent != null)
            {
                go.transform.SetParentRaw(_parent, false);
            }
            foreach (Component c in _src.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                var copy = (Component)Serial.Create(c.GetType());
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                Runtime.Register(copy);
                _ctx.Map[c] = copy;
            }
            foreach (Transform child in _src.transform.m_Children)
            {
                CloneTree(child.m_GameObject, go.transform, _ctx);
            }
            return go;
        }

        private static void CopyAllFields(Context _ctx)
        {
            foreach (var pair in new List<KeyValuePair<object, object>>(_ctx.Map))
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    var dst = (Component)pair.Value;
                    if (src is Behaviour b)
                    {
                        ((Behaviour)dst).m_Enabled = b.m_Enabled;
                    }
                    CopyFields(src, dst, src.GetType(), _ctx, 0);
                }
            }
        }

        /// <summary>Placeholders for the clone's game behaviours, engine hooks, then Awake/OnEnable of every active
        /// part (deferred when a scene is being built).</summary>
        private static void ActivateClone(GameObject _root)
        {
            List<GameObject> tree = Runtime.Subtree(_root);
            if (!Runtime.Building)
            {
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour mb)
                        {
                            Placeholders.Fill(mb);
                        }
                    }
                }
            }
            if (_root.transform.m_Parent != null && _root.transform.m_Parent.m_GameObject.m_IsAsset)
            {
                Runtime.MarkAsset(_root);
            }
            Runtime.HierarchyChanged(_root);
        }

        private static void CopyFields(object _src, object _dst, Type _type, Context _ctx, int _depth)
        {
            foreach (FieldInfo f in Serial.StateFields(_type))
            {
                f.SetValue(_dst, CopyValue(f.GetValue(_src), _ctx, _depth + 1));
            }
        }

        private static object CopyValue(object _value, Context _ctx, int _depth)
        {
            if (_value == null)
            {
                return null;
            }
            if (_value is Object obj)
            {
                object mapped;
                return _ctx.Map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type t = _value.GetType();
            if (Serial.IsLeaf(t) || t == typeof(decimal) || _depth > MaxDepth)
            {
                return _value;
            }
            // Unity's serializer does not store C# delegates, so Instantiate leaves such a field
            // at its default; here the delegate is kept, and any call whose target lies in the
            // cloned tree is re-bound to the clone.
            if (_value is Delegate d)
            {
                return Remap(d, _ctx);
            }
            if (t.IsValueType)
            {
                if (!Serial.IsPlain(t) || Serial.IsStubType(t))
                {
                    return _value;
                }
                object boxed = _value;
                CopyFields(_value, boxed, t, _ctx, _depth);
                return boxed;
            }
            object known;
            if (_ctx.Map.TryGetValue(_value, out known))
            {
                return known;
            }
            if (t.IsArray)
            {
                var src = (Array)_value;
                // Unity does not serialize multidimensional arrays, so they are not carried into a
                // clone; here such an array is shallow-copied, with its elements shared with the
                // original.
                if (src.Rank != 1)
                {
                    return src.Clone();
                }
                Array copy = Array.CreateInstance(t.GetElementType(), src.Length);
                _ctx.Map[_value] = copy;
                for (int i = 0; i < src.Length; i++)
                {
                    copy.SetValue(CopyValue(src.GetValue(i), _ctx, _depth + 1), i);
                }
                return copy;
            }
            if (_value is IList list && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IList)Activator.CreateInstance(t);
                _ctx.Map[_value] = copy;
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, _ctx, _depth + 1));
                }
                return copy;
            }
            // Unity's serializer does not handle dictionaries, so Instantiate does not carry them
            // over; here a dictionary with a parameterless constructor is copied entry by entry,
            // its keys and values mapped like any other value.
            if (_value is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                _ctx.Map[_value] = copy;
                foreach (DictionaryEntry e in dict)
                {
                    copy[CopyValue(e.Key, _ctx, _depth + 1)] = CopyValue(e.Value, _ctx, _depth + 1);
                }
                return copy;
            }
            if (Serial.IsPlain(t) || (Serial.IsStubType(t) && !t.IsAbstract))
            {
                object copy = Serial.Create(t);
                _ctx.Map[_value] = copy;
                CopyFields(_value, copy, t, _ctx, _depth);
                return copy;
            }
            return _value;
        }

        /// <summary>A delegate whose target is part of the cloned tree is re-bound to the clone.</summary>
        private static Delegate Remap(Delegate _d, Context _ctx)
        {
            Delegate[] calls = _d.GetInvocationList();
            bool changed = false;
            for (int i = 0; i < calls.Length; i++)
            {
                object mapped;
                if (calls[i].Target is Object target && _ctx.Map.TryGetValue(target, out mapped))
                {
                    calls[i] = Delegate.CreateDelegate(calls[i].GetType(), mapped, calls[i].Method);
                    changed = true;
                }
            }
            return changed ? Delegate.Combine(calls) : _d;
        }

        /// <summary>A copy of an asset (Material, ScriptableObject, ...): its fields copied, collections and
        /// [Serializable] objects by value.</summary>
        internal static Object CloneAsset(Object _original)
        {
            // Every field, serialized or not, starts as a shallow copy of the original's; Unity's
            // copy of an asset instead runs the field initializers and carries over only
            // serialized data.
            var copy = (Object)memberwiseClone.Invoke(_original, null);
            copy.ResetIdentity();
            copy.m_Name = _original.name + "(Clone)";
            var ctx = new Context();
            ctx.Map[_original] = copy;
            CopyFields(_original, copy, _original.GetType(), ctx, 0);
            return copy;
        }
    }
}
