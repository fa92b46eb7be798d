// Stand-in for Unity's engine (Renderer, MeshRenderer, SpriteRenderer, LineRenderer,
// MeshFilter), written for this project: nothing is drawn; they hold what the game sets.
// Reading materials/material gives this renderer's own copies (as Unity does); bounds is a box around the
// transform; isVisible asks whether an active camera sees that box.
using System;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] materialSlots;
        private bool instanced;
        private MaterialPropertyBlock block;

        public bool enabled { get; set; } = true;

        private Material[] Slots
        {
            get
            {
                if (materialSlots == null)
                {
                    var blank = (Material)Placeholders.BlankAsset(typeof(Material), "Default-Material");
                    materialSlots = new[] { blank };
                }
                return materialSlots;
            }
        }

        public Material material
        {
            get
            {
                Material[] mats = materials;
                return mats.Length > 0 ? mats[0] : null;
            }
            set
            {
                Material[] slots = Slots.Length > 0 ? Slots.ToArray() : new Material[1];
                slots[0] = value;
                materialSlots = slots;
                instanced = true;
            }
        }

        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    Material[] shared = Slots;
                    materialSlots = new Material[shared.Length];
                    for (int i = 0; i < shared.Length; i++)
                    {
                        if (shared[i] != null)
                        {
                            materialSlots[i] = new Material(shared[i]);
                            materialSlots[i].name = shared[i].name + " (Instance)";
                        }
                    }
                    instanced = true;
                }
                return materialSlots.ToArray();
            }
            set
            {
                materialSlots = value?.ToArray() ?? new Material[0];
                instanced = true;
            }
        }

        /// <summary>Fills dest with this renderer's block (or clears it when none was set).</summary>
        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.CopyFrom(block);
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                block = null;
                return;
            }
            block = new MaterialPropertyBlock();
            block.CopyFrom(properties);
        }

        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 s = t.lossyScale;
                // Unity's renderer bounds enclose the rendered mesh or sprite in world space. Here
                // the box is centred on the transform and is as large as the absolute lossy scale,
                // as if every renderer drew a unit cube, and rotation is not taken into account.
                return new Bounds(t.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        /// <summary>Seen by an enabled, active camera: the box's center or one of its corners is in view.</summary>
        public bool isVisible
        {
            get
            {
                if (!enabled || m_GameObject == null || !m_GameObject.activeInHierarchy || m_GameObject.m_IsAsset)
                {
                    return false;
                }
                Bounds b = bounds;
                Vector3 min = b.min;
                Vector3 max = b.max;
                Vector3 center = transform.position;
                foreach (Camera cam in Camera.allCameras)
                {
                    if (cam.Sees(center))
                    {
                        return true;
                    }
                    for (int i = 0; i < 8; i++)
                    {
                        var corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                        if (cam.Sees(corner))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[0];

        public int positionCount
        {
            get { return points.Length; }
            set
            {
                var resized = new Vector3[Math.Max(0, value)];
                Array.Copy(points, resized, Math.Min(points.Length, resized.Length));
                points = resized;
            }
        }

        /// <summary>Copies up to positionCount points.</summary>
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
