/*
 * Drives one card in the room store or inventory list. Init finds the card's child UI, reads the
 * room's static data and its saved unlock state, then calls Refresh. Refresh prices the next
 * purchase and hands off to unlockBasedOnLevel. That method compares the player's level, the saved
 * purchase count and the per-tier counts in unlockLevelData to decide whether the card is
 * buildable, waiting for a later level, or at its overall cap. UpdateBuildButtonTextAndCostDetails
 * then shows resource costs, a dilithium unlock price or nothing. BuildButtonAction places an
 * inventory room, spends dilithium on an instant unlock, or buys and places a new room, while
 * holding the card for about 0.6 seconds starts a drag through the room store instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Contains methods that update views for individual rooms in Room Store
/// Room are unavailable, locked or available depending on the user's progress in the game
/// if room place quantity limit is reached, then the locked button is hidden 
/// number of rooms that can be placed is updated currentLevel reached by the user in the game  
/// increase in level unlocks rooms 
/// </summary>
public class RoomThumbnail : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Cached in Init; Refresh, the cost checks and BuildButtonAction read the player's level,
    /// resources and cost multipliers from it, so Init must run before any of them.
    /// </summary>
    private Hud hudInstance;
    public string ID;
    /// <summary>
    /// Grows by five times the frame time while the pointer is held; Update starts a drag once it
    /// passes 3.
    /// </summary>
    private float holdCounter;
    /// <summary>
    /// Set by OnPointerDown only when the card may be dragged; cleared on pointer up or once the
    /// drag starts.
    /// </summary>
    private bool startCheckingForHoldTimer;
    public GameObject _roomObj;
    public RoomDataStruct _roomData;
    public string code;
    public string categoryCode;
    /// <summary>
    /// Refresh stores the saved purchase count plus one here for pricing, but unlockBasedOnLevel
    /// reloads the plain saved count, so the value depends on which of the two ran last.
    /// </summary>
    public int purchasedCount;
    /// <summary>
    /// The "count" of the tier at unlockLevelIndex, i.e. how many rooms of this code may be owned
    /// at the current tier; written by unlockBasedOnLevel.
    /// </summary>
    public int roomPlaceCountbasedOnLevel;
    /// <summary>
    /// Both this and maxRequireLevel come from the last unlockLevelData entry in Init: the overall
    /// cap on owned rooms of this code and the level tied to that cap.
    /// </summary>
    public int maxRoomPlaceCount;
    public int maxRequireLevel;
    public int _index;
    /// <summary>
    /// Copied from room data in Init; once the overall cap is reached it is overwritten, together
    /// with the room data's own copy, by maxRequireLevel.
    /// </summary>
    public int unlockLevel;
    public int roomUpgradeLevel = 1;   // Always 1, needed to make compatible inputs with RoomSessionData
    /// <summary>
    /// True while the card blocks a normal build, either waiting for a later level or at its
    /// overall cap; changed only through setIsRoomLocked.
    /// </summary>
    private bool isLocked;
    /// <summary>
    /// The dilithium instant-unlock flag, persisted per room code; unlockBasedOnLevel treats it as
    /// meeting the level requirement and clears it once the current tier's count is used up.
    /// </summary>
    private bool isUnlocked;
    public Text text_RoomName,
                text_RoomDesc,
                text_RoomType,
                text_RoomCount,
                text_LockText,
                text_ReqLevel,
                text_RoomSize,
                text_RoomFunction,
                text_Build,
                text_Command,
                text_Research,
                text_Power,
                text_Dilithium;
    /// <summary>
    /// Computed by Refresh from the base cost and a multiplier, and set to zero by
    /// BuildButtonAction or HasEnoughResources when the purchase cheat is on; they stay zero until
    /// Refresh runs again.
    /// </summary>
    [HideInInspector]
    public int commandCost, reseachCost, powerCost, dilithiumCost;
    public GameObject go_CostPanel,
                        go_LockPanel,
                        go_NoArt,
                        go_DropDownPanel; 
    public Image lockImage,
                    roomImage;
    public Button selectButton,
                    infoButton,
                    buildButton;

    //unlock level values
    public int prevUnlockLevel,
                currUnlockLevel,
                nextUnlockLevel,
                unlockLevelIndex;

    /// <summary>
    /// Localization key built in Init from the room label; Refresh uses it as the function text for
    /// rooms that are not resource farms.
    /// </summary>
    private string roomShortDesc;
    /// <summary>
    /// When true the card places a room already held in inventory: cost, lock and count displays
    /// are hidden and the crew and resource checks are skipped.
    /// </summary>
    public bool isFromInventory;

    ///
    /// Initialize all required variables for room thumbnail view
    ///
    public void Init(RoomDataStruct roomData, bool _isFromInventory = false)
    {
        // The order below matters: the lock flag is cleared first, the child UI is found by fixed
        // hierarchy paths (a renamed child makes Find return null and the GetComponent call
        // throw), and both caps are computed before the saved unlock state is loaded, because
        // Refresh reaches unlockBasedOnLevel, which compares against maxRoomPlaceCount.
        hudInstance = Hud.Instance();
        setIsRoomLocked(false);
        _roomData = roomData;
        isFromInventory = _isFromInventory;
        code = roomData.code;
        categoryCode = roomData.categoryCode;
        unlockLevel = roomData.unlockLevel;
        // Renames the GameObject to the room code, so the card in the hierarchy carries that code.
        name = roomData.code;
        text_RoomName = transform.Find("RoomName").GetComponent<Text>();
        text_RoomCount = transform.Find("countBg/totalCount").GetComponent<Text>();
        text_LockText = transform.Find("LockedPanel/LockText").GetComponent<Text>();
        text_RoomFunction = transform.Find("Function txt").GetComponent<Text>();
        roomImage = transform.Find("Bg/image").GetComponent<Image>();
        lockImage = transform.Find("LockedPanel/LockImage").GetComponent<Image>();
        go_DropDownPanel = transform.Find("DropDownPanel").gameObject;
        text_RoomDesc = go_DropDownPanel.transform.Find("desc").GetComponent<Text>();
        text_RoomSize = go_DropDownPanel.transform.Find("Room size").GetComponent<Text>();
        go_NoArt = transform.Find("noArt").gameObject;
        go_LockPanel = transform.Find("LockedPanel").gameObject;
        go_CostPanel = transform.Find("CostPanel").gameObject;
        text_Command = go_CostPanel.transform.Find("CommandBg/count").GetComponent<Text>();
        text_Research = go_CostPanel.transform.Find("ResearchBg/count").GetComponent<Text>();
        text_Power = go_CostPanel.transform.Find("PowerBg/count").GetComponent<Text>();
        text_Dilithium = go_CostPanel.transform.Find("DilithiumBg/count").GetComponent<Text>();
        infoButton = transform.Find("InfoButton").GetComponent<Button>();
        buildButton = transform.Find("BuildButton").GetComponent<Button>();
        text_Build = transform.Find("BuildButton/Text").GetComponent<Text>();
        text_RoomName.text = _roomData.label;
        // The key is the label with spaces removed, upper-cased, with hyphens turned into
        // underscores; for example "Mess-Hall Deck" becomes "ROOM_SHORTDESC_MESS_HALLDECK".
        roomShortDesc = "ROOM_SHORTDESC_" + _roomData.label.Replace(" ", string.Empty).ToUpper();
        roomShortDesc=roomShortDesc.Replace("-","_");
        text_RoomDesc.text = LocalizationManager.Instance.GetText(_roomData.description);
        // GetText fills the label now, and AddText hands the same Text and key to the localization
        // manager; every localized label on this card uses this same pairing.
        LocalizationManager.Instance.AddText(text_RoomDesc, _roomData.description);
        go_NoArt.SetActive(false);

        ShipView.RoomType type = ShipView.RoomType.CrewRoom;
        string _type = string.Empty;
        if (_type != string.Empty)
        {
            type = (ShipView.RoomType) int.Parse(_type);
        }

        if (type == ShipView.RoomType.CrewRoom)
        {
            // text_RoomCount was just found at this same countBg/totalCount path, so the number
            // after the slash is whatever that label held before this assignment;
            // unlockBasedOnLevel replaces the text later during Init.
            transform.Find("countBg/placedCount").GetComponent<Text>().text = "1";
            transform.Find("countBg/totalCount").GetComponent<Text>().text = LocalizationManager.Instance.GetText("ROOM_OWNED") + ": 1/" + text_RoomCount.text;
        }
        else
        {
            transform.Find("countBg/placedCount").GetComponent<Text>().text = "0";
            transform.Find("countBg/totalCount").GetComponent<Text>().text = LocalizationManager.Instance.GetText("ROOM_OWNED") + ": 0/" + text_RoomCount.text;
        }

        transform.Find("countBg").gameObject.SetActive(true);

        // Clearing the listeners first keeps a repeated Init on the same card from stacking
        // duplicate info handlers.
        infoButton.onClick.RemoveAllListeners();
        infoButton.onClick.AddListener(() =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
            RoomStore.Instance.InfoButtonAction(this, isFromInventory);
        });

        //Max limit calulations start
        maxRoomPlaceCount = this.getMaxRoomsPlaceCount();
        // Both caps must be known before Refresh, because unlockBasedOnLevel and the build button
        // compare the purchased count with maxRoomPlaceCount.
        maxRequireLevel = this.getMaxRequireLevel();
        //Max Limit calculations end

        setRoomUnlockStatus(SessionRoomSavedData.Instance().getRoomUnlockedStatus(code));
        // Restores the persisted dilithium flag and tier index; passing the saved flag back
        // through setRoomUnlockStatus writes it again only when it is true.
        updateUnlockLevels(SessionRoomSavedData.Instance().getRoomUnlockLevelIndex(code));

        // Refresh also runs unlockBasedOnLevel and the button update, so the card is fully drawn
        // when Init returns.
        this.Refresh();
    }

    ///
    /// Refresh room thumbnail view
    ///
    public void Refresh()
    {
        // Only the marker for this size is activated, and unknown sizes fall back to the 1x1
        // marker; markers activated by an earlier Refresh are left as they are.
        text_RoomSize.text = LocalizationManager.Instance.GetText("ROOM_SIZE") + ": " + _roomData.roomSize;
        switch (_roomData.roomSize)
        {
            case "1x1":
                transform.Find("Bg/image/RoomSize/1x1").gameObject.SetActive(true);
                break;

            case "1x2":
                transform.Find("Bg/image/RoomSize/1x2").gameObject.SetActive(true);
                break;

            case "2x1":
                transform.Find("Bg/image/RoomSize/2x1").gameObject.SetActive(true);
                break;

            case "1x3":
                transform.Find("Bg/image/RoomSize/1x3").gameObject.SetActive(true);
                break;

            case "2x2":
                transform.Find("Bg/image/RoomSize/2x2").gameObject.SetActive(true);
                break;

            default:
                transform.Find("Bg/image/RoomSize/1x1").gameObject.SetActive(true);
                break;
        }

        // Resource farms show an income rate instead of a description. For example, resourceType
        // "Power" with power 40 and time 30 shows 40, the localized power label, " / 30 " and the
        // localized minutes label. Any other resource type leaves the amount at 0 and the resource
        // key empty.
        if (_roomData.roomCategory.Equals("Resource Farm"))
        {
            int resourceAmount = 0;
            int resourceTime = _roomData.roomRecurringIncome.time;
            string resource = string.Empty;

            switch (_roomData.resourceType)
            {
                case "Command":
                    resourceAmount = _roomData.roomRecurringIncome.command;
                    resource = "UI_COMMAND";
                    break;

                case "Research":
                    resourceAmount = _roomData.roomRecurringIncome.research;
                    resource = "UI_RESEARCH";
                    break;
                case "Power":
                    resourceAmount = _roomData.roomRecurringIncome.power;
                    resource = "UI_POWER";
                    break;
                default:
                    break;
            }

            string resourceLocalizedText = LocalizationManager.Instance.GetText(resource);
            text_RoomFunction.text = resourceAmount + " " + resourceLocalizedText + " / " + resourceTime + " " + LocalizationManager.Instance.GetText("TIME_MIN");

            LocalizationManager.Instance.AddText(text_RoomFunction, resource);
        }
        else
        {
            text_RoomFunction.text = LocalizationManager.Instance.GetText(roomShortDesc);
            LocalizationManager.Instance.AddText(text_RoomFunction, roomShortDesc);
        }

        // The exponent is the saved purchase count plus one, so the price is for the next room
        // bought. Example: base command 100, roomCostMultiplier 1.1 and two rooms owned give 1.1^3
        // = 1.331, and the int cast truncates 133.1 to 133.
        purchasedCount = SessionRoomSavedData.Instance().getRoomPurchasedCount(code);
        purchasedCount++;
        float multiplier = 0;

        // A room with any dilithium cost is priced only in dilithium, using its own multiplier;
        // the command, research and power costs are not recomputed on this path.
        if (_roomData.roomCost.dilithium > 0)
        {
            multiplier = Mathf.Pow(hudInstance.roomCostDilithiumMultiplier, purchasedCount);
            // Mathf.Pow(0, n) is 0 for any positive n, so a zero dilithium multiplier is replaced
            // by 1 and the base price is charged.
            if (multiplier == 0)
            {
                multiplier = 1;
            }
            dilithiumCost = (purchasedCount > 0) ? (int)(_roomData.roomCost.dilithium * multiplier) : _roomData.roomCost.dilithium;
        }
        else
        {
            multiplier = Mathf.Pow(hudInstance.roomCostMultiplier, purchasedCount);
            // Each resource is scaled on its own and truncated by the int cast; a base cost of 0
            // stays 0.
            commandCost = (purchasedCount > 0) ? (int)(_roomData.roomCost.command * multiplier) : _roomData.roomCost.command;
            reseachCost = (purchasedCount > 0) ? (int)(_roomData.roomCost.research * multiplier) : _roomData.roomCost.research;
            powerCost = (purchasedCount > 0) ? (int)(_roomData.roomCost.power * multiplier) : _roomData.roomCost.power;
        }

        text_Command.text = commandCost.ToString();
        text_Research.text = reseachCost.ToString();
        text_Power.text = powerCost.ToString();

        // The dilithium label is written here only while the dilithium flag is set; otherwise
        // ShowCostValues or the unlock branch of UpdateBuildButtonTextAndCostDetails writes it.
        if (isUnlocked && dilithiumCost > 0)
        {
            text_Dilithium.text = dilithiumCost.ToString();
        }
        // unlockBasedOnLevel reloads purchasedCount, so after this call the field holds the saved
        // count and not the count plus one used for pricing.
        unlockBasedOnLevel();
    }

    ///
    /// Refresh room image 
    ///
    public void RefreshRoomImage()
    {
        // Uses the sprite named after the room code with "_0" appended, and falls back to a shared
        // default sprite when that lookup returns null.
        if (ResourceDatabase.Instance().GetSprite(_roomData.code + "_0") == null)
        {
            roomImage.sprite = ResourceDatabase.Instance().GetSprite("0000");
        }
        else
        {
            roomImage.sprite = ResourceDatabase.Instance().GetSprite(_roomData.code + "_0");
        }
    }

    private int getMaxRoomsPlaceCount()
    {
        Hashtable unlockRoomData;
        int maxRoomLimitPlaceCount = 0;
        // Reads the last tier. unlockLevelData must hold at least one entry, and each entry must
        // be a Hashtable whose "count" value parses as an int.
        unlockRoomData = (Hashtable)_roomData.unlockLevelData[_roomData.unlockLevelData.Count - 1];
        maxRoomLimitPlaceCount = int.Parse(unlockRoomData["count"].ToString());
        return maxRoomLimitPlaceCount;
    }

    private int getMaxRequireLevel()
    {
        Hashtable unlockRoomData;
        int maxRequireLevel = 0;
        // Reads "level_id" from the same last tier. With tiers (level 1, count 1), (level 5, count
        // 2) and (level 10, count 3), the caps are 3 rooms and level 10.
        unlockRoomData = (Hashtable)_roomData.unlockLevelData[_roomData.unlockLevelData.Count - 1];
        maxRequireLevel = int.Parse(unlockRoomData["level_id"].ToString());
        return maxRequireLevel;
    }

    ///
    /// Unlock room based on level as it is the main requirementto make a locked room unlocked and buy a room
    ///
    public void unlockBasedOnLevel()
    {
        Hashtable unlockRoomData;
        // One of four outcomes is chosen from the saved count, the player's level and the current
        // tier. The examples below use the tiers (level 1, count 1), (level 5, count 2) and (level
        // 10, count 3).
        purchasedCount = SessionRoomSavedData.Instance().getRoomPurchasedCount(code);


        // The level is read from the HUD on every call, so a level-up takes effect the next time
        // Refresh or this method runs.
        int level = hudInstance._currentLevel;

        // When the level is reached or the dilithium flag is set, the card starts out buildable up
        // to the current tier's count; the checks below may lock it again when that count or the
        // overall cap is met.
        if (level >= currUnlockLevel || isUnlockedWithDilithium())
        {
            setIsRoomLocked(false);
            go_LockPanel.SetActive(false);

            unlockRoomData = (Hashtable)_roomData.unlockLevelData[getUnlockLevelIndex()];
            int room_count = int.Parse(unlockRoomData["count"].ToString());
            roomPlaceCountbasedOnLevel = room_count;
            if (purchasedCount < room_count)
            {
                // Example: at tier 1 with one room owned, this shows the owned count as 1/2 in
                // yellow.
                text_RoomCount.text = LocalizationManager.Instance.GetText("ROOM_OWNED") + ": " + purchasedCount + "/" + room_count;
                text_RoomCount.color = Color.yellow;
            }

            // When the tier's count is used up, the dilithium flag is cleared and saved, the index
            // moves to the next tier and the card locks. Example: level 3, one room owned and tier
            // 0 count 1 give index 1, currUnlockLevel 5 and roomPlaceCountbasedOnLevel 2.
            if (purchasedCount == room_count)
            {
                this.setRoomUnlockStatus(false);
                this.updateUnlockLevels(this.getUnlockLevelIndex() + 1);
                this.setIsRoomLocked(true);
                go_LockPanel.SetActive(true);

                //update unlocklevel index for next level unlock
                if (_roomData.unlockLevelData.Count > getUnlockLevelIndex())
                {
                    // Reads the count of the tier now at unlockLevelIndex; updateUnlockLevels
                    // leaves the index unchanged when there is no further tier, so at the last
                    // tier this reads the same tier again.
                    unlockRoomData = (Hashtable)_roomData.unlockLevelData[getUnlockLevelIndex()];
                    room_count = int.Parse(unlockRoomData["count"].ToString());
                    roomPlaceCountbasedOnLevel = room_count;
                }

                // currUnlockLevel already holds the next tier's level here, because
                // updateUnlockLevels ran above.
                text_RoomCount.text = LocalizationManager.Instance.GetText("UNLOCK_AT_LEVEL") + " " + currUnlockLevel;
                text_RoomCount.color = Color.red;
            }

            // Reaching the overall cap overrides the tier outcome. The card stays locked, but the
            // lock panel is hidden, the image is greyed and unlockLevel is pinned to
            // maxRequireLevel; past the last tier the index step only copies currUnlockLevel into
            // prevUnlockLevel.
            if (purchasedCount == maxRoomPlaceCount)
            {
                updateUnlockLevels(getUnlockLevelIndex() + 1);
                _roomData.unlockLevel = this.unlockLevel = maxRequireLevel;
                roomPlaceCountbasedOnLevel = maxRoomPlaceCount;
                setIsRoomLocked(true);
                go_LockPanel.SetActive(false);
                roomImage.color = Color.grey;
                text_RoomCount.text = LocalizationManager.Instance.GetText("MAX_LIMIT_REACHED");
                LocalizationManager.Instance.AddText(text_RoomCount, "MAX_LIMIT_REACHED");
                text_RoomCount.color = Color.red;
            }
        }
        else if (purchasedCount == maxRoomPlaceCount)
        {
            updateUnlockLevels(getUnlockLevelIndex() + 1);
            _roomData.unlockLevel = this.unlockLevel = maxRequireLevel;
            roomPlaceCountbasedOnLevel = maxRoomPlaceCount;
            setIsRoomLocked(true);
            go_LockPanel.SetActive(false);
            roomImage.color = Color.grey;
            text_RoomCount.text = LocalizationManager.Instance.GetText("MAX_LIMIT_REACHED");
            LocalizationManager.Instance.AddText(text_RoomCount, "MAX_LIMIT_REACHED");
            text_RoomCount.color = Color.red;
        }
        else if (_roomData.initialUnlockLevel <= level && purchasedCount < roomPlaceCountbasedOnLevel)
        {           
            if (currUnlockLevel <= level)
            {
                unlockRoomData = (Hashtable)_roomData.unlockLevelData[getUnlockLevelIndex()];
                int room_count = int.Parse(unlockRoomData["count"].ToString());

                text_RoomCount.text = LocalizationManager.Instance.GetText("ROOM_OWNED") + ": " + purchasedCount + "/" + room_count;
                text_RoomCount.color = Color.yellow;

                setIsRoomLocked(false);
                go_LockPanel.SetActive(false);
            }
            else
            {
                // The first branch already handled level >= currUnlockLevel, so here the player is
                // short of the current tier and ownership is measured against the previous tier's
                // count. Example: at index 1 and level 3, one owned room meets tier 0's count of
                // 1, so the card locks with "unlock at level 5"; with none owned it stays
                // buildable at 0/1.
                unlockRoomData = (Hashtable)_roomData.unlockLevelData[getUnlockLevelIndex() - 1];
                int room_count = int.Parse(unlockRoomData["count"].ToString());

                if (purchasedCount < room_count)
                {
                    text_RoomCount.text = LocalizationManager.Instance.GetText("ROOM_OWNED") + ": " + purchasedCount + "/" + room_count;
                    text_RoomCount.color = Color.yellow;

                    setIsRoomLocked(false);
                    go_LockPanel.SetActive(false);
                }
                else
                {
                    unlockRoomData = (Hashtable)_roomData.unlockLevelData[getUnlockLevelIndex()];
                    room_count = int.Parse(unlockRoomData["count"].ToString());
                    roomPlaceCountbasedOnLevel = room_count;

                    this.setIsRoomLocked(true);
                    go_LockPanel.SetActive(true);
                    text_RoomCount.text = LocalizationManager.Instance.GetText("UNLOCK_AT_LEVEL") + " " + currUnlockLevel;
                    text_RoomCount.color = Color.red;
                }
            }
        }
        else
        {
            // Reached below the room's initial unlock level, or when the owned count is already at
            // roomPlaceCountbasedOnLevel; the card locks and shows the current tier's level.
            unlockRoomData = (Hashtable)_roomData.unlockLevelData[getUnlockLevelIndex()];
            int room_count = int.Parse(unlockRoomData["count"].ToString());
            roomPlaceCountbasedOnLevel = room_count;

            this.setIsRoomLocked(true);
            go_LockPanel.SetActive(true);
            text_RoomCount.text = LocalizationManager.Instance.GetText("UNLOCK_AT_LEVEL") + " " + currUnlockLevel;
            text_RoomCount.color = Color.red;
        }
        // Every path ends by redrawing the cost panel and build button from the lock state set
        // above.
        UpdateRoomStatus();
    }

    ///
    /// updates room status and its button
    ///
    private void UpdateRoomStatus()
    {
        UpdateBuildButtonTextAndCostDetails();
    }
   
    ///
    /// update Build button depending on if the room is locked, Instant unlockable with Dilithium or is unlocked or available
    ///
    private void UpdateBuildButtonTextAndCostDetails()
    {
        // The cost backgrounds are looked up by name on each call, so CommandBg, ResearchBg,
        // PowerBg and DilithiumBg must stay direct children of CostPanel.
        GameObject commandBg = go_CostPanel.transform.Find("CommandBg").gameObject;
        GameObject ResearchBg = go_CostPanel.transform.Find("ResearchBg").gameObject;
        GameObject powerBg = go_CostPanel.transform.Find("PowerBg").gameObject;
        GameObject Dilitiumbg = go_CostPanel.transform.Find("DilithiumBg").gameObject;

        // Inventory cards hide costs, lock and count, and show the place label with the BlueButton
        // sprite.
        if (isFromInventory)
        {
            go_CostPanel.SetActive(false);
            go_LockPanel.SetActive(false);
            text_RoomCount.enabled = false;
            text_Build.text = LocalizationManager.Instance.GetText("ROOM_PLACE");
            ToggleButtonGraphic(false);
        }
        else
        {
            go_CostPanel.SetActive(true);
            go_LockPanel.SetActive(true);
            text_RoomCount.enabled = true;
            if (isRoomLocked())
            {
                // When the lock comes from reaching the overall cap, every cost is hidden and the
                // button is disabled; its label is not rewritten here.
                if (SessionRoomSavedData.Instance().getRoomPurchasedCount(code) == maxRoomPlaceCount)
                {
                    commandBg.SetActive(false);
                    ResearchBg.SetActive(false);
                    powerBg.SetActive(false);
                    Dilitiumbg.SetActive(false);
                    go_LockPanel.SetActive(false);
                    ToggleButtonGraphic(false);
                    buildButton.interactable = false;
                }
                else
                {
                    commandBg.SetActive(false);
                    ResearchBg.SetActive(false);
                    powerBg.SetActive(false);
                    // bEnableInstantUnlock decides whether a level-locked room can be opened
                    // early. When it is on, the button shows the unlock label and the room's
                    // unlock dilithium price, in red when the player holds less. When it is off,
                    // the button is disabled and ShowCostValues shows the build costs that will
                    // apply.
                    if (hudInstance.bEnableInstantUnlock == true)
                    {
                        buildButton.interactable = true;
                        Dilitiumbg.SetActive(true);
                        text_Build.text = LocalizationManager.Instance.GetText("UI_UNLOCK").ToUpper();
                        LocalizationManager.Instance.AddText(text_Build, "UI_UNLOCK");
                        if (_roomData.roomUnlockCost.dilithium > hudInstance._CollectibleDilithium)
                        {
                            text_Dilithium.color = Color.red;
                        }
                        else
                        {
                            text_Dilithium.color = Color.white;
                        }
                        text_Dilithium.text = _roomData.roomUnlockCost.dilithium.ToString();
                    }
                    else
                    {
                        buildButton.interactable = false;
                        Dilitiumbg.SetActive(false);
                        text_Build.text = LocalizationManager.Instance.GetText("UI_BUILD").ToUpper();
                        LocalizationManager.Instance.AddText(text_Build, "UI_BUILD");
                        ShowCostValues();
                    }
                    go_LockPanel.SetActive(true);
                    // The locked but unlockable state uses the rushButton sprite; every other
                    // state uses BlueButton.
                    ToggleButtonGraphic(true);
                }
            }
            else
            {
                // Unlocked cards are always pressable; whether the player can afford the room is
                // checked only on press, through CanBuildRoom.
                buildButton.interactable = true;
                ShowCostValues();
                text_Build.text = LocalizationManager.Instance.GetText("UI_BUILD").ToUpper();
                LocalizationManager.Instance.AddText(text_Build, "UI_BUILD");
                go_LockPanel.SetActive(false);
                ToggleButtonGraphic(false);
            }
        }
    }

    ///
    /// Show cost values for each resource: command, research and power or for ditilium
    ///
    private void ShowCostValues()
    {
        GameObject commandBg = go_CostPanel.transform.Find("CommandBg").gameObject;
        GameObject ResearchBg = go_CostPanel.transform.Find("ResearchBg").gameObject;
        GameObject powerBg = go_CostPanel.transform.Find("PowerBg").gameObject;
        GameObject Dilitiumbg = go_CostPanel.transform.Find("DilithiumBg").gameObject;

        // A positive dilithium cost shows only the dilithium price; otherwise the three resource
        // prices are shown. Each value turns red when it exceeds the matching amount the player
        // holds, e.g. a command cost of 133 against 120 held.
        if (dilithiumCost > 0)
        {
            commandBg.SetActive(false);
            ResearchBg.SetActive(false);
            powerBg.SetActive(false);
            Dilitiumbg.SetActive(true);
            text_Dilithium.text = dilithiumCost.ToString();

            if (dilithiumCost > hudInstance._CollectibleDilithium)
            {
                text_Dilithium.color = Color.red;
            }
            else
            {
                text_Dilithium.color = Color.white;
            }
        }
        else
        {
            commandBg.SetActive(true);
            ResearchBg.SetActive(true);
            powerBg.SetActive(true);
            Dilitiumbg.SetActive(false);
            text_Command.text = commandCost.ToString();
            text_Research.text = reseachCost.ToString();
            text_Power.text = powerCost.ToString();

            if (commandCost > hudInstance._CollectibleCommand)
            {
                text_Command.color = Color.red;
            }
            else
            {
                text_Command.color = Color.white;
            }

            if (reseachCost > hudInstance._CollectibleResearch)
            {
                text_Research.color = Color.red;
            }
            else
            {
                text_Research.color = Color.white;
            }

            if (powerCost > hudInstance._CollectiblePower)
            {
                text_Power.color = Color.red;
            }
            else
            {
                text_Power.color = Color.white;
            }
        }
    }

    ///
    /// change button graphic: sprite and cost colours
    ///
    private void ToggleButtonGraphic(bool isUnlock)
    {
        if (isUnlock)
        {
            Sprite buttonSprite = ResourceDatabase.Instance().GetSprite("rushButton");
            buildButton.GetComponent<Image>().sprite = buttonSprite;
        }
        else
        {
            Sprite buttonSprite = ResourceDatabase.Instance().GetSprite("BlueButton");
            buildButton.GetComponent<Image>().sprite = buttonSprite;
        }
    }

    ///
    /// snap to a particular element in the scroll rect
    ///
    public void SnapToParticularElement(RectTransform target, RectTransform contentPanel, ScrollRect scrollRect)
    {
        // Forcing a canvas update first makes the layout positions current before they are read.
        // The content is then moved vertically by the difference between its own position and the
        // target's, both taken in the scroll rect's local space, and its horizontal anchored
        // position is set to 0.
        Canvas.ForceUpdateCanvases();
        Vector2 tempVector = (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position) - (Vector2)scrollRect.transform.InverseTransformPoint(target.position);
        contentPanel.anchoredPosition = new Vector2(0f, tempVector.y);
    }

    ///
    /// update Unnlock Levels to compare with with the current level reached by the user
    ///
    public void updateUnlockLevels(int currUnlockLevelIndex)
    {
        // An index past the last tier leaves unlockLevelIndex unchanged, while the else branch
        // below still copies currUnlockLevel into prevUnlockLevel.
        if (_roomData.unlockLevelData.Count > currUnlockLevelIndex)
            SetUnlockLevelIndex(currUnlockLevelIndex);

        // Index 0 sets the previous and current levels to the first tier's level, and the next
        // level to the second tier's, or to the current level when there is only one tier; with
        // the example tiers this gives 1, 1 and 5.
        if (currUnlockLevelIndex == 0)
        {
            Hashtable currRoomData = (Hashtable)_roomData.unlockLevelData[currUnlockLevelIndex];
            prevUnlockLevel = currUnlockLevel = int.Parse(currRoomData["level_id"].ToString());
            if (_roomData.unlockLevelData.Count > 1)
            {
                currRoomData = (Hashtable)_roomData.unlockLevelData[currUnlockLevelIndex + 1];
                nextUnlockLevel = int.Parse(currRoomData["level_id"].ToString());
            }
            else
            {
                nextUnlockLevel = currUnlockLevel;
            }
        }
        else
        {
            // For later indexes, the old current level becomes the previous one, and the current
            // and next levels move only when those tiers exist. Example: going from index 1 to
            // index 2 gives prev 5 and curr 10, and next keeps its old value of 10.
            prevUnlockLevel = currUnlockLevel;
            if (_roomData.unlockLevelData.Count > currUnlockLevelIndex)
            {
                Hashtable currRoomData = (Hashtable)_roomData.unlockLevelData[currUnlockLevelIndex];
                currUnlockLevel = int.Parse(currRoomData["level_id"].ToString());
            }
            if (_roomData.unlockLevelData.Count > currUnlockLevelIndex + 1)
            {
                Hashtable currRoomData = (Hashtable)_roomData.unlockLevelData[currUnlockLevelIndex + 1];
                nextUnlockLevel = int.Parse(currRoomData["level_id"].ToString());
            }
        }
    }

    /// <summary>
    /// Returns 1 when any tier's level_id equals the given level and 0 otherwise; the loop stops at
    /// the first match.
    /// </summary>
    public int getUnlockLevelDataIndex(int _currUnlockLevel)
    {
        int index = 0;
        for (int i = 0; i < _roomData.unlockLevelData.Count; i++)
        {
            Hashtable currRoomData = (Hashtable)_roomData.unlockLevelData[i];
            if (_currUnlockLevel == int.Parse(currRoomData["level_id"].ToString()))
            {
                index++;
                break;
            }
        }
        return index;
    }

    ///
    /// increase level unnlock index  when the player reaches that particular Unlock level
    ///
    public void SetUnlockLevelIndex(int index)
    {
        unlockLevelIndex = index;
        // Only indexes above 0 are written to the saved data.
        if (unlockLevelIndex > 0)
        {
            SessionRoomSavedData.Instance().updateRoomUnlockLevelIndex(this.code, this.unlockLevelIndex);
        }
    }

    ///
    /// Get a room's level unlock index 
    ///
    public int getUnlockLevelIndex()
    {
        return unlockLevelIndex;
    }

    ///
    /// sets the locked status of the room
    ///
    public void setIsRoomLocked(bool status)
    {
        isLocked = status;
    }

    ///
    /// checks if the Room is locked or not
    ///
    public bool isRoomLocked()
    {
        return isLocked;
    }

    ///
    /// sets the unlocked status of the room
    ///
    public void setRoomUnlockStatus(bool status)
    {
        // isUnlocked is the dilithium instant-unlock flag read by isUnlockedWithDilithium; it is
        // separate from the isLocked display state.
        isUnlocked = status;
        // True is always persisted. False is persisted when the saved status is still true, so a
        // used-up dilithium unlock does not come back when the card is initialized again.
        if (isUnlocked || SessionRoomSavedData.Instance().getRoomUnlockedStatus(this.code))
        {
            SessionRoomSavedData.Instance().updateRoomUnlockedStatus(this.code, this.isUnlocked);
        }
    }

    ///
    /// Returns the user unlocked status for each room
    /// 
    public bool isUnlockedWithDilithium()
    {
        return isUnlocked;
    }

    ///
    /// when a mouse pointer down event occurs on room, the drag in action is set to be active
    ///
    public void OnPointerDown(PointerEventData eventData) 
    {
        // While the tutorial object exists and its state machine marks the ShipView scene as
        // unfinished, pressing a card never starts a drag.
        if (MainDriver.Instance()._tutManager._tutorialGO != null)
        {
            TutorialStateMachine _tutSM = MainDriver.Instance()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();
            if (_tutSM != null)
            {
                if (!((bool)_tutSM.tutorialFinishState[Const.SCENE.ShipView.ToString()]))
                {
                    return;
                }
            }
        }
        // Store cards start the hold timer only when they are affordable and not locked; inventory
        // cards always start it. HasEnoughResources also zeroes the costs here when the purchase
        // cheat is on.
        if (isFromInventory || (HasEnoughResources() && !isRoomLocked()))
            startCheckingForHoldTimer = true;
    }

    ///
    /// when a mouse pointer up event occurs on room, the drag in action is set to be active and the scale is normalized
    ///
    public void OnPointerUp(PointerEventData eventData)
    {
        // Any release, before or after a drag has begun, resets the scale, the counter and the
        // timer flag.
        startCheckingForHoldTimer = false;
        transform.localScale = Vector3.one;
        holdCounter = 0;
    }

    ///
    /// scale room thumbnail on pointer down event to indicate that the room can be moved
    ///
    void Update()
    {
        if (startCheckingForHoldTimer)
        {
            // Example: at 60 frames per second each frame adds about 0.083, so the threshold of 3
            // is passed after about 36 frames, roughly 0.6 seconds.
            holdCounter += Time.deltaTime * 5;
            if (holdCounter > 3f)
            {
                // The timer stops itself before the room object is created, so one hold creates
                // one object; the 1.2 scale stays until the pointer is released.
                transform.localScale = Vector3.one * 1.2f;
                startCheckingForHoldTimer = false;
                holdCounter = 0;
                STGameManager.Instance().DisableRoomPlaceIndicator();
                RoomStore.Instance.CreateRoomObject(this, isFromInventory);
            }
        }
    }

    void MakeBuildButtonInteractable()
    {
        // Called through Invoke one second after a press; the button stays disabled only when the
        // count label equals this exact literal.
        if (text_RoomCount.text != "MAX LIMIT REACHED!")
        {
            buildButton.interactable = true;
        }
    }

    ///
    /// build button action to buy rooms when clicked 
    ///
    public void BuildButtonAction()
    {
        // There are three paths, in this order: inventory placement, a dilithium instant unlock
        // when the card is locked, and a normal purchase. Each one disables the button, so further
        // taps are ignored, and schedules MakeBuildButtonInteractable one second later.
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        TweenAnimationManager.Instance().ButtonFeedback(buildButton.transform, Vector3.one, Vector3.one * 0.8f);

        if (isFromInventory)
        {
            if (!CanBuildRoom()) {
                STGameManager.Instance().DisableRoomPlaceIndicator();
                return;
            }
            buildButton.interactable = false;

            // Inventory entries are keyed by the code, "_" and the upgrade level, which
            // roomUpgradeLevel keeps at 1; the first stored room ID is the one placed.
            var saveData = SessionRoomSavedData.Instance().inventoryRoomsSaveData[code + "_" + roomUpgradeLevel] as Hashtable;

            string roomCode = saveData["code"].ToString();
            var roomIDsArrayList = saveData["roomIDs"] as ArrayList;
            int roomID = int.Parse(roomIDsArrayList[0].ToString());
            RoomSessionData roomSavedData = null;

            // If the current ship's saved data already holds this code and ID, that record is
            // reused. Otherwise a new record is created with the UNPAID state and the Inventory
            // room type. Either way the record is removed from the inventory before placement.
            if (SessionRoomSavedData.Instance().roomHashSavedDataCurrentShip.ContainsKey(roomCode + "_" + roomID))
            {
                roomSavedData = SessionRoomSavedData.Instance().getRoomSavedData(code + "_" + roomID);
                SessionRoomSavedData.Instance().removeRoomFromInventary(roomSavedData);
            }

            if (roomSavedData == null)
            {
                //New room added
                roomSavedData = SessionRoomSavedData.Instance().AddRoomToShipIfNotAvailable(roomCode, roomID);
                roomSavedData.upgradeLevelCount = roomUpgradeLevel;

                /// Set Room stage to unpaid (1)
                roomSavedData.roomState = (int)RoomSessionData.RoomStatus.UNPAID;

                /// Set Room Type to Inventory (11)
                roomSavedData.roomType = (int)ShipView.RoomType.Inventory;

                SessionRoomSavedData.Instance().removeRoomFromInventary(roomSavedData);
            }
            // Placement passes the saved record here, while the purchase path below passes null.
            ShipView.Instance().placeRoomFromStoreOrInventory(this.code, isFromInventory, true, roomSavedData);
            hudInstance.DisableStore();
            Invoke("MakeBuildButtonInteractable", 1f);

            // Analytics
            Dictionary<string, object> @params = new Dictionary<string, object>();
            @params.Add("Room_name", _roomData.label);
            @params.Add("Current_level", hudInstance._currentLevel);
            Dictionary<string, object> paramsFlurry = @params;
            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.ROOMS_PLACEFROMINVENTORY, paramsFlurry);
            STGameManager.Instance().TriggerNavActionsEvent("Room Store", "Room Inventary Tab", null, "Ship View", _roomData.label + " Placed");
        }
        else if (isRoomLocked())
        {
            // The price is the room's unlock dilithium cost, not the per-purchase dilithiumCost,
            // and the purchase cheat makes it 0.
            int instantUnlockcost = _roomData.roomUnlockCost.dilithium;

            if (MainDriver.Instance().IsPurchaseCheatEnabled())
            {
                instantUnlockcost = 0;
            }

            // With too little dilithium, the insufficient-resources popup opens with
            // BuildButtonAction as its callback argument, and the card stays locked.
            if (hudInstance._CollectibleDilithium < instantUnlockcost)
            {
                Hud.Instance().ShowInsufficientResourcePopup(0, 0, 0, instantUnlockcost, BuildButtonAction);
                STGameManager.Instance().DisableRoomPlaceIndicator();
                return;
            }

            buildButton.interactable = false;
            // Setting the flag first lets unlockBasedOnLevel take its first branch and redraw the
            // card before UpdateResources is called with the price.
            setRoomUnlockStatus(true);
            unlockBasedOnLevel();
            hudInstance.UpdateResources(0, 0, 0, instantUnlockcost, true);
            // This path neither calls CanBuildRoom nor places a room; when the tier's count is not
            // yet met, the card is now buildable and the next press takes the purchase path.
            Invoke("MakeBuildButtonInteractable", 1f);
            // Analytics
            Dictionary<string, object> @paramsFlurry = new Dictionary<string, object>();
            @paramsFlurry.Add("Room_name", _roomData.label);
            @paramsFlurry.Add("Current_level", hudInstance._currentLevel);
            @paramsFlurry.Add("Room_level", currUnlockLevel);
            @paramsFlurry.Add("Dilithium", instantUnlockcost);
            Dictionary<string, object> instantUnlockParams = @paramsFlurry;

            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.ROOM_INSTANT_UNLOCK, instantUnlockParams);
            STGameManager.Instance().TriggerEconamyTransactionEvents("Room_Instant_Unlock", "Unlock room instantly", -instantUnlockcost, 0, 0, 0, null, this._roomData.label);

        }
        else
        {
            // The cheat zeroes the stored costs, and they stay zero until the next Refresh
            // recomputes them.
            if (MainDriver.Instance().IsPurchaseCheatEnabled())
            {
                commandCost = 0;
                reseachCost = 0;
                powerCost = 0;
                dilithiumCost = 0;
            }

            if (!CanBuildRoom()) {
                STGameManager.Instance().DisableRoomPlaceIndicator();
                return;
            }
            buildButton.interactable = false;
            // The purchase is saved before placement and before UpdateResources receives the
            // costs, so a later Refresh prices the following room.
            SessionRoomSavedData.Instance().saveRoomPurchased(this.code);
            ShipView.Instance().placeRoomFromStoreOrInventory(this.code, isFromInventory, true, null);
            hudInstance.DisableStore();
            AchievementManager.Instance().CheckbuyRoomAchievement();
            hudInstance.UpdateResources(commandCost, reseachCost, powerCost, dilithiumCost, true);
            Invoke("MakeBuildButtonInteractable", 1f);
            //Analytics
            Dictionary<string, object> @paramsFlurry = new Dictionary<string, object>();
            @paramsFlurry.Add("Room_name", _roomData.label);
            @paramsFlurry.Add("Current_level", hudInstance._currentLevel);
            @paramsFlurry.Add("Dilithium", dilithiumCost);
            @paramsFlurry.Add("Command", commandCost);
            @paramsFlurry.Add("Research ", reseachCost);
            @paramsFlurry.Add("Power", powerCost);
            Dictionary<string, object> buildParams = @paramsFlurry;
            STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.ROOM_CONSTRUCTION, buildParams);
            STGameManager.Instance().TriggerEconamyTransactionEvents(STAnalytics.EVENT_NAME.ROOM_CONSTRUCTION.ToString(), "+1 " + _roomData.label, -dilithiumCost, -commandCost, -reseachCost, -powerCost, null, "Room Store");
        }
    }

    ///
    /// conditions check to see if a user has enough resouurces to buy a room
    ///
    /// <returns>true or false if he has enough or not</returns>
    public bool HasEnoughResources()
    {
        bool hasEnough = false;
        // Besides returning the answer, this zeroes the stored costs when the purchase cheat is
        // on, so every later caller sees zero prices until Refresh runs again.
        if (MainDriver.Instance().IsPurchaseCheatEnabled())
        {
            commandCost = 0;
            reseachCost = 0;
            powerCost = 0;
            dilithiumCost = 0;
        }
        if (hudInstance.HasEnoughResources(commandCost, reseachCost, powerCost, dilithiumCost))
        {
            hasEnough = true;
        }
        return hasEnough;
    }

    ///
    /// checks to see if a room can beplaced or not depending on the amount of space avialable on the ship
    ///
    public bool CanBuildRoom()
    {
        // The crew and resource checks apply only to store purchases; each failure shows its own
        // popup and returns false before any space check.
        if (!isFromInventory && !SVPlayerManager.Instance().isCrewAvailable()) {
            hudInstance.ShowPopUpMsg("SV_CREW_AVAILABILITY", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
            return false;
        }

        if (!isFromInventory && !HasEnoughResources()) {
            Hud.Instance().ShowInsufficientResourcePopup(commandCost, reseachCost, powerCost, dilithiumCost, BuildButtonAction);
            return false;
        }

        bool canPlace = true;

        // With no empty slot selected, any spot that fits the room's height and width is enough.
        // When a selected slot cannot hold the room, another spot is searched; if one is found,
        // canPlaceRoom is called on it, the BUILD_NEW_SLOT message is shown and the result stays
        // true.
        var emptyRoom = ShipView.Instance()._emptyRoomClicked;
        if (emptyRoom == null)
        {
            var availableRoom = ShipView.Instance().checkForRoomPlacement(_roomData.height, _roomData.width);

            if (availableRoom == null)
            {
                hudInstance.ShowPopUpMsg("ALERT_NO_SPACE_FOR_ROOM", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
                canPlace = false;
            }
        }
        else if (!ShipView.Instance().CheckForMultipleRoomAvailableToPlace(_roomData.height, _roomData.width, emptyRoom, false))
        {
            var availableRoom = ShipView.Instance().checkForRoomPlacement(_roomData.height, _roomData.width);
            if (availableRoom == null)
            {
                hudInstance.ShowPopUpMsg(LocalizationManager.Instance.GetText("NO_SPACE_ROOM") + " " + _roomData.height + "x" + _roomData.width + " " + LocalizationManager.Instance.GetText("ROOM_PLACE_MESSAGE"), Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
                canPlace = false;
            }
            else
            {
                ShipView.Instance().canPlaceRoom(_roomData.height, _roomData.width, availableRoom, false);
                hudInstance.ShowPopUpMsg("BUILD_NEW_SLOT", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
            }
        }

        return canPlace;
    }

    void OnBecameVisible()
    {
        // Unity calls this when the object becomes visible to a camera; this card's room code is
        // then removed from the HUD's list of unlocked rooms not yet visited.
        hudInstance.listOfUnlockedRoomsNotVisited.Remove(code);
    }
}
