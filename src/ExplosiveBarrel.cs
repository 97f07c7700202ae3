/*
 * Follows the same cycle as DestroyableBlock. TakeDamage lowers health, Update calls Explode once
 * at zero or below, Regenerate marks the barrel ready after respawnDelay, and the quarter-second
 * CheckIfCanSpawn poll restores it once no Enemy or Player is within half a unit. Explode also
 * shakes the camera, spawns effect and force objects, and damages each Enemy- and Destroyable
 * Block-tagged collider inside explosionRadius. Skill unlocks are read once in Start, so a later
 * unlock only applies to barrels started after it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosiveBarrel : MonoBehaviour
{
    [Header("Audio")]
    public AudioSource explodeSound;
    public AudioSource spawnSound;

    [Header("Unity Setup")]
    public SpriteRenderer graphics;
    public CircleCollider2D barrelCollider;
    public GameObject explosionEffect;
    public GameObject explosionForce;
    public GameObject respawnEffect;
    public GameObject bigExplosionEffect;
    public GameObject bigExplosionForce;

    [Header("Attributes")]
    public float health = 250;
    public float explosionRadius = 2;
    public float explosionDamage = 250;
    public float respawnDelay = 60f;
    private bool destroyed = false;
    private float maxHealth;
    private bool readyToRespawn = true;

    Animator animator;
    PlayerController player;
    CameraController camControl;

    public void Start()
    {
        // Offensive skill 2 widens the radius by 25 percent (2 becomes 2.5) and swaps in the big
        // effect and force prefabs.
        if (SaveManager.Instance.IsOffensiveSkillUnlocked(2))
        {
            explosionRadius *= 1.25f;
            explosionForce = bigExplosionForce;
            explosionEffect = bigExplosionEffect;
        }
        if (SaveManager.Instance.IsOffensiveSkillUnlocked(5))
        {
            // Offensive skill 5 halves the delay, so 60 becomes 30 seconds.
            respawnDelay /= 2;
        }

        animator = GetComponent<Animator>();
        player = FindObjectOfType<PlayerController>();
        camControl = FindObjectOfType<CameraController>();
        maxHealth = health;
        // readyToRespawn starts true, so an early poll respawns the barrel once.
        InvokeRepeating("CheckIfCanSpawn", 0f, 0.25f);
    }

    private void Update()
    {
        if (destroyed == false)
        {
            if (health < 0 || health == 0)
            {
                destroyed = true;
                Explode();
            }
        }
    }

    public void CheckIfCanSpawn()
    {
        List<Collider2D> colliders = new List<Collider2D>();

        foreach (Collider2D item in Physics2D.OverlapCircleAll(transform.position, 0.5f))
        {
            if (item.CompareTag("Enemy") || item.CompareTag("Player"))
            {
                colliders.Add(item);
            }
        }

        if (readyToRespawn && colliders.Count == 0)
        {
            readyToRespawn = false;
            Respawn();
        }
    }

    public void Explode()
    {
        camControl.CamShake();
        Instantiate(explosionEffect, transform.position + new Vector3(0, 0, -0.25f), Quaternion.identity);
        Instantiate(explosionForce, transform.position, Quaternion.identity);
        graphics.enabled = false;
        barrelCollider.enabled = false;
        explodeSound.Play();
        StartCoroutine(Regenerate());

        // OnDrawGizmosSelected draws the same explosionRadius, so the red gizmo shows this reach.
        Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, explosionRadius);
        foreach(Collider2D col in cols)
        {
            if (col.CompareTag("Enemy"))
            {
                // Once player.dead is set, explosions still play but deal no damage.
                if (!player.dead)
                {
                    col.GetComponentInParent<EnemyControl>().TakeDamage(explosionDamage, false);
                }
            }

            else if (col.CompareTag("Destroyable Block"))
            {
                if (!player.dead)
                {
                    // With the defaults, 250 damage drops a 250-health block to 0, so it explodes
                    // on its own next Update.
                    col.GetComponentInParent<DestroyableBlock>().TakeDamage(explosionDamage);
                }
            }
        }
    }

    public void Respawn()
    {
        Instantiate(respawnEffect, transform.position + new Vector3(0, 0, -0.25f), Quaternion.identity);
        graphics.enabled = true;
        barrelCollider.enabled = true;
        spawnSound.Play();
        health = maxHealth;
        destroyed = false;
    }

    IEnumerator Regenerate()
    {
        // Unlike the block, no random offset is added to this delay.
        yield return new WaitForSeconds(respawnDelay);
        readyToRespawn = true;
    }

    public void TakeDamage(float damage) //called when a shot or a laser hits the barrel, it plays a animation and subtracts the damage
    {
        health -= damage; //takes recieved damage
        animator.Play("Explosive Barrel Hit", -1, 0f);
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, explosionRadius);
    }
}
