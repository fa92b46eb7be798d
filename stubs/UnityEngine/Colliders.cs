// Stand-in for Unity's engine (Collider, BoxCollider, SphereCollider),
// written for this project: a collider is a box in world space (its shape's box moved, turned and scaled by the
// transform) used for trigger events (StandIn.Triggers) and Physics.Raycast. No dynamics.
using System;
using StandIn;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (!value)
                {
                    Triggers.Drop(this);
                }
            }
        }

        public bool isTrigger { get; set; }

        /// <summary>The shape's box in local space (center, full size).</summary>
        internal abstract void LocalBox(out Vector3 _center, out Vector3 _size);

        /// <summary>The axis-aligned world box around the turned, scaled local box.</summary>
        internal void WorldBox(out Vector3 _min, out Vector3 _max)
        {
            Vector3 center, size;
            LocalBox(out center, out size);
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            Vector3 half = new Vector3(Math.Abs(size.x * scale.x) * 0.5f, Math.Abs(size.y * scale.y) * 0.5f, Math.Abs(size.z * scale.z) * 0.5f);
            Quaternion r = t.rotation;
            Vector3 ax = r * new Vector3(half.x, 0f, 0f);
            Vector3 ay = r * new Vector3(0f, half.y, 0f);
            Vector3 az = r * new Vector3(0f, 0f, half.z);
            Vector3 extent = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            Vector3 worldCenter = t.TransformPoint(center);
            _min = worldCenter - extent;
            _max = worldCenter + extent;
        }

        internal override void StandInActiveChanged(bool _active)
        {
            if (!_active)
            {
                Triggers.Drop(this);
            }
        }

        internal override void StandInDestroyed()
        {
            Triggers.Drop(this);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override void LocalBox(out Vector3 _center, out Vector3 _size)
        {
            _center = center;
            _size = size;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal override void LocalBox(out Vector3 _center, out Vector3 _size)
        {
            _center = center;
            _size = Vector3.one * (radius * 2f);
        }
    }
}
