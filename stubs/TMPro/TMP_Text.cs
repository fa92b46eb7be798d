// Stand-in for TextMesh Pro (TMP_Text, TextMeshPro) (engine package), written for this project:
// no glyphs, the text is held. The host's `screen` command lists the text of every visible one.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic, StandIn.ITextSource
    {
        [SerializeField] protected string m_text = "";

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        string StandIn.ITextSource.Text => m_text;
    }

    /// <summary>World-space text (a mesh in the 3D scene).</summary>
    public class TextMeshPro : TMP_Text
    {
    }
}
