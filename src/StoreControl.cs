/*
 * Runs a store menu with five item categories (weapons, trails, ships, abilities and towers). It
 * shows one panel at a time, marks each item as owned or priced, and runs a confirm-or-cancel buy
 * dialog that spends crystals held in SaveManager's state. Start caches each panel's Canvas,
 * GraphicRaycaster and Animator, and every transition and dialog method uses those cached
 * references afterwards. The category select handlers store the clicked index in a per-category
 * field. They then equip an owned item through a Set method, or call BuyMenu with a type code, and
 * ConfirmPurchase and CancelPurchase read that code and index back. UpdateButtons is polled every
 * 0.1 seconds to match button interactability to the crystal balance, and panels are hidden
 * through the DisableCanvas coroutine, which holds the raycast blocker up while a fade plays.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StoreControl : MonoBehaviour
{
    /// <summary>
    /// Switched on for the whole delay of each DisableCanvas call, so clicks cannot reach panels
    /// that are still animating in or out.
    /// </summary>
    [Header("Raycast Blocker UI")]
    public GameObject raycastBlocker;

    /// <summary>
    /// Each panel object must carry a Canvas, a GraphicRaycaster and an Animator, because Start
    /// fetches all three and the transition methods use them without null checks.
    /// </summary>
    [Header("Panel References")]
    public GameObject mainPanel;
    public GameObject weaponPanel;
    public GameObject trailPanel;
    public GameObject shipPanel;
    public GameObject abilityPanel;
    public GameObject towerPanel;

    /// <summary>
    /// The buy menu needs the same three components as the panels. buyText receives the cost prompt
    /// that BuyMenu builds.
    /// </summary>
    [Header("Buy Menu References")]
    public GameObject buyMenu;
    public Text buyText;

    /// <summary>
    /// equipedSprite is the sprite swapped onto a button once its item is free, owned, bought or
    /// equipped.
    /// </summary>
    [Header("Sprites and Colors")]
    public Sprite normalSprite;
    public Sprite equipedSprite;

    /// <summary>
    /// Position i in each array is the item index passed to SaveManager's unlock and ownership
    /// calls and stored as the equipped index. The inspector order must therefore line up with the
    /// save data.
    /// </summary>
    [Header("Button List References")]
    public StoreItem[] weaponButtons;
    public StoreItem[] trailButtons;
    public StoreItem[] shipButtons;
    public StoreItem[] abilityButtons;
    public StoreItem[] towerButtons;

    // Button Indexes
    private int selectedWeaponIndex = 0;
    private int selectedTrailIndex = 0;
    private int selectedShipIndex = 0;
    private int selectedAbilityIndex = 0;
    private int selectedTowerIndex = 0;

    // Panel Canvas's
    private Canvas mainPanelC;
    private GraphicRaycaster mainPanelGR;
    private Canvas weaponPanelC;
    private GraphicRaycaster weaponPanelGR;
    private Canvas trailPanelC;
    private GraphicRaycaster trailPanelGR;
    private Canvas shipPanelC;
    private GraphicRaycaster shipPanelGR;
    private Canvas abilityPanelC;
    private GraphicRaycaster abilityPanelGR;
    private Canvas towerPanelC;
    private GraphicRaycaster towerPanelGR;
    private Canvas buyMenuC;
    private GraphicRaycaster buyMenuGR;

    // Panel Animator's
    private Animator mainPanelA;
    private Animator weaponPanelA;
    private Animator trailPanelA;
    private Animator shipPanelA;
    private Animator abilityPanelA;
    private Animator towerPanelA;
    private Animator buyMenuA;

    /// <summary>
    /// Found with FindObjectOfType in Start, so one instance has to be in the scene by then.
    /// </summary>
    private SelectedWeaponsPanel selectedWeaponsPanel;

    /// <summary>
    /// The type code last passed to BuyMenu: "W", "Tr", "S", "A" or "To". ConfirmPurchase and
    /// CancelPurchase branch on it to know which array and index the dialog refers to.
    /// </summary>
    private string itemTypeToBuy;
    /// <summary>
    /// The button enlarged by BuyMenu. ConfirmPurchase plays a ParticleSystem fetched from it, so
    /// each store button object needs one.
    /// </summary>
    private GameObject currentlySelectedButton;

    private void Start()
    {
        // These lookups have to run before any transition or dialog method is called, because
        // those methods dereference the cached fields directly.
        mainPanelC = mainPanel.GetComponent<Canvas>();
        mainPanelGR = mainPanel.GetComponent<GraphicRaycaster>();
        weaponPanelC = weaponPanel.GetComponent<Canvas>();
        weaponPanelGR = weaponPanel.GetComponent<GraphicRaycaster>();
        trailPanelC = trailPanel.GetComponent<Canvas>();
        trailPanelGR = trailPanel.GetComponent<GraphicRaycaster>();
        shipPanelC = shipPanel.GetComponent<Canvas>();
        shipPanelGR = shipPanel.GetComponent<GraphicRaycaster>();
        abilityPanelC = abilityPanel.GetComponent<Canvas>();
        abilityPanelGR = abilityPanel.GetComponent<GraphicRaycaster>();
        towerPanelC = towerPanel.GetComponent<Canvas>();
        towerPanelGR = towerPanel.GetComponent<GraphicRaycaster>();
        buyMenuC = buyMenu.GetComponent<Canvas>();
        buyMenuGR = buyMenu.GetComponent<GraphicRaycaster>();

        mainPanelA = mainPanel.GetComponent<Animator>();
        weaponPanelA = weaponPanel.GetComponent<Animator>();
        trailPanelA = trailPanel.GetComponent<Animator>();
        shipPanelA = shipPanel.GetComponent<Animator>();
        abilityPanelA = abilityPanel.GetComponent<Animator>();
        towerPanelA = towerPanel.GetComponent<Animator>();
        buyMenuA = buyMenu.GetComponent<Animator>();

        // MainButtonUpdate runs before the Set calls so that free items are already unlocked and
        // all prices and sprites are drawn before the equipped items are marked. The saved
        // equipped indices are used straight as array indexes, so each must be inside its button
        // array.
        MainButtonUpdate();

        SetShip(SaveManager.Instance.state.equipedShipIndex);
        SetTrail(SaveManager.Instance.state.equipedTrailIndex);
        SetAbility(SaveManager.Instance.state.equipedAbilityIndex);
        SetTower(SaveManager.Instance.state.equipedTowerIndex);

        selectedWeaponsPanel = FindObjectOfType<SelectedWeaponsPanel>();
        // Called once here after the store buttons are initialised. Nothing else in this class
        // touches the selected weapons panel again.
        selectedWeaponsPanel.FirstWeaponSlotUpdate();

        // UpdateButtons is invoked by its name as a string, so renaming that method stops the
        // polling without a compile error. The first call happens immediately, then one every 0.1
        // seconds.
        InvokeRepeating("UpdateButtons", 0f, 0.1f);
    }

    /// <summary>
    /// Applies the same three-way rule to each category. A zero-cost item is unlocked in the save
    /// and drawn as owned. An owned item is drawn as owned: price icon hidden, price text cleared,
    /// sprite swapped. Any other item shows its cost and starts non-interactable until
    /// UpdateButtons finds enough crystals.
    /// </summary>
    public void MainButtonUpdate()
    {
        for (int i = 0; i < weaponButtons.Length; i++)
        {
            // Free items are unlocked in the save on every call, so after this loop a zero-cost
            // item always counts as owned.
            if (weaponButtons[i].cost == 0)
            {
                SaveManager.Instance.UnlockWeapon(i);

                // GetComponentInChildren checks the price Text's own GameObject and then its
                // children. The currency icon Image must therefore sit on that object or below it.
                weaponButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                weaponButtons[i].buttonImage.sprite = equipedSprite;
                weaponButtons[i].price.text = string.Empty;
            }
            else if (SaveManager.Instance.IsWeaponOwned(i))
            {
                weaponButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                weaponButtons[i].buttonImage.sprite = equipedSprite;
                weaponButtons[i].price.text = string.Empty;
            }
            else
            {
                // For example, a cost of 250 shows the text "250" next to the still-visible icon.
                weaponButtons[i].price.text = weaponButtons[i].cost.ToString();
                weaponButtons[i].button.interactable = false;
            }
        }

        // Trails follow the same rule as weapons, using the trail unlock and ownership calls of
        // SaveManager.
        for (int i = 0; i < trailButtons.Length; i++)
        {
            if (trailButtons[i].cost == 0)
            {
                SaveManager.Instance.UnlockTrail(i);

                trailButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                trailButtons[i].buttonImage.sprite = equipedSprite;
                trailButtons[i].price.text = string.Empty;
            }
            else if (SaveManager.Instance.IsTrailOwned(i))
            {
                trailButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                trailButtons[i].buttonImage.sprite = equipedSprite;
                trailButtons[i].price.text = string.Empty;
            }
            else
            {
                trailButtons[i].price.text = trailButtons[i].cost.ToString();
                trailButtons[i].button.interactable = false;
            }
        }

        // Ships follow the same rule, with ship unlock and ownership calls.
        for (int i = 0; i < shipButtons.Length; i++)
        {
            if (shipButtons[i].cost == 0)
            {
                SaveManager.Instance.UnlockShip(i);

                shipButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                shipButtons[i].buttonImage.sprite = equipedSprite;
                shipButtons[i].price.text = string.Empty;
            }
            else if (SaveManager.Instance.IsShipOwned(i))
            {
                shipButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                shipButtons[i].buttonImage.sprite = equipedSprite;
                shipButtons[i].price.text = string.Empty;
            }
            else
            {
                shipButtons[i].price.text = shipButtons[i].cost.ToString();
                shipButtons[i].button.interactable = false;
            }
        }

        // Abilities follow the same rule, with ability unlock and ownership calls.
        for (int i = 0; i < abilityButtons.Length; i++)
        {
            if (abilityButtons[i].cost == 0)
            {
                SaveManager.Instance.UnlockAbility(i);

                abilityButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                abilityButtons[i].buttonImage.sprite = equipedSprite;
                abilityButtons[i].price.text = string.Empty;
            }
            else if (SaveManager.Instance.IsAbilityOwned(i))
            {
                abilityButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                abilityButtons[i].buttonImage.sprite = equipedSprite;
                abilityButtons[i].price.text = string.Empty;
            }
            else
            {
                abilityButtons[i].price.text = abilityButtons[i].cost.ToString();
                abilityButtons[i].button.interactable = false;
            }
        }

        // Towers follow the same rule, with tower unlock and ownership calls.
        for (int i = 0; i < towerButtons.Length; i++)
        {
            if (towerButtons[i].cost == 0)
            {
                SaveManager.Instance.UnlockTower(i);

                towerButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                towerButtons[i].buttonImage.sprite = equipedSprite;
                towerButtons[i].price.text = string.Empty;
            }
            else if (SaveManager.Instance.IsTowerOwned(i))
            {
                towerButtons[i].price.GetComponentInChildren<Image>().enabled = false;
                towerButtons[i].buttonImage.sprite = equipedSprite;
                towerButtons[i].price.text = string.Empty;
            }
            else
            {
                towerButtons[i].price.text = towerButtons[i].cost.ToString();
                towerButtons[i].button.interactable = false;
            }
        }
    }

    /// <summary>
    /// A button becomes interactable whenever crystals are at least its cost, whether owned or not.
    /// It is switched off only when the item is both unaffordable and unowned, and an owned
    /// unaffordable button keeps its current state. Example: with 100 crystals, a 150-cost unowned
    /// item is disabled, a 150-cost owned item is left unchanged, and an 80-cost item is enabled.
    /// </summary>
    public void UpdateButtons()
    {
        for (int i = 0; i < weaponButtons.Length; i++)
        {
            if (SaveManager.Instance.state.crystals >= weaponButtons[i].cost)
            {
                weaponButtons[i].button.interactable = true;
            }
            else if (!SaveManager.Instance.IsWeaponOwned(i))
            {
                weaponButtons[i].button.interactable = false;
            }
        }

        // Same affordability rule for trails.
        for (int i = 0; i < trailButtons.Length; i++)
        {
            if (SaveManager.Instance.state.crystals >= trailButtons[i].cost)
            {
                trailButtons[i].button.interactable = true;
            }
            else if (!SaveManager.Instance.IsTrailOwned(i))
            {
                trailButtons[i].button.interactable = false;
            }
        }

        // Same affordability rule for ships.
        for (int i = 0; i < shipButtons.Length; i++)
        {
            if (SaveManager.Instance.state.crystals >= shipButtons[i].cost)
            {
                shipButtons[i].button.interactable = true;
            }
            else if (!SaveManager.Instance.IsShipOwned(i))
            {
                shipButtons[i].button.interactable = false;
            }
        }

        // Same affordability rule for abilities.
        for (int i = 0; i < abilityButtons.Length; i++)
        {
            if (SaveManager.Instance.state.crystals >= abilityButtons[i].cost)
            {
                abilityButtons[i].button.interactable = true;
            }
            else if (!SaveManager.Instance.IsAbilityOwned(i))
            {
                abilityButtons[i].button.interactable = false;
            }
        }

        // Same affordability rule for towers.
        for (int i = 0; i < towerButtons.Length; i++)
        {
            if (SaveManager.Instance.state.crystals >= towerButtons[i].cost)
            {
                towerButtons[i].button.interactable = true;
            }
            else if (!SaveManager.Instance.IsTowerOwned(i))
            {
                towerButtons[i].button.interactable = false;
            }
        }
    }

    /// <summary>
    /// The main panel's raycaster is switched off first, so no further clicks land on it while it
    /// fades. Its canvas stays drawn for 0.5 seconds before DisableCanvas hides it. The weapon
    /// canvas is enabled at once so its load animation plays over the fade.
    /// </summary>
    public void ToWeaponPanel()
    {
        mainPanelGR.enabled = false;
        mainPanelA.Play("Main Panel Fade", -1, 0f);

        StartCoroutine(DisableCanvas(mainPanelC, 0.5f));

        weaponPanelC.enabled = true;
        weaponPanelA.Play("Weapon Panel Load", -1, 0f);
        weaponPanelGR.enabled = true;
    }

    /// <summary>
    /// Same hand-off as ToWeaponPanel, with the trail panel as the target.
    /// </summary>
    public void ToTrailPanel()
    {
        mainPanelGR.enabled = false;
        mainPanelA.Play("Main Panel Fade", -1, 0f);

        StartCoroutine(DisableCanvas(mainPanelC, 0.5f));

        trailPanelC.enabled = true;
        trailPanelA.Play("Trail Panel Load", -1, 0f);
        trailPanelGR.enabled = true;
    }

    /// <summary>
    /// Same hand-off, with the ship panel as the target.
    /// </summary>
    public void ToShipPanel()
    {
        mainPanelGR.enabled = false;
        mainPanelA.Play("Main Panel Fade", -1, 0f);

        StartCoroutine(DisableCanvas(mainPanelC, 0.5f));

        shipPanelC.enabled = true;
        shipPanelA.Play("Ship Panel Load", -1, 0f);
        shipPanelGR.enabled = true;
    }

    /// <summary>
    /// Same hand-off, with the ability panel as the target.
    /// </summary>
    public void ToAbilityPanel()
    {
        mainPanelGR.enabled = false;
        mainPanelA.Play("Main Panel Fade", -1, 0f);

        StartCoroutine(DisableCanvas(mainPanelC, 0.5f));

        abilityPanelC.enabled = true;
        abilityPanelA.Play("Ability Panel Load", -1, 0f);
        abilityPanelGR.enabled = true;
    }

    /// <summary>
    /// Same hand-off, with the tower panel as the target.
    /// </summary>
    public void ToTowerPanel()
    {
        mainPanelGR.enabled = false;
        mainPanelA.Play("Main Panel Fade", -1, 0f);

        StartCoroutine(DisableCanvas(mainPanelC, 0.5f));

        towerPanelC.enabled = true;
        towerPanelA.Play("Tower Panel Load", -1, 0f);
        towerPanelGR.enabled = true;
    }

    /// <summary>
    /// The reverse of ToWeaponPanel: the weapon panel stops taking clicks and fades, its canvas is
    /// hidden after 0.5 seconds, and the main panel is shown and made clickable at once.
    /// </summary>
    public void BTMPFromWeapon()
    {
        weaponPanelGR.enabled = false;
        weaponPanelA.Play("Weapon Panel Fade", -1, 0f);

        StartCoroutine(DisableCanvas(weaponPanelC, 0.5f));

        mainPanelC.enabled = true;
        mainPanelA.Play("Main Panel Load", -1, 0f);
        mainPanelGR.enabled = true;
    }

    /// <summary>
    /// Returns from the trail panel to the main panel in the same way.
    /// </summary>
    public void BTMPFromTrail()
    {
        trailPanelGR.enabled = false;
        trailPanelA.Play("Trail Panel Fade", -1, 0f);

        StartCoroutine(DisableCanvas(trailPanelC, 0.5f));

        mainPanelC.enabled = true;
        mainPanelA.Play("Main Panel Load", -1, 0f);
        mainPanelGR.enabled = true;
    }

    /// <summary>
    /// Returns from the ship panel to the main panel in the same way.
    /// </summary>
    public void BTMPFromShip()
    {
        shipPanelGR.enabled = false;
        shipPanelA.Play("Ship Panel Fade", -1, 0f);

        StartCoroutine(DisableCanvas(shipPanelC, 0.5f));

        mainPanelC.enabled = true;
        mainPanelA.Play("Main Panel Load", -1, 0f);
        mainPanelGR.enabled = true;
    }

    /// <summary>
    /// Returns from the ability panel to the main panel in the same way.
    /// </summary>
    public void BTMPAbility()
    {
        abilityPanelGR.enabled = false;
        abilityPanelA.Play("Ability Panel Fade", -1, 0f);

        StartCoroutine(DisableCanvas(abilityPanelC, 0.5f));

        mainPanelC.enabled = true;
        mainPanelA.Play("Main Panel Load", -1, 0f);
        mainPanelGR.enabled = true;
    }

    /// <summary>
    /// Returns from the tower panel to the main panel in the same way.
    /// </summary>
    public void BTMPTower()
    {
        towerPanelGR.enabled = false;
        towerPanelA.Play("Tower Panel Fade", -1, 0f);

        StartCoroutine(DisableCanvas(towerPanelC, 0.5f));

        mainPanelC.enabled = true;
        mainPanelA.Play("Main Panel Load", -1, 0f);
        mainPanelGR.enabled = true;
    }

    /// <summary>
    /// Highlights the selected button by scaling it to 1.075, which is 7.5 percent larger. It
    /// resets the other buttons in the category to scale 1, writes the cost prompt and records the
    /// type code before showing the dialog. In the trail, ship, ability and tower branches the
    /// equipped item is also skipped by the reset and keeps whatever scale it has, while the weapon
    /// loop skips only the selected index. A code matching no branch still opens the dialog with
    /// the previous text.
    /// </summary>
    public void BuyMenu(string typeOfItem)
    {
        if (typeOfItem == "W")
        {
            for (int i = 0; i < weaponButtons.Length; i++)
            {
                if (!(selectedWeaponIndex == i))
                {
                    weaponButtons[i].button.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                }
            }
            weaponButtons[selectedWeaponIndex].button.gameObject.transform.localScale = new Vector3(1.075f, 1.075f, 1f);

            currentlySelectedButton = weaponButtons[selectedWeaponIndex].button.gameObject;

            // The prompt embeds the item's cost, so an item costing 300 shows a question
            // containing "300".
            buyText.text = "是否花费 " + weaponButtons[selectedWeaponIndex].cost.ToString() + " 水晶购买此武器?";
            itemTypeToBuy = typeOfItem;
        }
        else if (typeOfItem == "Tr")
        {
            for (int i = 0; i < trailButtons.Length; i++)
            {
                if (!(selectedTrailIndex == i || i == SaveManager.Instance.state.equipedTrailIndex))
                {
                    trailButtons[i].button.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                }
            }
            trailButtons[selectedTrailIndex].button.gameObject.transform.localScale = new Vector3(1.075f, 1.075f, 1f);

            currentlySelectedButton = trailButtons[selectedTrailIndex].button.gameObject;

            buyText.text = "是否花费 " + trailButtons[selectedTrailIndex].cost.ToString() + " 水晶购买此拖尾?";
            itemTypeToBuy = typeOfItem;
        }
        else if (typeOfItem == "S")
        {
            for (int i = 0; i < shipButtons.Length; i++)
            {
                if (!(selectedShipIndex == i || i == SaveManager.Instance.state.equipedShipIndex))
                {
                    shipButtons[i].button.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                }
            }
            shipButtons[selectedShipIndex].button.gameObject.transform.localScale = new Vector3(1.075f, 1.075f, 1f);

            currentlySelectedButton = shipButtons[selectedShipIndex].button.gameObject;

            buyText.text = "是否花费 " + shipButtons[selectedShipIndex].cost.ToString() + " 水晶购买此飞机?";
            itemTypeToBuy = typeOfItem;
        }
        else if (typeOfItem == "A")
        {
            for (int i = 0; i < abilityButtons.Length; i++)
            {
                if (!(selectedAbilityIndex == i || i == SaveManager.Instance.state.equipedAbilityIndex))
                {
                    abilityButtons[i].button.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                }
            }
            abilityButtons[selectedAbilityIndex].button.gameObject.transform.localScale = new Vector3(1.075f, 1.075f, 1f);

            currentlySelectedButton = abilityButtons[selectedAbilityIndex].button.gameObject;

            buyText.text = "是否花费 " + abilityButtons[selectedAbilityIndex].cost.ToString() + " 水晶购买此能力?";
            itemTypeToBuy = typeOfItem;
        }
        else if (typeOfItem == "To")
        {
            for (int i = 0; i < towerButtons.Length; i++)
            {
                if (!(selectedTowerIndex == i || i == SaveManager.Instance.state.equipedTowerIndex))
                {
                    towerButtons[i].button.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                }
            }
            towerButtons[selectedTowerIndex].button.gameObject.transform.localScale = new Vector3(1.075f, 1.075f, 1f);

            currentlySelectedButton = towerButtons[selectedTowerIndex].button.gameObject;

            buyText.text = "是否花费 " + towerButtons[selectedTowerIndex].cost.ToString() + " 水晶购买此炮塔?";
            itemTypeToBuy = typeOfItem;
        }

        // The dialog starts taking clicks and its canvas is drawn at the same moment as the load
        // animation starts from time 0.
        buyMenuGR.enabled = true;
        buyMenuA.Play("Buy Menu Load", -1, 0f);
        buyMenuC.enabled = true;
    }

    /// <summary>
    /// Unlocks the item recorded by BuyMenu and redraws its button as owned. It then subtracts the
    /// cost from the saved crystal balance. Example: 500 crystals and a 300-cost ship leave 200.
    /// The button reverts to scale 1 because the purchase ends its highlight.
    /// </summary>
    public void ConfirmPurchase()
    {
        if (itemTypeToBuy == "W")
        {
            SaveManager.Instance.UnlockWeapon(selectedWeaponIndex);

            weaponButtons[selectedWeaponIndex].button.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            weaponButtons[selectedWeaponIndex].buttonImage.sprite = equipedSprite;
            weaponButtons[selectedWeaponIndex].price.text = string.Empty;
            weaponButtons[selectedWeaponIndex].price.GetComponentInChildren<Image>().enabled = false;
            SaveManager.Instance.state.crystals -= weaponButtons[selectedWeaponIndex].cost;
        }
        else if (itemTypeToBuy == "Tr")
        {
            SaveManager.Instance.UnlockTrail(selectedTrailIndex);

            trailButtons[selectedTrailIndex].button.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            trailButtons[selectedTrailIndex].buttonImage.sprite = equipedSprite;
            trailButtons[selectedTrailIndex].price.text = string.Empty;
            trailButtons[selectedTrailIndex].price.GetComponentInChildren<Image>().enabled = false;
            SaveManager.Instance.state.crystals -= trailButtons[selectedTrailIndex].cost;
        }
        else if (itemTypeToBuy == "S")
        {
            SaveManager.Instance.UnlockShip(selectedShipIndex);

            shipButtons[selectedShipIndex].button.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            shipButtons[selectedShipIndex].buttonImage.sprite = equipedSprite;
            shipButtons[selectedShipIndex].price.text = string.Empty;
            shipButtons[selectedShipIndex].price.GetComponentInChildren<Image>().enabled = false;
            SaveManager.Instance.state.crystals -= shipButtons[selectedShipIndex].cost;
        }
        else if (itemTypeToBuy == "A")
        {
            SaveManager.Instance.UnlockAbility(selectedAbilityIndex);

            abilityButtons[selectedAbilityIndex].button.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            abilityButtons[selectedAbilityIndex].buttonImage.sprite = equipedSprite;
            abilityButtons[selectedAbilityIndex].price.text = string.Empty;
            abilityButtons[selectedAbilityIndex].price.GetComponentInChildren<Image>().enabled = false;
            SaveManager.Instance.state.crystals -= abilityButtons[selectedAbilityIndex].cost;
        }
        else if (itemTypeToBuy == "To")
        {
            SaveManager.Instance.UnlockTower(selectedTowerIndex);

            towerButtons[selectedTowerIndex].button.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            towerButtons[selectedTowerIndex].buttonImage.sprite = equipedSprite;
            towerButtons[selectedTowerIndex].price.text = string.Empty;
            towerButtons[selectedTowerIndex].price.GetComponentInChildren<Image>().enabled = false;
            SaveManager.Instance.state.crystals -= towerButtons[selectedTowerIndex].cost;
        }

        // Plays the purchase sound and the particle effect on the highlighted button regardless of
        // which branch ran.
        SaveManager.Instance.buySound.Play();
        currentlySelectedButton.GetComponent<ParticleSystem>().Play();

        // The dialog stops taking clicks immediately, and its canvas is hidden only after the 0.5
        // second fade.
        buyMenuGR.enabled = false;
        buyMenuA.Play("Buy Menu Fade", -1, 0f);

        StartCoroutine(DisableCanvas(buyMenuC, 0.5f));
    }

    /// <summary>
    /// Undoes only the highlight scale on the selected button. Nothing is unlocked or spent, and
    /// the dialog closes the same way as after a purchase.
    /// </summary>
    public void CancelPurchase()
    {
        switch (itemTypeToBuy)
        {
            case "W":
                weaponButtons[selectedWeaponIndex].button.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                break;

            case "Tr":
                trailButtons[selectedTrailIndex].button.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                break;

            case "S":
                shipButtons[selectedShipIndex].button.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                break;

            case "A":
                abilityButtons[selectedAbilityIndex].button.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                break;

            case "To":
                towerButtons[selectedTowerIndex].button.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                break;
        }

        buyMenuGR.enabled = false;
        buyMenuA.Play("Buy Menu Fade", -1, 0f);

        StartCoroutine(DisableCanvas(buyMenuC, 0.5f));
    }

    /// <summary>
    /// Stores the index first so BuyMenu and ConfirmPurchase use it. An owned weapon returns with
    /// nothing else done in this method, and only an unowned weapon opens the buy dialog.
    /// </summary>
    public void OnWeaponSelect(int currentIndex)
    {
        selectedWeaponIndex = currentIndex;

        if (SaveManager.Instance.IsWeaponOwned(currentIndex))
        {
            return;
        }

        BuyMenu("W");
    }

    /// <summary>
    /// Writes the equipped trail index into the save state and draws that button as owned by
    /// clearing its price and swapping its sprite. The index must be inside trailButtons.
    /// </summary>
    private void SetTrail(int index)
    {
        SaveManager.Instance.state.equipedTrailIndex = index;
        trailButtons[index].price.text = string.Empty;
        trailButtons[index].buttonImage.sprite = equipedSprite;
    }

    /// <summary>
    /// An owned trail is equipped immediately through SetTrail. An unowned trail opens the buy
    /// dialog instead.
    /// </summary>
    public void OnTrailSelect(int currentIndex)
    {
        selectedTrailIndex = currentIndex;

        if (SaveManager.Instance.IsTrailOwned(currentIndex))
        {
            SetTrail(currentIndex);
            return;
        }

        BuyMenu("Tr");
    }

    /// <summary>
    /// Writes the equipped ship index into the save state and redraws that button. The index must
    /// be inside shipButtons.
    /// </summary>
    private void SetShip(int index)
    {
        SaveManager.Instance.state.equipedShipIndex = index;
        shipButtons[index].price.text = string.Empty;
        shipButtons[index].buttonImage.sprite = equipedSprite;
    }

    /// <summary>
    /// An owned ship is equipped at once, and an unowned ship opens the buy dialog.
    /// </summary>
    public void OnShipSelect(int currentIndex)
    {
        selectedShipIndex = currentIndex;

        if (SaveManager.Instance.IsShipOwned(currentIndex))
        {
            SetShip(currentIndex);
            return;
        }

        BuyMenu("S");
    }

    /// <summary>
    /// Writes the equipped ability index into the save state and redraws that button. The index
    /// must be inside abilityButtons.
    /// </summary>
    private void SetAbility(int index)
    {
        SaveManager.Instance.state.equipedAbilityIndex = index;
        abilityButtons[index].price.text = string.Empty;
        abilityButtons[index].buttonImage.sprite = equipedSprite;
    }

    /// <summary>
    /// An owned ability is equipped at once, and an unowned ability opens the buy dialog.
    /// </summary>
    public void OnAbilitySelect(int currentIndex)
    {
        selectedAbilityIndex = currentIndex;

        if (SaveManager.Instance.IsAbilityOwned(currentIndex))
        {
            SetAbility(currentIndex);
            return;
        }

        BuyMenu("A");
    }

    /// <summary>
    /// Writes the equipped tower index into the save state and redraws that button. The index must
    /// be inside towerButtons.
    /// </summary>
    private void SetTower(int index)
    {
        SaveManager.Instance.state.equipedTowerIndex = index;
        towerButtons[index].price.text = string.Empty;
        towerButtons[index].buttonImage.sprite = equipedSprite;
    }

    /// <summary>
    /// An owned tower is equipped at once, and an unowned tower opens the buy dialog.
    /// </summary>
    public void OnTowerSelect(int currentIndex)
    {
        selectedTowerIndex = currentIndex;

        if (SaveManager.Instance.IsTowerOwned(currentIndex))
        {
            SetTower(currentIndex);
            return;
        }

        BuyMenu("To");
    }

    /// <summary>
    /// Raises the raycast blocker and waits the delay, which every caller gives as 0.5 seconds. It
    /// then lowers the blocker and stops drawing the canvas. WaitForSeconds counts scaled time, so
    /// with Time.timeScale at 0 the canvas stays drawn and the blocker stays up.
    /// </summary>
    IEnumerator DisableCanvas(Canvas canvas, float delay)
    {
        raycastBlocker.SetActive(true);
        yield return new WaitForSeconds(delay);
        raycastBlocker.SetActive(false);
        canvas.enabled = false;
    }

    /// <summary>
    /// Serializable so the button arrays can be filled in the inspector. cost is compared against
    /// the crystal balance and subtracted on purchase. price holds the cost text with the currency
    /// icon in its hierarchy, and button's GameObject is the one scaled for highlighting and asked
    /// for a ParticleSystem.
    /// </summary>
    [System.Serializable]
    public class StoreItem
    {
        public int cost;
        public Image buttonImage;
        public Text price;
        public Button button;
    }
}
