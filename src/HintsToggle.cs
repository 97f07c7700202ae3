/*
 * Keeps the hints flag in SaveManager's state in step with a label and a circle marker that moves
 * to the on or off anchor; On and Off change only the in-memory state and never save it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintsToggle : MonoBehaviour
{
    [Header("Circle")]
    public Transform circle;

    [Header("Text")]
    public Text hintsText;

    [Header("Positions")]
    public Transform on;
    public Transform off;

    void Start()
    {
        SaveManager.Instance.Load("save");
        SaveManager.Instance.LoadGameInfo("gameInfo");

        // Hints go off only when they are saved off and this is not the first launch; in every
        // other case On runs, which also sets hintsOn to true.
        if (!SaveManager.Instance.state.hintsOn && !SaveManager.Instance.gameInfo.firstTimeLaunching)
        {
            Off();
        }
        else
        {
            On();
        }
    }

    public void ToggleHints()
    {
        if (SaveManager.Instance.state.hintsOn)
        {
            Off();
        }
        else
        {
            On();
        }
    }

    public void On()
    {
        SaveManager.Instance.state.hintsOn = true;

        hintsText.text = "菜单提示 - 开";
        circle.position = on.position;
    }

    public void Off()
    {
        SaveManager.Instance.state.hintsOn = false;

        hintsText.text = "菜单提示 - 关";
        circle.position = off.position;
    }
}
