using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

//AI for the Seekshot Boss which has three different attack states
public class SeekshotEnemyBOSS : MonoBehaviour
{

    public int numberOfRounds = 3;
    public float burstRate = 6f;
    [Header("Unique Boss Settings")]
    public SeekshotBossState[] bossStates;
    public GameObject enemyToReplace;
    [Header("Type & Type Settings")]
    public bool burstFire;
    [Header("Sound Setup")]
    public AudioSource shootSound;
    private AttackState attackState;
    private bool switchingStates;

    //basic unity setup
    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    [HideInInspector]
    public GameObject projectile;

    [Header("Enemy Settings")]
    public float moveForce = 1f;
    public float maxVelocity = 5f;
    public float fireDistance = 4f;
    public float patrolDistance = 4f;
    public float fireRate = 1f;
    public float lookSpeed = 8f;
    [HideInInspector]
    public List<Transform> firePoints = new List<Transform>();
    public float stateDuration = 15f;
    public float stateSwitchTime = 0.5f;
    public Transform rayPos;

    public GameObject shootEffect;
    public ParticleSystem stateSwitchEffect;
    public SpriteRenderer[] spriteRenderers;

    private RaycastHit2D playerCheck;
    private bool lineOfSight;
    private GameObject player;
    private int avoidDir;
    private bool dirChosen;
    private bool reloading = true;
    private int currentStateIndex = 999;
    private int layerMask;
    private int playerCheckLayerMask;
    private Vector3 playerPos;
    private RaycastHit2D rayHit;

    void Start()
    {
        layerMask = (1 << 14) | (1 << 16) | (1 << 21) | (1 << 23) | (1 << 24);
        layerMask = ~layerMask;
        playerCheckLayerMask = (1 << 9) | (1 << 10) | (1 << 11) | (1 << 12) | (1 << 14) | (1 << 15) | (1 << 16) | (1 << 18) | (1 << 19) | (1 << 20) | (1 << 21) | (1 << 22) | (1 << 23) | (1 << 24);
        playerCheckLayerMask = ~playerCheckLayerMask;

        player = GameObject.Find("Player");
        InvokeRepeating("CastRays", 0f, 0.05f);
        // stateDuration is read once here, so changing it later in the inspector does not change
        // the switching interval.
        InvokeRepeating("ChooseState", 0f, stateDuration);

        // This runs before ChooseState's first invocation, while attackState still holds its
        // default DEFAULT, so the DEFAULT settings are applied twice at startup.
        UpdateState();

        //if a boss already spawned in this wave, this boss is replaced
        //by a normal enemy and destroys itself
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

    IEnumerator WaitToAttack()
    {
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
        reloading = false;
    }

    //choose a state for the boss to go into after the previous one ended
    void ChooseState()
    {
        // The first call runs at time zero from Start, so the 999 sentinel makes the cycle begin
        // at DEFAULT; after BIGSHOT (2) it wraps back to DEFAULT, giving the order 0, 1, 2, 0
        // every stateDuration seconds.
        if (currentStateIndex == 999 || currentStateIndex == 2)
        {
            attackState = AttackState.DEFAULT;
            currentStateIndex = 0;
        }
        else if (currentStateIndex == 0)
        {
            attackState = AttackState.BURSTFIRE;
            currentStateIndex = 1;
        }
        else if (currentStateIndex == 1)
        {
            attackState = AttackState.BIGSHOT;
            currentStateIndex = 2;
        }

        UpdateState();
    }


    //update the state by looking for the variables that match the new state
    void UpdateState()
    {
        //play particle effect to indicate that the state is switching, and start the coroutine
        //to delay it slightly for balance reasons
        stateSwitchEffect.Play();
        // Shooting is blocked until StateSwitch clears this after stateSwitchTime; a burst or
        // volley already running stops at its next check.
        switchingStates = true;
        int index = 0;
        if (attackState == AttackState.DEFAULT)
        {
            index = 0;
        }
        else if (attackState == AttackState.BURSTFIRE)
        {
            index = 1;
        }
        else if (attackState == AttackState.BIGSHOT)
        {
            index = 2;
        }

        // bossStates must hold at least three entries, indexed 0 DEFAULT, 1 BURSTFIRE, 2 BIGSHOT,
        // or this throws.
        burstFire = bossStates[index].burstFire;
        // When the new state is not burst fire, numberOfRounds and burstRate keep their previous
        // values; they are only read while burstFire is true.
        if (burstFire)
        {
            numberOfRounds = bossStates[index].numberOfRounds;
            burstRate = bossStates[index].burstRate;
        }
        moveForce = bossStates[index].moveForce;
        maxVelocity = bossStates[index].maxVelocity;
        fireDistance = bossStates[index].fireDistance;
        patrolDistance = bossStates[index].patrolDistance;
        fireRate = bossStates[index].fireRate;
        lookSpeed = bossStates[index].lookSpeed;
        projectile = bossStates[index].projectile;
        shootEffect = bossStates[index].shootEffect;
        // Copied into a new list, so the boss's fire point list is never the same instance as the
        // state's array.
        firePoints = bossStates[index].firePoints.ToList<Transform>();
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].sprite = bossStates[index].newSprite;
        }

