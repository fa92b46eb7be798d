// Stand-in for Unity's engine (Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider, Rigidbody),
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

        public float contactOffset { get; set; } = 0.01f;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);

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

        public Bounds bounds
        {
            get
            {
                if (!Triggers.Live(this))
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                Vector3 min, max;
                WorldBox(out min, out max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Physics.RaycastCollider(this, ray, maxDistance, out hitInfo);
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 min, max;
            WorldBox(out min, out max);
            return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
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

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get; set; } = 1;

        internal override void LocalBox(out Vector3 _center, out Vector3 _size)
        {
            _center = center;
            float d = radius * 2f;
            float h = Math.Max(height, d);
            _size = direction == 0 ? new Vector3(h, d, d) : direction == 2 ? new Vector3(d, d, h) : new Vector3(d, h, d);
        }
    }

    /// <summary>Stand-in: a unit box (no mesh data).</summary>
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
        public Mesh sharedMesh { get; set; }

        internal override void LocalBox(out Vector3 _center, out Vector3 _size)
        {
            _center = Vector3.zero;
            _size = Vector3.one;
        }
    }

    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2,
    }

    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2,
    }

    /// <summary>Holds its values; Move* set the transform at once. No simulation.</summary>
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public Vector3 velocity { get; set; } = Vector3.zero;
        public Vector3 angularVelocity { get; set; } = Vector3.zero;
        public bool detectCollisions { get; set; } = true;
        public RigidbodyInterpolation interpolation { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
        }

        public void Sleep()
        {
        }

        public void WakeUp()
        {
        }
    }
}
