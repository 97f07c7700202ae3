using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using static Art;

/// <summary>
/// The "Main Menu" scene, as its scene file holds it.
/// </summary>
public static partial class Scenes
{
    static void BuildMainMenu()
    {
        MainMenuScene.Build();
    }
}

/// <summary>
/// Builds the main menu: the carried-over managers (save, game, with the tower prefabs), the menu
/// canvases with their buttons, the store, ship setup with its skill tree and weapon slots,
/// options, stage select, and the scenery with the menu enemies. Objects are made in the order
/// their scripts rely on: the scripts that reload the save at Start before the store, whose
/// Start unlocks the free items and puts the saved weapons into the slots, and the store before
/// the weapons panel, which writes the slots back to the save.
/// </summary>
static class MainMenuScene
{
    const int TowerCount = 3;

    // Skills per tree: the stage reads offensive and defensive skills 0 to 12.
    const int SkillCount = 13;

    static readonly string[] WeaponNames = { "Blaster", "Twin", "Scatter", "Rapid", "Piercer", "Launcher" };

    public static void Build()
    {
        var mixer = new AudioMixer();
        var sfx = Group(mixer, "SFX");
        var music = Group(mixer, "Music");

        var save = SaveManagerObject();
        new GameObject("Game Manager").AddComponent<GameManager>();

        var musicManager = new GameObject("Music Manager").AddComponent<MusicManager>();
        musicManager.music = music;
        musicManager.tracks = new AudioSource[3];
        for (int i = 0; i < musicManager.tracks.Length; i++)
            musicManager.tracks[i] = Sound(musicManager.gameObject, "Menu Track " + i, 40f);
        musicManager.tracksPlayed = new bool[musicManager.tracks.Length];

        new GameObject("Sound Player").AddComponent<SoundPlayer>();
        new GameObject("Dev Kit").AddComponent<DevKit>();

        // Scenery: the grid whose colour the menu follows, the background, a turning planet, the
        // walls the menu enemies steer around and the enemies themselves.
        var colors = new GameObject("Main Menu Color Control").AddComponent<MainMenuColorControl>();
        colors.grid = Part(colors.gameObject, "Grid");
        colors.grid.AddComponent<Tilemap>().color = new Color(0.2f, 0.6f, 1f, 1f);
        colors.bg = Part(colors.gameObject, "Background").AddComponent<TilemapRenderer>();
        colors.bg.sharedMaterial = new Material();
        var planet = new GameObject("Planet");
        planet.transform.position = new Vector3(8f, 2f, 0f);
        planet.AddComponent<SpriteRenderer>().sprite = Art.Sprite("Planet");
        var rotator = planet.AddComponent<Rotator>();
        rotator.speed = 5f;
        rotator.randomiseDirection = true;
        Wall("North Wall", 0f, 6.5f, 50f, 1f);
        Wall("South Wall", 0f, -6.5f, 50f, 1f);
        Wall("West Wall", -24.5f, 0f, 1f, 14f);
        Wall("East Wall", 24.5f, 0f, 1f, 14f);
        MenuEnemies();

        // Canvases, each with the Canvas, GraphicRaycaster and Animator that MainMenuControl uses.
        var raycastBlocker = new GameObject("Raycast Blocker");
        raycastBlocker.AddComponent<Image>();
        raycastBlocker.SetActive(false);

        var fader = Fader(mixer);

        var menu = Canvas("Main Menu", true);
        var control = menu.AddComponent<MainMenuControl>();
        control.sfxAudio = sfx;
        control.musicAudio = music;
        control.raycastBlocker = raycastBlocker;
        control.mainMenu = menu;
        control.settingsCanvas = Canvas("Settings Canvas", true);
        control.sfxAudioToggle = Ui<Toggle>(control.settingsCanvas, "SFX Toggle");
        control.musicAudioToggle = Ui<Toggle>(control.settingsCanvas, "Music Toggle");
        control.xpBar = Ui<Image>(menu, "XP Bar");
        control.playerLevel = Label(menu, "Player Level", "0");
        control.crystalsText = Label(menu, "Crystals", "0");
        control.maxLevelGraphic = Part(menu, "Max Level Graphic");
        control.maxLevelGraphic.SetActive(false);
        var title = Label(menu, "Title", "Main Menu");
        colors.shadowsToChange = new[] { title.gameObject.AddComponent<Shadow>() };
        colors.imagesToChange = new[] { Ui<Image>(menu, "Top Bar"), Ui<Image>(control.settingsCanvas, "Settings Panel") };
        foreach (string name in new[] { "Play Button", "Store Button", "Options Button", "Settings Button" })
            MenuButton(menu, name);
        control.shipSetupButton = MenuButton(menu, "Ship Setup Button");
        var current = Part(menu, "Current Ship").AddComponent<MainMenuCurrentShip>();
        current.ship = Ui<Image>(current.gameObject, "Ship");
        current.rightTrail = Ui<Image>(current.gameObject, "Right Trail");
        current.leftTrail = Ui<Image>(current.gameObject, "Left Trail");
        current.ships = Sprites("Ship", ShipCount);
        current.trails = Sprites("Trail", TrailCount);
        current.trailColors = new Color[0];
        current.playerColors = new Color[0];
        Hint(menu, "Main Menu Hint");

        control.optionsMenu = Options();
        new GameObject("Intro Tutorial Canvas").AddComponent<IntroTutorialCanvas>();

        control.stageSelect = StageSelect(fader);

        control.store = Canvas("Store", false);
        control.storeControl = Store(control, raycastBlocker);

        control.shipSetup = Canvas("Ship Setup", false);
        ShipSetupCanvas(control.shipSetup, save.towers);

        InfoCanvas();
    }

