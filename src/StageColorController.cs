/*
 * Each frame copies the grid Tilemap's tint onto the background's shared material and stores a
 * half-transparent copy in the public lowAlphaColor.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class StageColorController : MonoBehaviour
{
    [Header("Unity Setup")]
    public TilemapRenderer bg;
    public GameObject grid;
    Material bgMat;

    [HideInInspector]
    public Color lowAlphaColor;

    private void Start()
    {
        bgMat = bg.sharedMaterial;
    }

    private void Update()
    {
        Color color = grid.GetComponent<Tilemap>().color;

        bgMat.color = color;
        lowAlphaColor = new Color(color.r, color.g, color.b, 0.5f);
    }
}
