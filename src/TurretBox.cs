/*
 * A build spot that the player pays to fill with a turret and then to upgrade through the entries
 * of levels. Start prices the first purchase. Update enables the select button when the player can
 * afford it, and tells TurretManager when the player is within buyRange. TurretManager.Buy calls
 * BuildTurret. The first call spawns the turret and applies levels[0], and each later call goes to
 * UpgradeTurret. Throughout, cost holds the price of the next step, and turretLevel holds the
 * index of the stats currently on the turret.
 */
using UnityEngine.UI;
using UnityEngine;

public class TurretBox : MonoBehaviour
{
    [Header("Tutorial Settings")]
    public bool isTutorialLevel;
    [Header("Turret Settings")]
    public GameObject turretPrefab;
	public string turretName;
	/// <summary>
	/// Index 0 is applied by the first build and each later index by one upgrade, so the cost of
	/// entry n is the price of reaching it.
	/// </summary>
	public TurretLevels[] levels;
	[System.Serializable]
	public class TurretLevels
	{
		public int cost;

		public int newDamage;
		public float newFireRate;
		public int newLookSpeed;
		public float newRange;
		public Sprite newSprite;
	}
	[Header("Unity Setup")]
	public Button selectButton;

	public float buyRange;

	public GameObject buildEffect;

	[HideInInspector]
	public int cost;

	/// <summary>
	/// Set once the last entry is applied. It stops Update from enabling the button and stops
	/// TurretManager from picking this spot.
	/// </summary>
	public bool maxLevelReached;

	Turret turret;

	[HideInInspector]
	public int turretLevel = 0;

	[HideInInspector]
	public string turretLevelText = "$";

	bool turretBuilt;

	PlayerController player;

	TurretManager turretManager;


	void Start()
    {
        //Calculation for if the player earns the skill that makes all upgrades cheaper
        if (SaveManager.Instance.IsDefensiveSkillUnlocked(3) == true)
        {
            cost = Mathf.RoundToInt(levels[0].cost * 0.8f);
        }
        else
        {
            cost = levels[0].cost;
        }
        turretManager = FindObjectOfType<TurretManager>();
		player = FindObjectOfType<PlayerController> ();
	}

	// Update is called once per frame
	public void Update () 
	{
		if (player != null) 
		{
			if (player.gold >= cost && turretLevel < levels.Length && maxLevelReached == false) 
			{
				// Only ever sets the flag to true. TurretManager clears it each time it reads it,
				// so a spot must report again every frame to keep the panel open.
				if ((player.transform.position - transform.position).magnitude < buyRange) {
					turretManager.turretInRange = true;
				}
				selectButton.interactable = true;
			} 
			else 
			{
				selectButton.interactable = false;
			}
		}
	}

