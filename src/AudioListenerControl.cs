using UnityEngine;

public class AudioListenerControl : MonoBehaviour
{

    /// <summary>
    /// The transform the listener copies each frame; nothing moves while it is null.
    /// </summary>
    public Transform player;

    // Update is called once per frame
    void Update()
    {
        if (player != null)
        {
            // Placing the listener on the player makes positional audio follow the ship.
            transform.position = player.position;
        }
    }
}
