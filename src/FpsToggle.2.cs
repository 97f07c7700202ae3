using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Power-saving switch. The label shows "on" when highFps is false, and GameManager.ToggleFramerate
/// is expected to flip highFps.
/// </summary>
public class FpsToggle : MonoBehaviour
{
    [Header("Circle")]
    public Transform circle;

    [Header("Text")]
    public Text fps;

    [Header("Positions")]
    public Transform on;
    public Transform off;

    // Use this for initialization
    public void Start()
    {
        // When the save has highFps false, it is set to true and toggled at once, presumably
        // flipping it back so the frame rate gets reapplied; the switch is then drawn in the on
        // position.
        if (!SaveManager.Instance.state.highFps)
        {
            SaveManager.Instance.state.highFps = true;
            GameManager.gameManagerInstance.ToggleFramerate();
            On();
        }
    }

    public void ToggleFramerate()
    {
        GameManager.gameManagerInstance.ToggleFramerate();
        // This branch reads highFps after the toggle, so it shows the new state.
        if (!SaveManager.Instance.state.highFps)
        {
            On();
        }
        else
        {
            Off();
        }
    }

    public void On()
    {
        fps.text = "节能 开";
        circle.position = on.position;
    }

    public void Off()
    {
        fps.text = "节能 关";
        circle.position = off.position;
    }
}
