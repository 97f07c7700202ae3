/*
 * Models a breakable block that breaks and later respawns. TakeDamage lowers health, and Update
 * calls Explode once when health reaches zero or below, which hides the sprite and collider and
 * starts Regenerate. Regenerate only marks the block ready after the delay. The quarter-second
 * CheckIfCanSpawn poll started in Start does the actual Respawn once no Enemy- or Player-tagged
 * collider lies within half a unit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyableBlock : MonoBehaviour
{
    [Header("Audio")]
    public AudioSource breakSound;
    public AudioSource spawnSound;

    [Header("Unity Setup")]
    public SpriteRenderer graphics;
    public BoxCollider2D blockCollider;
    public GameObject breakEffect;
    public GameObject respawnEffect;

    [Header("Attributes")]
    public float health = 250;
    public float respawnDelay = 60;
    /// <summary>
    /// Set when Explode fires, so Explode runs once per destruction while health stays at or below
    /// zero; Respawn clears it.
    /// </summary>
    private bool destroyed = false;
    private float maxHealth;
    /// <summary>
    /// Starts true, so an early poll respawns the block once, with its effect and sound.
    /// </summary>
    private bool readyToRespawn = true;

    Animator animator;
    PlayerController player;
    CameraController camControl;

    public void Start()
    {
        animator = GetComponent<Animator>();
        player = FindObjectOfType<PlayerController>();
        camControl = FindObjectOfType<CameraController>();
        maxHealth = health;
        InvokeRepeating("CheckIfCanSpawn", 0f, 0.25f);
    }

    private void Update()
    {
        if (destroyed == false)
        {
            // Zero counts: a 250-health block hit for exactly 250 explodes.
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

        foreach(Collider2D item in Physics2D.OverlapCircleAll(transform.position, 0.5f))
        {
            if (item.CompareTag("Enemy") || item.CompareTag("Player"))
            {
                colliders.Add(item);
            }
        }

        // The flag is cleared before Respawn, so later polls do nothing until Regenerate sets it
        // again.
        if (readyToRespawn && colliders.Count == 0)
        {
            readyToRespawn = false;
            Respawn();
        }
    }

    public void Explode()
    {
        Instantiate(breakEffect, transform.position + new Vector3(0, 0, -0.25f), Quaternion.identity);
        graphics.enabled = false;
        blockCollider.enabled = false;
        breakSound.Play();
        StartCoroutine(Regenerate());
    }

    public void Respawn()
    {
        Instantiate(respawnEffect, transform.position + new Vector3(0, 0, -0.25f), Quaternion.identity);
        graphics.enabled = true;
        blockCollider.enabled = true;
        spawnSound.Play();
        health = maxHealth;
        destroyed = false;
    }

    IEnumerator Regenerate()
    {
        // With the default delay of 60, the block respawns between 58 and 62 seconds after
        // breaking.
        float randomTime = Random.Range(-2f, 2f); //2f is a completely arbitrary number, change it to reduce or increase randomness of respawn delay

        yield return new WaitForSeconds(respawnDelay + randomTime);
        readyToRespawn = true;
    }

    public void TakeDamage(float damage) //called when a shot, a laser or a blast hits the block, it plays a animation and subtracts the damage
    {
        health -= damage; //takes recieved damage
        // Restarting at time 0 replays the hit animation even if it is already playing.
        animator.Play("Destroyable Block Hit", -1, 0f);
    }
}
