/*
 * On touching a collider tagged Enemy, the drone plays its hit sound and particles, deals 5% of
 * the saved average DPS and throws the enemy's body away from the player with a very large
 * impulse.
 */
using UnityEngine;

public class PlayerDrone : MonoBehaviour
{
    [Header("Unity Setup")]
    public Transform player;
    public AudioSource hitSound;
    public ParticleSystem hitEffect;

    public void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("Enemy"))
        {
            hitSound.Play();
            hitEffect.Play();
            collider.GetComponentInParent<EnemyControl>().TakeDamage(SaveManager.Instance.state.averageDps *0.05f, false);
            collider.GetComponentInParent<Rigidbody2D>().AddForce((collider.transform.position - player.transform.position) * 3000000, ForceMode2D.Impulse);
        }
    }
}
