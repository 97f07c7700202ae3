// Stand-in for Unity's EventSystems: the drag and drop handler interfaces and the event data they
// receive. Nothing sends the events but the host's caller.
namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
    }

    public class PointerEventData
    {
        public Vector2 position { get; set; }

        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}
