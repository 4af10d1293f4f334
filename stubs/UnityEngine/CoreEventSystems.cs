// Stand-in for Unity's event system (UnityEngine.EventSystems): EventSystem.current, PointerEventData and the drag handler interfaces.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        // Host API: what the pointer is over and what is selected, as the Player sets them.
        public GameObject currentSelectedGameObject { get; set; }
        public bool pointerOverGameObject { get; set; }

        public bool IsPointerOverGameObject() => pointerOverGameObject;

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
