/*
 * Every quarter second, each ability button is shown when the save data marks its array index as
 * owned and hidden otherwise, so the order of the button array must match the ability indices.
 */
using UnityEngine;

//Simple script to manage if an ability button can be seen
public class AbilityButtonManager : MonoBehaviour
{
    [Header("Ability Buttons")]
    public GameObject[] abilityButtons;

    private void Start()
    {
        InvokeRepeating("AbilityCheck", 0f, 0.25f);
    }

    private void AbilityCheck()
    {
        for (int i = 0; i < abilityButtons.Length; i++)
        {
                // Index i is both the button slot and the ability id passed to the save data.
                if (SaveManager.Instance.IsAbilityOwned(i) == true)
                {
                    abilityButtons[i].SetActive(true);
                }
                else
                {
                    abilityButtons[i].SetActive(false);
                }
        }
    }
}
