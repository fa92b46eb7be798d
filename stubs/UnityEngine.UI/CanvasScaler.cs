// Stand-in for Unity's uGUI CanvasScaler and ContentSizeFitter (engine package), written for this project:
// settings held; there is no layout pass here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        /// <summary>0 = match width, 1 = match height.</summary>
        public float matchWidthOrHeight = 0f;
    }

    public class ContentSizeFitter : UIBehaviour
    {
    }
}
