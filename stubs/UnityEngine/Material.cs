// Stand-in for Unity's engine (Material, MaterialPropertyBlock, Shader), written for this project.
// Nothing is rendered: materials and property blocks keep the values set on them, by property id.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public Shader() { }

        /// <summary>Every name maps to one shader object (the stand-in has all shaders).</summary>
        public static Shader Find(string _name)
        {
            if (_name == null) return null;
            Shader s;
            if (!shaders.TryGetValue(_name, out s) || s == null)
            {
                // Unity's Shader.Find returns null for a name no shader has; here any non-null
                // name gets a shader, made on first request and reused after that.
                s = new Shader();
                s.name = _name;
                shaders[_name] = s;
            }
            return s;
        }

        /// <summary>
        /// Ids here count up from 1 in the order names are first asked for, under a lock. Unity's
        /// ids are chosen by the engine, so only "the same name gives the same id" carries over,
        /// not the numbers themselves.
        /// </summary>
        public static int PropertyToID(string _name)
        {
            lock (ids)
            {
                int id;
                if (!ids.TryGetValue(_name, out id))
                {
                    id = ids.Count + 1;
                    ids.Add(_name, id);
                }
                return id;
            }
        }
    }

    /// <summary>The property store a material and a property block share.</summary>
    internal sealed class PropertySheet
    {
        internal readonly Dictionary<int, object> values = new Dictionary<int, object>();

        internal void Set(int _id, object _v) { values[_id] = _v; }
        internal T Get<T>(int _id, T _default)
        {
            object v;
            return values.TryGetValue(_id, out v) && v is T t ? t : _default;
        }
        internal void CopyFrom(PropertySheet _o)
        {
            values.Clear();
            foreach (KeyValuePair<int, object> kv in _o.values) values[kv.Key] = kv.Value;
        }
    }

    public class Material : Object
    {
        private static readonly int mainTex = Shader.PropertyToID("_MainTex");
        private readonly PropertySheet sheet = new PropertySheet();
        private readonly Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>();
        private readonly Dictionary<int, Vector2> scales = new Dictionary<int, Vector2>();
        private Shader m_Shader;

        /// <summary>A blank material (what a placeholder gets).</summary>
        public Material() { }
        public Material(Shader _shader) { m_Shader = _shader; }
        public Material(Material _source)
        {
            m_Shader = _source.m_Shader;
            name = _source.name;
            CopyPropertiesFromMaterial(_source);
        }

        public void CopyPropertiesFromMaterial(Material _source)
        {
            sheet.CopyFrom(_source.sheet);
            offsets.Clear();
            foreach (KeyValuePair<int, Vector2> kv in _source.offsets) offsets[kv.Key] = kv.Value;
            scales.Clear();
            foreach (KeyValuePair<int, Vector2> kv in _source.scales) scales[kv.Key] = kv.Value;
        }

        public Vector2 mainTextureOffset { get { return GetTextureOffset(mainTex); } set { SetTextureOffset(mainTex, value); } }

        public void SetColor(string _name, Color _c) { SetColor(Shader.PropertyToID(_name), _c); }
        public void SetColor(int _id, Color _c) { sheet.Set(_id, _c); }
        public void SetFloat(string _name, float _v) { SetFloat(Shader.PropertyToID(_name), _v); }
        public void SetFloat(int _id, float _v) { sheet.Set(_id, _v); }
        public void SetTextureOffset(string _name, Vector2 _offset) { SetTextureOffset(Shader.PropertyToID(_name), _offset); }
        public void SetTextureOffset(int _id, Vector2 _offset) { offsets[_id] = _offset; }
        public Vector2 GetTextureOffset(int _id) { Vector2 v; return offsets.TryGetValue(_id, out v) ? v : Vector2.zero; }
    }

    /// <summary>Per-renderer overrides. Renderer.GetPropertyBlock/SetPropertyBlock copy it (CopyFrom).</summary>
    public sealed class MaterialPropertyBlock
    {
        private readonly PropertySheet sheet = new PropertySheet();

        /// <summary>Makes this block hold exactly _source's values (null: empties it).</summary>
        internal void CopyFrom(MaterialPropertyBlock _source)
        {
            if (_source == null) sheet.values.Clear();
            else sheet.CopyFrom(_source.sheet);
        }

        public void SetColor(string _name, Color _c) { sheet.Set(Shader.PropertyToID(_name), _c); }
        /// <summary>An unset colour reads (0, 0, 0, 0).</summary>
        public Color GetColor(string _name) { return sheet.Get(Shader.PropertyToID(_name), Color.clear); }
    }
}
