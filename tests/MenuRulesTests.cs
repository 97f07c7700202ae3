/*
 * Checks the limits and failure cases of the save, levelling, menus, store, ship setup, skill tree
 * and weapon loadout by driving the real scenes through the SceneTest host. Most tests first write
 * a save with Saved, which must come before Load so the scene's save reads it, then call menu
 * methods directly and advance time with Host frames or seconds. Pauses of about 0.6 seconds let
 * menu canvas transitions finish before their state is asserted. The static letter-tab index is
 * reset in the constructor because, unlike the loaded scenes, it lives on between tests.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules and error paths that the menus rest on.
/// </summary>
public class MenuRulesTests : SceneTest
{
    public MenuRulesTests()
    {
        // The stage letter tab is held in a static that outlives each scene load
        // (StageSelectKeepsTheLetterTab relies on that), so it is reset here so a tab picked in
        // one test cannot change which buttons another test sees.
        SaveManager.CurrentlySelectedStageLetterIndex = 0;
    }

    /// <summary>
    /// Shorthand for the shared helper in MenuTests, which serializes the state into the prefs the
    /// next Load reads.
    /// </summary>
    static void Saved(System.Action<SaveState> set) => MenuTests.Saved(set);

    // ---------------------------------------------------------------- save and levelling

    [Theory]
    [InlineData(new[] { 7 }, new[] { 7, 0 })]
    [InlineData(new[] { 7, 8, 9, 10 }, new[] { 7, 8 })]
    public void ASaveWrittenWithAnotherSceneCountGetsOneSlotPerStage(int[] stored, int[] expected)
    {
        // Example: a stored array of one entry {7} must be padded to {7, 0}, and one of four
        // entries {7, 8, 9, 10} cut to {7, 8}, so there is one slot for each of the two stages.
        Saved(s => s.bestWaves = stored);
        Load("Main Menu");
        // Opening stage select and waiting 0.3 seconds gives the save time to be written back, so
        // the corrected array can be read from the prefs as well as from memory.
        Find<MainMenuControl>().Play();
        Host.Seconds(0.3f);
        Assert.Equal(expected, Save.bestWaves);
        Assert.Equal(expected, Helper.Deserialize<SaveState>(PlayerPrefs.GetString("save")).bestWaves);
        // A zero best wave shows "---" on the second stage's button; the kept 8 shows as "8".
        Assert.Equal(expected[1] == 0 ? "---" : "8", Find<StageSelectButtonManager>().alphaButtons[1].GetComponent<StageButton>().highScore.text);
    }

    /// <summary>
    /// Each row gives the start level and the threshold expected once that level is passed: from 10
    /// the next level costs 814, from 100 it costs 65750.
    /// </summary>
    [Theory]
    [InlineData(10, 814)]
    [InlineData(100, 65750)]
    public void EachLevelCostsMoreThanTheLast(int level, int cost)
    {
        Load("Stage 1");
        Save.level = level;
        // Setting experience exactly to the threshold levels up once with nothing left over, so
        // experience ends at 0.
        Save.experience = Save.xpToNextLevel;
        Host.Frame();
        Assert.Equal((level + 1, cost, 0), (Save.level, Save.xpToNextLevel, Save.experience));
    }

    [Fact]
    public void LevellingStopsAt200AndCrystalsAtEightDigits()
    {
        Load("Stage 1");
        Save.level = 199;
        // A million experience is far more than one level costs, so two frames must reach the cap
        // of 200 and no further; the crystal count of nine digits is clamped to 99999999.
        Save.experience = 1000000;
        Save.crystals = 123456789;
        Host.Frames(2);
        Assert.Equal((200, true, 99999999), (Save.level, Save.maxLevelReached, Save.crystals));
        // At the cap, experience is held at the threshold rather than growing past it.
        Assert.Equal(Save.xpToNextLevel, Save.experience);
    }

    [Fact]
    public void ASaveMarkedMaxLevelBelow200LevelsAgain()
    {
        // A max-level flag saved alongside level 150 must not stop levelling: one full bar takes
        // the level to 151 and clears the flag.
        Saved(s => { s.level = 150; s.maxLevelReached = true; });
        Load("Stage 1");
        Save.experience = Save.xpToNextLevel;
        Host.Frame();
        Assert.Equal((151, false), (Save.level, Save.maxLevelReached));
    }

    [Fact]
    public void Level200ShowsTheMaxLevelGraphic()
    {
        Saved(s => s.level = 200);
        Load("Main Menu");
        var menu = Find<MainMenuControl>();
        // At level 200 the level number is hidden, the max-level graphic shows and the experience
        // bar is full.
        Assert.Equal((false, true, 1f), (menu.playerLevel.gameObject.activeSelf, menu.maxLevelGraphic.activeSelf, menu.xpBar.fillAmount));
    }

    // ---------------------------------------------------------------- menu, sound, options

    [Theory]
    [InlineData(2)]
    [InlineData(3)]
    public void ShipSetupReturnsToTheMenuItCameFrom(int from)
    {
        Load("Main Menu");
        var menu = Find<MainMenuControl>();
        // A row of 2 enters ship setup from stage select (Play) and a row of 3 from the store, and
        // the back button must return to that menu.
        if (from == 2) menu.Play(); else menu.Store();
        Host.Seconds(0.6f);
        menu.ShipSetup();
        // The second call comes during the first call's transition; the setup button is already
        // non-interactable, so the extra call is expected to be ignored.
        menu.ShipSetup();
        Assert.False(menu.shipSetupButton.interactable);
        Host.Seconds(0.6f);
        menu.BTPMFromShipSetup();
        Host.Seconds(0.6f);
        GameObject back = from == 2 ? menu.stageSelect : menu.store;
        // The menu left is shown again with its raycaster on, while the main menu canvas stays
        // hidden.
        Assert.Equal((true, true, false), (back.GetComponent<Canvas>().enabled, back.GetComponent<GraphicRaycaster>().enabled, menu.mainMenu.GetComponent<Canvas>().enabled));
        Assert.True(menu.shipSetupButton.interactable);
    }

    [Fact]
    public void PauseLowersUnmutedSoundAndResumeRestoresIt()
    {
        // -80 is the muted value, so sound effects start muted and must stay at -80 through both
        // pause and resume.
        PlayerPrefs.SetFloat("SFXVOLUME", -80f);
        Load("Stage 1");
        var pause = Find<PauseMenu>();
        var mixer = pause.musicAudio.audioMixer;
        pause.PauseGame();
        mixer.GetFloat("MUSICVOLUME", out float music);
        mixer.GetFloat("SFXVOLUME", out float sfx);
        // While paused, music drops from its normal level to 0 and time stops.
        Assert.Equal((0f, -80f, 0f), (music, sfx, Time.timeScale));
        pause.Resume();
        mixer.GetFloat("MUSICVOLUME", out music);
        mixer.GetFloat("SFXVOLUME", out sfx);
        // Resuming puts music back at 20 and time at normal speed.
        Assert.Equal((20f, -80f, 1f), (music, sfx, Time.timeScale));
    }

    [Fact]
    public void SavedLowQualityAndPowerSavingAreAppliedAtStart()
    {
        // Both options saved off must take effect as the menu starts, before anything is touched.
        Saved(s => { s.highQuality = false; s.highFps = false; });
        Load("Main Menu");
        // Low quality shows as a 960-wide screen and a cleared full-resolution flag; the label
        // text is checked as it stands.
        Assert.Equal((960, false, "画质-低"), (Screen.width, GameManager.gameManagerInstance.isFullRes, Find<QualityToggle>().quality.text));
        Assert.Equal((30, false, "节能 开"), (Application.targetFrameRate, Save.highFps, Find<FpsToggle>().fps.text));
        Find<QualityToggle>().ToggleQuality();
        // Toggling once goes back to 1920 wide and saves high quality.
        Assert.Equal((1920, true), (Screen.width, Save.highQuality));
    }

    [Fact]
    public void AFirstLaunchTurnsHintsOnWhateverTheSaveSays()
    {
        // The saved state turns hints off, yet on a first launch they must come out on, and every
        // hint holder in the scene must be shown.
        Saved(s => s.hintsOn = false);
        Load("Main Menu");
        Host.Frame();
        Assert.True(Save.hintsOn);
        Assert.All(Object.FindObjectsOfType<HintObject>(), h => Assert.True(h.hintHolder.activeSelf));
    }

    [Fact]
    public void TheSavedControlModeIsSelectedAfterASecond()
    {
        Saved(s => s.controlMode = 1);
        Load("Main Menu");
        var options = Find<OptionsMenu>();
        // Just over one second, so the delayed selection of the saved control mode has run.
        Host.Seconds(1.1f);
        // Mode 1 shows the second control panel, hides the first and is named "Fixed Joysticks".
        Assert.Equal((false, true, "Fixed Joysticks"), (options.controlModes[0].activeSelf, options.controlModes[1].activeSelf, options.controlModeName.text));
    }

    // ---------------------------------------------------------------- stage select

    [Fact]
    public void StageSelectKeepsTheLetterTabAndLocksStagesBelowTheirLevel()
    {
        Load("Main Menu");
        // Picking tab C and reloading the menu must show the C buttons instead of the default A
        // buttons.
        Find<StageSelectButtonManager>().SelectButtonsToShow("C");
        Load("Main Menu");
        var manager = Find<StageSelectButtonManager>();
        Assert.Equal((true, false), (manager.charlieButtons[0].activeSelf, manager.alphaButtons[0].activeSelf));

        var tutorial = manager.alphaButtons[1].GetComponent<StageButton>();
        // The second A button is forced to need level 5 while the default save is below that, so
        // it must lock, show the required-level text and hide the stage name.
        tutorial.levelRequired = 5;
        tutorial.UpdateButton();
        Assert.Equal((false, "达到 Lv5", false), (tutorial.stageButton.interactable, tutorial.levelRequiredText.text, tutorial.stageName.activeSelf));
    }

    // ---------------------------------------------------------------- store

    [Fact]
    public void StoreButtonsFollowTheBalanceButOwnedItemsStayOpen()
    {
        // 249 crystals is one short of the 250 the first paid weapon costs; bit 2 marks weapon 2
        // as owned.
        Saved(s => { s.crystals = 249; s.weaponOwned = 1 << 2; });
        Load("Main Menu");
        var store = Find<StoreControl>();
        Host.Frame();
        // Weapon 1 is closed because it is unaffordable; weapon 2 stays open because it is owned,
        // whatever its price.
        Assert.Equal((false, true), (store.weaponButtons[1].button.interactable, store.weaponButtons[2].button.interactable));
        Host.PressKey(KeyCode.Q);
        Host.Seconds(0.15f);
        // Pressing Q is expected to add 50 crystals (249 to 299), and the buttons follow the new
        // balance without reopening the store.
        Assert.Equal(299, Save.crystals);
        Assert.True(store.weaponButtons[1].button.interactable);
    }

    /// <summary>
    /// Each row names one store panel by its code and the price of that panel's item 1.
    /// </summary>
    [Theory]
    [InlineData("W", 250)]
    [InlineData("Tr", 100)]
    [InlineData("S", 500)]
    [InlineData("A", 300)]
    [InlineData("To", 500)]
    public void EachStorePanelBuysItsOwnKindOfItem(string code, int cost)
    {
        Saved(s => s.crystals = 1000);
        Load("Main Menu");
        var store = Find<StoreControl>();
        var save = SaveManager.Instance;
        // Maps each code to the select method of its panel, so one test body can drive all five
        // panels.
        var select = new System.Collections.Generic.Dictionary<string, System.Action<int>>
        {
            ["W"] = store.OnWeaponSelect, ["Tr"] = store.OnTrailSelect, ["S"] = store.OnShipSelect, ["A"] = store.OnAbilitySelect, ["To"] = store.OnTowerSelect
        };
        select[code](1);
        store.ConfirmPurchase();
        // Exactly one kind of item 1 may be owned after the purchase: the kind whose code was
        // bought.
        var owned = new[] { save.IsWeaponOwned(1), save.IsTrailOwned(1), save.IsShipOwned(1), save.IsAbilityOwned(1), save.IsTowerOwned(1) };
        Assert.Equal(new[] { "W", "Tr", "S", "A", "To" }.Select(c => c == code), owned);
        Assert.Equal(1000 - cost, Save.crystals);

        // Picked again, an owned item is equipped (weapons go into the slots instead).
        select[code](1);
        var equipped = new[] { Save.equipedTrailIndex, Save.equipedShipIndex, Save.equipedAbilityIndex, Save.equipedTowerIndex };
        // Only the bought kind's equipped index moves to 1; weapons are left out of this array
        // because they go into the loadout slots instead.
        Assert.Equal(new[] { "Tr", "S", "A", "To" }.Select(c => c == code ? 1 : 0), equipped);
    }

    [Fact]
    public void AnUnknownItemCodeOpensTheDialogButBuysNothing()
    {
        Saved(s => s.crystals = 1000);
        Load("Main Menu");
        var store = Find<StoreControl>();
        // An unknown code still opens the buy dialog, but confirming is never reached and
        // cancelling must leave everything as it was.
        store.BuyMenu("X");
        Assert.True(store.buyMenu.GetComponent<Canvas>().enabled);
        store.CancelPurchase();
        // The dialog hides only after its 0.6 second close.
        Host.Seconds(0.6f);
        Assert.False(store.buyMenu.GetComponent<Canvas>().enabled);
        // Each owned mask is 1, which is the default save owning just item 0 of every kind.
        Assert.Equal((1000, 1, 1, 1, 1, 1), (Save.crystals, Save.weaponOwned, Save.trailOwned, Save.shipOwned, Save.abilityOwned, Save.towerOwned));
    }

    // ---------------------------------------------------------------- ship setup

    [Theory]
    [InlineData(true, "Health", 100, 5)]
    [InlineData(true, "Speed", 0, 0)]
    [InlineData(true, "Armor", 0, 5)]
    [InlineData(false, "Speed", 0, 5)]
    public void UpgradePointsStayWithinTheirCaps(bool apply, string type, int pointsInHealth, int upgradePoints)
    {
        // Health is saved consistent with its points at 5 per point, so 100 points gives 600
        // health.
        Saved(s => { s.pointsInHealth = pointsInHealth; s.upgradePoints = upgradePoints; s.playerHealth = 100f + 5f * pointsInHealth; });
        Load("Main Menu");
        var setup = Find<ShipSetup>();
        if (apply) setup.ApplyUpgradePoint(type); else setup.RemoveUpgradePoint(type);
        // The expected tuple is the starting save, proving each call left points, health and speed
        // multiplier as they were.
        Assert.Equal((upgradePoints, pointsInHealth, 0, 100f + 5f * pointsInHealth, 1f), (Save.upgradePoints, Save.pointsInHealth, Save.pointsInSpeed, Save.playerHealth, Save.speedMult));
    }

    [Fact]
    public void AnUnownedAbilityOrTowerCannotBeChosen()
    {
        Load("Main Menu");
        var setup = Find<ShipSetup>();
        // The default save owns only ability 0 and tower 0, so picking ability 3 or tower 2 must
        // leave both equipped indices at 0.
        setup.ChooseSpecial(3);
        setup.ChooseTower(2);
        Assert.Equal((0, 0), (Save.equipedAbilityIndex, Save.equipedTowerIndex));
    }

    // ---------------------------------------------------------------- skill tree

    [Theory]
    [InlineData(new[] { 0, 1 }, 0, false)]
    [InlineData(new[] { 0, 1, 2, 4 }, 1, true)]
    public void ASkillSellsOnlyIfItsBoughtChildrenKeepAnotherParent(int[] bought, int sell, bool sold)
    {
        Saved(s => s.upgradePoints = 20);
        Load("Main Menu");
        var skills = Find<ShipSetup>().skillButtons;
        // Skills are bought in order, parents before children, as a child only opens once a parent
        // is bought.
        foreach (int i in bought)
            skills[i].SkillToggle();
        int points = Save.upgradePoints;
        skills[sell].SelectSkill();
        // The info panel's button is only interactable when selling is allowed.
        Assert.Equal(sold, skills[sell].skillInfoButtonText.GetComponentInParent<Button>().interactable);
        skills[sell].RemoveSkill();
        // A successful sale clears the skill and refunds its cost; a blocked one leaves both
        // points and the skill as they were.
        Assert.Equal((!sold, points + (sold ? skills[sell].upgradePointCost : 0)), (SaveManager.Instance.IsOffensiveSkillUnlocked(sell), Save.upgradePoints));
    }

    // Only bought skills give points back: none for one never bought, and a cleared parent's
    // even though its bought child keeps it from being sold.
    [Fact]
    public void ClearingRefundsOnlyBoughtSkills()
    {
        Saved(s => s.upgradePoints = 20);
        Load("Main Menu");
        var skills = Find<ShipSetup>().skillButtons;
        skills[0].SkillToggle();
        skills[1].SkillToggle();
        int points = Save.upgradePoints;
        // Skill 2 was never bought, so removing it refunds nothing.
        skills[2].RemoveSkill();
        Assert.Equal(points, Save.upgradePoints);
        // Clearing skill 0 refunds it even though its bought child 1 would block selling it.
        skills[0].ClearSkill();
        Assert.Equal((points + skills[0].upgradePointCost, false), (Save.upgradePoints, skills[0].purchased));
    }

    [Fact]
    public void ASkillNeedsEnoughPoints()
    {
        Saved(s => s.upgradePoints = 0);
        Load("Main Menu");
        var skill = Find<ShipSetup>().skillButtons[0];
        // With 0 points the unlock button must be disabled and a direct UnlockSkill call must
        // neither buy the skill nor set its bit.
        skill.SelectSkill();
        Assert.False(skill.skillInfoButtonText.GetComponentInParent<Button>().interactable);
        skill.UnlockSkill();
        Assert.Equal((false, 0), (skill.purchased, Save.offensiveSkills));
    }

    [Fact]
    public void BoughtSkillsAreRestoredFromTheSaveAndResetRefundsThem()
    {
        // Mask 0b11 marks defensive skills 0 and 1 as bought; level 4 sets the point total the
        // reset goes back to.
        Saved(s => { s.level = 4; s.defensiveSkills = 0b11; s.offensiveSkills = 1; });
        Load("Main Menu");
        var setup = Find<ShipSetup>();
        var defensive = setup.skillButtons.Where(b => !b.offensiveSkill).ToArray();
        // The restored buys open defensive skills 3 and 4 while 5 stays locked.
        Assert.Equal((true, true, true, false), (defensive[1].purchased, defensive[3].button.interactable, defensive[4].button.interactable, defensive[5].button.interactable));
        setup.ResetUpgrades();
        // After the reset both masks are 0 and points equal the saved level of 4, which also
        // relocks skill 3.
        Assert.Equal((0, 0, 4, false), (Save.defensiveSkills, Save.offensiveSkills, Save.upgradePoints, defensive[3].button.interactable));
    }

    // ---------------------------------------------------------------- loadout

    [Fact]
    public void TheSavedLoadoutIsPutIntoTheSlotsAndOnlyOwnedWeaponsShow()
    {
        // Weapons 0 and 1 are owned; 999 leaves the second slot empty, so weapon 1 goes to slot
        // one and weapon 0 to slot three.
        Saved(s => { s.weaponOwned = 0b11; s.equipedWeaponFirstIndex = 1; s.equipedWeaponSecondIndex = 999; s.equipedWeaponThirdIndex = 0; });
        Load("Main Menu");
        var panel = Find<SelectedWeaponsPanel>();
        Assert.Equal((panel.weaponItems[1].gameObject, null, panel.weaponItems[0].gameObject), (panel.firstWeaponSlot.item, panel.secondWeaponSlot.item, panel.thirdWeaponSlot.item));
        // The indices, the empty 999 included, are kept as saved, and the two weapons together
        // show 110 DPS.
        Assert.Equal((1, 999, 0, "110"), (Save.equipedWeaponFirstIndex, Save.equipedWeaponSecondIndex, Save.equipedWeaponThirdIndex, panel.dpsText.text));
        // Weapon 2 is not owned, so its item is hidden.
        Assert.False(panel.weaponItems[2].gameObject.activeSelf);
    }

    [Fact]
    public void EmptyingTheFirstSlotMovesTheNextWeaponUpAndTheStageStartsWithIt()
    {
        Load("Main Menu");
        Find<MainMenuControl>().ShipSetup();
        var panel = Find<SelectedWeaponsPanel>();
        // Dropping slot one's weapon onto the empty slot two must leave weapon 0 in slot one and
        // slot two empty, with both other slots saved as 999.
        MenuTests.Drag(panel.firstWeaponSlot.item, panel.secondWeaponSlot);
        Assert.Equal((panel.weaponItems[0].gameObject, null), (panel.firstWeaponSlot.item, panel.secondWeaponSlot.item));
        Assert.Equal((0, 999, 999), (Save.equipedWeaponFirstIndex, Save.equipedWeaponSecondIndex, Save.equipedWeaponThirdIndex));

        Find<MainMenuControl>().BTPMFromShipSetup();
        // Console output is captured while the stage starts so that any logged exception text
        // fails the test; the original writer is put back before asserting.
        var log = new System.IO.StringWriter();
        var console = System.Console.Out;
        System.Console.SetOut(log);
        MenuTests.EnterStage("Stage 1");
        // One touch on the fire stick pointing up makes the ship fire for half a second.
        Input.touchCount = 1;
        Find<PlayerController>().fireStick.SetTouch(Vector2.up);
        Host.Seconds(0.5f);
        System.Console.SetOut(console);
        Assert.DoesNotContain("Exception", log.ToString());
        // The stage must fire with the weapon in slot one, seen by its projectile's name.
        Assert.Contains(Object.FindObjectsOfType<PlayerProjectile>(), p => p.name == "Blaster Shot(Clone)");
    }

    [Fact]
    public void AWeaponDroppedOutsideTheSlotsGoesBack()
    {
        Saved(s => s.weaponOwned = 0b11);
        Load("Main Menu");
        var panel = Find<SelectedWeaponsPanel>();
        var twin = panel.weaponItems[1];
        var drag = twin.GetComponent<DragHandler>();
        var start = twin.transform.position;
        // The pointer sits at (300, 200), away from every slot, and no OnDrop is sent.
        var data = new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(300f, 200f) };
        drag.OnBeginDrag(data);
        drag.OnDrag(data);
        // While dragging, the item follows the pointer position.
        Assert.Equal(new Vector3(300f, 200f, 0f), twin.transform.position);
        drag.OnEndDrag(data);
        Host.Frame();
        // After the drag ends without a drop, one frame returns the item to where it started and
        // the loadout stays at the default 0 and empty.
        Assert.Equal(start, twin.transform.position);
        Assert.Equal((0, 999), (Save.equipedWeaponFirstIndex, Save.equipedWeaponSecondIndex));
    }
}
