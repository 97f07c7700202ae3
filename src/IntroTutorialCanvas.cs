/*
 * On the first launch, forces hints on and clears the first-launch flag; on later launches the
 * intro canvas hides itself at once.
 */
using UnityEngine;

public class IntroTutorialCanvas : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        SaveManager.Instance.LoadGameInfo("gameInfo");

        if (SaveManager.Instance.gameInfo.firstTimeLaunching)
        {
            FindObjectOfType<HintsToggle>().On();
            SaveManager.Instance.gameInfo.firstTimeLaunching = false;
        }
        else
        {
            gameObject.SetActive(false);
        }

        // Saves in both branches, so the cleared flag persists.
        SaveManager.Instance.SaveGameInfo("gameInfo");
    }

    public void No()
    {
        gameObject.SetActive(false);
    }
}
