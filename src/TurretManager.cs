/*
 * Spawns the level's build spots and drives one shared purchase panel for them. Start replaces
 * each placeholder with an instance of the current tower prefab: the first tower in the tutorial,
 * the equipped one elsewhere. While any spot reports the player within its buyRange, Update picks
 * the nearest affordable spot that is not at maximum, moves the selection sprite and canvas onto
 * it, and fills the panel through SelectTurret. Otherwise it hides them. Buy takes the gold and
 * hands off to that spot's BuildTurret.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;

public class TurretManager : MonoBehaviour
{
	[Header("Tutorial")]
	public bool isTutorial;

	[Header("Unity Setup")]
	public TurretBox[] turretBoxes;

	public GameObject selectSprite, turretCanvas;

	public Transform turretRangeMarker;

	public Text info, cost, buttonText;

	[HideInInspector]
	public TurretBox closestBox;

	[HideInInspector]
	public bool turretInRange;

	/// <summary>
	/// Holds the spawned spots that every lookup uses, since the placeholders in turretBoxes are
	/// destroyed during Start.
	/// </summary>
	public List<TurretBox> turretBoxList = new List<TurretBox>();

	PlayerController player;

	[HideInInspector]
	public TurretBox currentTurretBox;

	void Start ()
	{
        player = FindObjectOfType<PlayerController>();

		//Sets the currentTower that will be spawned by each turretbox
        //The tutorial level always has the default tower, every other level the equipped tower
        if (isTutorial == false)
        {
            // The chosen prefab must carry a TurretBox, because the spawned copy is read with
            // GetComponent below.
            SaveManager.Instance.currentTower = SaveManager.Instance.towers[SaveManager.Instance.state.equipedTowerIndex];
        }
        else
        {
            SaveManager.Instance.currentTower = SaveManager.Instance.towers[0];
        }

		//Cycles through each turretbox, spawns in the tower and then deletes the turretbox afterwards
		for (int i = 0; i < turretBoxes.Length; i++) 
		{
			GameObject newBox = Instantiate (SaveManager.Instance.currentTower, turretBoxes [i].transform.position, Quaternion.identity);
			if (isTutorial == true)
			{
				newBox.GetComponent<TurretBox>().isTutorialLevel = true;
			}
			turretBoxList.Add (newBox.GetComponent<TurretBox>());
			// Only the placeholder's position is needed, so it is removed once the real spot is in
			// place.
			Destroy (turretBoxes[i].gameObject);
		}
	}

	// Update is called once per frame
	void Update () 
	{
		// The flag reflects the spots' Update calls. Because GetClosestTurret clears it, it stays
		// true only while some spot keeps setting it.
		if (turretInRange == true) 
		{
			GetClosestTurret();
		} 
		else 
		{
			selectSprite.SetActive (false);
			Cancel ();
		}
	}

	public void GetClosestTurret()
	{
		turretInRange = false;
		float minDistance = Mathf.Infinity;
		if (player != null) {
			Vector3 currentPos = player.transform.position;
			foreach (TurretBox box in turretBoxList) 
			{
				float dist = Vector3.Distance(box.transform.position, currentPos);
				// Distance is compared over every listed spot, not only those in buy range. For
				// example, if the nearer of two spots at 3 and 5 units costs 200 and the player
				// has 150 gold, the farther one is picked.
				if (box.maxLevelReached == false && dist < minDistance && box.cost <= player.gold) 
				{
					closestBox = box;
					minDistance = dist;
				}
			}
			// closestBox keeps its last value; if no crate has qualified yet there is none to show.
			if (closestBox == null)
			{
				return;
			}
			selectSprite.SetActive (true);
			selectSprite.transform.position = closestBox.transform.position;
			turretCanvas.transform.position = closestBox.transform.position;
            if (closestBox.cost <= player.gold)
            {
                //Automatically selects the next tower upgrade to upgrade if there's enough money, still in range
                SelectTurret(closestBox);
            }
		}	
	}

	public void SelectTurret(TurretBox selectedBox)
	{
		currentTurretBox = selectedBox;
		cost.text = currentTurretBox.cost.ToString();
		info.text = currentTurretBox.turretName;
		buttonText.text = currentTurretBox.turretLevelText;
        if (SaveManager.Instance.IsDefensiveSkillUnlocked(5) == true)
        {
            // The marker scale is the next entry's newRange × 1.65 times the same skill multiplier
            // that TurretBox uses for range. With newRange 2 and skill 5 this gives 2 × 1.65 × 1.5
            // = 4.95.
            turretRangeMarker.localScale = new Vector3(currentTurretBox.levels[currentTurretBox.turretLevel + 1].newRange * 1.65f * 1.5f, currentTurretBox.levels[currentTurretBox.turretLevel + 1].newRange * 1.65f * 1.5f, 1f);
        }
        else
        {
            if (SaveManager.Instance.IsDefensiveSkillUnlocked(2) == true)
            {
                turretRangeMarker.localScale = new Vector3(currentTurretBox.levels[currentTurretBox.turretLevel + 1].newRange * 1.65f * 1.2f, currentTurretBox.levels[currentTurretBox.turretLevel + 1].newRange * 1.65f * 1.2f, 1f);
            }
            else
            {
                turretRangeMarker.localScale = new Vector3(currentTurretBox.levels[currentTurretBox.turretLevel + 1].newRange * 1.65f, currentTurretBox.levels[currentTurretBox.turretLevel + 1].newRange * 1.65f, 1f);
            }
        }
		turretCanvas.SetActive (true);
	}

	public void Buy()
	{
		// Gold is taken before BuildTurret recomputes cost, so the player pays the price that was
		// shown.
		player.gold -= currentTurretBox.cost;
		currentTurretBox.BuildTurret ();
		// Clearing the selection makes the next Update choose again from the updated prices and
		// levels.
		currentTurretBox = null;
		turretCanvas.SetActive (false);
	}
		
	public void Cancel ()
	{
		// Called every frame while no spot is in range, so the panel stays hidden.
		currentTurretBox = null;
		turretCanvas.SetActive (false);
	}
}
