/*
 * Drives the player ship: two on-screen joysticks move, aim and fire it, saved upgrades and
 * cosmetics are applied, and damage, immunity and death are handled. Start pulls stats, ship,
 * trail and weapon from SaveManager's state, then UpdateWeapon copies the chosen weapon into the
 * fields Shoot reads. Shoot is polled about 120 times per second, and a volley leaves only when
 * Update's shooting flag is set and Reload has cleared reloading. TakeDamage and Immunity share
 * canTakeDamage, and FixedUpdate calls Die once health reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Despite the name, this holds the delay in seconds between volleys. UpdateWeapon recomputes
    /// it and Reload waits it out.
    /// </summary>
    public float fireRate;
    public int gold;
    /// <summary>
    /// FixedUpdate caps it at 80 on every physics step.
    /// </summary>
    public float power;

    [Header("Player Attributes")]
    public float moveVelocity = 4f;
    public float health = 100f;
    public float immunityTime = 2.5f;
    /// <summary>
    /// False during the immunity window that TakeDamage opens and Immunity closes.
    /// </summary>
    private bool canTakeDamage = true;

    [Header("UI Elements")]
    public Joystick moveStick;
    public Joystick fireStick;
    public Image healthBar;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public Transform firePoint;
    public GameObject hitExplosionForce;
    public AudioSource shootSound;
    public AudioSource damageSound;
    public PlayerBodyControl body;
    public GameObject betweenWavesCollider;
    public GameObject playerHitEffect;
    public GameObject playerDeathEffect;
    public ParticleSystem enragedEffects;
    public AudioSource enragedSound;

    [Header("Player image")]
    public SpriteRenderer spriteRend;
    public SpriteRenderer bGSpriteRend;

    [Header("Player Glow")]
    public Light glow;

    [Header("Cosmetic Arrays")]
    public TrailSet[] trailSets;
    public PlayerShipSrites[] shipSprites;
    public Weapon[] weapons;

    [Header("Skill Tree References")]
    public GameObject[] shields;
    public GameObject[] drones;
    public GameObject playerMegaBlastForce;
    public GameObject playerMegaBlastHitEffect;

    [HideInInspector]
    public bool dead;

    private Vector2 movePos;
    private Vector2 firePos;
    /// <summary>
    /// Last aim or move direction taken from a stick, kept so the ship goes on facing that way once
    /// the sticks are released.
    /// </summary>
    private Vector2 lastLookPos;
    private bool waitForNextShot;
    private WaveSpawner waveSpawner;
    private GameOverMenu gameOverMenu;
    private bool randomiseFire;
    private CameraController camControl;
    [HideInInspector]
    public float maxHealth;
    private PlayerShipSrites currentShip;
    private Transform[] currentFirepoints;
    private GameObject currentProjectile;
    private AbilityManager abilityManager;
    [HideInInspector]
    public int localWeaponIndex;
    private bool shooting;
    private float enragedTime;
    private bool enraged;
    /// <summary>
    /// Hits absorbed since the last kill streak reset; used only while offensive skill 3 is
    /// unlocked.
    /// </summary>
    private int hitsTaken;
    /// <summary>
    /// Shoot sets this and Reload clears it; while it is true, every repeated Shoot call fires
    /// nothing.
    /// </summary>
    private bool reloading;

    [System.Serializable]
    public class Weapon
    {
        [Header("Weapon Settings")]
        public GameObject projectile;
        public float fireRate;
        public Transform[] firePoints;
        public bool randomiseFire;
        public AudioClip weaponSound;
    }

    [System.Serializable]
    public class TrailSet
    {
        public GameObject shipLayout;
        public GameObject[] trailSkins;
    }

    [System.Serializable]
    public class PlayerShipSrites
    {
        public Sprite[] shipSprites;

    }

    // Start is called before the first frame update
    void Start()
    {
        // A StageInfo must exist in the scene, since it is dereferenced at once.
        StageInfo stageInfo = FindObjectOfType<StageInfo>();

        if (stageInfo.isTutorialStage) 
        {
            //did this to avoid the tutorial mode from crashing due to no save registered.
            SaveManager.Instance.Load("tutorial");
            // Tutorial play gets a fixed loadout and neutral multipliers, saved and reloaded so
            // the rest of Start reads them like any other save.
            SaveManager.Instance.state.equipedWeaponFirstIndex = 0;
            SaveManager.Instance.state.equipedWeaponSecondIndex = 1;
            SaveManager.Instance.state.equipedWeaponThirdIndex = 2;
            SaveManager.Instance.state.equipedAbilityIndex = 0;
            SaveManager.Instance.state.xpEarned = 0;
            SaveManager.Instance.state.currentKillStreak = 0;
            SaveManager.Instance.state.xpMultiplier = 1;
            SaveManager.Instance.state.enemyDifficultyMult = 1;
            SaveManager.Instance.Save("tutorial");
            SaveManager.Instance.Load("tutorial");

            FindObjectOfType<PlayerHud>().TutorialHudUpdate();

        }

        // Shoot is called about every 8.3 ms, roughly 120 times per second; the real firing rate
        // comes from the reloading flag and fireRate.
        InvokeRepeating("Shoot", 0.0f, 0.0083f);
        camControl = FindObjectOfType<CameraController>();
        abilityManager = FindObjectOfType<AbilityManager>();
        waveSpawner = FindObjectOfType<WaveSpawner>();
        gameOverMenu = FindObjectOfType<GameOverMenu>();

        //Player attributtes adjust
        health = SaveManager.Instance.state.playerHealth;
        maxHealth = health;
        // Speed upgrades scale the inspector value: 4 with speedMult 1.5 gives 6.
        moveVelocity *= SaveManager.Instance.state.speedMult;

        //the following 3 loops will enable only the ship and trails chosen by the player
        for (int i = 0; i < body.colliders.Length; i++)
        {
            //activate the ship selected
            if(i != SaveManager.Instance.state.equipedShipIndex)
            {
                // These loops only disable entries other than the equipped index, so the chosen
                // ship's collider, layout and trail must already be enabled in the scene.
                body.colliders[i].enabled = false;
            }
        }
        for (int i = 0; i < trailSets.Length; i++)
        {
            //activate the ship selected´s trails
            if (i != SaveManager.Instance.state.equipedShipIndex)
            {
                trailSets[i].shipLayout.SetActive(false);
            }
        }
        for (int i = 0; i < trailSets[SaveManager.Instance.state.equipedShipIndex].trailSkins.Length; i++)
        {
            //activate the trails selected on the currently selected ship layout
            if(i != SaveManager.Instance.state.equipedTrailIndex)
            {
                trailSets[SaveManager.Instance.state.equipedShipIndex].trailSkins[i].SetActive(false);
            }
        }
        // currentShip must be set before UpdateWeapon reads its sprite array; abilityManager,
        // found above, is read there too.
        currentShip = shipSprites[SaveManager.Instance.state.equipedShipIndex];
        UpdateWeapon(SaveManager.Instance.state.equipedWeaponFirstIndex);

        SkillTreeUpgrades();
    }

    private void SkillTreeUpgrades()
    {
        // Defensive 7 and 10 turn on shields, 12 cuts immunity to half a second, and 1 swaps in
        // the mega blast hit effects; offensive 6 and 8 turn on drones.
        if (SaveManager.Instance.IsDefensiveSkillUnlocked(7))
        {
            shields[0].SetActive(true);
        }
        if (SaveManager.Instance.IsDefensiveSkillUnlocked(10))
        {
            shields[1].SetActive(true);
        }
        if (SaveManager.Instance.IsDefensiveSkillUnlocked(12))
        {
            immunityTime = 0.5f;
        }
        if (SaveManager.Instance.IsDefensiveSkillUnlocked(1))
        {
            playerHitEffect = playerMegaBlastHitEffect;
            hitExplosionForce = playerMegaBlastForce;
        }
        if (SaveManager.Instance.IsOffensiveSkillUnlocked(6))
        {
            drones[0].SetActive(true);
        }
        if (SaveManager.Instance.IsOffensiveSkillUnlocked(8))
        {
            drones[1].SetActive(true);
        }
    }

    public void UpdateWeapon(int index)
    {
        localWeaponIndex = index;
        if (abilityManager.abilityActive && SaveManager.Instance.state.equipedAbilityIndex == 0)
        {
            // fireRate is a delay, so a larger divisor fires faster. A 0.5 s weapon with
            // fireRateMult 1.25 waits 0.4 s, or 0.2 s if ability 0 is active at the time of this
            // call.
            fireRate = weapons[index].fireRate / (SaveManager.Instance.state.fireRateMult * 2);
        }
        else
        {
            fireRate = weapons[index].fireRate / SaveManager.Instance.state.fireRateMult;
        }
        currentProjectile = weapons[index].projectile;
        currentFirepoints = weapons[index].firePoints;
        // The weapon index also picks the ship sprite, so each shipSprites array needs an entry
        // for every weapon slot.
        spriteRend.sprite = currentShip.shipSprites[index];
        randomiseFire = weapons[index].randomiseFire;
        bGSpriteRend.sprite = currentShip.shipSprites[index];
        shootSound.clip = weapons[index].weaponSound;
    }

    void FixedUpdate()
    {
        //turn on the collider that keeps the player off the planet while the next wave counts down
        if (waveSpawner.state == WaveSpawner.SpawnState.COUNTING)
        {
            betweenWavesCollider.SetActive(true);
        }
        else
        {
            betweenWavesCollider.SetActive(false);
        }

        if(power > 80f)
        {
            power = 80f;
        }

        //aiming code
        if (fireStick.Horizontal != 0 || fireStick.Vertical != 0)
        {
            // While the fire stick is held, the ship turns toward the fire direction but still
            // moves with the move stick.
            firePos = fireStick.Direction;
            movePos = moveStick.Direction;

            rb.velocity = movePos * moveVelocity;

            if(Input.touchCount > 0 && fireStick.Horizontal != 0 && fireStick.Vertical != 0)
            {
                lastLookPos = firePos;
            }

            transform.up = lastLookPos;
        }
        else
        {
            movePos = moveStick.Direction;
            rb.velocity = movePos * moveVelocity;

            if (Input.touchCount > 0 && moveStick.Horizontal != 0 || moveStick.Vertical != 0)
            {
                lastLookPos = movePos;
            }

            transform.up = lastLookPos;

        }

        //this allow the player to drift around
        if (moveStick.Horizontal == 0 && moveStick.Vertical == 0)
        {
            // Drag 6 brakes the ship once the move stick is centred; drag 0 lets the velocity set
            // each step carry over in full.
            rb.drag = 6;
        }
        else
        {
            rb.drag = 0;
        }

        if(!dead)
        {
            // The dead flag lets Die run just once, since FixedUpdate keeps running until the
            // object is destroyed at the end of the frame.
            if (health < 0 || health == 0)
            {
                dead = true;
                Die();
            }
        }

        
    }

    private void Update()
    {
        // A 0.3 dead zone on either axis decides whether Shoot may fire, while the aiming code
        // reacts to any non-zero input.
        if (fireStick.Horizontal < -0.3f || fireStick.Horizontal > 0.3f || fireStick.Vertical < -0.3f || fireStick.Vertical > 0.3f)
        {
            shooting = true;
        }
        else
        {
            shooting = false;
        }

        if(enraged && enragedTime > 0)
        {
            // Counts down, in scaled time, the five seconds set by TakeDamage; the effects stop on
            // the first frame after it runs out.
            enragedTime -= 1 * Time.deltaTime;
        }
        else if (enraged)
        {
            enraged = false;
            enragedEffects.Stop();
        }
    }

    public void Die()
    {
        abilityManager.ForceStopAbility();
        Instantiate(playerDeathEffect, transform.position + new Vector3(0, 0, -0.25f), Quaternion.identity);
        // Destroy only takes effect at the end of the frame, so the menu calls below still run.
        Destroy(gameObject);

        // A death in the tutorial returns to the menu instead of showing the game-over screen.
        if (!FindObjectOfType<StageInfo>().isTutorialStage) 
        {
            gameOverMenu.GameOver();
        }
        else
        {
            gameOverMenu.QuitToMenu();
        }
    }

    public void TakeDamage(float damage)
    {
        // Hits are ignored during immunity and while the next wave is counting down.
        if (canTakeDamage && waveSpawner.state != WaveSpawner.SpawnState.COUNTING)
        {
            if (SaveManager.Instance.IsOffensiveSkillUnlocked(3))
            {
                // With skill 3 the streak survives one hit: the first hit raises hitsTaken to 1,
                // and the second resets both the streak and the counter.
                if(hitsTaken >=1)
                {
                    SaveManager.Instance.state.currentKillStreak = 0;
                    hitsTaken = 0;
                }
                else
                {
                    hitsTaken++;
                }
                
            }
            else
            {
                SaveManager.Instance.state.currentKillStreak = 0;
            }

            if (SaveManager.Instance.IsOffensiveSkillUnlocked(9))
            {
                enragedEffects.Play();
                // Each hit restarts a full five-second enraged window, during which Shoot doubles
                // projectile damage.
                enragedTime = 5f;
                enraged = true;
                enragedSound.Play();
            }

            camControl.CamShake();
            canTakeDamage = false;
            if (SaveManager.Instance.IsDefensiveSkillUnlocked(0))
            {
                // Defensive skill 0 cuts incoming damage by 15%, so 20 becomes 17.
                health -= damage * 0.85f;
            }
            else
            {
                health -= damage;
            }
            damageSound.Play();
            GetComponent<Animator>().Play("Player Damaged", -1, 0f);

            Instantiate(hitExplosionForce, transform.position, Quaternion.identity);
            Instantiate(playerHitEffect, transform.position + new Vector3(0, 0, -1f), Quaternion.identity);

            StartCoroutine(Immunity());

        }
    }

    void Shoot()
    {
        if (shooting && !reloading)
        {
            // Set before spawning, so the next polled call about 8 ms later does nothing until
            // Reload clears the flag.
            reloading = true;
            shootSound.Play();

            // A non-random weapon fires one projectile per fire point; a random one fires a single
            // projectile from one of them.
            if (!randomiseFire)
            {
                for(int i = 0; i < currentFirepoints.Length; i++)
                {
                    if (enraged)
                    {
                        PlayerProjectile currentProjectileScript = Instantiate(currentProjectile, currentFirepoints[i].position, currentFirepoints[i].rotation).GetComponent<PlayerProjectile>();
                        // Multipliers stack: being enraged doubles the damage and ability 4
                        // doubles it again, so 20 becomes 80. The projectile's own Start then
                        // applies damageMult, because it runs after this code.
                        currentProjectileScript.damage *= 2;

                        if (abilityManager.abilityActive && SaveManager.Instance.state.equipedAbilityIndex == 4)
                        {
                            currentProjectileScript.damage *= 2;
                        }

                    }
                    else
                    {
                        PlayerProjectile currentProjectileScript = Instantiate(currentProjectile, currentFirepoints[i].position, currentFirepoints[i].rotation).GetComponent<PlayerProjectile>();
                        

                        if (abilityManager.abilityActive && SaveManager.Instance.state.equipedAbilityIndex == 4)
                        {
                            currentProjectileScript.damage *= 2;
                        }

                    }
                    
                }
                
            }
            else
            {
                randomFirePoint = Random.Range(0, currentFirepoints.Length);

                if (enraged)
                {
                    PlayerProjectile currentProjectileScript = Instantiate(currentProjectile, currentFirepoints[randomFirePoint].position, currentFirepoints[randomFirePoint].rotation).GetComponent<PlayerProjectile>();
                    currentProjectileScript.damage *= 2;

                    if (abilityManager.abilityActive && SaveManager.Instance.state.equipedAbilityIndex == 4)
                    {
                        currentProjectileScript.damage *= 2;
                    }
                }
                else
                {
                    PlayerProjectile currentProjectileScript = Instantiate(currentProjectile, currentFirepoints[randomFirePoint].position, currentFirepoints[randomFirePoint].rotation).GetComponent<PlayerProjectile>();

                    if (abilityManager.abilityActive && SaveManager.Instance.state.equipedAbilityIndex == 4)
                    {
                        currentProjectileScript.damage *= 2;
                    }
                    
                }
            }
            StartCoroutine(Reload());
            
        }
    }

    IEnumerator Reload()
    {
        // Uses unscaled time, so the firing delay ignores Time.timeScale, unlike the immunity
        // timer.
        yield return new WaitForSecondsRealtime(1f * fireRate);
        reloading = false;
    }

    private int randomFirePoint;
    IEnumerator Immunity()
    {
        yield return new WaitForSeconds(immunityTime);
        canTakeDamage = true;
        GetComponent<Animator>().Play("Static", -1, 0f);
    }
}
