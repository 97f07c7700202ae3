/*
 * Grants an enemy's rewards when Drop is called. Each enabled reward rolls its own percent chance.
 * Crystals spawn as scattered pickups, while XP, gold and power go straight to the save state or
 * the player. The XP gained is shown in a spawned text label. Start raises gold with a defensive
 * skill and caches the AbilityManager that gates power gain.
 */
using UnityEngine;
using UnityEngine.UI;
public class EnemyDrop : MonoBehaviour
{
    [Header("Tutorial")]
    public bool isTutorialDropper;
    public bool fixedPowerDrop;

    [Header("Drop Prefabs")]
    public GameObject crystal;
    public GameObject bigXpOrb;
    public GameObject smallXpOrb;
    public GameObject goldDrop;
    //POWER DROP != prefab, IS POWER/CHARGE INCREASE FOR ABILITY

    public Text xpText;

    AbilityManager abilityManager;

    [Header("Crystals")]
    public bool crystals;
    //crystals are rare
    public int maxCrystalCount = 2;
    [Range(0f, 100f)]
    public float percentChanceForCrystals = 5f;

    [Header("XP")]
    public bool XP = true;
    public int XPCount = 4;
    [Range(0f, 100f)]
    [HideInInspector]
    public float percentChanceForSmallXP = 100f;
    int xpEarned = 0;

    [Header("Gold")]
    public bool gold = true;
    public int goldCount = 3;
    [Range(0f, 100f)]
    public float percentChangeForGold = 100f;

    [Header("Power Charge")]
    public bool powerCharge = true;
    public int maxPowerCount = 2;
    [Range(0f, 100f)]
    public float percentChangeForPower = 100f;

    private void Start()
    {

        if (SaveManager.Instance.IsDefensiveSkillUnlocked(9) && !isTutorialDropper)
        {
            // Skill 9 adds 25%, rounded to the nearest integer: 3 gold becomes 4.
            goldCount = Mathf.RoundToInt(goldCount * 1.25f);
        }
        abilityManager = FindObjectOfType<AbilityManager>();
    }

    public void Drop()
    {
        // Nothing is dropped when no player exists.
        var player = FindObjectOfType<PlayerController>();
        //dont crash game!!!
        if (player != null)
        {
            if (crystals)
            {
                // Rolls 0 to 0.99 against the percent taken as a fraction: 5 passes on rolls up to
                // 0.05, and 100 always passes.
                float randCrystal = Random.Range(0f, 0.99f);
                if (randCrystal <= 0.01 * percentChanceForCrystals)
                {
                    // Integer Random.Range excludes the top value, so this yields 1 to
                    // maxCrystalCount.
                    int crystalCount = Random.Range(1, maxCrystalCount + 1);
                    for (int i = 0; i < crystalCount; i++)
                    {
                        var drop = Instantiate(crystal, transform.position + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(-0.2f, 0.2f), 0), Quaternion.identity);
                        drop.transform.Rotate(0, 0, Random.Range(0f, 360f));
                    }
                }
            }
            if (XP)
            {
                float randXp = Random.Range(0f, 0.99f);

                if (randXp <= 0.01 * percentChanceForSmallXP)
                {
                    // Saved experience gets XPCount times the difficulty and XP multipliers, and
                    // the xpEarned totals get five times that: XPCount 4 with both multipliers at
                    // 1 gives 4 and 20.
                    SaveManager.Instance.state.experience += Mathf.RoundToInt(XPCount * (SaveManager.Instance.state.enemyDifficultyMult * SaveManager.Instance.state.xpMultiplier));
                    SaveManager.Instance.state.xpEarned += Mathf.RoundToInt(XPCount * (SaveManager.Instance.state.enemyDifficultyMult * SaveManager.Instance.state.xpMultiplier * 5));
                    // This field is never reset, so the label shows the total from every Drop call
                    // on this object.
                    xpEarned += Mathf.RoundToInt(XPCount * (SaveManager.Instance.state.enemyDifficultyMult * SaveManager.Instance.state.xpMultiplier * 5));
                    FindObjectOfType<PlayerHud>().xpAnimator.Play("XP Bar Glow", -1, 0f);
                }
                
            }
            if (gold)
            {
                float randGold = Random.Range(0f, 0.99f);
                if (randGold <= 0.01 * percentChangeForGold)
                {
                    // Adds gold one unit at a time and replays the HUD glow for each unit.
                    for (int i = 0; i < goldCount; i++)
                    {
                        player.gold += 1;
                        FindObjectOfType<PlayerHud>().goldAnimator.Play("Gold Pickup Glow", -1, 0f);
                    }
                }
            }
            if (powerCharge)
            {
                float randPower = Random.Range(0f, 0.99f);

                if (randPower <= 0.01 * percentChangeForPower)
                {
                    int powerGain;
                    if (!fixedPowerDrop)
                    {
                        // A random pick of 1 to maxPowerCount; fixedPowerDrop always gives the
                        // maximum.
                        powerGain = Random.Range(1, maxPowerCount + 1);
                    }
                    else
                    {
                        powerGain = maxPowerCount;
                    }
                    // Offensive skill 4 lets power build up while an ability is active; without
                    // it, no power is gained during one. Skill 0 multiplies the gain by 1.25 and
                    // rounds up: 2 becomes 3.
                    if (SaveManager.Instance.IsOffensiveSkillUnlocked(4))
                    {
                        if (SaveManager.Instance.IsOffensiveSkillUnlocked(0))
                        {
                            powerGain = Mathf.CeilToInt(powerGain * 1.25f);
                        }
                        player.power += powerGain;
                    } else if(!abilityManager.abilityActive)
                    {
                        if (SaveManager.Instance.IsOffensiveSkillUnlocked(0))
                        {
                            powerGain = Mathf.CeilToInt(powerGain * 1.25f);
                        }
                        player.power += powerGain;
                    }
                }
            }
            // The label appears even when the XP roll fails.
            Text xpLabel = Instantiate(xpText, transform.position, Quaternion.identity);
            xpLabel.text = "+" + xpEarned.ToString() + "xp";
        }
    }
}
