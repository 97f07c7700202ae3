/*
 * Runs the in-game pause menu. Pause lowers the unmuted music and effects channels, marks
 * AbilityManager and PlayerHud as paused and shows the menu canvas. Resume, QuitToMenu and
 * QuitTutorial raise the channels again and hide the canvas; Resume calls GameManager to toggle
 * time, while the two quit paths either toggle time or force-stop a running ability, then zero the
 * player's health. The mute toggles store each channel's state in PlayerPrefs as 20 (on) or -80
 * (muted), and Start applies those stored values to the toggles and the mixer, whose exposed
 * parameters use the same key names.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    [Header("Audio")]
    public AudioMixerGroup sfxAudio;
    public AudioMixerGroup musicAudio;
    public Toggle sfxAudioToggle;
    public Toggle musicAudioToggle;

    [Header("Unity Setup")]
    public Animator animator;
    public Canvas pauseMenuCanvas;
    public GraphicRaycaster pauseMenuRaycaster;

    private SceneFader sceneFader;
    private GameManager gameManager;
    private PlayerHud playerHud;
    private AbilityManager abilityManager;

    public void Start()
    {
        sceneFader = FindObjectOfType<SceneFader>();
        gameManager = GameManager.gameManagerInstance;
        playerHud = FindObjectOfType<PlayerHud>();
        abilityManager = FindObjectOfType<AbilityManager>();

        // The pref defaults to 20, so a player with no stored value starts unmuted. A stored value
        // other than 20 or -80 matches neither branch and leaves the toggle and the mixer
        // unchanged.
        if (PlayerPrefs.GetFloat("SFXVOLUME", 20) == 20) // Sound effects
        {
            sfxAudioToggle.isOn = false;
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", 20);
        }
        else if (PlayerPrefs.GetFloat("SFXVOLUME", 20) == -80)
        {
            sfxAudioToggle.isOn = true;
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", -80);
        }

        if (PlayerPrefs.GetFloat("MUSICVOLUME", 20) == 20) // Music
        {
            musicAudioToggle.isOn = false;
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", 20);
        }
        else if (PlayerPrefs.GetFloat("MUSICVOLUME", 20) == -80)
        {
            musicAudioToggle.isOn = true;
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", -80);
        }
    }

    /// <summary>
    /// Only channels whose pref is 20 are lowered to 0 on the mixer; muted channels keep -80.
    /// Nothing here changes time, while Resume does through gameManager.ToggleTime.
    /// </summary>
    public void Pause()
    {
        Debug.Log("PauseMenu,Pause");
        if (PlayerPrefs.GetFloat("MUSICVOLUME", 20) == 20)
        {
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", 0);
        }
        if (PlayerPrefs.GetFloat("SFXVOLUME", 20) == 20)
        {
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", 0);
        }

        abilityManager.gamePaused = true;
        playerHud.gamePaused = true;
        // Layer -1 with normalized time 0 restarts the load animation from its first frame every
        // time the menu opens, even if it played before.
        pauseMenuCanvas.GetComponent<Animator>().Play("Pause Menu Load", -1, 0f);
        pauseMenuCanvas.enabled = true;
        pauseMenuRaycaster.enabled = true;
    }

    public void Resume()
    {
        // The -50 threshold lies between the only two values the toggles store, 20 and -80. For
        // example, a pref of 20 brings the mixer back from Pause's 0 to 20, while -80 leaves the
        // channel muted.
        if (PlayerPrefs.GetFloat("MUSICVOLUME", 20) > -50)
        {
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", 20);
        }
        if (PlayerPrefs.GetFloat("SFXVOLUME", 20) > -50)
        {
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", 20);
        }
        abilityManager.gamePaused = false;
        playerHud.gamePaused = false;

        pauseMenuCanvas.enabled = false;
        pauseMenuRaycaster.enabled = false;
        gameManager.ToggleTime();
    }

    public void QuitToMenu()
    {
        Debug.Log("PauseMenu,QuitToMenu");
        if (PlayerPrefs.GetFloat("MUSICVOLUME", 20) > -50)
        {
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", 20);
        }
        if (PlayerPrefs.GetFloat("SFXVOLUME", 20) > -50)
        {
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", 20);
        }

        // The score is saved before anything else changes, while the run's state is still intact.
        FindObjectOfType<GameOverMenu>().SaveScore();
        if (!abilityManager.abilityActive) // While an ability is active, ForceStopAbility below puts the time back instead
        {
            gameManager.ToggleTime();
        }
        else
        {
            abilityManager.ForceStopAbility();
        }
        pauseMenuCanvas.enabled = false;
        pauseMenuRaycaster.enabled = false;
        // Zeroing health comes last, after the canvas is hidden and time or the ability has been
        // handled.
        FindObjectOfType<PlayerController>().health = 0;
    }

    public void QuitTutorial()
    {
        Debug.Log("PauseMenu,QuitTutorial");
        if (PlayerPrefs.GetFloat("MUSICVOLUME", 20) > -50)
        {
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", 20);
        }
        if (PlayerPrefs.GetFloat("SFXVOLUME", 20) > -50)
        {
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", 20);
        }

        if (!abilityManager.abilityActive) // While an ability is active, ForceStopAbility below puts the time back instead
        {
            gameManager.ToggleTime();
        }
        else
        {
            abilityManager.ForceStopAbility();
        }

        pauseMenuCanvas.enabled = false;
        pauseMenuRaycaster.enabled = false;
        FindObjectOfType<PlayerController>().health = 0;

        // After the same steps as QuitToMenu, except the score save, SaveManager's state is
        // reloaded from the "save" slot.
        SaveManager.Instance.Load("save");
    }

    IEnumerator DisableCanvas()
    {
        Debug.Log("PauseMenu,DisableCanvas");
        // WaitForSeconds counts scaled time, so the half-second only elapses while the game clock
        // runs.
        yield return new WaitForSeconds(0.5f);
        pauseMenuCanvas.enabled = false;
    }

    public void sfxControl(bool mute)
    {
        Debug.Log("PauseMenu,sfxControl");
        if (mute)
        {
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", -80); // Mute volume
            PlayerPrefs.SetFloat("SFXVOLUME", -80);
            PlayerPrefs.Save();
        }
        else
        {
            // Unmuting sets the mixer to 0, the level Pause uses while the menu is open, but
            // stores 20. Resume then sees 20 and raises the mixer to 20.
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", 0);
            PlayerPrefs.SetFloat("SFXVOLUME", 20);
            PlayerPrefs.Save();
        }
    }

    public void musicControl(bool mute)
    {
        Debug.Log("PauseMenu,musicControl");
        if (mute)
        {
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", -80);
            PlayerPrefs.SetFloat("MUSICVOLUME", -80);
            PlayerPrefs.Save();
        }
        else
        {
            // Same split as sfxControl: mixer at the paused level 0, stored value 20 for Resume
            // and the next Start.
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", 0);
            PlayerPrefs.SetFloat("MUSICVOLUME", 20);
            PlayerPrefs.Save();
        }
    }

    public IEnumerator KillAllEnemies()
    {
        Debug.Log("PauseMenu,KillAllEnemies");
        // The enemy list is taken once, so enemies spawned while the coroutine runs are not
        // eliminated.
        EnemyControl[] enemies = FindObjectsOfType<EnemyControl>();
        for (int i = 0; i < enemies.Length; i++)
        {
            enemies[i].Eliminate();
            // One enemy is eliminated every 0.1 s; with 10 enemies the last goes 0.9 s after the
            // first.
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void PauseGame()
    {
        Debug.Log("PauseMenu,PauseGame");
        gameManager.PauseGame();
    }

}
