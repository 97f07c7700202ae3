/*
 * Drives an enemy that steers toward the player, or toward random points when it is a main-menu
 * enemy, backs off when close with a clear view, and fires volleys from two sets of fire points.
 * Start builds the raycast masks and puts FixRotation and CastRays on timers. CastRays refreshes
 * the forward obstacle hit, the line of sight and the sidestep side, and FixedUpdate reads these
 * to apply forces. FixedUpdate also starts ShootPlayer whenever the reload flag is clear, and the
 * ShootPlayer, Reload and FireBurst coroutines time the volleys. While enemyControl.stunned is
 * true, movement and firing stop and speed is capped at half of maxVelocity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BurstEnemy : MonoBehaviour
{
    [Header("Main Menu Settings")]
    public bool mainMenuEnemy;
    float targetUpdateRate;

    [Header("Special Settings")]
    public bool burstFire;
    public GameObject projectile;
    public Transform[] firstFirePoints;
    public Transform[] secondFirePoints;
    /// <summary>
    /// Used only when burstFire is set: each fire-point set shoots numberOfRounds times,
    /// 1/burstRate seconds apart, so 3 rounds at 6 per second go off at 0, about 0.17 and about
    /// 0.33 s.
    /// </summary>
    public int numberOfRounds = 3;
    public float burstRate = 6f;

    [Header("Sound Setup")]
    public AudioSource shootSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos;
    public Transform graphics;
    public GameObject burstEffect;
    public TrailRenderer[] trails;

    [Header("Enemy Settings")]
    public float moveForce = 1f;
    public float maxVelocity = 5f;
    public float patrolDistance = 4f;
    /// <summary>
    /// Volleys per second: Reload blocks a new ShootPlayer for 1/fireRate s, and the second set
    /// fires 1/(2*fireRate) s after the first, so fireRate 1 gives volleys 1 s apart with the
    /// second set at 0.5 s.
    /// </summary>
    public float fireRate = 1f;
    public float lookSpeed = 8f;

    GameObject player;

    bool reloading;
    bool startFiring;
    /// <summary>
    /// 0 sidesteps toward the body's local right, 1 toward its local left; ChoseDir sets it.
    /// </summary>
    int avoidDir;
    bool dirChosen;
    int layerMask;
    int playerCheckLayerMask;

    /// <summary>
    /// Kept after the player object is gone, so a non-menu enemy keeps heading for the last seen
    /// point.
    /// </summary>
    Vector3 playerPos;

    RaycastHit2D rayHit;
    RaycastHit2D playerCheck;

    bool lineOfSight;

    Vector3 targetPos;

    /// <summary>
    /// Holds the stun state already applied to the trails, so emission is switched once per change
    /// rather than on every physics step.
    /// </summary>
    bool stunSet;

    private void Start()
    {
        // The obstacle mask is every layer except 14, 16, 21, 23 and 24: the bits are summed, then
        // inverted.
        layerMask = 1 << 14;
        layerMask += 1 << 16;
        layerMask += 1 << 21;
        layerMask += 1 << 23;
        layerMask += 1 << 24;
        layerMask = ~layerMask;
        // The line-of-sight mask leaves out a wider set of layers, so the ray toward the player
        // passes through more objects than the obstacle probe does.
        playerCheckLayerMask = 1 << 9;
        playerCheckLayerMask += 1 << 10;
        playerCheckLayerMask += 1 << 11;
        playerCheckLayerMask += 1 << 12;
        playerCheckLayerMask += 1 << 14;
        playerCheckLayerMask += 1 << 15;
        playerCheckLayerMask += 1 << 16;
        playerCheckLayerMask += 1 << 18;
        playerCheckLayerMask += 1 << 20;
        playerCheckLayerMask += 1 << 21;
        playerCheckLayerMask += 1 << 22;
        playerCheckLayerMask += 1 << 23;
        playerCheckLayerMask += 1 << 24;
        playerCheckLayerMask = ~playerCheckLayerMask;

        // The player is looked up by name only once here, so a Player object created later is
        // never found.
        if (mainMenuEnemy == true)
        {
            targetUpdateRate = Random.Range(1f, 3f);
            InvokeRepeating("RandomizeTarget", 0f, targetUpdateRate);
        }
        else
        {
            player = GameObject.Find("Player");
        }

        // FixRotation runs about 120 times a second to keep the graphics child unrotated while the
        // body turns; CastRays runs 20 times a second, so FixedUpdate may act on probe results up
        // to 0.05 s old.
        InvokeRepeating("FixRotation", 0f, 0.008333f);
        InvokeRepeating("CastRays", 0f, 0.05f);
        StartCoroutine(WaitToFire());
    }

    IEnumerator WaitToFire()
    {
        yield return new WaitForSeconds(2);
        startFiring = true;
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
        // A 1.25-unit probe along the body's facing, which is its local up.
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);

        if (player != null)
        {
            CheckLineOfSight();
        }
        else
        {
            // With no player object, line of sight counts as clear, so the back-off rule in
            // FixedUpdate can still apply.
            lineOfSight = true;
        }

        ChoseDir();
    }

    void CheckLineOfSight()
    {
        // Unbounded ray toward the player: the first collider not masked out decides visibility,
        // so any such collider in between blocks sight.
        playerCheck = Physics2D.Raycast(rayPos.position, player.transform.position - rayPos.position, Mathf.Infinity, playerCheckLayerMask);

        // A ray that hits nothing gives no line of sight.
        if (playerCheck && playerCheck.collider.CompareTag("Player"))
        {
            lineOfSight = true;
        }
        else
        {
            lineOfSight = false;
        }
    }

    void FixRotation()
    {
        graphics.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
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

        // The front of the body is local up, so 90 degrees is taken off the aim angle: a target
        // straight to the right gives angle 0 and z -90, which turns local up to +x. Each step
        // Lerp covers lookSpeed*deltaTime of the gap, e.g. 8 * 0.02 = 0.16 with a 0.02 s step.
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
            // Reload sets reloading before its first yield, so this volley blocks another
            // ShootPlayer on the very next step.
            if (reloading == false && startFiring == true)
            {
                StartCoroutine(ShootPlayer());
            }

            // Inside patrolDistance with a clear view, the enemy backs away at a third of
            // moveForce; otherwise it thrusts forward, even when sight is blocked at close range.
            if (targetVector.magnitude <= patrolDistance && lineOfSight) 
            {
                rb.AddRelativeForce(Vector2.up * -moveForce / 3, ForceMode2D.Force);
            }
            else 
            { 
                rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force); 
            }

            // A non-player obstacle ahead adds a local push toward the chosen side plus an equal
            // backward push.
            if (rayHit)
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

        // A stunned enemy is capped at half speed, e.g. maxVelocity 5 gives 2.5; the clamp scales
        // the velocity down and keeps its direction.
        if (rb.velocity.magnitude > (enemyControl.stunned ? maxVelocity / 2 : maxVelocity))
        {
            if (enemyControl.stunned == true)
            {
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity / 2);
            }
            else
            {
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
            }
        }
    }

    IEnumerator ShootPlayer()
    {
        StartCoroutine(Reload());

        // In burst mode each fire-point set gets its own FireBurst; otherwise each point fires
        // once, unless the enemy is stunned at that moment.
        if(burstFire == true)
        {
            StartCoroutine(FireBurst(firstFirePoints));
        }
        else
        {
            if (enemyControl.stunned == false)
            {
                shootSound.Play();

                for (int i = 0; i < firstFirePoints.Length; i++)
                {
                    Instantiate(burstEffect, transform.position + new Vector3(0, 0, 0.1f), Quaternion.identity);
                    Instantiate(projectile, firstFirePoints[i].position, firstFirePoints[i].rotation);
                }
            }
        }

        // The stun state is checked again when the second set fires, half a reload interval later.
        yield return new WaitForSeconds(1f / (fireRate * 2));

        if (secondFirePoints.Length > 0)
        {
            if (burstFire == true)
            {
                StartCoroutine(FireBurst(secondFirePoints));
            }
            else
            {
                if (enemyControl.stunned == false)
                {
                    shootSound.Play();

                    for (int i = 0; i < secondFirePoints.Length; i++)
                    {
                        Instantiate(burstEffect, transform.position + new Vector3(0, 0, 0.1f), Quaternion.identity);
                        Instantiate(projectile, secondFirePoints[i].position, secondFirePoints[i].rotation);
                    }
                }
            }
        }
    }

    IEnumerator FireBurst(Transform[] firePoints)
    {
        // Stun is checked before each round, so a stun during a burst drops the remaining rounds
        // rather than pausing them.
        for (int i = 0; i < numberOfRounds; i++)
        {
            if(enemyControl.stunned == true)
            {
                break;
            }                

            shootSound.Play();
            
            for (int t = 0; t < firePoints.Length; t++)
            {
                Instantiate(burstEffect, transform.position + new Vector3(0, 0, 0.1f), Quaternion.identity);
                Instantiate(projectile, firePoints[t].position, firePoints[t].rotation);
            }

            yield return new WaitForSeconds(1f / burstRate);
        }
    }

    IEnumerator Reload()
    {
        reloading = true;
        yield return new WaitForSeconds(1f / fireRate);
        reloading = false;
    }

    /// <summary>
    /// Measures the free room to the body's left and right with unbounded rays and sidesteps toward
    /// the wider side; on a tie avoidDir keeps its previous value.
    /// </summary>
    void ChoseDir()
    {
        if (dirChosen == false)
        {
            RaycastHit2D hitRight = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
            RaycastHit2D hitLeft = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);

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
        // Set before the wait, so calls from CastRays over the next 8 s leave avoidDir unchanged.
        dirChosen = true;
        yield return new WaitForSeconds(8);
        dirChosen = false;
    }
}
