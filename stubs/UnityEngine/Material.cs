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
                s = new Shader();
                s.name = _name;
                shaders[_name] = s;
            }
            return s;
        }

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
        private static readonly int mainColor = Shader.PropertyToID("_Color");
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

        public Shader shader
        {
            get { return m_Shader != null ? m_Shader : (m_Shader = Shader.Find("Standard")); }
            set { m_Shader = value; }
        }

        public void CopyPropertiesFromMaterial(Material _source)
        {
            sheet.CopyFrom(_source.sheet);
            offsets.Clear();
            foreach (KeyValuePair<int, Vector2> kv in _source.offsets) offsets[kv.Key] = kv.Value;
            scales.Clear();
            foreach (KeyValuePair<int, Vector2> kv in _source.scales) scales[kv.Key] = kv.Value;
        }

        public bool HasProperty(string _name) { return sheet.values.ContainsKey(Shader.PropertyToID(_name)); }
        public bool HasProperty(int _id) { return sheet.values.ContainsKey(_id); }

        public Color color { get { return GetColor(mainColor); } set { SetColor(mainColor, value); } }
        public Texture mainTexture { get { return GetTexture(mainTex); } set { SetTexture(mainTex, value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset(mainTex); } set { SetTextureOffset(mainTex, value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale(mainTex); } set { SetTextureScale(mainTex, value); } }

        public void SetColor(string _name, Color _c) { SetColor(Shader.PropertyToID(_name), _c); }
        public void SetColor(int _id, Color _c) { sheet.Set(_id, _c); }
        /// <summary>An unset colour reads white, as most shaders' colour properties default to.</summary>
        public Color GetColor(string _name) { return GetColor(Shader.PropertyToID(_name)); }
        public Color GetColor(int _id) { return sheet.Get(_id, Color.white); }
        public void SetFloat(string _name, float _v) { SetFloat(Shader.PropertyToID(_name), _v); }
        public void SetFloat(int _id, float _v) { sheet.Set(_id, _v); }
        public float GetFloat(string _name) { return GetFloat(Shader.PropertyToID(_name)); }
        public float GetFloat(int _id) { return sheet.Get(_id, 0f); }
        public void SetInt(string _name, int _v) { SetFloat(_name, _v); }
        public int GetInt(string _name) { return (int)GetFloat(_name); }
        public void SetTexture(string _name, Texture _t) { SetTexture(Shader.PropertyToID(_name), _t); }
        public void SetTexture(int _id, Texture _t) { sheet.Set(_id, _t); }
        public Texture GetTexture(string _name) { return GetTexture(Shader.PropertyToID(_name)); }
        public Texture GetTexture(int _id) { return sheet.Get<Texture>(_id, null); }
        public void SetTextureOffset(string _name, Vector2 _offset) { SetTextureOffset(Shader.PropertyToID(_name), _offset); }
        public void SetTextureOffset(int _id, Vector2 _offset) { offsets[_id] = _offset; }
        public Vector2 GetTextureOffset(string _name) { return GetTextureOffset(Shader.PropertyToID(_name)); }
        public Vector2 GetTextureOffset(int _id) { Vector2 v; return offsets.TryGetValue(_id, out v) ? v : Vector2.zero; }
        public void SetTextureScale(string _name, Vector2 _scale) { SetTextureScale(Shader.PropertyToID(_name), _scale); }
        public void SetTextureScale(int _id, Vector2 _scale) { scales[_id] = _scale; }
        public Vector2 GetTextureScale(string _name) { return GetTextureScale(Shader.PropertyToID(_name)); }
        public Vector2 GetTextureScale(int _id) { Vector2 v; return scales.TryGetValue(_id, out v) ? v : Vector2.one; }
    }

    /// <summary>Per-renderer overrides. Renderer.GetPropertyBlock/SetPropertyBlock copy it (CopyFrom).</summary>
    public sealed class MaterialPropertyBlock
    {
        private readonly PropertySheet sheet = new PropertySheet();

        public bool isEmpty => sheet.values.Count == 0;
        public void Clear() { sheet.values.Clear(); }

        /// <summary>Makes this block hold exactly _source's values (null: empties it).</summary>
        internal void CopyFrom(MaterialPropertyBlock _source)
        {
            if (_source == null) sheet.values.Clear();
            else sheet.CopyFrom(_source.sheet);
        }

        public void SetColor(string _name, Color _c) { sheet.Set(Shader.PropertyToID(_name), _c); }
        public void SetColor(int _id, Color _c) { sheet.Set(_id, _c); }
        /// <summary>An unset colour reads (0, 0, 0, 0).</summary>
        public Color GetColor(string _name) { return sheet.Get(Shader.PropertyToID(_name), Color.clear); }
        public Color GetColor(int _id) { return sheet.Get(_id, Color.clear); }
        public void SetFloat(string _name, float _v) { sheet.Set(Shader.PropertyToID(_name), _v); }
        public void SetFloat(int _id, float _v) { sheet.Set(_id, _v); }
        public float GetFloat(string _name) { return sheet.Get(Shader.PropertyToID(_name), 0f); }
        public float GetFloat(int _id) { return sheet.Get(_id, 0f); }
        public void SetTexture(string _name, Texture _t) { sheet.Set(Shader.PropertyToID(_name), _t); }
        public Texture GetTexture(string _name) { return sheet.Get<Texture>(Shader.PropertyToID(_name), null); }
    }
}
