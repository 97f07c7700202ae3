/*
 * A boss enemy that cycles through three attack phases, copying each phase's settings from
 * bossStates onto its own fields, while it steers toward the player and teleports to random spots
 * around them. Start sets up repeating calls: CastRays and HandleTp every 0.05 s, and ChooseState
 * every stateDuration seconds. CastRays refreshes the forward wall ray, the line of sight and the
 * sidestep direction. FixedUpdate reads those results to move, shoot and set readyToTp, which
 * HandleTp turns into a Teleport call. Coroutines on timers clear the refreshing, reloading,
 * switchingStates and dirChosen flags that gate each action.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TeleportEnemyBOSS : MonoBehaviour {
    /// <summary>
    /// Current phase. It starts at DEFAULT, the enum's first value, which is what Start's
    /// UpdateState call applies.
    /// </summary>
    AttackState attackState;


    [Header("Unique Boss Settings")]
    public TeleportBossState[] bossStates;
    /// <summary>
    /// Spawned in this object's place when the WaveSpawner already has a boss fight running.
    /// </summary>
    public GameObject enemyToReplace;

    /// <summary>
    /// UpdateState runs from Start, so every field from here down to teleportProjectile, plus
    /// shootEffect and firePoints, is replaced by the active bossStates entry; only stateDuration
    /// and stateSwitchTime keep their inspector values.
    /// </summary>
    [Header("Special Settings")]
    public bool shielded;

    public bool chaseEnemy;
    /// <summary>
    /// Plays the role of patrolDistance when Teleport picks a target in chase mode.
    /// </summary>
    public float chargeDistance = 5;

    public bool shootOnTeleport = true;
    public bool shootNormally;
    public GameObject regularProjectile;
    /// <summary>
    /// Shots per second, because Reload waits 1 / fireRate; for example, 0.5 gives a 2 s gap.
    /// </summary>
    public float fireRate = 0.5f;

    [Header("Enemy Settings")]
    public float moveForce = 1f;

    public float maxVelocity = 5;
    public float fireDistance = 4;
    public float patrolDistance = 4;
    /// <summary>
    /// Teleports per second, because RefreshTeleport waits 1 / teleportRate; for example, 1 gives a
    /// 1 s cooldown.
    /// </summary>
    public float teleportRate = 1;
    public float lookSpeed = 8;

    public GameObject teleportProjectile;
    [HideInInspector] public List<Transform> firePoints = new List<Transform>();

    /// <summary>
    /// Read once, in Start, for the InvokeRepeating interval, so changing it later does not change
    /// the phase timing.
    /// </summary>
    public float stateDuration = 15;
    /// <summary>
    /// How long switchingStates blocks teleports and regular shots after each phase change.
    /// </summary>
    public float stateSwitchTime = 0.5f;

    [Header("Sound Setup")]
    public AudioSource shootSound;

    public AudioSource teleportSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos;
    public GameObject shootEffect;
    public TrailRenderer[] trailRenderers;
    /// <summary>
    /// Restored by ResetTrail 0.1 s after each teleport; Teleport sets trail time to 0 first so no
    /// trail spans the jump.
    /// </summary>
    public float ogTrailTime = 0.4f;
    public ParticleSystem teleportIn;
    public ParticleSystem teleportOut;
    public ParticleSystem stateSwitchEffect;

    public Animator shieldAnimator;
    public SpriteRenderer[] spriteRenderers;


    [Header("Fix a graphic?")]
    public GameObject graphics; //FIXES FREEZEFRAME ROTATION

    /// <summary>
    /// Found by name in Start and checked for null before each use.
    /// </summary>
    private GameObject player;
    private bool teleporting;
    /// <summary>
    /// Set by FixedUpdate and RefreshTeleport, and acted on by HandleTp every 0.05 s.
    /// </summary>
    private bool readyToTp;

    /// <summary>
    /// Both start true so nothing fires until WaitToAttack clears them.
    /// </summary>
    private bool refreshing = true;
    private bool reloading = true;
    private bool switchingStates;

    private int xSign;
    private int ySign;
    private Vector3 lastPlayerPos;

    /// <summary>
    /// 999 marks that no phase has been chosen yet; ChooseState treats it the same as 2.
    /// </summary>
    private int currentStateIndex = 999;
    /// <summary>
    /// 0 pushes to the local right and 1 to the local left when the forward ray hits a wall.
    /// </summary>
    private int avoidDir;
    /// <summary>
    /// Locks avoidDir for 4 s after ChoseDir picks it.
    /// </summary>
    private bool dirChosen;

    /// <summary>
    /// Both masks are built in Start by inverting a set of layer bits, so their raycasts hit every
    /// layer except the listed ones.
    /// </summary>
    private int layerMask;
    private int playerCheckLayerMask;

    /// <summary>
    /// Keeps its last value when the player is gone, so aiming and distance checks use the last
    /// known position.
    /// </summary>
    Vector3 playerPos;
    private RaycastHit2D rayHit;
    private RaycastHit2D playerCheck;
    private bool lineOfSight;

    private void Start() {
        //Setup
        layerMask = (1 << 14) | (1 << 16) | (1 << 21) | (1 << 23) | (1 << 24);

        layerMask = ~layerMask;

        playerCheckLayerMask = (1 << 9) | (1 << 10) | (1 << 11) | (1 << 12) | (1 << 14) | (1 << 15) | (1 << 16) |
                               (1 << 18) | (1 << 19) | (1 << 20) | (1 << 21) | (1 << 22) | (1 << 23) | (1 << 24);

        playerCheckLayerMask = ~playerCheckLayerMask;

        player = GameObject.Find("Player");

        if (graphics != null) {
            // Rotational Warping Fix
            InvokeRepeating("FixRotation", 0f, 1 / 120f);
        }

        // CastRays must refresh rayHit and lineOfSight before FixedUpdate and HandleTp can act on
        // them.
        InvokeRepeating("CastRays", 0f, 0.05f);
        InvokeRepeating("HandleTp", 0f, 0.05f);

        // The first ChooseState call starts from index 999 and sets DEFAULT again. Each later call
        // moves to the next phase.
        InvokeRepeating("ChooseState", 0f, stateDuration);

        //Choose Phase
        UpdateState();

        //Boss Fight Management
        if (FindObjectOfType<WaveSpawner>().bossFight) {
            // A second boss turns itself into enemyToReplace, so only one boss fight runs at a
            // time.
            Instantiate(enemyToReplace, transform.position, Quaternion.identity);
            Destroy(gameObject);
        } else {
            FindObjectOfType<WaveSpawner>().bossFight = true;
        }

        StartCoroutine(WaitToAttack());
    }

    IEnumerator WaitToAttack() {
        // Delay before the first shot and teleport, taken from the EnemyControl settings.
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
        reloading = false;
        refreshing = false;
    }


    /// <summary>
    /// Cycles DEFAULT, CHARGE, NORMALSHOT, DEFAULT. With stateDuration 15, the phases change at 0,
    /// 15, 30 and 45 s.
    /// </summary>
    private void ChooseState() {
        if (currentStateIndex == 999 || currentStateIndex == 2) {
            attackState = AttackState.DEFAULT;
            currentStateIndex = 0;
        } else if (currentStateIndex == 0) {
            attackState = AttackState.CHARGE;
            currentStateIndex = 1;
        } else if (currentStateIndex == 1) {
            attackState = AttackState.NORMALSHOT;
            currentStateIndex = 2;
        }


        UpdateState();
    }

    /// <summary>
    /// Maps attackState to a bossStates index, copies that entry's settings, swaps the sprites and
    /// trails, and opens the stateSwitchTime window.
    /// </summary>
    private void UpdateState() {
        stateSwitchEffect.Play();

        switchingStates = true;
        int stateIndex = 0;

        if (attackState == AttackState.DEFAULT) {
            stateIndex = 0;
        } else if (attackState == AttackState.CHARGE) {
            stateIndex = 1;
        } else if (attackState == AttackState.NORMALSHOT) {
            stateIndex = 2;
        }

        shielded = bossStates[stateIndex].shielded;

        if (shielded) {
            shieldAnimator.SetBool("SHIELDED", true);
        } else {
            shieldAnimator.SetBool("SHIELDED", false);
        }

        chaseEnemy = bossStates[stateIndex].chaseEnemy;
        chargeDistance = bossStates[stateIndex].chargeDistance;
        shootOnTeleport = bossStates[stateIndex].shootOnTeleport;
        shootNormally = bossStates[stateIndex].shootNormally;
        regularProjectile = bossStates[stateIndex].regularProjectile;
        fireRate = bossStates[stateIndex].fireRate;
        moveForce = bossStates[stateIndex].moveForce;
        maxVelocity = bossStates[stateIndex].maxVelocity;
        fireDistance = bossStates[stateIndex].fireDistance;
        patrolDistance = bossStates[stateIndex].patrolDistance;
        lookSpeed = bossStates[stateIndex].lookSpeed;
        teleportProjectile = bossStates[stateIndex].teleportProjectile;
        teleportRate = bossStates[stateIndex].teleportRate;
        shootEffect = bossStates[stateIndex].shootEffect;
        // ToList creates a new list from the phase's fire points.
        firePoints = bossStates[stateIndex].firePoints.ToList();

        for (int i = 0; i < spriteRenderers.Length; i++) {
            spriteRenderers[i].sprite = bossStates[stateIndex].newSprite;
        }


        // Every trail is switched off first, so only the new phase's trail objects stay active.
        for (int i = 0; i < trailRenderers.Length; i++) {
            trailRenderers[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < bossStates[stateIndex].trailRenderers.Length; i++) {
            bossStates[stateIndex].trailRenderers[i].SetActive(true);
        }

        // Makes one partial turn toward the player, as FacePlayer only lerps one step.
        FacePlayer();
        StartCoroutine(StateSwitch());
    }

    IEnumerator StateSwitch() {
        yield return new WaitForSeconds(stateSwitchTime);
        switchingStates = false;
    }

    private void CastRays() {
        //Fires Rays from its detaction points and then triggers logic to see
        //if its time to teleport or not
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);

        if (player != null) {
            //Checks to see if there is direct line of sight to the player
            CheckLineOfSight();
        } else {
            // With no player, line of sight counts as clear, so distance checks alone decide the
            // actions.
            lineOfSight = true;
        }

        ChoseDir();
    }

    private void FixRotation() {
        // Resets the graphics child to zero world rotation at 120 Hz, whatever the body's rotation
        // is.
        graphics.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
    }

    private void CheckLineOfSight() {
        // Casts toward the player with no length limit. Only the first collider hit decides line
        // of sight.
        playerCheck = Physics2D.Raycast(rayPos.position, player.transform.position - rayPos.position,
            Mathf.Infinity, playerCheckLayerMask);

        // A ray that hits nothing, as when the player collider lies in a masked layer, gives no
        // line of sight.
        if (playerCheck && playerCheck.collider.CompareTag("Player")) {
            lineOfSight = true;
        } else {
            lineOfSight = false;
        }
    }


    private void HandleTp() {
        if (readyToTp) {
            Teleport();
        }
    }

    /// <summary>
    /// Turns local up toward the player: atan2 measures from +x, so 90 degrees are subtracted. With
    /// the player straight above, atan2 gives 90 and z becomes 0. Each call covers lookSpeed *
    /// deltaTime of the remaining turn; for example, 8 * 0.02 gives 16%.
    /// </summary>
    void FacePlayer() {
        if (player != null) {
            playerPos = player.transform.position;
        }

        Vector3 vectorToTarget = playerPos - transform.position;



        float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
        Quaternion q = Quaternion.Euler(0, 0, angle - 90);
        transform.rotation = Quaternion.Lerp(transform.rotation, q, lookSpeed * Time.deltaTime);
    }


    private void FixedUpdate() {
        if (player != null) {
            playerPos = player.transform.position;
        }

        Vector3 vectorToTarget = playerPos - transform.position;

        // In chase mode the heading changes only through FacePlayer after a teleport.
        if (!chaseEnemy) {
            float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
            Quaternion q = Quaternion.Euler(0, 0, angle - 90);
            transform.rotation = Quaternion.Lerp(transform.rotation, q, lookSpeed * Time.deltaTime);
        }


        //Teleports when line of sight
        if (vectorToTarget.magnitude <= fireDistance && !chaseEnemy) {
            // Within fireDistance, teleporting needs an ended cooldown, a clear line of sight and
            // no phase switch in progress.
            if (!refreshing && lineOfSight && !switchingStates) {
                readyToTp = true;
            } else {
                readyToTp = false;
            }

            if (shootNormally) {
                //Shoot at the player all the time
                if (!reloading && lineOfSight && !switchingStates) {
                    StartCoroutine(Reload());
                    ShootPlayer(regularProjectile);
                }
            }
        } else if (chaseEnemy) {
            // Chase mode ignores distance and line of sight, and only never-cleared cooldown and
            // switch flags hold it back.
            if (!refreshing && !switchingStates) {
                readyToTp = true;
            }
        }

        // Inside patrolDistance with line of sight, it backs off at a third of moveForce; for
        // example, moveForce 3 gives a 1 N backward push. Otherwise it pushes forward.
        if (vectorToTarget.magnitude <= patrolDistance && lineOfSight && !chaseEnemy) {
            rb.AddRelativeForce(Vector2.up * -moveForce / 3, ForceMode2D.Force);
        } else {
            rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);
        }


        //oves left or right if the block infornt of it is wall
        if (rayHit && !rayHit.collider.CompareTag("Player")) {
            // Each sidestep also pushes backward by moveForce, away from the wall.
            if (avoidDir == 0) {
                rb.AddRelativeForce(new Vector2(moveForce, -moveForce), ForceMode2D.Force);
            } else {
                rb.AddRelativeForce(new Vector2(-moveForce, -moveForce), ForceMode2D.Force);
            }
        }


        // Caps speed after all forces are added; the direction is kept.
        if (rb.velocity.magnitude > maxVelocity) {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
    }

    private void Teleport() {
        if (!teleporting) {
            // xSign and ySign are each set to +1 or -1 at random, which picks the quadrant around the
            // player.
            int xSignRoll = Random.Range(0, 2);
            int ySignRoll = Random.Range(0, 2);

            switch (xSignRoll) {
                case 0:
                    xSign = 1;
                    break;

                case 1:
                    xSign = -1;
                    break;
            }

            switch (ySignRoll) {
                case 0:
                    ySign = 1;
                    break;

                case 1:
                    ySign = -1;
                    break;
            }

            if (player != null) {
                lastPlayerPos = player.transform.position;
            }

            Vector3 teleportTo;

            if (!chaseEnemy) {
                // x is offset 0.5 to 1 times the distance on the chosen side, and y is offset -0.5
                // to 1 times it, so y can land on either side. For example, with patrolDistance 4,
                // xSign -1 and roll 0.75, x becomes x - 3.
                teleportTo = new Vector3(
                    lastPlayerPos.x + Random.Range(0.5f, 1f) * patrolDistance * xSign,
                    lastPlayerPos.y + Random.Range(-.5f, 1f) * patrolDistance * ySign,
                    0);
            } else {
                teleportTo = new Vector3(
                    lastPlayerPos.x + Random.Range(0.5f, 1f) * chargeDistance * xSign,
                    lastPlayerPos.y + Random.Range(-.5f, 1f) * chargeDistance * ySign,
                    0);
            }

            // A blocked spot changes nothing, so readyToTp stays set and HandleTp retries with a
            // new random spot 0.05 s later.
            if (CheckIfCanTeleport(teleportTo)) {
                readyToTp = false;
                teleporting = true;

                if (shootOnTeleport) {
                    // The teleport shot leaves from the old position, before the move.
                    ShootPlayer(teleportProjectile);
                }

                for (int i = 0; i < trailRenderers.Length; i++) {
                    trailRenderers[i].time = 0f;
                }

                teleportSound.Play();
                Instantiate(teleportIn, transform.position, Quaternion.identity);
                transform.position = teleportTo;
                Instantiate(teleportOut, transform.position, Quaternion.identity);
                StartCoroutine(ResetTrail());
                StartCoroutine(RefreshTeleport());

                if (chaseEnemy) {
                    // Clears the momentum so the charge restarts from rest, facing the player.
                    rb.velocity = new Vector3(0, 0, 0);
                    FacePlayer();
                }
            }
        }
    }

    IEnumerator ResetTrail() {
        yield return new WaitForSeconds(0.1f);

        for (int i = 0; i < trailRenderers.Length; i++) {
            trailRenderers[i].time = ogTrailTime;
        }
    }

    private bool CheckIfCanTeleport(Vector3 location) {
        // Any collider within 0.5 units of the target blocks the teleport.
        Collider2D[] results = Physics2D.OverlapCircleAll(location, 0.5f);

        if (results.Length >= 1) {
            return false;
        }

        return true;
    }

    private void ShootPlayer(GameObject projectile) {
        shootSound.Play();

        for (int i = 0; i < firePoints.Count; i++) {
            // Effects spawn 0.1 units behind on z, and projectiles take each fire point's
            // rotation.
            Instantiate(shootEffect, firePoints[i].position + new Vector3(0, 0, 0.1f), Quaternion.identity);
            Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);

            // During a phase switch only the first fire point shoots.
            if (switchingStates) {
                break;
            }
        }
    }

    IEnumerator RefreshTeleport() {
        refreshing = true;
        yield return new WaitForSeconds(1 / teleportRate);
        refreshing = false;
        teleporting = false;
        // The next HandleTp tick teleports unless FixedUpdate clears readyToTp first. It does that
        // only when the player is inside fireDistance, outside chase mode, and a gating check
        // fails.
        readyToTp = true;
    }

    IEnumerator Reload() {
        reloading = true;
        yield return new WaitForSeconds(1 / fireRate);
        reloading = false;
    }

    /// <summary>
    /// The side whose ray goes farther before hitting wins. A ray that hits nothing goes farthest,
    /// and on a tie the previous direction stays.
    /// </summary>
    private void ChoseDir() {
        // Picks a fresh avoidDir only when the 4 s lock from CheckIfDirWorks has run out.
        if (!dirChosen) {
            RaycastHit2D hitRight = Physics2D.Raycast(rayPos.position, rayPos.right,
                Mathf.Infinity, layerMask);

            RaycastHit2D hitLeft = Physics2D.Raycast(rayPos.position, -rayPos.right,
                Mathf.Infinity, layerMask);

            // A ray that hits nothing has all the room there is, not distance 0.
            if (!hitRight) hitRight.distance = Mathf.Infinity;
            if (!hitLeft) hitLeft.distance = Mathf.Infinity;

            if (hitRight.distance > hitLeft.distance) {
                avoidDir = 0;
            }

            if (hitLeft.distance > hitRight.distance) {
                avoidDir = 1;
            }

            if (!dirChosen) {
                StartCoroutine(CheckIfDirWorks());
            }
        }
    }

    IEnumerator CheckIfDirWorks() {
        dirChosen = true;
        yield return new WaitForSeconds(4f);
        dirChosen = false;
    }

    /// <summary>
    /// The value order matches the bossStates indices used in UpdateState.
    /// </summary>
    private enum AttackState {
        DEFAULT,
        CHARGE,
        NORMALSHOT
    }
}
