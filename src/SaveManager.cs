using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Singleton that keeps the player's progress in PlayerPrefs and survives scene loads, so other
/// scripts reach it through Instance.
/// </summary>
public class SaveManager : MonoBehaviour //the following script is used to save and load PlayerPref data (save file)
{
    public static int CurrentlySelectedStageLetterIndex;

    public static SaveManager Instance { get; set; }

    public SaveState state;
    public GameInfo gameInfo;

    [Header("Sound Effects")]
    public AudioSource levelUpSound;
    public AudioSource buttonClickSound;
    public AudioSource equipSound;
    public AudioSource equipSound2;
    public AudioSource buySound;
    public AudioSource skillUnlockSound;
    public AudioSource skillSellSound;

    [Header("Weapon Stats")]
    public int[] weaponsDps;

    [Header("Abilities")]
    public string[] abilityNames;

    [Header("Towers")]
    public string[] towerNames;
    public GameObject[] towers;
    public GameObject currentTower;

    [Header("Trails")]
    public string[] trailLengths;

    private void Awake()
    {
        // The first copy to wake becomes Instance; any later copy destroys its own GameObject, but
        // the rest of Awake still runs on it.
        if (Instance == null) //singleton
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }

        else
        {
            Destroy(gameObject);
        }

        // Load runs even on a copy being destroyed, so it reads and fills its own state field
        // while the checks below act on Instance.
        Load("save");

        // One best-wave slot per scene except the first, e.g. 6 scenes give 5 slots; a save made
        // with another scene count is resized here.
        if(Instance.state.bestWaves.Length != SceneManager.sceneCountInBuildSettings - 1) //refresh stage best wave count on load
        {
            int[] localBestWaves = Instance.state.bestWaves;
            Instance.state.bestWaves = new int[SceneManager.sceneCountInBuildSettings - 1];

            for(int i = 0; i < SceneManager.sceneCountInBuildSettings - 1; i++)
            {
                // Existing values are copied by index, so growing keeps old scores with new stages
                // at 0, and shrinking drops the trailing stages.
                if(i < localBestWaves.Length)
                {
                    Instance.state.bestWaves[i] = localBestWaves[i];
                }

                else
                {
                    break;
                }
            }
            Instance.Save("save");
        }
    }

    public void Start()
    {
        StartCoroutine(Unmute());

        // Clears the max-level flag if a save reports it below level 200, so levelling can resume.
        if(Instance.state.maxLevelReached && Instance.state.level < 200)
        {
            Instance.state.maxLevelReached = false;
        }
    }

    /// <summary>
    /// Mutes are lifted a quarter second after start, so clicks and equip sounds are silent for
    /// that first moment.
    /// </summary>
    IEnumerator Unmute()
    {
        yield return new WaitForSeconds(0.25f);
        buttonClickSound.mute = false;
        equipSound.mute = false;
        equipSound2.mute = false;
    }

    public void Update()
    {
        // Only one level is granted per frame, so a large experience gain levels up over several
        // frames.
        if (Instance.state.experience >= Instance.state.xpToNextLevel && !Instance.state.maxLevelReached) //gain level and reset experience if experience is greater than or equal to xpToNextLevel
        {
            Instance.state.experience -= Instance.state.xpToNextLevel;
            Instance.state.upgradePoints++;

            // The cost is computed from the level before it is incremented. Below 100 it grows 5%
            // per level (level 10 gives 500 * 1.05^10, about 814); from 100 on it starts at
            // 65750 and grows 0.1% per level.
            if (Instance.state.level >= 100) //calculate amount of experience needed for next level
            {
                Instance.state.xpToNextLevel = Mathf.RoundToInt(65750 * Mathf.Pow(1.001f, Instance.state.level - 100));
            }

            else
            {
                Instance.state.xpToNextLevel = Mathf.RoundToInt(500 * Mathf.Pow(1.05f, Instance.state.level));
            }

            Instance.state.level++;

            levelUpSound.Play();

            // This is still false at this point because it is only set below, so the animation
            // always plays.
            if (!Instance.state.maxLevelReached)
            {
                // Expects a PlayerHud in the scene whenever a level up happens.
                FindObjectOfType<PlayerHud>().levelAnimator.Play("Level Up Info", -1, 0f);
            }

            // Level 200 is the cap; after this the else branch pins experience at the requirement.
            if (Instance.state.level >= 200)
            {
                Instance.state.maxLevelReached = true;
            }

        }

        else if(Instance.state.maxLevelReached)
        {
            Instance.state.experience = Instance.state.xpToNextLevel;
        }

        // Crystals are clamped to eight digits once per frame.
        if(Instance.state.crystals > 99999999)
        {
            Instance.state.crystals = 99999999;
        }
    }

    public void SaveGameInfo(string file)
    {
        // The whole object is serialized to a single PlayerPrefs string under the given key.
        PlayerPrefs.SetString(file, Helper.Serialize<GameInfo>(gameInfo));
    }

    public void LoadGameInfo(string file)
    {
        if (PlayerPrefs.HasKey(file))
        {
            gameInfo = Helper.Deserialize<GameInfo>(PlayerPrefs.GetString(file));
        }

        else //if file doesn't exist
        {
            // A missing key creates defaults and writes them straight away, so the key exists
            // after the first call.
            gameInfo = new GameInfo();
            SaveGameInfo(file);
        }
    }

    public void Save(string file)
    {
        PlayerPrefs.SetString(file, Helper.Serialize<SaveState>(state));
    }

    public void Load(string file)
    {
        if (PlayerPrefs.HasKey(file))
        {
            state = Helper.Deserialize<SaveState>(PlayerPrefs.GetString(file));
        }

        else //if file doesn't exist
        {
            state = new SaveState();
            Save(file);
        }
    }

    /// <summary>
    /// Ownership flags are bits of one int, so indexes are limited to 0 to 31; index 31 uses the
    /// sign bit.
    /// </summary>
    public bool IsWeaponOwned(int index) //returns true if you have weapons being asked for in save file
    {
        return (state.weaponOwned & (1 << index)) != 0;
    }

    public bool IsTrailOwned(int index) //returns true if you have trails being asked for in save file
    {
        return (state.trailOwned & (1 << index)) != 0;
    }

    public bool IsShipOwned(int index) //returns true if you have ships being asked for in save file
    {
        return (state.shipOwned & (1 << index)) != 0;
    }

    public bool IsAbilityOwned(int index) //returns true if you have abilities being asked for in save file
    {
        return (state.abilityOwned & (1 << index)) != 0;
    }

    public bool IsTowerOwned(int index) //returns true if you have towers being asked for in save file
    {
        return (state.towerOwned & (1 << index)) != 0;
    }

    public bool IsOffensiveSkillUnlocked(int index) //returns true if you have offensive skills/gear upgrades being asked for in save file
    {
        return (state.offensiveSkills & (1 << index)) != 0;
    }

    public bool IsDefensiveSkillUnlocked(int index) //returns true if you have defensive skills/tower upgrades being asked for in save file
    {
        return (state.defensiveSkills & (1 << index)) != 0;
    }

    public void UnlockWeapon(int index) //sets bit in bit flag that represents weapon to true, (unlocks)
    {
        state.weaponOwned = state.weaponOwned | (1 << index);
    }

    public void UnlockTrail(int index) //sets bit in bit flag that represents trail to true, (unlocks)
    {
        state.trailOwned = state.trailOwned | (1 << index);
    }

    public void UnlockShip(int index) //sets bit in bit flag that represents ship to true, (unlocks)
    {
        state.shipOwned = state.shipOwned | (1 << index);
    }

    public void UnlockAbility(int index) //sets bit in bit flag that represents ability to true, (unlocks)
    {
        state.abilityOwned = state.abilityOwned | (1 << index);
    }

    public void UnlockTower(int index) //sets bit in bit flag that represents tower to true, (unlocks)
    {
        state.towerOwned = state.towerOwned | (1 << index);
    }

    public void UnlockDefensiveSkill(int index) //sets bit in bit flag that represents defensive skill to true, (unlocks)
    {
        state.defensiveSkills = state.defensiveSkills | (1 << index);
    }

    /// <summary>
    /// Clears only the given bit and leaves the other skills unchanged.
    /// </summary>
    public void RemoveDefensiveSkill(int index) //sets bit in bit flag that represents defensive skill to false, (lock)
    {
        state.defensiveSkills = state.defensiveSkills & ~(1 << index);
    }

    public void UnlockOffensiveSkill(int index) //sets bit in bit flag that represents offensive skill to true, (unlocks)
    {
        state.offensiveSkills = state.offensiveSkills | (1 << index);
    }

    public void RemoveOffensiveSkill(int index) //sets bit in bit flag that represents offensive skill to false, (lock)
    {
        state.offensiveSkills = state.offensiveSkills & ~(1 << index);
    }

    /// <summary>
    /// Only removes the stored key; the in-memory state stays as it is until Load runs again.
    /// </summary>
    public void ResetSave() //clears save file
    {
        PlayerPrefs.DeleteKey("save");
    }
}

