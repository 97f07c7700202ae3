using UnityEngine;

/// <summary>
/// General part of every enemy: health, stun, bullet damage and the start delay that the enemy's
/// own AI script reads. At no health the enemy pays out its drop, counts as a kill and is
/// destroyed, so WaveSpawner's search for the Enemy tag can end the wave.
/// </summary>
public class EnemyControl : MonoBehaviour
{
    [Header("Enemy Attributes")]
    public float health = 100f;
    public float bulletDamage = 10f;
    public float timeBeforeAttacking = 1f;
    public float stunTime = 2f;

    [Header("Spawn Settings")]
    [Range(0f, 100f)]
    public float percentChanceToSpawn = 100f;

    [Header("Unity Setup")]
    public EnemyDrop enemyDrop;
    public GameObject deathEffect;

    [HideInInspector]
    public bool stunned;

    private float stunTimeLeft;
    private bool dead;
    private GameOverMenu gameOverMenu;

    private void Start()
    {
        // Health is scaled once, when the enemy spawns, by the difficulty WaveSpawner set for the
        // wave. EnemyDrop pays XP with the same multiplier, e.g. 100 health at 1.5 gives 150.
        health *= SaveManager.Instance.state.enemyDifficultyMult;
        gameOverMenu = FindObjectOfType<GameOverMenu>();
    }

    private void Update()
    {
        // The stun counts down in scaled time; a new stun restarts the full stunTime.
        if (stunned && stunTimeLeft > 0)
        {
            stunTimeLeft -= 1 * Time.deltaTime;
        }
        else if (stunned)
        {
            stunned = false;
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Ramming the player hurts it like one of the enemy's shots.
        if (collision.collider.CompareTag("Player"))
        {
            collision.collider.GetComponentInParent<PlayerController>().TakeDamage(bulletDamage);
        }
    }

    public void TakeDamage(float damage, bool stun)
    {
        health -= damage;

        if (stun)
        {
            stunned = true;
            stunTimeLeft = stunTime;
        }

        if (health < 0 || health == 0)
        {
            Eliminate();
        }
    }

    /// <summary>
    /// Kills the enemy at once, through the same death as a killing hit.
    /// </summary>
    public void Eliminate()
    {
        // dead stops Die from running again for hits in the same frame, because Destroy only
        // takes effect at the end of the frame.
        if (!dead)
        {
            dead = true;
            Die();
        }
    }

    /// <summary>
    /// Only kills raise the kill count and the kill streak; PlayerHud turns the streak into the XP
    /// multiplier and a hit on the player resets it.
    /// </summary>
    void Die()
    {
        enemyDrop.Drop();
        SaveManager.Instance.state.currentKillStreak++;
        gameOverMenu.enemiesKilled++;
        Instantiate(deathEffect, transform.position + new Vector3(0, 0, -0.25f), Quaternion.identity);
        Destroy(gameObject);
    }
}
