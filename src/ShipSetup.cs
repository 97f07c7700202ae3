/*
 * Edits the saved loadout and upgrade allocation in SaveManager.Instance.state and mirrors it on
 * screen. Upgrade points move between the pool and four stats: health plus the damage, speed and
 * fire-rate multipliers. UpdateText refreshes every label after each change. The three menu
 * toggles record a value on open and, on close, ask SelectedWeaponsPanel to refresh only when that
 * value changed. CycleShip and CycleTrail step to the next owned cosmetic with wraparound, and
 * UpdateSkillStates decides which skill buttons can be pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipSetup : MonoBehaviour
{
    [Header("Upgrade Settings")]
    public float healthIncrease;
    public float damageMultIncrease, speedMultIncrease;
    public float fireRateMultIncrease;

    [Header("Sprite Arrays")]
    public Sprite[] shipSprites;
    public Sprite[] trailSprites;

    [Header("Button Images")]
    public Image buttonShip;
    public Image buttonTrail;

    [Header("Animators")]
    public Animator upgradeMenuAnimator;
    public Animator abilityMenuAnimator, towerMenuAnimator;

    [Header("Menus")]
    public GameObject upgradeMenu;
    public GameObject abilityMenu, towerMenu;

    [Header("Upgrade Menu References")]
    public Text currentAvailabelUpgradePoints;
    public Text healthAmount, damageMult, speedMult, fireRateMult;
    public Text pInvestedInHealth, pInvestedInDamage, pInvestedInSpeed, pInvestedInFireRate;
    public bool applyUpgradePointHold, removeUpgradePointHold;

    [Header("Others")]
    public Text middlePanelName;
    public Text trailLength;
    public UnityEngine.UI.GraphicRaycaster upgradePanelGR, abilityPanelGR, towerPanelGR;
    public SkillButton[] skillButtons;


    /// <summary>
    /// upgradesActive starts true, so the first WindowSwap switches to the ability panel.
    /// </summary>
    private bool upgradesActive = true, eventStarted, applyingPoints, removingPoints, startedApplying, startedRemoving;
    private string currentType;

    // Menu variables
    private bool upgradeMenuActive;
    /// <summary>
    /// Damage multiplier times fire-rate multiplier, recorded when the upgrade menu opens and
    /// compared on close.
    /// </summary>
    private float previousDpsMultiplier;
    private bool abilityMenuActive;
    private int previousEquippedAbility;

    private bool towerMenuActive;
    private int previousEquippedTower;

    public void Start()
    {
        UpdateText();
        buttonShip.sprite = shipSprites[SaveManager.Instance.state.equipedShipIndex];
        buttonTrail.sprite = trailSprites[SaveManager.Instance.state.equipedTrailIndex];
    }

    public void UpgradeMenuToggle()
    {
        if(!upgradeMenuActive)
        {
            // For example, damageMult 1.2 and fireRateMult 1.1 record 1.32.
            previousDpsMultiplier = SaveManager.Instance.state.damageMult * SaveManager.Instance.state.fireRateMult;
            upgradeMenuAnimator.SetBool("active", true);
            upgradeMenuActive = true;
            // The panel is flagged while the menu is open, and the flag is cleared on close.
            FindObjectOfType<SelectedWeaponsPanel>().inUpgradeMenu = true;
        }
        else
        {
            // The two comparisons amount to "the product changed". Closing with 1.1 × 1.2 after
            // opening with 1.2 × 1.1 gives the same product, so UpdateDps is skipped even though
            // both stats moved.
            if(SaveManager.Instance.state.damageMult * SaveManager.Instance.state.fireRateMult - previousDpsMultiplier > 0 || SaveManager.Instance.state.damageMult * SaveManager.Instance.state.fireRateMult - previousDpsMultiplier < 0)
            {
                FindObjectOfType<SelectedWeaponsPanel>().UpdateDps();
            }
            upgradeMenuAnimator.SetBool("active", false);
            upgradeMenuActive = false;
            FindObjectOfType<SelectedWeaponsPanel>().inUpgradeMenu = false;
        }
    }

    public void AbilityMenuToggle()
    {
        if(!abilityMenuActive)
        {
            // Same open and close pattern as the upgrade menu, but it compares the equipped
            // ability index; TowerMenuToggle does the same with the tower index.
            previousEquippedAbility = SaveManager.Instance.state.equipedAbilityIndex;
            abilityMenuAnimator.SetBool("active", true);
            abilityMenuActive = true;
        }
        else
        {
            if(previousEquippedAbility != SaveManager.Instance.state.equipedAbilityIndex)
            {
                FindObjectOfType<SelectedWeaponsPanel>().UpdateAbility(); 
            }
            abilityMenuAnimator.SetBool("active", false);
            abilityMenuActive = false;
        }
    }

    public void TowerMenuToggle()
    {
        if(!towerMenuActive)
        {
            previousEquippedTower = SaveManager.Instance.state.equipedTowerIndex;
            towerMenuAnimator.SetBool("active", true);
            towerMenuActive = true;
        }
        else
        {
            if(previousEquippedTower != SaveManager.Instance.state.equipedTowerIndex)
            {
                FindObjectOfType<SelectedWeaponsPanel>().UpdateTower();
            }
            towerMenuAnimator.SetBool("active", false);
            towerMenuActive = false;
        }
    }

    public void CycleShip() // Go through active sprites than can be equipped untill a valid one is found
    {
        // Tries up to Length candidates after the current index and wraps by subtracting Length.
        // With 4 ships and index 2 it tries 3, then 4→0, 5→1 and 6→2. The last candidate is the
        // current ship, so the index stays put if no other ship is owned. If none is owned,
        // nothing changes.
        for (int i = 0; i < shipSprites.Length; i++)
        {
            int nextIndex = SaveManager.Instance.state.equipedShipIndex + i + 1;

            if (nextIndex > shipSprites.Length - 1)
            {
                if (SaveManager.Instance.IsShipOwned(nextIndex - shipSprites.Length))
                {
                    SaveManager.Instance.state.equipedShipIndex = nextIndex - shipSprites.Length;
                    buttonShip.sprite = shipSprites[SaveManager.Instance.state.equipedShipIndex];
                    break;
                }
            }
            else
            {
                if (SaveManager.Instance.IsShipOwned(nextIndex))
                {
                    SaveManager.Instance.state.equipedShipIndex = nextIndex;
                    buttonShip.sprite = shipSprites[SaveManager.Instance.state.equipedShipIndex];
                    break;
                }
            }
        }
    }

    public void CycleTrail() // Go through active sprites than can be equipped untill a valid one is found
    {
        // Same wraparound search over trails, after which the trail-length label is refreshed from
        // trailLengths at the equipped index.
        for (int i = 0; i < trailSprites.Length; i++)
        {
            int nextIndex = SaveManager.Instance.state.equipedTrailIndex + i + 1;

            if (nextIndex > trailSprites.Length - 1)
            {
                if (SaveManager.Instance.IsTrailOwned(nextIndex - trailSprites.Length))
                {
                    SaveManager.Instance.state.equipedTrailIndex = nextIndex - trailSprites.Length;
                    buttonTrail.sprite = trailSprites[SaveManager.Instance.state.equipedTrailIndex];
                    break;
                }
            }
            else
            {
                if (SaveManager.Instance.IsTrailOwned(nextIndex))
                {
                    SaveManager.Instance.state.equipedTrailIndex = nextIndex;
                    buttonTrail.sprite = trailSprites[SaveManager.Instance.state.equipedTrailIndex];
                    break;
                }
            }
        }
        trailLength.text = "拖尾长度 " + SaveManager.Instance.trailLengths[SaveManager.Instance.state.equipedTrailIndex];
    }


    /// <summary>
    /// Called after every point change and after a reset, so the labels always show the saved
    /// values.
    /// </summary>
    public void UpdateText()
    {
        trailLength.text = "拖尾长度 " + SaveManager.Instance.trailLengths[SaveManager.Instance.state.equipedTrailIndex];
        currentAvailabelUpgradePoints.text = "升级点 : " + SaveManager.Instance.state.upgradePoints.ToString();
        healthAmount.text = SaveManager.Instance.state.playerHealth.ToString();
        damageMult.text = "x" + SaveManager.Instance.state.damageMult.ToString();
        speedMult.text = "x" + SaveManager.Instance.state.speedMult.ToString();
        fireRateMult.text = "x" + SaveManager.Instance.state.fireRateMult.ToString();
        pInvestedInHealth.text = "x" + SaveManager.Instance.state.pointsInHealth.ToString();
        pInvestedInDamage.text = "x" + SaveManager.Instance.state.pointsInDamage.ToString();
        pInvestedInSpeed.text = "x" + SaveManager.Instance.state.pointsInSpeed.ToString();
        pInvestedInFireRate.text = "x" + SaveManager.Instance.state.pointsInFireRate.ToString();
    }



    public void ApplyUpgradePoint(string type)
    {
        // With an empty pool nothing happens, not even a label refresh.
        if (SaveManager.Instance.state.upgradePoints > 0)
        {
            if (type == "Health")
            {
                // Each stat caps at 100 points; at the cap the call spends nothing but still
                // refreshes the labels.
                if (SaveManager.Instance.state.pointsInHealth < 100)
                {
                    SaveManager.Instance.state.upgradePoints--;
                    SaveManager.Instance.state.spentUpgradePoints++;
                    SaveManager.Instance.state.pointsInHealth++;
                    SaveManager.Instance.state.playerHealth += healthIncrease;
                }
            }
            else if (type == "Damage")
            {
                if (SaveManager.Instance.state.pointsInDamage < 100)
                {
                    SaveManager.Instance.state.upgradePoints--;
                    SaveManager.Instance.state.spentUpgradePoints++;
                    SaveManager.Instance.state.pointsInDamage++;
                    // Rounding to two decimals keeps the multiplier on hundredths: 1.10 + 0.05
                    // becomes Round(115)/100 = 1.15, so float error does not build up over many
                    // steps.
                    SaveManager.Instance.state.damageMult = Mathf.Round((SaveManager.Instance.state.damageMult + damageMultIncrease) * 100f) / 100f;
                }
            }
            else if (type == "Speed")
            {
                if (SaveManager.Instance.state.pointsInSpeed < 100)
                {
                    SaveManager.Instance.state.upgradePoints--;
                    SaveManager.Instance.state.spentUpgradePoints++;
                    SaveManager.Instance.state.pointsInSpeed++;
                    SaveManager.Instance.state.speedMult = Mathf.Round((SaveManager.Instance.state.speedMult + speedMultIncrease) * 100f) / 100f;
                }
            }
            else if (type == "Fire Rate")
            {
                if (SaveManager.Instance.state.pointsInFireRate < 100)
                {
                    SaveManager.Instance.state.upgradePoints--;
                    SaveManager.Instance.state.spentUpgradePoints++;
                    SaveManager.Instance.state.pointsInFireRate++;
                    SaveManager.Instance.state.fireRateMult = Mathf.Round((SaveManager.Instance.state.fireRateMult + fireRateMultIncrease) * 100f) / 100f;
                }
            }
            else
            {
                // An unknown type logs an error and spends nothing; UpdateText still runs.
                Debug.LogError("No type " + type + " found in upgrades!");
            }
            UpdateText();
        }

    }

    public void RemoveUpgradePoint(string type)
    {
        // Each branch needs at least one point invested in that stat. Otherwise, or for an unknown
        // type, nothing changes but the labels are refreshed. A refund returns the point to the
        // pool and reverses the stat by one step.
        if (type == "Health" && SaveManager.Instance.state.pointsInHealth > 0)
        {
            SaveManager.Instance.state.upgradePoints++;
            SaveManager.Instance.state.spentUpgradePoints--;
            SaveManager.Instance.state.pointsInHealth--;
            SaveManager.Instance.state.playerHealth -= healthIncrease;
        }
        else if (type == "Damage" && SaveManager.Instance.state.pointsInDamage > 0)
        {
            SaveManager.Instance.state.upgradePoints++;
            SaveManager.Instance.state.spentUpgradePoints--;
            SaveManager.Instance.state.pointsInDamage--;
            // Subtracting the step and rounding again returns the value from before the matching
            // apply, e.g. 1.15 − 0.05 gives 1.10.
            SaveManager.Instance.state.damageMult = Mathf.Round((SaveManager.Instance.state.damageMult - damageMultIncrease) * 100f) / 100f;
        }
        else if (type == "Speed" && SaveManager.Instance.state.pointsInSpeed > 0)
        {
            SaveManager.Instance.state.upgradePoints++;
            SaveManager.Instance.state.spentUpgradePoints--;
            SaveManager.Instance.state.pointsInSpeed--;
            SaveManager.Instance.state.speedMult = Mathf.Round((SaveManager.Instance.state.speedMult - speedMultIncrease) * 100f) / 100f;
        }
        else if (type == "Fire Rate" && SaveManager.Instance.state.pointsInFireRate > 0)
        {
            SaveManager.Instance.state.upgradePoints++;
            SaveManager.Instance.state.spentUpgradePoints--;
            SaveManager.Instance.state.pointsInFireRate--;
            SaveManager.Instance.state.fireRateMult = Mathf.Round((SaveManager.Instance.state.fireRateMult - fireRateMultIncrease) * 100f) / 100f;
        }
        UpdateText();
    }

    public void ResetUpgrades()
    {
        for (int i = 0; i < skillButtons.Length; i++)
        {
            skillButtons[i].ClearSkill();
        }

        // The pool is rebuilt from the level alone: level 7 gives 7 points, however many were
        // spent before. Stats go back to health 100 and multipliers 1.
        SaveManager.Instance.state.upgradePoints = SaveManager.Instance.state.level;
        SaveManager.Instance.state.spentUpgradePoints = 0;
        SaveManager.Instance.state.pointsInHealth = 0;
        SaveManager.Instance.state.pointsInDamage = 0;
        SaveManager.Instance.state.pointsInSpeed = 0;
        SaveManager.Instance.state.pointsInFireRate = 0;
        SaveManager.Instance.state.playerHealth = 100;
        SaveManager.Instance.state.damageMult = 1;
        SaveManager.Instance.state.speedMult = 1;
        SaveManager.Instance.state.fireRateMult = 1;
        UpdateText();
    }

    public void UpdateSkillStates()
    {
        // The first pass disables every button so the second pass only has to enable. Because the
        // second pass never disables, a child enabled by an earlier parent stays enabled.
        for (int i = 0; i < skillButtons.Length; i++)
        {
            skillButtons[i].button.interactable = false;
        }

        for (int i = 0; i < skillButtons.Length; i++)
        {
            // A non-starter skill becomes pressable, and unlocks its children, only once
            // purchased. A starter is always pressable and unlocks its children once purchased. A
            // button therefore ends up pressable if it is a starter, a purchased skill, or a child
            // of a purchased skill.
            if (!skillButtons[i].starterSkill)
            {
                if (skillButtons[i].purchased)
                {
                    skillButtons[i].button.interactable = true;
                    for (int j = 0; j < skillButtons[i].children.Length; j++)
                    {
                        skillButtons[i].children[j].button.interactable = true;
                    }
                }
            }
            else
            {
                skillButtons[i].button.interactable = true;
                if (skillButtons[i].purchased)
                {
                    for (int j = 0; j < skillButtons[i].children.Length; j++)
                    {
                        skillButtons[i].children[j].button.interactable = true;
                    }
                }
            }
        }
    }

    public void WindowSwap()
    {
        // Switches the raycaster, animator flag and CanvasGroup interactable together, so only the
        // shown panel receives input.
        if (upgradesActive)
        {
            upgradesActive = false;
            middlePanelName.text = "Abilities";
            upgradePanelGR.enabled = false;
            abilityPanelGR.enabled = true;
            upgradeMenuAnimator.SetBool("active", false);
            abilityMenuAnimator.SetBool("active", true);
            upgradeMenuAnimator.gameObject.GetComponent<CanvasGroup>().interactable = false;
            abilityMenuAnimator.gameObject.GetComponent<CanvasGroup>().interactable = true;
        }
        else
        {
            upgradesActive = true;
            middlePanelName.text = "Upgrades";
            upgradePanelGR.enabled = true;
            abilityPanelGR.enabled = false;
            upgradeMenuAnimator.SetBool("active", true);
            abilityMenuAnimator.SetBool("active", false);
            upgradeMenuAnimator.gameObject.GetComponent<CanvasGroup>().interactable = true;
            abilityMenuAnimator.gameObject.GetComponent<CanvasGroup>().interactable = false;
        }
    }

    public void ChooseSpecial(int index)
    {
        // An unowned index is ignored and the equipped ability stays as it was; ChooseTower
        // applies the same rule to towers.
        if (SaveManager.Instance.IsAbilityOwned(index))
        {
            SaveManager.Instance.state.equipedAbilityIndex = index;
        }
    }

    public void ChooseTower(int index)
    {
        if (SaveManager.Instance.IsTowerOwned(index))
        {
            SaveManager.Instance.state.equipedTowerIndex = index;
        }
    }
}
