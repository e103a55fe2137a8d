/*
 * Builds and keeps the ship store and hangar (inventory) thumbnail lists inside the RoomStore UI,
 * and handles buying, instant unlocking and placing ships onto station platforms. A lazily created
 * shared instance loads the ship sprites into a name-keyed dictionary when it is constructed.
 * InitializeShipInfo fills the store content and first calls EnableOrDisableShipHanger, which
 * shows the hangar tab and builds inventory thumbnails only when at least one ship is in
 * inventory. RefreshShipStoreOnOpen reinitialises the existing thumbnails and moves unlocked ships
 * to the top. BuyShip checks platform space and resources, records the purchase and places the
 * ship; after the tutorial, a shortfall hands BuyShipStoreLinked to a popup as a retry callback.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;

public class ShipStore
{
    /// <summary>
    /// Set at the start of every BuyShip call, before any early return, so that BuyShipStoreLinked
    /// can retry the same ship from the insufficient-resource popup.
    /// </summary>
    private string _shipCodeForStoreLinke;

    private Sprite[] shipSprites;
    /// <summary>
    /// Keyed by sprite name; Dictionary.Add throws if two sprites in the array share a name.
    /// </summary>
    public Dictionary<string, Sprite> shipImages;

    private static ShipStore _instance = null;
    
    public List<ShipThumbnail> allShipThumbnails;
    public List<ShipThumbnail> allInventoryShipThumbnails;
    /// <summary>
    /// Read from the master values each time InitializeShipInfo runs.
    /// </summary>
    public int shipScrapCostDivider;

    /// <summary>
    /// Created on the first RefreshShipStoreOnOpen and emptied again by
    /// CheckAndArrangeUnlockShipOnhirearchy, so it holds entries only during a refresh.
    /// </summary>
    private Dictionary<string, Transform> unlockShipDict;
    /// <summary>
    /// True means no known ship code was found in inventory on the last EnableOrDisableShipHanger
    /// scan.
    /// </summary>
    private bool isShipInventoryEmpty = true;
    public ShipStore()
    {
        // The array must be non-null because the loop reads its Length.
        shipSprites = ResourceDatabase.Instance().GetSpriteArray("PvPShips");
        shipImages = new Dictionary<string, Sprite>();
        for (int i = 0; i < shipSprites.Length; i++)
        {
            shipImages.Add(shipSprites[i].name, shipSprites[i]);
        }
    }

    /// <summary>
    /// Creates the instance on first use; later calls return that same object.
    /// </summary>
    public static ShipStore Instance()
    {
        if (_instance == null)
        {
            _instance = new ShipStore();
        }
        return _instance;
    }

    public void EnableOrDisableShipHanger()
    {
        // Reset before each scan so that a hangar that has become empty hides its tab again.
        isShipInventoryEmpty = true;
        List<string> shipsCode = GameInfoController.Instance().GetShipsDataDict().Keys.ToList();
        // Stops at the first ship in inventory, because only emptiness matters here.
        for (int i = 0; i < shipsCode.Count; i++)
        {
            bool isShipInventory = SessionShipSavedData.Instance().IsShipInInventory(shipsCode[i]);
            if (isShipInventory)
            {
                isShipInventoryEmpty = false;
                break;
            }
        }
        // The tab is located by child name; if it is missing, Find returns null and SetActive
        // throws.
        RoomStore.Instance._tabHolderObj.transform.Find("ShipInventoryTab").gameObject.SetActive(!isShipInventoryEmpty);
        if (!isShipInventoryEmpty)
        {
            // When the hangar is empty, allInventoryShipThumbnails is not rebuilt here.
            InitializeInventoryInfo();            
        }        
    }
    
    public void InitializeShipInfo()
    {
        shipScrapCostDivider = MVController.Instance().getMasterValueBasedOnKey("ShipScrapCostDivider");
        // Sorted ascending by noOfRooms, so newly created thumbnails are parented in that order,
        // smallest ships first.
        List<ShipDataStruct> _shipData = GameInfoController.Instance().GetShipsDataDict().Values.OrderBy(x => x.noOfRooms).ToList();        
        // Runs before the store list is built, so the hangar tab and inventory thumbnails are set
        // up first.
        EnableOrDisableShipHanger();
        allShipThumbnails = new List<ShipThumbnail>();
        // Existing children are reused only when their count equals the number of ship records.
        // With 12 ships and 12 children they are reinitialised from their names; with 11 children
        // the else branch creates 12 new thumbnails.
        if (RoomStore.Instance._shipContentObj.transform.childCount == _shipData.Count)
        {            
            // GetComponentInChildren<Transform>() returns this transform itself, and enumerating a
            // Transform yields its direct children.
            foreach (Transform child in RoomStore.Instance._shipContentObj.transform.GetComponentInChildren<Transform>())
            {
                if (child.GetComponent<ShipThumbnail>() != null)                                   
                {
                    // Relies on each child being named with its ship code, as set when it was
                    // created.
                    child.GetComponent<ShipThumbnail>().InitShipThumbnail(child.name);
                    if (!allShipThumbnails.Contains(child.GetComponent<ShipThumbnail>()))
                        allShipThumbnails.Add(child.GetComponent<ShipThumbnail>());
                }
            }
        }

        else
        {
            // Otherwise one thumbnail is instantiated from the prefab for every ship record.
            GameObject tempObj = Resources.Load("Prefabs/FleetSetup/ShipNew") as GameObject;
            for (int i = 0; i < _shipData.Count; i++)
            {
                ShipDataStruct tempStruct = _shipData[i];
                GameObject go = Object.Instantiate(tempObj);
                // The object name carries the ship code; RefreshShipStoreOnOpen and
                // UpdateBuyButtonStatus look thumbnails up by this name.
                go.name = tempStruct.code;
                go.transform.SetParent(RoomStore.Instance._shipContentObj.transform);
                // SetParent keeps world scale by default, so local scale is reset to one to match
                // the layout.
                go.transform.localScale = Vector3.one;
                go.GetComponent<ShipThumbnail>().InitShipThumbnail(tempStruct.code);
                if (!allShipThumbnails.Contains(go.GetComponent<ShipThumbnail>()))
                    allShipThumbnails.Add(go.GetComponent<ShipThumbnail>());
            }
        }
    }

    /// <summary>
    /// Reinitialises every store and hangar thumbnail from its name, then reorders the store so
    /// unlocked ships come first.
    /// </summary>
    public void RefreshShipStoreOnOpen()
    {        
        foreach (Transform child in RoomStore.Instance._shipContentObj.transform.GetComponentInChildren<Transform>())
        {
            if (child.GetComponent<ShipThumbnail>() != null)
            {
                child.GetComponent<ShipThumbnail>().InitShipThumbnail(child.name);
                if (unlockShipDict == null)
                    unlockShipDict = new Dictionary<string, Transform>();
                // Unlocked ships are gathered in hierarchy order; keying by name skips a duplicate
                // name.
                bool _shipStatus = SessionShipSavedData.Instance().GetShipUnlockStatus(child.name);
                if (_shipStatus && !unlockShipDict.ContainsKey(child.name))
                {
                    unlockShipDict.Add(child.name, child);                    
                }
            }
        }
        foreach (Transform child in RoomStore.Instance._inventoryShipsConentObj.transform.GetComponentInChildren<Transform>())
        {
             if (child.GetComponent<ShipThumbnail>() != null)
                child.GetComponent<ShipThumbnail>().InitShipThumbnailForInventory(child.name);
        }
        // Must run after the collection loop, since it consumes and clears unlockShipDict.
        CheckAndArrangeUnlockShipOnhirearchy();
    }
    /// <summary>
    /// Places each collected ship at sibling index 0, 1, 2 and so on, in dictionary enumeration
    /// order. For example, unlocked ships at indices 3 and 7 move to 0 and 1, and the rest shift
    /// down.
    /// </summary>
    private void CheckAndArrangeUnlockShipOnhirearchy()
    {
        if (unlockShipDict != null)
        {
            if (unlockShipDict.Count > 0)
            {
                for (int i = 0; i < unlockShipDict.Count; i++)
                {
                    unlockShipDict.ElementAt(i).Value.SetSiblingIndex(i);
                }
            }
        }
        // Cleared so the next refresh rebuilds the set from the current unlock status.
        if (unlockShipDict != null)
            unlockShipDict.Clear();
    }
  
    /// <summary>
    /// Collects the codes of ships that are in inventory, then rebuilds the hangar children when
    /// their count differs, or else adopts the existing children.
    /// </summary>
    private void InitializeInventoryInfo()
    {        
        List<string> _shipCodes = new List<string>();
        List<string> shipsCode = GameInfoController.Instance().GetShipsDataDict().Keys.ToList();        
        allInventoryShipThumbnails = new List<ShipThumbnail>();
        int noofships = 0;
        for (int i = 0; i < shipsCode.Count; i++)
        {
            bool isShipInventory = SessionShipSavedData.Instance().IsShipInInventory(shipsCode[i]);
            if (isShipInventory)
            {
                noofships++;
                _shipCodes.Add(shipsCode[i]);
            }
        }
        // On a count mismatch every child is destroyed and recreated. Object.Destroy takes effect
        // at the end of the frame, so the old children still exist during this call.
        if (RoomStore.Instance._inventoryShipsConentObj.transform.childCount != _shipCodes.Count)
        {
            foreach (Transform child in RoomStore.Instance._inventoryShipsConentObj.transform)
                Object.Destroy(child.gameObject);
            for (int i = 0; i < _shipCodes.Count; i++)
            {
                GameObject tempObj = Resources.Load("Prefabs/FleetSetup/ShipNew") as GameObject;
                GameObject go = Object.Instantiate(tempObj);
                go.name = _shipCodes[i];
                go.transform.SetParent(RoomStore.Instance._inventoryShipsConentObj.transform);
                go.transform.localScale = Vector3.one;
                go.GetComponent<ShipThumbnail>().InitShipThumbnailForInventory(_shipCodes[i]);
                // Inventory thumbnails show no unlock requirement, so that label is blanked.
                go.transform.Find("Bg/Background/To Unlock").GetComponent<Text>().text = string.Empty;
                if (!allInventoryShipThumbnails.Contains(go.GetComponent<ShipThumbnail>()))
                    allInventoryShipThumbnails.Add(go.GetComponent<ShipThumbnail>());
            }
        }
        else
        {
            // The list was just recreated, so every direct child is added and has its unlock label
            // blanked.
            foreach (Transform child in RoomStore.Instance._inventoryShipsConentObj.transform.GetComponentInChildren<Transform>())
            {
                if (!allInventoryShipThumbnails.Contains(child.GetComponent<ShipThumbnail>()))
                {
                    allInventoryShipThumbnails.Add(child.GetComponent<ShipThumbnail>());
                    child.transform.Find("Bg/Background/To Unlock").GetComponent<Text>().text = string.Empty;
                }
            }
        }
        _shipCodes.Clear();
        _shipCodes = null;
    }
    /// <summary>
    /// Appends a single hangar thumbnail for the code without rechecking the child count.
    /// </summary>
    public void PlaceShipToInventory(string shipCode)
    {
        GameObject tempObj = Resources.Load("Prefabs/FleetSetup/ShipNew") as GameObject;
        GameObject go = Object.Instantiate(tempObj);
        go.name = shipCode;
        go.transform.SetParent(RoomStore.Instance._inventoryShipsConentObj.transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.GetComponent<ShipThumbnail>().InitShipThumbnailForInventory(shipCode);
        // Created here if the inventory list was never built because the hangar was empty.
        if (allInventoryShipThumbnails == null)
            allInventoryShipThumbnails = new List<ShipThumbnail>();
        if (!allInventoryShipThumbnails.Contains(go.GetComponent<ShipThumbnail>()))
            allInventoryShipThumbnails.Add(go.GetComponent<ShipThumbnail>());
    }    
    
    /// <summary>
    /// The ship must have a thumbnail in allInventoryShipThumbnails; otherwise shipThumbnail stays
    /// null and reading its gameObject throws.
    /// </summary>
    public void RemoveShipFromInventory(ShipSessionData ship)
    {
        ShipThumbnail shipThumbnail = null;
        // Matches on the thumbnail's shipCode and takes the first hit.
        for (int i = 0; i < allInventoryShipThumbnails.Count; i++)
        {
            if (allInventoryShipThumbnails[i].shipCode == ship.code)
            {
                shipThumbnail = allInventoryShipThumbnails[i];
                break;
            }
        }
        if(allInventoryShipThumbnails.Contains(shipThumbnail))
            allInventoryShipThumbnails.Remove(shipThumbnail);
        Object.Destroy(shipThumbnail.gameObject);
        // The fleet station is reset after each removal, and the store is disabled once the last
        // hangar thumbnail is gone.
        SpaceStation.Instance().ResetFleetStation();
        if (allInventoryShipThumbnails.Count <= 0)
            Hud.Instance().DisableStore();
    }
    /// <summary>
    /// Moves only the active content panels back to their origin so each list opens scrolled to the
    /// start.
    /// </summary>
    public void ResetShipStoreScroll()
    {
        if (RoomStore.Instance._shipContentObj.activeInHierarchy)
        {
            RoomStore.Instance._shipContentObj.transform.localPosition = Vector2.zero;
        }
        if (RoomStore.Instance._inventoryShipsConentObj.activeInHierarchy)
        {
            RoomStore.Instance._inventoryShipsConentObj.transform.localPosition = Vector2.zero;
        }
    }
    public void BuyShip(string shipCode)
    {
        _shipCodeForStoreLinke = shipCode;
        // With no empty platform, the player sees an alert and nothing is spent or saved.
        if (!SpaceStation.Instance().IsEmptyPlatformAvailable())
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ALERT, false, false);
            PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "POPUP_NO_EMPTY_SLOT", "OK");
            return;
        }
        
        // The indexer throws KeyNotFoundException for an unknown ship code.
        ShipDataStruct shipData = GameInfoController.Instance().GetShipsDataDict()[shipCode];
        Cost shipCost = shipData.shipCost;
        // With the purchase cheat on, the cost is zero, so the resource check always passes.
        if (MainDriver.Instance().IsPurchaseCheatEnabled())
        {
            shipCost = Cost.Zero();
        }

        // While fleet setup is incomplete, a shortfall opens the redirect popup with raw
        // differences and a dilithium value of 0. Cost 500 command against 300 held sends 200; a
        // surplus is sent as a negative number.
        if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData("FLEETSETUPCOMPLETED") && !IsEnoughResourceAvailableForPurchase(shipCost))
        {
            PopUp.Instance().DirectToAnotherScenePopUp(LocalizationManager.Instance.GetText("ALERT_RESOURCE_DEFICIENCY"), "ok", shipCost.command - Hud.Instance()._CollectibleCommand, shipCost.research - Hud.Instance()._CollectibleResearch, shipCost.power - Hud.Instance()._CollectiblePower, 0);
            return;
        }

        if (IsEnoughResourceAvailableForPurchase(shipCost))
        {
            // Passes the ship cost and flag to the HUD, then marks the ship as purchased, unlocked
            // and saved before placing it on the selected platform.
            Hud.Instance().UpdateResources(shipCost.command,shipCost.research, shipCost.power, shipCost.dilithium, true);
            Hud.Instance().ShowPopUpMsg("SV_BUY_SUCCESSFUL", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_NORMAL);
            SessionShipSavedData.Instance().UpdateShipPurchaseStatus(shipCode, true);
			SessionShipSavedData.Instance().UpdateShipUnlockedStatus(shipCode, true);
			SessionShipSavedData.Instance().SaveShipPurchased(shipCode, true);
            SpaceStation.Instance().PlacePurchasedShipOnSelectedPlatform(shipCode, false);
            // Refreshes the buy button of the store thumbnail whose name matches the code.
            UpdateBuyButtonStatus(shipCode);

            // The loader receives the ship's session data under key 0 and the cutscene name under
            // key 1.
            Dictionary<int, System.Object> dict = new Dictionary<int, System.Object>();
            ShipSessionData shipData2 = SessionShipSavedData.Instance().getShipData(shipCode);
            dict.Add(0, shipData2);
            dict.Add(1, "ShipPurchaseCutScene");
            MainDriver.Instance().shipMapAssetDownloader.LoadAssetBundle(dict);

            Dictionary<string, System.Object> analyticsData = new Dictionary<string, System.Object>
            {
                { "Current_level", Hud.Instance()._currentLevel },
                { "Command", shipCost.command },
                { "Research", shipCost.research },
                { "Power", shipCost.power },
                { "Dilithium_Cost", shipCost.dilithium},
                { "Ship_name", shipData.label}
            };
            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SHIP_PURCHASE, analyticsData, false);
            // Costs are negated so that the transaction event records them as spending.
            STGameManager.Instance().TriggerEconamyTransactionEvents("Ship_Purchase", "Purchasing new ship", -shipCost.dilithium, -shipCost.command, -shipCost.research, -shipCost.power, null, shipData.label);
        }
        else
        {
            if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData("FLEETSETUPCOMPLETED"))
            {
                if ((Hud.Instance()._CollectibleCommand < shipCost.command) || (Hud.Instance()._CollectibleResearch < shipCost.research) ||
                    (Hud.Instance()._CollectiblePower < shipCost.power))
                {
                    // Each shortfall is clamped at zero. Cost 300 research against 450 held gives
                    // 0, and cost 80 power against 50 gives 30.
                    PopUp.Instance().DirectToAnotherScenePopUp(LocalizationManager.Instance.GetText("ALERT_RESOURCE_DEFICIENCY"), "OK",
                            shipCost.command - Hud.Instance()._CollectibleCommand > 0 ? (shipCost.command - Hud.Instance()._CollectibleCommand) : 0, shipCost.research - Hud.Instance()._CollectibleResearch > 0 ? (shipCost.research - Hud.Instance()._CollectibleResearch) : 0,
                            shipCost.power - Hud.Instance()._CollectiblePower > 0 ? (shipCost.power - Hud.Instance()._CollectiblePower) : 0,
                            shipCost.dilithium - Hud.Instance()._CollectibleDilithium > 0 ? (shipCost.dilithium - Hud.Instance()._CollectibleDilithium) : 0);
                    return;
                }
            }
            else
            {
                // After the tutorial, the insufficient-resource popup gets BuyShipStoreLinked so
                // the player can retry the stored ship code.
                Hud.Instance().ShowInsufficientResourcePopup(shipCost.command, shipCost.research, shipCost.power, shipCost.dilithium, BuyShipStoreLinked);
                return;
            }
        }
        // Reached only along paths that do not return early, such as a completed purchase.
        SessionShipSavedData.Instance().UpdateFleetShipData();
    }

    void BuyShipStoreLinked()
    {
        BuyShip(_shipCodeForStoreLinke);
    }

    /// <summary>
    /// Compares the thumbnail's GameObject name with the code; allShipThumbnails must already be
    /// built by InitializeShipInfo.
    /// </summary>
    public void UpdateBuyButtonStatus(string shipCode)
    {
        for (int i = 0; i < allShipThumbnails.Count; i++)
        {
            if(allShipThumbnails[i].name == shipCode)
            {
                allShipThumbnails[i].UpdateBuyButton();
                break;
            }
        }
    }

    /// <summary>
    /// Passes the dilithium unlock cost to the HUD, logs the unlock, and turns the pressed button
    /// into a Buy button that calls BuyShip for this ship.
    /// </summary>
    public void UnlockShip(string _shipCode, GameObject buyButton)
    {
        ShipDataStruct shipData = GameInfoController.Instance().GetShipsDataDict()[_shipCode];
        int diliCost = shipData.unlockCost.dilithium;

        if (MainDriver.Instance().IsPurchaseCheatEnabled())
        {
            diliCost = 0;
        }

        buyButton.transform.Find("Text").GetComponent<Text>().text = "Buy";
        // Clears the old listeners so that only the new buy handler fires on the next click.
        buyButton.GetComponent<Button>().onClick.RemoveAllListeners();
        buyButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_GENERIC_COLLECTION, false, false, 1f);
            TweenAnimationManager.Instance().ButtonFeedback(buyButton.transform, Vector3.one, Vector3.one * 0.8f);
            BuyShip(_shipCode);
        });

        Hud.Instance().UpdateResources(0, 0, 0, diliCost, true);

        Dictionary<string, System.Object> analyticsData = new Dictionary<string, System.Object>() {
                { "Current_level", Hud.Instance()._currentLevel },
                { "Dilithium_Cost", diliCost},
                { "Ship_name", shipData.label}
            };
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SHIP_INSTANT_UNLOCK, analyticsData, false);
    }

    /// <summary>
    /// All four resources must be at least the cost; equal amounts are enough.
    /// </summary>
    bool IsEnoughResourceAvailableForPurchase(Cost shipCost)
    {
        bool isEnoughMiningResourceAvailable = false;
        if (Hud.Instance()._CollectibleCommand >= shipCost.command && Hud.Instance()._CollectibleResearch >= shipCost.research && Hud.Instance()._CollectiblePower >= shipCost.power && Hud.Instance()._CollectibleDilithium >= shipCost.dilithium)
            isEnoughMiningResourceAvailable = true;
        return isEnoughMiningResourceAvailable;
    }
    /// <summary>
    /// The thumbnail whose info panel was toggled last, used so that only one panel stays open at a
    /// time.
    /// </summary>
    public ShipThumbnail prevShipThumbnail;   
    /// <summary>
    /// Heights 500 and 900 stand for collapsed and expanded. Opening a different thumbnail
    /// collapses the previous one, then toggles the new one by its current height.
    /// </summary>
    public void InfoButtonAction(ShipThumbnail shipThumbnail, string scrollType)
    {
        if (prevShipThumbnail != null && prevShipThumbnail != shipThumbnail)
        {
            shipThumbnail.isInfoPanelOpened = false;
            prevShipThumbnail.GetComponent<LayoutElement>().preferredHeight = 500;
            prevShipThumbnail.ShowOrHideInfoPanel(false);
        }
        prevShipThumbnail = shipThumbnail;

        // Only a height of exactly 500 counts as collapsed; any other height collapses the panel.
        if (shipThumbnail.GetComponent<LayoutElement>().preferredHeight == 500)
        {
            shipThumbnail.isInfoPanelOpened = true;
            shipThumbnail.GetComponent<LayoutElement>().preferredHeight = 900;
            shipThumbnail.ShowOrHideInfoPanel(true);
        }
        else
        {
            shipThumbnail.isInfoPanelOpened = false;
            shipThumbnail.GetComponent<LayoutElement>().preferredHeight = 500;
            shipThumbnail.ShowOrHideInfoPanel(false);
        }
        // The scroll type picks the store or the hangar scroll view to snap within; any other
        // value skips snapping.
        if (scrollType == "SHIP")
        {
            shipThumbnail.SnapToParticularElement(shipThumbnail.gameObject.GetComponent<RectTransform>(), RoomStore.Instance._shipContentObj.GetComponent<RectTransform>(), RoomStore.Instance._shipScrollPanel.GetComponent<ScrollRect>());
        }
        else if (scrollType == "HANGAR")
        {
            shipThumbnail.SnapToParticularElement(shipThumbnail.gameObject.GetComponent<RectTransform>(), RoomStore.Instance._inventoryShipsConentObj.GetComponent<RectTransform>(), RoomStore.Instance._inventoryShipsScrollPanel.GetComponent<ScrollRect>());
        }
    }

    /// <summary>
    /// With a free platform, moves the ship from inventory to the station and saves the fleet;
    /// otherwise only an alert message is shown.
    /// </summary>
    public void PlaceShipOnPlatform(string _shipCode)
    {
        if (SpaceStation.Instance().IsEmptyPlatformAvailable())
        {
            FleetBattleSetup.Instance().PlaceShipFromInventoryToStation(_shipCode);
            SpaceStation.Instance().PlacePurchasedShipOnSelectedPlatform(_shipCode, true);
            SessionShipSavedData.Instance().UpdateFleetShipData();
        }
        else
        {
            Hud.Instance().ShowPopUpMsg("ALERT_NO_SPACE", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
        }
    }
}
