/*
 * Drives one node of a skill tree: it shows the node's info panel, spends or refunds upgrade
 * points, and records the unlock in SaveManager's offensive or defensive list according to
 * offensiveSkill. Each button links to parents and children. An owned node makes its children
 * interactable on load, and removal is allowed only while every purchased child keeps another
 * purchased parent. The purchased flag mirrors the saved state and is what other buttons read
 * through those links. After each unlock or removal ShipSetup refreshes its text and skill states,
 * and infoOnly nodes recompute their visibility every frame in Update.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class SkillButton : MonoBehaviour
{
    [Header("Button Settings")]
    public bool offensiveSkill = false;
    /// <summary>
    /// Position in the saved offensive or defensive unlock list, whichever offensiveSkill selects.
    /// </summary>
    public int skillIndex = 0;
    /// <summary>
    /// Points charged by UnlockSkill and given back by RemoveSkill or ClearSkill.
    /// </summary>
    public int upgradePointCost = 2;
    public bool starterSkill = false;
    /// <summary>
    /// Marks a node that is displayed but cannot be bought, so Update and SelectSkill handle it
    /// apart from normal nodes.
    /// </summary>
    public bool infoOnly = false;

    [Header("Button Setup")]
    public Button button;
    public Color activeColor;
    /// <summary>
    /// Each LowA color is the Shadow effect color paired with the main color just above it.
    /// </summary>
    public Color activeColorLowA;
    public Color availableColor;
    public Color availableColorLowA;
    public Color availableTextColor;
    public Color availableTextColorLowA;
    public Color unavailableTextColor;
    public Color unavailableTextColorLowA;
    public Color unavailableTextColor2;
    public Color unavailableTextColor2LowA;

    [Header("Unity Setup")]
    public SkillButton[] parents;
    public SkillButton[] children;
    public Image buttonImageOverlay;
    public Shadow buttonImageOverlayShadow;

    [Header("Skill Info")]
    public CanvasGroup skillInfo;
    public Text skillInfoButtonText;
    public Text transactionText;
    /// <summary>
    /// Loaded from the save in Start and kept in step by UnlockSkill, RemoveSkill and ClearSkill.
    /// Other buttons read it when deciding removal and info-only visibility.
    /// </summary>
    [HideInInspector]
    public bool purchased = false;
    private Animator animator;

    private void Start()
    {
        animator = GetComponent<Animator>();

        // Restores the owned look from the save and, because this node is owned, opens its
        // children for purchase.
        if (offensiveSkill == true)
        {
            if (SaveManager.Instance.IsOffensiveSkillUnlocked(skillIndex))
            {
                button.image.color = activeColor;
                button.gameObject.GetComponent<Shadow>().effectColor = activeColorLowA;
                buttonImageOverlay.color = activeColor;
                buttonImageOverlayShadow.effectColor = activeColorLowA;
                purchased = true;

                for (int i = 0; i < children.Length; i++)
                {
                    children[i].button.interactable = true;
                }
            }
        }
        else
        {
            if (SaveManager.Instance.IsDefensiveSkillUnlocked(skillIndex))
            {
                button.image.color = activeColor;
                button.gameObject.GetComponent<Shadow>().effectColor = activeColorLowA;
                buttonImageOverlay.color = activeColor;
                buttonImageOverlayShadow.effectColor = activeColorLowA;
                purchased = true;

                for (int i = 0; i < children.Length; i++)
                {
                    children[i].button.interactable = true;
                }
            }
        }

        // Starter nodes are the roots of the tree and need no purchased parent to be clickable.
        if(starterSkill == true)
        {
            button.interactable = true;
        }

        UpdateStates();
    }

    void Update()
    {
        if(infoOnly == true)
        {
            // Clearing the button's own image leaves only the overlay visible, drawn in the second
            // unavailable color.
            button.image.color = new Color(0, 0, 0, 0);
            buttonImageOverlay.color = unavailableTextColor2;
            buttonImageOverlayShadow.effectColor = unavailableTextColor2LowA;
            
            if(starterSkill == true)
            {
                button.interactable = false;
                button.GetComponent<Image>().raycastTarget = false;
                skillInfo.gameObject.SetActive(false);
                skillInfo.GetComponent<Canvas>().enabled = false;
                skillInfo.GetComponent<GraphicRaycaster>().enabled = false;
            }
            else
            {
                skillInfoButtonText.GetComponentInParent<Animator>().enabled = false;

                // A non-starter info-only node hides itself and its panel once any parent is
                // bought, and shows them again otherwise.
                if (IsParentPurchased() == true)
                {
                    button.interactable = false;
                    button.GetComponent<Image>().raycastTarget = false;

                    skillInfo.GetComponent<Canvas>().enabled = false;
                    skillInfo.GetComponent<GraphicRaycaster>().enabled = false;

                    skillInfo.gameObject.SetActive(false);
                }
                else
                {
                    button.interactable = true;

                    skillInfo.gameObject.SetActive(true);
                    button.GetComponent<Image>().raycastTarget = true;
                    skillInfo.GetComponent<Canvas>().enabled = true;
                    skillInfo.GetComponent<GraphicRaycaster>().enabled = true;
                }
            }        
        }
    }

    // Updates the button states
    public void UpdateStates()
    {
        // Needs a ShipSetup in the scene, since FindObjectOfType returns null when there is none
        // and this call would then throw.
        FindObjectOfType<ShipSetup>().UpdateSkillStates();

        // Starter skills stay interactable unless they are info only.
        if (starterSkill == true && infoOnly == false)
        {
            button.interactable = true;
        }
    }

    // Returns true if any of its parent buttons are purchased.
    private bool IsParentPurchased()
    {
        // An empty parents array returns false, so a node without parents never counts as having a
        // purchased parent.
        if (parents.Length >= 1)
        {
            int count = 0;

            for (int i = 0; i < parents.Length; i++)
            {
                if(parents[i].purchased == true)
                {
                    ++count;
                }
            }

            if (count > 0)
            {
                return true;
            } 
            return false;
        }
        return false;
    }

    // Returns true if any of its child buttons are purchased.
    private bool IsChildPurchased()
    {
        // Same rule as IsParentPurchased, applied to children.
        if(children.Length >= 1)
        {
            int count = 0;

            for(int i = 0; i < children.Length; i++)
            {
                if(children[i].purchased == true)
                {
                    ++count;
                }
            }

            if (count > 0)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    // Returns true if other children have another available parent.
    private bool IsOtherParentAvailable(SkillButton[] childButtons)
    {
        // Only purchased children are collected, so unpurchased children never block removal.
        List<SkillButton> buttons = new List<SkillButton>();

        // Copies all purchased children into a local list.
        for (int i = 0; i < childButtons.Length; i++)
        {
            if (childButtons[i].purchased)
            {
                buttons.Add(childButtons[i]);
            }
        }

        // Checks if there is atleast one child.
        if (buttons.Count >= 1)
        {   
            int count = 0;
            int finalCount = 0;
            for (int i = 0; i < buttons.Count; i++)
            {
                for (int j = 0; j < buttons[i].parents.Length; j++)
                {
                    // Makes sure the parents purchased are different from the current parent and makes sure they are purchased.
                    if (buttons[i].parents[j] != this && buttons[i].parents[j].purchased == true)
                    {
                        ++count;
                    }
                }
                
                // count is reset for each child, so finalCount is the number of children with at
                // least one other purchased parent. For example, child A with parents this and a
                // bought X, and child B with this as its only parent, give finalCount 1 against 2,
                // so removal is refused.
                if(count >= 1)
                {
                    ++finalCount;
                }
                count = 0;
            }

            // If finalCount matches buttons.Count then all children have atleast one other parent available.
            if(finalCount == buttons.Count)
            {
                return true;
            }
            return false;
        }

        // If true, no children exists and any other parent can be removed.
        return true;
    }

    public void SelectSkill()
    {
        // The panel is shown through its CanvasGroup instead of being activated, and
        // CloseSkillInfo reverses these three settings.
        skillInfo.alpha = 1f;
        skillInfo.interactable = true;
        skillInfo.blocksRaycasts = true;

        // Cases in order: an info-only non-starter node gets a disabled action, an unpurchased
        // node offers unlock priced against current points, and a purchased node offers removal
        // only if its children allow it.
        if (infoOnly == true && starterSkill == false)
        {
            skillInfoButtonText.text = "---";

            transactionText.text = "成本" + upgradePointCost + " 以上";
            transactionText.color = unavailableTextColor2;
            transactionText.gameObject.GetComponent<Shadow>().effectColor = unavailableTextColor2LowA;

            // The action button is found as the Button that is a parent of the label text.
            skillInfoButtonText.GetComponentInParent<Button>().interactable = false;
        }

        else if (purchased == false)
        {
            skillInfoButtonText.text = "解锁";

            transactionText.text = "成本" + upgradePointCost + " 以上";
            // With 1 point and a cost of 2, the cost shows in the unavailable color and the action
            // button is disabled. With exactly 2 points both checks pass and it is enabled.
            if(SaveManager.Instance.state.upgradePoints < upgradePointCost)
            {
                transactionText.color = unavailableTextColor;
                transactionText.gameObject.GetComponent<Shadow>().effectColor = unavailableTextColorLowA;
            }
            else
            {
                transactionText.color = availableTextColor;
                transactionText.gameObject.GetComponent<Shadow>().effectColor = availableTextColorLowA;
            }

            // Disables buttons if player doesn't have enough upgrade points.
            if(SaveManager.Instance.state.upgradePoints < upgradePointCost)
            {
                skillInfoButtonText.GetComponentInParent<Button>().interactable = false;
            }
            else
            {
                skillInfoButtonText.GetComponentInParent<Button>().interactable = true;
            }
           
        }
        else
        {
            // Checks if other parents are available. Allows the player to only remove a skill if that is the case.
            if (IsOtherParentAvailable(children) == true)
            {
                // Removing refunds the full cost, which is why the text reads as a gain.
                skillInfoButtonText.text = "Remove";

                skillInfoButtonText.GetComponentInParent<Button>().interactable = true;

                transactionText.text = "+" + upgradePointCost + " UP";
                transactionText.color = availableTextColor;
                transactionText.gameObject.GetComponent<Shadow>().effectColor = availableTextColorLowA;
            }
            else
            {
                skillInfoButtonText.text = "Remove";

                skillInfoButtonText.GetComponentInParent<Button>().interactable = false;

                transactionText.text = "+" + upgradePointCost + " UP";
                transactionText.color = unavailableTextColor;
                transactionText.gameObject.GetComponent<Shadow>().effectColor = unavailableTextColorLowA;
            }          
        }
    }

    public void UnlockSkill()
    {
        // When points fall short nothing about the node changes, but the refresh calls at the end
        // still run.
        if(SaveManager.Instance.state.upgradePoints >= upgradePointCost)
        {

            CloseSkillInfo();
            FindObjectOfType<SoundPlayer>().SkillUnlockSound();
            animator.Play("Skill Button Unlock", -1, 0f);

            // Points are deducted before the unlock is saved, and purchased is set only after the
            // save list is updated.
            SaveManager.Instance.state.upgradePoints -= upgradePointCost;

            if (offensiveSkill == true)
            {
                SaveManager.Instance.UnlockOffensiveSkill(skillIndex);
            }
            else
            {
                SaveManager.Instance.UnlockDefensiveSkill(skillIndex);
            }

            purchased = true;

            button.image.color = activeColor;
            button.gameObject.GetComponent<Shadow>().effectColor = activeColorLowA;

            buttonImageOverlay.color = activeColor;
            buttonImageOverlayShadow.effectColor = activeColorLowA;
        }

        // Runs whether or not the unlock happened, so ShipSetup text and starter interactivity
        // refresh after every attempt.
        FindObjectOfType<ShipSetup>().UpdateText();
        UpdateStates();
    }

    public void RemoveSkill()
    {
        // Removes a skill and returns upgrade points if every purchased child has another purchased parent.
        if (IsOtherParentAvailable(children) == true)
        {
            FindObjectOfType<SoundPlayer>().SkillSellSound();

            // The save entry is cleared before the refund check, which depends on purchased still
            // holding the old state.
            if (offensiveSkill == true)
            {
                SaveManager.Instance.RemoveOffensiveSkill(skillIndex);
            }
            else
            {
                SaveManager.Instance.RemoveDefensiveSkill(skillIndex);
            }

            // Points come back, and the remove animation plays, only if the node was actually
            // purchased.
            if (purchased == true)
            {
                SaveManager.Instance.state.upgradePoints += upgradePointCost;
                animator.Play("Skill Button Remove", -1, 0f);
            }
            // purchased is cleared even if it was already false, and the panel closes only when
            // the removal went through.
            purchased = false;
            CloseSkillInfo();
        }

        // The available colors are applied on both paths, whether or not the guard above let the
        // removal through.
        button.image.color = availableColor;
        button.gameObject.GetComponent<Shadow>().effectColor = availableColorLowA;

        buttonImageOverlay.color = availableColor;
        buttonImageOverlayShadow.effectColor = availableColorLowA;

        FindObjectOfType<ShipSetup>().UpdateText();
        UpdateStates();
    }

    // Removes skill regardless of how many skills is selected.
    public void ClearSkill()
    {
        // Clearing the save entry first means ClearSkill drops the skill even when RemoveSkill's
        // child check would refuse it.
        if (offensiveSkill == true)
        {
            SaveManager.Instance.RemoveOffensiveSkill(skillIndex);
        }
        else
        {
            SaveManager.Instance.RemoveDefensiveSkill(skillIndex);
        }

        button.image.color = availableColor;
        button.gameObject.GetComponent<Shadow>().effectColor = availableColorLowA;

        buttonImageOverlay.color = availableColor;
        buttonImageOverlayShadow.effectColor = availableColorLowA;

        // If RemoveSkill's check passes it refunds and clears purchased. If not, the block below
        // refunds, so the cost comes back once either way.
        RemoveSkill();

        // Non-starter nodes are locked again after clearing, and starters stay clickable as roots.
        if (!starterSkill)
        {
            button.interactable = false;
        }

        // Still purchased here means RemoveSkill refused, so its points are refunded here.
        if (purchased == true)
        {
            SaveManager.Instance.state.upgradePoints += upgradePointCost;
            animator.Play("Skill Button Remove", -1, 0f);
        }

        purchased = false;
    }

    public void SkillToggle()
    {
        // Single handler for the node's action: an owned node is removed, any other node is
        // unlocked.
        if (purchased == true)
        {
            RemoveSkill();
        }
        else
        {
            UnlockSkill();
        }
    }

    public void CloseSkillInfo()
    {
        // Hiding through the CanvasGroup keeps the panel object active, so SelectSkill can show it
        // again by setting these values back.
        skillInfo.alpha = 0f;
        skillInfo.interactable = false;
        skillInfo.blocksRaycasts = false;
    }
}
