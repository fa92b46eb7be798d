// Stand-in for Unity's UnityEngine.EventSystems event data and handler interfaces (engine), written for this project.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    /// <summary>
    /// Carries only position and button, and InputButton lacks Unity's Right and Middle.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0 }

        public Vector2 position;
        public InputButton button;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData _eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData _eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData _eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData _eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData _eventData); }
}
