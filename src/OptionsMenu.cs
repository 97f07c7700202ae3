/*
 * Shows one control-mode object and its name at a time, applying the mode saved in SaveManager's
 * state one second after Start, and plays the control setup panel's load or fade on alternate
 * ToggleControls calls.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviour
{
    [Header("Unity Setup")]
    public CanvasGroup controlSetup;
    public GameObject[] controlModes;
    public string[] controlModeNames;
    public Text controlModeName;

    bool controlsTabActive;

    public void Start()
    {
        StartCoroutine(SelectCurrentControlMode());
    }

    IEnumerator SelectCurrentControlMode()
    {
        Debug.Log("OptionsMenu,SelectCurrentControlMode");

        // Until this delay ends, the control-mode objects keep whatever active state the scene
        // gave them.
        yield return new WaitForSeconds(1f);

        SelectControlMode(SaveManager.Instance.state.controlMode);
    }

    public void SelectControlMode(int modeIndex)
    {
        Debug.Log("OptionsMenu,SelectControlMode" + modeIndex);

        // Only the object at modeIndex stays active, e.g. index 2 of four turns on the third
        // object; modeIndex must also be a valid index into controlModeNames.
        for (int i = 0; i < controlModes.Length; i++)
        {
            if (i == modeIndex)
            {
                controlModes[i].SetActive(true);
            }
            else
            {
                controlModes[i].SetActive(false);
            }
        }

        controlModeName.text = controlModeNames[modeIndex];

        SaveManager.Instance.state.controlMode = modeIndex;
    }

    public void ToggleControls()
    {
        Debug.Log("OptionsMenu,ToggleControls");

        // controlsTabActive starts false, so the first call plays the load animation.
        if (controlsTabActive == false)
        {
            Debug.Log("OptionsMenu,ToggleControls11111");
            controlSetup.gameObject.GetComponent<Animator>().Play("Controls Setup Load", -1, 0f);
            controlsTabActive = true;
        }
        else
        {
            Debug.Log("OptionsMenu,ToggleControls222222");
            controlSetup.gameObject.GetComponent<Animator>().Play("Control Setup Fade", -1, 0f);
            controlsTabActive = false;
        }
    }
}
