/*
 * Runs the save, levelling, menus, store, ship setup, skill tree, weapon loadout, options, stage
 * select, hints and menu scenery through their normal flows from the Main Menu scene. The static
 * helpers are shared with MenuRulesTests: Saved writes a save into the prefs before Load, Restart
 * keeps the prefs across a host reset, EnterStage goes from the menu into a stage, and Drag sends
 * a slot drop in the order the UI would. Tests advance the host by frames or seconds and poll with
 * RunUntil for scene changes and timed effects. The constructor resets the static stage tab so
 * each test starts on tab A.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The save, levelling, the menus, store, ship setup, skill tree, weapon loadout, options, stage
/// select, hints and menu scenery, each run from the Main Menu as a player would.
/// </summary>
public class MenuTests : SceneTest
{
    public MenuTests()
    {
        // Resets the static letter tab, which otherwise carries over from an earlier test.
        SaveManager.CurrentlySelectedStageLetterIndex = 0;
    }

    // A save left by an earlier run, read when the menu starts.
    internal static void Saved(Action<SaveState> set)
    {
        // Fields not set by the callback keep SaveState's defaults.
        var state = new SaveState();
        set(state);
        PlayerPrefs.SetString("save", Helper.Serialize(state));
    }

    // Quitting writes the prefs file; the next launch starts with nothing but what was kept.
    internal static void Restart(string scene = "Main Menu")
    {
        PlayerPrefs.Save();
        // Reset and re-registering the scenes clear everything in memory, so only what
        // PlayerPrefs.Save kept reaches the reloaded scene.
        Host.Reset();
        Scenes.Register();
        Load(scene);
    }

    internal static void EnterStage(string stage)
    {
        Find<MainMenuControl>().Play();
        // Waits out the 0.6 second canvas switch before picking a stage.
        Host.Seconds(0.6f);
        Find<LevelSelector>().Select(stage);
        // The stage must become the active scene within 3 seconds; one more frame lets its objects
        // start.
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == stage, 3f));
        Host.Frame();
    }

    internal static void Drag(GameObject item, WeaponSlot to)
    {
        // One empty pointer event is reused for every step: begin, drag, drop on the target slot,
        // end, then a frame for the slot update.
        var data = new PointerEventData(null);
        var handler = item.GetComponent<DragHandler>();
        handler.OnBeginDrag(data);
        handler.OnDrag(data);
        to.OnDrop(data);
        handler.OnEndDrag(data);
        Host.Frame();
    }

    [Fact]
    public void SaveKeepsOneInstanceAndProgressSurvivesARestart()
    {
        Load("Main Menu");
        var save = SaveManager.Instance;
        Save.crystals = 1234;
        Save.highFps = false;
        EnterStage("Stage 1");
        // The same save instance must survive the scene change, with one save manager and one game
        // manager in the stage.
        Assert.Same(save, SaveManager.Instance);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<SaveManager>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<GameManager>());

        Restart();
        Assert.Equal(1234, Save.crystals);
        Assert.Equal(2, Save.bestWaves.Length);
        // The saved crystals, an array of two best waves and the power-saving 30 frame rate all
        // come back after a restart.
        Assert.Equal(30, Application.targetFrameRate);
    }

    [Fact]
    public void ExperienceLevelsUpOneLevelAFrame()
    {
        Load("Main Menu");
        EnterStage("Stage 1");
        Save.experience += 1100;
        // 1100 experience pays for two levels at 500 each, but only one level is taken per frame:
        // after frame one level is 1 with 1 point, after frame two level is 2, the next level
        // costs 525 and 100 experience is left.
        Host.Frame();
        Assert.Equal((1, 500, 1), (Save.level, Save.xpToNextLevel, Save.upgradePoints));
        Host.Frame();
        Assert.Equal((2, 525, 2, 100), (Save.level, Save.xpToNextLevel, Save.upgradePoints, Save.experience));
    }

    [Fact]
    public void MainMenuShowsProgressSwitchesCanvasesAndSaves()
    {
        Saved(s => { s.level = 7; s.experience = 250; s.crystals = 42; });
        Load("Main Menu");
        var menu = Find<MainMenuControl>();
        // Level 7 with 250 experience shows a half-full bar.
        Assert.Equal(("7", 0.5f, "42"), (menu.playerLevel.text, menu.xpBar.fillAmount, menu.crystalsText.text));

        menu.Play();
        Host.Seconds(0.6f);
        Assert.False(menu.mainMenu.GetComponent<Canvas>().enabled);
        Assert.True(menu.stageSelect.GetComponent<GraphicRaycaster>().enabled);
        // Each menu is opened, checked after its 0.6 second switch, then closed again before the
        // next one opens.
        menu.BTMFromStageSelect();
        menu.Store();
        Host.Seconds(0.6f);
        Assert.True(menu.store.GetComponent<Canvas>().enabled);
        Assert.False(menu.mainMenu.GetComponent<GraphicRaycaster>().enabled);
        menu.BTMFromStore();
        menu.ShipSetup();
        Host.Seconds(0.6f);
        Assert.True(menu.shipSetup.GetComponent<Canvas>().enabled);
        menu.BTPMFromShipSetup();
        Host.Seconds(0.6f);
        Assert.True(menu.mainMenu.GetComponent<Canvas>().enabled);
        Assert.False(menu.shipSetup.GetComponent<Canvas>().enabled);
        menu.Options();
        // Options fades in with no wait, so its alpha is already 1.
        Assert.Equal(1f, menu.optionsMenu.GetComponent<CanvasGroup>().alpha);

        Save.crystals = 99;
        // Within 0.3 seconds the new crystal count reaches both the label and the saved prefs.
        Host.Seconds(0.3f);
        Assert.Equal("99", menu.crystalsText.text);
        Assert.Equal(99, Helper.Deserialize<SaveState>(PlayerPrefs.GetString("save")).crystals);
    }

    [Fact]
    public void SoundMutesAreKeptForTheNextStart()
    {
        Load("Main Menu");
        var menu = Find<MainMenuControl>();
        menu.sfxControl(true);
        menu.musicControl(true);
        // Sound effects are muted and music is muted then unmuted, so the prefs must hold -80 for
        // effects and 20 for music.
        menu.musicControl(false);
        menu.sfxAudio.audioMixer.GetFloat("SFXVOLUME", out float sfx);
        Assert.Equal((-80f, -80f, 20f), (sfx, PlayerPrefs.GetFloat("SFXVOLUME"), PlayerPrefs.GetFloat("MUSICVOLUME")));

        Restart();
        menu = Find<MainMenuControl>();
        menu.sfxAudio.audioMixer.GetFloat("SFXVOLUME", out sfx);
        menu.musicAudio.audioMixer.GetFloat("MUSICVOLUME", out float music);
        // After a restart the mixer levels and toggles follow the kept prefs: effects toggle on
        // and muted, music toggle off at 20.
        Assert.Equal((true, false, -80f, 20f), (menu.sfxAudioToggle.isOn, menu.musicAudioToggle.isOn, sfx, music));
    }

    [Fact]
    public void OptionsChangeTheSaveLabelsFrameRateAndResolution()
    {
        Load("Main Menu");
        var options = Find<OptionsMenu>();
        options.SelectControlMode(1);
        // Mode 1 is shown, named and saved at once.
        Assert.Equal((false, true, "Fixed Joysticks", 1), (options.controlModes[0].activeSelf, options.controlModes[1].activeSelf, options.controlModeName.text, Save.controlMode));

        var fps = Find<FpsToggle>();
        // Power saving starts off, with its circle at the off position.
        Assert.Equal(("节能 关", fps.off.position), (fps.fps.text, fps.circle.position));
        fps.ToggleFramerate();
        Assert.Equal((false, 30, "节能 开"), (Save.highFps, Application.targetFrameRate, fps.fps.text));

        var quality = Find<QualityToggle>();
        quality.ToggleQuality();
        Assert.Equal((960, 540, "画质-低"), (Screen.width, Screen.height, quality.quality.text));
        // The low-quality choice is written to the prefs straight away, not only to memory.
        Assert.False(Helper.Deserialize<SaveState>(PlayerPrefs.GetString("save")).highQuality);
        quality.ToggleQuality();
        Assert.Equal((1920, true), (Screen.width, Save.highQuality));

        Find<HintsToggle>().ToggleHints();
        Host.Frame();
        Assert.False(Save.hintsOn);
        // Turning hints off hides every hint holder after one frame.
        Assert.All(UnityEngine.Object.FindObjectsOfType<HintObject>(), h => Assert.False(h.hintHolder.activeSelf));
    }

    [Fact]
    public void StageSelectShowsBestWavesAndFadesIntoTheStage()
    {
        // Best waves of 12 and 0; a saved playerInstance of 4 sets the loading label's number.
        Saved(s => { s.bestWaves = new[] { 12, 0 }; s.playerInstance = 4; });
        Load("Main Menu");
        Find<MainMenuControl>().Play();
        var manager = Find<StageSelectButtonManager>();
        var stage1 = manager.alphaButtons[0].GetComponent<StageButton>();
        Assert.Equal(("12", "---"), (stage1.highScore.text, manager.alphaButtons[1].GetComponent<StageButton>().highScore.text));
        // Twelve waves lights the first two medals and leaves the other two at 0.2 alpha.
        Assert.Equal(new[] { 1f, 1f, 0.2f, 0.2f }, stage1.medals.Select(m => m.alpha));

        manager.SelectButtonsToShow("B");
        Assert.Equal((false, true), (manager.alphaButtons[0].activeSelf, manager.betaButtons[0].activeSelf));
        // Tab B hides the A buttons, shows the B buttons and colours its letter button as
        // selected.
        Assert.Equal(manager.selectedButtonColor, manager.letterSelectButtons[1].image.color);
        manager.SelectButtonsToShow("A");

        var fader = Find<SceneFader>();
        Find<LevelSelector>().Select("Stage 1");
        Assert.True(Host.RunUntil(() => fader.loadingGraphics.activeSelf, 2f));
        // The loading label ends in #5, one more than the saved 4, and raycasts are blocked during
        // the fade.
        Assert.Equal("加载中 #5", fader.loadingInstanceNumber.text);
        Assert.True(fader.blockRaycast.enabled);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Stage 1", 1f));
    }

    [Fact]
    public void StoreBuysWithCrystalsAndCancelChangesNothing()
    {
        Saved(s => s.crystals = 300);
        Load("Main Menu");
        Find<MainMenuControl>().Store();
        var store = Find<StoreControl>();
        store.ToWeaponPanel();
        Host.Seconds(0.2f);
        // With 300 crystals the 250 weapon is open and the 500 weapon is closed.
        Assert.Equal((true, false, "500"), (store.weaponButtons[1].button.interactable, store.weaponButtons[2].button.interactable, store.weaponButtons[2].price.text));

        store.OnWeaponSelect(1);
        Assert.Contains("250", store.buyText.text);
        Assert.True(store.buyMenu.GetComponent<Canvas>().enabled);
        store.CancelPurchase();
        Host.Seconds(0.6f);
        // Cancelling must neither spend crystals nor grant the weapon.
        Assert.Equal((300, false), (Save.crystals, SaveManager.Instance.IsWeaponOwned(1)));

        store.OnWeaponSelect(1);
        store.ConfirmPurchase();
        Host.Seconds(0.6f);
        // Confirming spends 250 of the 300 and grants weapon 1.
        Assert.Equal((50, true), (Save.crystals, SaveManager.Instance.IsWeaponOwned(1)));
        // The bought weapon shows the equipped sprite and no price.
        Assert.Equal((store.equipedSprite, ""), (store.weaponButtons[1].buttonImage.sprite, store.weaponButtons[1].price.text));
        Assert.False(store.buyMenu.GetComponent<Canvas>().enabled);
        Assert.True(store.weaponButtons[1].button.interactable);
    }

    [Fact]
    public void ShipSetupChangesTheSaveWithinItsLabels()
    {
        // Ships 0 and 2, abilities 0 and 1, and towers 0 and 2 are owned; three points are free at
        // level 3.
        Saved(s => { s.level = 3; s.upgradePoints = 3; s.shipOwned = 0b101; s.abilityOwned = 0b11; s.towerOwned = 0b101; });
        Load("Main Menu");
        Find<MainMenuControl>().ShipSetup();
        var setup = Find<ShipSetup>();
        // Cycling skips unowned ship 1 and goes to 2; the next cycle wraps to 0, while the trail
        // stays at 0 as only trail 0 is owned.
        setup.CycleShip();
        Assert.Equal((2, setup.shipSprites[2]), (Save.equipedShipIndex, setup.buttonShip.sprite));
        setup.CycleShip();
        setup.CycleTrail();
        Assert.Equal((0, 0), (Save.equipedShipIndex, Save.equipedTrailIndex));

        setup.ApplyUpgradePoint("Damage");
        setup.ApplyUpgradePoint("Health");
        setup.ApplyUpgradePoint("Health");
        setup.RemoveUpgradePoint("Health");
        // Three points were applied and one health point removed, leaving 1 point, damage x1.05
        // and health 105.
        Assert.Equal((1, 1.05f, 105f), (Save.upgradePoints, Save.damageMult, Save.playerHealth));
        Assert.Equal(("x1.05", "105", "升级点 : 1"), (setup.damageMult.text, setup.healthAmount.text, setup.currentAvailabelUpgradePoints.text));
        setup.ResetUpgrades();
        // Reset returns the points to 3 and both stats to their base values.
        Assert.Equal((3, 1f, 100f, "升级点 : 3"), (Save.upgradePoints, Save.damageMult, Save.playerHealth, setup.currentAvailabelUpgradePoints.text));

        setup.WindowSwap();
        Assert.Equal(("Abilities", false, true), (setup.middlePanelName.text, setup.upgradePanelGR.enabled, setup.abilityPanelGR.enabled));
        setup.AbilityMenuToggle();
        setup.ChooseSpecial(1);
        setup.AbilityMenuToggle();
        setup.TowerMenuToggle();
        setup.ChooseTower(2);
        setup.TowerMenuToggle();
        var panel = Find<SelectedWeaponsPanel>();
        var abilityButtons = Find<AbilityButtonManager>().abilityButtons;
        Assert.Equal((true, false), (abilityButtons[1].activeSelf, abilityButtons[2].activeSelf));
        // Ability 1 and tower 2 are owned and chosen; the ability bar shows only the chosen
        // ability and the loadout panel names both.
        Assert.Equal((1, 2, "Pulse", "Bouncer Tower"), (Save.equipedAbilityIndex, Save.equipedTowerIndex, panel.abilityText.text, panel.towerText.text));
    }

    [Fact]
    public void SkillTreeSpendsAndRefundsPointsAndOpensChildren()
    {
        Saved(s => s.upgradePoints = 5);
        Load("Main Menu");
        Find<MainMenuControl>().ShipSetup();
        var skills = Find<ShipSetup>().skillButtons;
        // Skill 1 is closed until its parent, skill 0, is bought.
        Assert.False(skills[1].button.interactable);

        skills[0].SelectSkill();
        Assert.Equal((1f, "解锁"), (skills[0].skillInfo.alpha, skills[0].skillInfoButtonText.text));
        skills[0].SkillToggle();
        // Skill 0 costs one of the five points and closes its info panel.
        Assert.Equal((4, true, 0f), (Save.upgradePoints, SaveManager.Instance.IsOffensiveSkillUnlocked(0), skills[0].skillInfo.alpha));
        // Buying skill 0 opens skills 1 and 2 but not 3.
        Assert.Equal((true, true, false), (skills[1].button.interactable, skills[2].button.interactable, skills[3].button.interactable));
        var arrow = UnityEngine.Object.FindObjectsOfType<SkillArrow>().First(a => a.offensiveSkill && a.childIndex == 1);
        Host.Seconds(0.15f);
        Assert.Equal(arrow.enabledColor, arrow.GetComponent<Image>().color);

        skills[1].SkillToggle();
        Host.Seconds(0.15f);
        // Skill 1 costs two more points (4 to 2) and its arrow turns to the purchased colour
        // within 0.15 seconds.
        Assert.Equal((2, arrow.purchasedColor), (Save.upgradePoints, arrow.GetComponent<Image>().color));
        skills[1].SelectSkill();
        Assert.Equal("Remove", skills[1].skillInfoButtonText.text);
        skills[1].SkillToggle();
        // Toggling a bought skill removes it and refunds its two points.
        Assert.Equal((4, false), (Save.upgradePoints, SaveManager.Instance.IsOffensiveSkillUnlocked(1)));
    }

    [Fact]
    public void WeaponLoadoutFollowsDragsAndShowsDps()
    {
        Saved(s => s.weaponOwned = 0b11);
        Load("Main Menu");
        Find<MainMenuControl>().ShipSetup();
        var panel = Find<SelectedWeaponsPanel>();
        var twin = panel.weaponItems[1].gameObject;
        // Weapon 0 alone gives 100 DPS; adding the twin in slot two raises it to 110.
        Assert.Equal("100", panel.dpsText.text);

        Drag(twin, panel.secondWeaponSlot);
        Assert.Equal((0, 1, 999, "110"), (Save.equipedWeaponFirstIndex, Save.equipedWeaponSecondIndex, Save.equipedWeaponThirdIndex, panel.dpsText.text));

        // Dropping onto a filled slot swaps the two weapons.
        Drag(panel.firstWeaponSlot.item, panel.secondWeaponSlot);
        Assert.Equal((1, 0), (Save.equipedWeaponFirstIndex, Save.equipedWeaponSecondIndex));

        // Dropping onto an empty slot moves the weapon and leaves its old slot at 999.
        Drag(panel.secondWeaponSlot.item, panel.thirdWeaponSlot);
        Assert.Equal((1, 999, 0), (Save.equipedWeaponFirstIndex, Save.equipedWeaponSecondIndex, Save.equipedWeaponThirdIndex));

        var setup = Find<ShipSetup>();
        Save.upgradePoints = 2;
        setup.UpgradeMenuToggle();
        setup.ApplyUpgradePoint("Damage");
        setup.ApplyUpgradePoint("Fire Rate");
        setup.UpgradeMenuToggle();
        // One damage point and one fire rate point raise the shown DPS from 110 to 119 once the
        // upgrade menu closes.
        Assert.Equal("119", panel.dpsText.text);
    }

    [Fact]
    public void InfoPanelShowsTheItemAndTheIntroShowsOnce()
    {
        Load("Main Menu");
        var intro = Find<IntroTutorialCanvas>();
        // A first launch shows the intro with hints on.
        Assert.True(intro.gameObject.activeSelf);
        Assert.True(Save.hintsOn);
        var twinInfo = Find<StoreControl>().weaponButtons[1].button.GetComponentInChildren<InfoButton>();
        twinInfo.DisplayInfo();
        var info = Find<InfoPanelController>();
        // The info panel names the item and blocks raycasts while open; closing it makes it
        // non-interactable.
        Assert.Equal(("Weapon: Twin", "About the Twin.", true), (info.item.text, info.infoText.text, info.cg.blocksRaycasts));
        info.CloseInfoPanel();
        Assert.False(info.cg.interactable);
        intro.No();
        Find<HintsToggle>().ToggleHints();
        // Waits 0.3 seconds so the hints choice is saved before the restart.
        Host.Seconds(0.3f);

        Restart();
        Assert.Null(Find<IntroTutorialCanvas>());
        Assert.False(Save.hintsOn);
        // A later launch shows no intro and keeps hints off, unlike the first launch.
        Assert.All(UnityEngine.Object.FindObjectsOfType<HintObject>(), h => Assert.False(h.hintHolder.activeSelf));
    }

    [Fact]
    public void MenuShipsMoveAndFightAndTheSceneryFollowsTheSave()
    {
        Saved(s => { s.equipedShipIndex = 2; s.shipOwned = 0b101; });
        Load("Main Menu");
        var ships = new Component[] { Find<MMEnemy0>(), Find<MMEnemy1>(), Find<MMEnemy2>() };
        var start = ships.Select(e => e.transform.position).ToArray();
        var charger = Find<MMEnemy2>();
        bool shot = false, charged = false;
        // Polls for up to 8 seconds; the |= keeps each event once seen and the non-short-circuit &
        // evaluates both checks every frame, so the shot and the charge may happen at different
        // times.
        Host.RunUntil(() => (shot |= Find<EnemyProjectile>() != null) & (charged |= charger.boosters[0].isPlaying), 8f);
        Assert.True(shot && charged);
        // Each menu ship must have moved more than one unit from where it started.
        Assert.All(ships.Select((e, i) => (e.transform.position - start[i]).magnitude), d => Assert.True(d > 1f));

        var colors = Find<MainMenuColorControl>();
        colors.grid.GetComponent<UnityEngine.Tilemaps.Tilemap>().color = Color.red;
        Host.Frame();
        Assert.Equal(Color.red, colors.bg.sharedMaterial.color);
        // The tilemap colour is copied to the background material and, at half alpha, to the
        // listed images and button shadows.
        Assert.Equal(new Color(1f, 0f, 0f, 0.5f), colors.imagesToChange[0].color);
        Assert.Equal(new Color(1f, 0f, 0f, 0.5f), Find<RegularButtonSCC>().buttonShadow.effectColor);
        var current = Find<MainMenuCurrentShip>();
        // The menu ship shows sprite 2 from the saved ship index, and it changes to ship 0 within
        // 0.1 seconds of cycling.
        Assert.Equal(current.ships[2], current.ship.sprite);
        Find<ShipSetup>().CycleShip();
        Host.Seconds(0.1f);
        Assert.Equal(current.ships[0], current.ship.sprite);
    }
}
