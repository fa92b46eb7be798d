// Stand-in for Unity's engine (Physics, Ray, RaycastHit), written for this project: rays tested against the
// world boxes of active, enabled colliders (spheres exactly); the nearest hit wins.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Collide = 2,
    }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return m_Origin; }
            set { m_Origin = value; }
        }

        public Vector3 direction
        {
            get { return m_Direction; }
            set { m_Direction = value.normalized; }
        }

        public override string ToString()
        {
            return "Origin: " + m_Origin + ", Dir: " + m_Direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(ray, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }

        private static List<RaycastHit> Cast(Ray _ray, float _maxDistance, int _layerMask, QueryTriggerInteraction _triggers)
        {
            bool hitTriggers = _triggers == QueryTriggerInteraction.Collide || (_triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            var hits = new List<RaycastHit>();
            foreach (Collider c in Runtime.Colliders)
            {
                if (!Triggers.Live(c) || (c.isTrigger && !hitTriggers) || (_layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                RaycastHit hit;
                if (RaycastCollider(c, _ray, _maxDistance, out hit))
                {
                    hits.Add(hit);
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        internal static bool RaycastCollider(Collider _c, Ray _ray, float _maxDistance, out RaycastHit _hit)
        {
            _hit = default(RaycastHit);
            Vector3 o = _ray.origin;
            Vector3 d = _ray.direction;
            if (_c is SphereCollider sphere)
            {
                Transform t = sphere.transform;
                Vector3 s = t.lossyScale;
                float radius = sphere.radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                Vector3 center = t.TransformPoint(sphere.center);
                Vector3 m = o - center;
                float b = Vector3.Dot(m, d);
                float c = Vector3.Dot(m, m) - radius * radius;
                if (c > 0f && b > 0f)
                {
                    return false;
                }
                float disc = b * b - c;
                if (disc < 0f)
                {
                    return false;
                }
                // If the origin is inside the sphere (c ≤ 0), the root is at or behind the origin
                // and is clamped to 0. That gives a hit at distance 0, with the origin as the
                // point. Unity's Raycast does not detect colliders that contain the ray's origin.
                float dist = Math.Max(0f, -b - (float)Math.Sqrt(disc));
                if (dist > _maxDistance)
                {
                    return false;
                }
                Vector3 point = o + d * dist;
                _hit = new RaycastHit { collider = _c, distance = dist, point = point, normal = (point - center).normalized };
                return true;
            }

            Vector3 min, max;
            _c.WorldBox(out min, out max);
            float near = 0f;
            float far = _maxDistance;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], lo = min[i], hi = max[i];
                if (Math.Abs(di) < 1e-8f)
                {
                    if (oi < lo || oi > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - oi) / di;
                float t2 = (hi - oi) / di;
                float s = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    s = 1f;
                }
                if (t1 > near)
                {
                    near = t1;
                    axis = i;
                    sign = s;
                }
                far = Math.Min(far, t2);
                if (near > far)
                {
                    return false;
                }
            }
            Vector3 normal = Vector3.zero;
            // If the origin is already inside the box, no slab entry time rises above 0, so axis
            // stays -1. The hit then comes back at distance 0 with a zero normal, where Unity's
            // Raycast would skip a collider that contains the origin.
            if (axis >= 0)
            {
                normal[axis] = sign;
            }
            _hit = new RaycastHit { collider = _c, distance = near, point = o + d * near, normal = normal };
            return true;
        }
    }
}