    // ---------------------------------------------------------------- carried-over managers

    /// <summary>
    /// The fader that fades the menu in and, from stage select, out into a stage with its loading
    /// bar.
    /// </summary>
    static SceneFader Fader(AudioMixer mixer)
    {
        var go = Canvas("Scene Fader", true);
        var fader = go.AddComponent<SceneFader>();
        fader.image = Ui<Image>(go, "Fade Image");
        fader.curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        fader.blockRaycast = go.GetComponent<GraphicRaycaster>();
        fader.blockRaycast.enabled = false;
        fader.masterMixerGroup = mixer;
        fader.loadingMainMenu = false;
        fader.loadingGraphics = Part(go, "Loading Graphics");
        fader.loadingBar = Ui<Image>(fader.loadingGraphics, "Loading Bar");
        fader.loadingPercentage = Label(fader.loadingGraphics, "Loading Percentage", "0%");
        fader.loadingInstanceNumber = Label(fader.loadingGraphics, "Loading Instance Number", "");
        fader.loadingGraphics.SetActive(false);
        return fader;
    }

    // ---------------------------------------------------------------- menu enemies

    /// <summary>
    /// The three wandering ships of the menu's background: a plain flyer, a shooter and a charger.
    /// They are enemies on the enemy layer, which their own avoidance rays look through.
    /// </summary>
    static void MenuEnemies()
    {
        var hit = Effect("Menu Enemy Shot Hit Effect", 0.5f);
        var shotGo = Host.Prefab("Menu Enemy Shot");
        shotGo.layer = EnemyPrefabs.EnemyProjectileLayer;
        var shotRb = shotGo.AddComponent<Rigidbody2D>();
        shotGo.AddComponent<CircleCollider2D>().radius = 0.1f;
        shotGo.AddComponent<SpriteRenderer>().sprite = Art.Sprite("Menu Enemy Shot");
        var shot = shotGo.AddComponent<EnemyProjectile>();
        shot.rb = shotRb;
        shot.speed = 8f;
        shot.lifetime = 3f;
        shot.hitEffect = hit;

        var flyer = MenuEnemy("MM Enemy 0", -10f, 2f).AddComponent<MMEnemy0>();
        flyer.rb = flyer.GetComponent<Rigidbody2D>();
        flyer.rayPos = flyer.transform.Find("Ray Pos");

        var shooter = MenuEnemy("MM Enemy 1", 0f, -2f).AddComponent<MMEnemy1>();
        shooter.rb = shooter.GetComponent<Rigidbody2D>();
        shooter.rayPos = shooter.transform.Find("Ray Pos");
        shooter.enemyControl = shooter.GetComponent<EnemyControl>();
        shooter.projectile = shotGo;
        shooter.firePoints = new[] { Part(shooter.gameObject, "Fire Point", 0f, 0.7f).transform };
        shooter.shootSound = Sound(shooter.gameObject, "Shoot Sound", 0.2f);

        var charger = MenuEnemy("MM Enemy 2", 10f, 2f).AddComponent<MMEnemy2>();
        charger.rb = charger.GetComponent<Rigidbody2D>();
        charger.rayPos = charger.transform.Find("Ray Pos");
        charger.enemyControl = charger.GetComponent<EnemyControl>();
        charger.boosters = new[] { Ui<ParticleSystem>(charger.gameObject, "Left Booster"), Ui<ParticleSystem>(charger.gameObject, "Right Booster") };
        charger.chargeSound = Sound(charger.gameObject, "Charge Sound", 0.3f);
    }

