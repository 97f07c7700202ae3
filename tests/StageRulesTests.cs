/*
 * Checks the single rules that the longer play-throughs depend on, grouped by area. Most tests
 * load Stage 1 through Load, or through StageWith when the save must change before the scene's
 * scripts start. They then move time forward with Host frames and seconds and read the public
 * fields of the stage objects. MenuTests and CombatTests supply shared helpers that set up a save
 * and collect fired shots. QuitRun pauses and quits to reach the game-over menu, and Parts names
 * the ability effects that are visible at one moment.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The rules and branches that StageTests rest on: abilities, turrets, stage objects, pause, game
/// over and the tutorial.
/// </summary>
public class StageRulesTests : SceneTest
{
    // ---------------------------------------------------------------- abilities

    [Theory]
    [InlineData(0, "rush")]
    [InlineData(1, "pulse")]
    [InlineData(2, "slow")]
    [InlineData(3, "speed")]
    [InlineData(4, "vex")]
    [InlineData(5, "shield")]
    [InlineData(6, "")] // Pilfer has no part of its own in the scripts
    public void EachAbilityDoesOnlyItsPartAndEndsWhenPowerRunsOut(int ability, string part)
    {
        Load("Stage 1");
        // The save is changed here after the stage has loaded; StageWith is the helper that
        // changes it before the scripts start.
        Save.equipedAbilityIndex = ability;
        var player = Find<PlayerController>();
        var abilities = Find<AbilityManager>();
        // One touch held on the fire stick keeps the player shooting, so damage-based parts such
        // as vex have projectiles to show.
        Input.touchCount = 1;
        player.fireStick.SetTouch(new Vector2(0.6f, 0.8f));
        // 80 power fills the bar, and the frame that follows lets the HUD enable the ability
        // button.
        player.power = 80f;
        Host.Frame();
        Find<PlayerHud>().SpecialAbility();
        Host.Seconds(1f);
        // Parts lists every visible effect, so an extra effect would fail this equality as surely
        // as a missing one.
        Assert.Equal(part, Parts(player, abilities));

        Host.Seconds(11.5f); // 10 s of power, then slow motion eases back
        Assert.False(abilities.abilityActive);
        Assert.Equal("", Parts(player, abilities));
        // 0.02 is the default fixed step, so any slow-motion change must have been put back.
        Assert.Equal(0.02f, Time.fixedDeltaTime);
    }

    // Vex doubles each shot's damage, adding no shot: the Twin fires two shots of 30 from its two
    // fire points, the Rapid one of 18 from a random one.
    [Theory]
    [InlineData(1, 2, 30f)]
    [InlineData(3, 1, 18f)]
    public void VexDoublesTheDamageOfEachShot(int weapon, int shots, float damage)
    {
        // The weapon and the ability go into the save before the stage starts, so the player
        // begins with them equipped.
        MenuTests.Saved(s => { s.equipedWeaponFirstIndex = weapon; s.equipedAbilityIndex = 4; });
        var player = CombatTests.Stage();
        player.power = 80f;
        Host.Frame();
        Find<PlayerHud>().SpecialAbility();
        Input.touchCount = 1;
        player.fireStick.SetTouch(new Vector2(0.6f, 0.8f));
        // The shots are collected over 0.05 s, short enough to catch a single volley: two shots
        // for the Twin and one for the Rapid.
        var fired = CombatTests.Fired(0.05f);
        Assert.Equal(shots, fired.Count);
        // Doubling gives 30 and 18, so the base damage is 15 for the Twin and 9 for the Rapid.
        Assert.All(fired, shot => Assert.Equal(damage, shot.damage));
    }

    [Fact]
    public void OffensiveSkillOneDrainsPowerSlowerSoTheAbilityLastsLonger()
    {
        // StageWith unlocks the skill before the stage's scripts start, so the stage begins with
        // the slower drain.
        StageWith(save => save.UnlockOffensiveSkill(1));
        var player = Find<PlayerController>();
        var abilities = Find<AbilityManager>();
        player.power = 80f;
        Host.Frame();
        Find<PlayerHud>().SpecialAbility();
        Host.Seconds(13.1f); // 80 at 6 a second instead of 8
        Assert.True(abilities.abilityActive);
        // 80 power at 6 a second lasts about 13.33 s, so the ability is still on at 13.1 s and off
        // by 13.5 s. At 8 a second it would have ended at 10 s.
        Host.Seconds(0.4f);
        Assert.False(abilities.abilityActive);
    }

    // ---------------------------------------------------------------- turrets

    [Theory]
    [InlineData(50, 1)]  // the nearer crate's upgrade (70) is out of reach: the farther new one (30)
    [InlineData(100, 0)] // both affordable: the nearer one
    public void ManagerOffersTheNearestCrateThePlayerCanAfford(int gold, int expected)
    {
        Load("Stage 1");
        var player = Find<PlayerController>();
        var turrets = Find<TurretManager>();
        var crates = turrets.turretBoxList;
        // After building, crate 0 asks the 70 upgrade price, while crate 1 still asks 30 for a new
        // turret.
        crates[0].BuildTurret();
        // The player stands at (0.5, 0.5) from crate 0 and crate 1 is 2 units to its right, so
        // crate 0 is about 0.71 away and crate 1 about 1.58 away.
        crates[1].transform.position = crates[0].transform.position + new Vector3(2f, 0f, 0f);
        player.transform.position = crates[0].transform.position + new Vector3(0.5f, 0.5f, 0f);
        player.gold = gold;
        // A few frames let the manager scan the crates and show its canvas.
        Host.Frames(3);
        Assert.True(turrets.turretCanvas.activeSelf);
        Assert.Same(crates[expected], turrets.currentTurretBox);
        Assert.Equal(crates[expected].cost.ToString(), turrets.cost.text);
    }

    [Fact]
    public void CrateUpgradesThroughItsLevelsThenIsNoLongerOffered()
    {
        Load("Stage 1");
        var player = Find<PlayerController>();
        var turrets = Find<TurretManager>();
        var crate = turrets.turretBoxList[0];
        player.transform.position = crate.transform.position + new Vector3(1f, 0f, 0f);
        player.gold = 1000;
        var prices = new List<string>();
        // Each pass waits up to 1 s for the offer to come back after a purchase, records the price
        // and button label, then buys.
        for (int i = 0; i < 4; i++)
        {
            Assert.True(Host.RunUntil(() => turrets.turretCanvas.activeSelf, 1f));
            prices.Add(turrets.cost.text + " " + turrets.buttonText.text);
            turrets.Buy();
        }
        // 30 for the turret, then 70, 110 and 150 for levels 2 to 4: 360 spent in all.
        Assert.Equal(new[] { "30 $", "70 Lv2", "110 Lv3", "150 Lv4" }, prices);
        Assert.Equal(1000 - 360, player.gold);
        var turret = Find<Turret>();
        Assert.Equal((25, 3.5f, 6.5f), (turret.damage, turret.fireRate, turret.range));
        Assert.True(crate.maxLevelReached);
        // A crate at its highest level is no longer offered, so after a few frames the canvas and
        // the selection sprite stay hidden.
        Host.Frames(3);
        Assert.False(turrets.turretCanvas.activeSelf);
        Assert.False(turrets.selectSprite.activeSelf);
    }

    [Fact]
    public void TowerSkillsLowerPricesAndStrengthenTurrets()
    {
        // Discount, fire rate, damage, and range (which wins over skill 2).
        StageWith(save => { foreach (int skill in new[] { 2, 3, 5, 6, 8 }) save.UnlockDefensiveSkill(skill); });
        var crate = Find<TurretManager>().turretBoxList[0];
        // The discount takes 20% off each price: 30 becomes 24 for a new turret and 70 becomes 56
        // for the first upgrade.
        Assert.Equal(24, crate.cost);
        crate.BuildTurret();
        var turret = Find<Turret>();
        Assert.Equal(56, crate.cost);
        Assert.Equal((12, 2.5f, 7.5f), (turret.damage, turret.fireRate, turret.range));
    }

    [Theory]
    [InlineData(0)] // a shot that flies and hits
    [InlineData(1)] // a blast around the turret
    public void TowerShotsHurtEnemiesInRange(int tower)
    {
        StageWith(save => save.state.equipedTowerIndex = tower);
        // With the spawner off, the only enemy is the one placed here.
        Find<WaveSpawner>().enabled = false;
        var crate = Find<TurretManager>().turretBoxList[0];
        crate.BuildTurret();
        var enemy = Object.Instantiate(Find<WaveSpawner>().enemyLevels[0].enemies[0], crate.transform.position + new Vector3(1.5f, 0f, 0f), Quaternion.identity).GetComponent<EnemyControl>();
        Host.Seconds(1.5f);
        // The check passes when the enemy was destroyed (a destroyed Unity object tests false) or
        // has dropped below 40 health.
        Assert.True(!enemy || enemy.health < 40f);
    }

    // The turret aims at the nearest enemy only while it can see it: one hidden behind a block
    // draws no fire; once it is gone, the farther one in sight is shot.
    [Fact]
    public void TowerHoldsFireWhileTheNearestEnemyIsHidden()
    {
        Load("Stage 1");
        Find<WaveSpawner>().enabled = false;
        // The hidden enemy sits about 4.24 units from crate 1 at (3, -3) and the visible one 4.5
        // units away, so distance alone would pick the hidden one.
        var crate = Find<TurretManager>().turretBoxList[1];
        crate.BuildTurret();
        var enemy = Find<WaveSpawner>().enemyLevels[0].enemies[0];
        var hidden = Object.Instantiate(enemy, crate.transform.position + new Vector3(3f, -3f, 0f), Quaternion.identity);
        var seen = Object.Instantiate(enemy, crate.transform.position + new Vector3(-4.5f, 0f, 0f), Quaternion.identity).GetComponent<EnemyControl>();
        foreach (var ai in new[] { hidden, seen.gameObject })
            ai.GetComponent<ShootingEnemy>().enabled = false;
        Host.Seconds(1f);
        // No turret projectile exists: the turret neither shot at the hidden enemy nor switched to
        // the farther one while the nearer was present.
        Assert.Null(Find<TurretProjectile>());

        Object.Destroy(hidden);
        Host.Seconds(1.5f);
        Assert.True(seen.health < 40f);
    }

    [Fact]
    public void TowerInfoPagesThroughTheLevelsAndWrapsBothWays()
    {
        Load("Main Menu");
        GameObject.Find("Tower Button 1").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        var info = Find<SelectedTowerInfo>();
        var seen = new List<string> { info.towerName.text + " " + info.level.text + " " + info.cost.text };
        // Going back from Lv1 wraps to Lv4. Going forward from Lv4 wraps to Lv1, and one more step
        // shows Lv2 at 70 gold with range 3.
        info.PreviousLevel();
        seen.Add(info.level.text + " " + info.cost.text);
        info.NextLevel();
        seen.Add(info.level.text);
        info.NextLevel();
        seen.Add(info.level.text + " " + info.cost.text + " " + info.range.text);
        Assert.Equal(new[] { "Pulse Tower Lv1 30 gold", "Lv4 150 gold", "Lv1", "Lv2 70 gold 3" }, seen);
    }

    // ---------------------------------------------------------------- stage objects

    // The west barrel has a block of the stage within its blast radius.
    [Fact]
    public void BarrelBlastHurtsEnemiesAndBlocksWithinItsRadiusOnly()
    {
        Load("Stage 1");
        var barrel = Object.FindObjectsOfType<ExplosiveBarrel>().First(b => b.transform.position.x < 0f);
        var blocks = Object.FindObjectsOfType<DestroyableBlock>();
        var enemy = Find<WaveSpawner>().enemyLevels[0].enemies[0];
        // One enemy 1.5 units above the barrel and one 3 units below, one on each side of the
        // blast radius.
        var near = Object.Instantiate(enemy, barrel.transform.position + new Vector3(0f, 1.5f, 0f), Quaternion.identity).GetComponent<EnemyControl>();
        var far = Object.Instantiate(enemy, barrel.transform.position + new Vector3(0f, -3f, 0f), Quaternion.identity).GetComponent<EnemyControl>();
        Host.Frame();

        // Damage equal to the barrel's health sets it off; two frames let the blast reach its
        // targets.
        barrel.TakeDamage(barrel.health);
        Host.Frames(2);
        Assert.True(!near);
        Assert.True(far.health > 0f);
        // Exactly one block loses its collider, and it must lie inside the explosion radius.
        var broken = Assert.Single(blocks, b => !b.blockCollider.enabled);
        Assert.InRange(Vector3.Distance(broken.transform.position, barrel.transform.position), 0f, barrel.explosionRadius);
    }

    [Fact]
    public void BrokenBlockRespawnsOnlyOnceItsSpotIsClear()
    {
        Load("Stage 1");
        var player = Find<PlayerController>();
        var block = Object.FindObjectsOfType<DestroyableBlock>()[0];
        block.respawnDelay = 2f; // 0 to 4 s with its random part
        block.TakeDamage(block.health);
        Host.Frame();
        Assert.False(block.blockCollider.enabled);

        // With the player on the block's spot, it stays down past the longest possible delay of 4
        // s.
        player.transform.position = block.transform.position;
        Host.Seconds(5f);
        Assert.False(block.blockCollider.enabled);
        // Once the spot is clear, the block comes back within 0.3 s at its full 250 health.
        player.transform.position = Vector3.zero;
        Host.Seconds(0.3f);
        Assert.True(block.blockCollider.enabled);
        Assert.Equal(250f, block.health);
    }

    // ---------------------------------------------------------------- pause

    [Theory]
    [InlineData(20f, 0f, 20f)]
    [InlineData(-80f, -80f, -80f)] // muted music stays muted
    public void PauseLowersAndResumeRestoresOnlyUnmutedMusic(float saved, float paused, float resumed)
    {
        // The saved music level is in PlayerPrefs before the stage loads.
        PlayerPrefs.SetFloat("MUSICVOLUME", saved);
        Load("Stage 1");
        var pause = Find<PauseMenu>();
        pause.PauseGame();
        // Pausing drops an unmuted level to 0 but leaves -80 as it is; resuming restores the saved
        // level.
        Assert.Equal(paused, Volume(pause.musicAudio.audioMixer, "MUSICVOLUME"));
        pause.Resume();
        Assert.Equal(resumed, Volume(pause.musicAudio.audioMixer, "MUSICVOLUME"));
    }

    [Fact]
    public void SoundToggledWhilePausedIsSavedAndKeptOnResume()
    {
        Load("Stage 1");
        var pause = Find<PauseMenu>();
        var mixer = pause.sfxAudio.audioMixer;
        pause.PauseGame();
        // Turning the sfx toggle on mutes it to -80. Turning music on and then off leaves the
        // mixer at the paused 0, while the prefs keep its unmuted 20, which Resume then applies.
        pause.sfxAudioToggle.isOn = true;
        pause.musicAudioToggle.isOn = true;
        pause.musicAudioToggle.isOn = false;
        Assert.Equal((-80f, 0f), (Volume(mixer, "SFXVOLUME"), Volume(mixer, "MUSICVOLUME")));
        Assert.Equal((-80f, 20f), (PlayerPrefs.GetFloat("SFXVOLUME"), PlayerPrefs.GetFloat("MUSICVOLUME")));
        pause.Resume();
        Assert.Equal((-80f, 20f), (Volume(mixer, "SFXVOLUME"), Volume(mixer, "MUSICVOLUME")));
    }

    [Fact]
    public void PauseInSlowMotionHoldsThePowerAndResumeKeepsTheSlowTime()
    {
        Load("Stage 1");
        // Index 2 is the slow-motion ability, as the ability theory above shows.
        Save.equipedAbilityIndex = 2;
        var player = Find<PlayerController>();
        var pause = Find<PauseMenu>();
        player.power = 80f;
        Host.Frame();
        Find<PlayerHud>().SpecialAbility();
        Host.Seconds(1f);
        // Power after one second of use, kept to compare across the pause.
        float power = player.power;

        pause.PauseGame();
        // Two seconds at time scale 0 must not drain any power.
        Host.Seconds(2f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(power, player.power);
        pause.Resume();
        // Resume brings back slow motion's 0.25 time scale, not 1.
        Assert.Equal(0.25f, Time.timeScale);
        Assert.True(Find<AbilityManager>().abilityActive);

        pause.PauseGame();
        pause.QuitToMenu(); // quitting ends the ability and puts time back
        Assert.Equal((1f, 0.02f), (Time.timeScale, Time.fixedDeltaTime));
        Assert.False(Find<AbilityManager>().abilityActive);
    }

    [Fact]
    public void TutorialPlaysItsOwnLoadoutAndQuittingItRestoresTheMainSave()
    {
        Load("Main Menu");
        Save.equipedAbilityIndex = 3;
        Save.equipedWeaponFirstIndex = 5;
        // The chosen loadout is stored under the "save" key, and that string is kept so it can be
        // compared after the tutorial.
        SaveManager.Instance.Save("save");
        string mainSave = PlayerPrefs.GetString("save");
        SceneManager.LoadScene("Tutorial Stage");
        Host.Frames(2);
        // The tutorial equips weapons 0, 1 and 2 and ability 0, whatever the main save holds.
        Assert.Equal((0, 1, 2, 0), (Save.equipedWeaponFirstIndex, Save.equipedWeaponSecondIndex, Save.equipedWeaponThirdIndex, Save.equipedAbilityIndex));
        Assert.Equal(0.2f, Find<PlayerController>().fireRate, 4); // the Blaster

        var pause = Find<PauseMenu>();
        pause.PauseGame();
        pause.QuitTutorial();
        // Quitting returns to the menu within 3 s, with the main loadout back and the stored
        // string unchanged.
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Main Menu", 3f));
        Assert.Equal((5, 3), (Save.equipedWeaponFirstIndex, Save.equipedAbilityIndex));
        Assert.Equal(mainSave, PlayerPrefs.GetString("save"));
    }

    // ---------------------------------------------------------------- game over

    [Theory]
    [InlineData(4, 0)]
    [InlineData(5, 1)]
    [InlineData(10, 2)]
    [InlineData(20, 3)]
    [InlineData(30, 4)]
    public void MedalsFollowTheWaveThresholds(int wave, int medals)
    {
        Load("Stage 1");
        // The wave reached is nextWave plus one, so nextWave 3 means wave 4.
        Find<WaveSpawner>().nextWave = wave - 1;
        var over = QuitRun();
        Host.Seconds(3.5f);
        // A medal counts as shown once its group is fully opaque. With thresholds 5, 10, 20 and
        // 30, wave 4 earns none and wave 30 earns all four.
        Assert.Equal(medals, over.medals.Count(m => m.canvasGroup.alpha == 1f));
        Assert.Equal("5 10 20 30", string.Join(" ", over.medals.Select(m => m.waveRequirement.text)));
    }

    [Theory]
    [InlineData(2, 3, false)]
    [InlineData(4, 4, true)]
    public void BestWaveIsKeptUnlessBeaten(int wave, int best, bool newBest)
    {
        // The saved best is 3: reaching wave 2 keeps it, while reaching wave 4 replaces it and
        // shows the new-best label.
        StageWith(save => save.state.bestWaves[0] = 3);
        Find<WaveSpawner>().nextWave = wave - 1;
        Host.Frame();
        var over = QuitRun();
        Assert.Equal(best, Save.bestWaves[0]);
        Assert.Equal(newBest, over.newBestText.activeSelf);
    }

    [Fact]
    public void GameOverShowsLevelsGainedAndQuitGoesToTheMenu()
    {
        Load("Stage 1");
        // Experience exactly at the threshold yields one level gained when the run ends.
        Save.experience = Save.xpToNextLevel;
        Host.Frame();
        var over = QuitRun();
        Assert.True(over.levelUp.activeSelf);
        Assert.Contains("+1", over.levelUpText.text);

        over.QuitToMenu();
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Main Menu", 3f));
    }

    // ---------------------------------------------------------------- tutorial

    [Fact]
    public void TutorialTargetStepWaitsForEveryTarget()
    {
        Load("Tutorial Stage");
        var tutorial = Find<TutorialManager>();
        // Waits up to 32 s of play for the tutorial's three targets to appear.
        Assert.True(Host.RunUntil(() => GameObject.FindGameObjectsWithTag("Enemy").Length == 3, 32f));
        Host.Frame();
        string hint = tutorial.hintText.text;
        var targets = Object.FindObjectsOfType<EnemyControl>();
        // With two of the three targets gone, the hint must stay the same even after 3 s.
        targets[0].Eliminate();
        targets[1].Eliminate();
        Host.Seconds(3f);
        Assert.Equal(hint, tutorial.hintText.text);

        targets[2].Eliminate();
        Host.Frames(2);
        Assert.NotEqual(hint, tutorial.hintText.text);
    }

    // ---------------------------------------------------------------- helpers

    /// <summary>
    /// Loads Stage 1 with the save changed before its scripts start, as the menu leaves it.
    /// </summary>
    static void StageWith(System.Action<SaveManager> change)
    {
        // LoadScene with no frame after it, so the change runs before the scene's scripts have
        // started.
        SceneManager.LoadScene("Stage 1");
        change(SaveManager.Instance);
        Host.Frame();
    }

    static GameOverMenu QuitRun()
    {
        // Quitting from the pause menu ends the run; two frames let the game-over menu appear.
        var pause = Find<PauseMenu>();
        pause.PauseGame();
        pause.QuitToMenu();
        Host.Frames(2);
        return Find<GameOverMenu>();
    }

    /// <summary>
    /// The ability parts seen in the stage, by name.
    /// </summary>
    static string Parts(PlayerController player, AbilityManager abilities)
    {
        var parts = new List<string>();
        // A fire rate under the Blaster's 0.2 s marks rush.
        if (player.fireRate < 0.2f)
            parts.Add("rush");
        if (Object.FindObjectsOfType<FX>().Any(fx => fx.name == "Pulse Blast(Clone)"))
            parts.Add("pulse");
        if (Time.timeScale < 1f)
            parts.Add("slow");
        // Velocity is multiplied by the time scale, so the speed is judged in real time.
        if (player.moveVelocity * Time.timeScale > 4f)
            parts.Add("speed");
        // The Blaster's shots are treated as dealing at most 20, so any shot above that marks vex.
        if (Object.FindObjectsOfType<PlayerProjectile>().Any(shot => shot.damage > 20f))
            parts.Add("vex");
        if (abilities.abilityShieldA.state == "Player Shield Ability")
            parts.Add("shield");
        return string.Join(" ", parts);
    }
}
