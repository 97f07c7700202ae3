/*
 * Keeps this object on the player's position every frame, and destroys it once the player
 * reference is gone.
 */
using UnityEngine;

public class PlayerOrbitals : MonoBehaviour
{
    [Header("Unity Setup")]
    public Transform player;
    private void Update()
    {
        if (player != null)
        {
            transform.position = player.position;
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
