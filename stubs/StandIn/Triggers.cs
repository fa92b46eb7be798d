// Stand-in for Unity's engine (host side), written for this project: trigger physics. Each frame the world
// boxes of active, enabled colliders are compared; for a pair where at least one is a trigger, starting to
// overlap sends OnTriggerEnter(other) and stopping sends OnTriggerExit(other) to the behaviours of both
// objects (OnTriggerStay while it lasts). A collider that is deactivated, disabled or destroyed just leaves
// its pairs (no OnTriggerExit), as in Unity.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    internal static class Triggers
    {
        private struct Box
        {
            public Collider Collider;
            public Vector3 Min;
            public Vector3 Max;
        }

        private static readonly Dictionary<(int, int), (Collider, Collider)> pairs = new Dictionary<(int, int), (Collider, Collider)>();

        internal static void Clear()
        {
            pairs.Clear();
        }

        internal static void Drop(Collider _c)
        {
            int id = _c.GetInstanceID();
            foreach (var key in pairs.Keys.Where(k => k.Item1 == id || k.Item2 == id).ToList())
            {
                pairs.Remove(key);
            }
        }

        internal static bool Live(Collider _c)
        {
            return !_c.m_Destroyed && !_c.m_Destroying && _c.enabled && _c.m_GameObject != null
                && !_c.m_GameObject.m_IsAsset && _c.m_GameObject.m_ActiveInHierarchy;
        }

        internal static void Step()
        {
            var boxes = new List<Box>();
            foreach (Collider c in Runtime.Colliders)
            {
                if (Live(c))
                {
                    Vector3 min, max;
                    c.WorldBox(out min, out max);
                    boxes.Add(new Box { Collider = c, Min = min, Max = max });
                }
            }
            boxes.Sort((a, b) => a.Min.x.CompareTo(b.Min.x));

            var now = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                Box a = boxes[i];
                for (int j = i + 1; j < boxes.Count && boxes[j].Min.x < a.Max.x; j++)
                {
                    Box b = boxes[j];
                    // Only the trigger flag is checked here, but Unity also needs a Rigidbody on
                    // at least one of the two objects, so two colliders without one get trigger
                    // messages in this stub and none in Unity.
                    if (!a.Collider.isTrigger && !b.Collider.isTrigger)
                    {
                        continue;
                    }
                    // Overlap is tested on axis-aligned world boxes, not on the collider shapes
                    // Unity uses, so a sphere, a capsule or a rotated box can enter here while
                    // Unity still finds it apart.
                    if (a.Min.y < b.Max.y && b.Min.y < a.Max.y && a.Min.z < b.Max.z && b.Min.z < a.Max.z
                        && a.Min.x < b.Max.x && b.Min.x < a.Max.x)
                    {
                        Collider first = a.Collider.m_Serial < b.Collider.m_Serial ? a.Collider : b.Collider;
                        Collider second = ReferenceEquals(first, a.Collider) ? b.Collider : a.Collider;
                        now[(first.GetInstanceID(), second.GetInstanceID())] = (first, second);
                    }
                }
            }

            var exits = pairs.Where(p => !now.ContainsKey(p.Key)).OrderBy(p => p.Value.Item1.m_Serial).ThenBy(p => p.Value.Item2.m_Serial).ToList();
            var enters = now.Where(p => !pairs.ContainsKey(p.Key)).OrderBy(p => p.Value.Item1.m_Serial).ThenBy(p => p.Value.Item2.m_Serial).ToList();
            var stays = now.Where(p => pairs.ContainsKey(p.Key)).OrderBy(p => p.Value.Item1.m_Serial).ThenBy(p => p.Value.Item2.m_Serial).ToList();

            foreach (var p in exits)
            {
                pairs.Remove(p.Key);
                Send(p.Value.Item1, p.Value.Item2, 1);
            }
            foreach (var p in enters)
            {
                if (Live(p.Value.Item1) && Live(p.Value.Item2))
                {
                    pairs[p.Key] = p.Value;
                    Send(p.Value.Item1, p.Value.Item2, 0);
                }
            }
            foreach (var p in stays)
            {
                if (pairs.ContainsKey(p.Key))
                {
                    Send(p.Value.Item1, p.Value.Item2, 2);
                }
            }
        }

        /// <summary>0 enter, 1 exit, 2 stay: to both objects, each told about the other collider.</summary>
        private static void Send(Collider _a, Collider _b, int _what)
        {
            SendTo(_a, _b, _what);
            SendTo(_b, _a, _what);
        }

        private static void SendTo(Collider _self, Collider _other, int _what)
        {
            if (!Live(_self) || !Live(_other))
            {
                return;
            }
            foreach (Component c in _self.m_GameObject.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed || !mb.m_Awoken)
                {
                    continue;
                }
                MessageSet set = Messages.For(mb.GetType());
                var method = _what == 0 ? set.OnTriggerEnter : _what == 1 ? set.OnTriggerExit : set.OnTriggerStay;
                if (method != null && Live(_self))
                {
                    Messages.Call(mb, method, _other);
                }
            }
        }
    }
}
