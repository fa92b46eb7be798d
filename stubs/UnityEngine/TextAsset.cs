// Stand-in for Unity's engine (TextAsset), written for this project: a text or binary file's contents.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;
        private string m_Text;

        public TextAsset() : this("") { }
        public TextAsset(string _text)
        {
            m_Text = _text ?? "";
            m_Bytes = Encoding.UTF8.GetBytes(m_Text);
        }
        /// <summary>A file's raw contents (Resources and AssetBundle use this); text decodes them as UTF-8 without BOM.</summary>
        internal TextAsset(byte[] _bytes)
        {
            m_Bytes = _bytes ?? new byte[0];
        }

        public string text
        {
            get
            {
                if (m_Text == null)
                {
                    int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                    m_Text = Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
                }
                return m_Text;
            }
        }

        public override string ToString() { return text; }
    }
}
