/*
 * Builds enemy and boss prefab GameObjects for a scene's build action. Each public call creates
 * one Kit, whose effects, enemy shots and pickups are shared by every prefab that call returns.
 * Each builder first calls Body to get the tagged root with its rigidbody, collider, sprite,
 * EnemyControl and EnemyDrop. It then adds its enemy component and fills its fields, using Ring,
 * RayPos, Trail, Beam, Glow and Shield for the child parts. Boss builders receive a freshly built
 * regular enemy to swap in and get a list of states. SpriteOf depends on Body making the sprite
 * child first.
 */
using UnityEngine;
using UnityEngine.UI;
using static Art;

/// <summary>
/// The enemy and boss prefabs, as the project's prefab assets hold them: each call builds them
/// anew (call it inside a scene's build action), with their projectiles, effects and loot.
///
/// Layers, as the ray masks in the enemies' and the turret's Start imply:
///   0  Default: walls, destroyable blocks, explosive barrels; every ray hits them.
///   8  Player: the ship's body colliders. Every enemy ray hits it; the turret's sight ray skips it.
///   14 Enemy: the enemies' bodies. Their obstacle, sight and laser rays skip it (so a ray from
///      inside the enemy's own body or through a fellow enemy goes on; the menu enemies skip only
///      this layer), and the turret's sight ray hits it.
///   21 Pickup: XP orbs, crystals, gold; no enemy or turret ray stops on them.
///   23 Enemy Projectile: enemy shots; no enemy or turret ray stops on them.
///   24 Enemy Shield: the bosses' shields (triggers); the boss's own obstacle and sight rays skip
///      it, the lasers and the turret's sight ray stop on it.
/// Tags: "Enemy" on an enemy's body, "Enemy Shield" on a boss shield.
/// </summary>
public static class EnemyPrefabs
{
    /// <summary>
    /// EnemyLayer, EnemyShieldLayer, EnemyProjectileLayer and PickupLayer are assigned by Body,
    /// Shield, Shot and Pickup respectively, and must agree with the numbers the ray masks use.
    /// </summary>
    public const int PlayerLayer = 8;
    public const int EnemyLayer = 14;
    public const int PickupLayer = 21;
    public const int EnemyProjectileLayer = 23;
    public const int EnemyShieldLayer = 24;

    /// <summary>
    /// Shooting, Burst, Charge, Laser, Seekshot and Teleport enemies.
    /// </summary>
    public static GameObject[] Enemies()
    {
        // One Kit serves all six, so every regular enemy from this call fires the same bullet
        // prefabs and drops the same loot prefabs.
        var kit = new Kit();
        return new[] { Shooting(kit), Burst(kit), Charge(kit), Laser(kit), Seekshot(kit), Teleport(kit) };
    }

    /// <summary>
    /// Shooting, Burst, Charge, Laser, Seekshot, Teleport and Floating bosses. A boss that starts
    /// while WaveSpawner.bossFight is set swaps itself for the regular enemy of its kind (the
    /// Floating boss for a Charge enemy).
    /// </summary>
    public static GameObject[] Bosses()
    {
        // This Kit is separate from the one Enemies builds, so bosses never share prefabs with an
        // Enemies call. Each boss gets a new regular enemy built from this kit as its replacement,
        // and the Charge and Floating bosses get two separate Charge enemies.
        var kit = new Kit();
        return new[]
        {
            ShootingBoss(kit, Shooting(kit)), BurstBoss(kit, Burst(kit)), ChargeBoss(kit, Charge(kit)),
            LaserBoss(kit, Laser(kit)), SeekshotBoss(kit, Seekshot(kit)), TeleportBoss(kit, Teleport(kit)),
            FloatingBoss(kit, Charge(kit))
        };
    }

    /// <summary>
    /// The prefabs that one call's enemies share: effects, shots and loot.
    /// </summary>
    class Kit
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so these effects already exist when
        /// the constructor passes hitEffect to Shot.
        /// </summary>
        public GameObject shootEffect = Effect("Enemy Shoot Effect", 0.5f);
        public GameObject hitEffect = Effect("Enemy Hit Effect", 0.5f);
        // The laser's effects stay until the laser ends them (FX.Destroy).
        public GameObject laserShootEffect = Effect("Laser Shoot Effect", 0.3f, false, false);
        public GameObject laserHitEffect = Effect("Laser Hit Effect", 0.3f, false, false);
        public GameObject deathEffect = Effect("Enemy Death Effect", 1f);
        public GameObject bossDeathEffect = Effect("Boss Death Effect", 2f, true);
        public GameObject shieldBreakEffect = Effect("Shield Break Effect", 1f);
        public GameObject bullet;
        public GameObject fastBullet;
        public GameObject bigBullet;
        public GameObject seekshot;
        public GameObject mine;
        /// <summary>
        /// Only the ParticleSystem that Effect put on the effect's root is kept; the effect object
        /// is reached through it.
        /// </summary>
        public ParticleSystem teleportIn = Effect("Teleport In Effect", 1f).GetComponent<ParticleSystem>();
        public ParticleSystem teleportOut = Effect("Teleport Out Effect", 1f).GetComponent<ParticleSystem>();
        public GameObject crystal;
        public GameObject bigXpOrb;
        public GameObject smallXpOrb;
        public GameObject gold;
        public Text xpText;

