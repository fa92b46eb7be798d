// Stand-in for Unity's engine (Rect value type), written for this project.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float m_XMin, m_YMin, m_Width, m_Height;

        public Rect(float _x, float _y, float _width, float _height) { m_XMin = _x; m_YMin = _y; m_Width = _width; m_Height = _height; }
        public Rect(Vector2 _position, Vector2 _size) : this(_position.x, _position.y, _size.x, _size.y) { }

        public static Rect zero => new Rect(0f, 0f, 0f, 0f);
        public static Rect MinMaxRect(float _xmin, float _ymin, float _xmax, float _ymax) { return new Rect(_xmin, _ymin, _xmax - _xmin, _ymax - _ymin); }

        public float x { get { return m_XMin; } set { m_XMin = value; } }
        public float y { get { return m_YMin; } set { m_YMin = value; } }
        public float width { get { return m_Width; } set { m_Width = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        public Vector2 position { get { return new Vector2(m_XMin, m_YMin); } set { m_XMin = value.x; m_YMin = value.y; } }
        public Vector2 size { get { return new Vector2(m_Width, m_Height); } set { m_Width = value.x; m_Height = value.y; } }
        public Vector2 center
        {
            get { return new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f); }
            set { m_XMin = value.x - m_Width / 2f; m_YMin = value.y - m_Height / 2f; }
        }
        public float xMin { get { return m_XMin; } set { float xmax = xMax; m_XMin = value; m_Width = xmax - m_XMin; } }
        public float yMin { get { return m_YMin; } set { float ymax = yMax; m_YMin = value; m_Height = ymax - m_YMin; } }
        public float xMax { get { return m_XMin + m_Width; } set { m_Width = value - m_XMin; } }
        public float yMax { get { return m_YMin + m_Height; } set { m_Height = value - m_YMin; } }
        public Vector2 min { get { return new Vector2(xMin, yMin); } set { xMin = value.x; yMin = value.y; } }
        public Vector2 max { get { return new Vector2(xMax, yMax); } set { xMax = value.x; yMax = value.y; } }

        public bool Contains(Vector2 _p) { return _p.x >= xMin && _p.x < xMax && _p.y >= yMin && _p.y < yMax; }
        public bool Contains(Vector3 _p) { return Contains((Vector2)_p); }
        public bool Overlaps(Rect _o) { return _o.xMax > xMin && _o.xMin < xMax && _o.yMax > yMin && _o.yMin < yMax; }

        public static bool operator ==(Rect _a, Rect _b) { return _a.Equals(_b); }
        public static bool operator !=(Rect _a, Rect _b) { return !_a.Equals(_b); }
        public bool Equals(Rect _o) { return m_XMin.Equals(_o.m_XMin) && m_YMin.Equals(_o.m_YMin) && m_Width.Equals(_o.m_Width) && m_Height.Equals(_o.m_Height); }
        public override bool Equals(object _o) { return _o is Rect r && Equals(r); }
        public override int GetHashCode() { return m_XMin.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_YMin.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1); }
        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(x:" + x.ToString("F2", c) + ", y:" + y.ToString("F2", c) + ", width:" + width.ToString("F2", c) + ", height:" + height.ToString("F2", c) + ")";
        }
    }
}
