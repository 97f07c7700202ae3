using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every enemy type and boss, shields, stuns and loot, in "Stage 1" with the wave spawner held so
/// that only what the test places fights the player at the origin.
/// </summary>
public class EnemyTests : SceneTest
{
    PlayerController pc;

    PlayerController Fight()
    {
        return pc = CombatTests.Fight();
    }

    static GameObject Spawn(GameObject prefab, float x, float y, float angle = 0f)
    {
        return CombatTests.Spawn(prefab, x, y, angle);
    }

    // The enemy shots that appear over the given time.
    static int NewShots(float seconds)
    {
        var old = new HashSet<EnemyProjectile>(Object.FindObjectsOfType<EnemyProjectile>());
        var fresh = new HashSet<EnemyProjectile>();
        Host.RunUntil(() =>
        {
            fresh.UnionWith(Object.FindObjectsOfType<EnemyProjectile>().Where(p => !old.Contains(p)));
            return false;
        }, seconds);
        return fresh.Count;
    }

    // Each enemy type closes in and hurts the player; each Blaster shot takes 20 off it.
    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    [InlineData(4)]
    [InlineData(5)]
    public void EachEnemyClosesInHurtsThePlayerAndDiesWithItsDrop(int index)
    {
        Fight();
        var enemy = Spawn(EnemyPrefabs.Enemies()[index], 0f, 8f);
        Assert.True(Host.RunUntil(() => pc.health < 100f, 6f));
        Assert.True(enemy.transform.position.magnitude < 6f);

        var drop = enemy.GetComponent<EnemyDrop>();
        var control = enemy.GetComponent<EnemyControl>();
        int xp = Save.experience, gold = pc.gold, xpCount = drop.XPCount, goldCount = drop.goldCount;
        float power = pc.power, health = control.health;
        Assert.True(CombatTests.ShootUntil(() => enemy, () => control.health < health, 3f));
        Assert.Equal(health - 20f, control.health);
        Assert.True(CombatTests.ShootDead(enemy, 5f));
        Assert.Equal((1, 1), (Find<GameOverMenu>().enemiesKilled, Save.currentKillStreak));
        Assert.Equal((xp + xpCount, gold + goldCount), (Save.experience, pc.gold));
        Assert.InRange(pc.power - power, 1f, drop.maxPowerCount);
    }

    // Each boss runs its states in order (2.5 s apiece here); per state: what it fires (shot
    // prefabs, lasers) and whether its shield is up. A second boss of the kind, arriving while
    // the fight runs, comes as the regular enemy.
    [Theory]
    [InlineData(0, "Enemy Bullet|Enemy Bullet|Enemy Sniper Bullet")]
    [InlineData(1, "Enemy Bullet,Shield|Enemy Bullet,Shield|Enemy Big Bullet")]
    [InlineData(2, "|Enemy Bullet|Enemy Mine")]
    [InlineData(3, "Laser|Laser L,Laser R|Laser Back,Laser Front")]
    [InlineData(4, "Enemy Seekshot|Enemy Seekshot|Enemy Big Bullet")]
    [InlineData(5, "Enemy Big Bullet,Shield|Enemy Bullet|Enemy Bullet")]
    [InlineData(6, "Shield|")]
    public void EachBossSwitchesItsStatesAndAttacksAsTheStateSays(int index, string attacks)
    {
        Fight().immunityTime = 0.1f;
        var prefab = EnemyPrefabs.Bosses()[index];
        var boss = Spawn(prefab, 0f, 6f);
        var ai = boss.GetComponents<MonoBehaviour>().First(b => b.GetType().Name.EndsWith("BOSS"));
        ai.GetType().GetField("stateDuration").SetValue(ai, 2.5f);
        var shield = boss.GetComponentsInChildren<EnemyShield>().Select(s => s.GetComponent<Animator>()).FirstOrDefault();
        var modes = boss.GetComponent<LaserEnemyBOSS>()?.modeObjects ?? new GameObject[0];
        var seen = new HashSet<Object>();
        var states = new List<string>();
        var fired = new List<SortedSet<string>>();
        int count = attacks.Split('|').Length;
        Host.Frame();
        Host.RunUntil(() =>
        {
            string state = boss.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name + string.Join(",", modes.Where(m => m.activeSelf).Select(m => m.name));
            if (states.Count == 0 || states[states.Count - 1] != state)
            {
                states.Add(state);
                fired.Add(new SortedSet<string>());
            }
            var now = fired[fired.Count - 1];
            foreach (var shot in Object.FindObjectsOfType<EnemyProjectile>().Where(seen.Add))
                now.Add(shot.name.Replace("(Clone)", ""));
            foreach (var laser in boss.GetComponentsInChildren<LineRenderer>().Where(l => l.enabled))
                now.Add(laser.name);
            if (shield && shield.GetBool("SHIELDED"))
                now.Add("Shield");
            return states.Count > count;
        }, 8f);
        Assert.Equal(attacks, string.Join("|", fired.Take(count).Select(f => string.Join(",", f))));
        Assert.True(pc.health < 100f);

        string regular = ((GameObject)ai.GetType().GetField("enemyToReplace").GetValue(ai)).name + "(Clone)";
        Spawn(prefab, 3f, 6f);
        Host.Frames(2);
        Assert.Single(Object.FindObjectsOfType<MonoBehaviour>(), b => b.GetType() == ai.GetType());
        Assert.Contains(GameObject.FindGameObjectsWithTag("Enemy"), e => e.name == regular);
    }

