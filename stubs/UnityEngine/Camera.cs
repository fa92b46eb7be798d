// Stand-in for Unity's engine (Camera), written for this project: no rendering; a plain perspective (or
// orthographic) projection from the camera's transform, over the whole screen, for the point conversions.
// Camera.main is the first enabled, active camera tagged "MainCamera".
using System;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;

        private float aspectOverride = -1f;

        public float aspect
        {
            get { return aspectOverride > 0f ? aspectOverride : (float)pixelWidth / pixelHeight; }
            set { aspectOverride = value; }
        }

        public int pixelWidth => Screen.width;

        public int pixelHeight => Screen.height;

        public static Camera main => Runtime.Cameras.FirstOrDefault(c => Usable(c) && c.gameObject.CompareTag("MainCamera"));

        public static Camera[] allCameras => Runtime.Cameras.Where(Usable).ToArray();

        internal static bool Usable(Camera _c)
        {
            return !_c.m_Destroyed && _c.enabled && _c.m_GameObject != null && !_c.m_GameObject.m_IsAsset && _c.m_GameObject.activeInHierarchy;
        }

        #region Projection

        /// <summary>Half extents of the view at distance 1 (perspective) or in world units (orthographic).</summary>
        private void HalfView(out float _halfWidth, out float _halfHeight)
        {
            _halfHeight = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
            _halfWidth = _halfHeight * aspect;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float hw, hh;
            HalfView(out hw, out hh);
            if (orthographic)
            {
                return new Vector3(0.5f + local.x / (2f * hw), 0.5f + local.y / (2f * hh), local.z);
            }
            float z = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            return new Vector3(0.5f + local.x / (z * 2f * hw), 0.5f + local.y / (z * 2f * hh), local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hw, hh;
            HalfView(out hw, out hh);
            float x = (position.x - 0.5f) * 2f * hw;
            float y = (position.y - 0.5f) * 2f * hh;
            Vector3 local = orthographic ? new Vector3(x, y, position.z) : new Vector3(x * position.z, y * position.z, position.z);
            Transform t = transform;
            return t.position + t.rotation * local;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Transform t = transform;
            if (orthographic)
            {
                Vector3 start = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(start, t.forward);
            }
            Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(near, near - t.position);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        /// <summary>Whether a world point is inside this camera's view (used for Renderer.isVisible).</summary>
        internal bool Sees(Vector3 _world)
        {
            Vector3 v = WorldToViewportPoint(_world);
            return v.z >= nearClipPlane && v.z <= farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
        }

        #endregion
    }
}
