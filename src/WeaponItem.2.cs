using UnityEngine;

/// <summary>
/// Data attached to a draggable weapon; slots read it from their first child.
/// </summary>
public class WeaponItem : MonoBehaviour
{
    public string weaponName;
    public int weaponIndex, weaponDps;
}
