/*
 * Shows and hides one info panel by restarting its load or fade animation and switching whether
 * its CanvasGroup takes input.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPanelController : MonoBehaviour {
    [Header("Unity Setup")]
    public Canvas canvas;

    public GraphicRaycaster canvasGR;
    public Animator animator;
    public CanvasGroup cg;
    public Text item;
    public Text infoText;

    public void OpenInfoPanel (string type, string itemName, string info) {

        animator.Play ("Info Canvas Load", -1, 0f);
        // The title is built as "type: name", e.g. type Weapon and name Laser gives Weapon: Laser.
        item.text = type + ": " + itemName;
        infoText.text = info;
        cg.interactable = true;
        cg.blocksRaycasts = true;
    }

    public void CloseInfoPanel () {
        animator.Play ("Info Canvas Fade", -1, 0f);
        cg.interactable = false;
        cg.blocksRaycasts = false;
    }

}
