/*
 * Builds a stage scene entirely in code: Build creates the managers, camera, music, scenery, spawn
 * planet, HUD, player, abilities, waves, turret crates and the pause, game-over and fader
 * canvases, then fills each component's fields and button listeners with objects made earlier in
 * the same call. The order matters: the HUD canvas and its two sticks must exist before Player,
 * which stores them, and the player must exist before the HUD fields that reuse its sprite
 * renderer and health bar. One audio mixer is shared by music, abilities, pause and fader. The
 * tutorial flag turns the wave spawner off, picks the pause menu's quit button and adds the
 * tutorial's hint canvas and targets.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using static Art;

/// <summary>
/// The stage scenes, as their scene files hold them: "Stage 1" and the "Tutorial Stage".
/// </summary>
public static partial class Scenes
{
    /// <summary>
    /// Stage 1 is stage number 1 with the wave spawner running.
    /// </summary>
    static void BuildStage1()
    {
        StageScene.Build(1, false);
    }

    /// <summary>
    /// The tutorial is stage number 2 and passes the tutorial flag, which switches off waves and
    /// adds the hint canvas.
    /// </summary>
    static void BuildTutorialStage()
    {
        StageScene.Build(2, true);
    }
}

/// <summary>
/// Builds a stage: the objects with the game's components and their inspector values, and the
/// prefabs they instantiate. Sizes and positions are in world units; the player starts at the
/// origin, the enemies come out of a spawn planet ten units north.
///
/// Layers (see EnemyPrefabs for the enemies' own): 0 Default for walls, blocks and barrels;
/// 8 Player for the ship's body; 15 for the ship's drones and shields (no sight ray stops on
/// them); 16 for player and turret shots (no sight ray stops on them); 17 for the planet's
/// collider that keeps the ship off it between waves (the turrets' sight skips it); 21, the
/// pickups' layer, for the spawn planet's trigger (no ray stops on it).
/// </summary>
static class StageScene
{
    /// <summary>
    /// Given only to the between-waves collider, which is a child of the planet; the planet object
    /// itself sits on the pickups' layer.
    /// </summary>
    const int PlanetLayer = 17;

    public static void Build(int stageNumber, bool tutorial)
    {
        // The single mixer for the whole stage: music, the pause menu's two groups, the ability
        // manager and the fader all take it or a group from it.
        var mixer = new AudioMixer();

        // Objects that the menu carries over (DontDestroyOnLoad); these copies let a stage start
        // on its own and destroy themselves when the menu's are already there.
        SaveManagerObject();
        // Built unconditionally; a duplicate is left to remove itself, as the comment above says.
        new GameObject("Game Manager").AddComponent<GameManager>();

        var info = new GameObject("Stage Info").AddComponent<StageInfo>();
        info.stageNumber = stageNumber;
        info.isTutorialStage = tutorial;
        // Four wave counts, one per medal; they pair by index with the four medals built for the
        // game-over menu, Bronze first and Platinum last.
        info.medalWaveRequirement = new[] { 5, 10, 20, 30 };

        var camera = new GameObject("Main Camera");
        // Ten units back on z, so it looks onto the plane where the player starts at the origin.
        camera.transform.position = new Vector3(0f, 0f, -10f);
        // The controller's animator is one on the camera object itself.
        camera.AddComponent<CameraController>().camAnim = camera.AddComponent<Animator>();
        // Its player field is filled in once the player exists, further down.
        var listener = new GameObject("Audio Listener").AddComponent<AudioListenerControl>();

        var music = new GameObject("Music Manager").AddComponent<MusicManager>();
        music.music = Group(mixer, "Music");
        music.tracks = new AudioSource[3];
        for (int i = 0; i < music.tracks.Length; i++)
            music.tracks[i] = Sound(music.gameObject, "Stage Track " + i, 40f);
        // One flag per track, same length as tracks, all false at start.
        music.tracksPlayed = new bool[music.tracks.Length];

        // Scenery: the stage grid and its background, walls, blocks and barrels.
        var colors = new GameObject("Stage Color Controller").AddComponent<StageColorController>();
        colors.grid = Part(colors.gameObject, "Grid");
        // The grid's tilemap carries the stage's blue tint.
        colors.grid.AddComponent<Tilemap>().color = new Color(0.2f, 0.6f, 1f, 1f);
        colors.bg = Part(colors.gameObject, "Background").AddComponent<TilemapRenderer>();
        colors.bg.sharedMaterial = new Material();
        // Walls at y ±15 and x ±17 frame the origin; the horizontal pair spans 34 = 2 × 17 and the
        // vertical pair 30 = 2 × 15, so each pair reaches the other pair's lines and the corners
        // close.
        Wall("North Wall", 0f, 15f, 34f, 1f);
        Wall("South Wall", 0f, -15f, 34f, 1f);
        Wall("West Wall", -17f, 0f, 1f, 30f);
        Wall("East Wall", 17f, 0f, 1f, 30f);
        var blocks = new GameObject("Destroyable Blocks");
        // Four blocks mirror each other across x = 0 at y 3 and y −6; the fifth, at (−9.5, 1),
        // sits next to the west barrel at (−8, 1).
        foreach (var p in new[] { new Vector2(-5f, 3f), new Vector2(5f, 3f), new Vector2(-5f, -6f), new Vector2(5f, -6f), new Vector2(-9.5f, 1f) })
            Block(blocks, p);
        var barrels = new GameObject("Explosive Barrels");
        // The two barrels mirror each other at x ±8 on the same row as the lone block.
        foreach (var p in new[] { new Vector2(-8f, 1f), new Vector2(8f, 1f) })
            Barrel(barrels, p);

        // The spawn planet: the spawn points around it, the trigger that flashes when an enemy
        // comes out, and the collider that keeps the player off it between waves.
        var planet = new GameObject("Spawn Planet");
        planet.transform.position = new Vector3(0f, 10f, 0f);
        // The object's layer also applies to the trigger collider added to it below.
        planet.layer = EnemyPrefabs.PickupLayer;
        var spawner = planet.AddComponent<SpawnerController>();
        var spawnTrigger = planet.AddComponent<CircleCollider2D>();
        // Radius 3, smaller than the between-waves collider's 3.5 and larger than the ring of
        // spawn points at 2.
        spawnTrigger.radius = 3f;
        spawnTrigger.isTrigger = true;
        spawner.spawnEffect = Part(planet, "Spawn Effect").AddComponent<ParticleSystem>();
        // Four spawn points, a quarter turn apart on a circle of radius 2 around the planet.
        var spawnPoints = new Transform[4];
        for (int i = 0; i < spawnPoints.Length; i++)
        {
            // i = 0 gives (2, 0), i = 1 gives about (0, 2), i = 2 about (−2, 0), i = 3 about (0,
            // −2); the cosine and sine of these float angles are tiny rather than exactly zero at
            // the quarter turns.
            float a = i * Mathf.PI / 2f;
            spawnPoints[i] = Part(planet, "Spawn Point " + i, 2f * Mathf.Cos(a), 2f * Mathf.Sin(a)).transform;
        }
        var betweenWaves = Part(planet, "Between Waves Collider");
        betweenWaves.layer = PlanetLayer;
        // At 3.5 it reaches past the 3-unit trigger, so the ship is held off before it overlaps
        // the spawn ring; it goes to the player as its between-waves collider.
        betweenWaves.AddComponent<CircleCollider2D>().radius = 3.5f;

        // The HUD canvas first: the player's scripts point into it.
        var hudCanvas = Canvas("Player Hud");
        // Kept for the game-over menu, which is given this group as the player HUD's canvas group.
        var hudGroup = hudCanvas.AddComponent<CanvasGroup>();
        var moveStick = Part(hudCanvas, "Move Joystick").AddComponent<FixedJoystick>();
        var fireStick = Part(hudCanvas, "Fire Joystick").AddComponent<FixedJoystick>();

        // Needs both sticks and the between-waves collider, so it comes after them and before any
        // HUD field that reads the player's parts.
        var player = Player(moveStick, fireStick, betweenWaves);
        var pc = player.GetComponent<PlayerController>();
        // Filled in now that the player exists; the listener object was made before it.
        listener.player = player.transform;

        // The HUD component lives on the same canvas object as its widgets.
        var hud = hudCanvas.AddComponent<PlayerHud>();
        hud.waveStartSound = Sound(hudCanvas, "Wave Start Sound");
        hud.waveCompleteSound = Sound(hudCanvas, "Wave Complete Sound");
        hud.abilityActivateSound = Sound(hudCanvas, "Ability Activate Sound");
        hud.abilityDeactivateSound = Sound(hudCanvas, "Ability Deactivate Sound");
        hud.xpMultiplierUpSound = Sound(hudCanvas, "XP Multiplier Up Sound");
        hud.xpMultiplierDownSound = Sound(hudCanvas, "XP Multiplier Down Sound");
        // One symbol per ability and one per weapon, using the counts from Art.
        hud.abilitySymbols = Sprites("Ability Symbol", AbilityCount);
        hud.weaponSymbols = Sprites("Weapon Symbol", WeaponCount);
        hud.healthBar = Ui<Image>(hudCanvas, "Health Bar");
        // Starts full; the same Image is then handed to the player controller, so both write to
        // one bar.
        hud.healthBar.fillAmount = 1f;
        pc.healthBar = hud.healthBar;
        hud.healthBarPercentageFront = Ui<Text>(hudCanvas, "Health Percentage Front");
        hud.healthBarPercentageBack = Ui<Text>(hudCanvas, "Health Percentage Back");
        hud.newWaveText = Ui<Text>(hudCanvas, "New Wave Text");
        // The animator stays on the text's object and is not kept in a field.
        hud.newWaveText.gameObject.AddComponent<Animator>();
        hud.waveCompleteText = Ui<Text>(hudCanvas, "Wave Complete Text");
        hud.waveCompleteText.gameObject.AddComponent<Animator>();
        hud.nextWaveRefresh = Ui<Image>(hudCanvas, "Next Wave Refresh");
        hud.crystals = Ui<Text>(hudCanvas, "Crystals");
        hud.crystalAmountAnimator = hud.crystals.gameObject.AddComponent<Animator>();
        hud.xpBar = Ui<Image>(hudCanvas, "XP Bar");
        hud.xpAnimator = hud.xpBar.gameObject.AddComponent<Animator>();
        hud.playerLevel = Ui<Text>(hudCanvas, "Player Level");
        hud.levelAnimator = hud.playerLevel.gameObject.AddComponent<Animator>();
        hud.maxLevelGraphic = Part(hudCanvas, "Max Level Graphic");
        // Hidden at start.
        hud.maxLevelGraphic.SetActive(false);
        var switchButton = Ui<Button>(hudCanvas, "Weapon Switch Button");
        // The button calls the same handler that the start program calls directly to switch
        // weapons.
        switchButton.onClick.AddListener(hud.SwitchWeapon);
        hud.weaponSwitchButton = switchButton.gameObject;
        hud.currentWeaponSymbol = Ui<Image>(switchButton.gameObject, "Current Weapon Symbol");
        hud.goldAmount = Ui<Text>(hudCanvas, "Gold Amount");
        hud.goldAnimator = hud.goldAmount.gameObject.AddComponent<Animator>();
        hud.powerBar = Ui<Image>(hudCanvas, "Power Bar");
        hud.powerBarAnimator = hud.powerBar.gameObject.AddComponent<Animator>();
        hud.powerBarFullGlow = Part(hud.powerBar.gameObject, "Power Bar Full Glow");
        // The glow starts hidden.
        hud.powerBarFullGlow.SetActive(false);
        hud.abilityButton = Ui<Button>(hudCanvas, "Ability Button");
        hud.abilityButton.onClick.AddListener(hud.SpecialAbility);
        // Starts off; the start program only uses the ability once this becomes interactable.
        hud.abilityButton.interactable = false;
        hud.abilitySymbol = Ui<Image>(hud.abilityButton.gameObject, "Ability Symbol");
        // Parented to the player rather than the canvas.
        hud.abilityUseEffect = Part(player, "Ability Use Effect").AddComponent<ParticleSystem>();
        // The very renderer the player controller draws with, which is why the player is built
        // before this line.
        hud.playerSprite = pc.spriteRend;
        hud.abilityActiveC = new Color(1f, 0.85f, 0.3f, 1f);
        hud.abilityInactiveC = Color.white;
        hud.xpMultiplier = Ui<Text>(hudCanvas, "XP Multiplier");
        // Starts at x1, matching the first multiplier color below.
        hud.xpMultiplier.text = "x1";
        hud.xpMultiplierAnimator = hud.xpMultiplier.gameObject.AddComponent<Animator>();
        // Two images, a frame and a glow, both children of the multiplier text.
        hud.xpMultiplierImages = new[] { Ui<Image>(hud.xpMultiplier.gameObject, "XP Multiplier Frame"), Ui<Image>(hud.xpMultiplier.gameObject, "XP Multiplier Glow") };
        hud.killStreak = Part(hudCanvas, "Kill Streak");
        hud.killStreakText = Ui<Text>(hud.killStreak, "Kill Streak Text");
        hud.killStreakAnimator = hud.killStreak.AddComponent<Animator>();
        // Five colors named one to five for the multiplier's steps, starting with white.
        hud.xpMultiplierOne = Color.white;
        hud.xpMultiplierTwo = new Color(0.4f, 1f, 0.4f, 1f);
        hud.xpMultiplierThree = new Color(0.3f, 0.7f, 1f, 1f);
        hud.xpMultiplierFour = new Color(0.8f, 0.4f, 1f, 1f);
        hud.xpMultiplierFive = new Color(1f, 0.7f, 0.2f, 1f);

        // One icon object per ability, AbilityCount in all, the same count as the ability symbols
        // above.
        var abilityButtons = new GameObject[AbilityCount];
        var abilityIcons = Part(hudCanvas, "Ability Icons");
        for (int i = 0; i < AbilityCount; i++)
            abilityButtons[i] = Ui<Image>(abilityIcons, "Ability Icon " + i).gameObject;
        abilityIcons.AddComponent<AbilityButtonManager>().abilityButtons = abilityButtons;

        var abilities = new GameObject("Ability Manager").AddComponent<AbilityManager>();
        abilities.masterMixer = mixer;
        // The pulse blast gets a short 0.5 and its effect 1 with the extra flag set, both made by
        // Effect.
        abilities.pulseBlast = Effect("Pulse Blast", 0.5f);
        abilities.pulseBlastEffect = Effect("Pulse Blast Effect", 1f, true);
        abilities.abilityShield = Part(player, "Ability Shield");
        // On the ship-part layer, which the scene's collision setup keeps from touching player and
        // turret shots and from touching the ship.
        abilities.abilityShield.layer = ShipPartLayer;
        abilities.abilityShieldA = abilities.abilityShield.AddComponent<Animator>();
        // A quarter of normal speed for whatever the ability manager slows.
        abilities.slowdownFactor = 0.25f;

        // Waves: every enemy type and boss, in levels that controlled waves open up.
        var enemies = EnemyPrefabs.Enemies();
        // Enemies must hold at least six entries and bosses at least two, since indices up to 5
        // and 1 are read below.
        var bosses = EnemyPrefabs.Bosses();
        var waveSpawner = new GameObject("Wave Spawner").AddComponent<WaveSpawner>();
        // Four levels: the first three pair two enemy types each, the fourth holds every boss.
        waveSpawner.enemyLevels = new[]
        {
            Level(enemies[0], enemies[1]),
            Level(enemies[2], enemies[4]),
            Level(enemies[3], enemies[5]),
            Level(bosses)
        };
        waveSpawner.spawnPoints = spawnPoints;
        // At most 8 active, raised to 10 by the controlled wave at 4.
        waveSpawner.maxActiveAtOnce = 8;
        waveSpawner.wavesBeforeNewEnemy = 5;
        waveSpawner.wavesBeforeNewCount = 5;
        waveSpawner.waveToBeginIncreasingEnemytDifficulty = 1;
        waveSpawner.changeInEnemyCount = 1;
        waveSpawner.difficultyIncreasePerWave = 0.05f;
        waveSpawner.timeBetweenSpawns = 1f;
        // A factor just under one; applied n times it gives 0.995^n, for example about 0.61 of the
        // starting second after 100 times.
        waveSpawner.spawnTimeMultiplier = 0.995f;
        waveSpawner.startingWave = 1;
        waveSpawner.timeBetweenWaves = 5f;
        // Ten health between waves, with replenishing switched on two lines down.
        waveSpawner.healthGainedBetweenWaves = 10;
        waveSpawner.ignoreBossEnemyLimits = true;
        waveSpawner.replenishHealthBetweenWaves = true;
        // Four controlled waves; their numbers are set by the Wave helper at the bottom of this
        // class.
        var waves = new List<WaveSpawner.Wave>
        {
            // Wave 2 is set by hand and opens the second enemy level.
            Wave(2, new ControlledWave { updateEnemyLevel = true, newEnemyLevel = 2 }, Spawn(enemies[1], 2), Spawn(enemies[2], 2)),
            // Wave 4 only raises the level and the cap, then spawns at random.
            Wave(4, new ControlledWave { onlyUpdateVariables = true, updateEnemyLevel = true, newEnemyLevel = 3, updateMaxEnemyCount = true, newMaxEnemyCount = 10, autoChangeEnemyCount = true, useMultiplierOnTimeBetweenSpawns = true }),
            // Boss waves.
            Wave(5, new ControlledWave { timeBetweenSpawns = 2f }, Spawn(bosses[0], 1), Spawn(enemies[0], 3)),
            Wave(10, new ControlledWave { updateEnemyLevel = true, newEnemyLevel = 4, autoChangeEnemyLevel = true }, Spawn(bosses[1], 1), Spawn(enemies[3], 2))
        };
        // The spawner's wave list is a non-public instance field named waves, so it is set through
        // reflection; if that name changes, GetField returns null and the SetValue call throws.
        typeof(WaveSpawner).GetField("waves", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(waveSpawner, waves);
        // The tutorial runs no waves: its spawner stays switched off, so the stage keeps counting.
        waveSpawner.enabled = !tutorial;

        // Turret crates: placeholders that TurretManager swaps for the equipped tower.
        var turrets = new GameObject("Turret Manager").AddComponent<TurretManager>();
        // The manager is told whether this is the tutorial stage.
        turrets.isTutorial = tutorial;
        // Three crates: two mirrored at x ±3 below the player's start and one further south on the
        // centre line.
        var crates = new[] { new Vector2(-3f, -4f), new Vector2(3f, -4f), new Vector2(0f, -9f) };
        turrets.turretBoxes = new TurretBox[crates.Length];
        for (int i = 0; i < crates.Length; i++)
        {
            var box = Part(turrets.gameObject, "Turret Box " + i, crates[i].x, crates[i].y).AddComponent<TurretBox>();
            // No levels on the placeholder box.
            box.levels = new TurretBox.TurretLevels[0];
            // Placeholder only: it waits switched off until the manager replaces it.
            box.enabled = false;
            // The array keeps the boxes in the order of the positions above.
            turrets.turretBoxes[i] = box;
        }
        turrets.selectSprite = Part(turrets.gameObject, "Select Sprite");
        turrets.selectSprite.AddComponent<SpriteRenderer>().sprite = Art.Sprite("Turret Select");
        // Hidden until a crate is selected; the range marker below is its child, so it hides with
        // it.
        turrets.selectSprite.SetActive(false);
        turrets.turretRangeMarker = Part(turrets.selectSprite, "Range Marker").transform;
        // The buy panel; it starts inactive, and the start program buys whenever it shows.
        turrets.turretCanvas = Canvas("Turret Canvas");
        turrets.info = Ui<Text>(turrets.turretCanvas, "Info");
        turrets.cost = Ui<Text>(turrets.turretCanvas, "Cost");
        var buyButton = Ui<Button>(turrets.turretCanvas, "Buy Button");
        buyButton.onClick.AddListener(turrets.Buy);
        turrets.buttonText = Ui<Text>(buyButton.gameObject, "Button Text");
        // Cancel is wired without keeping the button in a field.
        Ui<Button>(turrets.turretCanvas, "Cancel Button").onClick.AddListener(turrets.Cancel);
        turrets.turretCanvas.SetActive(false);

        // Pause menu.
        var pauseCanvas = Canvas("Pause Menu");
        var pause = pauseCanvas.AddComponent<PauseMenu>();
        pause.sfxAudio = Group(mixer, "SFX");
        // The music group here and the one given to the music manager both come from the same
        // shared mixer.
        pause.musicAudio = Group(mixer, "Music");
        pause.sfxAudioToggle = Ui<Toggle>(pauseCanvas, "SFX Toggle");
        pause.sfxAudioToggle.onValueChanged.AddListener(pause.sfxControl);
        pause.musicAudioToggle = Ui<Toggle>(pauseCanvas, "Music Toggle");
        pause.musicAudioToggle.onValueChanged.AddListener(pause.musicControl);
        pause.animator = pauseCanvas.AddComponent<Animator>();
        pause.pauseMenuCanvas = pauseCanvas.GetComponent<Canvas>();
        // The Canvas and raycaster components are switched off rather than the object, so the
        // PauseMenu script on it stays active while nothing is drawn or clicked.
        pause.pauseMenuCanvas.enabled = false;
        pause.pauseMenuRaycaster = pauseCanvas.GetComponent<GraphicRaycaster>();
        pause.pauseMenuRaycaster.enabled = false;
        Ui<Button>(pauseCanvas, "Resume Button").onClick.AddListener(pause.Resume);
        // The tutorial gets a quit-tutorial button; a normal stage gets a quit button wired to
        // QuitToMenu.
        if (tutorial)
            Ui<Button>(pauseCanvas, "Quit Tutorial Button").onClick.AddListener(pause.QuitTutorial);
        else
            Ui<Button>(pauseCanvas, "Quit Button").onClick.AddListener(pause.QuitToMenu);
        // The pause button sits on the HUD canvas, since the pause canvas starts hidden.
        Ui<Button>(hudCanvas, "Pause Button").onClick.AddListener(pause.PauseGame);

        // Game over menu.
        var overCanvas = Canvas("Game Over Menu");
        var over = overCanvas.AddComponent<GameOverMenu>();
        over.wavesReachedText = Ui<Text>(overCanvas, "Waves Reached");
        over.enemiesKilledText = Ui<Text>(overCanvas, "Enemies Killed");
        over.xpEarnedText = Ui<Text>(overCanvas, "XP Earned");
        over.instanceNumberText = Ui<Text>(overCanvas, "Instance Number");
        over.canvas = overCanvas.GetComponent<Canvas>();
        // Same pattern as the pause menu: canvas and raycaster off, object and script on.
        over.canvas.enabled = false;
        over.canvasGR = overCanvas.GetComponent<GraphicRaycaster>();
        over.canvasGR.enabled = false;
        over.canvasAnimator = overCanvas.AddComponent<Animator>();
        // A canvas group is added for the menu's own object without being stored.
        overCanvas.AddComponent<CanvasGroup>();
        over.playerHudCanvasGroup = hudGroup;
        // Count sounds at 0.1 as their extra argument.
        over.waveCountSound = Sound(overCanvas, "Wave Count Sound", 0.1f);
        over.enemyCountSound = Sound(overCanvas, "Enemy Count Sound", 0.1f);
        over.newBestText = Part(overCanvas, "New Best Text");
        over.newBestGlow = Part(overCanvas, "New Best Glow");
        over.levelUp = Part(overCanvas, "Level Up");
        over.levelUpText = Ui<Text>(over.levelUp, "Level Up Text");
        over.levelUpGlow = Part(overCanvas, "Level Up Glow");
        // The best and level-up displays start hidden.
        foreach (var go in new[] { over.newBestText, over.newBestGlow, over.levelUp, over.levelUpGlow })
            go.SetActive(false);
        var medalNames = new[] { "Bronze", "Silver", "Gold", "Platinum" };
        // One main color per medal, in the same order as the names.
        var medalColors = new[] { new Color(0.8f, 0.5f, 0.2f, 1f), new Color(0.75f, 0.75f, 0.8f, 1f), new Color(1f, 0.8f, 0.2f, 1f), new Color(0.6f, 0.9f, 1f, 1f) };
        over.medals = new GameOverMenu.Medal[4];
        for (int i = 0; i < 4; i++)
        {
            var medal = Part(overCanvas, medalNames[i] + " Medal");
            over.medals[i] = new GameOverMenu.Medal
            {
                waveRequirement = Ui<Text>(medal, "Wave Requirement"),
                mainColor = medalColors[i],
                shadowColor = medalColors[i] * 0.5f,
                canvasGroup = medal.AddComponent<CanvasGroup>(),
                animator = medal.AddComponent<Animator>(),
                sound = Sound(medal, medalNames[i] + " Medal Sound")
            };
            // Each medal starts dimmed to a quarter opacity.
            over.medals[i].canvasGroup.alpha = 0.25f;
        }
        over.highestRanking = Ui<Text>(overCanvas, "Highest Ranking");
        // The animator and shadow stay on the text's object without being stored.
        over.highestRanking.gameObject.AddComponent<Animator>();
        over.highestRanking.gameObject.AddComponent<Shadow>();
        over.highestRankingGlow = Ui<Image>(overCanvas, "Highest Ranking Glow");
        // Both buttons call the game-over menu's handlers; the start program calls QuitToMenu
        // directly.
        Ui<Button>(overCanvas, "Retry Button").onClick.AddListener(over.Retry);
        Ui<Button>(overCanvas, "Quit Button").onClick.AddListener(over.QuitToMenu);

        // Scene fader: fades in on start, out before leaving for the menu or a retry.
        var faderCanvas = Canvas("Scene Fader");
        var fader = faderCanvas.AddComponent<SceneFader>();
        fader.image = Ui<Image>(faderCanvas, "Fade Image");
        // A straight ramp from 0 to 1 over one unit of time.
        fader.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        fader.blockRaycast = faderCanvas.GetComponent<GraphicRaycaster>();
        // Its raycaster starts off, so the fade image does not block clicks.
        fader.blockRaycast.enabled = false;
        fader.masterMixerGroup = mixer;
        // Set on both stage types.
        fader.loadingMainMenu = true;
        fader.loadingGraphics = Part(faderCanvas, "Loading Graphics");
        fader.loadingBar = Ui<Image>(fader.loadingGraphics, "Loading Bar");
        fader.loadingPercentage = Ui<Text>(fader.loadingGraphics, "Loading Percentage");
        fader.loadingInstanceNumber = Ui<Text>(fader.loadingGraphics, "Loading Instance Number");
        // The loading bar, percentage and instance number are children of this group and start
        // hidden with it.
        fader.loadingGraphics.SetActive(false);

        // Only the tutorial gets the hint canvas and its targets, built last so the HUD canvas
        // already exists.
        if (tutorial)
            Tutorial(hudCanvas);
    }

    /// <summary>
    /// The player's ship: body colliders per ship, weapons with their fire points, ship sprites
    /// and trail sets, shields, drones on their orbit and the effects its scripts spawn.
    /// </summary>
    static GameObject Player(Joystick moveStick, Joystick fireStick, GameObject betweenWaves)
    {
        // Tagged Player and put on the player layer, which the collision setup keeps apart from
        // the ship's parts and its own shots.
        var player = new GameObject("Player");
        player.tag = "Player";
        player.layer = EnemyPrefabs.PlayerLayer;
        var rb = player.AddComponent<Rigidbody2D>();
        player.AddComponent<Animator>();

        var body = player.AddComponent<PlayerBodyControl>();
        // One triangle collider per ship, all on the player object itself.
        body.colliders = new PolygonCollider2D[ShipCount];
        for (int i = 0; i < ShipCount; i++)
        {
            body.colliders[i] = player.AddComponent<PolygonCollider2D>();
            // The tip stays at (0, 0.5) and the base at y −0.4; the half width grows by 0.05 per
            // ship, so ship 0 is 0.35 wide on each side and ship 2 is 0.45.
            float w = 0.35f + 0.05f * i;
            body.colliders[i].points = new[] { new Vector2(0f, 0.5f), new Vector2(-w, -0.4f), new Vector2(w, -0.4f) };
        }

        var pc = player.AddComponent<PlayerController>();
        // Speed 4, 100 health and 2.5 seconds of immunity.
        pc.moveVelocity = 4f;
        pc.health = 100f;
        pc.immunityTime = 2.5f;
        pc.moveStick = moveStick;
        pc.fireStick = fireStick;
        pc.rb = rb;
        pc.body = body;
        pc.betweenWavesCollider = betweenWaves;
        // The main fire point sits 0.75 ahead of the centre with no angle.
        pc.firePoint = FirePoint(player, 0f, 0.75f, 0f);
        pc.shootSound = Sound(player, "Shoot Sound", 0.2f);
        pc.damageSound = Sound(player, "Damage Sound");
        pc.enragedSound = Sound(player, "Enraged Sound");
        pc.enragedEffects = Part(player, "Enraged Effects").AddComponent<ParticleSystem>();
        pc.hitExplosionForce = Effect("Player Hit Explosion Force", 0.25f);
        pc.playerHitEffect = Effect("Player Hit Effect", 1f);
        // Death and mega-blast hit effects pass the extra flag to Effect; the forces and plain hit
        // effect do not.
        pc.playerDeathEffect = Effect("Player Death Effect", 2f, true);
        pc.playerMegaBlastForce = Effect("Player Mega Blast Force", 0.25f);
        pc.playerMegaBlastHitEffect = Effect("Player Mega Blast Hit Effect", 1f, true);
        pc.spriteRend = Part(player, "Graphics").AddComponent<SpriteRenderer>();
        pc.bGSpriteRend = Part(player, "Graphics Background").AddComponent<SpriteRenderer>();
        pc.glow = Part(player, "Glow").AddComponent<Light>();

        // Weapons: blaster, twin, scatter, rapid (random barrel), piercer, launcher (explosive).
        var hit = Effect("Player Shot Hit Effect", 0.5f);
        var bounce = Effect("Player Shot Bounce Effect", 0.5f);
        // Six weapons: fire interval, random barrel choice, shot prefab, barrel x offsets and, for
        // Scatter only, a 15 spread.
        pc.weapons = new[]
        {
            Weapon(player, "Blaster", 0.2f, false, Shot("Blaster Shot", 20f, 14f, hit, bounce), new[] { 0f }),
            Weapon(player, "Twin", 0.25f, false, Shot("Twin Shot", 15f, 14f, hit, bounce), new[] { -0.2f, 0.2f }),
            Weapon(player, "Scatter", 0.45f, false, Shot("Scatter Shot", 12f, 12f, hit, bounce, bounces: 1), new[] { -0.2f, 0f, 0.2f }, 15f),
            Weapon(player, "Rapid", 0.1f, true, Shot("Rapid Shot", 9f, 16f, hit, bounce), new[] { -0.15f, 0.15f }),
            Weapon(player, "Piercer", 0.5f, false, Shot("Piercer Shot", 40f, 18f, hit, bounce, piercing: true), new[] { 0f }),
            Weapon(player, "Launcher", 0.7f, false, Shot("Launcher Shot", 35f, 10f, hit, bounce, explosive: true), new[] { 0f })
        };

        // For each ship, one sprite per weapon.
        pc.shipSprites = new PlayerController.PlayerShipSrites[ShipCount];
        pc.trailSets = new PlayerController.TrailSet[ShipCount];
        for (int s = 0; s < ShipCount; s++)
        {
            pc.shipSprites[s] = new PlayerController.PlayerShipSrites { shipSprites = Sprites("Ship " + s + " Weapon", WeaponCount) };
            var layout = Part(player, "Ship " + s + " Trails");
            // Each trail skin carries two trail renderers at ±0.2, −0.45, the same offsets the
            // trail spawner uses below.
            var skins = new GameObject[TrailCount];
            for (int t = 0; t < TrailCount; t++)
            {
                skins[t] = Part(layout, "Trail " + t);
                Part(skins[t], "Left Trail", -0.2f, -0.45f).AddComponent<TrailRenderer>();
                Part(skins[t], "Right Trail", 0.2f, -0.45f).AddComponent<TrailRenderer>();
            }
            pc.trailSets[s] = new PlayerController.TrailSet { shipLayout = layout, trailSkins = skins };
        }

        // Skill tree parts: two shields on the ship, two drones on an orbit that follows it.
        pc.shields = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            pc.shields[i] = Part(player, "Shield " + i);
            pc.shields[i].layer = ShipPartLayer;
            pc.shields[i].AddComponent<CircleCollider2D>().radius = 0.8f + 0.2f * i;
            pc.shields[i].AddComponent<SpriteRenderer>().sprite = Art.Sprite("Player Shield");
            pc.shields[i].SetActive(false);
        }
        // A root object of its own rather than a child of the player; PlayerOrbitals is given the
        // player's transform.
        var orbitals = new GameObject("Player Orbitals");
        orbitals.AddComponent<PlayerOrbitals>().player = player.transform;
        var orbit = Part(orbitals, "Drone Orbit");
        // The orbit turns at 180, carrying the drones on it.
        orbit.AddComponent<Rotator>().speed = 180f;
        pc.drones = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            // Drone 0 at x 1.3 and drone 1 at x −1.3, opposite each other on the orbit.
            var drone = Part(orbit, "Drone " + i, i == 0 ? 1.3f : -1.3f, 0f);
            drone.layer = ShipPartLayer;
            var col = drone.AddComponent<CircleCollider2D>();
            col.radius = 0.2f;
            // A trigger, so the drone does not push things physically.
            col.isTrigger = true;
            drone.AddComponent<SpriteRenderer>().sprite = Art.Sprite("Player Drone");
            var pd = drone.AddComponent<PlayerDrone>();
            pd.player = player.transform;
            pd.hitSound = Sound(drone, "Drone Hit Sound");
            pd.hitEffect = Part(drone, "Drone Hit Effect").AddComponent<ParticleSystem>();
            // Hidden at start like the shields.
            drone.SetActive(false);
            pc.drones[i] = drone;
        }

        var trails = Part(player, "Trail Spawner").AddComponent<TrailSpawner>();
        trails.startTimeBetweenSpawns = 0.05f;
        trails.prefab = Effect("Trail Particle", 0.5f);
        // Two spawn points at ±0.2, −0.45 under the trail spawner.
        trails.spawnpoints = new[] { Part(trails.gameObject, "Left", -0.2f, -0.45f).transform, Part(trails.gameObject, "Right", 0.2f, -0.45f).transform };
        return player;
    }

    /// <summary>
    /// Builds a weapon's fire points from barrel x offsets and a fan angle, and names its sound
    /// after the weapon.
    /// </summary>
    static PlayerController.Weapon Weapon(GameObject player, string name, float fireRate, bool randomise, GameObject shot, float[] xs, float spread = 0f)
    {
        var points = new Transform[xs.Length];
        for (int i = 0; i < xs.Length; i++)
            points[i] = FirePoint(player, xs[i], 0.75f, spread * (i - (xs.Length - 1) / 2f) * -1f);
        // Each weapon's sound is a clip named after it with 0.2 as the extra argument.
        return new PlayerController.Weapon { projectile = shot, fireRate = fireRate, firePoints = points, randomiseFire = randomise, weaponSound = Art.Clip(name + " Sound", 0.2f) };
    }

    /// <summary>
    /// A player shot: a solid collider and a smaller trigger (on for piercing shots), pushed along
    /// its up axis.
    /// </summary>
    static GameObject Shot(string name, float damage, float speed, GameObject hit, GameObject bounce, bool piercing = false, bool explosive = false, float bounces = 0f)
    {
        // The shot is a prefab on the shot layer, which the collision setup keeps from touching
        // the ship, its parts, other shots, pickups and enemy shots.
        var go = Host.Prefab(name);
        go.layer = ShotLayer;
        var rb = go.AddComponent<Rigidbody2D>();
        go.AddComponent<SpriteRenderer>().sprite = Art.Sprite(name);
        var p = go.AddComponent<PlayerProjectile>();
        p.rb = rb;
        p.normalCollider = go.AddComponent<CircleCollider2D>();
        ((CircleCollider2D)p.normalCollider).radius = 0.12f;
        p.piercingTrigger = go.AddComponent<CircleCollider2D>();
        ((CircleCollider2D)p.piercingTrigger).radius = 0.06f;
        p.piercingTrigger.isTrigger = true;
        // The trigger is only enabled for piercing shots.
        p.piercingTrigger.enabled = piercing;
        p.hitEffect = hit;
        p.bounceEffect = bounce;
        // Empty arrays rather than unset fields.
        p.hitEffects = new GameObject[0];
        p.bounceEffects = new GameObject[0];
        p.piercing = piercing;
        p.explosive = explosive;
        p.numberOfBounces = bounces;
        p.speed = speed;
        p.damage = damage;
        // At a steady speed a shot covers about speed × 1.5 units, for example 21 for the blaster
        // at 14.
        p.lifetime = 1.5f;
        // Explosion radius 1.5 on every shot, including those not marked explosive.
        p.explosionRadius = 1.5f;
        return go;
    }

    /// <summary>
    /// The tutorial's hint HUD and its manager, with the target prefab and the spots it appears on.
    /// </summary>
    static void Tutorial(GameObject hudCanvas)
    {
        var hints = Canvas("Tutorial Canvas");
        var tm = hints.AddComponent<TutorialManager>();
        tm.hintHudCG = hints.AddComponent<CanvasGroup>();
        tm.hintText = Ui<Text>(hints, "Hint Text");
        // The blocker is put on the HUD canvas, where the ability button is, not on the hint
        // canvas.
        tm.specialAbilityButtonBlocker = Part(hudCanvas, "Special Ability Button Blocker");
        // Each hint is a hidden child of the hint canvas.
        tm.leftJoystickHint = Hint(hints, "Left Joystick Hint");
        tm.rightJoystickHint = Hint(hints, "Right Joystick Hint");
        tm.weaponSwitchHint = Hint(hints, "Weapon Switch Hint");
        tm.specialAbilityHint = Hint(hints, "Special Ability Hint");
        tm.levelAndXpHint = Hint(hints, "Level And XP Hint");
        tm.killStreakHint = Hint(hints, "Kill Streak Hint");
        tm.xpMultiplierHint = Hint(hints, "XP Multiplier Hint");
        tm.powerBarHint = Hint(hints, "Power Bar Hint");
        tm.goldHint = Hint(hints, "Gold Hint");
        tm.towerCrateHint = Hint(hints, "Tower Crate Hint");
        tm.targetSpawnEffect = Effect("Target Spawn Effect", 1f);

        // A target: an enemy body that neither moves nor shoots; its drop pays a fixed power
        // charge, so the two first rounds fill the power bar, and enough gold for a tower.
        var target = Host.Prefab("Target");
        // Tagged Enemy, so anything that looks up enemies by tag, such as the start program's
        // aiming, finds the targets too.
        target.tag = "Enemy";
        target.layer = EnemyPrefabs.EnemyLayer;
        var rb = target.AddComponent<Rigidbody2D>();
        // Heavy drag stops a pushed target quickly.
        rb.drag = 10f;
        target.AddComponent<CircleCollider2D>().radius = 0.4f;
        target.AddComponent<SpriteRenderer>().sprite = Art.Sprite("Target");
        var control = target.AddComponent<EnemyControl>();
        control.health = 40f;
        // Always spawns, at 100 percent.
        control.percentChanceToSpawn = 100f;
        control.deathEffect = Effect("Target Death Effect", 1f);
        var drop = target.AddComponent<EnemyDrop>();
        control.enemyDrop = drop;
        drop.isTutorialDropper = true;
        drop.fixedPowerDrop = true;
        drop.crystals = false;
        drop.XP = true;
        // Two XP and ten gold, gold and power both at 100 percent, no crystals, and a power count
        // capped at 12.
        drop.XPCount = 2;
        drop.gold = true;
        drop.goldCount = 10;
        drop.percentChangeForGold = 100f;
        drop.powerCharge = true;
        drop.maxPowerCount = 12;
        drop.percentChangeForPower = 100f;
        var text = Host.Prefab("Target XP Text");
        // Its FX has no particle systems to stop.
        text.AddComponent<FX>().particleSystemsToStop = new ParticleSystem[0];
        drop.xpText = text.AddComponent<Text>();
        tm.target = target;

        var spots = new GameObject("Target Positions");
        // Four sets of spots with 3, 4, 4 and 3 positions.
        tm.firstTargetPositions = Spots(spots, "First", new Vector2(-3f, 4f), new Vector2(0f, 5f), new Vector2(3f, 4f));
        tm.secondTargetPositions = Spots(spots, "Second", new Vector2(-6f, 0f), new Vector2(6f, 0f), new Vector2(-3f, 7f), new Vector2(3f, 7f));
        tm.thirdTargetPositions = Spots(spots, "Third", new Vector2(-4f, 5f), new Vector2(0f, 7f), new Vector2(4f, 5f), new Vector2(0f, -6f));
        tm.fourthTargetPositions = Spots(spots, "Fourth", new Vector2(-3f, -1f), new Vector2(3f, -1f), new Vector2(0f, -6.5f));
    }

    // ---------------------------------------------------------------- small shapes

    static GameObject Canvas(string name)
    {
        var go = new GameObject(name);
        // Every canvas gets a Canvas and a GraphicRaycaster; the pause and game-over menus fetch
        // both back with GetComponent.
        go.AddComponent<Canvas>();
        go.AddComponent<GraphicRaycaster>();
        return go;
    }

    static GameObject Hint(GameObject parent, string name)
    {
        // A hint object is a hidden child.
        var go = Part(parent, name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// One child transform per position, named after the set and its index, such as First Target 0.
    /// </summary>
    static Transform[] Spots(GameObject parent, string name, params Vector2[] positions)
    {
        var spots = new Transform[positions.Length];
        for (int i = 0; i < positions.Length; i++)
            spots[i] = Part(parent, name + " Target " + i, positions[i].x, positions[i].y).transform;
        return spots;
    }

    static void Block(GameObject parent, Vector2 p)
    {
        var go = Part(parent, "Destroyable Block", p.x, p.y);
        // The tag is set alongside a 1 by 1 collider, 250 health and a 60-second respawn delay.
        go.tag = "Destroyable Block";
        var block = go.AddComponent<DestroyableBlock>();
        go.AddComponent<Animator>();
        block.breakSound = Sound(go, "Break Sound");
        block.spawnSound = Sound(go, "Spawn Sound");
        block.graphics = go.AddComponent<SpriteRenderer>();
        block.blockCollider = go.AddComponent<BoxCollider2D>();
        block.blockCollider.size = new Vector2(1f, 1f);
        block.breakEffect = Effect("Block Break Effect", 1f);
        block.respawnEffect = Effect("Block Respawn Effect", 1f);
        block.health = 250f;
        block.respawnDelay = 60f;
    }

    static void Barrel(GameObject parent, Vector2 p)
    {
        var go = Part(parent, "Explosive Barrel", p.x, p.y);
        go.tag = "Explosive Barrel";
        // A barrel's explosion damage of 250 matches a block's starting health of 250.
        var barrel = go.AddComponent<ExplosiveBarrel>();
        go.AddComponent<Animator>();
        barrel.explodeSound = Sound(go, "Explode Sound");
        barrel.spawnSound = Sound(go, "Spawn Sound");
        barrel.graphics = go.AddComponent<SpriteRenderer>();
        barrel.barrelCollider = go.AddComponent<CircleCollider2D>();
        barrel.barrelCollider.radius = 0.4f;
        barrel.explosionEffect = Effect("Barrel Explosion Effect", 1f, true);
        barrel.explosionForce = Effect("Barrel Explosion Force", 0.25f);
        barrel.respawnEffect = Effect("Barrel Respawn Effect", 1f);
        barrel.bigExplosionEffect = Effect("Barrel Big Explosion Effect", 1f, true);
        barrel.bigExplosionForce = Effect("Barrel Big Explosion Force", 0.25f);
        barrel.health = 100f;
        barrel.explosionRadius = 2f;
        barrel.explosionDamage = 250f;
        barrel.respawnDelay = 60f;
    }

    static WaveSpawner.EnemyLevel Level(params GameObject[] enemies)
    {
        // Level(bosses) passes the bosses array itself as the params array.
        return new WaveSpawner.EnemyLevel { enemies = enemies };
    }

    static SpawnList Spawn(GameObject enemy, int count)
    {
        return new SpawnList { enemy = enemy, amountToSpawn = count };
    }

    static WaveSpawner.Wave Wave(int number, ControlledWave settings, params SpawnList[] spawns)
    {
        // The number is written onto the settings before they are stored, overriding any
        // waveNumber set in the initializer.
        settings.waveNumber = number;
        return new WaveSpawner.Wave { controlledWave = settings, spawnList = spawns };
    }
}
