/*
 * Forwards its inspector-set type, name and text to the scene's InfoPanelController.
 */
using UnityEngine;

public class InfoButton : MonoBehaviour {
    [Header("Info Settings")]
    public string itemType;

    public string itemName;

    [TextArea(5, 5)]
    public string info;

    private InfoPanelController ipc;

    // Start is called before the first frame update
    void Start () {
        // Looked up only once, so calling DisplayInfo before Start, or with no panel in the scene,
        // throws.
        ipc = FindObjectOfType<InfoPanelController> ();
    }

    public void DisplayInfo () {
        ipc.OpenInfoPanel (itemType, itemName, info);
    }
}
