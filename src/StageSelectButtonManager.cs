/*
 * Shows one of four groups of stage buttons, lettered A to D, and tints the matching letter tab.
 * Start reads the saved letter index from SaveManager and passes the matching letter to
 * SelectButtonsToShow. That method calls UpdateButtons with the letter's index, which stores the
 * index back in SaveManager and recolors the tabs, then activates that letter's group and
 * deactivates the other three.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageSelectButtonManager : MonoBehaviour
{
    [Header("Unity Setup")]
    public GameObject[] alphaButtons;
    public GameObject[] betaButtons;
    public GameObject[] charlieButtons;
    public GameObject[] deltaButtons;
    /// <summary>
    /// Indexed 0 to 3 in letter order A to D; UpdateButtons indexes it directly, so it needs more
    /// than buttonIndex entries or that call throws.
    /// </summary>
    public Button[] letterSelectButtons;
    public Color selectedButtonColor;
    public Color deselectedButtonColor;

    public void Start()
    {
        // A saved index outside 0 to 3 matches no branch, so nothing is toggled and the scene
        // keeps its authored active states and colors.
        if (SaveManager.CurrentlySelectedStageLetterIndex == 0)
        {
            SelectButtonsToShow("A");
        }
        else if (SaveManager.CurrentlySelectedStageLetterIndex == 1)
        {
            SelectButtonsToShow("B");
        }
        else if (SaveManager.CurrentlySelectedStageLetterIndex == 2)
        {
            SelectButtonsToShow("C");
        }
        else if (SaveManager.CurrentlySelectedStageLetterIndex == 3)
        {
            SelectButtonsToShow("D");
        }
    }

    public void UpdateButtons(int buttonIndex)
    {
        // Written first so that SaveManager holds the same index that Start reads to pick the
        // letter.
        SaveManager.CurrentlySelectedStageLetterIndex = buttonIndex;

        //make selected button
        letterSelectButtons[buttonIndex].image.color = selectedButtonColor;

        //make unselected buttons
        for (int i = 0; i < letterSelectButtons.Length; i++)
        {
            // Skips the chosen index so it keeps the selected color; with buttonIndex 2, entries
            // 0, 1 and 3 get the deselected color.
            if (i != buttonIndex)
            {
                letterSelectButtons[i].image.color = deselectedButtonColor;
            }
        }
    }

    public void SelectButtonsToShow(string stageLetter)
    {
        Debug.Log("StageSelectButtonManager,SelectButtonsToShow");
        // Exact, case-sensitive comparison: "a" or "E" matches no branch, so only the log runs and
        // tabs and groups stay unchanged.
        if (stageLetter == "A")
        {
            // The constant passed here must match this letter's position in letterSelectButtons,
            // or the wrong tab is highlighted and saved.
            UpdateButtons(0);
            for (int i = 0; i < alphaButtons.Length; i++)
            {
                alphaButtons[i].SetActive(true);
            }
            for (int j = 0; j < betaButtons.Length; j++)
            {
                betaButtons[j].SetActive(false);
            }
            for (int k = 0; k < charlieButtons.Length; k++)
            {
                charlieButtons[k].SetActive(false);
            }
            for (int l = 0; l < deltaButtons.Length; l++)
            {
                deltaButtons[l].SetActive(false);
            }
        }
        else if (stageLetter == "B")
        {
            UpdateButtons(1);
            for (int i = 0; i < alphaButtons.Length; i++)
            {
                alphaButtons[i].SetActive(false);
            }
            for (int j = 0; j < betaButtons.Length; j++)
            {
                betaButtons[j].SetActive(true);
            }
            for (int k = 0; k < charlieButtons.Length; k++)
            {
                charlieButtons[k].SetActive(false);
            }
            for (int l = 0; l < deltaButtons.Length; l++)
            {
                deltaButtons[l].SetActive(false);
            }
        }
        else if (stageLetter == "C")
        {
            UpdateButtons(2);
            for (int i = 0; i < alphaButtons.Length; i++)
            {
                alphaButtons[i].SetActive(false);
            }
            for (int j = 0; j < betaButtons.Length; j++)
            {
                betaButtons[j].SetActive(false);
            }
            for (int k = 0; k < charlieButtons.Length; k++)
            {
                charlieButtons[k].SetActive(true);
            }
            for (int l = 0; l < deltaButtons.Length; l++)
            {
                deltaButtons[l].SetActive(false);
            }
        }
        else if (stageLetter == "D")
        {
            UpdateButtons(3);
            for (int i = 0; i < alphaButtons.Length; i++)
            {
                alphaButtons[i].SetActive(false);
            }
            for (int j = 0; j < betaButtons.Length; j++)
            {
                betaButtons[j].SetActive(false);
            }
            for (int k = 0; k < charlieButtons.Length; k++)
            {
                charlieButtons[k].SetActive(false);
            }
            for (int l = 0; l < deltaButtons.Length; l++)
            {
                deltaButtons[l].SetActive(true);
            }
        }
    }
}
