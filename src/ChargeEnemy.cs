/*
 * Drives an enemy that steers toward the player, or toward random points on the main menu, hovers
 * back when close, and now and then charges with a forward impulse, firing from its fire points if
 * shooting is set. Unless ghostEnemy is set, Start puts CastRays on a timer, and FixedUpdate reads
 * its obstacle hit, line of sight and sidestep side on each physics step. ChargePlayer raises
 * maxVelocity for a while; the RechargeBoost and ChargeDuration coroutines later re-allow charging
 * and restore the normal cap. The recharging flag starts true and clears only after
 * enemyControl.timeBeforeAttacking seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChargeEnemy : MonoBehaviour
{
    [Header("Main Menu Settings")]
    public bool mainMenuEnemy;
    float targetUpdateRate;

    [Header("Special Properties")]
    public bool ghostEnemy;
    public bool shooting;

    [Header("Shooting Settings (If shooting is true)")]
    public Transform[] firePoints;
    public GameObject projectile;
    public AudioSource shootSound;
    public GameObject shootEffect;
    /// <summary>
    /// Played on every charge, whether or not shooting is set.
    /// </summary>
    public ParticleSystem[] boosters;

    [Header("Sound Setup")]
    public AudioSource chargeSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos;
    public TrailRenderer[] trails;
    
    [Header("Enemy Settings")]
    public float moveForce = 1f;
    public float maxVelocity = 5f;
    /// <summary>
    /// Speed cap used for chargeDuration seconds after each charge instead of the normal
    /// maxVelocity.
    /// </summary>
    public float maxVelocityWhileCharge = 7f;
    /// <summary>
    /// Charges per second: each charge blocks the next for 1/chargeRate s, so 1 allows at most one
    /// charge a second.
    /// </summary>
    public float chargeRate = 1f;
    public float chargeDistance = 4f;
    public float chargeDuration = 0.5f;
    public float patrolDistance = 4f;
    public float chargeForce = 50f;
    public float lookSpeed = 8f;

    GameObject player;

    /// <summary>
    /// Starts true so there is no charge until WaitToAttack clears it.
    /// </summary>
    bool recharging = true;
    int avoidDir;
    bool dirChosen;
    int rayHitLayerMask;
    int playerCheckLayerMask;

    Vector3 playerPos;
    /// <summary>
    /// maxVelocity as it was at Start; ChargeDuration puts it back after a charge.
    /// </summary>
    float ogMaxVelocity;

    RaycastHit2D rayHit;
    RaycastHit2D playerCheck;

    bool lineOfSight;

    Vector3 targetPos;

    bool stunSet;

    private void Start()
    {
        // Obstacle mask: every layer except 14, 16, 21, 23 and 24, summed and then inverted.
        rayHitLayerMask = 1 << 14;
        rayHitLayerMask += 1 << 16;
        rayHitLayerMask += 1 << 21;
        rayHitLayerMask += 1 << 23;
        rayHitLayerMask += 1 << 24;
        rayHitLayerMask = ~rayHitLayerMask;
        // Unlike the burst enemy's mask, this line-of-sight mask also leaves out layer 19.
        playerCheckLayerMask = 1 << 9;
        playerCheckLayerMask += 1 << 10;
        playerCheckLayerMask += 1 << 11;
        playerCheckLayerMask += 1 << 12;
        playerCheckLayerMask += 1 << 14;
        playerCheckLayerMask += 1 << 15;
        playerCheckLayerMask += 1 << 16;
        playerCheckLayerMask += 1 << 18;
        playerCheckLayerMask += 1 << 19;
        playerCheckLayerMask += 1 << 20;
        playerCheckLayerMask += 1 << 21;
        playerCheckLayerMask += 1 << 22;
        playerCheckLayerMask += 1 << 23;
        playerCheckLayerMask += 1 << 24;
        playerCheckLayerMask = ~playerCheckLayerMask;

        ogMaxVelocity = maxVelocity;

        if(mainMenuEnemy == true)
        {
            targetUpdateRate = Random.Range(1f, 3f);
            InvokeRepeating("RandomizeTarget", 0f, targetUpdateRate);
        }
        else
        {
            player = GameObject.Find("Player");
        }

        if(ghostEnemy == true)
        {
            lineOfSight = true;
        }
        else
        {
            InvokeRepeating("CastRays", 0f, 0.05f);
        }

        StartCoroutine(WaitToAttack());
    }

    IEnumerator WaitToAttack()
    {
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
        recharging = false;
    }

    void RandomizeTarget()
    {
        float xPos = Random.Range(-22f, 22f);
        float yPos = Random.Range(-4.5f, 4.5f);
        targetPos = new Vector3(xPos, yPos, 0f);
        targetUpdateRate = Random.Range(1f, 3f);
    }

    void CastRays()
	{
        // A 1.25-unit probe along the facing (local up); FixedUpdate sidesteps on a non-player
        // hit.
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, rayHitLayerMask);

        if (player != null)
        {
            CheckLineOfSight();
        }
        else
        {
            // With no player object, line of sight counts as clear, so the back-off and charge
            // checks can still pass.
            lineOfSight = true;
        }

        ChoseDir();
	}

    void CheckLineOfSight()
    {
        // The first collider not masked out decides visibility, so anything in between blocks
        // sight.
        playerCheck = Physics2D.Raycast(rayPos.position, player.transform.position - rayPos.position, Mathf.Infinity, playerCheckLayerMask);

        // A ray that hits nothing gives no line of sight.
        if(playerCheck && playerCheck.collider.CompareTag("Player"))
        {
            lineOfSight = true;
        }
        else
        {
            lineOfSight = false;
        }
    }

    private void FixedUpdate()
    {
        Vector3 targetVector = new Vector3();

        if(player != null)
        {
            playerPos = player.transform.position;
            targetVector = playerPos - transform.position;
        }
        else
        {
            if(mainMenuEnemy == true)
            {
                targetVector = targetPos - transform.position;
            }
            
            if(mainMenuEnemy == false)
            {
                targetVector = playerPos - transform.position;
            }
        }

        // Aim angle minus 90 because local up is the front: a target to the right gives z -90.
        // Lerp covers lookSpeed*deltaTime of the remaining turn each step.
        float angle = Mathf.Atan2(targetVector.y, targetVector.x) * Mathf.Rad2Deg;
        Quaternion q = Quaternion.Euler(0, 0, angle - 90);
        transform.rotation = Quaternion.Lerp(transform.rotation, q, lookSpeed * Time.deltaTime);

        if(enemyControl.stunned == true && stunSet == false)
        {
            stunSet = true;

            for(int i = 0; i < trails.Length; i++)
            {
                trails[i].emitting = false;
            }
        }
        else if(enemyControl.stunned == false && stunSet == true)
        {
            stunSet = false;

            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].emitting = true;
            }
        }

        if (enemyControl.stunned == false)
        {
            // A charge needs the target within chargeDistance, no recharge pending and a clear
            // view. It is tested before the hover force, so both forces are applied in the same
            // step.
            if (targetVector.magnitude <= chargeDistance && recharging == false && lineOfSight == true)
            {
                ChargePlayer();
            }

            // Inside patrolDistance with a clear view the enemy backs away at a third of
            // moveForce; otherwise it thrusts forward.
            if (targetVector.magnitude <= patrolDistance && lineOfSight)
            {
                rb.AddRelativeForce(Vector2.up * -moveForce / 3, ForceMode2D.Force);
            }
            else
            {
                rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);
            }

            if (rayHit && ghostEnemy == false)
            {
                if (!rayHit.collider.CompareTag("Player"))
                {
                    if (avoidDir == 0)
                    {
                        rb.AddRelativeForce(new Vector2(moveForce, -moveForce), ForceMode2D.Force);
                    }
                    else
                    {
                        rb.AddRelativeForce(new Vector2(-moveForce, -moveForce), ForceMode2D.Force);
                    }
                }
            }
        }

        // The cap reads maxVelocity, which ChargePlayer raises, so for a while after a charge the
        // limit is maxVelocityWhileCharge (7 rather than 5 with the defaults), or 3.5 when
        // stunned.
        if (rb.velocity.magnitude > (enemyControl.stunned ? maxVelocity / 2 : maxVelocity))
        {
            if(enemyControl.stunned == true)
            {
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity / 2);
            }
            else
            {
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
            }
        }
    }

    void ChargePlayer()
    {
        // RechargeBoost sets recharging before its first yield, so FixedUpdate cannot start a
        // second charge on the next step.
        StartCoroutine(RechargeBoost());
        maxVelocity = maxVelocityWhileCharge;
        StartCoroutine(ChargeDuration());
        // An impulse changes velocity by chargeForce divided by the body's mass, e.g. 50 on a mass
        // of 10 adds 5 units per second along the facing.
        rb.AddRelativeForce(Vector2.up * chargeForce, ForceMode2D.Impulse);
        chargeSound.Play();

        if (shooting == true)
        {
            ShootPlayer();
        }

        for (int i = 0; i < boosters.Length; i++)
        {
            boosters[i].Play();
        }
    }

    void ShootPlayer()
    {
        shootSound.Play();

        for (int i = 0; i < firePoints.Length; i++)
        {
            // The effect spawns at the fire point, nudged 0.1 along z.
            Instantiate(shootEffect, firePoints[i].position + new Vector3(0, 0, 0.1f), Quaternion.identity);
            GameObject bullet = Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);
            // The projectile prefab must carry an EnemyProjectile component; its damage is
            // overwritten with enemyControl.bulletDamage.
            EnemyProjectile bulletScript = bullet.GetComponent<EnemyProjectile>();
            bulletScript.damage = enemyControl.bulletDamage;
        }
    }

    IEnumerator RechargeBoost()
    {
        recharging = true;
        yield return new WaitForSeconds(1f / chargeRate);
        recharging = false;
    }

    IEnumerator ChargeDuration()
    {
        yield return new WaitForSeconds(chargeDuration);
        // Restores the cap saved in Start, not whatever maxVelocity held before the charge.
        maxVelocity = ogMaxVelocity;
    }

    /// <summary>
    /// Compares free room to the left and right with unbounded rays and sidesteps toward the wider
    /// side; on a tie avoidDir keeps its previous value.
    /// </summary>
    void ChoseDir()
    {
        if (dirChosen == false)
        {
            RaycastHit2D hitRight = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, rayHitLayerMask);
            RaycastHit2D hitLeft = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, rayHitLayerMask);

            // A ray that hits nothing has all the room there is, not distance 0.
            if (!hitRight) hitRight.distance = Mathf.Infinity;
            if (!hitLeft) hitLeft.distance = Mathf.Infinity;

            if (hitRight.distance > hitLeft.distance)
            {
                avoidDir = 0;
            }
            if (hitLeft.distance > hitRight.distance)
            {
                avoidDir = 1;
            }

            if (dirChosen == false)
            {
                StartCoroutine(CheckIfDirWorks());
            }
        }
    }

    IEnumerator CheckIfDirWorks()
    {
        // Set before the wait, so ChoseDir leaves avoidDir alone for 4 seconds, half as long as
        // the burst enemy does.
        dirChosen = true;
        yield return new WaitForSeconds(4);
        dirChosen = false;
    }
}
