/*
 * Keeps the menu's ship image and both trail images in step with the equipped ship and trail
 * indices in SaveManager's state, polling every 0.05 s from Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuCurrentShip : MonoBehaviour
{
    [Header("Player References")]
    public Image ship;
    public Image rightTrail;
    public Image leftTrail;
    
    [Header("Cosmetic Arrays")]
    public Sprite[] trails;
    public Sprite[] ships;

    [Header("Old Cosmetic Arrays")]
    public Color[] trailColors;
    public Color[] playerColors;

    public void Start()
    {
        InvokeRepeating("UpdatePlayer", 0f, 0.05f);
    }

    public void UpdatePlayer()
    {
        /*
         * New Cosmetics
         */
        ship.sprite = ships[SaveManager.Instance.state.equipedShipIndex];
        // Each index must fall within its sprite array; both trails get the same sprite.
        rightTrail.sprite = trails[SaveManager.Instance.state.equipedTrailIndex];
        leftTrail.sprite = trails[SaveManager.Instance.state.equipedTrailIndex];
    }
}