        public Kit()
        {
            // The sniper bullet moves at 12, twice the plain bullet's 6, and the big bullet at 4.
            // The mine crawls at 0.3 but lasts 10 seconds against the default 4.
            bullet = Shot("Enemy Bullet", 6f, 0.1f, hitEffect);
            fastBullet = Shot("Enemy Sniper Bullet", 12f, 0.08f, hitEffect);
            bigBullet = Shot("Enemy Big Bullet", 4f, 0.3f, hitEffect);
            seekshot = Shot("Enemy Seekshot", 4f, 0.15f, hitEffect);
            mine = Shot("Enemy Mine", 0.3f, 0.2f, hitEffect, 10f);

            // Besides the ParticleSystem that Effect adds, the crystal's pickup effect carries a
            // CrystalPickupController wired to two child particle systems, sparks and ring.
            crystal = Pickup("Crystal", 0.15f);
            var crystalEffect = Effect("Crystal Pickup Effect", 1f);
            var cpc = crystalEffect.AddComponent<CrystalPickupController>();
            cpc.sparks = Part(crystalEffect, "Sparks").AddComponent<ParticleSystem>();
            cpc.ring = Part(crystalEffect, "Ring").AddComponent<ParticleSystem>();
            var c = crystal.AddComponent<Crystal>();
            c.pickupEffect = crystalEffect;
            // This tints the SpriteRenderer that Pickup added, so Pickup must have run first or
            // GetComponent returns null here.
            crystal.GetComponent<SpriteRenderer>().color = new Color(0.3f, 0.8f, 1f, 1f);

            bigXpOrb = Pickup("Big XP Orb", 0.2f);
            var big = bigXpOrb.AddComponent<XPOrb>();
            big.pickupEffect = Effect("XP Pickup Effect", 0.5f);
            big.amount = 10;
            smallXpOrb = Pickup("Small XP Orb", 0.1f);
            var small = smallXpOrb.AddComponent<XPOrb>();
            // Both orbs share one pickup effect prefab; a big orb is worth 10 and a small one 2.
            small.pickupEffect = big.pickupEffect;
            small.amount = 2;

            gold = Pickup("Gold", 0.12f);
            var g = gold.AddComponent<Gold>();
            g.pickupEffect = Effect("Gold Pickup Effect", 0.5f);
            g.amount = 1;

            // The floating "+N xp" that EnemyDrop shows where the enemy died.
            var text = Host.Prefab("XP Text");
            // Lifetime is one second with an empty stop list, since this object has no
            // ParticleSystem; the kit keeps only the Text component.
            var fx = text.AddComponent<FX>();
            fx.lifetime = 1f;
            fx.particleSystemsToStop = new ParticleSystem[0];
            xpText = text.AddComponent<Text>();
        }
    }

    // ---------------------------------------------------------------- regular enemies

    static GameObject Shooting(Kit kit)
    {
        // Body's numbers here: 40 health, 10 bullet damage, 25 percent spawn chance, radius 0.4, 4
        // XP and 3 gold.
        var go = Body("Shooting Enemy", kit, 40f, 10f, 25f, 0.4f, 4, 3);
        var e = go.AddComponent<ShootingEnemy>();
        e.burstFire = false;
        e.numberOfRounds = 3;
        e.burstRate = 6f;
        e.projectile = kit.bullet;
        // One unrotated muzzle at 0.5 along local y, the same height as the ray origin.
        e.firePoints = new[] { FirePoint(go, 0f, 0.5f, 0f) };
        e.moveForce = 6f;
        e.maxVelocity = 3f;
        e.fireDistance = 6f;
        e.patrolDistance = 4f;
        e.fireRate = 1f;
        e.lookSpeed = 8f;
        e.shootSound = Sound(go, "Shoot Sound", 0.3f);
        e.rb = go.GetComponent<Rigidbody2D>();
        e.enemyControl = go.GetComponent<EnemyControl>();
        // The ray origin at 0.5 lies 0.1 beyond the 0.4 body radius.
        e.rayPos = RayPos(go, 0.5f);
        e.shootEffect = kit.shootEffect;
        e.trails = new[] { Trail(go, "Trail", 0f, -0.4f) };
        return go;
    }

    static GameObject Burst(Kit kit)
    {
        var go = Body("Burst Enemy", kit, 50f, 10f, 15f, 0.45f, 5, 4);
        var e = go.AddComponent<BurstEnemy>();
        e.burstFire = false;
        e.projectile = kit.bullet;
        // Two rings of four, the second turned 45 degrees, give eight muzzles 45 degrees apart
        // across the two sets.
        e.firstFirePoints = Ring(go, 4, 0.55f, 0f);
        e.secondFirePoints = Ring(go, 4, 0.55f, 45f);
        e.numberOfRounds = 3;
        e.burstRate = 6f;
        e.shootSound = Sound(go, "Shoot Sound", 0.3f);
        e.rb = go.GetComponent<Rigidbody2D>();
        e.enemyControl = go.GetComponent<EnemyControl>();
        e.rayPos = RayPos(go, 0.55f);
        // graphics is the Sprite child that Body made, found through SpriteOf.
        e.graphics = SpriteOf(go).transform;
        e.burstEffect = kit.shootEffect;
        e.trails = new[] { Trail(go, "Trail", 0f, -0.45f) };
        e.moveForce = 6f;
        e.maxVelocity = 2.5f;
        e.patrolDistance = 4f;
        e.fireRate = 0.8f;
        e.lookSpeed = 8f;
        return go;
    }

    static GameObject Charge(Kit kit)
    {
        var go = Body("Charge Enemy", kit, 40f, 15f, 20f, 0.4f, 4, 3);
        var e = go.AddComponent<ChargeEnemy>();
        e.ghostEnemy = false;
        e.shooting = true;
        // Two forward-facing muzzles sit side by side, 0.3 either side of centre.
        e.firePoints = new[] { FirePoint(go, -0.3f, 0.4f, 0f), FirePoint(go, 0.3f, 0.4f, 0f) };
        e.projectile = kit.bullet;
        e.shootSound = Sound(go, "Shoot Sound", 0.3f);
        e.shootEffect = kit.shootEffect;
        // One booster particle system at the tail; the Charge boss has two.
        e.boosters = new[] { Part(go, "Booster", 0f, -0.4f).AddComponent<ParticleSystem>() };
        e.chargeSound = Sound(go, "Charge Sound", 0.5f);
        e.rb = go.GetComponent<Rigidbody2D>();
        e.enemyControl = go.GetComponent<EnemyControl>();
        e.rayPos = RayPos(go, 0.5f);
        e.trails = new[] { Trail(go, "Trail", 0f, -0.4f) };
        e.moveForce = 6f;
        e.maxVelocity = 3f;
        // Charging lifts the speed cap from 3 to 8.
        e.maxVelocityWhileCharge = 8f;
        e.chargeRate = 0.5f;
        e.chargeDistance = 5f;
        e.chargeDuration = 0.5f;
        e.patrolDistance = 3f;
        e.chargeForce = 8f;
        e.lookSpeed = 8f;
        return go;
    }

    static GameObject Laser(Kit kit)
    {
        var go = Body("Laser Enemy", kit, 45f, 15f, 12f, 0.45f, 5, 4);
        var e = go.AddComponent<LaserEnemy>();
        e.moveForce = 6f;
        e.maxVelocity = 2.5f;
        e.fireDistance = 5f;
        e.patrolDistance = 4f;
        e.laserRange = 6f;
        e.fireRate = 0.5f;
        e.laserTime = 1.5f;
        e.lookSpeed = 6f;
        e.laserWidthMultiplier = 1f;
        // The two muzzles at x -0.25 and 0.25 pair with the two beams and with the glows just
        // behind them at y 0.45.
        e.firePoints = new[] { FirePoint(go, -0.25f, 0.55f, 0f), FirePoint(go, 0.25f, 0.55f, 0f) };
        e.shootSound = Sound(go, "Shoot Sound", 0.3f);
        // The laser clip lasts 2 seconds, a little longer than the 1.5 second laserTime.
        e.laserSound = Sound(go, "Laser Sound", 2f);
        e.rb = go.GetComponent<Rigidbody2D>();
        e.enemyControl = go.GetComponent<EnemyControl>();
        e.rayPos = RayPos(go, 0.55f);
        e.shootEffect = kit.laserShootEffect;
        e.hitEffect = kit.laserHitEffect;
        e.lineRenderer1 = Beam(go, "Laser 1");
        e.lineRenderer2 = Beam(go, "Laser 2");
        e.chargeGlow1 = Glow(go, "Charge Glow 1", -0.25f, 0.45f);
        e.chargeGlow2 = Glow(go, "Charge Glow 2", 0.25f, 0.45f);
        e.trails = new[] { Trail(go, "Trail", 0f, -0.45f) };
        // Core is added after Sprite, so SpriteOf still finds the body sprite at child 0.
        e.graphics = Part(go, "Core").gameObject;
        e.graphics.AddComponent<SpriteRenderer>().sprite = Art.Sprite("Laser Enemy Core");
        return go;
    }

    static GameObject Seekshot(Kit kit)
    {
        var go = Body("Seekshot Enemy", kit, 40f, 12f, 15f, 0.4f, 4, 3);
        var e = go.AddComponent<SeekshotEnemy>();
        // Unlike the Shooting enemy, this one fires bursts: three rounds at a burst rate of 4.
        e.burstFire = true;
        e.numberOfRounds = 3;
        e.burstRate = 4f;
        e.projectile = kit.seekshot;
        e.firePoints = new[] { FirePoint(go, 0f, 0.5f, 0f) };
        e.moveForce = 6f;
        e.maxVelocity = 3f;
        e.fireDistance = 7f;
        e.patrolDistance = 5f;
        e.fireRate = 0.5f;
        e.lookSpeed = 8f;
        e.shootSound = Sound(go, "Shoot Sound", 0.3f);
        e.rb = go.GetComponent<Rigidbody2D>();
        e.enemyControl = go.GetComponent<EnemyControl>();
        e.rayPos = RayPos(go, 0.5f);
        e.shootEffect = kit.shootEffect;
        e.trails = new[] { Trail(go, "Trail", 0f, -0.4f) };
        return go;
    }

    static GameObject Teleport(Kit kit)
    {
        var go = Body("Teleport Enemy", kit, 35f, 10f, 12f, 0.4f, 5, 4);
        var e = go.AddComponent<TeleportEnemy>();
        // A teleporter that does not chase, and shoots both normally and when it teleports.
        e.chaseEnemy = false;
        e.chargeDistance = 5f;
        e.shootNormally = true;
        e.shootOnTeleport = true;
        e.fireRate = 0.5f;
        e.regularProjectile = kit.bullet;
        e.teleportProjectile = kit.bigBullet;
        e.firePoints = new[] { FirePoint(go, 0f, 0.5f, 0f) };
        e.shootSound = Sound(go, "Shoot Sound", 0.3f);
        e.teleportSound = Sound(go, "Teleport Sound", 0.5f);
        e.rb = go.GetComponent<Rigidbody2D>();
        e.enemyControl = go.GetComponent<EnemyControl>();
        e.rayPos = RayPos(go, 0.5f);
        e.shootEffect = kit.shootEffect;
        e.trails = new[] { Trail(go, "Trail", 0f, -0.4f) };
        // trailRenderers is the same array object as trails, not a copy.
        e.trailRenderers = e.trails;
        // This matches the 0.4 second time that Trail gives every trail.
        e.ogTrailTime = 0.4f;
        e.teleportIn = kit.teleportIn;
        e.teleportOut = kit.teleportOut;
        e.moveForce = 6f;
        e.maxVelocity = 3f;
        e.fireDistance = 6f;
        e.patrolDistance = 4f;
        e.teleportRate = 0.5f;
        e.lookSpeed = 8f;
        e.graphics = Part(go, "Core").gameObject;
        e.graphics.AddComponent<SpriteRenderer>().sprite = Art.Sprite("Teleport Enemy Core");
        return go;
    }

    // ---------------------------------------------------------------- bosses

    static GameObject ShootingBoss(Kit kit, GameObject replacement)
    {
        // The boss flag in Body gives a 1.5 second wait before attacking, a 0.5 second stun and
        // the boss death effect. Drops become up to 5 crystals at 100 percent and up to 10 power
        // charges. The spawn chance here is 4.
        var go = Body("Shooting Enemy BOSS", kit, 600f, 12f, 4f, 0.9f, 40, 30, true);
        var b = go.AddComponent<ShootingEnemyBOSS>();
        b.enemyToReplace = replacement;
        // The three states are twin forward guns, a three-way spread with the side muzzles turned
        // 20 degrees outward, and a single sniper muzzle firing the fast bullet. Every state's
        // fire points are children of the boss from the start.
        b.bossStates = new[]
        {
            new ShootingBossState { newSprite = Art.Sprite("Shooting Boss"), burstFire = false, projectile = kit.bullet,
                firePoints = new[] { FirePoint(go, -0.4f, 1f, 0f), FirePoint(go, 0.4f, 1f, 0f) },
                moveForce = 8f, maxVelocity = 2.5f, fireDistance = 7f, patrolDistance = 5f, fireRate = 1.5f, lookSpeed = 6f },
            new ShootingBossState { newSprite = Art.Sprite("Shooting Boss Burst Spread"), burstFire = true, projectile = kit.bullet,
                firePoints = new[] { FirePoint(go, 0f, 1f, 0f), FirePoint(go, -0.3f, 1f, 20f), FirePoint(go, 0.3f, 1f, -20f) },
                numberOfRounds = 3, burstRate = 6f,
                moveForce = 8f, maxVelocity = 2.5f, fireDistance = 6f, patrolDistance = 4f, fireRate = 1f, lookSpeed = 6f },
            new ShootingBossState { newSprite = Art.Sprite("Shooting Boss Sniper"), burstFire = false, projectile = kit.fastBullet,
                firePoints = new[] { FirePoint(go, 0f, 1.1f, 0f) },
                moveForce = 6f, maxVelocity = 2f, fireDistance = 10f, patrolDistance = 7f, fireRate = 0.7f, lookSpeed = 10f },
        };
        b.shootSound = Sound(go, "Shoot Sound", 0.3f);
        b.rb = go.GetComponent<Rigidbody2D>();
        b.enemyControl = go.GetComponent<EnemyControl>();
        b.rayPos = RayPos(go, 1f);
        b.shootEffect = kit.shootEffect;
        // The state-switch particle system is a child of each boss rather than a shared Kit
        // prefab.
        b.stateSwitchEffect = Part(go, "State Switch Effect").AddComponent<ParticleSystem>();
        b.spriteRenderers = new[] { SpriteOf(go) };
        // Every boss built here uses a stateDuration of 10 and a stateSwitchTime of 0.5.
        b.stateDuration = 10f;
        b.stateSwitchTime = 0.5f;
        return go;
    }

    static GameObject BurstBoss(Kit kit, GameObject replacement)
    {
        var go = Body("Burst Enemy BOSS", kit, 700f, 12f, 4f, 1f, 40, 30, true);
        var b = go.AddComponent<BurstEnemyBOSS>();
        b.enemyToReplace = replacement;
        // The ring pairs give 12 directions 30 degrees apart in the first state and 16 directions
        // 22.5 degrees apart in the second. The last, unshielded state has four muzzles, an empty
        // second set and the big bullet.
        b.bossStates = new[]
        {
            new BurstBossState { newSprite = Art.Sprite("Burst Boss"), shielded = true, burstFire = false, projectile = kit.bullet,
                firstFirePoints = Ring(go, 6, 1.1f, 0f), secondFirePoints = Ring(go, 6, 1.1f, 30f),
                moveForce = 8f, maxVelocity = 2f, patrolDistance = 5f, fireRate = 0.7f, lookSpeed = 6f },
            new BurstBossState { newSprite = Art.Sprite("Burst Boss Burst"), shielded = true, burstFire = true, projectile = kit.bullet,
                firstFirePoints = Ring(go, 8, 1.1f, 0f), secondFirePoints = Ring(go, 8, 1.1f, 22.5f),
                numberOfRounds = 3, burstRate = 6f,
                moveForce = 8f, maxVelocity = 2f, patrolDistance = 5f, fireRate = 0.5f, lookSpeed = 6f },
            new BurstBossState { newSprite = Art.Sprite("Burst Boss Unshielded"), shielded = false, burstFire = false, projectile = kit.bigBullet,
                firstFirePoints = Ring(go, 4, 1.1f, 0f), secondFirePoints = new Transform[0],
                moveForce = 10f, maxVelocity = 3f, patrolDistance = 4f, fireRate = 1f, lookSpeed = 8f },
        };
        b.shootSound = Sound(go, "Shoot Sound", 0.3f);
        b.rb = go.GetComponent<Rigidbody2D>();
        b.enemyControl = go.GetComponent<EnemyControl>();
        b.rayPos = RayPos(go, 1.1f);
        b.graphics = SpriteOf(go).transform;
        b.burstEffect = kit.shootEffect;
        b.spriteRenderers = new[] { SpriteOf(go) };
        b.stateSwitchEffect = Part(go, "State Switch Effect").AddComponent<ParticleSystem>();
        // The shield radius of 1.4 reaches 0.4 past the 1.0 body.
        b.shieldAnimator = Shield(go, kit, 1.4f);
        b.stateDuration = 10f;
        b.stateSwitchTime = 0.5f;
        return go;
    }

    static GameObject ChargeBoss(Kit kit, GameObject replacement)
    {
        var go = Body("Charge Enemy BOSS", kit, 600f, 15f, 4f, 0.9f, 40, 30, true);
        var b = go.AddComponent<ChargeEnemyBOSS>();
        b.enemyToReplace = replacement;
        // MINEDROPPER drops a mine from one of the eight rear points (0–7) and one of the eight
        // front points (8–15) per charge.
        var mines = new Transform[16];
        for (int i = 0; i < 8; i++)
        {
            // x = -0.7 + 0.2i spaces the eight points from -0.7 to 0.7. Rear points turn 180
            // degrees so their up axis faces backward.
            mines[i] = FirePoint(go, -0.7f + 0.2f * i, -0.9f, 180f);
            mines[i + 8] = FirePoint(go, -0.7f + 0.2f * i, 0.9f, 0f);
        }
        // State 1 only charges, with no muzzles and a null projectile. State 2 adds a ring of
        // eight. State 3 sets disableCharge, a chargeForce of 0 and a charge speed cap equal to
        // its normal 3.5, and fires mines from the sixteen points.
        b.bossStates = new[]
        {
            new ChargeBossState { newSprite = Art.Sprite("Charge Boss"), disableCharge = false, ghostEnemy = false, shooting = false,
                firePoints = new Transform[0], projectile = null,
                moveForce = 8f, maxVelocity = 3f, maxVelocityWhileCharge = 9f, chargeRate = 0.5f, chargeDistance = 5f,
                chargeDuration = 0.6f, patrolDistance = 3f, chargeForce = 10f, lookSpeed = 8f },
            new ChargeBossState { newSprite = Art.Sprite("Charge Boss Shoot Charge"), disableCharge = false, ghostEnemy = false, shooting = true,
                firePoints = Ring(go, 8, 1f, 0f), projectile = kit.bullet,
                moveForce = 8f, maxVelocity = 3f, maxVelocityWhileCharge = 9f, chargeRate = 0.5f, chargeDistance = 6f,
                chargeDuration = 0.6f, patrolDistance = 3f, chargeForce = 10f, lookSpeed = 8f },
            new ChargeBossState { newSprite = Art.Sprite("Charge Boss Mine Dropper"), disableCharge = true, ghostEnemy = false, shooting = true,
                firePoints = mines, projectile = kit.mine,
                moveForce = 10f, maxVelocity = 3.5f, maxVelocityWhileCharge = 3.5f, chargeRate = 1f, chargeDistance = 8f,
                chargeDuration = 0.5f, patrolDistance = 2f, chargeForce = 0f, lookSpeed = 8f },
        };
        b.shootSound = Sound(go, "Shoot Sound", 0.3f);
        b.shootEffect = kit.shootEffect;
        // Two boosters sit on the rear edge at y -0.9, 0.4 either side of centre.
        b.boosters = new[] { Part(go, "Booster L", -0.4f, -0.9f).AddComponent<ParticleSystem>(), Part(go, "Booster R", 0.4f, -0.9f).AddComponent<ParticleSystem>() };
        b.chargeSound = Sound(go, "Charge Sound", 0.5f);
        b.rb = go.GetComponent<Rigidbody2D>();
        b.enemyControl = go.GetComponent<EnemyControl>();
        b.rayPos = RayPos(go, 1f);
        b.stateSwitchEffect = Part(go, "State Switch Effect").AddComponent<ParticleSystem>();
        b.spriteRenderers = new[] { SpriteOf(go) };
        b.stateDuration = 10f;
        b.stateSwitchTime = 0.5f;
        return go;
    }

    static GameObject LaserBoss(Kit kit, GameObject replacement)
    {
        var go = Body("Laser Enemy BOSS", kit, 650f, 20f, 4f, 1f, 40, 30, true);
        var b = go.AddComponent<LaserEnemyBOSS>();
        b.enemyToReplace = replacement;
        // One child per mode with its own fire points, beams and glows; the spinning mode turns.
        var single = Part(go, "Default Mode");
        var split = Part(go, "Split Fire Mode");
        var spin = Part(go, "Spinning Mode");
        spin.AddComponent<Rotator>().speed = 60f;
        b.modeObjects = new[] { single, split, spin };
        // The width multiplier falls from 2 to 1.5 to 1 across the states. The spinning state's
        // fireLookSpeed of 6 equals its lookSpeed, where the other two drop to 0.5. Its back
        // muzzle is turned 180 degrees.
        b.bossStates = new[]
        {
            new LaserBossState { firePoints = new[] { FirePoint(single, 0f, 1.1f, 0f) },
                lineRenderer1 = Beam(single, "Laser"), chargeGlow1 = Glow(single, "Charge Glow", 0f, 1f),
                moveForce = 8f, maxVelocity = 2f, fireDistance = 6f, patrolDistance = 4.5f, laserRange = 8f,
                fireRate = 0.5f, laserTime = 2f, lookSpeed = 6f, fireLookSpeed = 0.5f, laserWidthMultiplier = 2f },
            new LaserBossState { firePoints = new[] { FirePoint(split, -0.5f, 1f, 15f), FirePoint(split, 0.5f, 1f, -15f) },
                lineRenderer1 = Beam(split, "Laser L"), lineRenderer2 = Beam(split, "Laser R"),
                chargeGlow1 = Glow(split, "Charge Glow L", -0.5f, 0.9f), chargeGlow2 = Glow(split, "Charge Glow R", 0.5f, 0.9f),
                moveForce = 8f, maxVelocity = 2f, fireDistance = 6f, patrolDistance = 4f, laserRange = 8f,
                fireRate = 0.5f, laserTime = 2f, lookSpeed = 6f, fireLookSpeed = 0.5f, laserWidthMultiplier = 1.5f },
            new LaserBossState { firePoints = new[] { FirePoint(spin, 0f, 1.1f, 0f), FirePoint(spin, 0f, -1.1f, 180f) },
                lineRenderer1 = Beam(spin, "Laser Front"), lineRenderer2 = Beam(spin, "Laser Back"),
                chargeGlow1 = Glow(spin, "Charge Glow Front", 0f, 1f), chargeGlow2 = Glow(spin, "Charge Glow Back", 0f, -1f),
                moveForce = 8f, maxVelocity = 2f, fireDistance = 7f, patrolDistance = 3f, laserRange = 8f,
                fireRate = 0.4f, laserTime = 3f, lookSpeed = 6f, fireLookSpeed = 6f, laserWidthMultiplier = 1f },
        };
        b.stateDuration = 10f;
        b.stateSwitchTime = 0.5f;
        b.shootSound = Sound(go, "Shoot Sound", 0.3f);
        // The 3 second clip matches the longest laserTime, the spinning state's 3.
        b.laserSound = Sound(go, "Laser Sound", 3f);
        b.rb = go.GetComponent<Rigidbody2D>();
        b.enemyControl = go.GetComponent<EnemyControl>();
        b.rayPos = RayPos(go, 1.1f);
        b.shootEffect = kit.laserShootEffect;
        b.hitEffect = kit.laserHitEffect;
        // The boss's own beam and glow fields start as the default mode's single beam and glow and
        // the split mode's right beam and glow.
        b.lineRenderer1 = b.bossStates[0].lineRenderer1;
        b.lineRenderer2 = b.bossStates[1].lineRenderer2;
        b.chargeGlow1 = b.bossStates[0].chargeGlow1;
        b.chargeGlow2 = b.bossStates[1].chargeGlow2;
        b.stateSwitchEffect = Part(go, "State Switch Effect").AddComponent<ParticleSystem>();
        b.graphics = Part(go, "Core").gameObject;
        b.graphics.AddComponent<SpriteRenderer>().sprite = Art.Sprite("Laser Boss Core");
        return go;
    }

    static GameObject SeekshotBoss(Kit kit, GameObject replacement)
    {
        var go = Body("Seekshot Enemy BOSS", kit, 600f, 12f, 4f, 0.9f, 40, 30, true);
        var b = go.AddComponent<SeekshotEnemyBOSS>();
        b.enemyToReplace = replacement;
        // The burst state fires five rounds. The big-shot state fires the big bullet and uses the
        // kit's hit effect as its shoot effect.
        b.bossStates = new[]
        {
            new SeekshotBossState { newSprite = Art.Sprite("Seekshot Boss"), burstFire = false, projectile = kit.seekshot, shootEffect = kit.shootEffect,
                firePoints = new[] { FirePoint(go, -0.5f, 0.9f, 0f), FirePoint(go, 0.5f, 0.9f, 0f) },
                moveForce = 8f, maxVelocity = 2.5f, fireDistance = 7f, patrolDistance = 5f, fireRate = 1f, lookSpeed = 6f },
            new SeekshotBossState { newSprite = Art.Sprite("Seekshot Boss Burst"), burstFire = true, projectile = kit.seekshot, shootEffect = kit.shootEffect,
                firePoints = new[] { FirePoint(go, 0f, 1f, 0f) }, numberOfRounds = 5, burstRate = 6f,
                moveForce = 8f, maxVelocity = 2.5f, fireDistance = 7f, patrolDistance = 5f, fireRate = 0.6f, lookSpeed = 6f },
            new SeekshotBossState { newSprite = Art.Sprite("Seekshot Boss Big Shot"), burstFire = false, projectile = kit.bigBullet, shootEffect = kit.hitEffect,
                firePoints = new[] { FirePoint(go, 0f, 1.1f, 0f) },
                moveForce = 6f, maxVelocity = 2f, fireDistance = 8f, patrolDistance = 6f, fireRate = 0.5f, lookSpeed = 6f },
        };
        b.shootSound = Sound(go, "Shoot Sound", 0.3f);
        b.rb = go.GetComponent<Rigidbody2D>();
        b.enemyControl = go.GetComponent<EnemyControl>();
        b.stateDuration = 10f;
        b.stateSwitchTime = 0.5f;
        b.rayPos = RayPos(go, 1f);
        b.shootEffect = kit.shootEffect;
        b.stateSwitchEffect = Part(go, "State Switch Effect").AddComponent<ParticleSystem>();
        b.spriteRenderers = new[] { SpriteOf(go) };
        return go;
    }

    static GameObject TeleportBoss(Kit kit, GameObject replacement)
    {
        var go = Body("Teleport Enemy BOSS", kit, 550f, 12f, 4f, 0.9f, 40, 30, true);
        var b = go.AddComponent<TeleportEnemyBOSS>();
        b.enemyToReplace = replacement;
        // Two trails share one spot. State 1 lists the calm one, state 2 the chase one, and state
        // 3 both. The states hold GameObjects, while the boss's own trailRenderers holds the
        // TrailRenderers.
        var calm = Trail(go, "Trail", 0f, -0.9f);
        var fierce = Trail(go, "Chase Trail", 0f, -0.9f);
        // Only the first state is shielded. The chase state fires the plain bullet when it
        // teleports, and the third shoots normally but not on teleport.
        b.bossStates = new[]
        {
            new TeleportBossState { newSprite = Art.Sprite("Teleport Boss"), shielded = true, chaseEnemy = false, shootNormally = false,
                regularProjectile = kit.bullet, teleportProjectile = kit.bigBullet, shootEffect = kit.shootEffect,
                firePoints = Ring(go, 4, 1f, 0f), trailRenderers = new[] { calm.gameObject },
                chargeDistance = 5f, shootOnTeleport = true, fireRate = 0.5f,
                moveForce = 8f, maxVelocity = 2.5f, fireDistance = 6f, patrolDistance = 4f, teleportRate = 0.5f, lookSpeed = 8f },
            new TeleportBossState { newSprite = Art.Sprite("Teleport Boss Charge"), shielded = false, chaseEnemy = true, shootNormally = false,
                regularProjectile = kit.bullet, teleportProjectile = kit.bullet, shootEffect = kit.shootEffect,
                firePoints = Ring(go, 8, 1f, 0f), trailRenderers = new[] { fierce.gameObject },
                chargeDistance = 4f, shootOnTeleport = true, fireRate = 0.5f,
                moveForce = 12f, maxVelocity = 4f, fireDistance = 6f, patrolDistance = 4f, teleportRate = 0.7f, lookSpeed = 8f },
            new TeleportBossState { newSprite = Art.Sprite("Teleport Boss Normal Shot"), shielded = false, chaseEnemy = false, shootNormally = true,
                regularProjectile = kit.bullet, teleportProjectile = kit.bigBullet, shootEffect = kit.shootEffect,
                firePoints = new[] { FirePoint(go, -0.4f, 1f, 0f), FirePoint(go, 0.4f, 1f, 0f) },
                trailRenderers = new[] { calm.gameObject, fierce.gameObject },
                chargeDistance = 5f, shootOnTeleport = false, fireRate = 1.5f,
                moveForce = 8f, maxVelocity = 2.5f, fireDistance = 7f, patrolDistance = 5f, teleportRate = 0.3f, lookSpeed = 8f },
        };
        b.stateDuration = 10f;
        b.stateSwitchTime = 0.5f;
        b.shootSound = Sound(go, "Shoot Sound", 0.3f);
        b.teleportSound = Sound(go, "Teleport Sound", 0.5f);
        b.rb = go.GetComponent<Rigidbody2D>();
        b.enemyControl = go.GetComponent<EnemyControl>();
        b.rayPos = RayPos(go, 1f);
        b.shootEffect = kit.shootEffect;
        b.trailRenderers = new[] { calm, fierce };
        // Again this matches the 0.4 second time that Trail gives both trails.
        b.ogTrailTime = 0.4f;
        b.teleportIn = kit.teleportIn;
        b.teleportOut = kit.teleportOut;
        b.stateSwitchEffect = Part(go, "State Switch Effect").AddComponent<ParticleSystem>();
        // The shield radius of 1.3 reaches 0.4 past the 0.9 body.
        b.shieldAnimator = Shield(go, kit, 1.3f);
        b.spriteRenderers = new[] { SpriteOf(go) };
        b.graphics = Part(go, "Core").gameObject;
        b.graphics.AddComponent<SpriteRenderer>().sprite = Art.Sprite("Teleport Boss Core");
        return go;
    }

    static GameObject FloatingBoss(Kit kit, GameObject replacement)
    {
        // The two states set no projectile or fire points. The first is shielded, with blades at
        // 90 and smartMovement on. The second is unshielded, with blades at 600, force 14 and a
        // speed cap of 4.
        var go = Body("Floating Enemy BOSS", kit, 800f, 20f, 4f, 1f, 40, 30, true);
        var b = go.AddComponent<FloatingEnemyBOSS>();
        b.enemyToReplace = replacement;
        b.bossStates = new[]
        {
            new FloatingBossState { newSprite = Art.Sprite("Floating Boss"), rotatorSpeed = 90f, shielded = true, blade = false,
                moveForce = 8f, maxVelocity = 2f, lookSpeed = 8f, smartMovement = true },
            new FloatingBossState { newSprite = Art.Sprite("Floating Boss Blade"), rotatorSpeed = 600f, shielded = false, blade = true,
                moveForce = 14f, maxVelocity = 4f, lookSpeed = 8f, smartMovement = false },
        };
        b.rb = go.GetComponent<Rigidbody2D>();
        b.rayPos = RayPos(go, 1.1f);
        // The graphics are held upright; the blades under them spin at the state's speed.
        b.graphics = SpriteOf(go).gameObject;
        // Blades is a child of the Sprite child, so Sprite stays child 0 of the body for SpriteOf.
        var blades = Part(b.graphics, "Blades");
        blades.AddComponent<SpriteRenderer>().sprite = Art.Sprite("Floating Boss Blades");
        b.graphicRotator = blades.AddComponent<Rotator>();
        b.spriteRenderers = new[] { SpriteOf(go) };
        b.stateSwitchEffect = Part(go, "State Switch Effect").AddComponent<ParticleSystem>();
        b.shieldAnimator = Shield(go, kit, 1.4f);
        b.stateDuration = 10f;
        b.stateSwitchTime = 0.5f;
        return go;
    }

    // ---------------------------------------------------------------- shared shapes

    /// <summary>
    /// The root of an enemy: tag, layer, body, sprite, EnemyControl and EnemyDrop.
    /// </summary>
    static GameObject Body(string name, Kit kit, float health, float bulletDamage, float chanceToSpawn, float radius, int xp, int gold, bool boss = false)
    {
        var go = Host.Prefab(name);
        go.tag = "Enemy";
        go.layer = EnemyLayer;
        var rb = go.AddComponent<Rigidbody2D>();
        rb.mass = 1f;
        rb.drag = 1f;
        go.AddComponent<CircleCollider2D>().radius = radius;
        // Sprite must be the first child, because SpriteOf reads child 0; the rigidbody and
        // collider above are components, not children.
        Part(go, "Sprite").AddComponent<SpriteRenderer>().sprite = Art.Sprite(name);

        var drop = go.AddComponent<EnemyDrop>();
        var control = go.AddComponent<EnemyControl>();
        control.health = health;
        control.bulletDamage = bulletDamage;
        // Bosses wait 1.5 seconds before attacking against 1 for regular enemies, and are stunned
        // for 0.5 seconds against 2.
        control.timeBeforeAttacking = boss ? 1.5f : 1f;
        control.stunTime = boss ? 0.5f : 2f;
        control.percentChanceToSpawn = chanceToSpawn;
        control.enemyDrop = drop;
        // Kit created the boss death effect with camera shake on, and the regular one without.
        control.deathEffect = boss ? kit.bossDeathEffect : kit.deathEffect;

        drop.crystal = kit.crystal;
        drop.bigXpOrb = kit.bigXpOrb;
        drop.smallXpOrb = kit.smallXpOrb;
        drop.goldDrop = kit.gold;
        drop.xpText = kit.xpText;
        drop.crystals = true;
        // Regular enemies have a 5 percent crystal chance for at most 2; bosses have 100 percent
        // for at most 5. Gold and power drop at 100 percent for both, with power capped at 2 or
        // 10.
        drop.maxCrystalCount = boss ? 5 : 2;
        drop.percentChanceForCrystals = boss ? 100f : 5f;
        drop.XP = true;
        drop.XPCount = xp;
        drop.gold = true;
        drop.goldCount = gold;
        drop.percentChangeForGold = 100f;
        drop.powerCharge = true;
        drop.maxPowerCount = boss ? 10 : 2;
        drop.percentChangeForPower = 100f;
        return go;
    }

    /// <summary>
    /// A boss shield: a trigger tagged "Enemy Shield" with its animator.
    /// </summary>
    static Animator Shield(GameObject boss, Kit kit, float radius)
    {
        // The shield is a child, so it moves with the boss; as a trigger collider it reports
        // contacts without pushing bodies.
        var go = Part(boss, "Shield");
        go.tag = "Enemy Shield";
        go.layer = EnemyShieldLayer;
        var col = go.AddComponent<CircleCollider2D>();
        col.radius = radius;
        col.isTrigger = true;
        go.AddComponent<SpriteRenderer>().sprite = Art.Sprite("Enemy Shield");
        var animator = go.AddComponent<Animator>();
        var shield = go.AddComponent<EnemyShield>();
        shield.health = 300f;
        shield.breakEffect = kit.shieldBreakEffect;
        // It returns the Animator, which the bosses keep as shieldAnimator; the EnemyShield with
        // 300 health is reached only through the object.
        return animator;
    }

    /// <summary>
    /// An enemy shot: a body pushed along its up axis that hurts the player it touches. Its
    /// damage stays 10 when the shooter does not set it from its EnemyControl.
    /// </summary>
    static GameObject Shot(string name, float speed, float radius, GameObject hitEffect, float lifetime = 4f)
    {
        var go = Host.Prefab(name);
        go.layer = EnemyProjectileLayer;
        var rb = go.AddComponent<Rigidbody2D>();
        rb.mass = 1f;
        // Zero drag leaves the shot's velocity undamped; mass stays 1.
        rb.drag = 0f;
        go.AddComponent<CircleCollider2D>().radius = radius;
        go.AddComponent<SpriteRenderer>().sprite = Art.Sprite(name);
        var p = go.AddComponent<EnemyProjectile>();
        p.damage = 10f;
        p.speed = speed;
        p.lifetime = lifetime;
        p.rb = rb;
        p.hitEffect = hitEffect;
        return go;
    }

    /// <summary>
    /// A pickup: a solid body the player touches.
    /// </summary>
    static GameObject Pickup(string name, float radius)
    {
        var go = Host.Prefab(name);
        go.layer = PickupLayer;
        var rb = go.AddComponent<Rigidbody2D>();
        // A drag of 3 damps any velocity a pickup is given, so it slows to a stop.
        rb.drag = 3f;
        go.AddComponent<CircleCollider2D>().radius = radius;
        go.AddComponent<SpriteRenderer>().sprite = Art.Sprite(name);
        return go;
    }

    /// <summary>
    /// The body's sprite, the first part that Body makes.
    /// </summary>
    static SpriteRenderer SpriteOf(GameObject enemy)
    {
        // GetChild(0) throws if the enemy has no children, and returns the wrong part if anything
        // was parented before Sprite.
        return enemy.transform.GetChild(0).GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Count muzzles evenly round the body, the first turned by start degrees.
    /// </summary>
    static Transform[] Ring(GameObject parent, int count, float radius, float start)
    {
        var points = new Transform[count];
        for (int i = 0; i < count; i++)
        {
            // For count 4 and start 0 the angles are 0, 90, 180 and 270. The +90 puts angle 0
            // straight up at (0, r) and angle 90 at (-r, 0), going counter-clockwise. Each muzzle
            // is rotated by its angle, so its up axis points outward. A count of 0 yields an empty
            // array without dividing.
            float angle = start + 360f / count * i;
            float rad = (angle + 90f) * Mathf.Deg2Rad;
            points[i] = FirePoint(parent, Mathf.Cos(rad) * radius, Mathf.Sin(rad) * radius, angle);
        }
        return points;
    }

    /// <summary>
    /// The point the obstacle and sight rays start from, just ahead of the body.
    /// </summary>
    static Transform RayPos(GameObject parent, float y)
    {
        // Callers pass a y just past the body radius: 0.5 for radius 0.4, 1.1 for 1.0.
        return Part(parent, "Ray Pos", 0f, y).transform;
    }

    static TrailRenderer Trail(GameObject parent, string name, float x, float y)
    {
        var trail = Part(parent, name, x, y).AddComponent<TrailRenderer>();
        // Every trail starts out emitting, with a 0.4 second time.
        trail.time = 0.4f;
        trail.emitting = true;
        return trail;
    }

    static LineRenderer Beam(GameObject parent, string name)
    {
        var line = Part(parent, name).AddComponent<LineRenderer>();
        // Zero width and disabled, so nothing shows until the laser enables and widens it.
        line.startWidth = 0f;
        line.endWidth = 0f;
        line.enabled = false;
        return line;
    }

    /// <summary>
    /// A charge glow, clear until the laser charges it.
    /// </summary>
    static SpriteRenderer Glow(GameObject parent, string name, float x, float y)
    {
        var glow = Part(parent, name, x, y).AddComponent<SpriteRenderer>();
        glow.sprite = Art.Sprite(name);
        // A red tint with zero alpha.
        glow.color = new Color(1f, 0.2f, 0.2f, 0f);
        return glow;
    }
}
