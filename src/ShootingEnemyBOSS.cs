/*
 * Drives a boss enemy that cycles through three attack setups on a timer, copying each setup's
 * movement, firing and sprite values from bossStates into its own fields. Every 0.05 s CastRays
 * refreshes a short obstacle ray ahead, a line-of-sight ray toward the player and, when not
 * locked, a sideways avoidance side. FixedUpdate reads those cached results to turn toward the
 * player, advance or back off, steer around obstacles and fire. Firing sets reloading through
 * Reload, and a state change sets switchingStates for stateSwitchTime, which also stops volleys in
 * progress. If WaveSpawner.bossFight is already set at Start, this boss swaps itself for
 * enemyToReplace.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShootingEnemyBOSS : MonoBehaviour
{
    private AttackState attackState;
    private bool switchingStates;
    private enum AttackState
    {
        DEFAULT,
        BURSTSPREAD,
        SNIPER
    }
    [Header("Unique Boss Settings")]
    public ShootingBossState[] bossStates;
    public GameObject enemyToReplace;

    [Header("Type & Type Settings")]
    public bool burstFire;
    public int numberOfRounds = 3;
    public float burstRate = 6;
    [HideInInspector]
    public GameObject projectile;
    [Header("Sound Setup")]
    public AudioSource shootSound;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public EnemyControl enemyControl;
    public Transform rayPos;
    public GameObject shootEffect;
    public ParticleSystem stateSwitchEffect;
    public SpriteRenderer[] spriteRenderers;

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
    public float stateSwitchTime = .5f;
    
    private bool reloading = true;
    private RaycastHit2D playerCheck;
    private bool lineOfSight;
    private GameObject player;
    private int avoidDir;
    private bool dirChosen;
    private int layerMask;
    private int playerCheckLayerMask;
    private Vector3 playerPos;
    private RaycastHit2D rayHit;
    /// <summary>
    /// 999 marks that no state has been picked yet; ChooseState treats it like 2, so the first pick
    /// is DEFAULT at index 0.
    /// </summary>
    private int currentStateIndex = 999;
    

    // Start is called before the first frame update
    void Start()
    {
        layerMask = 27344896;
        // Inverting the constant makes the ray hit every layer except the ones set in it.
        layerMask = ~layerMask;

        playerCheckLayerMask = 33414656;
        playerCheckLayerMask = ~playerCheckLayerMask;

        player = GameObject.Find("Player");

        // The rays run on this timer rather than every physics step, so FixedUpdate reads results
        // up to 0.05 s old.
        InvokeRepeating("CastRays", 0, .05f);
        InvokeRepeating("ChooseState", 0, stateDuration);
        // attackState is still its default value, DEFAULT, here, so this applies bossStates[0]
        // right away.
        UpdateState();

        // Only one boss is kept per fight: a later one spawns enemyToReplace at its own position
        // and destroys itself, while the first one claims the fight by setting the flag.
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
        // reloading starts true, so nothing fires until this delay ends.
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
        reloading = false;
    }

    void ChooseState()  // Change attack state
    {
        // Cycles DEFAULT to BURSTSPREAD to SNIPER and back; for example, from index 2 the next
        // call sets DEFAULT and index 0.
        if (currentStateIndex == 999 || currentStateIndex == 2)
        {
            attackState = AttackState.DEFAULT;
            currentStateIndex = 0;
        }
        else if (currentStateIndex == 0)
        {
            attackState = AttackState.BURSTSPREAD;
            currentStateIndex = 1;
        }
        else if (currentStateIndex == 1)
        {
            attackState = AttackState.SNIPER;
            currentStateIndex = 2;
        }

        UpdateState();
    }

    void UpdateState()
    {
        stateSwitchEffect.Play();
        switchingStates = true;

        int index = 0;

        // Maps the enum to a bossStates slot, so the array needs at least three entries in
        // DEFAULT, BURSTSPREAD, SNIPER order.
        if(attackState == AttackState.DEFAULT)
        {
            index = 0;
        }
        else if(attackState == AttackState.BURSTSPREAD)
        {
            index = 1;
        }
        else if(attackState == AttackState.SNIPER)
        {
            index = 2;
        }
        burstFire = bossStates[index].burstFire;
        // Burst values are copied only for burst states; otherwise the previous numberOfRounds and
        // burstRate stay but go unused.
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

        // ToList builds a new list, so the state's own firePoints array is not shared with this
        // field.
        firePoints = bossStates[index].firePoints.ToList();
        for(int j = 0; j < spriteRenderers.Length; j++)
        {
            spriteRenderers[j].sprite = bossStates[index].newSprite;
        }

        StartCoroutine(StateSwitch());
    }

    IEnumerator StateSwitch()
    {
        yield return new WaitForSeconds(stateSwitchTime);
        switchingStates = false;
    }

    void CastRays()
    {
        // Short probe along the facing direction (rayPos.up) that FixedUpdate uses for obstacle
        // avoidance.
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);

        if(player != null)
        {
            CheckLineOfSight();
        }
        else
        {
            // With no player, distance to the last known playerPos alone decides moving and
            // firing.
            lineOfSight = true;
        }

        ChoseDir();
    }

    void CheckLineOfSight()
    {
        // The first collider on the unlimited-length ray toward the player must be tagged Player;
        // anything nearer blocks sight.
        playerCheck = Physics2D.Raycast(rayPos.position, player.transform.position - rayPos.position, Mathf.Infinity, playerCheckLayerMask);

        // A cast that hits nothing leaves collider null and gives no line of sight.
        if (playerCheck && playerCheck.collider.CompareTag("Player"))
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
        if(player != null)
        {
            // If the player is gone, playerPos keeps the last known position.
            playerPos = player.transform.position;
        }
        
        Vector3 lookDir = playerPos - transform.position;
        float rotationAngle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg;
        // The sprite faces along local up while Atan2 measures from +x, hence the 90 degree
        // offset; a player straight above gives 90, so rotation 0.
        Quaternion rot = Quaternion.Euler(0, 0, rotationAngle - 90);
        // Turns part of the remaining angle each step; at lookSpeed 8 and a 0.02 s step that is 16
        // percent.
        transform.rotation = Quaternion.Lerp(transform.rotation, rot, lookSpeed * Time.deltaTime);

        if (lookDir.magnitude <= fireDistance && !reloading && lineOfSight && !switchingStates)
        {
            ShootPlayer();
        }
        // Inside patrolDistance with sight it backs away at a third of moveForce; otherwise it
        // pushes forward at full force.
        if (lookDir.magnitude <= patrolDistance && lineOfSight)
        {
            rb.AddRelativeForce(Vector2.up * (-moveForce / 3), ForceMode2D.Force);
        }
        else
        {
            rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);
        }
        // A non-player obstacle ahead adds a backward push plus a sideways one, to local right
        // when avoidDir is 0 and to local left when it is 1.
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
            // ClampMagnitude keeps the direction and caps the speed at maxVelocity.
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
        }
    }
    void ShootPlayer()
    {
        // Reload starts first so reloading is set at once and the next FixedUpdate cannot call
        // ShootPlayer again.
        StartCoroutine(Reload());
        if (burstFire)
        {
            StartCoroutine(FireBurst());
        }
        else
        {
            shootSound.Play();
            for (int i = 0; i < firePoints.Count; i++)
            {
                if (switchingStates)
                {
                    break;
                }
                Instantiate(shootEffect, firePoints[i].position + new Vector3(0, 0, .1f), Quaternion.identity);
                Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);
            }
        }
    }

    IEnumerator FireBurst()
    {
        // Rounds are spaced 1/burstRate seconds apart; with 3 rounds at burstRate 6, the gaps are
        // about 0.17 s.
        for (int round = 0; round < numberOfRounds; round++)
        {
            shootSound.Play();
            for (int i = 0; i < firePoints.Count; i++)
            {
                if (switchingStates)
                {
                    break;
                }
                Instantiate(shootEffect, firePoints[i].position + new Vector3(0, 0, .1f), Quaternion.identity);
                Instantiate(projectile, firePoints[i].position, firePoints[i].rotation);
            }
            // Drops the remaining rounds once a state switch has begun.
            if(switchingStates)
            {
                yield break;
            }
            yield return new WaitForSeconds(1f / burstRate);
        }
    }
    IEnumerator Reload()
    {
        reloading = true;
        // fireRate is in shots per second: 1 gives a 1 s wait and 2 gives 0.5 s, read when the
        // reload starts.
        yield return new WaitForSeconds(1f / fireRate);
        reloading = false;
    }
    /// <summary>
    /// Picks the side with more open space; when both distances are equal, avoidDir keeps its
    /// previous value.
    /// </summary>
    void ChoseDir()
    {
        if (dirChosen == false)
        {
            RaycastHit2D rightCheck = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
            RaycastHit2D leftCheck = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);

            // A ray that hits nothing has all the room there is, not distance 0.
            if (!rightCheck) rightCheck.distance = Mathf.Infinity;
            if (!leftCheck) leftCheck.distance = Mathf.Infinity;

            // For example, a wall 3 units right and nothing left makes the left distance infinite,
            // so avoidDir becomes 1.
            if (rightCheck.distance > leftCheck.distance)
            {
                avoidDir = 0;
            }
            if (leftCheck.distance > rightCheck.distance)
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
        // Locks the chosen side for 4 s so steering does not flip on every 0.05 s ray tick.
        dirChosen = true;
        yield return new WaitForSeconds(4);
        dirChosen = false;
    }
}
