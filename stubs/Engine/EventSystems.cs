// Stand-in for Unity's event system (UnityEngine.EventSystems): the pointer state and the handler interfaces.
namespace UnityEngine.EventSystems
{
    /// <summary>Plain object (not a component), made on first use; the driver sets its pointer state.</summary>
    public class EventSystem
    {
        static EventSystem _current;
        public static EventSystem current
        {
            get { return _current ?? (_current = new EventSystem()); }
            set { _current = value; }
        }

        /// <summary>Set by the driver while a click or drag is on a UI element.</summary>
        public bool pointerOverUI;
        public GameObject currentSelectedGameObject { get; private set; }

        public bool IsPointerOverGameObject() { return pointerOverUI; }
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position, delta, pressPosition;
        public InputButton button;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
