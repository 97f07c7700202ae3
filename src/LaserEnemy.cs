/*
 * Drives a 2D enemy that turns toward a target, closes to a set range and fires a timed laser beam
 * from one or two fire points. Start sets the raycast masks and schedules the repeating jobs:
 * CastRays every 0.05 s refreshes the obstacle ray, line of sight and steering side, and menu
 * enemies also get RandomizeTarget. FixedUpdate reads those cached results each physics step to
 * rotate, fire, redraw the beam, deal damage, move, steer and fade the beam lines. The reloading,
 * shooting and stunSet flags are shared between FixedUpdate and the Reload, LaserTime and
 * WaitToAttack coroutines, which flip them after delays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LaserEnemy : MonoBehaviour
{
    //Enemy variables
    [Header("Enemy Settings")]
    public float moveForce = 1f;
    /// <summary>
    /// Speed cap applied at the end of each FixedUpdate; while stunned the cap is half this value,
    /// so 5 becomes 2.5.
    /// </summary>
    public float maxVelocity = 5f;
    public float fireDistance = 4f; //The distance the enemy has to be away from the player for it to start shooting. If the enemy is farther away than this, it will not shoot.
    public float patrolDistance = 4;//Distance at which the enemy stops coming closer to the player.
    /// <summary>
    /// Length of the drawn beam; the hit raycast is 0.218 shorter, so something in that last
    /// stretch is drawn as reached but takes no damage.
    /// </summary>
    public float laserRange = 1f;
    /// <summary>
    /// Used twice: Reload waits 1 / fireRate seconds, and the charge glows gain fireRate alpha per
    /// second, so both take the same time. With 0.1, the reload and a full glow from zero both take
    /// 10 seconds. It must be above zero for the reload to end.
    /// </summary>
    public float fireRate = 0.1f;
    /// <summary>
    /// Seconds a beam stays on before LaserTime shuts it off.
    /// </summary>
    public float laserTime = 1;
    /// <summary>
    /// Rotation lerp factor per physics step; LaserTime lowers it to 0.2 while the beam fires and
    /// restores it afterward.
    /// </summary>
    public float lookSpeed = 8f;
    public float laserWidthMultiplier = 1f;

    /// <summary>
    /// Starts true so WaitToAttack can hold off the first shot until
    /// enemyControl.timeBeforeAttacking has passed.
    /// </summary>
    private bool reloading = true;

    [Header("Main Menu Settings")]
    public bool mainMenuEnemy;

    /// <summary>
    /// Random interval, from 1 to 3 seconds, at which a menu enemy picks a new point to move
    /// toward.
    /// </summary>
    private float targetUpdateRate;

    //Fire setup
    public Transform[] firePoints;          //The Empty object that dictates where the fire/shoot point is.

    [Header("Sound Setup")]
    public AudioSource shootSound;          //Audiosource for when shooting if true.
    public AudioSource laserSound;

    //Object Setup
    [Header("Unity Setup")]
    public Rigidbody2D rb;                  //Enemy rigidbody

    public EnemyControl enemyControl;       //General script containing general Enemy variables

    public Transform rayPos;

    public GameObject shootEffect;

    public GameObject hitEffect;

    public LineRenderer lineRenderer1;

    public LineRenderer lineRenderer2;

    public SpriteRenderer chargeGlow1;

    public SpriteRenderer chargeGlow2;

    public TrailRenderer[] trails;

    //Object used to fix a graphic
    [Header("Fix a graphic?")]
    public GameObject graphics;             //Only used in "fix a graphic?" below.

    //Hide in inspector variables
    [HideInInspector] public GameObject HE;

    /// <summary>
    /// HE, HE2, SE and SE2 hold the spawned hit and shoot effects for the first and second fire
    /// point. The second pair exists only when there are two fire points, which is why cleanup
    /// checks HE2 for null.
    /// </summary>
    [HideInInspector] public GameObject HE2;

    [HideInInspector] public GameObject SE;

    [HideInInspector] public GameObject SE2;

    //Typical private variables

    private GameObject player;

    /// <summary>
    /// True from ShootPlayer until LaserTime ends the beam or a stun cuts it; while true,
    /// FixedUpdate recasts and redraws the beam each step.
    /// </summary>
    private bool shooting = false;

    private int avoidDir;                //Side to steer to around an obstacle ahead

    /// <summary>
    /// While true, ChoseDir keeps the current avoidDir; CheckIfDirWorks holds it for 4 seconds.
    /// </summary>
    private bool dirChosen;

    /// <summary>
    /// The three masks are built once in Start and stay fixed afterward.
    /// </summary>
    private int layerMask;

    private int laserHitMask;

    private int playerCheckLayerMask;

    /// <summary>
    /// Last known player position; when the player object is gone, a non-menu enemy keeps aiming at
    /// it.
    /// </summary>
    private Vector3 playerPos;

    private RaycastHit2D rayHit;

    private RaycastHit2D playerCheck;

    /// <summary>
    /// Refreshed by CastRays; both firing and backing off need it true.
    /// </summary>
    private bool lineOfSight;

    //Main Menu Randomizer

    private Vector3 targetPos;

    /// <summary>
    /// Edge flag so the stun start and stun end blocks in FixedUpdate each run once per stun
    /// instead of every step.
    /// </summary>
    private bool stunSet;

    /// <summary>
    /// Look speed saved by LaserTime before it slows turning, so it can be put back when the beam
    /// ends.
    /// </summary>
    private float ogLookSpeed;

    /// <summary>
    /// The enemy only finds the player by object name, so a scene without an object named "Player"
    /// leaves player null and line of sight always true.
    /// </summary>
    void Start()
    {
        // The number is inverted, so the layers it lists are the ones the obstacle and side rays
        // ignore, and every other layer is hit.
        layerMask = 27344896;
        layerMask = ~layerMask;

        // Inverted the same way: the listed layers are the ones the laser passes through.
        laserHitMask = 12377600;
        laserHitMask = ~laserHitMask;

        // Inverted mask for the line-of-sight ray toward the player.
        playerCheckLayerMask = 33414656;
        playerCheckLayerMask = ~playerCheckLayerMask;

        //Repeat the FixRotation function to prevent a special character from being stuck on an over-rotation.
        if (graphics != null)
        {
            // Runs about 120 times a second so the graphic is reset right after each physics
            // rotation.
            InvokeRepeating("FixRotation", 0f, 0.008333f);
        }

        if (mainMenuEnemy)
        {
            // The interval is drawn once here and is the one InvokeRepeating keeps using.
            targetUpdateRate = Random.Range(1f, 3f);
            InvokeRepeating("RandomizeTarget", 0f, targetUpdateRate);
        }
        else
        {
            player = GameObject.Find("Player");
        }

        // Raycasts run at 20 per second instead of every physics step, so FixedUpdate works from
        // results up to 0.05 s old.
        InvokeRepeating("CastRays", 0f, 0.05f);

        // Clears reloading after the start delay; until then no shot can be fired.
        StartCoroutine(WaitToAttack());
    }

    IEnumerator WaitToAttack()
    {
        yield return new WaitForSeconds(enemyControl.timeBeforeAttacking);
        reloading = false;
    }

    void RandomizeTarget()
    {
        // Picks a point in x from -22 to 22 and y from -4.5 to 4.5, on the z = 0 plane.
        var targetPointX = Random.Range(-22f, 22f);

        var targetPointY = Random.Range(-4.5f, 4.5f);

        targetPos = new Vector3(targetPointX, targetPointY, 0);

        targetUpdateRate = Random.Range(1f, 3f);
    }

    /// <summary>
    /// Order matters: the obstacle ray and line of sight are stored before ChoseDir picks the side
    /// to steer to.
    /// </summary>
    void CastRays()
    {
        //Ray ahead for obstacles; enemies are left out of its mask.
        rayHit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);

        // Without a player there is nothing to block, so line of sight counts as clear and menu
        // enemies can still shoot and hold distance.
        if (player != null)
            CheckLineOfSight();
        else
            lineOfSight = true;

        ChoseDir();
    }

    void CheckLineOfSight()
    {
        // Unlimited range toward the player; only the first collider on the mask counts, so any
        // wall or object between them hides the player.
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

    /// <summary>
    /// Keeps the graphics object level in world space whatever the body's rotation.
    /// </summary>
    void FixRotation()
    {
        //"Graphics" variable shows parts of the enemy that will "overrotate" and then dictate this to rotate to 0.
        graphics.transform.rotation = Quaternion.Euler(0, 0, 0);
    }

    /// <summary>
    /// Runs every physics step, so Time.deltaTime here is the fixed step length.
    /// </summary>
    void FixedUpdate()
    {
        //If player is active in the scene, look at player. Otherwise do stuff asigned with being in the menu
        Vector3 direction = new Vector3();

        // Direction is a target offset, not a unit vector; its length is later compared with
        // fireDistance and patrolDistance.
        if (player != null)
        {
            playerPos = player.transform.position;
            direction = playerPos - transform.position;
        }
        else
        {
            // Menu enemies steer toward the random point; other enemies without a player fall back
            // to the last stored playerPos.
            if (mainMenuEnemy)
            {
                direction = targetPos - transform.position;
            }

            if (!mainMenuEnemy)
            {
                direction = playerPos - transform.position;
            }
        }

        //Rotational transform to look at player.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // The sprite's forward is its local up, so 90 is taken off the angle: a target straight
        // above gives angle 90 and a rotation of 0, pointing up at it.
        Quaternion rotation = Quaternion.Euler(0, 0, angle - 90);
        // Lerp eases toward the goal rotation; with lookSpeed 8 and a 0.02 s step it covers about
        // 16% of the remaining turn each step.
        transform.rotation = Quaternion.Lerp(transform.rotation, rotation, lookSpeed * Time.deltaTime);

        //Stuff done when the enemy is stunned.
        if (enemyControl.stunned && !stunSet)
        {
            // Stun start: stop trails, cut an active beam and empty the charge glows, all once.
            stunSet = true;

            
            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].emitting = false;

                
            }

            // The beam is ended here, since LaserTime skips its own cleanup while the enemy is
            // stunned.
            if (shooting)
            {
                lookSpeed = ogLookSpeed;
                laserSound.Stop();
                SE.GetComponent<FX>().Destroy();
                HE.GetComponent<FX>().Destroy();

                if (HE2 != null)
                {
                    SE2.GetComponent<FX>().Destroy();
                    HE2.GetComponent<FX>().Destroy();
                }

                shooting = false;
            }

            

            var mod = chargeGlow1.color;
            mod.a = 0;
            chargeGlow1.color = mod;
            if (chargeGlow2 != null)
            {
                var mod2 = chargeGlow2.color;
                mod2.a = 0;
                chargeGlow2.color = mod2;
            }

        }
        else if (!enemyControl.stunned && stunSet)
        {
            // Stun end: trails resume and a full reload runs before the next shot can fire.
            stunSet = false;

            for (int i = 0; i < trails.Length; i++)
            {
                trails[i].emitting = true;
            }

            StartCoroutine(Reload());
        }

        //What happens when the enemy is not stunned
        if (!enemyControl.stunned)
        {
            //If the enemy is close enough, shoot at the Player.
            if (direction.magnitude <= fireDistance && reloading == false && shooting == false && lineOfSight == true)
            {
                // LaserTime is started first so it saves lookSpeed and slows turning before
                // ShootPlayer sets shooting; reloading then blocks a second shot.
                StartCoroutine(LaserTime());
                ShootPlayer();
            }

            //Code for laser and laser effects
            if (shooting)
            {
               

                // The shoot effect is moved with the fire point each step; the 0.1 z offset
                // matches where ShootPlayer spawned it.
                SE.transform.position = firePoints[0].position + new Vector3(0, 0, 0.1f);

                // The beam is recast every step while it lasts, so it follows the enemy's turning
                // and can hit anything that moves into it.
                var rayHit1 = Physics2D.Raycast(firePoints[0].position, firePoints[0].up, laserRange - 0.218f, laserHitMask);

                if (rayHit1)
                {
                    lineRenderer1.SetPosition(0, firePoints[0].position);
                    lineRenderer1.SetPosition(1, rayHit1.point);

                    HE.transform.position = rayHit1.point;


                    // Each tag gets a different share of bulletDamage: the player takes it all, a
                    // barrel one sixtieth and a block two sixtieths, every step the beam touches
                    // them.
                    if (rayHit1.collider.CompareTag("Player"))
                    {
                        // TakeDamage is called on every physics step the beam touches the player;
                        // the player's immunity after each hit decides how many of them count.
                        rayHit1.collider.GetComponentInParent<PlayerController>().TakeDamage(enemyControl.bulletDamage);
                    }
                    else if (rayHit1.collider.CompareTag("Explosive Barrel"))
                    {
                        rayHit1.collider.GetComponent<ExplosiveBarrel>().TakeDamage(enemyControl.bulletDamage / 60);
                    }
                    else if (rayHit1.collider.CompareTag("Destroyable Block"))
                    {
                        rayHit1.collider.GetComponent<DestroyableBlock>().TakeDamage(enemyControl.bulletDamage / 60 * 2);
                    }

                }
                else
                {
                    lineRenderer1.SetPosition(0, firePoints[0].position);
                    lineRenderer1.SetPosition(1, firePoints[0].position + firePoints[0].up * laserRange);

                    HE.transform.position = firePoints[0].position + firePoints[0].up * laserRange;
                }

                // Width is set again each step because the fade code below shrinks it once the
                // beam stops.
                lineRenderer1.startWidth = 0.2f * laserWidthMultiplier;
                lineRenderer1.endWidth = 0.2f * laserWidthMultiplier;
                lineRenderer1.enabled = true;


                // The second beam repeats the first, for enemies with two fire points.
                if (firePoints.Length > 1)
                {
                    
                    SE2.transform.position = firePoints[1].position + new Vector3(0, 0, 0.1f);

                    var rayHit2 = Physics2D.Raycast(firePoints[1].position, firePoints[1].up, laserRange - 0.218f, laserHitMask);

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
                                rayHit2.collider.GetComponent<ExplosiveBarrel>().TakeDamage(enemyControl.bulletDamage / 60);
                            }
                            else if (rayHit2.collider.CompareTag("Destroyable Block"))
                            {
                                rayHit2.collider.GetComponent<DestroyableBlock>().TakeDamage(enemyControl.bulletDamage / 60 * 2);
                            }
                        }
                    }
                    else
                    {
                        lineRenderer2.SetPosition(0, firePoints[1].position);
                        lineRenderer2.SetPosition(1, firePoints[1].position + firePoints[1].up * laserRange);

                        HE2.transform.position = firePoints[1].position + firePoints[1].up * laserRange;
                    }

                    lineRenderer2.startWidth = 0.2f * laserWidthMultiplier;
                    lineRenderer2.endWidth = 0.2f * laserWidthMultiplier;
                    lineRenderer2.enabled = true;
                }
            }

            //Glow Charge colors
            if (chargeGlow1.color.a < 1f)
            {
                // The glow refills while not stunned; it is set to zero when a beam ends or a stun
                // starts.
                chargeGlow1.color += new Color(0, 0, 0, fireRate * Time.deltaTime);
            }

            if (firePoints.Length > 1)
            {
                if (chargeGlow2.color.a < 1f)
                {
                    chargeGlow2.color += new Color(0, 0, 0, fireRate * Time.deltaTime);
                }
            }
            //Enemy move to player section
            if (direction.magnitude <= patrolDistance && lineOfSight == true)
            {
                // Inside patrol range and with the player visible, it backs off at a third of
                // moveForce; otherwise it pushes forward along its facing.
                rb.AddRelativeForce(Vector2.up * -moveForce / 3f, ForceMode2D.Force);
            }
            else
            {
                rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);
            }

            //If an obstacle is ahead, steer around it
            {
                // Only obstacles that are not the player trigger steering, using the side ChoseDir
                // picked.
                if (rayHit && !rayHit.collider.CompareTag("Player"))
                {
                    if (avoidDir == 0)
                    {
                        // avoidDir 0 pushes right and backward in local space, avoidDir 1 pushes
                        // left and backward, both at moveForce.
                        rb.AddRelativeForce(new Vector2(moveForce, -moveForce), ForceMode2D.Force);
                    }
                    else
                    {
                        rb.AddRelativeForce(new Vector2(-moveForce, -moveForce), ForceMode2D.Force);
                    }
                }
            }
        }

        //Velocity limitation to not zoom too quickly
        if (rb.velocity.magnitude > (enemyControl.stunned ? maxVelocity / 2 : maxVelocity))
        {
            // ClampMagnitude keeps the direction and only cuts the speed down to the cap.
            if (enemyControl.stunned)
            {
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity / 2);
            }
            else
            {
                rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
            }
        }

        //Make Lines disappear
        if (lineRenderer1.enabled && !shooting)
        {
            // Once the beam is off, the line narrows by 0.75 per second; at 0.2 width with
            // multiplier 1 it is gone after about 0.27 s.
            if (lineRenderer1.startWidth > 0)
            {
                lineRenderer1.startWidth -= 0.75f * Time.deltaTime;
            }
            // The end width follows the start width so the line narrows evenly.
            if (lineRenderer1.endWidth != lineRenderer1.startWidth)
            {
                lineRenderer1.endWidth = lineRenderer1.startWidth;
            }
            // When the width drops below zero it is set to zero and the renderer is turned off,
            // which stops this block from running.
            if (lineRenderer1.startWidth < 0)
            {
                lineRenderer1.startWidth = 0f;
                lineRenderer1.enabled = false;
            }
        }

        // Same fade for the second line, only on enemies with two fire points.
        if (firePoints.Length > 1)
        {
            if (lineRenderer2.enabled && !shooting)
            {
                if (lineRenderer2.startWidth > 0)
                {
                    lineRenderer2.startWidth -= 0.75f * Time.deltaTime;
                }
                if (lineRenderer2.endWidth != lineRenderer2.startWidth)
                {
                    lineRenderer2.endWidth = lineRenderer2.startWidth;
                }
                if (lineRenderer2.startWidth < 0)
                {
                    lineRenderer2.startWidth = 0f;
                    lineRenderer2.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Lasts one beam: slows turning while firing, then after laserTime shuts the beam off unless a
    /// stun has already done so.
    /// </summary>
    IEnumerator LaserTime()
    {
        ogLookSpeed = lookSpeed;

        lookSpeed = 0.2f;

        yield return new WaitForSeconds(laserTime);

        // If a stun started during the beam, the stun branch of FixedUpdate has already handled
        // the cleanup.
        if (!enemyControl.stunned)
        {
            lookSpeed = ogLookSpeed;
            laserSound.Stop();
            SE.GetComponent<FX>().Destroy();
            HE.GetComponent<FX>().Destroy();
            if (HE2 != null)
            {
                SE2.GetComponent<FX>().Destroy();
                HE2.GetComponent<FX>().Destroy();
            }
            // Starts a new reload once the beam ends, so the next shot waits a further 1 /
            // fireRate seconds.
            StartCoroutine(Reload());
            shooting = false;

            var mod = chargeGlow1.color;
            mod.a = 0;
            chargeGlow1.color = mod;
            if (chargeGlow2 != null)
            {
                var mod2 = chargeGlow2.color;
                mod2.a = 0;
                chargeGlow2.color = mod2;
            }
        }
    }


    /// <summary>
    /// Spawns the sound and effects and sets the first beam endpoints; FixedUpdate then redraws the
    /// beam and deals all the damage.
    /// </summary>
    void ShootPlayer()
    {
        // Reload is started as the shot fires, so reloading is already true and FixedUpdate cannot
        // start a second beam in the next step.
        StartCoroutine(Reload());

        //Sound
        shootSound.Play();
        laserSound.Play();

        //FX:
        SE = Instantiate(shootEffect, firePoints[0].position + new Vector3(0, 0, 0.1f), Quaternion.identity);

        //Cast the laser beam
        var rayHit1 = Physics2D.Raycast(firePoints[0].position, firePoints[0].up, laserRange - 0.218f, laserHitMask);

        // The hit effect goes at the hit point, or at the beam end if nothing was hit within
        // range.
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


        // The second fire point gets its own shoot effect, ray and hit effect.
        if (firePoints.Length > 1)
        {
            SE2 = Instantiate(shootEffect, firePoints[1].position + new Vector3(0, 0, 0.1f), Quaternion.identity);

            var rayHit2 = Physics2D.Raycast(firePoints[1].position, firePoints[1].up, laserRange - 0.218f, laserHitMask);

            if (rayHit2)
            {
                lineRenderer2.SetPosition(0, firePoints[1].position);
                lineRenderer2.SetPosition(1, rayHit2.point);

                HE2 = Instantiate(hitEffect, rayHit2.point, Quaternion.identity);
            }
            else
            {
                lineRenderer2.SetPosition(0, firePoints[1].position);
                lineRenderer2.SetPosition(1, firePoints[1].position + transform.up * laserRange);

                HE2 = Instantiate(hitEffect, firePoints[1].position + transform.up * laserRange, Quaternion.identity);
            }
        }

        // Set last; from the next FixedUpdate on, the beam is updated each step.
        shooting = true;
    }

    /// <summary>
    /// Blocks firing for 1 / fireRate seconds; LaserTime, ShootPlayer and the stun end all start
    /// it.
    /// </summary>
    IEnumerator Reload()
    {
        reloading = true;

        //Seconds reload between each bullet
        yield return new WaitForSeconds(1 / fireRate);

        reloading = false;
    }

    /// <summary>
    /// CastRays calls this every 0.05 s, but it only picks a new side when no choice is being held.
    /// </summary>
    void ChoseDir()
    {
        if (!dirChosen)
        {
            //Decides which way to rotate around an obstacle

            var hitRight = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
            // Both side rays have unlimited range and use the obstacle mask.
            var hitLeft = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);

            // A ray that hits nothing has all the room there is, not distance 0.
            if (!hitRight) hitRight.distance = Mathf.Infinity;
            if (!hitLeft) hitLeft.distance = Mathf.Infinity;

            // The side with more room wins, with right giving avoidDir 0 and left giving 1. If the
            // distances are equal, including both infinite, avoidDir keeps its old value.
            if (hitRight.distance > hitLeft.distance)
            {
                avoidDir = 0;
            }

            if (hitLeft.distance > hitRight.distance)
            {
                avoidDir = 1;
            }

            // This is always reached with dirChosen false, so each new choice is held for 4
            // seconds.
            if (!dirChosen)
            {
                StartCoroutine(CheckIfDirWorks());
            }
        }
    }

    IEnumerator CheckIfDirWorks()
    {
        dirChosen = true;

        // While this runs, CastRays keeps updating the obstacle ray, but the steering side stays
        // fixed.
        yield return new WaitForSeconds(4f);

        dirChosen = false;
    }
}
