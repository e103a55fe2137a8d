/*
 * Runs the in-game store panel. It builds room thumbnails from the room definitions and from saved
 * inventory rooms, and officer entries from saved officer data, then switches between category
 * tabs by showing or hiding thumbnails. Dragging a room thumbnail onto the ship view creates a
 * tile object that follows the pointer. Each frame Update highlights where the room would fit, and
 * on release it asks the matching thumbnail to build the room. Shared fields such as the drag
 * state, the last highlighted room and the last expanded thumbnail carry state between calls.
 * createRoomsFor_RoomShopPanel has to run before inventory rooms are built, because inventory
 * entries look up their data in the room dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// Scene singleton for the store: the public scroll-panel and content fields are found by child
/// name in Start, and the category lists, dictionaries and drag fields are filled by the methods
/// below.
/// </summary>
public class RoomStore : MonoBehaviour
{
    /// <summary>
    /// Index of the active tab, 0 to 6 in this order: Command, Research, Power, Other, inventory
    /// rooms, ships, inventory ships. A tab button plays its press animation only when this index
    /// changes.
    /// </summary>
    private int tabIndex = 0;
    /// <summary>
    /// Set in Awake, so it refers to whichever RoomStore woke up last.
    /// </summary>
    public static RoomStore Instance = null;
    public GameObject _roomsScrollPanel;
    public GameObject _roomsContentObj;
    public GameObject _currentDraggableRoomImage;

    public GameObject _officersScrollPanel;
    public GameObject _officersContentObj;
    public GameObject _currentDraggableOfficeImage;
    public GameObject _shipScrollPanel;
    public GameObject _shipContentObj;
    public GameObject _shipUpgradeScrollPanel;
    public GameObject _shipUpgradeContentObj;

    public GameObject _inventoryRoomsScrollPanel;
    public GameObject _inventoryRoomsContentObj;
    public GameObject _inventoryShipsScrollPanel;
    public GameObject _inventoryShipsConentObj;

    public GameObject _tabHolderObj;

    public GameObject _sortPanelObj;

    public GameObject commandTab, reserachTab, powerTab, otherTab, inventoryTab, shipTab, shipInventoryTab;

    public GameObject _currentDragableRoom;
    /// <summary>
    /// Room code of the tile being dragged; Update uses it with the upgrade level below to find the
    /// thumbnail to build from.
    /// </summary>
    public string _currentDraggingRoomID = string.Empty;
    /// <summary>
    /// Upgrade level of the dragged thumbnail; for inventory rooms it also forms part of the
    /// inventory dictionary key.
    /// </summary>
    public int _currentDraggingRoomUpgradeLvl;
    public enum OfficerType
{ 
	None = 0,
	Purchasable,
	Owned
}

    /// <summary>
    /// True from CreateRoomObject until the pointer is released in Update.
    /// </summary>
    public bool isDragging;
    /// <summary>
    /// Nothing in this class sets this to false, so ShowIndicator always takes its multi-tile
    /// placement branch.
    /// </summary>
    private bool isMultiple = true;
    public RoomDataStruct selectedRoomData;

    // Dictionary that holds Thumbnail Prefab Obj, KEY = code of the Room
    public Dictionary<string, RoomThumbnail> roomthumbnailDict;
    /// <summary>
    /// Keyed by the keys of the saved inventory hashtable rather than by room code, so two levels
    /// of one room get two entries.
    /// </summary>
    public Dictionary<string, RoomThumbnail> inventoryRoomthumbnailDict;
    [HideInInspector]
    public Button nameSortButton;
    [HideInInspector]
    public Button jobSortButton;
    [HideInInspector]
    public Button skillSortButton;
    GameObject arrowAscending;
    GameObject arrowDecending;
    public Text skillTypeText;
    public Text nameText;
    public Text jobText;


    public Text roomsStoreText;
    public Text officerStoreText;
    public Text shipStoreText;
    public Text ShipUpgradeText;
    public Text InventoryStoreText;
    public Text HangarStoreText;


    /// <summary>
    /// These four lists hold room codes grouped by resourceType, filled by RoomCategorisedArrayList
    /// and read by EnableDisableCounter to clear "not visited" markers per tab.
    /// </summary>
    public ArrayList listOfCommandRoom;
    public ArrayList listOfResearchRoom;
    public ArrayList listOfPowerRoom;
    public ArrayList listOfOtherRoom;
    /// <summary>
    /// Officer UI items in creation order; sortContents reorders the GameObjects but not this list.
    /// It is null after resetContents.
    /// </summary>
    public List<OfficerStatsItem> officerStatsList;
    /// <summary>
    /// Officer data that sortContents follows to set the sibling order; each item's GameObject is
    /// named by the officer code so the two can be matched.
    /// </summary>
    private List<SessionOfficerData> sortedList;
    /// <summary>
    /// Next skill to sort by on a skill-sort press, cycling 0 combat, 1 science, 2 engineering, 3
    /// diplomacy, then back to 0.
    /// </summary>
    private int sortSkillsIndex;
    /// <summary>
    /// Read inverted: when true, the next name sort goes A to Z and sets it to false.
    /// </summary>
    private bool ascendingOrder;
    /// <summary>
    /// False means the next createOfficerFor_OfficerShopPanel call rebuilds all officer items;
    /// storeClosed sets it back to false.
    /// </summary>
    public bool initializeOfficerPanel;
    /// <summary>
    /// Tells Update whether to look the dropped room up in the inventory dictionary or in the store
    /// dictionary.
    /// </summary>
    public bool isFromInventory;
    /// <summary>
    /// Room last passed to ShowIndicator, kept so the same room under the pointer is not processed
    /// again every frame.
    /// </summary>
    RoomStateMachine previousRoom;
    /// <summary>
    /// Anchor room of the last multi-tile highlight, so the highlight is redrawn only when the
    /// anchor changes.
    /// </summary>
    RoomStateMachine previousParentRoom;
    public bool isStoreOpened;
    /// <summary>
    /// Room thumbnail whose info panel was toggled last; InfoButtonAction uses it to collapse one
    /// panel when another opens.
    /// </summary>
    public RoomThumbnail prevRoom;
    /// <summary>
    /// Officer item whose info panel was toggled last, used the same way by
    /// OfficerInfoButtonAction.
    /// </summary>
    public OfficerStatsItem prevOfficerThumbnail;
    void Awake()
    {
        // Set in Awake rather than Start so other components can reach Instance from their own
        // Start.
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {

        // The lists are created only when nothing was assigned yet, so codes already in them are
        // kept.
        if (listOfCommandRoom == null)
        {
            listOfCommandRoom = new ArrayList();
        }
        if (listOfResearchRoom == null)
        {
            listOfResearchRoom = new ArrayList();
        }
        if (listOfPowerRoom == null)
        {
            listOfPowerRoom = new ArrayList();
        }
        if (listOfOtherRoom == null)
        {
            listOfOtherRoom = new ArrayList();
        }
        // The thumbnail dictionaries start empty on every Start; createRoomsFor_RoomShopPanel
        // fills the store one.
        roomthumbnailDict = new Dictionary<string, RoomThumbnail>();
        inventoryRoomthumbnailDict = new Dictionary<string, RoomThumbnail>();

        // transform.Find returns null for a missing child, so a renamed panel makes the
        // .gameObject access throw here.
        _roomsScrollPanel = transform.Find("RoomsScroll View").gameObject;
        _officersScrollPanel = transform.Find("OfficersScroll View").gameObject;
        _shipScrollPanel = transform.Find("ShipsScroll View").gameObject;
        _inventoryRoomsScrollPanel = transform.Find("InventoryRoomsScroll View").gameObject;
        _shipUpgradeScrollPanel = transform.Find("ShipsUpgradeScroll View").gameObject;
        _inventoryShipsScrollPanel = transform.Find("InventoryShipsScroll View").gameObject;

        _roomsContentObj = _roomsScrollPanel.transform.Find("Viewport/Content").gameObject;
        _shipContentObj = _shipScrollPanel.transform.Find("Viewport/Content").gameObject;
        
        _shipUpgradeContentObj = _shipUpgradeScrollPanel.transform.Find("Viewport/Content").gameObject;
        _officersContentObj = _officersScrollPanel.transform.Find("Viewport/Content").gameObject;
        _inventoryRoomsContentObj = _inventoryRoomsScrollPanel.transform.Find("Viewport/Content").gameObject;
        _inventoryShipsConentObj = _inventoryShipsScrollPanel.transform.Find("Viewport/Content").gameObject;

        _tabHolderObj = transform.Find("TabHolder").gameObject;

        // Each text is set once now and also registered with the localization manager under its
        // key.
        skillTypeText.text = LocalizationManager.Instance.GetText("UI_SKILL");
        LocalizationManager.Instance.AddText(skillTypeText, "UI_SKILL");


        nameSortButton = _officersScrollPanel.transform.Find("Sort Panel/NameSort").GetComponent<Button>();
        nameSortButton.interactable = true;
        jobSortButton = _officersScrollPanel.transform.Find("Sort Panel/JobSort ").GetComponent<Button>();
        jobSortButton.interactable = true;
        skillSortButton = _officersScrollPanel.transform.Find("Sort Panel/SkillSort").GetComponent<Button>();
        skillSortButton.interactable = true;
        // Both sort arrows are children of the name-sort button and stay hidden until a name sort
        // runs.
        arrowAscending = _officersScrollPanel.transform.Find("Sort Panel/NameSort/up arrow").gameObject;
        arrowAscending.SetActive(false);
        arrowDecending = _officersScrollPanel.transform.Find("Sort Panel/NameSort/Down arrow").gameObject;
        arrowDecending.SetActive(false);
        skillTypeText.gameObject.SetActive(true);
        // Only the rooms scroll view stays visible after Start; the officer, ship and ship-upgrade
        // panels are shown by other code.
        _officersScrollPanel.SetActive(false);
        _shipScrollPanel.SetActive(false);
        _shipUpgradeScrollPanel.SetActive(false);

        // Sets the tab labels and the officer sort headers to their localized strings.
        AddLocalizationtext();
        tabIndex = 0;

    }
    /// <summary>
    /// Each label is assigned its current translation and registered with its key, following the
    /// same pattern as the skill text in Start.
    /// </summary>
    void AddLocalizationtext()
    {
        nameText.text = LocalizationManager.Instance.GetText("UI_NAME");
        LocalizationManager.Instance.AddText(nameText, "UI_NAME");
        jobText.text = LocalizationManager.Instance.GetText("UI_JOB");
        LocalizationManager.Instance.AddText(jobText, "UI_JOB");
        officerStoreText.text = LocalizationManager.Instance.GetText("UI_OFFICER");
        LocalizationManager.Instance.AddText(officerStoreText, "UI_OFFICER");
        shipStoreText.text = LocalizationManager.Instance.GetText("UI_SHIPS");
        LocalizationManager.Instance.AddText(shipStoreText, "UI_SHIPS");
        ShipUpgradeText.text= LocalizationManager.Instance.GetText("UI_SHIP_UPGRADE");
        LocalizationManager.Instance.AddText(ShipUpgradeText, "UI_SHIP_UPGRADE");
        InventoryStoreText.text = LocalizationManager.Instance.GetText("SV_INVENTORY");
        LocalizationManager.Instance.AddText(InventoryStoreText, "SV_INVENTORY");
        HangarStoreText.text = LocalizationManager.Instance.GetText("UI_INVENTORY");
        LocalizationManager.Instance.AddText(HangarStoreText, "UI_INVENTORY");
        roomsStoreText.text = LocalizationManager.Instance.GetText("SV_ROOM");
        LocalizationManager.Instance.AddText(roomsStoreText, "SV_ROOM");
    }

    /// <summary>
    /// sortType 0 sorts by name, 1 by job, any other value by a skill. The panel is rebuilt only on
    /// the first call after the store closes; later calls re-sort the existing sortedList and then
    /// reorder the children to match.
    /// </summary>
    public void createOfficerFor_OfficerShopPanel(int sortType = 0)
    {
        _officersContentObj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        // A rebuild clears the old items and lists through resetOfficerShopPanel, which also sets
        // ascendingOrder to true and sortSkillsIndex to 0.
        if (initializeOfficerPanel == false)
        {
            resetOfficerShopPanel();
            sortedList = new List<SessionOfficerData>();
            officerStatsList = new List<OfficerStatsItem>();
            // One item is created for each key of the saved officer hashtable, and its data is
            // added to sortedList in the same order.
            foreach (string code in SessionOfficerSavedData.Instance().GetAllOfficersHashtable().Keys)
            {
                SessionOfficerData officerData = SessionOfficerSavedData.Instance().getOfficerData(code);
                sortedList.Add(officerData);
                // The item is named by the officer code because sortContents matches children to
                // sortedList by that name.
                GameObject officerItem = GameObject.Instantiate(Resources.Load("Prefabs/Common/OfficerNew", typeof(GameObject))) as GameObject;
                officerItem.transform.SetParent(_officersContentObj.transform, false);
                officerItem.name = officerData.code;
                OfficerStatsItem officerStatsScript = officerItem.GetComponent<OfficerStatsItem>();
                // Always true for a freshly instantiated item, so every officer item is
                // initialised and added.
                if (officerStatsList.Contains(officerStatsScript) == false)
                {
                    officerStatsScript.SetOfficerStats(officerData, true, 0);
                    officerStatsScript.transform.localScale = Vector3.one;
                    officerStatsList.Add(officerStatsScript);
                }
            }
        }
        else
        {
            // On this path no items are created, and the sort below works on the sortedList kept
            // from the last rebuild.
            Hud.Instance().RefreshOfficerStore();
        }
        initializeOfficerPanel = true;
        skillTypeText.text = LocalizationManager.Instance.GetText("UI_SKILL");
        LocalizationManager.Instance.AddText(skillTypeText, "UI_SKILL");


        // The pressed sort button gets the active tab sprite and the other two get the inactive
        // one.
        if (sortType == 0)
        {
            nameSortButton.image.sprite = Hud.Instance().officerPanelActiveTabSprite;
            jobSortButton.image.sprite = Hud.Instance().officerPanelInactiveTabSprite;
            skillSortButton.image.sprite = Hud.Instance().officerPanelInactiveTabSprite;
            // After a reset ascendingOrder is true, so the first name press sorts Z to A with the
            // down arrow shown, and the next press sorts A to Z with the up arrow.
            if (ascendingOrder)
            {
                ascendingOrder = false;
                sortedList = sortedList.OrderBy(x => x.label).ToList<SessionOfficerData>();
                arrowAscending.SetActive(true);
                arrowDecending.SetActive(false);
            }
            else
            {
                ascendingOrder = true;
                sortedList = sortedList.OrderByDescending(x => x.label).ToList<SessionOfficerData>();
                arrowAscending.SetActive(false);
                arrowDecending.SetActive(true);
            }
        }
        else if (sortType == 1)
        {
            nameSortButton.image.sprite = Hud.Instance().officerPanelInactiveTabSprite;
            jobSortButton.image.sprite = Hud.Instance().officerPanelActiveTabSprite;
            skillSortButton.image.sprite = Hud.Instance().officerPanelInactiveTabSprite;
            // Job sorting is always ascending and has no toggle or arrow.
            sortedList = sortedList.OrderBy(x => x.job).ToList<SessionOfficerData>();
        }
        else
        {
            nameSortButton.image.sprite = Hud.Instance().officerPanelInactiveTabSprite;
            jobSortButton.image.sprite = Hud.Instance().officerPanelInactiveTabSprite;
            skillSortButton.image.sprite = Hud.Instance().officerPanelActiveTabSprite;

            // Each skill press advances the index, so four presses go combat, science,
            // engineering, diplomacy and the fifth starts again at combat. All skill sorts are
            // highest first.
            if (sortSkillsIndex == 0)
            {

                skillTypeText.text = LocalizationManager.Instance.GetText("UI_COMBAT");
                LocalizationManager.Instance.AddText(skillTypeText, "UI_COMBAT");
                sortedList = sortedList.OrderByDescending(x => x.combatSkills).ToList<SessionOfficerData>();
                sortSkillsIndex++;
            }
            else if (sortSkillsIndex == 1)
            {
                skillTypeText.text = "" + LocalizationManager.Instance.GetText("UI_SCIENCE");
                LocalizationManager.Instance.AddText(skillTypeText, "UI_SCIENCE");
                sortedList = sortedList.OrderByDescending(x => x.scienceSkills).ToList<SessionOfficerData>();
                sortSkillsIndex++;
            }
            else if (sortSkillsIndex == 2)
            {
                skillTypeText.text = "" + LocalizationManager.Instance.GetText("UI_ENGINEERING");
                LocalizationManager.Instance.AddText(skillTypeText, "UI_ENGINEERING");
                sortedList = sortedList.OrderByDescending(x => x.engineeringSkills).ToList<SessionOfficerData>();
                sortSkillsIndex++;
            }
            else if (sortSkillsIndex == 3)
            {
                skillTypeText.text = "" + LocalizationManager.Instance.GetText("UI_DIPLOMACY");
                LocalizationManager.Instance.AddText(skillTypeText, "UI_DIPLOMACY");
                sortedList = sortedList.OrderByDescending(x => x.diplomacySkills).ToList<SessionOfficerData>();
                sortSkillsIndex = 0;
            }
        }

        // Applies the new order of sortedList to the sibling order of the content children.
        sortContents();
    }

    /// <summary>
    /// Puts the officer panel back to its first-open state: skill header text, name toggle, skill
    /// cycle, background colour and all three sort buttons enabled, then destroys the existing
    /// items.
    /// </summary>
    public void resetOfficerShopPanel()
    {
        skillTypeText.text = LocalizationManager.Instance.GetText("UI_SKILL");
        LocalizationManager.Instance.AddText(skillTypeText, "UI_SKILL");
        // Makes the next name sort go Z to A, as described at the toggle.
        ascendingOrder = true;
        sortSkillsIndex = 0;
        GetComponent<Image>().color = new Color32(216, 165, 110, 255); //d8a56e
        _officersScrollPanel.transform.Find("Sort Panel/NameSort").GetComponent<Button>().interactable = true;
        _officersScrollPanel.transform.Find("Sort Panel/JobSort ").GetComponent<Button>().interactable = true;
        _officersScrollPanel.transform.Find("Sort Panel/SkillSort").GetComponent<Button>().interactable = true;
        resetContents();
    }

    /// <summary>
    /// Nulls both lists, so callers that index officerStatsList, such as GetFreeOfficerStats or
    /// ResetOfficerPanel, need a rebuild before use.
    /// </summary>
    public void resetContents()
    {
        if (sortedList != null)
        {
            sortedList.Clear();
            sortedList = null;
        }
        if (officerStatsList != null)
        {
            officerStatsList.Clear();
            officerStatsList = null;
        }
        // Destroy is deferred to the end of the frame in Unity, so childCount does not shrink
        // during this forward loop and every child is reached.
        for (int i = 0; i < _officersContentObj.transform.childCount; i++)
        {
            Destroy(_officersContentObj.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Collects up to requiredOfficerCount officer items that are not healing, not in training and
    /// have nonzero health. Which other checks apply depends on the game mode reported by
    /// MainDriver.
    /// </summary>
    public List<GameObject> GetFreeOfficerStats(int requiredOfficerCount)
    {
        List<GameObject> freeOfficerList = new List<GameObject>();
        
        // Walks the items in creation order, not in the displayed sort order.
        for (int i = 0; i < officerStatsList.Count; i++)
        {
            if (freeOfficerList.Count == requiredOfficerCount)
                break;

            SessionOfficerData data = officerStatsList[i].currentOfficerData;
            // An officer with 0 health, or one that is healing or training, is never returned.
            if (!data.isHealing && !data.isUnderTraining && data.health != 0)
            {
                
                    // During fleet setup an officer qualifies unless its assigned ship matches the
                    // label of the current flagship.
                    if (MainDriver.Instance().IsInFleetSetUp())
                    {
                        string shipCode = SessionShipSavedData.Instance().getShipData(SessionShipSavedData.Instance().currentFlagShipCode).label;
                        if (data.shipAssigned != shipCode) //The below condition is checked because if already assigned to same ship, then border wont check if already on same ship
                    	freeOfficerList.Add(officerStatsList[i].gameObject);
                    }
                
                // In the system view an officer qualifies only if no PVP ship holds it and its
                // code is not in the list of officers assigned to AM.
                if (MainDriver.Instance().IsInSystem() && !officerStatsList[i].AnyPVPShipContainsThisOfficer(false) && !SessionCommon.Instance().GetOfficersAssignedToAM().Contains(data.code))
                	freeOfficerList.Add(officerStatsList[i].gameObject);
            }
            
        }

        return freeOfficerList;
    }

    /// <summary>
    /// Returns the item of an officer whose code is in the AM assignment list; if several match,
    /// the one latest in officerStatsList wins, and with no match it returns null.
    /// </summary>
    public GameObject GetAlreadyAssignedOfficer()
    {
        GameObject assignedOfficer = null;
        // The assignment list is fetched again for each officer.
        for (int i = 0; i < officerStatsList.Count; i++)
        {
            ArrayList assignedList = SessionCommon.Instance().GetOfficersAssignedToAM();
            if (assignedList.Contains(officerStatsList[i].currentOfficerData.code))
            {
                assignedOfficer = officerStatsList[i].gameObject;
            }
        }
        return assignedOfficer;
    }

    /// <summary>
    /// Turns scrolling of the officer list on or off, found by its child name each time.
    /// </summary>
    public void EnableOrDisableOfficerScrollComponent(bool enable)
    {
        transform.Find("OfficersScroll View").GetComponent<ScrollRect>().enabled = enable;
    }

    /// <summary>
    /// For each position j in sortedList, finds the child with that officer's code as its name and
    /// moves it to sibling index j. Doing this in ascending j leaves earlier placements intact, so
    /// the children end in sortedList order; children with no matching entry end up after them.
    /// </summary>
    public void sortContents()
    {

        for (int j = 0; j < sortedList.Count; j++)
        {
            for (int i = 0; i < _officersContentObj.transform.childCount; i++)
            {
                Transform child = _officersContentObj.transform.GetChild(i);
                if (child.name.Equals(sortedList[j].code))
                {
                    child.SetSiblingIndex(j);
                }
            }
        }
    }
    /********************************/

    public void createInventoryRoomsFor_RoomShopPanel()
    {
        // Builds the inventory tab from saved inventory rooms. Each entry is a hashtable with
        // code, upgradeLevel and count; a null table hides the inventory tab instead.
        Hashtable inventoryRooms = SessionRoomSavedData.Instance().inventoryRoomsSaveData;
        if (inventoryRooms != null)
        {
            _tabHolderObj.transform.Find("InventoryTab").gameObject.SetActive(true);
            // Old inventory thumbnails are cleared and destroyed first, so repeated calls do not
            // duplicate entries.
            inventoryRoomthumbnailDict.Clear();
            DestroyChildObjects(_inventoryRoomsContentObj.transform);
            foreach (string key in inventoryRooms.Keys)
            {
                Hashtable roomEntry = inventoryRooms[key] as Hashtable;
                string code = roomEntry["code"].ToString();
                // Values are parsed from their string form, so a non-numeric value throws
                // FormatException here.
                int upgradeLevel = int.Parse(roomEntry["upgradeLevel"].ToString());
                int count = int.Parse(roomEntry["count"].ToString());
                // Room data comes from the store thumbnails, so createRoomsFor_RoomShopPanel must
                // have run and the code must exist there, or the dictionary lookup throws.
                RoomDataStruct roomData = roomthumbnailDict[code]._roomData;

                GameObject _room = GameObject.Instantiate(Resources.Load("Prefabs/ShipView/RoomNew", typeof(GameObject))) as GameObject;
                _room.transform.SetParent(_inventoryRoomsContentObj.transform, false);
                _room.transform.localScale = Vector3.one;

                RoomThumbnail _thumbnail = _room.GetComponent<RoomThumbnail>();
                _thumbnail.Init(roomData, true);
                _thumbnail.RefreshRoomImage();
                // The label wraps the name set by Init; count 3 and level 2 give "(3) Name LVL:
                // 2".
                _thumbnail.text_RoomName.text = "(" + count + ") " + _thumbnail.text_RoomName.text + " LVL: " + upgradeLevel;
                _thumbnail.roomUpgradeLevel = upgradeLevel;
                inventoryRoomthumbnailDict.Add(key, _thumbnail);
            }
        }
        else
        {
            // Hides the tab when there is no inventory data at all; an empty table still shows it.
            _tabHolderObj.transform.Find("InventoryTab").gameObject.SetActive(false);
        }
    }

    /****RoomsPanels*****/

    public void createRoomsFor_RoomShopPanel()
    {
        // Builds the store thumbnails once from the room definitions. Later calls, while the child
        // count equals the definition count, only refresh each thumbnail's image.
        Dictionary<string, RoomDataStruct> roomDataDict = GameInfoController.Instance().GetRoomDataDict();

        int rowCount = roomDataDict.Count;
        // The child count is the only check for whether the store is already built.
        if (_roomsContentObj.transform.childCount == rowCount)
        {
            foreach (KeyValuePair<string, RoomThumbnail> kvp in roomthumbnailDict)
            {
                kvp.Value.RefreshRoomImage();
            }
        }
        else
        {
            // Thumbnails are created in ascending unlockLevel order, which sets their order in the
            // content panel.
            var roomList = roomDataDict.Values.OrderBy(s => s.unlockLevel).ToList();
            int roomLength = roomList.Count;

            for (int i = 0; i < roomLength; i++)
            {
                GameObject _room = GameObject.Instantiate(Resources.Load("Prefabs/ShipView/RoomNew", typeof(GameObject))) as GameObject;
                _room.transform.SetParent(_roomsContentObj.transform, false);
                _room.transform.localScale = Vector3.one;

                RoomThumbnail _thumbnail = _room.GetComponent<RoomThumbnail>();
                _thumbnail.Init(roomList[i]);
                _thumbnail.RefreshRoomImage();
                // Adding a code that is already present throws, so this branch needs an empty
                // dictionary and unique codes.
                roomthumbnailDict.Add(_thumbnail.code, _thumbnail);
                RoomCategorisedArrayList(_thumbnail._roomData.resourceType, _thumbnail.code);
            }
            roomList.Clear();
            roomList = null;
            // Opens the Command tab after building, so only Command rooms are visible at first.
            CommandButtonAction();
        }

    }

    /// <summary>
    /// Starts a room drag from a thumbnail by spawning a tile object under the pointer. Only one
    /// drag at a time: the call does nothing while _currentDragableRoom is still set.
    /// </summary>
    public void CreateRoomObject(RoomThumbnail _room, bool _isFromInventory = false)
    {
        // Destroyed Unity objects compare equal to null, so after Update destroys the dragged tile
        // a new drag can start.
        if (_currentDragableRoom == null)
        {
            isFromInventory = _isFromInventory;
            selectedRoomData = _room._roomData;
            isDragging = true;

            Hud.Instance().DisableStore();

            // The tile prefab is expected to hold a grid of tile children that are switched on per
            // room size.
            GameObject _currentDraggableRoomObj = Object.Instantiate(Resources.Load("Prefabs/ShipView/tileToMove")) as GameObject;

            Vector3 _clickedPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);


            // The offset of 0.5 and 0.375 is the same one Update applies while dragging, so the
            // tile does not jump on its first move.
            _currentDraggableRoomObj.transform.position = new Vector3(_clickedPosition.x - 0.5f, _clickedPosition.y - 0.375f, 0.0f);

            // Any room covering more than one cell, for example 2 by 1, takes the multi-tile path.
            bool _isMulti = (_room._roomData.width * _room._roomData.height > 1) ? true : false;

            if (_isMulti == true)
            {
                int tempHeight = _room._roomData.height;
                int tempWidth = _room._roomData.width;

                int childIndex = 0;

                for (int a = 0; a < tempHeight; a++)
                {
                    for (int b = 0; b < tempWidth; b++)
                    {
                        // Children are laid out in rows of three. A room 2 wide and 2 high turns
                        // on children 0, 1, 3 and 4 and gives them sprites code_0 to code_3, while
                        // childIndex counts only the tiles actually used.
                        int a_b = b + (a * 3);

                        Transform tileObj = _currentDraggableRoomObj.transform.GetChild(a_b);
                      
                        tileObj.gameObject.SetActive(true);
                        tileObj.GetComponent<SpriteRenderer>().sprite = ResourceDatabase.Instance().GetSprite(_room.code + "_" + childIndex);
                        childIndex++;
                    }
                }
            }

            else
            {
                // A single-cell room uses the child named tile_0 and sprite code_0, without
                // changing its active state.
                Transform tileObj = _currentDraggableRoomObj.transform.Find("tile_0");
                
                tileObj.GetComponent<SpriteRenderer>().sprite = ResourceDatabase.Instance().GetSprite(_room.code + "_0");
            }
             // These three fields are read by Update when the pointer is released.
             _currentDragableRoom = _currentDraggableRoomObj;
            _currentDraggingRoomID = _room.code;
            _currentDraggingRoomUpgradeLvl = _room.roomUpgradeLevel;
            // Stops the ship view from also reacting to this drag; the camera then follows the
            // dragged tile.
            ShipViewDrag.Instance().isDrag = false;

            Camera.main.GetComponent<MoveCameraWithObject>().SetMoveCameraWithDrag(_currentDraggableRoomObj);
        }
    }


    /// <summary>
    /// While a drag is active, moves the tile with the held pointer and highlights the target room;
    /// on release it builds on an empty target and destroys the tile.
    /// </summary>
    void Update()
    {
        if (_currentDragableRoom != null)
        {
            // Update reads isDragging, which CreateRoomObject sets and the release branch below
            // clears.
            if (isDragging)
            {
                if (Input.GetMouseButton(0))
                {
                    ShipViewDrag.Instance().isDrag = false;
                    Vector3 _mouseToWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    _mouseToWorldPosition.z = 1.0f; // LAYER(1)

                    // The tile follows the pointer with the same offset used when it was spawned.
                    _currentDragableRoom.transform.position = new Vector3(_mouseToWorldPosition.x - 0.5f, _mouseToWorldPosition.y - 0.375f, 0.0f);

                    // When the game manager blocks touch input the tile still moves, but the
                    // highlight is not updated this frame.
                    if (STGameManager.Instance().CanAllowTouch() == false)
                        return;

                    // A zero-direction 2D raycast finds the collider under the pointer on the
                    // Default layer.
                    RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 1000, 1 << LayerMask.NameToLayer("Default"));

                    if (hit.collider != null && hit.collider.gameObject.GetComponent<RoomStateMachine>() != null)
                    {
                        RoomStateMachine _rsm = hit.collider.gameObject.GetComponent<RoomStateMachine>();
                        ShowIndicator(_rsm);
                    }
                    else
                    {
                        disableFrame();
                    }
                }
            }

            // Handled even if the held-pointer branch above returned early, because it is a
            // separate check.
            if (isDragging && Input.GetMouseButtonUp(0))
            {
                isDragging = false;
                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 1000, 1 << LayerMask.NameToLayer("Default"));

                if (hit.collider != null && hit.collider.gameObject.GetComponent<RoomStateMachine>() != null)
                {
                    RoomStateMachine _rsm = hit.collider.GetComponent<RoomStateMachine>();

                    // A room is built only on a room in the Empty state; other targets just clear
                    // the highlight.
                    if (_rsm.GetRoomState() == ShipView.RoomState.Empty) //if it is not currently Selected
                    {
                        ShipView.Instance()._emptyRoomClicked = hit.collider.gameObject;
                        RoomThumbnail _r = null;

                        // Inventory thumbnails are keyed by save keys, so this lookup expects keys
                        // of the form code_level, for example code_2 for level 2.
                        if (isFromInventory == true)
                            _r = inventoryRoomthumbnailDict[Instance.selectedRoomData.code + "_" + _currentDraggingRoomUpgradeLvl];
                        else
                            _r = roomthumbnailDict[Instance.selectedRoomData.code];

                        _r.BuildButtonAction();

                    }
                    disableFrame();
                }

                // The tile is destroyed on every release, with or without a build.
                Object.Destroy(_currentDragableRoom.gameObject);
            }
        }
    }


    /// <summary>
    /// Highlights where the selected room would be placed when the pointer is over an empty room,
    /// and clears the highlight otherwise.
    /// </summary>
    public void ShowIndicator(RoomStateMachine rsm)
    {
        // Returns early for the room already highlighted, so hovering one cell does not redraw the
        // highlight every frame.
        if (previousRoom != null)
        {
            if (previousRoom == rsm)
                return;
        }

        if (rsm.GetRoomType() == ShipView.RoomType.EmptyRoom)
        {
            if (isMultiple)
            {
                // Height is passed before width here, while the highlight call below takes width
                // first.
                if (ShipView.Instance().CheckForMultipleRoomAvailableToPlace((int)selectedRoomData.height, (int)selectedRoomData.width, rsm.gameObject, false))
                {
                    // After a successful check, the first entry of ShipView's multipleRoomsList is
                    // used as the anchor for the highlight.
                    RoomStateMachine mainRSM = ShipView.Instance().multipleRoomsList[0];
                    // Only a new anchor redraws; moving between cells that resolve to the same
                    // anchor keeps the current highlight.
                    if (previousParentRoom == null || previousParentRoom != mainRSM)
                    {
                        disableFrame();
                        previousRoom = rsm;
                        previousParentRoom = mainRSM;
                        mainRSM.EnableRoomPlaceIndicator((int)selectedRoomData.width, (int)selectedRoomData.height, true);
                    }
                }
                else
                {
                    disableFrame();
                }
            }
            else
            {
                disableFrame();
                previousRoom = rsm;
                rsm.EnableRoomPlaceIndicator((int)selectedRoomData.width, (int)selectedRoomData.height, true);
            }
        }
        else
        {
            disableFrame();
        }
    }

    /// <summary>
    /// Turns off the highlight on both the hovered room and the anchor room and forgets them, so
    /// the next ShowIndicator starts fresh.
    /// </summary>
    public void disableFrame()
    {
        if (previousRoom != null)
        {
            previousRoom.EnableRoomPlaceIndicator(1, 1, false);
            previousRoom = null;
        }
        if (previousParentRoom != null)
        {
            previousParentRoom.EnableRoomPlaceIndicator(1, 1, false);
            previousParentRoom = null;
        }
    }

    /// <summary>
    /// Clearing initializeOfficerPanel makes the next officer panel open rebuild its items from
    /// saved data.
    /// </summary>
    public void storeClosed()
    {
        initializeOfficerPanel = false;
        isStoreOpened = false;

    }

    public void storeOpened()
    {
        isStoreOpened = true;
    }
    /// <summary>
    /// Converts the pointer into canvas-local coordinates using the canvas camera, then back to
    /// world space to position the drag image in the UI.
    /// </summary>
    public void MoveImageInsideScrollView()
    {
        Vector2 _localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(UIManager.Instance()._canvasObj.transform as RectTransform, Input.mousePosition, UIManager.Instance()._canvasObj.GetComponent<Canvas>().worldCamera, out _localPoint);
        _currentDraggableRoomImage.transform.position = UIManager.Instance()._canvasObj.transform.TransformPoint(_localPoint);
    }

    /// <summary>
    /// Any type other than Command, Research or Power, including null, goes into the Other list.
    /// </summary>
    public void RoomCategorisedArrayList(string _roomType, string _roomCode)
    {

        if (_roomType == "Command")
        {
            listOfCommandRoom.Add(_roomCode);
        }
        else if (_roomType == "Research")
        {
            listOfResearchRoom.Add(_roomCode);
        }
        else if (_roomType == "Power")
        {
            listOfPowerRoom.Add(_roomCode);
        }

        else
            listOfOtherRoom.Add(_roomCode);

    }


    /// <summary>
    /// Hides every store thumbnail; the trans parameter is not read, and the rooms content is
    /// always used.
    /// </summary>
    public void disableAllRoomsInStore(Transform trans)
    {
        Transform content = _roomsContentObj.transform;
        for (int i = 0; i < content.childCount; i++)
        {
            content.GetChild(i).gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Shows only the store thumbnails whose roomType equals the given type and hides the inventory
    /// panel.
    /// </summary>
    public void EnableRoomObjects(string roomType, Transform trans)
    {
        _inventoryRoomsScrollPanel.SetActive(false);
        // Returns before showing the rooms panel when the content is empty, so the inventory panel
        // stays hidden with nothing shown.
        if (trans.childCount <= 0)
            return;

        _roomsScrollPanel.SetActive(true);
        disableAllRoomsInStore(trans);

        // Ordering by unlockLevel affects only the visit order, not sibling positions.
        List<RoomThumbnail> roomList = roomthumbnailDict.Values.OrderBy(s => s.unlockLevel).ToList();

        for (int i = 0; i < roomList.Count; i++)
        {

            RoomDataStruct rd = roomList[i]._roomData;

            if (rd.roomType == roomType)
            {
                // A thumbnail is found by child name, so only thumbnails whose object name equals
                // the room code are shown.
                if (trans.Find(rd.code) != null)
                    trans.Find(rd.code).gameObject.SetActive(true);
                else
                    continue;
            }
        }
    }






    /// <summary>
    /// Each room tab handler follows the same steps: animate the tab if switching, record its
    /// index, filter thumbnails, tint the background, reset the content size, close open info
    /// panels and clear the tab's new-room counter.
    /// </summary>
    public void CommandButtonAction()
    {
        // The press animation plays only when moving from another tab.
        if (tabIndex != 0)
            TweenAnimationManager.Instance().ButtonFeedback(commandTab.transform, (Vector3.one), (Vector3.one * 0.8f));

        tabIndex = 0;
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        EnableRoomObjects("Command", _roomsContentObj.transform);
        GetComponent<Image>().color = Const.COMMAND_COLOR_CODE;
        _roomsContentObj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        CloseInfoPanel();
        // Index 1 here tells EnableDisableCounter to clear the Command rooms from the not-visited
        // list; Research, Power and Other use 2, 3 and 4.
        StartCoroutine(EnableDisableCounter(Hud.Instance().counterOnCommand, 0.1f, 1));
    }

    public void ResearchButtonAction()
    {
        if (tabIndex != 1)
            TweenAnimationManager.Instance().ButtonFeedback(reserachTab.transform, (Vector3.one), (Vector3.one * 0.8f));

        tabIndex = 1;
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        EnableRoomObjects("Research", _roomsContentObj.transform);
        GetComponent<Image>().color = Const.RESEARCH_COLOR_CODE;
        _roomsContentObj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        CloseInfoPanel();
        StartCoroutine(EnableDisableCounter(Hud.Instance().counterOnResearch, 0.1f, 2));
    }

    public void PowerButtonAction()
    {
        if (tabIndex != 2)
            TweenAnimationManager.Instance().ButtonFeedback(powerTab.transform, (Vector3.one), (Vector3.one * 0.8f));

        tabIndex = 2;
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        EnableRoomObjects("Power", _roomsContentObj.transform);
        GetComponent<Image>().color = Const.POWER_COLOR_CODE;
        _roomsContentObj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        CloseInfoPanel();
        StartCoroutine(EnableDisableCounter(Hud.Instance().counterOnPower, 0.1f, 3));
    }
    public void OtherButtonAction()
    {
        if (tabIndex != 3)
            TweenAnimationManager.Instance().ButtonFeedback(otherTab.transform, (Vector3.one), (Vector3.one * 0.8f));

        tabIndex = 3;
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        EnableRoomObjects("Other", _roomsContentObj.transform);
        GetComponent<Image>().color = new Color32(115, 75, 213, 255);
        _roomsContentObj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        CloseInfoPanel();
        StartCoroutine(EnableDisableCounter(Hud.Instance().counterOnOther, 0.1f, 4));

    }

    /// <summary>
    /// Rebuilds the inventory thumbnails on every press, then swaps the rooms panel for the
    /// inventory panel.
    /// </summary>
    public void InventoryRoomsButtonAction()
    {
        if (tabIndex != 4)
            TweenAnimationManager.Instance().ButtonFeedback(inventoryTab.transform, (Vector3.one), (Vector3.one * 0.8f));

        tabIndex = 4;
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        // Runs before the panels are swapped, so the inventory panel is shown already rebuilt.
        createInventoryRoomsFor_RoomShopPanel();
        _roomsScrollPanel.SetActive(false);
        _inventoryRoomsScrollPanel.SetActive(true);
        GetComponent<Image>().color = new Color32(209, 160, 73, 255);
        _roomsContentObj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
    }
    //Ships
    public void ShipButtonAction()
    {
        // The ship tabs only swap the ship and ship-inventory panels and tint the background; they
        // do not touch room thumbnails or counters.
        if (tabIndex != 5)
            TweenAnimationManager.Instance().ButtonFeedback(shipTab.transform, (Vector3.one), (Vector3.one * 0.8f));
        tabIndex = 5;
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        _shipScrollPanel.SetActive(true);
        _inventoryShipsScrollPanel.SetActive(false);
        GetComponent<Image>().color = new Color32(87, 100, 131, 255);
    }

    public void InventoryShipsButtonAction()
    {
        if (tabIndex != 6)
            TweenAnimationManager.Instance().ButtonFeedback(shipInventoryTab.transform, (Vector3.one), (Vector3.one * 0.8f));

        tabIndex = 6;
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        _shipScrollPanel.SetActive(false);
        _inventoryShipsScrollPanel.SetActive(true);
        GetComponent<Image>().color = new Color32(87, 100, 131, 255);

    }



    /// <summary>
    /// Scrolls the officer list back to the top and hides every item's assign button; needs
    /// officerStatsList to be built.
    /// </summary>
    public void ResetOfficerPanel()
    {
        _officersContentObj.transform.localPosition = Vector2.zero;
        for (int i = 0; i < officerStatsList.Count; i++)
        {
            officerStatsList[i].assignButton.SetActive(false);
        }
    }

    /// <summary>
    /// Collapses whatever info panel was last expanded in the room, officer, ship and ship-upgrade
    /// lists, and forgets them.
    /// </summary>
    public void CloseInfoPanel()
    {

        if (prevRoom != null)
        {
            // Height 500 is the collapsed room size, so the toggle is called only for an expanded
            // thumbnail, and prevRoom is kept otherwise.
            if(prevRoom.GetComponent<LayoutElement> ().preferredHeight != 500){
            InfoButtonAction(prevRoom, false);
            prevRoom = null;
            }
        }
        if (prevOfficerThumbnail != null)
        {
            // The officer item is passed through its toggle unconditionally and then forgotten.
            OfficerInfoButtonAction(prevOfficerThumbnail);
            prevOfficerThumbnail = null;
        }
        if (ShipStore.Instance() != null)
        {
            if (ShipStore.Instance().prevShipThumbnail != null)
            {
                // Ship info is toggled only while open, but the reference is dropped either way.
                if (ShipStore.Instance().prevShipThumbnail.isInfoPanelOpened)
                {
                    ShipStore.Instance().InfoButtonAction(ShipStore.Instance().prevShipThumbnail, string.Empty);
                }
                ShipStore.Instance().prevShipThumbnail = null;
            }
        }
        if (ShipUpgradeStore.Instance() != null)
        {
            if (ShipUpgradeStore.Instance().prevShipUpgradeThumbnail != null)
            {
                ShipUpgradeStore.Instance().InfoButtonAction(ShipUpgradeStore.Instance().prevShipUpgradeThumbnail);
                ShipUpgradeStore.Instance().prevShipUpgradeThumbnail = null;
            }
        }
       

    }

    /// <summary>
    /// Expands or collapses a room thumbnail's info panel by switching its preferred height between
    /// 500 and 900. Any other thumbnail that was last toggled is collapsed first, so at most one
    /// stays expanded, and the list scrolls to the toggled thumbnail.
    /// </summary>
    public void InfoButtonAction(RoomThumbnail roomthumbnail, bool isFromInventory = false)
    {
        if (prevRoom != null)
        {
            // The same thumbnail is not reset here, so a second press toggles it back to
            // collapsed.
            if (prevRoom != roomthumbnail)
            { 
                prevRoom.GetComponent<LayoutElement>().preferredHeight = 500;
                prevRoom.go_DropDownPanel.SetActive(false);
            }
        }
        prevRoom = roomthumbnail;
        // Any height other than exactly 500 counts as expanded and collapses to 500.
        if (roomthumbnail.GetComponent<LayoutElement>().preferredHeight == 500)
        {
            roomthumbnail.GetComponent<LayoutElement>().preferredHeight = 900;
            roomthumbnail.go_DropDownPanel.SetActive(true);
        }
        else
        {
            roomthumbnail.GetComponent<LayoutElement>().preferredHeight = 500;
            roomthumbnail.go_DropDownPanel.SetActive(false);
        }
        // Inventory thumbnails scroll inside the inventory panel, the others inside the store
        // rooms panel.
        if (isFromInventory == true)
        {
            roomthumbnail.SnapToParticularElement(roomthumbnail.GetComponent<RectTransform>(), _inventoryRoomsContentObj.GetComponent<RectTransform>(), _inventoryRoomsScrollPanel.GetComponent<ScrollRect>());
        }
        else
        {
            roomthumbnail.SnapToParticularElement(roomthumbnail.GetComponent<RectTransform>(), _roomsContentObj.GetComponent<RectTransform>(), _roomsScrollPanel.GetComponent<ScrollRect>());
        }
    }


    /// <summary>
    /// Destroys all children of trans; they are removed at the end of the frame, so the count is
    /// unchanged until then.
    /// </summary>
    public void DestroyChildObjects(Transform trans)
    {

        // Walks from the last child down to index 0.
        for (int i = trans.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(trans.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Officer version of the info toggle: preferred height 310 is collapsed and 530 expanded, and
    /// at most one item stays expanded.
    /// </summary>
    public void OfficerInfoButtonAction(OfficerStatsItem officerThumbnail)
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
        if (prevOfficerThumbnail != null)
        {
            if (prevOfficerThumbnail != officerThumbnail)
            {
                prevOfficerThumbnail.GetComponent<LayoutElement>().preferredHeight = 310;
                prevOfficerThumbnail.infoPanel.SetActive(false);
            }
        }
        prevOfficerThumbnail = officerThumbnail;
        // Any height other than exactly 310 counts as expanded and collapses to 310.
        if (officerThumbnail.GetComponent<LayoutElement>().preferredHeight == 310)
        {
            officerThumbnail.GetComponent<LayoutElement>().preferredHeight = 530;
            officerThumbnail.infoPanel.SetActive(true);
        }
        else
        {
            officerThumbnail.GetComponent<LayoutElement>().preferredHeight = 310;
            officerThumbnail.infoPanel.SetActive(false);
        }
        officerThumbnail.SnapToParticularElement(officerThumbnail.GetComponent<RectTransform>(), _officersContentObj.GetComponent<RectTransform>(), _officersScrollPanel.GetComponent<ScrollRect>());
    }

    /// <summary>
    /// Plays a press animation on a tab's counter badge, sets it inactive after _time seconds
    /// (enable defaults to false), then removes from the not-visited list every code of the
    /// category given by _roomTypeIndex (1 Command, 2 Research, 3 Power, 4 Other).
    /// </summary>
    IEnumerator EnableDisableCounter(GameObject GO, float _time, int _roomTypeIndex, bool enable = false)
    {
        TweenAnimationManager.Instance().ButtonFeedback(GO.transform, (Vector3.one), (Vector3.one * 0.8f));
        // The wait lets the press animation play before the badge is hidden.
        yield return new WaitForSeconds(_time);
        GO.SetActive(enable);
        // The count is read again each pass because entries are removed inside the loop.
        for (int i = 0; i < Hud.Instance().listOfUnlockedRoomsNotVisited.Count; i++)
        {
            if (_roomTypeIndex == 1)
            {
                if (listOfCommandRoom.Contains(Hud.Instance().listOfUnlockedRoomsNotVisited[i]))
                {
                    Hud.Instance().listOfUnlockedRoomsNotVisited.Remove(Hud.Instance().listOfUnlockedRoomsNotVisited[i]);
                    // Stepping i back after a removal makes the entry that moved into slot i get
                    // checked. For example, removing index 2 of 5 moves old index 3 to 2, which is
                    // checked next.
                    i--;
                }
            }
            else if (_roomTypeIndex == 2)
            {
                if (listOfResearchRoom.Contains(Hud.Instance().listOfUnlockedRoomsNotVisited[i]))
                {
                    Hud.Instance().listOfUnlockedRoomsNotVisited.Remove(Hud.Instance().listOfUnlockedRoomsNotVisited[i]);
                    i--;
                }
            }
            else if (_roomTypeIndex == 3)
            {
                if (listOfPowerRoom.Contains(Hud.Instance().listOfUnlockedRoomsNotVisited[i]))
                {
                    Hud.Instance().listOfUnlockedRoomsNotVisited.Remove(Hud.Instance().listOfUnlockedRoomsNotVisited[i]);
                    i--;
                }
            }
            else if (_roomTypeIndex == 4)
            {
                if (listOfOtherRoom.Contains(Hud.Instance().listOfUnlockedRoomsNotVisited[i]))
                {
                    Hud.Instance().listOfUnlockedRoomsNotVisited.Remove(Hud.Instance().listOfUnlockedRoomsNotVisited[i]);
                    i--;
                }
            }
            // Runs inside the loop, so the Hud coroutine starts as soon as the last not-visited
            // entry is removed; with an empty list the loop body never runs and it is not started.
            if (Hud.Instance().listOfUnlockedRoomsNotVisited.Count == 0)
            {
                StartCoroutine(Hud.Instance().ActivateObjWithDelay(1.2f, false));
            }
        }
    }
}