public class SaveState
{
    public int crystals = 0;
    public int level = 0;
    public int experience = 0;
    public int playerInstance = 0;
    public bool maxLevelReached = false;
    public int xpToNextLevel = 500;
    /// <summary>
    /// Sized from the build's scene count when the object is created; Awake resizes it if a stored
    /// array length differs.
    /// </summary>
    public int[] bestWaves = new int[SceneManager.sceneCountInBuildSettings - 1];
    public int xpEarned = 0;
    public int currentKillStreak = 0;
    public int xpMultiplier = 0;
    public int averageDps = 0;
    public int upgradePoints = 0;
    public int spentUpgradePoints = 0;
    public int pointsInHealth = 0;
    public int pointsInDamage = 0;
    public int pointsInSpeed = 0;
    public int pointsInFireRate = 0;
    public float enemyDifficultyMult = 1f;
    public float playerHealth = 100f;
    public float damageMult = 1f;
    public float speedMult = 1f;
    public float fireRateMult = 1f;
    public int defensiveSkills = 0;
    public int offensiveSkills = 0;
    public int trailOwned = 0;
    public int equipedTrailIndex = 0;
    public int shipOwned = 0;
    public int equipedShipIndex = 0;
    public int abilityOwned = 0;
    public int equipedAbilityIndex = 0;
    public int towerOwned = 0;
    public int equipedTowerIndex = 0;
    public int weaponOwned = 0;
    public int equipedWeaponFirstIndex = 0;
    /// <summary>
    /// 999 marks an empty weapon slot.
    /// </summary>
    public int equipedWeaponSecondIndex = 999; //invalid starting value
    public int equipedWeaponThirdIndex = 999; //invalid starting value
    public int controlMode = 0;
    public bool highQuality = true;
    public bool highFps = true;
    public bool hintsOn = true;
    public int gamesBeforeAd = 0;
}