	public void BuildTurret()
	{
        //Logs an ongoing quest for future completion if it's a tutorial level
        if (isTutorialLevel == true)
        {
            // TutorialManager waits for this count to rise above zero before moving on.
            FindObjectOfType<TutorialManager>().turretCount += 1;
        }

		Instantiate (buildEffect, transform.position + new Vector3 (0, 0, -0.5f), Quaternion.identity);

		if (turretBuilt == false) 
		{
			turretBuilt = true;
			// For the first build the next price comes from levels[1]. If levels has a single
			// entry, building also reaches the maximum.
			if (turretLevel < levels.Length - 1) 
			{
                if (SaveManager.Instance.IsDefensiveSkillUnlocked(3) == true)
                {
                    cost = Mathf.RoundToInt(levels[turretLevel + 1].cost * 0.8f);
                }
                else
                {
                    cost = levels[turretLevel + 1].cost;
                }
			} 
			else 
			{
				maxLevelReached = true;
			}
			turretName = "Upgrade";
			// Labels use level numbers counted from 1, so turretLevel + 2 names the level the next
			// upgrade reaches; with turretLevel 0 this gives "Lv2".
			turretLevelText = "Lv" + (turretLevel + 2).ToString();
			GameObject newTurret = Instantiate (turretPrefab, transform.position, Quaternion.identity);
			turret = newTurret.GetComponent<Turret>();
			turretLevelText = "Lv" + (turretLevel + 2).ToString ();
			turret.lookSpeed = levels [turretLevel].newLookSpeed;
            // Each skill scales one stat of the applied entry: skill 8 raises damage by 25% with
            // rounding (20 becomes 25), and skill 6 raises fire rate by 25%.
            if (SaveManager.Instance.IsDefensiveSkillUnlocked(8) == true)
            {
                turret.damage = Mathf.RoundToInt(levels[turretLevel].newDamage * 1.25f);
            }
            else
            {
                turret.damage = levels[turretLevel].newDamage;
            }
            if (SaveManager.Instance.IsDefensiveSkillUnlocked(6) == true)
            {
                turret.fireRate = levels[turretLevel].newFireRate * 1.25f;
            }
            else
            {
                turret.fireRate = levels[turretLevel].newFireRate;
            }
            // Skill 5 takes precedence over skill 2, so the two range bonuses never stack:
            // newRange 4 gives 6 with skill 5, and 4.8 with only skill 2.
            if (SaveManager.Instance.IsDefensiveSkillUnlocked(5) == true)
            {
                turret.range = levels[turretLevel].newRange * 1.5f;
            }
            else
            {
                if (SaveManager.Instance.IsDefensiveSkillUnlocked(2) == true)
                {
                    turret.range = levels[turretLevel].newRange * 1.2f;
                }
                else
                {
                    turret.range = levels[turretLevel].newRange;
                }
            }
			// The sprite is set on the first SpriteRenderer found on the spawned turret or its
			// children.
			turret.GetComponentInChildren<SpriteRenderer> ().sprite = levels [turretLevel].newSprite;
		} 
		else 
		{
			UpgradeTurret ();
		}
	}

	public void UpgradeTurret()
	{
		// Incrementing first means the new price reads one entry ahead. With three levels, the
		// first upgrade applies levels[1], prices levels[2] and shows "Lv3". The second applies
		// levels[2], and since 2 is not below 2 it marks the maximum and shows "LvMAX".
		turretLevel += 1;
		if (turretLevel < levels.Length - 1) 
		{
			if (SaveManager.Instance.IsDefensiveSkillUnlocked(3) == true)
            {
                cost = Mathf.RoundToInt(levels[turretLevel + 1].cost * 0.8f);
            }
            else
            {
                cost = levels[turretLevel + 1].cost;
            }
			turretLevelText = "Lv" + (turretLevel + 2).ToString ();
		}
		else 
		{
			maxLevelReached = true;
			turretLevelText = "LvMAX";
		}
		// Uses the turret stored by BuildTurret, so this must only run after a build; the stat
		// scaling repeats the rules BuildTurret uses.
		turret.lookSpeed = levels [turretLevel].newLookSpeed;
        if (SaveManager.Instance.IsDefensiveSkillUnlocked(8) == true)
        {
            turret.damage = Mathf.RoundToInt(levels[turretLevel].newDamage * 1.25f);
        }
        else
        {
            turret.damage = levels[turretLevel].newDamage;
        }
        if (SaveManager.Instance.IsDefensiveSkillUnlocked(6) == true)
        {
            turret.fireRate = levels[turretLevel].newFireRate * 1.25f;
        }
        else
        {
            turret.fireRate = levels[turretLevel].newFireRate;
        }
        if (SaveManager.Instance.IsDefensiveSkillUnlocked(5) == true)
        {
            turret.range = levels[turretLevel].newRange * 1.5f;
        }
        else
        {
            if (SaveManager.Instance.IsDefensiveSkillUnlocked(2) == true)
            {
                turret.range = levels[turretLevel].newRange * 1.2f;
            }
            else
            {
                turret.range = levels[turretLevel].newRange;
            }
        }
        turret.GetComponentInChildren<SpriteRenderer>().sprite = levels[turretLevel].newSprite;
	}
}
