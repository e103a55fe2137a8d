/*
 * Drives a ship options panel that opens over the ship on the selected station platform. When the
 * panel is enabled it hides that platform's timer and moves itself to the ship's screen position.
 * It then waits until `Start` has cached its UI references, loads the ship's session data, fills
 * in the stats, wires the buttons for the ship's current state and rebuilds the officer slots. The
 * officer methods change `ship.officersAssigned` and the slot widgets together. They save the ship
 * through `SessionShipSavedData` and the officer through `SessionOfficerSavedData`, so both
 * records stay in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShipOption : MonoBehaviour
{
    /// <summary>
    /// Platform picked from `SpaceStation` each time the panel is enabled; `OnDisable` uses it to
    /// show that platform's timer again.
    /// </summary>
    private PVPShipPlatform currentShip;
    private Transform officerSlotHolder;
    private Text shipNameText, shipHealthText, shipShieldText, speedUpCostText;
    private Text upgradeButtonTxt;
    private GameObject speedUpCostHolder;
    private Button flagShipButton, upgradeButton, inventoryButton, scrapButton;

    /// <summary>
    /// Session snapshot of the ship on the current platform, reloaded on every refresh; officer
    /// assignments change it and then save it.
    /// </summary>
    [HideInInspector]
    public ShipSessionData ship;
    [HideInInspector]
    public OfficerDetails officerDetails;

    [HideInInspector]
    public List<OfficerSlot> officerSlots;

    private void OnEnable()
    {
        // Unity calls `OnEnable` before `Start` on the first activation, so the text and button
        // references may still be null here; the coroutine started from `UpdateShipOption` waits
        // for them.
        currentShip = SpaceStation.Instance().allPlatformArray[SpaceStation.Instance().selectedPlatformIndex];
        currentShip.ShowOrHideTimer(false);
        UpdateShipOption();
    }

    private void OnDisable()
    {
        // Gives back the timer that `OnEnable` hid, and blanks the stat texts so old values don't
        // flash when the panel reopens for another ship.
        currentShip.ShowOrHideTimer(true);
        if (shipNameText != null)
            shipNameText.text = string.Empty;
        if (shipHealthText != null)
            shipHealthText.text = string.Empty;
        if (shipShieldText != null)
            shipShieldText.text = string.Empty;
    }

    //Get all components and perform initialization only once at start
    void Start()
    {

        shipNameText = transform.Find("Top/Ship Name").GetComponent<Text>();
        shipHealthText = transform.Find("Top/HP").GetComponent<Text>();
        shipShieldText = transform.Find("Top/SP").GetComponent<Text>();

        flagShipButton = transform.Find("FlagShipButton").GetComponent<Button>();
        upgradeButton = transform.Find("UpgradeButton").GetComponent<Button>();
        inventoryButton = transform.Find("InventoryButton").GetComponent<Button>();
        scrapButton = transform.Find("ScrapShipButton").GetComponent<Button>();
        // Each button label is set once in upper case and also registered with
        // `LocalizationManager`, so the label can be updated when the language changes.
        inventoryButton.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("UI_INVENTORY").ToUpper();
        LocalizationManager.Instance.AddText(inventoryButton.transform.Find("Text").GetComponent<Text>(), "UI_INVENTORY");
        scrapButton.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("UI_SCRAP").ToUpper();
        LocalizationManager.Instance.AddText(scrapButton.transform.Find("Text").GetComponent<Text>(), "UI_SCRAP");
        flagShipButton.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("UI_FLAG_SHIP").ToUpper();
        LocalizationManager.Instance.AddText(flagShipButton.transform.Find("Text").GetComponent<Text>(), "UI_FLAG_SHIP");

        upgradeButtonTxt = upgradeButton.transform.Find("Text").GetComponent<Text>();

        officerSlotHolder = transform.Find("Assigned/Team Scroll/Viewport/Content");
        speedUpCostHolder = upgradeButton.transform.Find("cost").gameObject;
        // Holds the speed-up cost that `ActivateOnlyUpgradeButton` writes; it is visible only
        // while `ToggleButtonGraphic(true)` keeps its holder active.
        speedUpCostText = speedUpCostHolder.transform.Find("#Dilithium").GetComponent<Text>();


        officerDetails = transform.Find("Assigned/OfficerDetails").GetComponent<OfficerDetails>();
    }

    private void UpdateShipOption()
    {
        // Any exception, such as a missing main camera, is discarded; the panel then stays where
        // it was and the ship info coroutine is never started.
        try
        {
            //Position the ship Option Panel.
            Camera temp = GameObject.Find("MainCamera").GetComponent<Camera>();
            // The ship's world position is turned into a screen point with the main camera, so the
            // panel appears over that ship.
            GetComponent<RectTransform>().position = RectTransformUtility.WorldToScreenPoint(temp, SpaceStation.Instance().currentShipStateMachine.transform.position);

            StartCoroutine(WaitAndUpdateShipInfo());

        }
        catch (System.Exception)
        {
        }
    }

    private IEnumerator WaitAndUpdateShipInfo()
    {
        // Waits frame by frame until `Start` has run, because `OnEnable` can reach this point
        // first.
        while (shipNameText == null || shipHealthText == null || shipShieldText == null)
            yield return null;

        ship = SessionShipSavedData.Instance().getShipData(currentShip.shipCode);
        UpdateShipStats();


        // The panel is re-enabled for different ships, so old listeners are removed first; without
        // this each click would also run every handler added by earlier openings.
        upgradeButton.onClick.RemoveAllListeners();
        flagShipButton.onClick.RemoveAllListeners();
        inventoryButton.onClick.RemoveAllListeners();
        scrapButton.onClick.RemoveAllListeners();

        // The ship's state decides what the upgrade button does: finish construction, upgrade,
        // finish upgrade, repair, or finish repair.
        switch (SpaceStation.Instance().currentShipStateMachine.fs_ShipState)
        {
            case Const.FLEETSETUPSHIP_STATE.CONSTRUCT:
                ActivateOnlyUpgradeButton("UI_FINISH", true, true);

                upgradeButton.onClick.AddListener(() => SpeedUpConstructionAction());
                break;

            case Const.FLEETSETUPSHIP_STATE.IDLE:

                // In the idle state, inventory, flag ship and scrap can be used only when the ship
                // is a fleet ship.
                inventoryButton.interactable = ship.isFleetShip;
                flagShipButton.interactable = ship.isFleetShip;
                scrapButton.interactable = ship.isFleetShip;
                upgradeButtonTxt.text = LocalizationManager.Instance.GetText("UI_UPGRADE");
                LocalizationManager.Instance.AddText(upgradeButtonTxt, "UI_UPGRADE");

                ToggleButtonGraphic(false);

                upgradeButton.onClick.AddListener(() => UpgradeButtonAction());

                #region
                // Counts how many of this ship type's upgrades appear in `ship.usedUpgrades`. For
                // example, 3 associated upgrades with all 3 used gives 3 >= 3, so the fully
                // upgraded label is shown. With no associated upgrades, 0 >= 0 also shows that
                // label.
                int count = 0;

                // The ship code must be a key in this dictionary; if it is not, the indexer throws
                // and the coroutine stops before any listeners are added.
                ShipDataStruct shipData = GameInfoController.Instance().GetShipsDataDict()[currentShip.shipCode];

                ArrayList shipUpgradeNames = shipData.associatedUpgrades;

                for (int i = 0; i < shipUpgradeNames.Count; i++)
                {
                    if (ship.usedUpgrades.Contains(shipUpgradeNames[i].ToString()))
                    {
                        count++;
                    }
                }

                // Both branches leave the upgrade button interactable, so it still opens the
                // store; only the label changes.
                if (count >= shipUpgradeNames.Count)
                {
                    upgradeButton.interactable = true;
                    upgradeButtonTxt.text = LocalizationManager.Instance.GetText("UI_FULLY_UPGRADE");
                    LocalizationManager.Instance.AddText(upgradeButtonTxt, "UI_FULLY_UPGRADE");
                }
                else
                {
                    upgradeButton.interactable = true;
                }
                #endregion
                break;

            case Const.FLEETSETUPSHIP_STATE.UPGRADE:
                ActivateOnlyUpgradeButton("UI_FINISH", true, true);

                upgradeButton.onClick.AddListener(() => SpeedUpUpgradeButtonAction());
                break;

            case Const.FLEETSETUPSHIP_STATE.DAMAGED:
                ActivateOnlyUpgradeButton("UI_REPAIR", false);

                upgradeButton.onClick.AddListener(() => RepairButtonAction());
                break;

            case Const.FLEETSETUPSHIP_STATE.REPAIR:
                ActivateOnlyUpgradeButton("UI_FINISH", true, true);

                upgradeButton.onClick.AddListener(() => SpeedUpRepairButtonAction());
                break;
        }

        // These three listeners are added in every state; in the busy and damaged states
        // `ActivateOnlyUpgradeButton` has already made those buttons non-interactable.
        flagShipButton.onClick.AddListener(() => FlagShipButtonAction());
        inventoryButton.onClick.AddListener(() => HangarButtonAction());
        scrapButton.onClick.AddListener(() => ScrapButtonAction());
        InitializeOfficerSlots();

        // While the fleet setup tutorial is not finished, the tutorial manager is told each time
        // the panel finishes refreshing.
        if (!MainDriver.Instance().IsFleetSetupTutorialCompleted())
        {
            MainDriver.Instance()._tutManager.FireEvent("ENABLED_SHIP_OPTION");
        }
    }

    //This is to initialize accordingly the button when the party ship has been destroyed or under construction.
    //Upgrade Button will display their respective action and cost.
    private void ActivateOnlyUpgradeButton(string upgradeButtonName, bool shouldToggle, bool isSpeedUpButton = false)
    {
        //We disable all the buttons first except for the upgrade button only.
        Button[] allButtons = new Button[] { inventoryButton, flagShipButton, upgradeButton, scrapButton };

        // Every button is disabled first, and then only the upgrade button is enabled again, so
        // the ship can only finish or repair.
        foreach (Button b in allButtons)
        {
            b.interactable = false;
        }
        upgradeButton.interactable = true;
        upgradeButtonTxt.text = LocalizationManager.Instance.GetText(upgradeButtonName);
        LocalizationManager.Instance.AddText(upgradeButtonTxt, upgradeButtonName);

        ToggleButtonGraphic(shouldToggle);

        if (isSpeedUpButton) // Only for speed up button
        {
            // The dilithium price comes from the time left on the current ship's timer, so it
            // reflects the moment the panel opened.
            int cost = STGameManager.Instance().GetRequiredDilithium(SpaceStation.Instance().currentShipStateMachine._timer.getRemainingTime(), Const.Dilithium_Type.NONE);
            speedUpCostText.text = cost.ToString();
            speedUpCostText.alignment = TextAnchor.MiddleLeft;
        }
        else
        {
            speedUpCostText.alignment = TextAnchor.MiddleRight;
        }
    }
    /// <summary>
    /// Turns off all four buttons at once; it changes neither the labels nor the listeners.
    /// </summary>
    public void DisableAllShipOptionButtons()
    {
        upgradeButton.interactable = false;
        flagShipButton.interactable = false;
        scrapButton.interactable = false;
        inventoryButton.interactable = false;
    }
    /// <summary>
    /// Shows value/max only below the maximum. Hull 80 of 100 gives the health label, then
    /// ":80/100"; hull 100 of 100 gives just ":100".
    /// </summary>
    public void UpdateShipStats()
    {
        shipNameText.text = ship.label;
        if (ship.hullValue < ship.maxHullValue)
        {
            shipHealthText.text = LocalizationManager.Instance.GetText("HEALTH_POINTS") + ":" + ship.hullValue + "/" + ship.maxHullValue;
        }
        else
        {
            shipHealthText.text = LocalizationManager.Instance.GetText("HEALTH_POINTS") + ":" + ship.hullValue;
        }
        if (ship.shieldValue < ship.maxShieldValue)
        {
            shipShieldText.text = LocalizationManager.Instance.GetText("SHIELD_POINTS") + ":" + ship.shieldValue + "/" + ship.maxShieldValue;
        }
        else
        {
            shipShieldText.text = LocalizationManager.Instance.GetText("SHIELD_POINTS") + ":" + ship.shieldValue;
        }
    }

    private void DeleteAllPreviousOfficerSlot()
    {
        officerSlots.Clear();
        // `GetComponentInChildren<Transform>` returns the holder's own transform, and iterating a
        // transform visits its direct children. Only children that carry `OfficerSlot` are
        // destroyed. Unity destroys them at the end of the frame.
        foreach (Transform child in officerSlotHolder.GetComponentInChildren<Transform>())
        {
            if (child.GetComponent<OfficerSlot>() != null)
                Destroy(child.gameObject);
        }
    }

    private void InitializeOfficerSlots()
    {
        DeleteAllPreviousOfficerSlot();

        // Replaces the list that was just cleared, with its capacity preset to the number of
        // slots.
        officerSlots = new List<OfficerSlot>(ship.officerSlots);

        for (int i = 0; i < ship.officerSlots; i++)
        {
            // Loads and instantiates the slot prefab from Resources once for each slot the ship
            // has.
            GameObject tempPrefabRef = Instantiate(Resources.Load("Prefabs/FleetSetUp/FleetOfficerSlot")) as GameObject;

            tempPrefabRef.transform.SetParent(officerSlotHolder);
            // After parenting, position and scale are reset so the slot sits in the scroll
            // content's layout at its natural size.
            tempPrefabRef.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            tempPrefabRef.transform.localScale = Vector3.one;

            officerSlots.Add(tempPrefabRef.GetComponent<OfficerSlot>());
        }

        if (ship.officersAssigned != null)
        {
            // Officer i goes into slot i, so this needs at least as many slots as assigned
            // officers.
            for (int i = 0; i < ship.officersAssigned.Count; i++)
            {
                string officerCode = ship.officersAssigned[i].ToString();
                if (!SpaceStation.Instance().officerImage.ContainsKey(officerCode))
                {
                    // Codes with no image fall back to the image stored under "o11", but the slot
                    // still records the real officer code.
                    officerCode = "o11";
                }
                officerSlots[i].GetComponent<OfficerSlot>().Occupy(SpaceStation.Instance().officerImage[officerCode], ship.officersAssigned[i].ToString());
            }
        }

    }

    /// <summary>
    /// Puts the officer into the first empty slot and returns true. When every slot is taken, it
    /// shows a popup and returns false.
    /// </summary>
    public bool AssignOfficerToPVPShip(OfficerStatsItem officerStats)
    {
        bool canAssignOfficerToShip = false;
        int emptySlotFound = 0;

        for (int i = 0; i < officerSlots.Count; i++)
        {
            if (officerSlots[i].GetComponent<OfficerSlot>().IsEmpty())
            {
                // The slot, the ship's officer list, the officer's `shipAssigned` label and both
                // saved records are all updated together; `break` limits this to one slot.
                officerSlots[i].GetComponent<OfficerSlot>().Occupy(officerStats.officerImage.sprite, officerStats.currentOfficerData.code);
                ship.officersAssigned.Add(officerStats.currentOfficerData.code);
                emptySlotFound++;

                SessionOfficerData temp = SessionOfficerSavedData.Instance().getOfficerData(officerStats.currentOfficerData.code);
                temp.shipAssigned = ship.label;
                canAssignOfficerToShip = true;

                SessionOfficerSavedData.Instance().UpdateOfficerData(temp);
                SessionShipSavedData.Instance().UpdateShipData(ship.code, ship, true);

                // Removes the officer from the AM assignment it may hold, so the officer is not
                // assigned in two places.
                SessionCommon.Instance().UpdateAMAssignedOfficer(officerStats.currentOfficerData.code, MISSION_OFFICER.REMOVE);
                break;
            }
        }

        if (emptySlotFound == 0)
        {
            Hud.Instance().ShowPopUpMsg("POPUP_OFFICERSLOT_NOTEMPTY", 4f, Color.red);
            canAssignOfficerToShip = false;
        }

        return canAssignOfficerToShip;
    }

    /// <summary>
    /// Handles an officer dropped onto a specific slot widget; the dropped officer is assigned only
    /// if that slot is empty.
    /// </summary>
    public void PlaceOfficerIntoSlot(GameObject slot, DraggedOfficerForSelection draggedOfficerData)
    {
        for (int i = 0; i < officerSlots.Count; i++)
        {
            if (officerSlots[i].Equals(slot.GetComponent<OfficerSlot>()))
            {
                if (officerSlots[i].GetComponent<OfficerSlot>().IsEmpty())
                {
                    string officerCode = draggedOfficerData.GetOfficerCode();
                    ship.officersAssigned.Add(officerCode);

                    officerSlots[i].GetComponent<OfficerSlot>().Occupy(draggedOfficerData.GetOfficerImage(), officerCode);

                    SessionOfficerData temp = SessionOfficerSavedData.Instance().getOfficerData(officerCode);
                    temp.shipAssigned = ship.label;

                    SessionOfficerSavedData.Instance().UpdateOfficerData(temp);

                    SessionCommon.Instance().UpdateAMAssignedOfficer(temp.code, MISSION_OFFICER.REMOVE);


                    // Marks every store entry for this officer as assigned, so its button reflects
                    // the new assignment.
                    for (int j = 0; j < RoomStore.Instance.officerStatsList.Count; j++)
                    {
                        if (RoomStore.Instance.officerStatsList[j].currentOfficerData.code == officerCode)
                        {
                            RoomStore.Instance.officerStatsList[j].ToggleButtonToAssignOrUnAssign(true);
                        }
                    }
                }
                else
                {
                    Hud.Instance().ShowPopUpMsg("POPUP_OFFICERSLOT_NOTEMPTY", 4f, Color.red);
                }

                // Slot highlights are cleared once the drop has been handled, whether or not the
                // officer was placed.
                ClearOfficerSlotHighlight();
                break;
            }
        }

        // The ship is saved even when no slot matched or the target slot was occupied.
        SessionShipSavedData.Instance().UpdateShipData(ship.code, ship, true);
    }

    public void UnAssignOfficerFromPVPShip(OfficerStatsItem officerStats)
    {
        // The officer's own ship assignment is cleared before the slots are searched, so this
        // happens even if no slot holds that officer.
        SessionOfficerSavedData.Instance().ClearOfficerAssignedShipData(officerStats.currentOfficerData.code);

        for (int i = 0; i < officerSlots.Count; i++)
        {
            // A slot is vacated only while the code is still in `ship.officersAssigned`, so each
            // removal from the list pairs with one vacated slot.
            if (officerSlots[i].GetComponent<OfficerSlot>().occupiedOfficerCode == officerStats.currentOfficerData.code && ship.officersAssigned.Contains(officerStats.currentOfficerData.code))
            {
                ship.officersAssigned.Remove(officerStats.currentOfficerData.code);
                officerSlots[i].GetComponent<OfficerSlot>().Vacate();
            }
        }

        SessionShipSavedData.Instance().UpdateShipData(ship.code, ship, true);

		Dictionary<string, object> parameters;

        // The analytics event records the HUD's current level, the label of the ship shown in the
        // HUD's ship option, and the officer's label.
        Dictionary<string,object> tempDict = new Dictionary<string, object>()
        {
            {"Current_level", Hud.Instance()._currentLevel},
            {"Ship_name", Hud.Instance().shipOption.ship.label},
            {"Officer_name", officerStats.currentOfficerData.label}
        };

        parameters = tempDict;

        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SHIP_OFFICER_UNASSIGN, parameters, false);
        STGameManager.Instance().TriggerNavActionsEvent("Ship Store", officerStats.currentOfficerData.label, "ship_name: " + Hud.Instance().shipOption.ship.label + " officer_name: " + officerStats.currentOfficerData.label, "Fleet Setup", "Officer UnAssigned from Ship");
    }

    public void ClearOfficerSlotHighlight()
    {
        // Null-checked because this can be called before any slots have been built.
        if (officerSlots != null)
        {
            for (int i = 0; i < officerSlots.Count; i++)
            {
                officerSlots[i].Glow(false);
            }
        }
    }

    /// <summary>
    /// Each click handler below only forwards to a singleton; the current `ship` snapshot is passed
    /// wherever the popup acts on a specific ship.
    /// </summary>
    private void UpgradeButtonAction()
    {
        Hud.Instance().ShowStore(3);
    }

    private void RepairButtonAction()
    {
        FleetBattleSetup.Instance().ShowRepairPopUp(ship);
    }

    private void SpeedUpConstructionAction()
    {
        FleetBattleSetup.Instance().ShipConstructionSpeedUpPopUp();
    }

    private void SpeedUpRepairButtonAction()
    {
        FleetBattleSetup.Instance().ShowRepairSpeedUpPopup();
    }

    private void SpeedUpUpgradeButtonAction()
    {
        FleetBattleSetup.Instance().ShowSpeedUpUpgradePopUp();
    }

    private void FlagShipButtonAction()
    {
        FleetBattleSetup.Instance().ShowSwapShipPopup(ship);
    }

    private void HangarButtonAction()
    {
        FleetBattleSetup.Instance().ShowMoveShipToInventoryPopUp(ship);
    }

    private void ScrapButtonAction()
    {
        FleetBattleSetup.Instance().ScrapShip(ship);
    }

    public void ToggleButtonGraphic(bool isSpeedUp)
    {
        // The speed-up look narrows the label to 185 wide and aligns it left, which leaves room
        // for the dilithium cost next to it. The normal look uses 285 wide, centred text and hides
        // the cost.
        if (isSpeedUp)
        {
            Sprite temp = ResourceDatabase.Instance().GetSprite("SpeedUpBtn");
            upgradeButton.GetComponent<Image>().sprite = temp;
            speedUpCostHolder.SetActive(true);
            upgradeButtonTxt.GetComponent<RectTransform>().sizeDelta = new Vector2(185f, 90f);
            upgradeButtonTxt.alignment = TextAnchor.MiddleLeft;
        }
        else
        {
            Sprite temp2 = ResourceDatabase.Instance().GetSprite("buttonActive");
            upgradeButton.GetComponent<Image>().sprite = temp2;
            speedUpCostHolder.SetActive(false);
            upgradeButtonTxt.GetComponent<RectTransform>().sizeDelta = new Vector2(285f, 90f);
            upgradeButtonTxt.alignment = TextAnchor.MiddleCenter;
        }
    }
}
