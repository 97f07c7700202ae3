using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start program: loads the main menu and plays a short session as a player would, through
/// the handlers that the game's buttons and sticks call, with the game's own log on the console.
/// </summary>
public static class Program
{
    public static int Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("Main Menu");
        Host.Seconds(1f);

        // Crystals from the dev keys, then the store: buy the first ability not owned yet.
        for (int i = 0; i < 10; i++)
        {
            Host.PressKey(KeyCode.Q);
            Host.Frame();
        }
        var menu = Object.FindObjectOfType<MainMenuControl>();
        var store = Object.FindObjectOfType<StoreControl>();
        menu.Store();
        store.ToAbilityPanel();
        Host.Seconds(0.6f);
        int ability = 0;
        while (ability < store.abilityButtons.Length && SaveManager.Instance.IsAbilityOwned(ability))
            ability++;
        if (ability < store.abilityButtons.Length && store.abilityButtons[ability].button.interactable)
        {
            store.OnAbilitySelect(ability);
            Host.Seconds(0.6f);
            store.ConfirmPurchase();
            Debug.Log("Program: bought ability " + SaveManager.Instance.abilityNames[ability]);
        }
        Host.Seconds(0.6f);
        store.BTMPAbility();
        menu.BTMFromStore();
        Host.Seconds(0.6f);

        // Ship setup: equip what was bought.
        menu.ShipSetup();
        var setup = Object.FindObjectOfType<ShipSetup>();
        setup.AbilityMenuToggle();
        setup.ChooseSpecial(ability);
        setup.AbilityMenuToggle();
        menu.BTPMFromShipSetup();
        Host.Seconds(0.6f);

        // Play: pick the stage; the fader fades out and loads it.
        menu.Play();
        Host.Seconds(0.6f);
        Object.FindObjectOfType<LevelSelector>().Select("Stage 1");
        Host.RunUntil(() => SceneManager.GetActiveScene().name == "Stage 1", 5f);
        Host.Frame();

        // Fly and shoot: aim the fire stick at the nearest enemy, keep some distance with the move
        // stick, circling; between waves go to a turret crate and buy when its panel shows; switch
        // weapons now and then; use the ability when the bar is full.
        var player = Object.FindObjectOfType<PlayerController>();
        var hud = Object.FindObjectOfType<PlayerHud>();
        var turrets = Object.FindObjectOfType<TurretManager>();
        var spawner = Object.FindObjectOfType<WaveSpawner>();
        var over = Object.FindObjectOfType<GameOverMenu>();
        Input.touchCount = 2;
        int frame = 0, wave = -1;
        Host.RunUntil(() =>
        {
            if (player == null)
                return true;
            frame++;
            if (spawner.nextWave != wave)
            {
                wave = spawner.nextWave;
                Debug.Log("Program: wave " + (wave + 1) + ", health " + Mathf.RoundToInt(player.health) + ", kills " + over.enemiesKilled + ", XP earned " + SaveManager.Instance.state.xpEarned);
            }
            Vector2 position = player.transform.position;
            GameObject nearest = null;
            foreach (var enemy in GameObject.FindGameObjectsWithTag("Enemy"))
                if (nearest == null || (position - (Vector2)enemy.transform.position).sqrMagnitude < (position - (Vector2)nearest.transform.position).sqrMagnitude)
                    nearest = enemy;
            if (nearest != null)
            {
                Vector2 to = (Vector2)nearest.transform.position - position;
                player.fireStick.SetTouch(to.normalized);
                Vector2 side = new Vector2(-to.y, to.x).normalized;
                player.moveStick.SetTouch(((to.magnitude > 5f ? to.normalized : -to.normalized) * 0.5f + side * 0.6f).normalized);
            }
            else
            {
                player.fireStick.ReleaseTouch();
                Vector2 crate = (Vector2)turrets.turretBoxList[0].transform.position - position;
                player.moveStick.SetTouch(crate.magnitude > 1f ? crate.normalized * 0.5f : Vector2.zero);
            }
            if (turrets.turretCanvas.activeSelf)
                turrets.Buy();
            if (frame % 600 == 0)
                hud.SwitchWeapon();
            if (hud.abilityButton.interactable)
                hud.SpecialAbility();
            return false;
        }, 40f);

        Debug.Log("Program: " + (player == null ? "the ship is down" : "time is up") + " at wave " + (spawner.nextWave + 1) + " with " + over.enemiesKilled + " kills");

        // Out of time: quit through the pause menu, which ends the run as a death does.
        if (player != null)
        {
            var pause = Object.FindObjectOfType<PauseMenu>();
            pause.PauseGame();
            Host.Frame();
            pause.QuitToMenu();
        }
        Input.touchCount = 0;
        Host.Seconds(6f);
        over.QuitToMenu();
        Host.RunUntil(() => SceneManager.GetActiveScene().name == "Main Menu", 5f);
        Host.Seconds(1f);

        var state = SaveManager.Instance.state;
        Debug.Log("Program: level " + state.level + ", experience " + state.experience + "/" + state.xpToNextLevel + ", crystals " + state.crystals + ", best waves " + string.Join(" ", state.bestWaves));
        PlayerPrefs.Save();
        return 0;
    }
}
