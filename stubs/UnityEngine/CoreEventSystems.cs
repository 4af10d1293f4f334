// Stand-in for Unity's event system (UnityEngine.EventSystems): EventSystem.current, PointerEventData and the drag handler interfaces; the host delivers drags.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        // Host API: what the pointer is over and what is selected, as the Player sets them.
        public GameObject currentSelectedGameObject { get; set; }
        public bool pointerOverGameObject { get; set; }

        public bool IsPointerOverGameObject() => pointerOverGameObject;
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        internal override void EngineEnable()
        {
            if (current == null) current = this;
            base.EngineEnable();
        }

        internal override void EngineDisable()
        {
            if (current == this) current = null;
            base.EngineDisable();
        }
    }
}
