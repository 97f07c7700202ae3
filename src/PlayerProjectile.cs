/*
 * A fired player shot that flies, bounces, pierces or explodes, and damages whatever it hits
 * according to the hit object's tag. Collisions deal damage and count down bounces, and triggers
 * handle pierce hits and enemy shields. Hit, TriggerHitShield or the lifetime coroutine removes
 * the shot with a hit effect. A shooter may still change damage right after Instantiate, because
 * Start scales it later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Damage scaling, launch force and the stun roll of solid and explosive hits are settled once in
/// Start; each trigger hit on an enemy rolls its own stun.
/// </summary>
public class PlayerProjectile : MonoBehaviour
{
    [Header("Special Attributes")]
    public bool piercing;
    public bool explosive;
    /// <summary>
    /// Solid hits left before removal; it drops below zero on the hit after the last bounce.
    /// </summary>
    public float numberOfBounces;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public GameObject hitEffect;
    public GameObject bounceEffect;
    public Collider2D normalCollider;
    /// <summary>
    /// Start turns normalCollider off for piercing shots and enables this trigger for the others,
    /// so non-piercing shots run both handlers.
    /// </summary>
    public Collider2D piercingTrigger;

    [Header("Old Cosmetic Arrays")]
    public GameObject[] hitEffects;
    public GameObject[] bounceEffects;

    private float stunChance;
    private float stunAtempt;
    private Vector3 impactPosition;
    /// <summary>
    /// Set by Hit and TriggerHitShield so the lifetime coroutine does not spawn a second hit
    /// effect.
    /// </summary>
    private bool alreadyDestroyed;
    private bool stun;
    private bool shieldHit;

    [Header("Projectile Attributes")]
    public float speed = 1;
    public float damage = 20f;
    public float lifetime = 5f;
    public float explosionRadius = 1f;

    private void Start()
    {
        damage *= SaveManager.Instance.state.damageMult;

        if (SaveManager.Instance.IsOffensiveSkillUnlocked(12))
        {
            // Offensive skill 12 makes shots heavy: mass 15 and an impulse of speed × 30 instead
            // of speed.
            rb.mass = 15f;
            rb.AddRelativeForce(Vector2.up * speed * 15 * 2, ForceMode2D.Impulse);
        }
        else
        {
            rb.AddRelativeForce(Vector2.up * speed, ForceMode2D.Impulse);
        }
        
        if (piercing)
        {
            normalCollider.enabled = false;
        }
        else
        {
            piercingTrigger.enabled = true;
        }

        // Skill 10 overrides skill 7, giving a 5% stun chance instead of 2.5%; with neither skill,
        // stunChance stays 0.
        if (SaveManager.Instance.IsOffensiveSkillUnlocked(10))
        {
            stunChance = 0.05f;
        }
        else if(SaveManager.Instance.IsOffensiveSkillUnlocked(7))
        {
            stunChance = 0.025f;
        }

        stunAtempt = Random.Range(0f, 1f);

        if(stunAtempt <= stunChance)
        {
            stun = true;
        }

        //Destroys itself once its lifetime is over.
        StartCoroutine(StartLifetime());
    }

    private void Update()
    {
        // Checked every frame, so the bounce count ends the shot after its last bounce.
        if(numberOfBounces < 0)
        {
            Hit();
        }
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Hit places its effect at this point, so it is stored before any branch calls Hit.
        impactPosition = collision.contacts[0].point;

        //checks if the hit doesn't have an explosive damage
        if (!explosive)
        {
            if (collision.collider.CompareTag("Enemy"))
            {
                collision.collider.GetComponentInParent<EnemyControl>().TakeDamage(damage, stun);
                // Destroy is deferred, so the bounce bookkeeping below still runs after Hit.
                Hit();
            }
            else if (collision.collider.CompareTag("Explosive Barrel"))
            {
                collision.collider.GetComponent<ExplosiveBarrel>().TakeDamage(damage);
                Hit();
            }
            else if (collision.collider.CompareTag("Destroyable Block"))
            {
                // Destroyable blocks take damage but count as a bounce rather than ending the
                // shot.
                collision.collider.GetComponent<DestroyableBlock>().TakeDamage(damage);
            }
            else if(SaveManager.Instance.IsOffensiveSkillUnlocked(11))
            {
                if (collision.collider.CompareTag("Enemy Shield"))
                {
                    collision.collider.GetComponent<EnemyShield>().TakeDamage(damage);
                    Hit();
                }
            }

            // With numberOfBounces 1, the first wall hit spawns a bounce effect and leaves 0; the
            // next hit spawns none and leaves −1, and then Update calls Hit.
            if(numberOfBounces != 0) 
            {
                Instantiate(bounceEffect, impactPosition, Quaternion.identity);
            }
            
            numberOfBounces--;
        }
        else
        {
            //creates an array that has everything inside a detection sphere
            Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, explosionRadius);

            //damages everything inside the array checking their identity
            for(int i = 0; i < colliders.Length; i++)
            {
                // The damage circle is centred on the projectile, not on impactPosition.
                if (colliders[i].CompareTag("Enemy"))
                {
                    colliders[i].GetComponentInParent<EnemyControl>().TakeDamage(damage, stun);
                }
                else if (colliders[i].CompareTag("Destroyable Block"))
                {
                    colliders[i].GetComponentInParent<DestroyableBlock>().TakeDamage(damage);
                }
                else if (colliders[i].CompareTag("Explosive Barrel"))
                {
                    colliders[i].GetComponent<ExplosiveBarrel>().TakeDamage(damage);
                }
                else if (SaveManager.Instance.IsOffensiveSkillUnlocked(11))
                {
                    if (colliders[i].CompareTag("Enemy Shield"))
                    {
                        colliders[i].gameObject.GetComponent<EnemyShield>().TakeDamage(damage);
                    }
                }
            }
            // An explosive shot ends on its first collision, whatever it hit.
            Hit();
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("Enemy Shield"))
        {
            // With skill 11 the shield takes damage and the shot flies on; otherwise the shield
            // stops and destroys it.
            if (SaveManager.Instance.IsOffensiveSkillUnlocked(11))
            {
                collider.GetComponent<EnemyShield>().TakeDamage(damage);
            }
            else
            {
                shieldHit = true;
                TriggerHitShield(null);
            }
            return;
        }

        if (collider.CompareTag("Enemy") && !shieldHit)
        {
            stunAtempt = Random.Range(0f, 1f);

            if (stunAtempt <= stunChance)
            {
                collider.GetComponentInParent<EnemyControl>().TakeDamage(damage, true);
            }
            else
            {
                collider.GetComponentInParent<EnemyControl>().TakeDamage(damage, false);
            }
            // A pierce hit spawns its effect at the projectile's position and leaves the shot
            // alive.
            Instantiate(hitEffect, transform.position, Quaternion.identity);
        }
        else if (collider.CompareTag("Explosive Barrel"))
        {
            collider.GetComponent<ExplosiveBarrel>().TakeDamage(damage);
        }
        else if (collider.CompareTag("Destroyable Block"))
        {
            collider.GetComponent<DestroyableBlock>().TakeDamage(damage);
        }

        // Any trigger other than an enemy or its shield turns the solid collider back on, so a
        // piercing shot becomes solid after touching scenery or a barrel.
        if (!collider.CompareTag("Enemy"))
        {
            normalCollider.enabled = true;
        }
    }

    public void TriggerHitShield(EnemyShield shield)
    {

        // The trigger path in this class passes null, so only a shield passed in by a caller takes
        // damage here.
        if (shield != null)
        {
            shield.TakeDamage(damage);
        }

        alreadyDestroyed = true;
        Instantiate(hitEffect, transform.position, Quaternion.identity);
        Destroy(gameObject);
    }

    public void Hit()
    {
        alreadyDestroyed = true;
        // Uses the contact point stored by the last collision.
        Instantiate(hitEffect, impactPosition, Quaternion.identity);
        Destroy(gameObject);
    }

    IEnumerator StartLifetime()
    {
        // Uses scaled time, so the lifetime stretches when the game is slowed.
        yield return new WaitForSeconds(lifetime);

        if (!alreadyDestroyed)
        {
            Instantiate(hitEffect, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// An editor aid that shows the explosion radius while the object is selected.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, explosionRadius);
    }
}
