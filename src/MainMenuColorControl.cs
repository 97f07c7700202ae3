/*
 * Every frame, copies the grid Tilemap's tint to the background material, to the listed images at
 * half alpha, and to the listed shadows while keeping each shadow's own alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Tilemaps;

public class MainMenuColorControl : MonoBehaviour
{

    [Header("Unity Setup")]
    public TilemapRenderer bg;
    public GameObject grid;
    public Image[] imagesToChange;
    public Shadow[] shadowsToChange;

    Material bgMat;
    [HideInInspector]
    public Color lowAlphaColor;

    // Start is called before the first frame update
    void Start()
    {
        // This is a shared material, so its colour changes reach every renderer that uses it.
        bgMat = bg.sharedMaterial;
    }

    // Update is called once per frame
    void Update()
    {
        Color colorToUse = grid.GetComponent<Tilemap>().color;
        bgMat.color = colorToUse;

        lowAlphaColor = new Color(colorToUse.r, colorToUse.g, colorToUse.b, 0.5f);

        for (int i = 0; i < imagesToChange.Length; i++)
        {
            imagesToChange[i].color = lowAlphaColor;
        }

        for (int i = 0; i < shadowsToChange.Length; i++)
        {
            Color c = colorToUse;
            // Only the hue follows the grid; each shadow keeps the alpha it already had.
            c.a = shadowsToChange[i].effectColor.a;

            shadowsToChange[i].effectColor = c;
        }
    }
}
