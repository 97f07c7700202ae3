/*
 * Plays each area from its scene the way a player would. Tests hold the virtual sticks through
 * Input.touchCount and SetTouch, press HUD and menu buttons, and advance time through Host until a
 * condition holds or a time limit passes. The save and PlayerPrefs feed the stage, and the results
 * flow back into them, so several tests read what was stored after a run ends. Aim and the inline
 * per-frame loops act as the player's thumb on the sticks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Abilities, turrets, stage objects, pause, game over, the tutorial, music and the dev keys, each
/// played from its scene as a player would.
/// </summary>
public class StageTests : SceneTest
{
    [Fact]
    public void FullPowerBarRushesFireUntilPowerRunsOut()
    {
        Load("Stage 1");
        var player = Find<PlayerController>();
        var hud = Find<PlayerHud>();
        player.power = 80f; // the bar that kills fill
        Host.Frame();
        // One frame after the bar fills, the HUD makes the ability button usable.
        Assert.True(hud.abilityButton.interactable);

        hud.SpecialAbility();
        Assert.Equal(0.1f, player.fireRate, 4); // Rush, the default ability, halves the Blaster's 0.2 s
        // 80 power at 8 a second lasts 10 s: the ability is still active at 9.8 s and over by 10.2
        // s.
        Host.Seconds(9.8f);
        Assert.True(Find<AbilityManager>().abilityActive);
        Host.Seconds(0.4f);
        Assert.False(Find<AbilityManager>().abilityActive);
        Assert.Equal(0f, player.power);
        Assert.Equal(0.2f, player.fireRate, 4);
        // Once power is spent, the fire rate returns to 0.2 s and the button turns off.
        Assert.False(hud.abilityButton.interactable);
    }

    [Fact]
    public void TurretBoughtAtCrateShootsAnEnemy()
    {
        Load("Stage 1");
        var player = Find<PlayerController>();
        var turrets = Find<TurretManager>();
        var crate = turrets.turretBoxList[0];
        // 40 gold covers the 30 turret and leaves 10.
        player.gold = 40;
        Input.touchCount = 1;
        // The move stick points toward the crate until the buy canvas shows, then it is released.
        player.moveStick.SetTouch(((Vector2)(crate.transform.position - player.transform.position)).normalized);
        Assert.True(Host.RunUntil(() => turrets.turretCanvas.activeSelf, 3f));
        player.moveStick.ReleaseTouch();
        Assert.Equal("30", turrets.cost.text);

        turrets.Buy();
        Host.Frame();
        var turret = Find<Turret>();
        Assert.Equal(10, player.gold);
        // After building, the crate asks the 70 upgrade price.
        Assert.Equal(70, crate.cost);
        Assert.Equal(10, turret.damage);

        var enemy = Object.Instantiate(Find<WaveSpawner>().enemyLevels[0].enemies[0], crate.transform.position + new Vector3(3f, 0f, 0f), Quaternion.identity).GetComponent<EnemyControl>();
        Host.Seconds(1.5f);
        Assert.True(!enemy || enemy.health < 40f);
        // A rotation away from identity shows the turret turned to aim.
        Assert.NotEqual(Quaternion.identity, turret.transform.rotation);
    }

    [Fact]
    public void ShotBarrelExplodesAndShotBlockBreaks()
    {
        Load("Stage 1");
        var player = Find<PlayerController>();
        // The east barrel, and the block in the upper-right quarter.
        var barrel = Object.FindObjectsOfType<ExplosiveBarrel>().First(b => b.transform.position.x > 0f);
        var block = Object.FindObjectsOfType<DestroyableBlock>().First(b => b.transform.position.x > 0f && b.transform.position.y > 0f);
        Input.touchCount = 1;

        // The fire stick points along the barrel's position vector from the origin.
        player.fireStick.SetTouch(((Vector2)barrel.transform.position).normalized);
        // The barrel counts as exploded once its collider is off; its graphics, effect and camera
        // shake are checked after that.
        Assert.True(Host.RunUntil(() => !barrel.barrelCollider.enabled, 3f));
        Assert.False(barrel.graphics.enabled);
        Assert.Contains(Object.FindObjectsOfType<FX>(), fx => fx.name == "Barrel Explosion Effect(Clone)");
        Assert.True(Find<CameraController>().camAnim.GetBool("shake"));

        player.fireStick.SetTouch(((Vector2)block.transform.position).normalized);
        Assert.True(Host.RunUntil(() => !block.blockCollider.enabled, 5f));
        Assert.False(block.graphics.enabled);
        Assert.Contains(Object.FindObjectsOfType<FX>(), fx => fx.name == "Block Break Effect(Clone)");
    }

    [Fact]
    public void PauseStopsTimeAndLowersAudioResumeRestoresQuitEndsTheRun()
    {
        Load("Stage 1");
        var pause = Find<PauseMenu>();
        var mixer = pause.musicAudio.audioMixer;

        pause.PauseGame();
        Assert.Equal(0f, Time.timeScale);
        // Pausing sets both the music and the sfx levels to 0, and resuming restores 20 for each.
        Assert.Equal((0f, 0f), (Volume(mixer, "MUSICVOLUME"), Volume(mixer, "SFXVOLUME")));
        Assert.True(pause.pauseMenuCanvas.enabled);

        pause.Resume();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal((20f, 20f), (Volume(mixer, "MUSICVOLUME"), Volume(mixer, "SFXVOLUME")));
        Assert.False(pause.pauseMenuCanvas.enabled);

        pause.PauseGame();
        // Quitting ends the run and writes best wave 1 into the save string, which
        // Helper.Deserialize reads back.
        pause.QuitToMenu();
        Host.Frames(2);
        Assert.Null(Find<PlayerController>());
        Assert.True(Find<GameOverMenu>().canvas.enabled);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1, Helper.Deserialize<SaveState>(PlayerPrefs.GetString("save")).bestWaves[0]);
    }

    [Fact]
    public void DeathShowsGameOverAndRetryAsksForTheAdAndReloadsTheStage()
    {
        Load("Stage 1");
        var player = Find<PlayerController>();
        var spawner = Find<WaveSpawner>();
        Assert.True(Host.RunUntil(() => spawner.state != WaveSpawner.SpawnState.COUNTING, 6f)); // hits count once the wave is on
        // With 5 health, one enemy bullet placed next to the player kills it.
        player.health = 5f;
        var bullet = spawner.enemyLevels[0].enemies[0].GetComponent<ShootingEnemy>().projectile;
        Object.Instantiate(bullet, player.transform.position + new Vector3(0.3f, 0.3f, 0f), Quaternion.identity);
        Host.Frames(3);

        var over = Find<GameOverMenu>();
        Assert.True(player == null);
        Assert.True(over.canvas.enabled);
        Assert.Equal(1, Save.bestWaves[0]);
        // The recorded list of Android Java calls must hold exactly this one call at death.
        Assert.Equal(new[] { "com.garrara.wpfxyj.mz.MyUtils.yuansheng5" }, AndroidJavaClass.Calls);
        Host.Seconds(2.5f);
        Assert.EndsWith(": 1", over.wavesReachedText.text);

        int instance = Save.playerInstance;
        // Retry records one more Java call, reloads Stage 1 and raises playerInstance by one.
        over.Retry();
        Assert.Equal("com.garrara.wpfxyj.mz.MyUtils.shiping1", AndroidJavaClass.Calls.Last());
        Assert.True(Host.RunUntil(() => Find<PlayerController>() != null, 3f));
        Host.Frame();
        Assert.Equal("Stage 1", SceneManager.GetActiveScene().name);
        Assert.Equal(instance + 1, Save.playerInstance);
    }

    [Fact]
    public void TutorialAdvancesOnKillsAbilityAndTurretAndLeavesTheMainSave()
    {
        Load("Main Menu");
        // A crystal count is saved so the run can show that the tutorial leaves the main save
        // unchanged.
        Save.crystals = 1234;
        SaveManager.Instance.Save("save");
        string mainSave = PlayerPrefs.GetString("save");
        Find<LevelSelector>().Select("Tutorial Stage");
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "Tutorial Stage", 5f));
        Host.Frame();

        var player = Find<PlayerController>();
        var hud = Find<PlayerHud>();
        var tutorial = Find<TutorialManager>();
        var turrets = Find<TurretManager>();
        bool abilityUsed = false;
        int turretsBought = 0;
        // Two touches let both sticks be held at once.
        Input.touchCount = 2;
        bool ended = Host.RunUntil(() =>
        {
            if (player == null)
                return SceneManager.GetActiveScene().name == "Main Menu";
            var targets = GameObject.FindGameObjectsWithTag("Enemy");
            if (targets.Length > 0)
                Aim(player, targets[0].transform.position);
            else
            {
                player.fireStick.ReleaseTouch();
                Vector2 toCrate = turrets.turretBoxList[0].transform.position - player.transform.position;
                player.moveStick.SetTouch(tutorial.towerCrateHint.activeSelf && toCrate.magnitude > 1f ? toCrate.normalized : Vector2.zero);
            }
            if (turrets.turretCanvas.activeSelf)
            {
                turrets.Buy();
                turretsBought = tutorial.turretCount;
            }
            if (hud.abilityButton.interactable && !tutorial.specialAbilityButtonBlocker.activeSelf)
            {
                hud.SpecialAbility();
                abilityUsed = true;
            }
            return false;
        }, 150f);
        // The touches are cleared so that no stick input carries into the final frame.
        Input.touchCount = 0;
        Host.Frame();

        Assert.True(ended);
        Assert.True(abilityUsed);
        Assert.True(turretsBought > 0);
        Assert.Equal(mainSave, PlayerPrefs.GetString("save"));
        Assert.Equal(1234, Save.crystals);
        // Finishing the tutorial leaves a "tutorial" key in PlayerPrefs.
        Assert.True(PlayerPrefs.HasKey("tutorial"));
    }

    [Fact]
    public void MusicPlaysEveryTrackOnceBeforeRepeatingAndGameOverStopsIt()
    {
        SceneManager.LoadScene("Stage 1");
        var music = Find<MusicManager>();
        // Half-second clips let two rounds of the three tracks fit in 10 s.
        foreach (var track in music.tracks)
            track.clip.length = 0.5f; // short tracks, so two rounds take seconds
        var started = new List<int>();
        var playing = new bool[music.tracks.Length];
        // A track counts as started on a frame when it is playing and was not on the frame before;
        // six starts make two rounds.
        Host.RunUntil(() =>
        {
            for (int i = 0; i < playing.Length; i++)
            {
                if (music.tracks[i].isPlaying && !playing[i])
                    started.Add(i);
                playing[i] = music.tracks[i].isPlaying;
            }
            return started.Count == 6;
        }, 10f);
        // Each round plays every track once, in any order, and the second round does not open with
        // the track that closed the first.
        Assert.Equal(new[] { 0, 1, 2 }, started.Take(3).OrderBy(i => i));
        Assert.Equal(new[] { 0, 1, 2 }, started.Skip(3).OrderBy(i => i));
        Assert.NotEqual(started[2], started[3]);

        var pause = Find<PauseMenu>();
        pause.PauseGame();
        pause.QuitToMenu();
        Host.Frames(2);
        // After game over the music level sits at -80.
        Assert.Equal(-80f, Volume(music.music.audioMixer, "MUSICVOLUME"));
    }

    // With a single track, each new round plays that track again.
    [Fact]
    public void MusicWithOneTrackRepeatsIt()
    {
        SceneManager.LoadScene("Stage 1");
        var music = Find<MusicManager>();
        music.tracks = music.tracks.Take(1).ToArray();
        music.tracks[0].clip.length = 0.5f;
        int starts = 0;
        bool playing = false;
        // Two separate starts of the only track within 3 s show it being played again.
        Assert.True(Host.RunUntil(() =>
        {
            if (music.tracks[0].isPlaying && !playing)
                starts++;
            playing = music.tracks[0].isPlaying;
            return starts == 2;
        }, 3f));
    }

    [Fact]
    public void DevKeysChangeLevelAndCrystals()
    {
        Load("Main Menu");
        int level = Save.level, crystals = Save.crystals;
        // Taken together, these presses raise the level by one and the crystals by 50.
        foreach (var key in new[] { KeyCode.W, KeyCode.W, KeyCode.S, KeyCode.Q, KeyCode.Q, KeyCode.A })
        {
            Host.PressKey(key);
            Host.Frame();
        }
        Assert.Equal(level + 1, Save.level);
        Assert.Equal(crystals + 50, Save.crystals);
    }

    /// <summary>
    /// Holds the fire stick toward a point, as a thumb does: never exactly along an axis.
    /// </summary>
    static void Aim(PlayerController player, Vector3 at)
    {
        Vector2 to = at - player.transform.position;
        // The small offset keeps the direction off the axes, and normalizing again keeps it a unit
        // vector. Releasing the move stick stops the player walking while it aims.
        player.fireStick.SetTouch((to.normalized + new Vector2(0.01f, 0.01f)).normalized);
        player.moveStick.ReleaseTouch();
    }
}