    // Enemies come out inside the spawn planet's trigger; a laser fired from there still reaches
    // the ship.
    [Fact]
    public void LaserFiredFromInsideTheSpawnPlanetReachesTheShip()
    {
        Fight().transform.position = new Vector3(0f, 4.5f, 0f);
        Spawn(EnemyPrefabs.Enemies()[3], 0f, 8f, 180f);
        Assert.True(Host.RunUntil(() => pc.health < 100f, 3f));
    }

    // The Teleport enemy jumps next to the player within its fire distance (6), and not again once
    // its cooldown ends while the player is farther away.
    [Fact]
    public void TeleportEnemyJumpsOnlyWithinItsFireDistance()
    {
        Fight().health = 10000f;
        var enemy = Spawn(EnemyPrefabs.Enemies()[5], 0f, 5f);
        int jumps = 0;
        var last = enemy.transform.position;
        // Counts a jump of the enemy since the last frame; never ends a run.
        bool CountJumps()
        {
            if ((enemy.transform.position - last).magnitude > 1.5f)
                jumps++;
            last = enemy.transform.position;
            return false;
        }
        Assert.True(Host.RunUntil(() => CountJumps() || jumps == 1, 5f));
        pc.transform.position = new Vector3(-15f, -13f, 0f);
        Host.RunUntil(CountJumps, 3f);
        Assert.Equal(1, jumps);
    }

    // After a charge the Charge boss's speed cap is its state's again (3), not the component's 5.
    [Fact]
    public void ChargeBossReturnsToItsStateCapAfterACharge()
    {
        Fight().health = 10000f;
        var ai = Spawn(EnemyPrefabs.Bosses()[2], 0f, 4f).GetComponent<ChargeEnemyBOSS>();
        Assert.True(Host.RunUntil(() => ai.maxVelocity == 9f, 5f));
        Assert.True(Host.RunUntil(() => ai.maxVelocity != 9f, 1f));
        Assert.Equal(3f, ai.maxVelocity);
    }

    // A ghost state sees through walls: held in place, the Charge boss charges at the player
    // behind a block.
    [Fact]
    public void ChargeBossInAGhostStateChargesThroughWalls()
    {
        Fight().health = 10000f;
        pc.transform.position = new Vector3(5f, 1f, 0f); // under the block at (5, 3)
        var prefab = EnemyPrefabs.Bosses()[2];
        var state = prefab.GetComponent<ChargeEnemyBOSS>().bossStates[0];
        state.ghostEnemy = true;
        state.moveForce = 0f;
        var ai = Spawn(prefab, 5f, 5.5f).GetComponent<ChargeEnemyBOSS>();
        Assert.True(Host.RunUntil(() => ai.maxVelocity == 9f, 5f));
    }

    // A shielded boss's shield stops the player's shots; with offensive skill 11 they wear it down
    // and fly on into the boss; once the boss drops its shield (the Burst boss's third state)
    // shots hit the boss.
    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void BossShieldStopsShotsUnlessSkillElevenOrLowered(bool skill11, bool unshielded)
    {
        Fight().health = 10000f;
        if (skill11)
            SaveManager.Instance.UnlockOffensiveSkill(11);
        var boss = Spawn(EnemyPrefabs.Bosses()[1], 0f, 4f);
        var ai = boss.GetComponent<BurstEnemyBOSS>();
        ai.stateDuration = 1f;
        var shield = boss.GetComponentInChildren<EnemyShield>();
        var control = boss.GetComponent<EnemyControl>();
        Host.Seconds(unshielded ? 2.1f : 0.1f);
        Assert.Equal(unshielded, !ai.shielded);
        CombatTests.ShootDead(boss, 0.9f);
        Assert.Equal(unshielded || skill11, control.health < 700f);
        Assert.Equal(skill11, shield.health < 300f);
    }

