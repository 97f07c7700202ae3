/*
 * Controls a 2D shooting enemy that faces the player, or random points when flagged as a main-menu
 * enemy. It thrusts toward its target, backs away once within patrol range and can see the player,
 * and fires single volleys or bursts from all fire points. A 0.05 s CastRays timer refreshes the
 * forward obstacle hit, the line-of-sight result and the chosen avoidance side, and FixedUpdate
 * reads them each physics step. The reloading flag, set by WaitToAttack and Reload, gates every
 * shot. Stun from enemyControl halts thrust and firing, stops trails and halves the speed limit.
 */
using System.Collections;
using UnityEngine;

public class ShootingEnemy : MonoBehaviour
{
    [Header("Main Menu Settings")]
    public bool mainMenuEnemy;
    float targetUpdateRate;

    [Header("Type & Type Settings")]
    public bool burstFire;
    public int numberOfRounds = 3;
    /// <summary>
    /// Rounds per second within a burst; the gap between rounds is its reciprocal.
    /// </summary>
    public float burstRate = 6;
    public GameObject projectile;
    public Transform[] firePoints;

    [Header("Enemy Settings")]
    public float moveForce = 1f;
    public float maxVelocity = 5f;
    public float fireDistance = 4;
    public float patrolDistance = 4;
    public float fireRate = 1f;
    public float lookSpeed = 8;
    /// <summary>
    /// Begins true so the first shot waits for WaitToAttack, not just the fire timer.
    /// </summary>
    bool reloading = true;

    [Header("Sound Setup")]
    public AudioSource shootSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos;
    public GameObject shootEffect;

    public TrailRenderer[] trails;
    
    //private
    GameObject player;    

    int avoidDir;
    /// <summary>
    /// While true, ChoseDir keeps the current avoidDir instead of measuring again; CheckIfDirWorks
    /// holds it for 4 seconds.
    /// </summary>
    bool dirChosen;

    int layerMask;
    int playerCheckLayerMask;

    Vector3 playerPos;
    RaycastHit2D rayHit;
    RaycastHit2D playerCheck;

    bool lineOfSight;
    Vector3 targetPos;

    bool stunSet;

    void Start()
    {
        layerMask = (1 << 14) | (1 << 16) | (1 << 21) | (1 << 23) | (1 << 24);
        layerMask = ~layerMask;

        // Fourteen layer bits are set and then inverted, so the sight ray can only stop on layers
        // not listed here.
        playerCheckLayerMask = (1 << 9) | (1 << 10) | (1 << 11) | (1 << 12) | (1 << 14) | (1 << 15) | (1 << 16) | (1 << 18) | (1 << 19) | (1 << 20) | (1 << 21) | (1 << 22) | (1 << 23) | (1 << 24);
        playerCheckLayerMask = ~playerCheckLayerMask;

        if (mainMenuEnemy)
        {
            // A menu enemy never looks up the player, so CastRays treats it as always having line
            // of sight.
            targetUpdateRate = Random.Range(1f, 3f);
            InvokeRepeating("RandomizeTarget", 0, targetUpdateRate);
        }
        else
        {
            player = GameObject.Find("Player");
        }
        
        

        // Physics queries run on this timer, separate from FixedUpdate; forces use whatever the
        // last call stored.
        InvokeRepeating("CastRays", 0, 0.05f);

        StartCoroutine(WaitToAttack());
    }   

    IEnumerator WaitToAttack()
    {
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
        reloading = false;
    }

    void RandomizeTarget()
    { 
        // Target point lies in x from -22 to 22 and y from -4.5 to 4.5 on the z = 0 plane.
        float randX = Random.Range(-22f, 22f);
        float randY = Random.Range(-4.5f, 4.5f);
        targetPos = new Vector3(randX, randY, 0);

        targetUpdateRate = Random.Range(1f, 3f);
    }

    void CastRays()
    {
        
        // Probe of 1.25 units straight ahead along local up; a hit on anything not tagged Player
        // triggers sideways steering.
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);

        if (player != null)
        {
            CheckLineOfSight();
        }
        else
        {
            // With no player to check, firing and backing off depend on distance alone.
            lineOfSight = true;
        }        

