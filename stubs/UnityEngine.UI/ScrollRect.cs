// Stand-in for Unity's uGUI ScrollRect (engine package), written for this project: a drag moves the content by the
// pointer's travel on the enabled axes; after release it keeps moving with its velocity, which decays (inertia).
// No layout, so no elastic bounds.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public bool inertia = true;
        /// <summary>Fraction of the velocity left after one second.</summary>
        public float decelerationRate = 0.135f;

        private Vector2 m_Velocity;
        private bool dragging;
        private Vector2 pointerStart;
        private Vector2 contentStart;
        private Vector2 previousPosition;

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        public virtual void OnBeginDrag(PointerEventData _eventData)
        {
            if (_eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
            dragging = true;
            pointerStart = _eventData.position;
            contentStart = content.anchoredPosition;
            previousPosition = contentStart;
        }

        public virtual void OnDrag(PointerEventData _eventData)
        {
            if (!dragging || content == null) return;
            Vector2 travel = _eventData.position - pointerStart;
            Vector2 target = contentStart + travel;
            Vector2 now = content.anchoredPosition;
            content.anchoredPosition = new Vector2(horizontal ? target.x : now.x, vertical ? target.y : now.y);
        }

        public virtual void OnEndDrag(PointerEventData _eventData)
        {
            dragging = false;
        }

        protected virtual void LateUpdate()
        {
            if (content == null) return;
            float dt = Time.unscaledDeltaTime;
            if (dt <= 0f) return;
            Vector2 position = content.anchoredPosition;
            if (dragging)
            {
                // Velocity follows the drag speed, smoothed over about a tenth of a second.
                Vector2 measured = (position - previousPosition) / dt;
                float k = System.Math.Min(1f, dt * 10f);
                m_Velocity = m_Velocity + (measured - m_Velocity) * k;
            }
            else if (m_Velocity.x != 0f || m_Velocity.y != 0f)
            {
                if (!inertia)
                {
                    m_Velocity = Vector2.zero;
                }
                else
                {
                    float keep = (float)System.Math.Pow(decelerationRate, dt);
                    m_Velocity = new Vector2(horizontal ? m_Velocity.x * keep : 0f, vertical ? m_Velocity.y * keep : 0f);
                    if (System.Math.Abs(m_Velocity.x) < 1f) m_Velocity.x = 0f;
                    if (System.Math.Abs(m_Velocity.y) < 1f) m_Velocity.y = 0f;
                    position = position + m_Velocity * dt;
                    content.anchoredPosition = position;
                }
            }
            previousPosition = position;
        }
    }
}
