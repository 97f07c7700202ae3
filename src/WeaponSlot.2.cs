using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drop target holding at most one weapon as child 0. Dropping onto a full slot swaps the two
/// items.
/// </summary>
public class WeaponSlot : MonoBehaviour, IDropHandler
{
    [Header("Settings")]
    public bool useEffects;

    //Set false here after executing the even
    private bool hasNewChild = false;

    private bool bootedUp = false;

    //Reference to the transform.GetChild(0) from the last frame
    private GameObject previousChild = null;
    /// <summary>
    /// Reading this while the slot is empty also clears previousChild, so the next item put here
    /// counts as new.
    /// </summary>
    public GameObject item
    {
        get
        {
            if (transform.childCount > 0)
            {
                return transform.GetChild(0).gameObject;
            }
            previousChild = null;
            return null;
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        if (!item)
        {
            DragHandler.ItemBeingDragged.transform.SetParent(transform);
        }
        else
        {
            // The current item must move to the dragged item's start parent before the new one is
            // parented here; otherwise child 0 would still be the old item.
            transform.GetChild(0).transform.SetParent(DragHandler.ItemBeingDraggedStartParent);
            DragHandler.ItemBeingDragged.transform.SetParent(transform);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!useEffects)
            return;

        //Update last frame child
        if (hasNewChild)
        {
            if (transform.childCount > 0)
            {
                previousChild = transform.GetChild(0).gameObject;
            }
            Effects();
        }

        if (transform.childCount > 0 && transform.GetChild(0).gameObject != previousChild)
        {
            hasNewChild = true;
        }
        else if (transform.childCount == 0)
        {
            hasNewChild = false;
        }
    }

    /// <summary>
    /// The first detection, the item already present at load, is consumed silently, so the
    /// animation and sound play only for later changes.
    /// </summary>
    private void Effects()
    {
        if (bootedUp)
        {
            GetComponent<Animator>().Play("Weapon Slot Update", -1, 0f);
            SaveManager.Instance.equipSound.Play();
            hasNewChild = false;
            GetComponent<ParticleSystem>().Play();
        }
        else
        {
            hasNewChild = false;
            bootedUp = true;
        }
    }
}
