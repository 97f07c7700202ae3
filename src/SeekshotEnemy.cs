/*
 * Drives a 2D enemy that turns toward the player (or toward random points when it is a main-menu
 * enemy), pushes forward, backs off when close, and fires from every fire point. Start sets up the
 * masks and runs CastRays every 0.05 s. CastRays stores the forward obstacle hit, line of sight
 * and avoidance side, and FixedUpdate reads them to apply forces and decide when to shoot. The
 * reloading flag is shared by WaitToAttack, Reload and FixedUpdate. Stun from enemyControl stops
 * thrust and shooting, turns off trails and halves the speed cap.
 */
using System.Collections;
using UnityEngine;

public class SeekshotEnemy : MonoBehaviour
{   
    [Header("Main Menu Settings")]
    public bool mainMenuEnemy;
    float targetUpdateRate;

    [Header("Type & Type Settings")]
    public bool burstFire;
    /// <summary>
    /// Rounds per burst; each round fires once from every fire point, so 3 rounds with two fire
    /// points spawn 6 projectiles.
    /// </summary>
    public int numberOfRounds = 3;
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
    /// Starts true, so nothing fires until WaitToAttack clears it after
    /// enemyControl.timeBeforeAttacking seconds.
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

    /// <summary>
    /// Side used to get around obstacles: 0 pushes toward local right, 1 toward local left; set by
    /// ChoseDir.
    /// </summary>
    int avoidDir;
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
        // Layers 14, 16, 21, 23 and 24 are set and then inverted, so obstacle rays hit every layer
        // except those five.
        layerMask = (1 << 14) | (1 << 16) | (1 << 21) | (1 << 23) | (1 << 24);
        layerMask = ~layerMask;

        playerCheckLayerMask = (1 << 9) | (1 << 10) | (1 << 11) | (1 << 12) | (1 << 14) | (1 << 15) | (1 << 16) | (1 << 18) | (1 << 19) | (1 << 20) | (1 << 21) | (1 << 22) | (1 << 23) | (1 << 24);
        playerCheckLayerMask = ~playerCheckLayerMask;

        if (mainMenuEnemy)
        {
            targetUpdateRate = Random.Range(1f, 3f);
            InvokeRepeating("RandomizeTarget", 0, targetUpdateRate);
        }
        else
        {
            // Looked up once by name; if no object is found, player stays null for this enemy's
            // lifetime.
            player = GameObject.Find("Player");
        }
        
        

        // Raycasts run on a 0.05 s timer rather than every physics step; FixedUpdate uses the last
        // stored results.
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
        float randX = Random.Range(-22f, 22f);
        float randY = Random.Range(-4.5f, 4.5f);
        targetPos = new Vector3(randX, randY, 0);

        targetUpdateRate = Random.Range(1f, 3f);
    }

    void CastRays()
    {
        
        // Short 1.25-unit probe along the enemy's local up (its facing); FixedUpdate steers
        // sideways while it hits anything not tagged Player.
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);

        if (player != null)
        {
            CheckLineOfSight();
        }
        else
        {
            lineOfSight = true;
        }        

        ChoseDir();
    }

    void CheckLineOfSight()
    {
        // Unbounded ray toward the player; sight counts only when the first collider hit on the
        // allowed layers is tagged Player, so anything nearer blocks it.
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

        // For non-menu enemies dir always comes from playerPos, which keeps the last position read
        // while the player existed.
        if(!mainMenuEnemy)
        {
            dir = playerPos - transform.position;
        }

        // Atan2 gives the world angle of dir, and subtracting 90 turns local up toward it: a
        // target straight to the right gives 0, so the enemy rotates to -90 degrees.
        float angle = (Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
        Quaternion rot = Quaternion.Euler(0, 0, angle - 90);
        // With lookSpeed 8 and a 0.02 s physics step, t is 0.16, so each step closes 16% of the
        // remaining turn.
        transform.rotation = Quaternion.Lerp(transform.rotation, rot, lookSpeed * Time.deltaTime);

        // stunSet makes the trails switch only on the step the stun starts or ends, not on every
        // step.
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
            if (!enemyControl.stunned)
        {
        
        //shoots if close, else move towards player
        if (dir.magnitude <= fireDistance && !reloading && lineOfSight)
        {
            ShootPlayer();
        }

        // Inside patrolDistance with sight, it eases backward at a third of moveForce (1 gives
        // -0.33 along local up). Otherwise it pushes forward at full force.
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

            // avoidDir 0 pushes toward local right plus an equal backward push; 1 mirrors it to
            // the left.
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
            // Speeds above maxVelocity are cut. A stunned enemy gets no thrust and is cut to half
            // of maxVelocity instead.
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
        // Reload starts first, so reloading is already true on the next step and no new shot
        // begins for 1 / fireRate seconds.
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
                Instantiate(shootEffect, firePoints[i].position + new Vector3(0, 0, 0.1f), Quaternion.identity);

                // The projectile copies the fire point's rotation for its aim; the prefab needs an
                // EnemyProjectile component for the damage line below.
                GameObject bullet = Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);

                EnemyProjectile bulletScript = bullet.GetComponent<EnemyProjectile>();

                bulletScript.damage = enemyControl.bulletDamage;
            }
            
        }

    }

    IEnumerator FireBurst()
    {
        for (int i = 0; i < numberOfRounds; i++)
        {
            // Checked before each round, so a stun partway through drops the remaining rounds.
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

            // 1 / burstRate is the gap between rounds: 6 gives about 0.17 s.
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
        // A new side is measured at most every 4 s, even if the enemy has turned since the last
        // choice.
        yield return new WaitForSeconds(4);
        dirChosen = false;
    }
}
