// Stand-in for Unity's engine (Sprite), written for this project: a rectangle of a texture, nothing drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;
        private float m_PixelsPerUnit = 100f;

        /// <summary>A blank sprite (what a placeholder gets); its texture is made on first use.</summary>
        public Sprite() { }

        public static Sprite Create(Texture2D _texture, Rect _rect, Vector2 _pivot, float _pixelsPerUnit = 100f)
        {
            if (_texture == null)
            {
                return null;
            }
            Sprite s = new Sprite();
            s.m_Texture = _texture;
            s.m_Rect = _rect;
            s.m_Pivot = _pivot;
            s.m_PixelsPerUnit = _pixelsPerUnit;
            s.name = _texture.name;
            return s;
        }

        public Texture2D texture
        {
            get
            {
                if (m_Texture == null)
                {
                    m_Texture = new Texture2D(2, 2);
                    m_Texture.name = name;
                    m_Rect = new Rect(0f, 0f, 2f, 2f);
                }
                return m_Texture;
            }
        }
    }
}
