// Stand-in for Unity's engine (immediate-mode GUI: GUI, GUIContent, GUISkin, GUIStyle), written for this project.
// Nothing is drawn; the values (colour, skin, styles) are kept and CalcHeight measures text with a fixed glyph size.
namespace UnityEngine
{
    public class GUIContent
    {
        public string text;
        public string tooltip;

        public GUIContent() { text = ""; tooltip = ""; }
        public GUIContent(string _text) { text = _text ?? ""; tooltip = ""; }
    }

    public class GUIStyle
    {
        public string name = "";
        /// <summary>0 means the default size (13 px, as Unity's default skin).</summary>
        public int fontSize;
        public bool wordWrap = true;

        public float lineHeight => (fontSize > 0 ? fontSize : 13) * 1.2f;

        /// <summary>Height of the content laid out in _width: lines (explicit and word-wrapped at ~0.55 em per glyph) times lineHeight.</summary>
        public float CalcHeight(GUIContent _content, float _width)
        {
            string text = _content != null ? _content.text ?? "" : "";
            float glyph = (fontSize > 0 ? fontSize : 13) * 0.55f;
            int perLine = _width > glyph ? (int)(_width / glyph) : 1;
            int lines = 0;
            foreach (string part in text.Split('\n'))
            {
                lines += wordWrap && part.Length > perLine ? (part.Length + perLine - 1) / perLine : 1;
            }
            return lines * lineHeight;
        }
    }

    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle label = new GUIStyle { name = "label" };
    }

    public static class GUI
    {
        private static GUISkin s_Skin;

        public static Color color { get; set; } = Color.white;

        public static GUISkin skin
        {
            get { return s_Skin != null ? s_Skin : (s_Skin = ScriptableObject.CreateInstance<GUISkin>()); }
            set { s_Skin = value; }
        }

        public static void Label(Rect _position, string _text) { }
    }
}
