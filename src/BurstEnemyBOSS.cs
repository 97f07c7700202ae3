using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
/// <summary>
/// Boss that cycles through bossStates every stateDuration seconds and chases the player. Only one
/// boss may exist at a time; a second one swaps itself for enemyToReplace.
/// </summary>
public class BurstEnemyBOSS : MonoBehaviour
{
    enum AttackState { DEFAULT, BURSTMODE, UNSHIELDEDMODE}
    AttackState attackState;
    bool switchingStates;
    [Header("Unique Boss Settings")]
    public BurstBossState[] bossStates;
    public GameObject enemyToReplace;

    [Header("Special Settings")]
    public bool shielded;
    public bool burstFire;
    public int numberOfRounds = 3;
    public float burstRate = 6f;

    [Header("Enemy Settings")]
    public float moveForce = 1f;
    public float maxVelocity = 5f;
    public float patrolDistance = 4f;
    public float fireRate = 1f;
    public float lookSpeed = 8f;
    [HideInInspector]
    public GameObject projectile; //what object do we instantiate on firing?
    [HideInInspector]
    public List<Transform> firstFirePoints = new List<Transform>(); //use multiple fire points even if we just have one
    [HideInInspector]
    public List<Transform> secondFirePoints = new List<Transform>();

    public float stateDuration = 15;
    public float stateSwitchTime = .5f;

    [Header("Sound Setup")]
    public AudioSource shootSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb; //enemy's rigidbody
    public EnemyControl enemyControl;
    public Transform rayPos; //raycast cosition
    public Transform graphics; //straighten out rotation
    public GameObject burstEffect; //muzzle flash
    public SpriteRenderer[] spriteRenderers;
    public ParticleSystem stateSwitchEffect; //played when switching states
    public Animator shieldAnimator;