    static GameObject MenuEnemy(string name, float x, float y)
    {
        var go = new GameObject(name);
        go.tag = "Enemy";
        go.layer = EnemyPrefabs.EnemyLayer;
        go.transform.position = new Vector3(x, y, 0f);
        go.AddComponent<Rigidbody2D>().drag = 1f;
        go.AddComponent<CircleCollider2D>().radius = 0.4f;
        Part(go, "Sprite").AddComponent<SpriteRenderer>().sprite = Art.Sprite(name);
        Part(go, "Ray Pos", 0f, 0.6f);
        go.AddComponent<EnemyControl>();
        return go;
    }

    // ---------------------------------------------------------------- options

    /// <summary>
    /// The options panel (hidden by its CanvasGroup) with the control modes and the three switches.
    /// </summary>
    static GameObject Options()
    {
        var go = new GameObject("Options Menu");
        go.AddComponent<Animator>();
        go.AddComponent<CanvasGroup>().alpha = 0f;
        var options = go.AddComponent<OptionsMenu>();
        options.controlSetup = Part(go, "Control Setup").AddComponent<CanvasGroup>();
        options.controlSetup.gameObject.AddComponent<Animator>();
        options.controlModeNames = new[] { "Joysticks", "Fixed Joysticks" };
        options.controlModes = new GameObject[options.controlModeNames.Length];
        for (int i = 0; i < options.controlModes.Length; i++)
            options.controlModes[i] = Part(options.controlSetup.gameObject, options.controlModeNames[i]);
        options.controlModeName = Label(options.controlSetup.gameObject, "Control Mode Name", "");

        var quality = Switch<QualityToggle>(go, "Quality Toggle");
        quality.quality = quality.GetComponentInChildren<Text>();
        quality.circle = quality.transform.Find("Circle");
        quality.on = quality.transform.Find("On");
        quality.off = quality.transform.Find("Off");
        var hints = Switch<HintsToggle>(go, "Hints Toggle");
        hints.hintsText = hints.GetComponentInChildren<Text>();
        hints.circle = hints.transform.Find("Circle");
        hints.on = hints.transform.Find("On");
        hints.off = hints.transform.Find("Off");
        var fps = Switch<FpsToggle>(go, "Fps Toggle");
        fps.fps = fps.GetComponentInChildren<Text>();
        fps.circle = fps.transform.Find("Circle");
        fps.on = fps.transform.Find("On");
        fps.off = fps.transform.Find("Off");
        // Drawn off, as power saving starts off: FpsToggle redraws it at start only when it is on.
        fps.fps.text = "节能 关";
        fps.circle.localPosition = fps.off.localPosition;
        return go;
    }

    /// <summary>
    /// A switch: its label, the knob and the knob's on and off places.
    /// </summary>
    static T Switch<T>(GameObject parent, string name) where T : Component
    {
        var go = Part(parent, name);
        Label(go, "Label", "");
        Part(go, "Circle", 0.5f, 0f);
        Part(go, "On", 0.5f, 0f);
        Part(go, "Off", -0.5f, 0f);
        return go.AddComponent<T>();
    }

