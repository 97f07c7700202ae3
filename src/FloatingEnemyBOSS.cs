/*
 * Drives a second boss type that always pushes toward the player and alternates between a default
 * and a blade state every stateDuration seconds. Start sets up repeating timers that keep the
 * graphics child unrotated, refresh the forward obstacle ray and sidestep direction, pulse the
 * blade speed and advance the state. UpdateState copies the current entry of bossStates into the
 * rotator speed, shield animator flag, blade flag and movement fields. FixedUpdate then steers,
 * avoids obstacles and caps speed from those fields each physics step. Only one boss is kept per
 * wave; a later one swaps itself for enemyToReplace.
 */
using UnityEngine;
using System.Collections;

public class FloatingEnemyBOSS : MonoBehaviour {
    /// <summary>
    /// DEFAULT and BLADE match indices 0 and 1 of bossStates, so that array needs at least two
    /// entries.
    /// </summary>
    private enum AttackState { DEFAULT, BLADE}
    private AttackState attackState;
    private bool switchingStates;


    [Header("Unique Boss Settings")]
    public FloatingBossState[] bossStates;
    public GameObject enemyToReplace;



    [Header("Special Attributes")]
    public bool shielded;
    public bool blade;

    [Header("Unity Setup")]
    public Rigidbody2D rb;

    public Transform rayPos;
    public GameObject graphics;
    public SpriteRenderer[] spriteRenderers;
    public ParticleSystem stateSwitchEffect;
    public Animator shieldAnimator;
    public Rotator graphicRotator;


    [Header("Enemy Settings")]
    public float moveForce = 1.0f;

    public float maxVelocity = 5.0f;

    public float lookSpeed = 8f;

    /// <summary>
    /// When false, ChoseDir picks the sidestep direction at random instead of casting side rays.
    /// </summary>
    public bool smartMovement = true;

    public float stateDuration = 15f;

    public float stateSwitchTime = 0.5f;





    private GameObject player;
    private int avoidDir;
    private bool dirChosen;
    private int layerMask;
    private Vector3 playerPos;
    private RaycastHit2D rayHit;
    /// <summary>
    /// 999 means no state has been chosen yet, and the first ChooseState run picks DEFAULT.
    /// </summary>
    private int currentStateIndex = 999;



    private void Start() {

        layerMask = 27344896;
        layerMask = ~layerMask;

        player = GameObject.Find("Player");
       

        // Runs about 120 times a second so the graphics child keeps a world rotation of zero while
        // the body turns toward the player.
        InvokeRepeating("FixRotation", 0f, 0.008333f);
        InvokeRepeating("CastRays", 0f, 0.05f);
        // Every 2 s a blade state raises the cap to 8 for 1 s, then drops it to 4.
        InvokeRepeating("BladeTime", 0f, 2f);
        // The interval is read only here; UpdateState below applies DEFAULT at once because
        // attackState starts there.
        InvokeRepeating("ChooseState", 0f, stateDuration);
        UpdateState();

        //if a boss already spawned in this wave, this boss is replaced
        //by a normal enemy and destroys itself
        if (FindObjectOfType<WaveSpawner>().bossFight) {
            Instantiate(enemyToReplace, transform.position, Quaternion.identity);
            Destroy(gameObject);
        } else {
            FindObjectOfType<WaveSpawner>().bossFight = true;
        }
    }

    private void ChooseState () {
        if (currentStateIndex == 999 || currentStateIndex == 1) {
            attackState = AttackState.DEFAULT;
            currentStateIndex = 0;
        } else if (currentStateIndex == 0) {
            attackState = AttackState.BLADE;
            currentStateIndex = 1;
        }

        UpdateState();
    }

