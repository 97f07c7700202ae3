/*
 * Drives a boss enemy that turns toward the player, cycles through three attack states on a timer,
 * and charges, shoots or drops mines when close. Start sets up repeating timers. CastRays
 * refreshes the forward obstacle ray, line of sight and sidestep direction every 0.05 s.
 * ChooseState advances the state every stateDuration seconds, and UpdateState copies that state's
 * settings from bossStates into the public fields. FixedUpdate reads those fields and the ray
 * results each physics step to steer, push and cap speed, and calls ChargePlayer, whose coroutines
 * hold the recharging flag and the raised speed cap for a set time. Only one boss is kept per
 * wave; a later one swaps itself for enemyToReplace.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ChargeEnemyBOSS : MonoBehaviour {
    /// <summary>
    /// The order DEFAULT, SHOOTCHARGE, MINEDROPPER matches indices 0, 1 and 2 of bossStates, so
    /// that array needs at least three entries.
    /// </summary>
    private enum AttackState { DEFAULT, SHOOTCHARGE, MINEDROPPER}
    private AttackState attackState;
    /// <summary>
    /// This is true for stateSwitchTime seconds after each state change, and FixedUpdate does not
    /// charge while it is set.
    /// </summary>
    private bool switchingStates;


    [Header("Unique Boss Settings")]
    public ChargeBossState[] bossStates;
    public GameObject enemyToReplace;

    #region boss state list

    [Header("Special Properties")]
    public bool disableCharge;
    public bool ghostEnemy;
    public bool shooting;
    private GameObject projectile;

    #endregion



    [Header("Shooting Settings")]
    [HideInInspector]
    public List <Transform> firePoints = new List<Transform>();
    public AudioSource shootSound;
    public GameObject shootEffect;
    public ParticleSystem[] boosters;

    [Header("Sound Setup")]
    public AudioSource chargeSound;


    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos;
    public ParticleSystem stateSwitchEffect;
    public SpriteRenderer[] spriteRenderers;
    

    [Header("Enemy Settings")]
    public float moveForce = 1.0f;

    public float maxVelocity = 5.0f;

    public float maxVelocityWhileCharge = 7f;

    public float chargeRate = 1.0f;

    public float chargeDistance = 4f;

    public float chargeDuration = 0.5f;

    public float patrolDistance = 4f;

    public float chargeForce = 50f;
    
    public float lookSpeed = 8f;

    public float stateDuration = 15f;

    public float stateSwitchTime = 0.5f;
    /// <summary>
    /// Holds the current state's normal speed cap, so ChargeDuration can restore it after a charge
    /// raises maxVelocity.
    /// </summary>
    private float ogMaxVelocity;

    private GameObject player;
    private int avoidDir;
    private bool dirChosen;
    /// <summary>
    /// Starts true so the boss cannot charge or shoot until WaitToAttack clears it.
    /// </summary>
    private bool recharging = true;
    private int rayHitLayerMask;

    private int playerCheckLayerMask;
    private Vector3 playerPos;
    private RaycastHit2D rayHit;
    private RaycastHit2D playerCheck;
    private bool lineOfSight;
    /// <summary>
    /// 999 means no state has been chosen yet, and ChooseState then picks index 0.
    /// </summary>
    private int currentStateIndex = 999;




    private void Start () {

        rayHitLayerMask = 27344896;
        // Both masks are inverted, so these rays hit every layer except the ones set in the
        // constant.
        rayHitLayerMask = ~rayHitLayerMask;

        playerCheckLayerMask = 33414656;
        playerCheckLayerMask = ~playerCheckLayerMask;



        // The player is found by name once. If it is missing or later destroyed, FixedUpdate keeps
        // steering toward the last stored playerPos, which starts at the origin.
        player = GameObject.Find("Player");

        // Ghost states skip the line-of-sight ray in CastRays and always count as having line of
        // sight, so they charge through walls.
        InvokeRepeating("CastRays", 0f, 0.05f);






        // The interval is read once here, so changing stateDuration later does not change the
        // cycle.
        InvokeRepeating("ChooseState", 0f, stateDuration);
        // Applies bossStates[0] at once, since attackState starts as DEFAULT; the first
        // ChooseState run also picks DEFAULT.
        UpdateState();

        //if a boss already spawned in this wave, this boss is replaced
        //by a normal enemy and destroys itself
        if (FindObjectOfType<WaveSpawner>().bossFight) {
            Instantiate(enemyToReplace, transform.position, Quaternion.identity);
            Destroy(gameObject);
        } else {
            FindObjectOfType<WaveSpawner>().bossFight = true;
        }

        StartCoroutine(WaitToAttack());
    }

            /// <summary>
            /// Clears recharging after the EnemyControl delay, and only then can ChargePlayer first
            /// run.
            /// </summary>
            IEnumerator WaitToAttack () {
                //disable firing and charging on spawn
                yield return new WaitForSeconds (enemyControl.timeBeforeAttacking);
                recharging = false;
    }


    /// <summary>
    /// Steps through the states in a fixed loop: 999 or 2 goes to DEFAULT (0), 0 to SHOOTCHARGE
    /// (1), and 1 to MINEDROPPER (2).
    /// </summary>
    private void ChooseState () {
        if (currentStateIndex == 999 || currentStateIndex == 2) {
            attackState = AttackState.DEFAULT;
            currentStateIndex = 0;
        } else if (currentStateIndex == 0) {
            attackState = AttackState.SHOOTCHARGE;
            currentStateIndex = 1;
        } else if (currentStateIndex == 1) {
            attackState = AttackState.MINEDROPPER;
            currentStateIndex = 2;
        }

        UpdateState();
    }

    /// <summary>
    /// Plays the switch effect, blocks charging, then overwrites the movement, charge and shooting
    /// settings with the entry for the current state, so Inspector values on those fields are only
    /// starting values.
    /// </summary>
    private void UpdateState () {
        stateSwitchEffect.Play();
        switchingStates = true;

        int index = 0;
        if (attackState == AttackState.DEFAULT) {
            index = 0;
        } else if (attackState == AttackState.SHOOTCHARGE) {
            index = 1;
        } else if (attackState == AttackState.MINEDROPPER) {
            index = 2;
        }

        //update booleans
        disableCharge = bossStates[index].disableCharge;
        ghostEnemy = bossStates[index].ghostEnemy;
        shooting = bossStates[index].shooting;

        // A state that does not shoot leaves projectile and firePoints as the last shooting state
        // set them.
        if (shooting) {
            projectile = bossStates[index].projectile;
            firePoints = bossStates[index].firePoints.ToList();
        }

        //update floats
        moveForce = bossStates[index].moveForce;
        maxVelocity = bossStates[index].maxVelocity;
        ogMaxVelocity = maxVelocity;
        maxVelocityWhileCharge = bossStates[index].maxVelocityWhileCharge;
        chargeDistance = bossStates[index].chargeDistance;
        patrolDistance = bossStates[index].patrolDistance;
        chargeRate = bossStates[index].chargeRate;
        chargeDuration = bossStates[index].chargeDuration;
        chargeForce = bossStates[index].chargeForce;
        lookSpeed = bossStates[index].lookSpeed;


        // Every renderer gets the state's single sprite.
        for (int i = 0; i < spriteRenderers.Length; i++) {
            spriteRenderers[i].sprite = bossStates[index].newSprite;
        }

        StartCoroutine(StateSwitch());
    }

        /// <summary>
        /// Each state change starts its own timer, and charging resumes stateSwitchTime seconds
        /// later.
        /// </summary>
        IEnumerator StateSwitch() {
            yield return new WaitForSeconds(stateSwitchTime);
            switchingStates = false;
        }


    private void CastRays () {

        // A short forward ray, 1.25 units along local up (the facing direction), which FixedUpdate
        // uses to sidestep obstacles.
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, rayHitLayerMask);

        if (player != null && !ghostEnemy) {
            CheckLineOfSight();
        } else {
            lineOfSight = true;
        }

        
        ChoseDir();
    }

    private void CheckLineOfSight () {

        // This ray toward the player has no length limit, and whatever it hits first counts, so
        // any collider in between on an included layer blocks sight.
        playerCheck = Physics2D.Raycast(rayPos.position, player.transform.position - rayPos.position, Mathf.Infinity, playerCheckLayerMask);

        // A ray that hits nothing gives no line of sight.
        if (playerCheck && playerCheck.collider.CompareTag("Player")) {
            lineOfSight = true;
        } else {
            lineOfSight = false;
        }
    }

    private void FixedUpdate () {

        if (player != null) {
            playerPos = player.transform.position;
        }
       
        Vector3 dir = playerPos - transform.position;
        float rotZ = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // Local up is the facing direction, so 90 degrees are taken off the angle. With the player
        // straight to the right, dir is (1, 0), Atan2 gives 0 and the target z rotation is -90,
        // which turns up to point right.
        Quaternion rot = Quaternion.Euler(0f, 0f, rotZ - 90);
        // In FixedUpdate Time.deltaTime is the fixed step, so with lookSpeed 8 and a 0.02 s step
        // the boss turns 16% of the remaining angle each step.
        transform.rotation = Quaternion.Lerp(transform.rotation, rot, lookSpeed * Time.deltaTime);

        // All four conditions must hold: in range, not waiting out the recharge, seeing the
        // player, and not in a state switch.
        if (dir.magnitude <= chargeDistance && !recharging && lineOfSight && !switchingStates) {
            ChargePlayer();
        }

        // Within patrolDistance and in sight, the boss backs off with a third of moveForce (a
        // moveForce of 1 gives about 0.33 backward). Otherwise it pushes forward at full force.
        if (dir.magnitude <= patrolDistance && lineOfSight) {
            rb.AddRelativeForce(Vector2.up * -moveForce / 3);            
        } else {
            rb.AddRelativeForce(Vector2.up * moveForce);           
        }




        // A forward ray hit on anything but the player adds a push backward and to the side.
        // avoidDir 0 pushes toward local right and 1 toward local left, the side ChoseDir found
        // more open. Ghost states skip this and move straight through.
        if (rayHit && !ghostEnemy) {
            if (rayHit.collider.tag != "Player") {
                if (avoidDir == 0) {
                    rb.AddRelativeForce(new Vector2(moveForce, -moveForce));
                } else {
                    rb.AddRelativeForce(new Vector2(-moveForce, -moveForce));
                }
            }
        }




        // The clamp comes last, so the cap applies to all forces added this step; during a charge
        // the cap is maxVelocityWhileCharge.
        if (rb.velocity.magnitude > maxVelocity) {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
    }


    private void ChargePlayer () {


        // The cooldown starts before the disableCharge check, so states that only shoot still fire
        // at most once per 1 / chargeRate seconds.
        StartCoroutine(RechargeBoost());


        if (shooting ) {
            ShootPlayer();
        }

        if (disableCharge) {
            return;
        }

        // The cap is raised before the impulse so the clamp in FixedUpdate does not cut the charge
        // back to the normal cap.
        maxVelocity = maxVelocityWhileCharge;
        StartCoroutine(ChargeDuration());


        rb.AddRelativeForce(Vector2.up * chargeForce, ForceMode2D.Impulse);
        chargeSound.Play();

        for (int i = 0; i < boosters.Length; i++) {
            boosters[i].Play();
        }
    }
   
    private void ShootPlayer () {
        shootSound.Play();

        // In DEFAULT with shooting on, only the sound plays.
        if (attackState == AttackState.SHOOTCHARGE) {
            // Every fire point spawns a projectile along its own rotation, and the effect is
            // placed 0.1 further along z.
            for (int i = 0; i < firePoints.Count; i++) {
                Instantiate(shootEffect, firePoints[i].position + new Vector3(0f, 0f, 0.1f), Quaternion.identity);

                GameObject newProjectile = Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);
                newProjectile.GetComponent<EnemyProjectile>().damage = enemyControl.bulletDamage;
            }

        } else if (attackState == AttackState.MINEDROPPER) {

            // Random.Range with ints excludes the upper bound, so one mine comes from fire points
            // 0 to 7 and one from 8 to 15.
            int randomNumber = Random.Range(0, 8);
            Instantiate(shootEffect, firePoints[randomNumber].position + new Vector3(0f, 0f, 0.1f), Quaternion.identity);

            GameObject newProjectile = Instantiate(projectile, firePoints[randomNumber].position, firePoints[randomNumber].rotation);
            newProjectile.GetComponent<EnemyProjectile>().damage = enemyControl.bulletDamage;

            randomNumber = Random.Range(8, 16);
            Instantiate(shootEffect, firePoints[randomNumber].position + new Vector3(0f, 0f, 0.1f), Quaternion.identity);

            newProjectile = Instantiate(projectile, firePoints[randomNumber].position, firePoints[randomNumber].rotation);
            newProjectile.GetComponent<EnemyProjectile>().damage = enemyControl.bulletDamage;
        }

    }

    IEnumerator RechargeBoost() {
        recharging = true;
        // For example, chargeRate 2 gives 0.5 s between attacks, while chargeRate 0 makes the wait
        // infinite, so recharging never clears.
        yield return new WaitForSeconds (1 / chargeRate);
        recharging = false;
    }

    IEnumerator ChargeDuration () {
        yield return new WaitForSeconds(chargeDuration);
        // Back to the current state's cap, which UpdateState stores.
        maxVelocity = ogMaxVelocity;
    }


    /// <summary>
    /// Picks avoidDir toward the side with more room, then holds that choice for four seconds
    /// through CheckIfDirWorks, so the boss does not flip sides on every 0.05 s ray tick.
    /// </summary>
    private void ChoseDir () {

        if (!dirChosen) {

            // When both distances are equal (for example, neither ray hits anything), avoidDir
            // keeps its previous value.
            RaycastHit2D hitRight = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, rayHitLayerMask);
            RaycastHit2D hitLeft = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, rayHitLayerMask);

            // A ray that hits nothing has all the room there is, not distance 0.
            if (!hitRight) hitRight.distance = Mathf.Infinity;
            if (!hitLeft) hitLeft.distance = Mathf.Infinity;

            // For example, a wall 2 units to the right and 5 to the left gives avoidDir 1,
            // steering left.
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
}
