using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Copies the main menu's low-alpha colour onto this button's shadow every frame, so it follows
/// colour changes as they happen.
/// </summary>
public class RegularButtonSCC : MonoBehaviour
{
    [Header("Unity Setup")]
    public Shadow buttonShadow;

    private MainMenuColorControl colorControl;
    // Start is called before the first frame update
    void Start()
    {
        colorControl = FindObjectOfType<MainMenuColorControl>();
    }

    // Update is called once per frame
    void Update()
    {
        buttonShadow.effectColor = colorControl.lowAlphaColor;
    }
}