    /// <summary>
    /// Overwrites the state fields from the current entry, so the Inspector values of moveForce,
    /// maxVelocity and lookSpeed only last until the first call.
    /// </summary>
    private void UpdateState () {
        stateSwitchEffect.Play();
        switchingStates = true;

        int index = 0;
        if (attackState == AttackState.DEFAULT) {
            index = 0;
        } else if (attackState == AttackState.BLADE) {
            index = 1;
        }

        graphicRotator.speed = bossStates[index].rotatorSpeed;

        shielded = bossStates[index].shielded;

        if (shielded) {
            shieldAnimator.SetBool("SHIELDED", true);
        } else {
            shieldAnimator.SetBool("SHIELDED", false);
        }

        blade = bossStates[index].blade;



        moveForce = bossStates[index].moveForce;
        maxVelocity = bossStates[index].maxVelocity;
        lookSpeed = bossStates[index].lookSpeed;


        for (int i = 0; i < spriteRenderers.Length; i++) {
            spriteRenderers[i].sprite = bossStates[index].newSprite;
        }

        StartCoroutine(StateSwitch());
    }

        IEnumerator StateSwitch() {
            yield return new WaitForSeconds(stateSwitchTime);
            switchingStates = false;
    }


    private void CastRays () {

        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);
      
        ChoseDir();
    }

    private void FixRotation () {
        graphics.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
    }

    private void BladeTime () {
        if (blade) {
            StartCoroutine(BladeRefresh());
        }
    }

    IEnumerator BladeRefresh() {
        // This overrides the cap from UpdateState, so in the blade state the cap alternates
        // between 8 and 4 rather than staying at the state's maxVelocity.
        maxVelocity = 8f;
        yield return new WaitForSeconds(1f);
        // A switch to the default state meanwhile keeps that state's cap.
        if (blade) {
            maxVelocity = 4f;
        }
    }


    private void FixedUpdate () {



        if (player != null) {
            playerPos = player.transform.position;
        }
       
        Vector3 dir = playerPos - transform.position;
        float rotZ = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        Quaternion rot = Quaternion.Euler(0f, 0f, rotZ - 90);
        // Local up is turned to face the player, eased by lookSpeed each step, the same way as in
        // the charging boss.
        transform.rotation = Quaternion.Lerp(transform.rotation, rot, lookSpeed * Time.deltaTime);

        // There is no distance check, so the boss always pushes forward with full moveForce.
        rb.AddRelativeForce(Vector2.up * moveForce);


        // There is no ghost state here, so any non-player hit ahead triggers the sidestep, with
        // avoidDir 0 pushing right and 1 pushing left.
        if (rayHit) {
            if (rayHit.collider.tag != "Player") {
                if (avoidDir == 0) {
                    rb.AddRelativeForce(new Vector2(moveForce, -moveForce));
                } else {
                    rb.AddRelativeForce(new Vector2(-moveForce, -moveForce));
                }
            }
        }




        // The clamp comes after all forces and uses either the state's cap or the blade pulse cap.
        if (rb.velocity.magnitude > maxVelocity) {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
    }

 


    private void ChoseDir () {

        if (!dirChosen) {

            if (smartMovement) {

                RaycastHit2D hitRight = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
                RaycastHit2D hitLeft = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);

                // A ray that hits nothing has all the room there is, not distance 0.
                if (!hitRight) hitRight.distance = Mathf.Infinity;
                if (!hitLeft) hitLeft.distance = Mathf.Infinity;

                if (hitRight.distance > hitLeft.distance) {
                    avoidDir = 0;
                }

                if (hitLeft.distance > hitRight.distance) {
                    avoidDir = 1;

                }
                }
            else if (Random.Range(1, 3) == 1) {
                avoidDir = 0;
            } else {
                avoidDir = 1;
            }

            if (!dirChosen) {
                StartCoroutine(CheckIfDirWorks());
            }
        }
    }

    /// <summary>
    /// Locks the chosen direction for four seconds before ChoseDir may pick again.
    /// </summary>
    IEnumerator CheckIfDirWorks() {
        dirChosen = true;
        yield return new WaitForSeconds(4f);
        dirChosen = false;
    }
}