    // ---------------------------------------------------------------- stage select

    /// <summary>
    /// Stage select: the letter tabs, the buttons of the built stages under A (build index 1 is
    /// the first stage, 2 the tutorial), empty groups under B to D, and the level selector.
    /// </summary>
    static GameObject StageSelect(SceneFader fader)
    {
        var go = Canvas("Stage Select", false);
        var manager = go.AddComponent<StageSelectButtonManager>();
        manager.selectedButtonColor = new Color(1f, 0.8f, 0.2f, 1f);
        manager.deselectedButtonColor = Color.white;
        manager.letterSelectButtons = new Button[4];
        for (int i = 0; i < 4; i++)
            manager.letterSelectButtons[i] = MenuButton(go, "Letter " + "ABCD"[i] + " Button");
        manager.alphaButtons = new[] { StageButton(go, "Stage 1", 1, 0), StageButton(go, "Tutorial Stage", 2, 0) };
        manager.betaButtons = new[] { Part(go, "B Coming Soon") };
        manager.charlieButtons = new[] { Part(go, "C Coming Soon") };
        manager.deltaButtons = new[] { Part(go, "D Coming Soon") };
        go.AddComponent<LevelSelector>().fader = fader;
        Hint(go, "Stage Select Hint");
        return go;
    }

    static GameObject StageButton(GameObject parent, string stage, int levelInt, int levelRequired)
    {
        var go = Part(parent, stage + " Button");
        var button = go.AddComponent<StageButton>();
        button.levelInt = levelInt;
        button.levelRequired = levelRequired;
        button.stageButton = Ui<Button>(go, "Button");
        button.stageButton.gameObject.AddComponent<Image>();
        button.stageName = Label(go, "Stage Name", stage).gameObject;
        button.highScoreInforText = Label(go, "Best Wave Label", "Best Wave").gameObject;
        button.highScore = Label(go, "Best Wave", "");
        button.levelRequiredText = Label(go, "Level Required", "");
        button.medalRequirements = new[] { 5, 10, 20, 30 };
        button.medals = new CanvasGroup[4];
        for (int i = 0; i < button.medals.Length; i++)
        {
            button.medals[i] = Ui<CanvasGroup>(go, "Medal " + i);
            button.medals[i].alpha = 0.2f;
        }
        return go;
    }

    // ---------------------------------------------------------------- store

    /// <summary>
    /// The store: its main panel, the five item panels and the buy menu, each a canvas with its
    /// raycaster and animator; only the main panel is on at first.
    /// </summary>
    static StoreControl Store(MainMenuControl control, GameObject raycastBlocker)
    {
        var store = control.store.AddComponent<StoreControl>();
        store.raycastBlocker = raycastBlocker;
        store.normalSprite = Art.Sprite("Store Button");
        store.equipedSprite = Art.Sprite("Store Button Equiped");
        store.mainPanel = control.mainPanel = Panel(control.store, "Main Panel", true);
        store.weaponPanel = control.weaponPanel = Panel(control.store, "Weapon Panel", false);
        store.trailPanel = control.trailPanel = Panel(control.store, "Trail Panel", false);
        store.shipPanel = control.shipPanel = Panel(control.store, "Ship Panel", false);
        store.abilityPanel = control.abilityPanel = Panel(control.store, "Ability Panel", false);
        store.towerPanel = control.towerPanel = Panel(control.store, "Tower Panel", false);
        store.buyMenu = control.buyMenu = Panel(control.store, "Buy Menu", false);
        store.buyText = Label(store.buyMenu, "Buy Text", "");
        foreach (string name in new[] { "Weapons Button", "Trails Button", "Ships Button", "Abilities Button", "Towers Button" })
            MenuButton(store.mainPanel, name);

        store.weaponButtons = Items(store.normalSprite, store.weaponPanel, "Weapon", WeaponNames, new[] { 0, 250, 500, 750, 1000, 1500 });
        store.trailButtons = Items(store.normalSprite, store.trailPanel, "Trail", Names("Trail", TrailCount), new[] { 0, 100, 200, 400 });
        store.shipButtons = Items(store.normalSprite, store.shipPanel, "Ship", Names("Ship", ShipCount), new[] { 0, 500, 1000, 2000 });
        store.abilityButtons = Items(store.normalSprite, store.abilityPanel, "Ability", AbilityNames, new[] { 0, 300, 300, 400, 500, 600, 800 });
        store.towerButtons = Items(store.normalSprite, store.towerPanel, "Tower", TowerNames, new[] { 0, 500, 1000 });
        Hint(control.store, "Store Hint");
        return store;
    }

