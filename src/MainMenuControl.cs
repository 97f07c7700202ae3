/*
 * Drives the main menu scene: it switches between the main menu, stage select, store and ship
 * setup canvases, restores and stores the SFX and music mute state, and shows level, XP and
 * crystals from SaveManager. Each transition turns off the outgoing raycaster, plays its fade,
 * starts a delayed DisableCanvas, then enables and animates the incoming canvas. lastMenuIndex and
 * alreadyInSetup link ShipSetup to BTPMFromShipSetup, and Start must run before any button is used
 * because it fetches every canvas and animator component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class MainMenuControl : MonoBehaviour
{
    [Header("Audio")]
    public AudioMixerGroup sfxAudio;
    public AudioMixerGroup musicAudio;

    public Toggle sfxAudioToggle;
    public Toggle musicAudioToggle;

    public GameObject settingsCanvas;

    [Header("Screen Top UI")]
    public Image xpBar;
    public Text playerLevel;
    public Text crystalsText;
    public GameObject maxLevelGraphic;

    [Header("Buttons")]
    public Button shipSetupButton;

    [Header("Raycast Blocker UI")]
    public GameObject raycastBlocker;

    [Header("Main Menu UI")]
    public GameObject mainMenu;

    [Header("Stage Select UI")]
    public GameObject stageSelect;

    [Header("Store UI")]
    public GameObject store;

    public GameObject mainPanel;
    public GameObject weaponPanel;
    public GameObject trailPanel;
    public GameObject shipPanel;
    public GameObject abilityPanel;
    public GameObject towerPanel;
    public GameObject buyMenu;
    public GameObject optionsMenu;

    [Header("Ship Setup UI")]
    public GameObject shipSetup;

    [Header("Other Unity References")]
    public StoreControl storeControl;

    Canvas mainMenuC;
    GraphicRaycaster mainMenuGR;
    Canvas stageSelectC;
    GraphicRaycaster stageSelectGR;
    Canvas storeC;
    GraphicRaycaster storeGR;
    Canvas shipSetupC;
    GraphicRaycaster shipSetupGR;
    CanvasGroup optionsMenuCG;

    Animator mainMenuA;
    Animator stageSelectA;
    Animator mainPanelA;
    Animator shipSetupA;
    Animator optionsMenuA;
    Animator weaponPanelA;
    Animator trailPanelA;
    Animator shipPanelA;
    Animator abilityPanelA;
    Animator towerPanelA;
    Animator buyMenuA;
    Animator settingsCanvasA;

    /// <summary>
    /// Records which canvas ShipSetup left (1 main menu, 2 stage select, 3 store, matching
    /// MenuCheck); BTPMFromShipSetup reads it to return there.
    /// </summary>
    int lastMenuIndex = 1;

    /// <summary>
    /// Blocks a second ShipSetup until BTPMFromShipSetup clears it.
    /// </summary>
    bool alreadyInSetup = false;
    /// <summary>
    /// Starts true so the SettingsToggle call in Start plays Settings Fade, leaving the settings
    /// panel hidden and this flag false.
    /// </summary>
    bool isSettingsActive = true;

    // Start is called before the first frame update
    void Start()
    {
        SaveManager.Instance.Load("save");

        SaveManager.Instance.Save("save");

        // A missing key reads as 20, the unmuted level, so a fresh install starts with sound on
        // and the toggle off; the toggle being on means muted, as in sfxControl. A stored value
        // other than 20 or -80 matches neither branch and leaves both the toggle and the mixer as
        // they are.
        if (PlayerPrefs.GetFloat("SFXVOLUME", 20f) == 20f)
        {
            sfxAudioToggle.isOn = false;
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", 20f);
        }
        else if (PlayerPrefs.GetFloat("SFXVOLUME", 20f) == -80f)
        {
            sfxAudioToggle.isOn = true;
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", -80f);
        }

        // The same rule as the SFX block, applied to the music key and mixer parameter.
        if (PlayerPrefs.GetFloat("MUSICVOLUME", 20f) == 20f)
        {
            musicAudioToggle.isOn = false;
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", 20f);
        }
        else if (PlayerPrefs.GetFloat("MUSICVOLUME", 20f) == -80f)
        {
            musicAudioToggle.isOn = true;
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", -80f);
        }

        // The canvas and animator lookups must run before SettingsToggle and before any menu button
        // is used.
        mainMenuC = mainMenu.GetComponent<Canvas>();
        mainMenuGR = mainMenu.GetComponent<GraphicRaycaster>();
        stageSelectC = stageSelect.GetComponent<Canvas>();
        stageSelectGR = stageSelect.GetComponent<GraphicRaycaster>();
        storeC = store.GetComponent<Canvas>();
        storeGR = store.GetComponent<GraphicRaycaster>();
        shipSetupC = shipSetup.GetComponent<Canvas>();
        shipSetupGR = shipSetup.GetComponent<GraphicRaycaster>();
        optionsMenuCG = optionsMenu.GetComponent<CanvasGroup>();

        mainMenuA = mainMenu.GetComponent<Animator>();
        stageSelectA = stageSelect.GetComponent<Animator>();
        mainPanelA = mainPanel.GetComponent<Animator>();
        shipSetupA = shipSetup.GetComponent<Animator>();
        weaponPanelA = weaponPanel.GetComponent<Animator>();
        trailPanelA = trailPanel.GetComponent<Animator>();
        shipPanelA = shipPanel.GetComponent<Animator>();
        abilityPanelA = abilityPanel.GetComponent<Animator>();
        towerPanelA = towerPanel.GetComponent<Animator>();
        buyMenuA = buyMenu.GetComponent<Animator>();
        settingsCanvasA = settingsCanvas.GetComponent<Animator>();
        optionsMenuA = optionsMenu.GetComponent<Animator>();

        // Runs once here; XP and level are not refreshed by the repeating calls below.
        UpdateLevelXp();

        // Invoked by method name: crystals refresh every 0.1 s and the state is saved every 0.25
        // s, both starting at once; renaming either method stops it with no compile-time error.
        InvokeRepeating("UpdateMenu", 0f, 0.1f);
        InvokeRepeating("AutoSave", 0f, 0.25f);

        SettingsToggle();

        // Reset Gamea Before Ad to Show Ad again
        if (SaveManager.Instance.state.gamesBeforeAd >= 1)
        {
            // Any count of 1 or more becomes -1; zero and negative counts are left unchanged.
            SaveManager.Instance.state.gamesBeforeAd = -1;
        }

        // Saves again so the counter change is written.
        SaveManager.Instance.Save("save");
    }

    public void UpdateLevelXp()
    {
        // Held as a float so the division below is floating-point, e.g. 150 experience with 600 to
        // the next level fills the bar to 0.25.
        float xpToNextLevel = SaveManager.Instance.state.xpToNextLevel;

        // Update XP Bar
        if (SaveManager.Instance.state.level < 200)
        {
            playerLevel.text = SaveManager.Instance.state.level.ToString();
            xpBar.fillAmount = SaveManager.Instance.state.experience / xpToNextLevel;
        }
        else if (SaveManager.Instance.state.level == 200)
        {
            // At exactly level 200, the number is hidden in favour of the max-level graphic with a
            // full bar; above 200 neither branch runs and the UI is left as it was.
            playerLevel.gameObject.SetActive(false);
            maxLevelGraphic.SetActive(true);
            xpBar.fillAmount = 1f;
        }
    }

    public void AutoSave()
    {
        SaveManager.Instance.Save("save");
    }

    public void UpdateMenu()
    {
        crystalsText.text = SaveManager.Instance.state.crystals.ToString();
    }

    /// <summary>
    /// Checks main menu, then stage select, then store, and returns the first enabled one, or 0
    /// when none is enabled. An outgoing canvas stays enabled during its DisableCanvas delay, so
    /// within 0.5 s of Play this still returns 1.
    /// </summary>
    int MenuCheck()
    {
        if (mainMenuC.enabled == true)
        {
            return 1;
        }
        else if (stageSelectC.enabled == true)
        {
            return 2;
        }
        else if (storeC.enabled == true)
        {
            return 3;
        }
        return 0;
    }

    /// <summary>
    /// raycastBlocker is active for the whole delay; the canvas is disabled only after the delay,
    /// so the fade animation plays on a still-enabled canvas.
    /// </summary>
    IEnumerator DisableCanvas(Canvas canvas, float delay)
    {
        raycastBlocker.SetActive(true);

        yield return new WaitForSeconds(delay);

        raycastBlocker.SetActive(false);
        canvas.enabled = false;
    }

    public void Play()
    {
        Debug.Log("MainMenuControl  Play");
        // The raycaster goes off first so the fading menu stops reacting to input, while its
        // canvas stays enabled for the fade.
        mainMenuGR.enabled = false;
        mainMenuA.Play("Main Menu Fade", -1, 0f);
        StartCoroutine(DisableCanvas(mainMenuC, 0.5f));

        // The incoming canvas is enabled before its load animation plays, and its raycaster is
        // enabled last.
        stageSelectC.enabled = true;
        stageSelectA.Play("Stage Select Load", -1, 0f);
        stageSelectGR.enabled = true;
    }

    public void Store()
    {
        mainMenuGR.enabled = false;
        mainMenuA.Play("Main Menu Fade", -1, 0f);
        StartCoroutine(DisableCanvas(mainMenuC, 0.5f));

        storeC.enabled = true;
        // The store's load animation runs on the main panel's Animator, not on the store object.
        mainPanelA.Play("Main Panel Load", -1, 0f);
        storeGR.enabled = true;
    }

    public void Options()
    {
        Debug.Log("MainMenuControl,Options");
        // The options menu is shown through its CanvasGroup alpha and its animation, not by
        // enabling a canvas; BTMFOptions only plays the fade.
        optionsMenuCG.alpha = 1f;
        optionsMenuA.Play("Options Menu Load", -1, 0f);
    }

    public void BTMFromStageSelect()
    {
        Debug.Log("MainMenuControl,BTMFromStageSelect");
        stageSelectGR.enabled = false;
        // Mirrors Play in reverse: stage select fades and is disabled after 0.5 s while the main
        // menu returns.
        stageSelectA.Play("Stage Select Fade", -1, 0f);
        StartCoroutine(DisableCanvas(stageSelectC, 0.5f));

        mainMenuC.enabled = true;
        mainMenuA.Play("Main Menu Load", -1, 0f);
        mainMenuGR.enabled = true;
    }

    public void BTMFromStore()
    {
        Debug.Log("MainMenuControl,BTMFromStore");
        storeGR.enabled = false;
        // Only the main panel fades here, whereas leaving the store for ship setup fades every
        // sub-panel.
        mainPanelA.Play("Main Panel Fade", -1, 0f);
        StartCoroutine(DisableCanvas(storeC, 0.5f));

        mainMenuC.enabled = true;
        mainMenuA.Play("Main Menu Load", -1, 0f);
        mainMenuGR.enabled = true;
    }

    public void BTMFOptions()
    {
        Debug.Log("MainMenuControl,BTMFOptions");
        optionsMenuA.Play("Options Menu Fade", -1, 0f);
    }

    public void ShipSetup()
    {
        Debug.Log("MainMenuControl,ShipSetup");
        // This is a re-entry guard; the button is also made non-interactive until
        // BTPMFromShipSetup restores it.
        if (alreadyInSetup == false)
        {
            shipSetupButton.interactable = false;
            alreadyInSetup = true;

            // The current menu decides which canvas fades, and it is stored in lastMenuIndex for
            // the way back.
            int currentMenu = MenuCheck();

            if (currentMenu == 1)
            {
                lastMenuIndex = 1;
                mainMenuGR.enabled = false;
                mainMenuA.Play("Main Menu Fade", -1, 0f);
                StartCoroutine(DisableCanvas(mainMenuC, 0.5f));

                shipSetupC.enabled = true;
                shipSetupA.Play("Ship Setup Load", -1, 0f);
                shipSetupGR.enabled = true;
            }
            else if (currentMenu == 2)
            {
                lastMenuIndex = 2;
                stageSelectGR.enabled = false;
                stageSelectA.Play("Stage Select Fade", -1, 0f);
                StartCoroutine(DisableCanvas(stageSelectC, 0.5f));

                shipSetupC.enabled = true;
                shipSetupA.Play("Ship Setup Load", -1, 0f);
                shipSetupGR.enabled = true;
            }
            else if (currentMenu == 3)
            {
                lastMenuIndex = 3;
                storeGR.enabled = false;
                mainPanelA.Play("Main Panel Fade", -1, 0f);
                // Every store sub-panel and the buy menu are faded, so whichever one is showing
                // goes out with the store canvas.
                weaponPanelA.Play("Weapon Panel Fade", -1, 0f);
                trailPanelA.Play("Trail Panel Fade", -1, 0f);
                shipPanelA.Play("Ship Panel Fade", -1, 0f);
                abilityPanelA.Play("Ability Panel Fade", -1, 0f);
                towerPanelA.Play("Tower Panel Fade", -1, 0f);
                buyMenuA.Play("Buy Menu Fade", -1, 0f);
                StartCoroutine(DisableCanvas(storeC, 0.5f));

                shipSetupC.enabled = true;
                shipSetupA.Play("Ship Setup Load", -1, 0f);
                shipSetupGR.enabled = true;
            }
        }
    }

    public void BTPMFromShipSetup()
    {
        Debug.Log("MainMenuControl,BTPMFromShipSetup");
        // The state is saved before ship setup closes, so changes made there are written now
        // rather than at the next AutoSave.
        SaveManager.Instance.Save("save");

        shipSetupButton.interactable = true;
        // Clearing the guard here lets ShipSetup run again.
        alreadyInSetup = false;

        //MainMenu is loaded UI
        if (lastMenuIndex == 1)
        {
            shipSetupGR.enabled = false;
            shipSetupA.Play("Ship Setup Fade", -1, 0f);
            StartCoroutine(DisableCanvas(shipSetupC, 0.5f));

            mainMenuC.enabled = true;
            mainMenuA.Play("Main Menu Load", -1, 0f);
            mainMenuGR.enabled = true;
        }
        //StageSelect is loaded UI
        else if (lastMenuIndex == 2)
        {
            shipSetupGR.enabled = false;
            shipSetupA.Play("Ship Setup Fade", -1, 0f);
            StartCoroutine(DisableCanvas(shipSetupC, 0.5f));

            stageSelectC.enabled = true;
            stageSelectA.Play("Stage Select Load", -1, 0f);
            stageSelectGR.enabled = true;
        }
        //Store is loaded UI
        else if (lastMenuIndex == 3)
        {
            shipSetupGR.enabled = false;
            shipSetupA.Play("Ship Setup Fade", -1, 0f);
            StartCoroutine(DisableCanvas(shipSetupC, 0.5f));

            storeC.enabled = true;
            mainPanelA.Play("Main Panel Load", -1, 0f);
            // Reloads each sub-panel that ShipSetup faded when it left the store.
            weaponPanelA.Play("Weapon Panel Load", -1, 0f);
            trailPanelA.Play("Trail Panel Load", -1, 0f);
            shipPanelA.Play("Ship Panel Load", -1, 0f);
            abilityPanelA.Play("Ability Panel Load", -1, 0f);
            towerPanelA.Play("Tower Panel Load", -1, 0f);
            buyMenuA.Play("Buy Menu Load", -1, 0f);
            storeGR.enabled = true;
        }
    }

    /// <summary>
    /// A mute value of true sets the exposed mixer parameter to -80 dB, and false sets it to 20;
    /// the same value is stored in PlayerPrefs under the same key so Start can restore both the
    /// mixer and the toggle.
    /// </summary>
    public void sfxControl(bool mute)
    {
        Debug.Log("MainMenuControl,sfxControl");

        if (mute)
        {
            Debug.Log("MainMenuControl,sfxControl+ture");
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", -80f);

            PlayerPrefs.SetFloat("SFXVOLUME", -80f);
            // Writes the preference to disk now rather than at application exit.
            PlayerPrefs.Save();
        }
        else
        {
            Debug.Log("MainMenuControl,sfxControl");
            sfxAudio.audioMixer.SetFloat("SFXVOLUME", 20f);

            PlayerPrefs.SetFloat("SFXVOLUME", 20f);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Works the same as sfxControl, for the music mixer group and key.
    /// </summary>
    public void musicControl(bool mute)
    {
        if (mute)
        {
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", -80f);

            PlayerPrefs.SetFloat("MUSICVOLUME", -80f);
            PlayerPrefs.Save();
        }
        else
        {
            musicAudio.audioMixer.SetFloat("MUSICVOLUME", 20f);

            PlayerPrefs.SetFloat("MUSICVOLUME", 20f);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Alternates between Settings Load and Settings Fade on each call, tracking in
    /// isSettingsActive which one was played last.
    /// </summary>
    public void SettingsToggle()
    {
        Debug.Log("MainMenuControl,SettingsToggle");

        if (isSettingsActive == false)
        {
            Debug.Log("MainMenuControl,SettingsToggle,Play(Settings Load, -1, 0f)");
            settingsCanvasA.Play("Settings Load", -1, 0f);
            isSettingsActive = true;
        }
        else
        {
            Debug.Log("MainMenuControl,SettingsToggle,Play(Settings Fade, -1, 0f)");
            settingsCanvasA.Play("Settings Fade", -1, 0f);
            isSettingsActive = false;
        }
    }
}
