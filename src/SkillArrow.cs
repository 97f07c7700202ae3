/*
 * Colors a connector arrow between two skill nodes from their saved unlock state, polling the save
 * data every 0.1 seconds instead of reacting to button events. offensiveSkill selects which unlock
 * list parentIndex and childIndex are looked up in.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillArrow : MonoBehaviour
{
    [Header("Arrow Settings")]
    public bool offensiveSkill;
    public int parentIndex;
    public int childIndex;

    [Header("Arrow Colors")]
    public Color disabledColor;
    public Color enabledColor;
    public Color purchasedColor;

    private Image arrow;

    void Start()
    {
        arrow = GetComponent<Image>();
        // Polling starts right after the Image is cached, so a purchase made on any skill button
        // shows on the arrow within a tenth of a second.
        InvokeRepeating("UpdateArrow", 0f, 0.1f);
    }

    void UpdateArrow()
    {
        // Updates the skill arrows when skill buttons are pressed.

        if (!offensiveSkill)
        {
            // Both ends unlocked gives purchasedColor, and an unlocked parent with a locked child
            // gives enabledColor. Every case with the parent locked gives disabledColor, whatever
            // the child's state.
            if (SaveManager.Instance.IsDefensiveSkillUnlocked(parentIndex) && SaveManager.Instance.IsDefensiveSkillUnlocked(childIndex))
            {
                arrow.color = purchasedColor;
            }
            else if (SaveManager.Instance.IsDefensiveSkillUnlocked(parentIndex) && !SaveManager.Instance.IsDefensiveSkillUnlocked(childIndex))
            {
                arrow.color = enabledColor;
            }
            else if (!SaveManager.Instance.IsDefensiveSkillUnlocked(parentIndex) && SaveManager.Instance.IsDefensiveSkillUnlocked(childIndex))
            {
                arrow.color = disabledColor;
            }
            else if (!SaveManager.Instance.IsDefensiveSkillUnlocked(parentIndex) && !SaveManager.Instance.IsDefensiveSkillUnlocked(childIndex))
            {
                arrow.color = disabledColor;
            }
        }
        else
        {
            // Same mapping as the defensive branch, read from the offensive unlock list.
            if (SaveManager.Instance.IsOffensiveSkillUnlocked(parentIndex) && SaveManager.Instance.IsOffensiveSkillUnlocked(childIndex))
            {
                arrow.color = purchasedColor;
            }
            else if (SaveManager.Instance.IsOffensiveSkillUnlocked(parentIndex) && !SaveManager.Instance.IsOffensiveSkillUnlocked(childIndex))
            {
                arrow.color = enabledColor;
            }
            else if (!SaveManager.Instance.IsOffensiveSkillUnlocked(parentIndex) && SaveManager.Instance.IsOffensiveSkillUnlocked(childIndex))
            {
                arrow.color = disabledColor;
            }
            else if (!SaveManager.Instance.IsOffensiveSkillUnlocked(parentIndex) && !SaveManager.Instance.IsOffensiveSkillUnlocked(childIndex))
            {
                arrow.color = disabledColor;
            }
        }      
    }
}