    /// <summary>
    /// The store items of one panel: a button with its image, the particles a purchase plays and
    /// an info button, and the price with its crystal icon.
    /// </summary>
    static StoreControl.StoreItem[] Items(Sprite normal, GameObject panel, string type, string[] names, int[] costs)
    {
        var items = new StoreControl.StoreItem[names.Length];
        for (int i = 0; i < items.Length; i++)
        {
            var go = Part(panel, type + " Item " + i);
            items[i] = new StoreControl.StoreItem { cost = costs[i] };
            items[i].buttonImage = go.AddComponent<Image>();
            items[i].buttonImage.sprite = normal;
            items[i].button = go.AddComponent<Button>();
            go.AddComponent<ParticleSystem>();
            items[i].price = Label(go, "Price", "");
            Ui<Image>(items[i].price.gameObject, "Crystal Icon");
            Info(go, type, names[i]);
        }
        return items;
    }

    // ---------------------------------------------------------------- ship setup

    /// <summary>
    /// Ship setup: ship and trail buttons, the upgrade, ability and tower menus, the two skill
    /// trees with their arrows, and the loadout with its three weapon slots.
    /// </summary>
    static void ShipSetupCanvas(GameObject go, GameObject[] towers)
    {
        var setup = go.AddComponent<ShipSetup>();
        setup.healthIncrease = 5f;
        setup.damageMultIncrease = 0.05f;
        setup.speedMultIncrease = 0.02f;
        setup.fireRateMultIncrease = 0.03f;
        setup.shipSprites = Sprites("Ship", ShipCount);
        setup.trailSprites = Sprites("Trail", TrailCount);
        setup.buttonShip = MenuButton(go, "Ship Button").image;
        setup.buttonTrail = MenuButton(go, "Trail Button").image;
        setup.middlePanelName = Label(go, "Middle Panel Name", "Upgrades");
        setup.trailLength = Label(go, "Trail Length", "");

        setup.upgradeMenu = SubMenu(go, "Upgrade Menu", true);
        setup.abilityMenu = SubMenu(go, "Ability Menu", false);
        setup.towerMenu = SubMenu(go, "Tower Menu", false);
        setup.upgradeMenuAnimator = setup.upgradeMenu.GetComponent<Animator>();
        setup.abilityMenuAnimator = setup.abilityMenu.GetComponent<Animator>();
        setup.towerMenuAnimator = setup.towerMenu.GetComponent<Animator>();
        setup.upgradePanelGR = setup.upgradeMenu.GetComponent<GraphicRaycaster>();
        setup.abilityPanelGR = setup.abilityMenu.GetComponent<GraphicRaycaster>();
        setup.towerPanelGR = setup.towerMenu.GetComponent<GraphicRaycaster>();

        var up = setup.upgradeMenu;
        setup.currentAvailabelUpgradePoints = Label(up, "Upgrade Points", "");
        setup.healthAmount = Label(up, "Health Amount", "");
        setup.damageMult = Label(up, "Damage Mult", "");
        setup.speedMult = Label(up, "Speed Mult", "");
        setup.fireRateMult = Label(up, "Fire Rate Mult", "");
        setup.pInvestedInHealth = Label(up, "Points In Health", "");
        setup.pInvestedInDamage = Label(up, "Points In Damage", "");
        setup.pInvestedInSpeed = Label(up, "Points In Speed", "");
        setup.pInvestedInFireRate = Label(up, "Points In Fire Rate", "");

        // Ability and tower choices; the ability buttons show only for owned abilities.
        var abilityButtons = setup.abilityMenu.AddComponent<AbilityButtonManager>();
        abilityButtons.abilityButtons = new GameObject[AbilityCount];
        for (int i = 0; i < AbilityCount; i++)
        {
            abilityButtons.abilityButtons[i] = MenuButton(setup.abilityMenu, "Ability Button " + i).gameObject;
            Info(abilityButtons.abilityButtons[i], "Ability", AbilityNames[i]);
        }
        // A tower button shows its tower's levels in the tower info panel.
        var towerInfo = TowerInfo(setup.towerMenu);
        for (int i = 0; i < TowerCount; i++)
        {
            var button = MenuButton(setup.towerMenu, "Tower Button " + i);
            Info(button.gameObject, "Tower", TowerNames[i]);
            var tower = TowerLevels(TowerNames[i], towers[i].GetComponent<TurretBox>().levels);
            button.onClick.AddListener(() => towerInfo.SelectTower(tower));
        }

        var trees = Part(go, "Skill Trees");
        setup.skillButtons = new SkillButton[2 * SkillCount];
        SkillTree(Part(trees, "Offensive Skills"), true, setup.skillButtons, 0);
        SkillTree(Part(trees, "Defensive Skills"), false, setup.skillButtons, SkillCount);

        var loadout = Part(go, "Selected Weapons Panel");
        var panel = loadout.AddComponent<SelectedWeaponsPanel>();
        panel.firstWeaponSlot = Slot(loadout, "Weapon Slot 1");
        panel.secondWeaponSlot = Slot(loadout, "Weapon Slot 2");
        panel.thirdWeaponSlot = Slot(loadout, "Weapon Slot 3");
        panel.dpsText = Label(loadout, "DPS", "");
        panel.abilityText = Label(loadout, "Ability", "");
        panel.towerText = Label(loadout, "Tower", "");

        // The weapon items wait in their inventory cells until the panel puts the saved loadout
        // into the slots; a drag that no slot takes returns an item to its cell.
        var inventory = Part(go, "Weapon Inventory");
        panel.weaponItems = new WeaponItem[WeaponCount];
        for (int i = 0; i < WeaponCount; i++)
        {
            var item = Part(Part(inventory, "Weapon Cell " + i), WeaponNames[i] + " Item");
            item.AddComponent<Image>().sprite = Art.Sprite("Weapon Symbol " + i);
            item.AddComponent<DragHandler>();
            var weapon = item.AddComponent<WeaponItem>();
            weapon.weaponName = WeaponNames[i];
            weapon.weaponIndex = i;
            weapon.weaponDps = WeaponDps[i];
            panel.weaponItems[i] = weapon;
        }
        Hint(go, "Ship Setup Hint");
    }

