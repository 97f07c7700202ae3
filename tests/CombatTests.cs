/*
 * Plays Stage 1 as scene tests. Each test may first change the save through MenuTests.Saved, then
 * loads the stage with Stage or Fight, steers the ship by setting touches on the move and fire
 * sticks, advances time through Host, and asserts on the player, the WaveSpawner, the HUD and
 * Save. Fight disables the WaveSpawner, so only what Spawn places acts against the player.
 * ShootUntil and ShootDead re-aim the fire stick at a target on every step of a Host.RunUntil
 * loop. Fired and MostAlive sample the scene on every step and return what they saw. The helpers
 * are internal static because EnemyTests reuses Fight, Spawn, ShootUntil and ShootDead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A stage's start, flying and shooting, waves, enemies, bosses, loot and the HUD, each played in
/// "Stage 1" as a player would, then the rules they rest on.
/// </summary>
public class CombatTests : SceneTest
{
    /// <summary>
    /// The wave spawner keeps running, so the countdown before wave 1 starts at load, as the wave
    /// and HUD tests expect.
    /// </summary>
    internal static PlayerController Stage()
    {
        Load("Stage 1");
        return Find<PlayerController>();
    }

    // Stage 1 with the wave spawner held, so that only what the test places fights the player.
    internal static PlayerController Fight()
    {
        var pc = Stage();
        var ws = Find<WaveSpawner>();
        // The spawner is disabled and also set to WAITING, so its state reads as idle for as long
        // as the test runs.
        ws.enabled = false;
        ws.state = WaveSpawner.SpawnState.WAITING;
        return pc;
    }

    /// <summary>
    /// Objects are placed at z = 0, and angle turns them about z in degrees. With 180 the prefab's
    /// up axis points to -y, so a bullet spawned at (0, 1.5) faces the ship at the origin.
    /// </summary>
    internal static GameObject Spawn(GameObject prefab, float x, float y, float angle = 0f)
    {
        return UnityEngine.Object.Instantiate(prefab, new Vector3(x, y, 0f), Quaternion.Euler(0f, 0f, angle));
    }

    // The player holds the fire stick toward the enemy until it is dead.
    internal static bool ShootDead(GameObject enemy, float seconds)
    {
        // !enemy uses Unity's object-to-bool conversion, which becomes true once the enemy has
        // been destroyed.
        return ShootUntil(() => enemy, () => !enemy, seconds);
    }

    // The player holds the fire stick toward the target until done.
    internal static bool ShootUntil(Func<GameObject> target, Func<bool> done, float seconds)
    {
        var pc = Find<PlayerController>();
        // No run clears this touch count, so later stick input in the same test still sees one
        // touch; the crystal pickup relies on this after ShootDead.
        Input.touchCount = 1;
        return Host.RunUntil(() =>
        {
            var t = target();
            // A destroyed target or player is skipped instead of read, so the loop only stops
            // through done or the time limit.
            if (t && pc)
                pc.fireStick.SetTouch(((Vector2)(t.transform.position - pc.transform.position)).normalized);
            return done();
        }, seconds);
    }

    // The player's shots that leave the gun over the given time.
    internal static List<PlayerProjectile> Fired(float seconds)
    {
        // Seeding seen with the shots already present keeps them out of the result.
        var seen = new HashSet<PlayerProjectile>(UnityEngine.Object.FindObjectsOfType<PlayerProjectile>());
        var shots = new List<PlayerProjectile>();
        Host.RunUntil(() =>
        {
            // seen.Add returns true only the first time an object is added, so each new shot is
            // added once, in the order first seen. A shot that appears and is gone between two
            // samples is never counted.
            shots.AddRange(UnityEngine.Object.FindObjectsOfType<PlayerProjectile>().Where(seen.Add));
            // Returning false makes the run last the whole time given.
            return false;
        }, seconds);
        return shots;
    }

    static GameObject NearestEnemy()
    {
        var pc = Find<PlayerController>();
        // Squared distance gives the same order without a square root. With no "Enemy"-tagged
        // object the result is null, which the RunUntil waits read as false.
        return GameObject.FindGameObjectsWithTag("Enemy").OrderBy(e => (e.transform.position - pc.transform.position).sqrMagnitude).FirstOrDefault();
    }

    static GameObject EnemyBullet()
    {
        // This is the bullet of the first level-0 enemy. The rule tests show one hit taking 10 off
        // 100 health.
        return Find<WaveSpawner>().enemyLevels[0].enemies[0].GetComponent<ShootingEnemy>().projectile;
    }

    [Fact]
    public void StageStartResetsTheRunAndBringsTheChosenShipAndLoadout()
    {
        MenuTests.Saved(s =>
        {
            // 0b10011 sets bits 0, 1 and 4, which covers both weapons dragged below (4 and 1).
            s.gamesBeforeAd = -1; s.xpEarned = 99; s.currentKillStreak = 7; s.weaponOwned = 0b10011;
            s.equipedShipIndex = 2; s.equipedTrailIndex = 1; s.playerHealth = 150f; s.speedMult = 1.5f; s.fireRateMult = 2f;
            s.defensiveSkills = 1 << 7; s.offensiveSkills = 1 << 6;
        });
        Load("Main Menu");
        Find<MainMenuControl>().ShipSetup();
        var panel = Find<SelectedWeaponsPanel>();
        MenuTests.Drag(panel.weaponItems[4].gameObject, panel.firstWeaponSlot);
        MenuTests.Drag(panel.weaponItems[1].gameObject, panel.secondWeaponSlot);
        Find<MainMenuControl>().BTPMFromShipSetup();
        MenuTests.EnterStage("Stage 1");

        var pc = Find<PlayerController>();
        // Stage entry is expected to reset the run: an ad count of -1 becomes 0, and XP earned,
        // kill streak, multiplier and instance go to 0, 0, 1 and 1.
        Assert.Equal((0, 0, 0, 1, 1), (Save.gamesBeforeAd, Save.xpEarned, Save.currentKillStreak, Save.xpMultiplier, Save.playerInstance));
        // The reset must also be written to the "save" string in PlayerPrefs, not only held in
        // Save.
        Assert.Equal(0, Helper.Deserialize<SaveState>(PlayerPrefs.GetString("save")).xpEarned);
        // Only index 2 is on, matching equipedShipIndex 2. Trail skin 1 then matches
        // equipedTrailIndex 1.
        Assert.Equal(new[] { false, false, true, false }, pc.body.colliders.Select(c => c.enabled));
        Assert.Equal(new[] { false, false, true, false }, pc.trailSets.Select(t => t.shipLayout.activeSelf));
        Assert.Equal(new[] { false, true, false, false }, pc.trailSets[2].trailSkins.Select(t => t.activeSelf));
        // The expected 6 is 1.5 times the 4 units a second that the next test measures with no
        // speed multiplier.
        Assert.Equal((150f, 150f, 6f), (pc.health, pc.maxHealth, pc.moveVelocity));
        Assert.Equal((true, false, true, false), (pc.shields[0].activeSelf, pc.shields[1].activeSelf, pc.drones[0].activeSelf, pc.drones[1].activeSelf));
        Assert.Equal((4, 0.25f), (pc.localWeaponIndex, pc.fireRate));
        // The sprite is chosen by ship (2) and then by weapon (4).
        Assert.Same(pc.shipSprites[2].shipSprites[4], pc.spriteRend.sprite);

        var hud = Find<PlayerHud>();
        Assert.True(hud.weaponSwitchButton.activeSelf);
        hud.SwitchWeapon();
        // With two slots filled, one switch goes to the second slot's weapon and the next returns
        // to the first.
        Assert.Equal((1, 0.125f), (pc.localWeaponIndex, pc.fireRate));
        hud.SwitchWeapon();
        Assert.Equal(4, pc.localWeaponIndex);
    }

    [Fact]
    public void SticksMoveTurnAndFireTheWeaponAtItsRateAndSwitchingChangesIt()
    {
        MenuTests.Saved(s => s.equipedWeaponThirdIndex = 3);
        var pc = Stage();
        Input.touchCount = 1;
        pc.moveStick.SetTouch(new Vector2(1f, 0f));
        // (0.6, -0.8) has length 1, so the expected up.y of -0.8 means the ship faces the fire
        // direction exactly.
        pc.fireStick.SetTouch(new Vector2(0.6f, -0.8f));
        var shots = Fired(1f);
        Assert.Equal(4f, pc.transform.position.x, 1);
        Assert.Equal(-0.8f, pc.transform.up.y, 2);
        // The default first weapon fires 5 Blaster shots in this second.
        Assert.Equal(5, shots.Count(s => s.name == "Blaster Shot(Clone)"));
        Assert.Equal(-0.8f, shots[0].rb.velocity.normalized.y, 2);

        Find<PlayerHud>().SwitchWeapon();
        shots = Fired(1f);
        Assert.Equal(10, shots.Count(s => s.name == "Rapid Shot(Clone)"));
        // All 10 shots are Rapid, so the switch applies to the very next shot and none of the old
        // weapon follow it.
        Assert.Equal(10, shots.Count);
    }

    [Fact]
    public void WaveCountsDownSpawnsFromItsLevelEndsWhenShotClearAndHeals()
    {
        var pc = Stage();
        var ws = Find<WaveSpawner>();
        Host.Seconds(4.9f);
        // The countdown is expected to end between 4.9 and 5.1 seconds after load.
        Assert.Equal(WaveSpawner.SpawnState.COUNTING, ws.state);
        Host.Seconds(0.2f);
        Assert.Equal(WaveSpawner.SpawnState.SPAWNING, ws.state);
        // Lowered health leaves room for the heal checked at the end.
        pc.health = 50f;

        var names = new HashSet<string>();
        float health = 0f;
        Assert.True(ShootUntil(() => NearestEnemy(), () =>
        {
            foreach (var e in GameObject.FindGameObjectsWithTag("Enemy"))
                names.Add(e.name);
            if (ws.state == WaveSpawner.SpawnState.COUNTING)
                return true;
            // health keeps the player's health from the last step before the wave ended.
            health = pc.health;
            return false;
        }, 25f));
        Assert.Equal(3, Find<GameOverMenu>().enemiesKilled);
        Assert.Subset(new HashSet<string> { "Shooting Enemy(Clone)", "Burst Enemy(Clone)" }, names);
        Assert.Equal(1, ws.nextWave);
        Host.Seconds(5.1f);
        // Across the wave's end and the next countdown the player gains 10; for example, 50 at the
        // end would become 60.
        Assert.Equal(health + 10f, pc.health, 1);
        Assert.Equal(WaveSpawner.SpawnState.SPAWNING, ws.state);
    }

    [Fact]
    public void WaveEnemyComesOutOfThePlanetHurtsThePlayerAndIsShotDead()
    {
        var pc = Stage();
        Assert.True(Host.RunUntil(() => NearestEnemy(), 12f));
        var enemy = NearestEnemy();
        Host.Frame();
        // One frame after the first enemy appears, the spawner's effect should already be playing.
        Assert.True(Find<SpawnerController>().spawnEffect.isPlaying);
        Assert.True(Host.RunUntil(() => pc.health < 100f, 8f));
        Assert.True(ShootDead(enemy, 5f));
        Assert.Equal((1, 1), (Find<GameOverMenu>().enemiesKilled, Save.currentKillStreak));
    }

    [Fact]
    public void BossWaveBringsTheShootingBossWhichSwitchesToBurstSpread()
    {
        var pc = Stage();
        pc.immunityTime = 0.1f;
        var ws = Find<WaveSpawner>();
        // Setting nextWave to 4 makes the next wave the fifth, the boss wave, within the 6 seconds
        // allowed.
        ws.nextWave = 4; // the run has come to wave 5
        Assert.True(Host.RunUntil(() => Find<ShootingEnemyBOSS>(), 6f));
        var boss = Find<ShootingEnemyBOSS>();
        var sprite = boss.spriteRenderers[0];
        Host.Frame();
        Assert.True(ws.bossFight);
        Assert.Equal(("Shooting Boss", false, 2), (sprite.sprite.name, boss.burstFire, boss.firePoints.Count));
        Host.Seconds(10f);
        // After 10 seconds the boss has changed state: a new sprite, burst fire on, and fire
        // points going from 2 to 3.
        Assert.Equal(("Shooting Boss Burst Spread", true, 3), (sprite.sprite.name, boss.burstFire, boss.firePoints.Count));
        Assert.True(pc.health < 100f);
    }

    [Fact]
    public void KilledBossPaysXpGoldPowerAndDropsCrystalsThePlayerPicksUp()
    {
        // The fivefold damage lets the boss die within 4 seconds.
        MenuTests.Saved(s => s.damageMult = 5f);
        var pc = Fight();
        var boss = Spawn(Find<WaveSpawner>().enemyLevels[3].enemies[0], 0f, 5f); // the Shooting boss
        Assert.True(ShootDead(boss, 4f));
        Assert.Equal((40, 30), (Save.experience, pc.gold));
        Assert.InRange(pc.power, 1f, 10f);
        var crystals = UnityEngine.Object.FindObjectsOfType<Crystal>();
        Assert.InRange(crystals.Length, 1, 5);

        pc.moveStick.SetTouch(((Vector2)(crystals[0].transform.position - pc.transform.position)).normalized);
        // Touch count is still 1 from ShootDead, so the move stick steers the ship onto the
        // crystal.
        Assert.True(Host.RunUntil(() => Save.crystals > 0, 3f));
    }

    [Fact]
    public void HudShowsCountdownWaveTextHealthAndKillStreak()
    {
        var pc = Stage();
        var hud = Find<PlayerHud>();
        Assert.Equal("x1", hud.xpMultiplier.text);
        Host.Seconds(1f);
        // One second into a 5-second countdown, the refresh bar shows 1 - 1/5 = 0.8.
        Assert.Equal(0.8f, hud.nextWaveRefresh.fillAmount, 1);
        Host.Seconds(4.1f);
        Assert.Equal("波数1", hud.newWaveText.text);

        Spawn(EnemyBullet(), 0f, 1.5f, 180f);
        Host.Seconds(2f);
        // One bullet hit of 10 leaves 90 of 100, shown as 0.9 and "90%".
        Assert.Equal(0.9f, hud.healthBar.fillAmount, 2);
        Assert.Equal("90%", hud.healthBarPercentageFront.text);

        Assert.True(Host.RunUntil(() => NearestEnemy(), 8f));
        // Starting the streak at 1 makes the kill take it to 2, which the streak text then shows.
        Save.currentKillStreak = 1;
        Assert.True(ShootDead(NearestEnemy(), 5f));
        Host.Seconds(0.2f);
        Assert.Equal(("2 连击", true), (hud.killStreakText.text, hud.killStreakAnimator.GetBool("STREAK")));
        Assert.Equal(pc.gold.ToString(), hud.goldAmount.text);
        Assert.True(hud.xpBar.fillAmount > 0f && hud.powerBar.fillAmount > 0f);
    }

    // ---------------------------------------------------------------- rules

    [Theory]
    [InlineData(-1, 0)]
    [InlineData(0, 1)]
    [InlineData(1, 0)]
    public void StageStartCountsGamesBeforeAnAdAlternately(int before, int after)
    {
        MenuTests.Saved(s => s.gamesBeforeAd = before);
        // Data rows: 0 becomes 1, 1 becomes 0, and -1 also becomes 0, so the count alternates at
        // each stage start.
        Stage();
        Assert.Equal(after, Save.gamesBeforeAd);
    }

    // A bullet, and a second one during the immunity that follows, fly into the ship.
    [Theory]
    [InlineData(false, false, 90f)]
    [InlineData(true, false, 91.5f)]
    [InlineData(false, true, 100f)]
    public void BulletsHurtLessWithDefensiveSkillZeroAndNotDuringImmunityOrCountdown(bool skill0, bool countdown, float health)
    {
        // Skill 0 is bit 0. Per the data rows, one hit costs 10 without it and 8.5 with it (91.5
        // left). During the countdown (Stage instead of Fight) nothing is lost.
        MenuTests.Saved(s => s.defensiveSkills = skill0 ? 1 : 0);
        var pc = countdown ? Stage() : Fight();
        Spawn(EnemyBullet(), 0f, 1.5f, 180f);
        // This second bullet arrives later and meets the immunity that follows the first hit.
        Spawn(EnemyBullet(), 0.2f, 2.5f, 180f);
        Host.Seconds(1f);
        Assert.Equal(health, pc.health, 3);
        // Both bullets are gone after a second, including one that hit during immunity or the
        // countdown.
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<EnemyProjectile>());
    }

    [Theory]
    [InlineData(false, 0, "x1")]
    [InlineData(true, 30, "x2")]
    public void HitEndsTheKillStreakAndItsMultiplierUnlessOffensiveSkillThreeSparesOne(bool skill3, int streak, string multiplier)
    {
        // Skill 3 is bit 3 of the offensive skills.
        MenuTests.Saved(s => s.offensiveSkills = skill3 ? 1 << 3 : 0);
        var pc = Fight();
        // Short immunity lets the second bullet, half a second later, count as a hit.
        pc.immunityTime = 0.1f;
        var hud = Find<PlayerHud>();
        Save.currentKillStreak = 30;
        Spawn(EnemyBullet(), 0f, 1.5f, 180f);
        Host.Seconds(0.5f);
        // A streak of 30 sits in the x2 tier. Without the skill one hit drops it to 0 and x1,
        // while with the skill it stays at 30 and x2.
        Assert.Equal((streak, multiplier), (Save.currentKillStreak, hud.xpMultiplier.text));
        Assert.Equal(!skill3, hud.xpMultiplierDownSound.isPlaying);

        Spawn(EnemyBullet(), 0f, 1.5f, 180f);
        Host.Seconds(0.5f);
        // The second hit ends the streak in both cases, so the skill spares only one hit.
        Assert.Equal((0, "x1", 1), (Save.currentKillStreak, hud.xpMultiplier.text, Save.xpMultiplier));
        Assert.False(hud.killStreakAnimator.GetBool("STREAK"));
    }

    [Theory]
    [InlineData(25, 2)]
    [InlineData(50, 3)]
    [InlineData(100, 4)]
    [InlineData(200, 5)]
    public void KillStreakRaisesTheXpMultiplierByTier(int streak, int multiplier)
    {
        Fight();
        var hud = Find<PlayerHud>();
        Save.currentKillStreak = streak - 1;
        Host.Seconds(0.2f);
        // The streak is set one below the tier and then at the tier, a frame window apart, so the
        // HUD sees it cross the threshold.
        Save.currentKillStreak = streak;
        Host.Seconds(0.2f);
        var colors = new[] { hud.xpMultiplierTwo, hud.xpMultiplierThree, hud.xpMultiplierFour, hud.xpMultiplierFive };
        Assert.Equal((multiplier, "x" + multiplier, streak + " 连击"), (Save.xpMultiplier, hud.xpMultiplier.text, hud.killStreakText.text));
        // Colours are indexed from x2, so x2 maps to xpMultiplierTwo and x5 to xpMultiplierFive.
        Assert.Equal(colors[multiplier - 2], hud.xpMultiplierImages[0].color);
        Assert.True(hud.xpMultiplierUpSound.isPlaying);
    }

    [Theory]
    [InlineData(999, 999, "0,0,0")]
    [InlineData(1, 2, "1,2,0")]
    public void SwitchWeaponCyclesTheFilledSlots(int second, int third, string cycle)
    {
        // 999 marks a slot as empty. With both extra slots empty the switch button is hidden and
        // every switch stays on 0. With 1 and 2 filled, three switches give 1, 2 and 0.
        MenuTests.Saved(s => { s.equipedWeaponSecondIndex = second; s.equipedWeaponThirdIndex = third; });
        var pc = Stage();
        var hud = Find<PlayerHud>();
        Assert.Equal(cycle != "0,0,0", hud.weaponSwitchButton.activeSelf);
        var weapons = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            hud.SwitchWeapon();
            weapons.Add(pc.localWeaponIndex);
        }
        Assert.Equal(cycle, string.Join(",", weapons));
        Assert.Same(hud.weaponSymbols[weapons[2]], hud.currentWeaponSymbol.sprite);
    }

    // The ship turns to the fire stick; past the dead zone each pull fires every fire point of
    // the weapon (the Twin has two), within it none.
    [Theory]
    [InlineData(1, 0.6f, -0.8f, 2)]
    [InlineData(0, 0.15f, -0.2f, 0)]
    public void FireStickTurnsTheShipAndFiresOutsideTheDeadZone(int weapon, float x, float y, int shots)
    {
        MenuTests.Saved(s => s.equipedWeaponFirstIndex = weapon);
        var pc = Stage();
        Input.touchCount = 1;
        pc.fireStick.SetTouch(new Vector2(x, y));
        Assert.Equal(shots, Fired(0.05f).Count);
        // For the dead-zone row, (0.15, -0.2) has length 0.25, so up.y is expected at -0.2 / 0.25
        // = -0.8. The ship turns even though it does not fire.
        Assert.Equal(y / new Vector2(x, y).magnitude, pc.transform.up.y, 2);
    }

    // Wave 2 spawns its list and opens level 2; wave 4 only raises the level to 3 and the cap to
    // 10, then spawns at random. Both take 0.05 difficulty per wave, as the regular waves do.
    [Theory]
    [InlineData(2, "Burst Enemy,Burst Enemy,Charge Enemy,Charge Enemy", 8, 4, 1.05f)]
    [InlineData(4, "", 10, 6, 1.15f)]
    public void ControlledWavesSpawnTheirListOrOnlyRaiseLevelAndCap(int wave, string list, int cap, int pool, float difficulty)
    {
        var pc = Stage();
        var ws = Find<WaveSpawner>();
        ws.nextWave = wave - 1;
        var spawned = new List<string>();
        var seen = new HashSet<GameObject>();
        Host.RunUntil(() =>
        {
            // Resetting health on every step keeps the ship alive for the full 9.5 seconds.
            pc.health = 100f;
            spawned.AddRange(GameObject.FindGameObjectsWithTag("Enemy").Where(seen.Add).Select(e => e.name.Replace("(Clone)", "")));
            return false;
        }, 9.5f);
        // 1.05 at wave 2 and 1.15 at wave 4 fit 1 + 0.05 × (wave − 1).
        Assert.Equal((cap, pool, difficulty), (ws.maxActiveAtOnce, ws.enemies.Count, Save.enemyDifficultyMult));
        if (list != "")
            Assert.Equal(list, string.Join(",", spawned));
        else
            Assert.Contains(spawned, n => n == "Laser Enemy" || n == "Teleport Enemy" || n == "Charge Enemy" || n == "Seekshot Enemy");
    }

    // Wave 6 is a regular wave of 18 or more; the pool's spawn chances make them come slowly.
    [Fact]
    public void RegularWaveKeepsNoMoreEnemiesAliveThanTheCap()
    {
        var pc = Stage();
        var ws = Find<WaveSpawner>();
        ws.maxActiveAtOnce = 5;
        ws.nextWave = 5;
        int most = MostAlive(pc, 30f);
        // Exactly 5 were alive at most, and the wave is still spawning after 30 seconds, so the
        // cap held it back and did not end it.
        Assert.Equal((5, WaveSpawner.SpawnState.SPAWNING), (most, ws.state));
    }

    // A cap lowered below the enemies alive holds the spawning until they fall below it.
    [Fact]
    public void LoweredCapHoldsTheSpawningWhileMoreAreAlive()
    {
        var pc = Stage();
        var ws = Find<WaveSpawner>();
        ws.nextWave = 5;
        Assert.True(Host.RunUntil(() =>
        {
            pc.health = 100f;
            // The player does not shoot, so the enemies alive only grow until 7 exist.
            return GameObject.FindGameObjectsWithTag("Enemy").Length == 7;
        }, 40f));
        ws.maxActiveAtOnce = 5;
        // A peak of 7, not more, means nothing new spawned while 7 were alive above the cap of 5.
        Assert.Equal(7, MostAlive(pc, 10f));
    }

    // The most enemies alive at once over the given time, with the player kept alive.
    static int MostAlive(PlayerController pc, float seconds)
    {
        int most = 0;
        Host.RunUntil(() =>
        {
            // Health is reset so the player outlives the sampling; the predicate never stops the
            // run early.
            pc.health = 100f;
            most = Math.Max(most, GameObject.FindGameObjectsWithTag("Enemy").Length);
            return false;
        }, seconds);
        return most;
    }

    // With the level raised after every wave, clearing wave 1 opens level 2 to the random waves.
    [Fact]
    public void AutomaticLevelRiseAddsTheNextLevelsEnemies()
    {
        var pc = Stage();
        var ws = Find<WaveSpawner>();
        ws.autoChangeEnemyLevel = true;
        ws.wavesBeforeNewEnemy = 1;
        Assert.True(ShootUntil(() => NearestEnemy(), () => ws.nextWave == 1, 25f));
        // The pool must be level 0's enemies followed by level 1's, in that order, because the
        // sequence comparison checks order.
        Assert.Equal(ws.enemyLevels[0].enemies.Concat(ws.enemyLevels[1].enemies), ws.enemies);
    }
}
