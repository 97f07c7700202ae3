using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ship setup panel with the loadout. The items in the three weapon slots are the equipped weapons
/// (999 for an empty slot), and the panel shows their average DPS, the equipped ability and the
/// equipped tower.
/// </summary>
public class SelectedWeaponsPanel : MonoBehaviour
{
    [Header("Weapon Slots")]
    public WeaponSlot firstWeaponSlot;
    public WeaponSlot secondWeaponSlot;
    public WeaponSlot thirdWeaponSlot;

    [Header("Weapon Items")]
    public WeaponItem[] weaponItems;

    [Header("Texts")]
    public Text dpsText;
    public Text abilityText;
    public Text towerText;

    /// <summary>
    /// Set by ShipSetup while its upgrade menu is open.
    /// </summary>
    [HideInInspector]
    public bool inUpgradeMenu;

    private void Update()
    {
        // Like the ability buttons, only owned weapons can be seen and dragged, so a weapon bought
        // in the store shows up here at once.
        for (int i = 0; i < weaponItems.Length; i++)
        {
            weaponItems[i].gameObject.SetActive(SaveManager.Instance.IsWeaponOwned(weaponItems[i].weaponIndex));
        }

        // The stage starts on the first weapon, so an emptied first slot takes the next slotted item.
        if (!firstWeaponSlot.item && (secondWeaponSlot.item || thirdWeaponSlot.item))
        {
            (secondWeaponSlot.item ? secondWeaponSlot.item : thirdWeaponSlot.item).transform.SetParent(firstWeaponSlot.transform);
        }

        int firstIndex = SlotWeaponIndex(firstWeaponSlot);
        int secondIndex = SlotWeaponIndex(secondWeaponSlot);
        int thirdIndex = SlotWeaponIndex(thirdWeaponSlot);

        // The loadout is written as soon as an item moved into or out of a slot, and the DPS with
        // it.
        if (firstIndex != SaveManager.Instance.state.equipedWeaponFirstIndex || secondIndex != SaveManager.Instance.state.equipedWeaponSecondIndex || thirdIndex != SaveManager.Instance.state.equipedWeaponThirdIndex)
        {
            SaveManager.Instance.state.equipedWeaponFirstIndex = firstIndex;
            SaveManager.Instance.state.equipedWeaponSecondIndex = secondIndex;
            SaveManager.Instance.state.equipedWeaponThirdIndex = thirdIndex;
            UpdateDps();
        }
    }

    /// <summary>
    /// Puts the saved loadout into the slots. StoreControl calls it from Start, before the first
    /// Update, so the saved indexes are not overwritten by the slots' scene contents.
    /// </summary>
    public void FirstWeaponSlotUpdate()
    {
        PlaceWeapon(firstWeaponSlot, SaveManager.Instance.state.equipedWeaponFirstIndex);
        PlaceWeapon(secondWeaponSlot, SaveManager.Instance.state.equipedWeaponSecondIndex);
        PlaceWeapon(thirdWeaponSlot, SaveManager.Instance.state.equipedWeaponThirdIndex);

        UpdateDps();
        UpdateAbility();
        UpdateTower();
    }

    private void PlaceWeapon(WeaponSlot slot, int weaponIndex)
    {
        // 999 matches no item, so an empty saved slot stays empty.
        for (int i = 0; i < weaponItems.Length; i++)
        {
            if (weaponItems[i].weaponIndex == weaponIndex)
            {
                weaponItems[i].transform.SetParent(slot.transform);
            }
        }
    }

    private int SlotWeaponIndex(WeaponSlot slot)
    {
        if (slot.item)
        {
            return slot.item.GetComponent<WeaponItem>().weaponIndex;
        }
        return 999;
    }

    /// <summary>
    /// Averages the DPS of the equipped weapons and applies the damage and fire rate multipliers,
    /// e.g. weapons of 100 and 200 with x1.5 damage give 225.
    /// </summary>
    public void UpdateDps()
    {
        int[] equipedWeapons = { SaveManager.Instance.state.equipedWeaponFirstIndex, SaveManager.Instance.state.equipedWeaponSecondIndex, SaveManager.Instance.state.equipedWeaponThirdIndex };
        float totalDps = 0;
        int weaponCount = 0;

        for (int i = 0; i < equipedWeapons.Length; i++)
        {
            if (equipedWeapons[i] != 999)
            {
                totalDps += SaveManager.Instance.weaponsDps[equipedWeapons[i]];
                weaponCount++;
            }
        }

        if (weaponCount > 0)
        {
            SaveManager.Instance.state.averageDps = Mathf.RoundToInt(totalDps / weaponCount * SaveManager.Instance.state.damageMult * SaveManager.Instance.state.fireRateMult);
        }
        else
        {
            SaveManager.Instance.state.averageDps = 0;
        }

        dpsText.text = SaveManager.Instance.state.averageDps.ToString();
    }

    public void UpdateAbility()
    {
        abilityText.text = SaveManager.Instance.abilityNames[SaveManager.Instance.state.equipedAbilityIndex];
    }

    public void UpdateTower()
    {
        towerText.text = SaveManager.Instance.towerNames[SaveManager.Instance.state.equipedTowerIndex];
    }
}