        ChoseDir();
    }

    void CheckLineOfSight()
    {
        // Sight is true only if the nearest collider on the allowed layers along this ray is
        // tagged Player; any closer hit counts as blocked.
        playerCheck = Physics2D.Raycast(rayPos.position, (player.transform.position - rayPos.position), Mathf.Infinity, playerCheckLayerMask);

        if(playerCheck && playerCheck.collider.CompareTag("Player"))
        {
            lineOfSight = true;
        }
        else
        {
            lineOfSight = false;
        }
    }

    void FixedUpdate()
    {
        Vector3 dir = new Vector3();

        if(player != null)
        {
            playerPos = player.transform.position;

            dir = playerPos - transform.position;
        }
        else if(mainMenuEnemy)
        {
            dir = targetPos - transform.position;
        }

        if(!mainMenuEnemy)
        {
            dir = playerPos - transform.position;
        }

        // The angle minus 90 aligns local up with dir: dir pointing straight up gives 90, so the
        // target rotation is 0.
        float angle = (Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
        Quaternion rot = Quaternion.Euler(0, 0, angle - 90);
        // t is lookSpeed times the physics step, e.g. 8 x 0.02 = 0.16, so the turn eases in rather
        // than snapping.
        transform.rotation = Quaternion.Lerp(transform.rotation, rot, lookSpeed * Time.deltaTime);

        // Trails are toggled only when the stun state changes; stunSet records which state was
        // last applied.
        if (enemyControl.stunned && !stunSet)
        {
            stunSet = true;
            for(int j = 0; j < trails.Length; j ++)
            {
                trails[j].emitting = false;
            }
        }

        else if (!enemyControl.stunned && stunSet)
        {
            stunSet = false;
            for (int j = 0; j < trails.Length; j++)
            {
                trails[j].emitting = true;
            }
        }
            // Shooting, approach and avoidance need the enemy not to be stunned; rotation and the
            // speed cap run regardless.
            if (!enemyControl.stunned)
        {
        
        //shoots if close, else move towards player
        if (dir.magnitude <= fireDistance && !reloading && lineOfSight)
        {
            ShootPlayer();
        }

        // Close with sight: a backward push of moveForce / 3 along local up. Far or blocked: a
        // forward push of moveForce.
        if (dir.magnitude <= patrolDistance && lineOfSight)
        {
            rb.AddRelativeForce(Vector2.up * -moveForce / 3, ForceMode2D.Force);
        }

        else
        {
            rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);
        }

        //if raycast hits something that isnt the player, go around it                
        if (rayHit && !rayHit.collider.CompareTag("Player"))
        {

            // Side force matches moveForce with an equal backward part, to the right for avoidDir
            // 0 and to the left for 1.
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

        //limits velocity
        if (rb.velocity.magnitude > (enemyControl.stunned ? maxVelocity / 2f : maxVelocity))
        {
            // Speeds above maxVelocity are cut. When stunned, the cap drops to half of
            // maxVelocity.
            if (enemyControl.stunned)
            {
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity / 2f);
            }
            else
            {
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
            }
        }
    }

    //shoots the player
    void ShootPlayer()
    {
        // Reloading turns true right away, so FixedUpdate cannot start another shot until 1 /
        // fireRate seconds pass (1 s at fireRate 1).
        StartCoroutine(Reload());

        if (burstFire)
        {
            StartCoroutine(FireBurst());
            
        }
        else
        {
            shootSound.Play();
            for (int i = 0; i < firePoints.Length; i++)
            {
                // The muzzle effect sits 0.1 units further along z than the fire point, unrotated.
                Instantiate(shootEffect, firePoints[i].position + new Vector3(0, 0, 0.1f), Quaternion.identity);

                GameObject bullet = Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);

                // GetComponent returns null if the projectile prefab lacks EnemyProjectile, and
                // the damage assignment would then throw.
                EnemyProjectile bulletScript = bullet.GetComponent<EnemyProjectile>();

                bulletScript.damage = enemyControl.bulletDamage;
            }
            
        }

    }

    IEnumerator FireBurst()
    {
        for (int i = 0; i < numberOfRounds; i++)
        {
            // A stun between rounds ends the burst early; rounds already fired stay in play.
            if(enemyControl.stunned)
            {
                break;
            }
            shootSound.Play();
            for (int j = 0; j < firePoints.Length; j++)
            {
                Instantiate(shootEffect, firePoints[j].position + new Vector3(0, 0, 0.1f), Quaternion.identity);

                GameObject bullet = Instantiate(projectile, firePoints[j].position, firePoints[j].rotation);

                EnemyProjectile bulletScript = bullet.GetComponent<EnemyProjectile>();
                bulletScript.damage = enemyControl.bulletDamage;
            }

            // With burstRate 6 the rounds are about 0.17 s apart, so three rounds span about 0.33
            // s.
            yield return new WaitForSeconds(1 / burstRate);
        }
    }

    IEnumerator Reload()
    {
        reloading = true;
        yield return new WaitForSeconds(1 / fireRate);
        reloading = false;
    }

    void ChoseDir()
    {
        // Measures a side only after the previous 4-second lock ends.
        if (!dirChosen)
        {
            //raycast right
            RaycastHit2D rightCheck = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);            

            //raycast left
            RaycastHit2D leftCheck = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);            

            // A ray that hits nothing has all the room there is, not distance 0.
            if (!rightCheck) rightCheck.distance = Mathf.Infinity;
            if (!leftCheck) leftCheck.distance = Mathf.Infinity;

            //biases towards the longer raycast
            if (rightCheck.distance > leftCheck.distance)
            {
                avoidDir = 0;
            }

            if (leftCheck.distance > rightCheck.distance)
            {
                avoidDir = 1;
            }

            if (!dirChosen)
            {
                StartCoroutine(CheckIfDirWorks());
            }
        }
    }
    //keeps the chosen avoiding direction for a while before choosing again                                       
    IEnumerator CheckIfDirWorks()
    {
        dirChosen = true;
        // The chosen side stays fixed for these 4 seconds whatever the rays would now show.
        yield return new WaitForSeconds(4);
        dirChosen = false;
    }
}
