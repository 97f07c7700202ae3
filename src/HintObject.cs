/*
 * Every frame, shows or hides hintHolder to match the saved hintsOn setting, so a change takes
 * effect at once.
 */
using UnityEngine;

public class HintObject : MonoBehaviour
{
    [Header("Setup")]
    public GameObject hintHolder;

    // Update is called once per frame
    void Update()
    {
        if (SaveManager.Instance.state.hintsOn)
        {
            hintHolder.SetActive(true);
        }
        else
        {
            hintHolder.SetActive(false);
        }
    }
}