    /// <summary>
    /// The panel that pages through a tower's levels: picture, price, DPS, fire rate and range.
    /// </summary>
    static SelectedTowerInfo TowerInfo(GameObject parent)
    {
        var go = Part(parent, "Selected Tower Info");
        go.AddComponent<Animator>();
        var info = go.AddComponent<SelectedTowerInfo>();
        info.turretImage = Ui<Image>(go, "Turret Image");
        info.towerName = Label(go, "Tower Name", "");
        info.cost = Label(go, "Cost", "");
        info.dps = Label(go, "DPS", "");
        info.fireRate = Label(go, "Fire Rate", "");
        info.range = Label(go, "Range", "");
        info.level = Label(go, "Level", "");
        info.levelChangeSound = Sound(go, "Level Change Sound");
        MenuButton(go, "Next Level Button");
        MenuButton(go, "Previous Level Button");
        return info;
    }

    /// <summary>
    /// A tower's levels as its info panel lists them, taken from the crate's levels.
    /// </summary>
    static SelectedTower TowerLevels(string name, TurretBox.TurretLevels[] levels)
    {
        int n = levels.Length;
        var tower = new SelectedTower { towerName = name, levelImages = new Sprite[n], levelCosts = new int[n], levelDps = new int[n], levelFireRates = new int[n], levelRange = new float[n] };
        for (int l = 0; l < n; l++)
        {
            tower.levelImages[l] = levels[l].newSprite;
            tower.levelCosts[l] = levels[l].cost;
            tower.levelDps[l] = Mathf.RoundToInt(levels[l].newDamage * levels[l].newFireRate);
            tower.levelFireRates[l] = Mathf.RoundToInt(levels[l].newFireRate);
            tower.levelRange[l] = levels[l].newRange;
        }
        return tower;
    }