    private GameObject player; //player's transform, be careful with this
    private bool reloading = true; //prevent firing too quickly
    private bool startFiring; //set by WaitToFire after 0.5 s
    private int avoidDir; //direction to avoid walls, is there a better method???
    private bool dirChosen; //has the direction been chosen?
    private int layerMask; //wall layer mask for raycasting
    private int playerCheckLayerMask; //layer mask for raycasting and checking if player has line of sight
    private Vector3 playerPos;
    private RaycastHit2D rayHit;
    private RaycastHit2D playerCheck;
    private bool lineOfSight;
    /// <summary>
    /// 999 means no state chosen yet, so the first ChooseState call lands on DEFAULT.
    /// </summary>
    private int currentStateIndex = 999;
    private void Start()
    {
        layerMask = (1 << 24) | (1 << 23) | (1 << 21) | (1 << 16) | (1 << 14);
        layerMask = ~layerMask; //raycast hits everything but the layer mask above
        playerCheckLayerMask = (1 << 24) | (1 << 23) | (1 << 22) | (1 << 21) | (1 << 20) | (1 << 19) | (1 << 18) | (1 << 16) | (1 << 15) | (1 << 14) | (1 << 12) | (1 << 11) | (1 << 10) | (1 << 9);
        playerCheckLayerMask = ~playerCheckLayerMask;
        player = GameObject.Find("Player"); //find player by name
        InvokeRepeating("FixRotation", 0f, 0.008333f); //about 120 times a second, lock rotation of graphics
        InvokeRepeating("CastRays", 0f, 0.05f); //check collision ahead
        StartCoroutine(WaitToFire()); //don't fire immediately
        // The first invoke runs at time 0, so DEFAULT is applied straight away, after which the
        // order is DEFAULT, BURSTMODE, UNSHIELDEDMODE and back to DEFAULT.
        InvokeRepeating("ChooseState", 0f, stateDuration);
        // Applies the state that attackState already holds. It runs beside the ChooseState invoke,
        // so both play the switch effect on the first pass.
        UpdateState();
        // The boss checks the bossFight flag before setting it, so only the first boss to start
        // claims the fight.
        if (FindObjectOfType<WaveSpawner>().bossFight)
        {
            Instantiate(enemyToReplace, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
        else
        {
            FindObjectOfType<WaveSpawner>().bossFight = true;
        }

        StartCoroutine(WaitToAttack());

    }
    IEnumerator WaitToAttack() //wait before ready to attack
    {
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
        reloading = false;
    }
    /// <summary>
    /// Moves to the next index: 999 or 2 goes to 0, 0 to 1, 1 to 2. Any other value leaves the
    /// state as it is.
    /// </summary>
    void ChooseState()
    {
        if (currentStateIndex == 999 || currentStateIndex == 2)
        {
            //default
            attackState = AttackState.DEFAULT;
            currentStateIndex = 0;
        }
        else if (currentStateIndex == 0)
        {
            attackState = AttackState.BURSTMODE;
            currentStateIndex = 1;
        }
        else if (currentStateIndex == 1)
        {
            attackState = AttackState.UNSHIELDEDMODE;
            currentStateIndex = 2;
        }
        UpdateState();
    }
    /// <summary>
    /// bossStates needs at least three entries, one for each AttackState in order. Otherwise the
    /// index below goes out of range.
    /// </summary>
    void UpdateState()
    {
        stateSwitchEffect.Play();
        switchingStates = true;
        // The enum order matches the bossStates index: DEFAULT 0, BURSTMODE 1, UNSHIELDEDMODE 2.
        int stateIndex = 0;
        if (attackState == AttackState.DEFAULT)
        {
            stateIndex = 0;
        }
        else if (attackState == AttackState.BURSTMODE)
        {
            stateIndex = 1;
        }
        else if (attackState == AttackState.UNSHIELDEDMODE)
        {
            stateIndex = 2;
        }
        shielded = bossStates[stateIndex].shielded;
        if (shielded)
        {
            shieldAnimator.SetBool("SHIELDED", true);
        }
        else
        {
            shieldAnimator.SetBool("SHIELDED", false);
        }
        burstFire = bossStates[stateIndex].burstFire;
        // With burstFire off, numberOfRounds and burstRate keep their previous values. FireBurst
        // only reads them when burstFire is on.
        if (burstFire)
        {
            numberOfRounds = bossStates[stateIndex].numberOfRounds;
            burstRate = bossStates[stateIndex].burstRate;
        }
        moveForce = bossStates[stateIndex].moveForce;
        maxVelocity = bossStates[stateIndex].maxVelocity;
        patrolDistance = bossStates[stateIndex].patrolDistance;
        fireRate = bossStates[stateIndex].fireRate;
        lookSpeed = bossStates[stateIndex].lookSpeed;
        projectile = bossStates[stateIndex].projectile;
        // Copying into a new list means edits to firstFirePoints never reach the BurstBossState
        // arrays.
        firstFirePoints = bossStates[stateIndex].firstFirePoints.ToList(); //use multiple fire points even if we just have one
        secondFirePoints = bossStates[stateIndex].secondFirePoints.ToList(); //use multiple fire points even if we just have one
        for(int i = 0; i < spriteRenderers.Length; ++i)
        {
            spriteRenderers[i].sprite = bossStates[stateIndex].newSprite;
        }
        // Firing waits until StateSwitch clears switchingStates, so there is a stateSwitchTime
        // pause after each switch.
        StartCoroutine(StateSwitch());
    }
    IEnumerator StateSwitch()
    {
        yield return new WaitForSeconds(stateSwitchTime);
        switchingStates = false;
    }
    /// <summary>
    /// Runs every 0.05s rather than every physics step. FixedUpdate reads the latest rayHit and
    /// lineOfSight.
    /// </summary>
    void CastRays()
    {
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask); //cast ray to find walls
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
        //check line of sight
        playerCheck = Physics2D.Raycast(rayPos.position, player.transform.position - rayPos.position, Mathf.Infinity, playerCheckLayerMask); //cast ray towards player
        // The target layer mask must not exclude the Player's layer, so the ray can reach the
        // player and return a collider.
        if (playerCheck && playerCheck.collider.CompareTag("Player"))
        {
            lineOfSight = true;
        }
        else
        {
            lineOfSight = false;
        }
    }
    IEnumerator WaitToFire()
    {
        yield return new WaitForSeconds(.5f); //wait a little
        startFiring = true;
    }
    void FixRotation()
    {
        graphics.transform.rotation = Quaternion.Euler(0, 0, 0); //lock rotation to zero, may want to keep this later but would need to fix position first
    }
    private void FixedUpdate()
    {
        if (player != null)
        {
            playerPos = player.transform.position;
        }

        Vector3 vectorToTarget = playerPos - transform.position; //find vector to target
        // Atan2 gives 0 degrees along +x. Taking away 90 points the local up axis at the target,
        // e.g. a target straight above gives angle 90 and a rotation of 0.
        float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg; //calculate angle
        Quaternion q = Quaternion.Euler(0, 0, angle - 90); //calculate quaternion
        transform.rotation = Quaternion.Lerp(transform.rotation, q, lookSpeed * Time.deltaTime); //lerp quaternion
        // ShootPlayer sets reloading at once through Reload, so it starts only once per 1/fireRate
        // seconds.
        if (!reloading && startFiring && !switchingStates) //if we aren't reloading and we can start firing
        {
            StartCoroutine(ShootPlayer()); //aim and shoot
        }
        // It backs off only when the player is both inside patrolDistance and visible. Without
        // sight it keeps closing in.
        if(vectorToTarget.magnitude <= patrolDistance && lineOfSight) //if we are close 
        {
            // Backing away uses a third of the approach force, so retreat is slower than pursuit.
            rb.AddRelativeForce(Vector2.up * -moveForce/3, ForceMode2D.Force); //back away
        }
        else //otherwise
        {
            rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force); //move towards
        }
        if (rayHit) //strafe to avoid a wall
        {
            // Walls trigger strafing but the player does not, so the boss does not swerve off its
            // target.
            if (!rayHit.collider.CompareTag("Player"))
            {
                if (avoidDir == 0)
                {
                    // Each push also has a backward part of -moveForce, so the boss turns away
                    // from the wall as well as sliding sideways.
                    rb.AddRelativeForce(new Vector2(moveForce, -moveForce), ForceMode2D.Force);
                }
                else
                {
                    rb.AddRelativeForce(new Vector2(-moveForce, -moveForce), ForceMode2D.Force);
                }
            }
            
        }
        // ClampMagnitude keeps the direction and caps the length. For example, (6,8) with
        // maxVelocity 5 becomes (3,4).
        if (rb.velocity.magnitude > maxVelocity)
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
    }
    IEnumerator ShootPlayer()
    {
        StartCoroutine(Reload()); //reload after firing
        if (burstFire)
        {
            StartCoroutine(FireBurst(firstFirePoints));
        }
        else
        {
            shootSound.Play();
            for (int i = 0; i < firstFirePoints.Count; i++)
            {
                if (switchingStates)
                {
                    break;
                }
                Instantiate(burstEffect, transform.position + new Vector3(0f, 0f, .1f), Quaternion.identity); //muzzle flash
                Instantiate(projectile, firstFirePoints[i].position, firstFirePoints[i].rotation); //create projectile and position it

            }
        }
        // The second volley comes halfway through the reload. For example, fireRate 1 gives a 0.5s
        // gap and a full cycle of 1s.
        yield return new WaitForSeconds((1f / (fireRate * 2f)));
        if (secondFirePoints.Count > 0)
        {
            if (burstFire)
            {
                StartCoroutine(FireBurst(secondFirePoints));
            }
            else
            {
                shootSound.Play();
                for (int i = 0; i < secondFirePoints.Count; i++)
                {
                    if (switchingStates)
                    {
                        break;
                    }
                    Instantiate(burstEffect, transform.position + new Vector3(0f, 0f, .1f), Quaternion.identity); //muzzle flash
                    Instantiate(projectile, secondFirePoints[i].position, secondFirePoints[i].rotation); //create projectile and position it

                }
            }
        }
        
    }
    IEnumerator FireBurst(List<Transform> firePoints)
    {
        for (int j = 0; j < numberOfRounds; j++)
        {
            shootSound.Play();
            for (int i = 0; i < firePoints.Count; i++)
            {
                // The break stops only the current volley. The outer loop then ends through the
                // yield break below.
                if (switchingStates)
                {
                    break;
                }
                Instantiate(burstEffect, transform.position + new Vector3(0f, 0f, .1f), Quaternion.identity); //muzzle flash
                Instantiate(projectile, firePoints[i].position, firePoints[i].rotation); //create projectile and position it

            }
            if (switchingStates)
            {
                yield break;
            }
            // At burstRate 6, rounds are about 0.167s apart, so 3 rounds take about 0.5s. That can
            // overlap the next volley if it is longer than the reload.
            yield return new WaitForSeconds(1f / burstRate);
        }
    }
    IEnumerator Reload()
    {
        reloading = true; //set reloading to true
        yield return new WaitForSeconds(1 / fireRate); //wait fire rate
        reloading = false; //set reloading to false
    }
    /// <summary>
    /// Picks the strafe side with the longer clear ray; a miss counts as endless room. With equal
    /// distances, avoidDir stays as it was.
    /// </summary>
    void ChoseDir()
    {
        if (!dirChosen)
        {
            RaycastHit2D hitRight = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask); //cast ray
            RaycastHit2D hitLeft = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask); //cast ray

            // A ray that hits nothing has all the room there is, not distance 0.
            if (!hitRight) hitRight.distance = Mathf.Infinity;
            if (!hitLeft) hitLeft.distance = Mathf.Infinity;

            if (hitRight.distance > hitLeft.distance)
            {
                avoidDir = 0; //go in the direction with the bigger distance to avoid
            }
            if(hitLeft.distance > hitRight.distance)
            {
                avoidDir = 1;
            }
            if (!dirChosen)
            {
                StartCoroutine(CheckIfDirWorks());
            }
        }
    }
    /// <summary>
    /// Locks the chosen direction for 4 seconds so the boss does not flip sides on every ray check.
    /// </summary>
    IEnumerator CheckIfDirWorks()
    {
        dirChosen = true;
        yield return new WaitForSeconds(4f);
        dirChosen = false;
    }
}
