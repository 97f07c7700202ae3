/*
 * Builds the GameObjects that scenes share: named sprites and clips, the menu's SaveManager with
 * its sounds and tables, and the three tower prefabs. SaveManagerObject calls Tower once per
 * tower. Tower makes a turret prefab, that turret's shot prefab, and a crate whose TurretBox holds
 * four upgrade levels. Every child goes through Part. Sound, Ui and FirePoint each add one
 * component to a fresh child, and Effect wraps an FX around a single ParticleSystem.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Blank placeholders for the art and sounds that the scenes name, and the parts that the menu and
/// the stages build alike.
/// </summary>
public static class Art
{
    // Player and turret shots' layer (no sight ray stops on it).
    public const int ShotLayer = 16;
    // The ship's drones and shields (no sight ray stops on them).
    public const int ShipPartLayer = 15;

    // The store's item counts; the save's equipped indexes and owned bits run over them.
    public const int WeaponCount = 6, ShipCount = 4, TrailCount = 4, AbilityCount = 7;

    /// <summary>
    /// Six entries, one per weapon as WeaponCount counts them. SaveManagerObject hands this same
    /// array to each SaveManager, so an element written there changes it here too; readonly guards
    /// only the field.
    /// </summary>
    public static readonly int[] WeaponDps = { 100, 120, 80, 90, 80, 50 };
    /// <summary>
    /// Seven names, one per ability as AbilityCount counts them.
    /// </summary>
    public static readonly string[] AbilityNames = { "Rush", "Pulse", "Slowdown", "Speed", "Vex", "Shield", "Pilfer" };
    /// <summary>
    /// Three names in the order that Tower's name table and SaveManagerObject's towers use: 0
    /// Blaster, 1 Pulse, 2 Bouncer.
    /// </summary>
    public static readonly string[] TowerNames = { "Blaster Tower", "Pulse Tower", "Bouncer Tower" };

    public static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }

    public static AudioClip Clip(string name, float seconds = 1f)
    {
        // The length defaults to one second when the caller gives none.
        return new AudioClip { name = name, length = seconds };
    }

    /// <summary>
    /// The SaveManager as the menu holds it: its sounds, weapon DPS, names and tower prefabs.
    /// </summary>
    public static SaveManager SaveManagerObject()
    {
        var go = new GameObject("Save Manager");
        var save = go.AddComponent<SaveManager>();
        // Each sound is its own child AudioSource under the Save Manager object, named after the
        // sound, with a clip of the same name.
        save.levelUpSound = Sound(go, "Level Up Sound");
        save.buttonClickSound = Sound(go, "Button Click Sound", 0.1f);
        save.equipSound = Sound(go, "Equip Sound", 0.2f);
        save.equipSound2 = Sound(go, "Equip Sound 2", 0.2f);
        save.buySound = Sound(go, "Buy Sound");
        save.skillUnlockSound = Sound(go, "Skill Unlock Sound");
        save.skillSellSound = Sound(go, "Skill Sell Sound");
        // These three start muted; the other four sounds stay audible.
        save.buttonClickSound.mute = true;
        save.equipSound.mute = true;
        save.equipSound2.mute = true;
        save.weaponsDps = WeaponDps;
        save.abilityNames = AbilityNames;
        save.towerNames = TowerNames;
        // Blaster is not static and fires plain shots with no bounces. Pulse is static and fires
        // blast shots. Bouncer is not static and its shots get 2 bounces.
        save.towers = new[] { Tower(0, false, false, 0f), Tower(1, true, true, 0f), Tower(2, false, false, 2f) };
        // Four labels, one per trail as TrailCount counts them.
        save.trailLengths = new[] { "Short", "Medium", "Long", "Very Long" };
        return save;
    }

    /// <summary>
    /// A tower prefab: the crate (TurretBox with its levels) that builds and upgrades its turret.
    /// </summary>
    public static GameObject Tower(int index, bool isStatic, bool blast, float bounces)
    {
        // The index must be 0 to 2; any other value throws IndexOutOfRangeException before
        // anything is built.
        string name = new[] { "Blaster", "Pulse", "Bouncer" }[index];
        var turretPrefab = Host.Prefab(name + " Turret");
        var turret = turretPrefab.AddComponent<Turret>();
        Part(turretPrefab, "Graphics").AddComponent<SpriteRenderer>();
        turret.isStatic = isStatic;
        // A blast turret's single fire point sits on the turret's centre; the others sit 0.5 along
        // its local y.
        turret.firePoints = new[] { Part(turretPrefab, "Fire Point", 0f, blast ? 0f : 0.5f).transform };
        turret.shootSound = Sound(turretPrefab, "Turret Shoot Sound", 0.2f);
        var shotGo = Host.Prefab(name + " Turret Shot");
        shotGo.layer = ShotLayer;
        var shot = shotGo.AddComponent<TurretProjectile>();
        shot.rb = shotGo.AddComponent<Rigidbody2D>();
        shotGo.AddComponent<CircleCollider2D>().radius = 0.1f;
        // A blast shot gets speed 0 and a blast radius of 2.5; a plain shot moves at 12 with
        // radius 1.
        shot.speed = blast ? 0f : 12f;
        shot.lifetime = 1.5f;
        shot.blast = blast;
        shot.blastRadius = blast ? 2.5f : 1f;
        shot.numberOfBounces = bounces;
        shot.hitEffect = Effect(name + " Turret Hit Effect", 0.5f);
        shot.bounceEffect = Effect(name + " Turret Bounce Effect", 0.5f);
        shot.bigBlastEffect = Effect(name + " Turret Big Blast Effect", 0.5f);
        shot.bigestBlastEffect = Effect(name + " Turret Biggest Blast Effect", 0.5f);
        shot.hitEffects = new GameObject[0];
        shot.bounceEffects = new GameObject[0];
        turret.projectile = shotGo;

        var crate = Host.Prefab(name + " Tower");
        Part(crate, "Crate").AddComponent<SpriteRenderer>().sprite = Art.Sprite(name + " Crate");
        var box = crate.AddComponent<TurretBox>();
        box.turretPrefab = turretPrefab;
        box.turretName = name + " Tower";
        box.levels = new TurretBox.TurretLevels[4];
        for (int l = 0; l < box.levels.Length; l++)
        {
            // Level l costs 30 + 40l, so levels 1 to 4 cost 30, 70, 110 and 150. For a non-blast
            // tower, damage runs 10 to 25, fire rate 2 to 3.5 and range 5 to 6.5. A blast tower
            // starts at 15, 1 and 2.5 instead. Look speed runs 6 to 9, and the sprites are named
            // Lv1 to Lv4.
            box.levels[l] = new TurretBox.TurretLevels
            {
                cost = 30 + 40 * l,
                newDamage = (blast ? 15 : 10) + 5 * l,
                newFireRate = (blast ? 1f : 2f) + 0.5f * l,
                newLookSpeed = 6 + l,
                newRange = (blast ? 2.5f : 5f) + 0.5f * l,
                newSprite = Art.Sprite(name + " Turret Lv" + (l + 1))
            };
        }
        box.selectButton = Ui<Button>(crate, "Select Button");
        box.buyRange = 2.5f;
        box.buildEffect = Effect(name + " Build Effect", 1f);
        return crate;
    }

    public static GameObject Part(GameObject parent, string name, float x = 0f, float y = 0f)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    public static AudioSource Sound(GameObject parent, string name, float seconds = 0.5f)
    {
        var source = Part(parent, name).AddComponent<AudioSource>();
        source.clip = Art.Clip(name, seconds);
        return source;
    }

    public static Sprite[] Sprites(string name, int count)
    {
        var sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
            sprites[i] = Art.Sprite(name + " " + i);
        return sprites;
    }

    public static AudioMixerGroup Group(AudioMixer mixer, string name)
    {
        return new AudioMixerGroup { name = name, audioMixer = mixer };
    }

    /// <summary>
    /// An effect prefab that removes itself after its lifetime, optionally shaking the camera.
    /// </summary>
    public static GameObject Effect(string name, float lifetime, bool shake = false, bool autoDestroy = true)
    {
        var go = Host.Prefab(name);
        var fx = go.AddComponent<FX>();
        fx.lifetime = lifetime;
        fx.autoDestroy = autoDestroy;
        fx.cameraShake = shake;
        fx.particleSystemsToStop = new[] { go.AddComponent<ParticleSystem>() };
        return go;
    }

    public static void Wall(string name, float x, float y, float w, float h)
    {
        // Walls are unparented and placed in world space, and carry a box collider but no
        // renderer.
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0f);
        go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
    }

    public static T Ui<T>(GameObject parent, string name) where T : Component
    {
        return Part(parent, name).AddComponent<T>();
    }

    public static Transform FirePoint(GameObject parent, float x, float y, float angle)
    {
        var t = Part(parent, "Fire Point").transform;
        t.localPosition = new Vector3(x, y, 0f);
        t.localRotation = Quaternion.Euler(0f, 0f, angle);
        return t;
    }
}