    static GameObject SubMenu(GameObject parent, string name, bool active)
    {
        var go = Part(parent, name);
        go.AddComponent<Canvas>();
        go.AddComponent<GraphicRaycaster>().enabled = active;
        go.AddComponent<Animator>();
        go.AddComponent<CanvasGroup>().interactable = active;
        return go;
    }

    static WeaponSlot Slot(GameObject parent, string name)
    {
        var go = Part(parent, name);
        go.AddComponent<Image>();
        go.AddComponent<Animator>();
        go.AddComponent<ParticleSystem>();
        var slot = go.AddComponent<WeaponSlot>();
        slot.useEffects = true;
        return slot;
    }

    /// <summary>
    /// One skill tree of 13 skills in six tiers: skill 0 is the starter; 1 and 2 follow 0; 3 follows
    /// 1, 4 follows 1 or 2, 5 follows 2; 6, 7, 8 follow 3, 4, 5; 9 follows 6 or 7, 10 follows 7
    /// or 8; 11 and 12 follow 9 and 10. An arrow joins each parent to its child.
    /// </summary>
    static void SkillTree(GameObject tree, bool offensive, SkillButton[] all, int offset)
    {
        int[][] parents = { new int[0], new[] { 0 }, new[] { 0 }, new[] { 1 }, new[] { 1, 2 }, new[] { 2 }, new[] { 3 }, new[] { 4 }, new[] { 5 }, new[] { 6, 7 }, new[] { 7, 8 }, new[] { 9 }, new[] { 10 } };
        int[] costs = { 1, 2, 2, 3, 3, 3, 4, 4, 4, 5, 5, 6, 6 };
        var skills = new SkillButton[SkillCount];
        for (int i = 0; i < SkillCount; i++)
            skills[i] = all[offset + i] = Skill(tree, offensive, i, costs[i]);
        for (int i = 0; i < SkillCount; i++)
        {
            skills[i].starterSkill = parents[i].Length == 0;
            skills[i].parents = new SkillButton[parents[i].Length];
            for (int p = 0; p < parents[i].Length; p++)
            {
                skills[i].parents[p] = skills[parents[i][p]];
                var arrow = Part(tree, "Arrow " + parents[i][p] + "-" + i);
                arrow.AddComponent<Image>();
                var a = arrow.AddComponent<SkillArrow>();
                a.offensiveSkill = offensive;
                a.parentIndex = parents[i][p];
                a.childIndex = i;
                a.disabledColor = new Color(0.3f, 0.3f, 0.3f, 1f);
                a.enabledColor = Color.white;
                a.purchasedColor = new Color(1f, 0.6f, 0f, 1f);
            }
            var children = new System.Collections.Generic.List<SkillButton>();
            for (int c = 0; c < SkillCount; c++)
                if (System.Array.IndexOf(parents[c], i) >= 0)
                    children.Add(skills[c]);
            skills[i].children = children.ToArray();
        }
    }