    // Offensive skill 10 gives each shot a 5 % chance to stun (a piercing Piercer shot rolls as
    // it passes through); weak shots keep the enemy alive until one does. Stunned, it neither
    // fires nor trails until its stun time is over.
    [Theory]
    [InlineData(0)]
    [InlineData(4)]
    public void StunningShotStopsTheEnemyFiringForItsStunTime(int weapon)
    {
        MenuTests.Saved(s => { s.offensiveSkills = 1 << 10; s.damageMult = 0.01f; s.equipedWeaponFirstIndex = weapon; });
        Fight().health = 10000f;
        var enemy = Spawn(EnemyPrefabs.Enemies()[0], 0f, 4f);
        var control = enemy.GetComponent<EnemyControl>();
        var trail = enemy.GetComponent<ShootingEnemy>().trails[0];
        Assert.True(CombatTests.ShootUntil(() => enemy, () => control.stunned, 10f));
        pc.fireStick.ReleaseTouch();
        Host.Frame();
        Assert.False(trail.emitting);
        Assert.Equal(0, NewShots(1.8f));
        Host.Seconds(0.3f);
        Assert.True(trail.emitting);
        Assert.NotEqual(0, NewShots(1.5f));
    }

    // What a Shooting enemy (4 XP, 3 gold, 1–2 power) pays at difficulty 1.5 with the x2
    // multiplier of a 25 kill streak: XP for the level and five times as much for the run's
    // score; gold and power by skill, and power during an ability only with offensive skill 4.
    [Theory]
    [InlineData(0, 0, false, 3, 1f, 2f)]
    [InlineData(1 << 9, 0, false, 4, 1f, 2f)]
    [InlineData(0, 1 << 0, false, 3, 2f, 3f)]
    [InlineData(0, 0, true, 3, 0f, 0f)]
    [InlineData(0, 1 << 4, true, 3, 1f, 2f)]
    public void KillPaysXpByDifficultyAndMultiplierAndGoldAndPowerBySkill(int defensive, int offensive, bool ability, int gold, float minPower, float maxPower)
    {
        MenuTests.Saved(s => { s.defensiveSkills = defensive; s.offensiveSkills = offensive; s.damageMult = 5f; });
        Fight();
        Save.enemyDifficultyMult = 1.5f;
        Save.currentKillStreak = 25;
        if (ability)
        {
            pc.power = 80f;
            Host.Frame();
            Find<PlayerHud>().SpecialAbility();
        }
        var enemy = Spawn(EnemyPrefabs.Enemies()[0], 0f, 3f);
        float power = 0f;
        Assert.True(CombatTests.ShootUntil(() => enemy, () =>
        {
            if (!enemy)
                return true;
            power = pc.power;
            return false;
        }, 2f));
        Assert.Equal((12, 60, 26), (Save.experience, Save.xpEarned, Save.currentKillStreak));
        Assert.Equal("+60xp", Object.FindObjectsOfType<Text>().Single(t => t.name == "XP Text(Clone)").text);
        Assert.Equal(gold, pc.gold);
        // An ability drains its power by 8 a second meanwhile.
        Assert.InRange(pc.power - power, minPower - 0.2f, maxPower);
    }

    // Crystal, XP orb and gold, dropped onto the ship; the orb's XP takes no multiplier.
    [Theory]
    [InlineData(0, 1, 0, 0)]
    [InlineData(1, 0, 10, 0)]
    [InlineData(2, 0, 0, 1)]
    public void PickupsPayOutOnTouchingTheShip(int kind, int crystals, int xp, int gold)
    {
        Fight();
        Save.currentKillStreak = 25;
        Host.Seconds(0.2f);
        var drop = Find<WaveSpawner>().enemyLevels[0].enemies[0].GetComponent<EnemyDrop>();
        var pickup = Spawn(new[] { drop.crystal, drop.bigXpOrb, drop.goldDrop }[kind], 0f, 0.6f);
        Host.Frames(3);
        Assert.False(pickup);
        Assert.Equal((crystals, xp, gold), (Save.crystals, Save.experience, pc.gold));
    }

    // A bullet fired east past an enemy flies on through it and stops at the east wall.
    [Fact]
    public void EnemyBulletFliesThroughEnemiesAndStopsAtWalls()
    {
        Fight();
        var enemy = Spawn(EnemyPrefabs.Enemies()[2], 10f, 5f).GetComponent<EnemyControl>();
        var bullet = Spawn(enemy.GetComponent<ChargeEnemy>().projectile, 8f, 5f, -90f);
        float x = 0f;
        Assert.True(Host.RunUntil(() =>
        {
            if (bullet)
                x = bullet.transform.position.x;
            return !bullet;
        }, 2.5f));
        Assert.InRange(x, 16f, 16.6f);
        Assert.Equal(40f, enemy.health);
    }
}
