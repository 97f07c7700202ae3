using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel that shows one tower level at a time and wraps around when stepping past either end.
/// </summary>
public class SelectedTowerInfo : MonoBehaviour
{
    [Header("Unity Setup")]
    public Image turretImage;
    public Text cost;
    public Text dps;
    public Text fireRate;
    public Text range;
    public Text level;
    public Text towerName;
    public AudioSource levelChangeSound;
    [HideInInspector]
    public SelectedTower selectedTower;
    private int currentLevel;

    /// <summary>
    /// Assumes every level array on the tower is non-empty and the same length as levelImages; the
    /// arrays are indexed in parallel.
    /// </summary>
    public void SelectTower(SelectedTower tower)
    {
        // Resets to show its first level when selecting a new tower.
        currentLevel = 0;

        // Sets up the text
        selectedTower = tower;
        towerName.text = selectedTower.towerName;

        turretImage.sprite = selectedTower.levelImages[0];
        cost.text = selectedTower.levelCosts[0] + " gold";
        dps.text = selectedTower.levelDps[0].ToString();
        fireRate.text = selectedTower.levelFireRates[0].ToString();
        range.text = selectedTower.levelRange[0].ToString();
        level.text = "Lv1";
     
        // Focus the selected tower info panel (The reason the text is updating when rotating.)
        GetComponent<Animator>().Play("Selected Tower Info Update", -1, 0f);
    }

    public void NextLevel()
    {
        // Wraps from the last level back to the first; the bound comes from levelImages only, so a
        // shorter stat array would throw here.
        if (currentLevel == selectedTower.levelImages.Length - 1)
        {
            currentLevel = 0;
        }
        else
        {
            currentLevel += 1;
        }

        // Sets up the text
        turretImage.sprite = selectedTower.levelImages[currentLevel];
        cost.text = selectedTower.levelCosts[currentLevel] + " gold";
        dps.text = selectedTower.levelDps[currentLevel].ToString();
        fireRate.text = selectedTower.levelFireRates[currentLevel].ToString();
        range.text = selectedTower.levelRange[currentLevel].ToString();
        level.text = "Lv" + (currentLevel + 1);

        // Focus the selected tower info panel (The reason the text is updating when rotating.)
        GetComponent<Animator>().Play("Selected Tower Info Update", -1, 0f);
        levelChangeSound.Play();
    }

    public void PreviousLevel()
    {
        if (currentLevel == 0)
        {
            // Wraps from the first level to the last, using the same levelImages bound.
            currentLevel = selectedTower.levelImages.Length - 1;
        }
        else
        {
            currentLevel -= 1;
        }

        // Sets up the text
        turretImage.sprite = selectedTower.levelImages[currentLevel];
        cost.text = selectedTower.levelCosts[currentLevel] + " gold";
        dps.text = selectedTower.levelDps[currentLevel].ToString();
        fireRate.text = selectedTower.levelFireRates[currentLevel].ToString();
        range.text = selectedTower.levelRange[currentLevel].ToString();
        level.text = "Lv" + (currentLevel + 1);

        // Focus the selected tower info panel (The reason the text is updating when rotating.)
        GetComponent<Animator>().Play("Selected Tower Info Update", -1, 0f);
        levelChangeSound.Play();
    }
}

// Tower object
[System.Serializable]
public class SelectedTower
{
    public string towerName;
    public Sprite[] levelImages;
    public int[] levelCosts;
    public int[] levelDps;
    public int[] levelFireRates;
    public float[] levelRange;
}
