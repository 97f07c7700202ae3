/*
 * Drives the player's HUD each frame: health, XP and power bars ease toward their targets, and the
 * level, crystal, gold and wave-timer displays follow the player, WaveSpawner and SaveManager
 * state. A repeating check every 0.1 s turns the stored kill streak into a streak banner and
 * writes the XP multiplier tier back into SaveManager. The power bar also runs the special
 * ability. SpecialAbility turns it on through AbilityManager, HandleAbility drains power in
 * unscaled time and turns it off at zero, and PauseMenu's gamePaused flag halts the drain.
 * SwitchWeapon cycles the three equipped weapon slots, where 999 marks an empty slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerHud : MonoBehaviour
{
    [Header("Audio")]
    public AudioSource waveStartSound;
    public AudioSource waveCompleteSound;
    public AudioSource abilityActivateSound;
    public AudioSource abilityDeactivateSound;
    public AudioSource xpMultiplierUpSound;
    public AudioSource xpMultiplierDownSound;

    [Header("Arrays")]
    public Sprite[] abilitySymbols;

    [Header("Unity Setup")]
    public Image healthBar;
    public Text newWaveText;
    public Text waveCompleteText;
    public Image nextWaveRefresh;
    public Text crystals;
    public Text healthBarPercentageFront;
    public Text healthBarPercentageBack;
    public Image xpBar;
    public Text playerLevel;
    public GameObject weaponSwitchButton; // Disable when only one weapon unlocked
    public Image currentWeaponSymbol; // To show which weapon is current
    public Text goldAmount;
    public Image powerBar;
    public Button abilityButton;
    public ParticleSystem abilityUseEffect;
    public SpriteRenderer playerSprite; // Change color
    public Color abilityActiveC;
    public Color abilityInactiveC;
    public Image abilitySymbol;
    public GameObject powerBarFullGlow;
    public Text xpMultiplier;
    public Image[] xpMultiplierImages;
    public GameObject killStreak;
    public Text killStreakText;
    public GameObject maxLevelGraphic;
    public Sprite[] weaponSymbols;

    [Header("XP Multiplier Colors")]
    public Color xpMultiplierOne;
    public Color xpMultiplierTwo;
    public Color xpMultiplierThree;
    public Color xpMultiplierFour;
    public Color xpMultiplierFive;

    [Header("For Animations")]
    public Animator xpAnimator;
    public Animator levelAnimator;
    public Animator crystalAmountAnimator;
    public Animator goldAnimator;
    public Animator powerBarAnimator;
    public Animator xpMultiplierAnimator;
    public Animator killStreakAnimator;

    [Header("Health Bar Settings")]
    public float lerpSpeed = 5f;

    private PlayerController player;
    private WaveSpawner waveSpawner;
    private AbilityManager abilityManager;
    /// <summary>
    /// Targets the bars ease toward; each Update recomputes them before lerping.
    /// </summary>
    private float currentHealthFill;
    private float currentXPFill;
    private float currentPowerFill;
    /// <summary>
    /// True from SpecialAbility until HandleAbility drains power to zero; while true, the glow and
    /// button are not refreshed from the power level.
    /// </summary>
    private bool usingAbility;
    /// <summary>
    /// 1-based slot number (1 to 3) into the three equipped weapon indices, not a weapon index
    /// itself.
    /// </summary>
    private int currentWeapon = 1;
    [HideInInspector]
    public bool gamePaused;
    /// <summary>
    /// Ensures the level-200 swap to the max level graphic happens once.
    /// </summary>
    private bool maxLevelSet;
    /// <summary>
    /// Last streak shown on the banner, so the glow restarts only when the stored streak changes.
    /// </summary>
    private int currentKillStreak;


    private void Start()
    {
        waveSpawner = FindObjectOfType<WaveSpawner>();
        player = FindObjectOfType<PlayerController>();
        abilityManager = FindObjectOfType<AbilityManager>();
        // Starts immediately and repeats every 0.1 s, independent of Update.
        InvokeRepeating("KillStreakCheck", 0, 0.1f);

        // With both extra slots at 999 only one weapon is equipped, so there is nothing to switch
        // to.
        if (SaveManager.Instance.state.equipedWeaponSecondIndex == 999 && SaveManager.Instance.state.equipedWeaponThirdIndex == 999)
        {
            weaponSwitchButton.SetActive(false);
        }

        // Tutorial stages skip this; TutorialHudUpdate sets the same sprites later and shows the
        // switch button.
        if (!FindObjectOfType<StageInfo>().isTutorialStage)
        {
            abilitySymbol.sprite = abilitySymbols[SaveManager.Instance.state.equipedAbilityIndex];
            currentWeaponSymbol.sprite = weaponSymbols[SaveManager.Instance.state.equipedWeaponFirstIndex];
        }
    }

    public void TutorialHudUpdate()
    {
        abilitySymbol.sprite = abilitySymbols[SaveManager.Instance.state.equipedAbilityIndex];
        currentWeaponSymbol.sprite = weaponSymbols[SaveManager.Instance.state.equipedWeaponFirstIndex];
        weaponSwitchButton.SetActive(true);
    }

    private void Update()
    {
        HandleHealth();
        HandleXP();
        HandleNextWaveRefresh();
        HandleGold();
        HandleAbility();

        // Levels 1 to 199 show as text. At exactly 200 the text is hidden and the graphic shown
        // once, and any other value matches neither branch.
        if (SaveManager.Instance.state.level < 200)
        {
            playerLevel.text = SaveManager.Instance.state.level.ToString();
        }
        else if (SaveManager.Instance.state.level == 200 && maxLevelSet == false)
        {
            maxLevelSet = true;
            playerLevel.gameObject.SetActive(false);
            maxLevelGraphic.SetActive(true);
        }

        crystals.text = SaveManager.Instance.state.crystals.ToString();
        // Uses the bar's current animated fill rather than the player's exact health, so the
        // percentage eases along with the bar; a fill of 0.734 shows "73%".
        healthBarPercentageFront.text = Mathf.Clamp(Mathf.RoundToInt(healthBar.fillAmount * 100), 0, 100).ToString() + "%";
        healthBarPercentageBack.text = Mathf.Clamp(Mathf.RoundToInt(healthBar.fillAmount * 100), 0, 100).ToString() + "%";
    }

    private void KillStreakCheck()
    {
        // A streak of exactly 1 matches neither branch, so the banner keeps its previous state
        // until the streak changes again.
        if (SaveManager.Instance.state.currentKillStreak < 1) // If there is no kill streak, end the kill streak
        {
            killStreakAnimator.SetBool("STREAK", false);
            currentKillStreak = SaveManager.Instance.state.currentKillStreak;
        }
        else if (SaveManager.Instance.state.currentKillStreak > 1 && currentKillStreak != SaveManager.Instance.state.currentKillStreak) // If theres a kill streak going
        {
            currentKillStreak = SaveManager.Instance.state.currentKillStreak;
            killStreakAnimator.SetBool("STREAK", true);
            killStreakAnimator.Play("Kill Streak Glow", -1, 0f);
            killStreakText.text = currentKillStreak.ToString() + " 连击";
        }

        // Tiers by streak: below 25 gives x1, 25 to 49 x2, 50 to 99 x3, 100 to 199 x4, 200 and up
        // x5. Each branch acts only when the stored multiplier differs, so sound, glow and colours
        // fire once per tier change. For example, a streak going from 24 to 25 plays the up sound
        // once and sets x2. Only a return to x1 uses the down sound.
        if (SaveManager.Instance.state.currentKillStreak < 25)
        {
            if (SaveManager.Instance.state.xpMultiplier != 1)
            {
                xpMultiplierDownSound.Play();
                SaveManager.Instance.state.xpMultiplier = 1;
                xpMultiplierAnimator.Play("xpMultiplier Glow", -1, 0f);
                xpMultiplier.color = xpMultiplierOne;
                foreach (Image image in xpMultiplierImages)
                {
                    image.color = xpMultiplierOne;
                }
                xpMultiplier.text = "x1";
            }
        }
        else if (SaveManager.Instance.state.currentKillStreak >= 25 && SaveManager.Instance.state.currentKillStreak < 50)
        {
            if (SaveManager.Instance.state.xpMultiplier != 2)
            {
                xpMultiplierUpSound.Play();
                SaveManager.Instance.state.xpMultiplier = 2;
                xpMultiplierAnimator.Play("xpMultiplier Glow", -1, 0f);
                xpMultiplier.color = xpMultiplierTwo;
                foreach (Image image in xpMultiplierImages)
                {
                    image.color = xpMultiplierTwo;
                }
                xpMultiplier.text = "x2";
            }
        }
        else if (SaveManager.Instance.state.currentKillStreak >= 50 && SaveManager.Instance.state.currentKillStreak < 100)
        {
            if (SaveManager.Instance.state.xpMultiplier != 3)
            {
                xpMultiplierUpSound.Play();
                SaveManager.Instance.state.xpMultiplier = 3;
                xpMultiplierAnimator.Play("xpMultiplier Glow", -1, 0f);
                xpMultiplier.color = xpMultiplierThree;
                foreach (Image image in xpMultiplierImages)
                {
                    image.color = xpMultiplierThree;
                }
                xpMultiplier.text = "x3";
            }
        }
        else if (SaveManager.Instance.state.currentKillStreak >= 100 && SaveManager.Instance.state.currentKillStreak < 200)
        {
            if (SaveManager.Instance.state.xpMultiplier != 4)
            {
                xpMultiplierUpSound.Play();
                SaveManager.Instance.state.xpMultiplier = 4;
                xpMultiplierAnimator.Play("xpMultiplier Glow", -1, 0f);
                xpMultiplier.color = xpMultiplierFour;
                foreach (Image image in xpMultiplierImages)
                {
                    image.color = xpMultiplierFour;
                }
                xpMultiplier.text = "x4";
            }
        }
        else if (SaveManager.Instance.state.currentKillStreak >= 200)
        {
            if (SaveManager.Instance.state.xpMultiplier != 5)
            {
                xpMultiplierUpSound.Play();
                SaveManager.Instance.state.xpMultiplier = 5;
                xpMultiplierAnimator.Play("xpMultiplier Glow", -1, 0f);
                xpMultiplier.color = xpMultiplierFive;
                foreach (Image image in xpMultiplierImages)
                {
                    image.color = xpMultiplierFive;
                }
                xpMultiplier.text = "x5";
            }
        }
    }

    public void HandleGold()
    {
        // Text is only reassigned when the gold value changes.
        if (goldAmount.text != player.gold.ToString())
        {
            goldAmount.text = player.gold.ToString();
        }
            
    }

    public void HandleXP()
    {
        // Reading the threshold into a float keeps the division fractional; 150 experience out of
        // 600 gives a target fill of 0.25.
        float xpToNextLevel = SaveManager.Instance.state.xpToNextLevel;
        currentXPFill = SaveManager.Instance.state.experience / xpToNextLevel;
        if (currentXPFill != xpBar.fillAmount)
        {
            // Each frame closes the fraction deltaTime × lerpSpeed of the remaining gap; at 60 fps
            // with speed 5 that is about 8% per frame. Scaled deltaTime means the bar stops moving
            // while time is stopped.
            xpBar.fillAmount = Mathf.Lerp(xpBar.fillAmount, currentXPFill, Time.deltaTime * lerpSpeed);
        }
    }

    public void HandleHealth()
    {
        // Without a player the last computed target is kept and the bar keeps easing toward it.
        if (player != null)
        {
            currentHealthFill = player.health / player.maxHealth;
        }
        if (currentHealthFill != healthBar.fillAmount)
        {
            healthBar.fillAmount = Mathf.Lerp(healthBar.fillAmount, currentHealthFill, Time.deltaTime * lerpSpeed);
        }
    }

    public void HandleAbility()
    {
        if (player != null)
        {
            // Power is measured against 80, the same level that enables the ability below; 40
            // power gives a half-full bar.
            currentPowerFill = player.power / 80f;
        }
        if (currentPowerFill != powerBar.fillAmount)
        {
            // Unscaled time keeps the power bar moving regardless of the game's time scale.
            powerBar.fillAmount = Mathf.Lerp(powerBar.fillAmount, currentPowerFill, Time.unscaledDeltaTime * lerpSpeed);
        }
        if (!usingAbility)
        {
            // The button and glow are enabled only at full power, which is what keeps
            // SpecialAbility from starting below 80.
            if (player.power >= 80f)
            {
                powerBarFullGlow.SetActive(true);
                abilityButton.interactable = true;
            }
            else
            {
                powerBarFullGlow.SetActive(false);
                abilityButton.interactable = false;
            }
        }
        if (usingAbility && !gamePaused && player != null)
        {
            powerBarFullGlow.SetActive(false);
            // From 80, draining 8 per second lasts 10 s, and with offensive skill 1 unlocked the
            // rate of 6 per second lasts about 13.3 s.
            if (SaveManager.Instance.IsOffensiveSkillUnlocked(1))
                player.power -= 6f * Time.unscaledDeltaTime;
            else
                player.power -= 8f * Time.unscaledDeltaTime;
            //Leave the ability on for 10 seconds
            if (player.power <= 0)
            {
                usingAbility = false;
                abilityUseEffect.Stop();
                playerSprite.color = abilityInactiveC;
                // Power is clamped to 0 so the overshoot from the last frame's drain does not
                // carry into the next charge.
                player.power = 0;
                powerBarAnimator.SetBool("Using", false);
                abilityManager.Ability(SaveManager.Instance.state.equipedAbilityIndex, false);
            }
        }
    }

    public void HandleNextWaveRefresh()
    {
        // The fill shows the share of the wave delay left; a countdown of 3 with 5 between waves
        // gives 0.6.
        nextWaveRefresh.fillAmount = waveSpawner.waveCountdown / waveSpawner.timeBetweenWaves;
    }

    public void WaveComplete()
    {
        waveCompleteText.GetComponent<Animator>().Play("Wave Complete Text", -1, 0f);
        // The next Update replaces this with the countdown ratio from HandleNextWaveRefresh.
        nextWaveRefresh.fillAmount = 1;
        waveCompleteSound.Play();
    }

    public void NewWave(int wave)
    {
        newWaveText.text = "波数" + wave;
        waveStartSound.Play();
        newWaveText.GetComponent<Animator>().Play("New Wave Text", -1, 0f);
    }

    /// <summary>
    /// Steps to the next filled slot after the current one, skipping slots marked 999 and wrapping
    /// to slot 1. With slot 2 empty and slot 3 filled, the order is 1, 3, 1. With both empty it
    /// stays on 1 and re-equips the first weapon.
    /// </summary>
    public void SwitchWeapon()
    {
        if (currentWeapon == 1)
        {
            if (SaveManager.Instance.state.equipedWeaponSecondIndex != 999)
            {
                currentWeapon = 2;
            }
            else if (SaveManager.Instance.state.equipedWeaponThirdIndex != 999)
            {
                currentWeapon = 3;
            }
            else
            {
                currentWeapon = 1;
            }
        }
        else if (currentWeapon == 2)
        {
            if (SaveManager.Instance.state.equipedWeaponThirdIndex != 999)
            {
                currentWeapon = 3;
            }
            else
            {
                currentWeapon = 1;
            }
        }
        else if (currentWeapon == 3)
        {
            currentWeapon = 1;
        }

        // The chosen slot's stored weapon index is used both for the player's weapon and as the
        // index into weaponSymbols.
        if (currentWeapon == 1)
        {
            player.UpdateWeapon(SaveManager.Instance.state.equipedWeaponFirstIndex);
            currentWeaponSymbol.sprite = weaponSymbols[SaveManager.Instance.state.equipedWeaponFirstIndex];
        }
        else if (currentWeapon == 2)
        {
            player.UpdateWeapon(SaveManager.Instance.state.equipedWeaponSecondIndex);
            currentWeaponSymbol.sprite = weaponSymbols[SaveManager.Instance.state.equipedWeaponSecondIndex];
        }
        else if (currentWeapon == 3)
        {
            player.UpdateWeapon(SaveManager.Instance.state.equipedWeaponThirdIndex);
            currentWeaponSymbol.sprite = weaponSymbols[SaveManager.Instance.state.equipedWeaponThirdIndex];
        }
    }

    /// <summary>
    /// Power is not checked here; this relies on the button being interactable only at full power.
    /// The ability runs until HandleAbility drains power to zero and calls Ability with false.
    /// </summary>
    public void SpecialAbility()
    {
        abilityActivateSound.Play();
        abilityButton.interactable = false;
        usingAbility = true;
        powerBarAnimator.SetBool("Using", true);
        abilityUseEffect.Play();
        playerSprite.color = abilityActiveC;
        abilityManager.Ability(SaveManager.Instance.state.equipedAbilityIndex, true);
    }
}
