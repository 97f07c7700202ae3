/*
 * Shows and sets the graphics quality switch. Start reloads the save and applies the stored
 * highQuality flag through On or Off, which pass the choice to GameManager and move the circle and
 * label. ToggleQuality picks the opposite of the stored flag; On and Off do not write that flag
 * themselves.
 */
using UnityEngine;
using UnityEngine.UI;

public class QualityToggle : MonoBehaviour
{
    [Header("Circle")]
    public Transform circle;
    [Header("Text")]
    public Text quality;
    [Header("Positions")]
    public Transform on;
    public Transform off;

    // Start is called before the first frame update
    public void Start()
    {
        // The save is loaded before reading highQuality, so the switch reflects the stored value.
        SaveManager.Instance.Load("save");
        if (!SaveManager.Instance.state.highQuality)
        {
            Off();
        }
        else
        {
            On();
        }
    }

    public void ToggleQuality()
    {
        if (!SaveManager.Instance.state.highQuality)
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
        GameManager.gameManagerInstance.ToggleQuality(true);
        quality.text = "画质 -高";
        circle.position = on.position;
    }

    public void Off()
    {
        GameManager.gameManagerInstance.ToggleQuality(false);
        quality.text = "画质-低";
        circle.position = off.position;
    }
}