        StartCoroutine(StateSwitch());
    }

    IEnumerator StateSwitch()
    {
        yield return new WaitForSeconds(stateSwitchTime);
        switchingStates = false;
    }


    //raycasting for environment and player seeking in a single function
    void CastRays()
    {
        //environment raycasting 
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask); //Checks if an obstacle is within a certain distance

        //player raycasting
        if (player != null)
        {
            CheckLineOfSight(); //CHecks if the player is visible
        }
        else
        {
            // With no player the boss behaves as if it can see, so it keeps braking and firing
            // toward the last stored playerPos.
            lineOfSight = true;
        }

        ChoseDir(); //choses a direction to avoid
    }

    //Checks if the player is visible
    void CheckLineOfSight()
    {
        // The mask excludes many layers so that only the player or blocking geometry should be
        // hit; with infinite range, a cast that hits nothing leaves collider null.
        playerCheck = Physics2D.Raycast(rayPos.position, player.transform.position - rayPos.position, Mathf.Infinity, playerCheckLayerMask);

        //changes the value of line of sight depending on the raycast and whether or not it looks at the player
        if (playerCheck && playerCheck.collider.CompareTag("Player"))
        {
            lineOfSight = true;
        }
        else
        {
            lineOfSight = false;
        }
    }


    //all of the enemy behaviour happens within FixedUpdate
    void FixedUpdate()
    {
        //updates player position if the player isn't destroyed
        if (player != null)
        {
            playerPos = player.transform.position;
        }

        //does a little trigonometry to make the enemy rotate towards the player at a set speed (lookSpeed)
        Vector3 difference = playerPos - transform.position;
        // Subtracting 90 turns the sprite's local up axis toward the player, since Atan2 measures
        // from the x axis.
        float rotationZ = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        Quaternion rot = Quaternion.Euler(0f, 0f, rotationZ - 90);
        // lookSpeed * deltaTime is the lerp fraction per step; at 8 and a 0.02 s fixed step it
        // closes 16% of the remaining angle each step.
        transform.rotation = Quaternion.Lerp(transform.rotation, rot, lookSpeed * Time.deltaTime);

        // reloading starts true and is only cleared after timeBeforeAttacking, so no shot happens
        // before that delay.
        if (difference.magnitude <= fireDistance && !reloading && lineOfSight && !switchingStates)
        {
            ShootPlayer(); //see ShootPlayer()
        }


        //if the lineOfSight boolean is true and the enemy is close, the enemy backs away from the player for balance
        if (difference.magnitude <= patrolDistance && lineOfSight)
        {
            // Near a visible player the force points backward at a third of moveForce, so the boss
            // backs off rather than only slowing.
            rb.AddRelativeForce(Vector2.up * -moveForce / 3f, ForceMode2D.Force);
        }
        else
        {
            //otherwise the enemy keeps moving forward
            rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);
        }


        //if something is hit by the forward raycast, the enemy decides to avoid it.
        if (rayHit && !rayHit.collider.CompareTag("Player"))
        {
            // Both sides push backward while sliding sideways; avoidDir 0 pushes along local +x, 1
            // along local -x.
            if (avoidDir == 0)
            {
                rb.AddRelativeForce(new Vector2(moveForce, -moveForce), ForceMode2D.Force);
            }
            else
            {
                rb.AddRelativeForce(new Vector2(-moveForce, -moveForce), ForceMode2D.Force);
            }
        }

        //limits the velocity
        if (rb.velocity.magnitude > maxVelocity)
        {
            // The clamp keeps direction and only caps speed at maxVelocity.
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
    }

    //main function for the shooting. springs into the Reload coroutine for the actual timing.
    void ShootPlayer()
    {
        // Reload starts before the shots, so the cooldown of 1 / fireRate seconds overlaps a
        // burst; a burst longer than the cooldown can overlap the next one.
        StartCoroutine(Reload());
        if (burstFire)
        {
            //since fire details are different depending on the state, a different function is called if it is different.
            StartCoroutine(FireBurst());
        }
        else
        {
            shootSound.Play();

            //simple for function that allows multiple projectiles to be shot from a single turret.
            for (int i = 0; i < firePoints.Count; i++)
            {
                //this bool is for balance
                if (switchingStates)
                {
                    break;
                }

                Instantiate(shootEffect, firePoints[i].position + new Vector3(0f, 0f, 0.1f), Quaternion.identity);
                Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);
            }
        }
    }


    //another attack method that functions somewhat differently than the standard shooting function
    IEnumerator FireBurst()
    {
        //fires a number of rounds one after another and stops early if the state is switching
        for (int i = 0; i < numberOfRounds; i++)
        {
            //shoots the goods
            shootSound.Play();
            for (int j = 0; j < firePoints.Count; j++)
            {
                if (switchingStates)
                {
                    break;
                }
                Instantiate(shootEffect, firePoints[j].position + new Vector3(0f, 0f, 0.1f), Quaternion.identity);
                Instantiate(projectile, firePoints[j].position, firePoints[j].rotation);
            }

            if (switchingStates)
            {
                break;
            }

            // At burstRate 6 rounds are about 0.167 s apart; the wait also follows the last round
            // before the loop ends.
            yield return new WaitForSeconds(1f / burstRate);
        }
    }

    //the coroutine for waiting for the next shot
    IEnumerator Reload()
    {
        reloading = true;
        yield return new WaitForSeconds(1f / fireRate);
        reloading = false;
    }

    void ChoseDir()
    {
        //chooses which direction is better to avoid obstacles in
        if (!dirChosen)
        {
            RaycastHit2D hitRight = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
            RaycastHit2D hitLeft = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);

            // A ray that hits nothing has all the room there is, not distance 0.
            if (!hitRight) hitRight.distance = Mathf.Infinity;
            if (!hitLeft) hitLeft.distance = Mathf.Infinity;

            //picks the side with more free space
            if (hitRight.distance > hitLeft.distance)
            {
                avoidDir = 0;
            }
            if (hitLeft.distance > hitRight.distance)
            {
                avoidDir = 1;
            }

            //chooses by a coroutine allows the boss to choose a path every four seconds
            if (!dirChosen)
            {
                // The side is then locked for four seconds, even though CastRays calls this every
                // 0.05 s.
                StartCoroutine(CheckIfDirWorks());
            }
        }
    }

    //keeps the chosen avoiding direction for a while before choosing again
    IEnumerator CheckIfDirWorks()
    {
        dirChosen = true;
        yield return new WaitForSeconds(4f);
        dirChosen = false;
    }

    //an enum that stores the different states for the boss
    private enum AttackState
    {
        DEFAULT,
        BURSTFIRE,
        BIGSHOT
    }
}
