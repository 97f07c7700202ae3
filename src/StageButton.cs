/*
 * Sets up one stage button on the map from save data: the best wave reached, the lock state based
 * on player level, and which medals are earned. UpdateButton runs from Start and can be called
 * again later.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageButton : MonoBehaviour
{
    [Header("Level Button Settings")]
    public int levelInt = 0;
    public int levelRequired = 0;

    [Header("Unity Setup")]
    public Text highScore;
    public Button stageButton;
    public GameObject stageName;
    public GameObject highScoreInforText;
    public Text levelRequiredText;
    public int[] medalRequirements;
    public CanvasGroup[] medals;

    public void Start()
    {
        UpdateButton();
    }

    public void UpdateButton()
    {
        // levelInt counts from 1, so stage 1 reads bestWaves[0]. A best wave of 0 means no record
        // and shows "---".
        if (SaveManager.Instance.state.bestWaves[levelInt - 1] != 0)
        {
            highScore.text = SaveManager.Instance.state.bestWaves[levelInt - 1].ToString();
        }
        else
        {
            highScore.text = "---";
        }

        if(levelRequired > SaveManager.Instance.state.level)
        {
            stageButton.interactable = false;
            levelRequiredText.text = "达到 Lv" + levelRequired;
            highScore.text = string.Empty;

            stageName.SetActive(false);
            highScoreInforText.SetActive(false);
        }

        // Medals are only lit here, never dimmed, and medalRequirements needs an entry for every
        // medal. With requirements 5, 10 and 20 and a best of 12, the first two light up.
        for(int i = 0; i < medals.Length; i++)
        {
            if (SaveManager.Instance.state.bestWaves[levelInt - 1] >= medalRequirements[i])
            {
                medals[i].alpha = 1f;
            }
        }
    }
}
