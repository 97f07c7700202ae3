/*
 * Drives a boss enemy that turns toward the player, moves around obstacles and fires one or two
 * timed laser beams, cycling through three attack states. Start schedules CastRays every 0.05 s,
 * ChooseState every stateDuration seconds and, when graphics is set, FixRotation. It also holds
 * back firing behind two separate delays. UpdateState copies the chosen LaserBossState entry's
 * tuning, fire points, line renderers and glows into fields that FixedUpdate reads on every
 * physics step. A shot starts with LaserTime and ShootPlayer, is redrawn by FixedUpdate while
 * shooting is true, and ends in StopLaserTime, either on its timer or early when a state switch
 * begins.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LaserEnemyBOSS : MonoBehaviour
{
    /// <summary>
    /// Set only by ChooseState. UpdateState turns it into an index into bossStates and modeObjects.
    /// </summary>
    private AttackState attackState = AttackState.DEFAULT;
    /// <summary>
    /// True from UpdateState until StateSwitch has waited stateSwitchTime. While it is true,
    /// FixedUpdate starts no shot and stops any running one.
    /// </summary>
    private bool switchingStates = false;

    [Header("Special Settings")]
    public GameObject[] modeObjects;


    [Header("Unique Boss Settings")]
    public LaserBossState[] bossStates; // AllStates
    public GameObject enemyToReplace;


    [Header("Enemy Settings")]
    private float moveForce = 1;
    private float maxVelocity = 5;
    private float fireDistance = 4;
    private float patrolDistance = 4;
    private float laserRange = 1;
    /// <summary>
    /// Used twice: Reload waits 1/fireRate seconds, and the charge glows gain fireRate alpha per
    /// second. With 0.1, reload takes 10 s and a glow goes from 0 to 1 in about 10 s, so the two
    /// line up.
    /// </summary>
    private float fireRate = 0.1f;
    private float laserTime = 1;
    private float lookSpeed = 8;
    /// <summary>
    /// Replaces lookSpeed while a beam is active, so the boss turns at a different rate while
    /// firing.
    /// </summary>
    private float fireLookSpeed = 0.5f;
    private float laserWidthMultiplier = 1;
    /// <summary>
    /// Holds one or two points. A count above 1 switches on every second-beam path: lineRenderer2,
    /// chargeGlow2, SE2 and HE2.
    /// </summary>
    private List<Transform> firePoints = new List<Transform>();
    /// <summary>
    /// Read once in Start as the InvokeRepeating period, so changing it later does not change the
    /// schedule.
    /// </summary>
    public float stateDuration = 15f;
    public float stateSwitchTime = 0.5f;
    /// <summary>
    /// Starts true so the boss cannot fire until WaitToAttack clears it.
    /// </summary>
    private bool reloading = true;



    [Header("Sound Setup")]
    public AudioSource shootSound;
    public AudioSource laserSound;



    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;

    public Transform rayPos;

    public GameObject shootEffect;
    public GameObject hitEffect;
    public LineRenderer lineRenderer1;
    public LineRenderer lineRenderer2;
    public SpriteRenderer chargeGlow1;
    public SpriteRenderer chargeGlow2;
    public ParticleSystem stateSwitchEffect;

    [Header("Fix a graphic?")]
    public GameObject graphics;

    private GameObject player;

    private bool shooting = false;

    /// <summary>
    /// 0 pushes toward local +x and 1 toward local -x while avoiding an obstacle. ChoseDir picks
    /// the value.
    /// </summary>
    private int avoidDir = 0;

    /// <summary>
    /// Keeps avoidDir fixed for the 4 s that CheckIfDirWorks waits.
    /// </summary>
    private bool dirChosen = false;

    /// <summary>
    /// Each mask is set in Start as the complement of a constant, so its ray tests every layer
    /// except the masked bits.
    /// </summary>
    private int layerMask;

    private int laserHitMask;
    
    private int playerCheckLayerMask;

    /// <summary>
    /// Keeps the last known player position while no player object is found, so the boss goes on
    /// turning toward it.
    /// </summary>
    private Vector3 playerPos = default;

    /// <summary>
    /// Result of the short forward ray refreshed by CastRays. FixedUpdate uses it to steer around
    /// obstacles.
    /// </summary>
    private RaycastHit2D rayHit;

    private RaycastHit2D playerCheck;

    private bool lineOfSight = false;

    private bool stoppedLaser = false;
    /// <summary>
    /// Incremented on each shot. LaserTime compares its saved copy against it so that an old timer
    /// cannot stop a newer shot.
    /// </summary>
    private int laserShot;

    private bool startFiring = false;
    /// <summary>
    /// 999 marks that no state has been chosen yet. ChooseState maps it, like 2, to index 0.
    /// </summary>
    private int currentStateIndex = 999;
    [HideInInspector]
    public GameObject HE = null;
    [HideInInspector]
    public GameObject HE2 = null;
    [HideInInspector]
    public GameObject SE = null;
    [HideInInspector]
    public GameObject SE2 = null;

    void Start()
    {
        layerMask = ~27344896;
        laserHitMask = ~12377600;
        playerCheckLayerMask = ~33414656;

        if (graphics != null)
        {
            // 1f/120 gives 120 calls per second.
            InvokeRepeating("FixRotation",0, 1f/120);
        }

        // If no object is named "Player", CastRays forces lineOfSight to true and FixedUpdate aims
        // at playerPos, which stays at its default.
        player = GameObject.Find("Player");

        InvokeRepeating("CastRays", 0, 0.05f);

        StartCoroutine(WaitToFire());

        InvokeRepeating("ChooseState", 0, stateDuration);
        // Applies DEFAULT right away so all fields are valid before the first physics step. The
        // first scheduled ChooseState then maps 999 to index 0 and applies DEFAULT a second time.
        UpdateState();

        if (FindObjectOfType<WaveSpawner>().bossFight)//Checks whether another boss already holds this wave's fight
        {
            Instantiate(enemyToReplace, transform.position, Quaternion.identity); //spawn the replacement
            Destroy(gameObject);//Self destruct
        }
        else
        {
            FindObjectOfType<WaveSpawner>().bossFight = true;//Kinda changes the wave spawner to boss mode.
        }
        StartCoroutine(WaitToAttack());
    }

    private IEnumerator WaitToAttack()
    {
        // Clears reloading only after enemyControl's delay. WaitToFire's separate 0.5 s gate must
        // also finish before the first shot.
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);

        reloading = false;
    }

    private IEnumerator WaitToFire()
    {
        yield return new WaitForSeconds(0.5f);

        startFiring = true;
    }

    /// <summary>
    /// Cycles DEFAULT, SPLITFIRE, SPINNING and back again. From 999 the calls go to 0, then 1, then
    /// 2, then 0, each stateDuration seconds apart.
    /// </summary>
    private void ChooseState()
    {
        
        if (currentStateIndex == 999 || currentStateIndex == 2)
        {
            attackState = AttackState.DEFAULT;
            currentStateIndex = 0;
        }
        else if (currentStateIndex == 0)
        {
            attackState = AttackState.SPLITFIRE;
            currentStateIndex = 1;
        }
        else if (currentStateIndex == 1)
        {
            attackState = AttackState.SPINNING;
            currentStateIndex = 2;
        }
        UpdateState();
    }

    private void UpdateState()
    {
        stateSwitchEffect.Play();
        switchingStates = true;

        // The index equals the enum's numeric value, which selects entries in both bossStates and
        // modeObjects.
        int stateIndex = 0;

        if (attackState == AttackState.DEFAULT)
        {
            stateIndex = 0;
        }
        else if (attackState == AttackState.SPLITFIRE)
        {
            stateIndex = 1;
        }
        else if (attackState == AttackState.SPINNING)
        {
            stateIndex = 2;
        }

        //Set all variables
        moveForce = bossStates[stateIndex].moveForce;
        maxVelocity = bossStates[stateIndex].maxVelocity;
        fireDistance = bossStates[stateIndex].fireDistance;
        patrolDistance = bossStates[stateIndex].patrolDistance;
        laserRange = bossStates[stateIndex].laserRange;
        fireRate = bossStates[stateIndex].fireRate;
        laserTime = bossStates[stateIndex].laserTime;
        lookSpeed = bossStates[stateIndex].lookSpeed;
        fireLookSpeed = bossStates[stateIndex].fireLookSpeed;
        laserWidthMultiplier = bossStates[stateIndex].laserWidthMultiplier;

        // ToList builds a new list from the state's fire points.
        firePoints = bossStates[stateIndex].firePoints.ToList();
        lineRenderer1 = bossStates[stateIndex].lineRenderer1;
        // States with a single fire point set lineRenderer2 to null. Later code reads it only when
        // firePoints.Count is above 1.
        if (bossStates[stateIndex].lineRenderer2 != null)
        {
            lineRenderer2 = bossStates[stateIndex].lineRenderer2;
        }
        else
        {
            lineRenderer2 = null;
        }
        chargeGlow1 = bossStates[stateIndex].chargeGlow1;
        if (bossStates[stateIndex].chargeGlow2 != null)
        {
            chargeGlow2 = bossStates[stateIndex].chargeGlow2;
        }
        else
        {
            chargeGlow2 = null;
        }


        //Set modes
        for (int i = 0; i < modeObjects.Length; i++)
        {
            if (i != stateIndex)
            {
                modeObjects[i].SetActive(false);
            }
            else
            {
                modeObjects[i].SetActive(true);
            }
        }

        //Manage state switch glitching lines
        if (lineRenderer1.enabled && !shooting)
        {
            if (lineRenderer1.startWidth > 0)
            {
                lineRenderer1.startWidth = lineRenderer1.startWidth;
            }

            // Matches the end width to the start width so the fading line keeps an even thickness.
            if (lineRenderer1.endWidth != lineRenderer1.startWidth)
            {
                lineRenderer1.endWidth = lineRenderer1.startWidth;
            }

            //When below 0, set to 0 and turn off.
            if (lineRenderer1.startWidth < 0)
            {
                lineRenderer1.startWidth = 0;
                lineRenderer1.enabled = false;
            }
        }


        // The && order means lineRenderer2 is read only when the state has two fire points.
        if (firePoints.Count > 1 && lineRenderer2.enabled && !shooting)
        {
            if (lineRenderer2.startWidth > 0)
            {
                lineRenderer2.startWidth = lineRenderer2.startWidth;
            }

            if (lineRenderer2.endWidth != lineRenderer2.startWidth)
            {
                lineRenderer2.endWidth = lineRenderer2.startWidth;
            }

            //When below 0, set to 0 and turn off.
            if (lineRenderer2.startWidth < 0)
            {
                lineRenderer2.startWidth = 0;
                lineRenderer2.enabled = false;
            }

        }

        // The coroutine clears switchingStates after stateSwitchTime seconds.
        StartCoroutine(StateSwitch());
    }

    private IEnumerator StateSwitch()
    {
        yield return new WaitForSeconds(stateSwitchTime);

        switchingStates = false;
    }

    private void CastRays()
    {
        // A 1.25 unit ray along rayPos.up that finds obstacles ahead for the avoidance step in
        // FixedUpdate.
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);

        if (player != null)
        {
            CheckLineOfSight();
        }
        else
        {
            lineOfSight = true;
        }

        // Runs every 0.05 s but chooses a new side only when dirChosen is false.
        ChoseDir();
    }

    private void CheckLineOfSight()
    {
        // The ray has unlimited length. There is line of sight only if the first collider it
        // meets, under the mask, is tagged Player.
        playerCheck = Physics2D.Raycast(rayPos.position, player.transform.position - rayPos.position, Mathf.Infinity, playerCheckLayerMask);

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
        // Resets the graphics to world rotation 120 times a second, so the sprite stays upright
        // while the body turns.
        graphics.transform.rotation = Quaternion.Euler(0, 0, 0);
    }

    void FixedUpdate()
    {
        if(player != null)
        {
            playerPos = player.transform.position;
        }

        Vector3 lookDir = playerPos - transform.position;

        //Angle of lookDir from the X axis, in degrees.
        float angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg;

        //Adjust the 90 so that the angle is correct (take the Z axis of the sprite into account to calibrate accurately)
        Quaternion rotation = Quaternion.Euler(0, 0, angle - 90);

        // The Lerp closes lookSpeed * deltaTime of the remaining turn each step. For example, 8
        // with a 0.02 s step closes 16% of it.
        transform.rotation = Quaternion.Lerp(transform.rotation, rotation, lookSpeed * Time.deltaTime);

        if (lookDir.magnitude <= fireDistance && !reloading && !shooting && lineOfSight && !switchingStates && startFiring) // When the player is close, and when the cooldown is over, and we have a clear shot, and we aren't switching states
        {
            // LaserTime runs to its first yield at once and switches lookSpeed. ShootPlayer then
            // starts Reload, which sets reloading so this branch cannot fire again.
            StartCoroutine(LaserTime());
            ShootPlayer();
        }


        if (shooting)
        {
            if (switchingStates)
            {
                // By now lookSpeed holds the new state's value, and passing it keeps that value.
                // stoppedLaser then stops the timed stop from restoring the old one. The return
                // skips the rest of this step, including movement.
                StopLaserTime(lookSpeed);
                return;
            }

            // Keeps the shoot effect slightly behind the fire point on z.
            SE.transform.position = firePoints[0].position + new Vector3(0,0,0.1f);

            // Casts 0.218 shorter than laserRange, e.g. 0.782 for a range of 1. On a miss, the
            // beam is still drawn to the full laserRange.
            RaycastHit2D rayHit1 = Physics2D.Raycast(firePoints[0].position, firePoints[0].up, laserRange - 0.218f, laserHitMask);

            if (rayHit1)
            {
                lineRenderer1.SetPosition(0, firePoints[0].position);
                lineRenderer1.SetPosition(1, rayHit1.point);

                HE.transform.position = rayHit1.point;


                if (rayHit1.collider.CompareTag("Player"))
                {
                    // TakeDamage is called every physics step the beam touches; the player's
                    // immunity after each hit decides how many of them count.
                    rayHit1.collider.GetComponentInParent<PlayerController>().TakeDamage(enemyControl.bulletDamage);
                }
                else if (rayHit1.collider.CompareTag("Explosive Barrel"))
                {
                    // Barrels and blocks take a share of bulletDamage on every physics step the
                    // beam touches them, and blocks take twice the barrel share.
                    rayHit1.collider.GetComponent<ExplosiveBarrel>().TakeDamage(((enemyControl.bulletDamage/60)));
                }
                else if (rayHit1.collider.CompareTag("Destroyable Block"))
                {
                    rayHit1.collider.GetComponent<DestroyableBlock>().TakeDamage(((enemyControl.bulletDamage/60)*2));
                }
            }
            else
            {
                lineRenderer1.SetPosition(0, firePoints[0].position);
                lineRenderer1.SetPosition(1, firePoints[0].position + firePoints[0].up * laserRange);
                HE.transform.position = firePoints[0].position + firePoints[0].up * laserRange;
            }

            // Applied on every shooting step, so the width is fixed at 0.2 times the multiplier
            // until the shot ends and the fade below begins.
            lineRenderer1.startWidth = (0.2f * laserWidthMultiplier);
            lineRenderer1.endWidth = (0.2f * laserWidthMultiplier);
            lineRenderer1.enabled = true;


            if (firePoints.Count > 1)
            {
                SE2.transform.position = firePoints[1].position + new Vector3(0, 0, 0.1f);

                RaycastHit2D rayHit2 = Physics2D.Raycast(firePoints[1].position, firePoints[1].up, laserRange - 0.218f, laserHitMask);

                if (rayHit2)
                {
                    lineRenderer2.SetPosition(0, firePoints[1].position);
                    lineRenderer2.SetPosition(1, rayHit2.point);

                    HE2.transform.position = rayHit2.point;

                    if (rayHit2.collider != null)
                    {
                        if (rayHit2.collider.CompareTag("Player"))
                        {
                            rayHit2.collider.GetComponentInParent<PlayerController>().TakeDamage(enemyControl.bulletDamage);
                        }
                        else if (rayHit2.collider.CompareTag("Explosive Barrel"))
                        {
                            rayHit2.collider.GetComponent<ExplosiveBarrel>().TakeDamage(((enemyControl.bulletDamage / 60)));
                        }
                        else if (rayHit2.collider.CompareTag("Destroyable Block"))
                        {
                            rayHit2.collider.GetComponent<DestroyableBlock>().TakeDamage(((enemyControl.bulletDamage / 60) * 2));
                        }
                    }
                }
                else
                {
                    lineRenderer2.SetPosition(0, firePoints[1].position);
                    lineRenderer2.SetPosition(1, firePoints[1].position + firePoints[1].up * laserRange);
                    HE2.transform.position = firePoints[1].position + firePoints[1].up * laserRange;
                }

                lineRenderer2.startWidth = (0.2f * laserWidthMultiplier);
                lineRenderer2.endWidth = (0.2f * laserWidthMultiplier);
                lineRenderer2.enabled = true;
            }

        }



        // Alpha builds between shots until it reaches 1. StopLaserTime sets it back to 0.
        if(chargeGlow1.color.a < 1)
        {
            chargeGlow1.color = chargeGlow1.color + new Color(0,0,0,fireRate * Time.deltaTime);
        }

        if (firePoints.Count > 1)
        {
            if (chargeGlow2.color.a < 1)
            {
                chargeGlow2.color = chargeGlow2.color + new Color(0, 0, 0, fireRate * Time.deltaTime);
            }
        }

        // Within patrolDistance and in sight, the boss backs off at a third of moveForce, e.g. 1
        // when moveForce is 3. Otherwise it pushes forward at full force.
        if (lookDir.magnitude <= patrolDistance && lineOfSight)
        {
            rb.AddRelativeForce(Vector2.up * -moveForce/3, ForceMode2D.Force);
        }
        else
        {
            rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);
        }

        // A forward obstacle that is not the player adds a backward push plus a sideways push,
        // with avoidDir choosing the side.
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

        if (rb.velocity.magnitude > maxVelocity)
        {
            // Limits the speed after all the forces of this step have been added.
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }

        //Manage state switch glitching lines
        if (lineRenderer1.enabled && !shooting)
        {
            if (lineRenderer1.startWidth > 0)
            {
                // Shrinks the beam by 0.75 width per second once a shot has ended. A width of 0.2
                // is gone in about 0.27 s, and the renderer is then disabled.
                lineRenderer1.startWidth = lineRenderer1.startWidth - (0.75f * Time.deltaTime);
            }

            if (lineRenderer1.endWidth != lineRenderer1.startWidth)
            {
                lineRenderer1.endWidth = lineRenderer1.startWidth;
            }

            //When below 0, set to 0 and turn off.
            if (lineRenderer1.startWidth < 0)
            {
                lineRenderer1.startWidth = 0;
                lineRenderer1.enabled = false;
            }
        }


        if (firePoints.Count > 1 && lineRenderer2.enabled && !shooting)
        {
            if (lineRenderer2.startWidth > 0)
            {
                // Same fade for the second beam, reached only when two fire points exist.
                lineRenderer2.startWidth = lineRenderer2.startWidth - (0.75f * Time.deltaTime);
            }

            if (lineRenderer2.endWidth != lineRenderer2.startWidth)
            {
                lineRenderer2.endWidth = lineRenderer2.startWidth;
            }

            //When below 0, set to 0 and turn off.
            if (lineRenderer2.startWidth < 0)
            {
                lineRenderer2.startWidth = 0;
                lineRenderer2.enabled = false;
            }

        }

    }

    /// <summary>
    /// stoppedLaser lets an early stop from a state switch skip this timed stop, and laserShot
    /// keeps it from stopping a later shot.
    /// </summary>
    private IEnumerator LaserTime()
    {
        stoppedLaser = false;
        int shot = ++laserShot;
        // Saved so that the timed stop can restore the turn speed from before the shot.
        float ogLookSpeed = lookSpeed;
        lookSpeed = fireLookSpeed;
        yield return new WaitForSeconds(laserTime);

        if (!stoppedLaser && shot == laserShot)
        {
            StopLaserTime(ogLookSpeed);
        }
    }

    private void StopLaserTime(float ogLookSpeed)
    {
        // Marks the shot as stopped so that a pending LaserTime coroutine for the same shot does
        // nothing.
        stoppedLaser = true;
        lookSpeed = ogLookSpeed;
        laserSound.Stop();

        SE.GetComponent<FX>().Destroy();
        HE.GetComponent<FX>().Destroy();

        // The second-beam effects are destroyed only when HE2 holds an instance.
        if(HE2 != null)
        {
            SE2.GetComponent<FX>().Destroy();
            HE2.GetComponent<FX>().Destroy();
        }

        shooting = false;
        // Resets the glow alpha to 0 so that FixedUpdate builds the charge again from empty.
        Color c = chargeGlow1.color;
        c.a = 0;
        chargeGlow1.color = c;

        if(chargeGlow2 != null)
        {
            Color c2 = chargeGlow2.color;
            c2.a = 0;
            chargeGlow2.color = c2;
        }
    }

    private void ShootPlayer()
    {
        // Reload is started first, so reloading is already true when this method returns.
        StartCoroutine(Reload());

        shootSound.Play();
        laserSound.Play();

        SE = Instantiate(shootEffect, firePoints[0].position + new Vector3(0, 0, 0.1f), Quaternion.identity);

        RaycastHit2D rayHit1 = Physics2D.Raycast(firePoints[0].position, firePoints[0].up, laserRange - 0.218f, laserHitMask);

        if (rayHit1)
        {
            lineRenderer1.SetPosition(0, firePoints[0].position);
            lineRenderer1.SetPosition(1, rayHit1.point);
            HE = Instantiate(hitEffect, rayHit1.point, Quaternion.identity);
        }
        else
        {
            lineRenderer1.SetPosition(0, firePoints[0].position);
            lineRenderer1.SetPosition(1, firePoints[0].position + transform.up * laserRange);
            HE = Instantiate(hitEffect, firePoints[0].position + transform.up * laserRange, Quaternion.identity);
        }



        //Second laser
        if(firePoints.Count > 1)
        {
            SE2 = Instantiate(shootEffect, firePoints[1].position + new Vector3(0, 0, 0.1f), Quaternion.identity);

            RaycastHit2D rayHit2 = Physics2D.Raycast(firePoints[1].position, firePoints[1].up, laserRange - 0.218f, laserHitMask);

            if (rayHit2)
            {
                lineRenderer2.SetPosition(0, firePoints[1].position);
                lineRenderer2.SetPosition(1, rayHit2.point);
                HE2 = Instantiate(hitEffect, rayHit2.point, Quaternion.identity);
            }
            else
            {
                lineRenderer2.SetPosition(0, firePoints[1].position);
                lineRenderer2.SetPosition(1, firePoints[1].position + transform.up*laserRange);
                HE2 = Instantiate(hitEffect, firePoints[1].position + transform.up * laserRange, Quaternion.identity);
            }
        }


        // Set last, so from the next step FixedUpdate redraws the beams and moves the effects.
        shooting = true;
    }

    private IEnumerator Reload()
    {
        reloading = true;
        // 1 divided by a float is float division. fireRate 0.5 gives a 2 s reload, and 0 gives an
        // infinite wait that never clears reloading.
        yield return new WaitForSeconds(1/fireRate);

        reloading = false;
    }

    /// <summary>
    /// Compares the open distance to the right and to the left and picks the side with more room.
    /// For example, right 3 and left 5 gives avoidDir 1. Equal distances leave avoidDir unchanged.
    /// </summary>
    private void ChoseDir()
    {
        if (!dirChosen)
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

            if (!dirChosen)
            {
                // Locks the chosen side for 4 s so that the 0.05 s ray loop does not flip it on
                // every call.
                StartCoroutine(CheckIfDirWorks());
            }
        }
    }

    private IEnumerator CheckIfDirWorks()
    {
        dirChosen = true;

        yield return new WaitForSeconds(4f);

        dirChosen = false;
    }

    /// <summary>
    /// Each numeric value is the index into bossStates and modeObjects that UpdateState uses.
    /// </summary>
    private enum AttackState
    {
        DEFAULT = 0,
        SPLITFIRE = 1,
        SPINNING = 2,
    }
}
