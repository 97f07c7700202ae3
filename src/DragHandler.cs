using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drag side of a weapon item. The item being dragged and where it came from are kept in statics
/// for WeaponSlot.OnDrop, which runs before OnEndDrag; an item no slot took goes back.
/// </summary>
public class DragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public static GameObject ItemBeingDragged;
    public static Transform ItemBeingDraggedStartParent;

    private Vector3 startPosition;

    public void OnBeginDrag(PointerEventData eventData)
    {
        ItemBeingDragged = gameObject;
        startPosition = transform.position;
        ItemBeingDraggedStartParent = transform.parent;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // The item follows the pointer.
        transform.position = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        ItemBeingDragged = null;

        // A slot that took the item has made itself the parent; otherwise the item returns to its
        // start position.
        if (transform.parent == ItemBeingDraggedStartParent)
        {
            transform.position = startPosition;
        }
    }
}