    /// <summary>
    /// A skill button (Button, Image, Shadow and Animator on one object) with its icon overlay and
    /// its info panel, whose own button unlocks or sells the skill.
    /// </summary>
    static SkillButton Skill(GameObject tree, bool offensive, int index, int cost)
    {
        var go = Part(tree, (offensive ? "Offensive" : "Defensive") + " Skill " + index);
        go.AddComponent<Image>();
        go.AddComponent<Shadow>();
        go.AddComponent<Animator>();
        var skill = go.AddComponent<SkillButton>();
        skill.offensiveSkill = offensive;
        skill.skillIndex = index;
        skill.upgradePointCost = cost;
        skill.button = go.AddComponent<Button>();
        skill.buttonImageOverlay = Ui<Image>(go, "Icon");
        skill.buttonImageOverlayShadow = skill.buttonImageOverlay.gameObject.AddComponent<Shadow>();
        skill.activeColor = new Color(1f, 0.6f, 0f, 1f);
        skill.activeColorLowA = new Color(1f, 0.6f, 0f, 0.5f);
        skill.availableColor = Color.white;
        skill.availableColorLowA = new Color(1f, 1f, 1f, 0.5f);
        skill.availableTextColor = new Color(0.4f, 1f, 0.4f, 1f);
        skill.availableTextColorLowA = new Color(0.4f, 1f, 0.4f, 0.5f);
        skill.unavailableTextColor = new Color(1f, 0.3f, 0.3f, 1f);
        skill.unavailableTextColorLowA = new Color(1f, 0.3f, 0.3f, 0.5f);
        skill.unavailableTextColor2 = new Color(0.5f, 0.5f, 0.5f, 1f);
        skill.unavailableTextColor2LowA = new Color(0.5f, 0.5f, 0.5f, 0.5f);

        var info = Part(go, "Skill Info");
        skill.skillInfo = info.AddComponent<CanvasGroup>();
        skill.skillInfo.alpha = 0f;
        skill.skillInfo.interactable = false;
        skill.skillInfo.blocksRaycasts = false;
        info.AddComponent<Canvas>();
        info.AddComponent<GraphicRaycaster>();
        var toggle = MenuButton(info, "Skill Toggle Button");
        toggle.gameObject.AddComponent<Animator>();
        skill.skillInfoButtonText = Label(toggle.gameObject, "Text", "");
        skill.transactionText = Label(info, "Transaction Text", "");
        skill.transactionText.gameObject.AddComponent<Shadow>();
        return skill;
    }

    // ---------------------------------------------------------------- info

    /// <summary>
    /// The info panel that the info buttons open, hidden and letting clicks through at first.
    /// </summary>
    static void InfoCanvas()
    {
        var go = Canvas("Info Canvas", true);
        var info = go.AddComponent<InfoPanelController>();
        info.canvas = go.GetComponent<Canvas>();
        info.canvasGR = go.GetComponent<GraphicRaycaster>();
        info.animator = go.GetComponent<Animator>();
        info.cg = go.AddComponent<CanvasGroup>();
        info.cg.interactable = false;
        info.cg.blocksRaycasts = false;
        info.item = Label(go, "Item", "");
        info.infoText = Label(go, "Info Text", "");
    }

    static void Info(GameObject parent, string type, string name)
    {
        var info = Part(parent, "Info Button").AddComponent<InfoButton>();
        info.itemType = type;
        info.itemName = name;
        info.info = "About the " + name + ".";
    }

    // ---------------------------------------------------------------- small shapes

    static Text Label(GameObject parent, string name, string text)
    {
        var label = Ui<Text>(parent, name);
        label.text = text;
        return label;
    }

    /// <summary>
    /// A button with its image and the shadow that follows the menu colour.
    /// </summary>
    static Button MenuButton(GameObject parent, string name)
    {
        var go = Part(parent, name);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        go.AddComponent<RegularButtonSCC>().buttonShadow = go.AddComponent<Shadow>();
        return button;
    }

    /// <summary>
    /// A canvas with the raycaster and animator the menu switches; off ones are hidden.
    /// </summary>
    static GameObject Canvas(string name, bool enabled)
    {
        var go = new GameObject(name);
        go.AddComponent<Canvas>().enabled = enabled;
        go.AddComponent<GraphicRaycaster>().enabled = enabled;
        go.AddComponent<Animator>();
        return go;
    }

    static GameObject Panel(GameObject parent, string name, bool enabled)
    {
        var go = Canvas(name, enabled);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static void Hint(GameObject parent, string name)
    {
        var hint = Part(parent, name).AddComponent<HintObject>();
        hint.hintHolder = Part(hint.gameObject, "Hint Holder");
    }

    static string[] Names(string name, int count)
    {
        var names = new string[count];
        for (int i = 0; i < count; i++)
            names[i] = name + " " + i;
        return names;
    }

}
