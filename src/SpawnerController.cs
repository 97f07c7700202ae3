/*
 * Plays the spawn particle effect whenever an Enemy-tagged collider enters this object's trigger.
 */
using UnityEngine;

public class SpawnerController : MonoBehaviour
{
    [Header("Unity Setup")]
    public ParticleSystem spawnEffect;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Enemy"))
        {
            spawnEffect.Play();
        }
    }
}
