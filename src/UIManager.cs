/*
 * Turns single taps and swipes on the ship view into room selection, store and room-options
 * actions. The tap path runs from Update through TouchRelatedActions to roomActions, which is
 * gated by canTapOnRoom and STGameManager.CanAllowTouch. Selection state is shared with ShipView
 * singleton fields such as _emptyRoomClicked and _tileToZoom. A mouse press also schedules
 * checkForUIPanelActive, which switches room colliders off while any listed UI object is active.
 * The remaining methods show, hide or rebind alert popups and panels.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class UIManager : MonoBehaviour
{
	public GameObject _roomStorePanel;
	public GameObject _roomTaskPanel;
	public GameObject _roomInventoryPanel;
	public GameObject _cameraFG;
	// private variables
	private bool _isTouch;
	public GameObject filledRoomClicked;
	public GameObject _roomToPlace;
	
	private bool _StartTouch;

	/// <summary>
	/// Filled lazily by Instance() and not reset anywhere in this class.
	/// </summary>
	private static UIManager _instance = null;

	public GameObject _canvasObj;

	[HideInInspector]
	public GameObject _alertPanel;
	[HideInInspector]
	public GameObject _alertWithOneButtonsObj;
	[HideInInspector]
	public GameObject _alertWithTwoButtonsObj;
	[HideInInspector]
	public GameObject _alertWithThreeButtonsObj;
	public GameObject _storeObj;
	public GameObject _roomStoreObj;
	public GameObject _fleetsetup;
	public GameObject _roomOptionPanel;
	private bool isRoomStoreShowing;

	[HideInInspector]
	public GameObject _trainingPanelObj;
	[HideInInspector]
	public GameObject _roomOptions;
	[HideInInspector]
	public GameObject _topTitlePanel;
	[HideInInspector]
	public GameObject _sickbayPanelObj;
	[HideInInspector]
	public GameObject _shipUpgradePanel;
	[HideInInspector]
	public GameObject _ROInventoryButtonObj;
	[HideInInspector]
	public GameObject _ROUpgradeButtonObj;
	[HideInInspector]
	public GameObject _ROSpeedUpButtomObj;
	[HideInInspector]
	public GameObject _RODeconstructButtonObj;
	[HideInInspector]
	public GameObject _ROAssignButtonObj;
	[HideInInspector]
	public GameObject _ROMoveButtonObj;
	[HideInInspector]
	public GameObject _ROUnassignButtonObj;
	public const int       PROBE_MAX_COUNT_PER_ROOM = 100;
	public List<GameObject> uiGameObjects = new List<GameObject>();

	public enum ALERT_FROM{
		CHANGE_SHIP,
		LEVEL_UP,
		LEVEL_DOWN
	}

	public UIManager()
	{ }

	/// <summary>
	/// Set while the current touch has moved at least minSwipeLength from where it began. Update
	/// clears it when that touch ends.
	/// </summary>
	public bool drag;
	public bool blockDrag=true;
	private Vector2 firstPressPos;
	private Vector2 secondPressPos;
	private Vector2 currentSwipe;
	public float SWIPE_MIN_LENGTH=20f;
	private float m_touchStartTime;
	/// <summary>
	/// Both thresholds are compared against Touch.position in screen pixels and Time.time in
	/// seconds.
	/// </summary>
	private float minSwipeLength = 40f;
	private float maxSwipeDuration = 1f;
	/// <summary>
	/// Finds a scene object named "UIManager" on first use and caches its component. The name
	/// lookup fails if no such object exists.
	/// </summary>
	public static UIManager Instance()
	{
		if (_instance == null)
		{
			_instance = GameObject.Find("UIManager").GetComponent<UIManager>();
		}
		
		return _instance;
	}

	void Start ()
	{
		_isTouch = false;
		// Overrides any inspector value with the scene object named "Canvas".
		_canvasObj = GameObject.Find("Canvas");
		blockDrag=true;

	}

	public void InitPanels(){
		// The three room panels are hidden only when all three references are assigned. The store
		// is handled separately.
		if((_roomStorePanel != null) && (_roomTaskPanel != null) && (_roomInventoryPanel != null)){
			if(_roomStorePanel.activeInHierarchy){
				_roomStorePanel.SetActive(false);
			}
			
			if(_roomTaskPanel.activeInHierarchy){
				_roomTaskPanel.SetActive(false);
			}
			if(_roomInventoryPanel.activeInHierarchy){
				_roomInventoryPanel.SetActive(false);
			}
		}
		if(_storeObj != null){
			if(_storeObj.activeInHierarchy){
				_storeObj.SetActive(false);
			}
		}
	}

	public bool ClickedOnTrainButton()
	{
		bool isClickedOnTrainButton = false;
		// Runs a UI raycast at the mouse position on the "CommonHUDCanvas" raycaster. It returns
		// true if any hit object is named "UpgradeButton", whatever its order in the results.
		GraphicRaycaster raycaster = GameObject.Find("CommonHUDCanvas").GetComponent<GraphicRaycaster>();
		PointerEventData ped = new PointerEventData(null);
		ped.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();
		raycaster.Raycast(ped, results);

		for(int i = 0; i < results.Count; i++)
		{
			if(results[i].gameObject.name == "UpgradeButton")
				isClickedOnTrainButton = true;
		}

		return isClickedOnTrainButton;
	}

	private void TouchRelatedActions()
	{
		// Tutorial buttons and the launch zoom swallow taps completely, before any panel is
		// closed.
		if (Hud.Instance().isTutorialBtn)
			return;

		if (ShipView.Instance().zoomShipOnLaunch)
				return;

		if (Hud.Instance().go_RoomOptionsPanel.activeInHierarchy) {
			RoomOptions_v3 roomOptions = Hud.Instance().go_RoomOptionsPanel.transform.Find ("Panel").GetComponent<RoomOptions_v3> ();

			// When this flag is set, one tap refreshes the open options panel instead of closing
			// it, and the flag is then cleared.
			if (roomOptions.roomOptionsKeepEnable) {
				roomOptions.ShowAssignedCrewCount();
				roomOptions.EnableRequiredOptions();
				roomOptions.SetHeaderElements ();
				roomOptions.roomOptionsKeepEnable = false;
				return;
			}

			if (STGameManager.Instance ().CanAllowTouch ()) {
				ShipView.Instance ().backToNormalPos = true;
				Hud.Instance ().ShowRoomOptions (false);
			} else {
				// When touch is blocked, the zoom target is kept only if it is a training room and
				// the tap landed on UpgradeButton. In every other case it is cleared.
				if (ShipView.Instance ()._tileToZoom != null) {
					RoomStateMachine roomStateMachine = ShipView.Instance ()._tileToZoom.GetComponent<RoomStateMachine> ();
					if (roomStateMachine.IsTrainingRoom ()) {
						if (!ClickedOnTrainButton())
							ShipView.Instance ()._tileToZoom = null;
					} else {
						ShipView.Instance ()._tileToZoom = null;
					}
				}
				Hud.Instance ().ShowRoomOptions(false);
			}

			return;
		}

		// Everything below needs touch to be allowed; a tap with the options panel open has
		// already returned above.
		if (!STGameManager.Instance().CanAllowTouch())
			return;
		
		if (Hud.Instance().roomStorePanel != null  && Hud.Instance().roomStorePanel.activeInHierarchy &&  MainDriver.Instance().IsInShipView() && MainDriver.Instance().IsShipViewTutorialCompleted()) {
			Hud.Instance().DisableStore();
		}
		// The two masks are ORed so a single raycast can hit either the Player or the Default
		// layer.
		int layer_mask = LayerMask.GetMask(new string[] { "Player" });
		int layer_mask2 = LayerMask.GetMask(new string[] { "Default" });

		// A zero direction makes this a point query at the tapped world position rather than a
		// cast along a line.
		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 1000.0f, layer_mask | layer_mask2);

		// Taps on Player-tagged objects are ignored here.
		if (hit.collider != null && hit.collider.tag == "Player")
			return;
		if (hit.collider != null && hit.collider.gameObject.GetComponent<RoomStateMachine>() != null) {
			// The first tap on a room after a store drag only clears the dragging flag. The room
			// acts on the next tap.
			if (RoomStore.Instance.isDragging) {
				RoomStore.Instance.isDragging = false;
			} else {
				roomActions (hit.collider.gameObject);
				return;
			}
		} else {
			// A tap on anything other than a room discards the room being dragged and clears the
			// empty-room selection and its place indicator.
			if (RoomStore.Instance._currentDragableRoom != null) {
				Destroy (RoomStore.Instance._currentDragableRoom.gameObject);
			}

			if (ShipView.Instance ()._emptyRoomClicked != null && MainDriver.Instance().IsInShipView() && MainDriver.Instance().IsShipViewTutorialCompleted()) {
				RoomStateMachine roomStateMachine = ShipView.Instance ()._emptyRoomClicked.GetComponent<RoomStateMachine> ();
				roomStateMachine.EnableRoomPlaceIndicator (1, 1, false);
				ShipView.Instance ()._emptyRoomClicked = null;
			}
		}
	}

	void Update()
	{
		
		// Only single-finger touches are tracked; multi-touch frames skip the swipe logic
		// entirely.
		if(Input.touches.Length > 0 &&Input.touchCount == 1)
		{
			Touch t = Input.GetTouch(0);
			
			if(t.phase == TouchPhase.Began)
			{
				firstPressPos = new Vector2(t.position.x,t.position.y);
				m_touchStartTime = Time.time;
			}
			if(t.phase == TouchPhase.Moved)
			{
				secondPressPos=new Vector2(t.position.x,t.position.y);
				// For example, a touch starting at (100,100) and moving to (150,100) is 50 pixels
				// away, which is at least 40, so drag becomes true.
				if((firstPressPos-secondPressPos).magnitude>=minSwipeLength)
				{
					drag=true;

				}
				else
				{
					drag=false;
				}
			}
			if(t.phase == TouchPhase.Ended)
			{
				float m_touchDuration = Time.time - m_touchStartTime;
				secondPressPos=new Vector2(t.position.x,t.position.y);
				// A swipe ending within maxSwipeDuration is left alone. Otherwise a release less
				// than 40 pixels from the start counts as a tap.
				if(drag==true && m_touchDuration <= maxSwipeDuration)
				{

					drag=true;
					
				}
				else if((secondPressPos-firstPressPos).magnitude < minSwipeLength)
				{
					drag=false;

					TouchRelatedActions();
				}
				// Cleared in every Ended frame, so drag never carries over to the next touch.
				drag=false;

			}

			// Because drag was just cleared on release, this branch only acts while a swiping
			// touch is still down. It closes or refreshes the options panel the same way
			// TouchRelatedActions does.
			if (STGameManager.Instance ()._bROButtonTapped) {
				STGameManager.Instance ()._bROButtonTapped = false;
				if (drag && Hud.Instance ().go_RoomOptionsPanel.activeInHierarchy) {
					RoomOptions_v3 roomOptions = Hud.Instance ().go_RoomOptionsPanel.transform.Find ("Panel").GetComponent<RoomOptions_v3> ();
					if (roomOptions.roomOptionsKeepEnable) {
						roomOptions.ShowAssignedCrewCount();
						roomOptions.EnableRequiredOptions();
						roomOptions.SetHeaderElements ();
						roomOptions.roomOptionsKeepEnable = false;
						return;				
					}
					if (STGameManager.Instance ().CanAllowTouch()) {
						ShipView.Instance ().backToNormalPos = true;
						Hud.Instance ().ShowRoomOptions (false);
					} else {
						Hud.Instance ().ShowRoomOptions (false);
					}
					return;
				}
			}
		}
				
		// The panel check is delayed 0.6 seconds so UI opened by this click is active before
		// colliders are evaluated.
		if (Input.GetMouseButtonDown (0)) {
			Invoke("checkForUIPanelActive",0.6f);
		}
	}

	/****this method searches for canvas available in the hirarchy recursively******/
	private bool searchForCanvas(Transform trans)
	{
		// The walk climbs through parents looking for a name containing "Canvas". The root
		// transform has no parent, so it yields false regardless of its name.
		if(trans.parent!=null)
		{
			if(trans.name.Contains("Canvas"))
			{
				return true;
			}
			
			return searchForCanvas(trans.parent);				
		}
		return false;
	}
	
	public void destroyAllChilderens(GameObject parentGO){
		// Destroy is deferred to the end of the frame, so childCount stays constant while this
		// loop runs.
		for(int i = 0; i < parentGO.transform.childCount; i++){
			Destroy(parentGO.transform.GetChild(i).gameObject);
		}
	}

	//Can Tap on Room
	public bool canTapOnRoom()
	{
		// Each check vetoes the tap: an open popup, options panel, room being moved, visible
		// sickbay panel, or room being dragged from the store.
		if (PopUp.IsPopupExists())
		{
			return false;
		}

		if (ShipView.Instance().roomOptionsPanel != null)
		{
			return false;
		}

		if (ShipView.Instance().tileToMove != null)
		{
			return false;
		}

		if (_sickbayPanelObj != null && _sickbayPanelObj.activeSelf)
        {
            return false;
        }

		if (RoomStore.Instance._currentDragableRoom != null)
		{
			return false;
		}

		return true;
	}

	public void ShowOrHideRoomStorePanel()
	{
		// isRoomStoreShowing starts false, so the first call fires "isUp" and calls alternate
		// after that.
		if (isRoomStoreShowing) {
			_roomStoreObj.GetComponent<Animator>().SetTrigger("isDown");
			isRoomStoreShowing = false;
		}else {
			_roomStoreObj.GetComponent<Animator>().SetTrigger("isUp");
			isRoomStoreShowing = true;
		}
	}


	public void roomActions(GameObject roomObject, bool fromRoomShopPanel = false)
	{
		if (!canTapOnRoom())
		{
			return;
		}

		// A tap may hit a child collider; actions always work on the room object returned by
		// getParentRoom.
		roomObject = ShipView.Instance().getParentRoom(roomObject);

		// While the room's collectibleIcons child is active, the tap does nothing here.
		if (roomObject.transform.Find("collectibleIcons") != null && roomObject.transform.Find("collectibleIcons").gameObject.activeInHierarchy)
		{
			return;
		}


		if (!STGameManager.Instance().CanAllowTouch())
		{
			return;
		}

		RoomStateMachine roomStateMachine = roomObject.GetComponent<RoomStateMachine>();

		// Any place indicator is cleared on both this room and the previously selected empty room
		// before the new state is applied.
		if(roomStateMachine.roomplaceIndicator.activeInHierarchy){
			roomStateMachine.EnableRoomPlaceIndicator(1, 1, false);
		}
			
		if(ShipView.Instance()._emptyRoomClicked != null){
				RoomStateMachine lastRoomStateMachine = ShipView.Instance()._emptyRoomClicked.GetComponent<RoomStateMachine>();
				lastRoomStateMachine.EnableRoomPlaceIndicator(1, 1, false);
		}

		switch(roomStateMachine.roomState)
		{
		case ShipView.RoomState.Empty:
			// A second tap on an empty room while one is selected clears the selection and closes
			// the store, but only in ship view after its tutorial. Otherwise the selection is
			// kept.
			if (ShipView.Instance()._emptyRoomClicked != null)
			{
				if (MainDriver.Instance().IsInShipView() && MainDriver.Instance().IsShipViewTutorialCompleted()) {
					ShipView.Instance()._emptyRoomClicked = null;
					Hud.Instance().DisableStore();
				}
			}
			else
			{
				// The first tap selects the room, opens store tab 0, zooms to it and sizes the
				// indicator by multiRoomWidth by multiRoomHeight.
				ShipView.Instance()._emptyRoomClicked = roomStateMachine.gameObject;
				Hud.Instance().ShowStore(0);
				ShipView.Instance().setTileToZoom(roomObject, 15f);
				roomStateMachine.EnableRoomPlaceIndicator(roomStateMachine.multiRoomWidth, roomStateMachine.multiRoomHeight, true);
			}

			break;

		case ShipView.RoomState.Assigned:
		case ShipView.RoomState.Damaged:
		case ShipView.RoomState.Repair:
		case ShipView.RoomState.Construction:
		case ShipView.RoomState.Training:
		case ShipView.RoomState.Upgrade:
		case ShipView.RoomState.Decay:
				// Busy states drop any empty-room selection.
				ShipView.Instance()._emptyRoomClicked = null;
				Hud.Instance().DisableStore();
			RoomStateMachine roomOptionsRoomState = roomObject.GetComponent<RoomStateMachine>();

				// Only rooms with none of the command, research, power, dilithium or probe flags
				// and no _skillText become filledRoomClicked and get zoomed.
				if (!roomOptionsRoomState._commandRoomFlag && !roomOptionsRoomState._researchRoomFlag && !roomOptionsRoomState._powerRoomFlag && !roomOptionsRoomState._dilithiumRoomFlag && !roomOptionsRoomState._probeRoomFlag && roomOptionsRoomState._skillText == null)
				{
					filledRoomClicked = roomObject;
					ShipView.Instance().setTileToZoom(roomObject, 15f);
				}

			break;
		case ShipView.RoomState.Idle:
			ShipView.Instance()._emptyRoomClicked = null;
			Hud.Instance().DisableStore();

			filledRoomClicked = roomObject;

			// Sickbay rooms get the officer-service zoom, and then fall through to one of the zoom
			// branches below as well.
			if (roomStateMachine.IsSickbayRoom()) {
				ShipView.Instance().SetTileToZoomForOfficerServiceRoom(roomObject, 15f, true);
			}

			if (roomStateMachine.IsTrainingRoom()){
				ShipView.Instance().setTileToZoom(roomObject, 15f);

                // Counts officers that are not training, healing or in sickbay and have health
                // above zero.
                int numberOfFreeOfficers = 0;
                foreach (string key in SessionOfficerSavedData.Instance().GetAllOfficersHashtable().Keys)
                {
                    SessionOfficerData officerData = SessionOfficerSavedData.Instance().getOfficerData(key);
                    if (!officerData.isUnderTraining && !officerData.isHealing && officerData.health > 0 && !officerData.isInSickBay)
                    {
                        numberOfFreeOfficers++;
                    }
                }
			} else {		
				ShipView.Instance().setTileToZoom(roomObject, 15f);

				// If a crew portrait is being dragged from the HUD, a crew member is spawned at
				// the room position plus SV_PLAYER_OFFSET and set idle.
				if (MainDriver.Instance().IsInShipView() && HUDCrewDragManager.Instance()._currentDraggableCrewImage != null) {	
					SVPlayerStateMachine playerSM = SVPlayerManager.Instance ().SpawnCrewInsideRoom();
					playerSM.transform.position = roomObject.transform.position + Const.SV_PLAYER_OFFSET;
					playerSM.ChangeState<SVPlayerStateIdle> ();
				}
				
			}
			break;
		}
		
	}

	public bool disableColliders=false;
	public bool waitForAction=false;
	public bool lastFlag=false;
	public void checkForUIPanelActive()
	{
		disableColliders=false;
		// This reads the list through ShipView's _uiManager reference; null entries are skipped.
		for (int i=0; i<ShipView.Instance()._uiManager.uiGameObjects.Count;i++)
		{
			if(	ShipView.Instance()._uiManager.uiGameObjects[i]!=null && ShipView.Instance()._uiManager.uiGameObjects[i].activeSelf )
			{
				disableColliders=true;
				lastFlag=true;
			}
		}

	    // lastFlag records that colliders were switched off. They are switched back on only once,
	    // on the first check that finds no active UI object.
	    if (disableColliders)
	    {
	        setDisableColliders(true);
        }
        else if (lastFlag)
	    {
	        setDisableColliders(false);
	        lastFlag = false;
	    }        
	    
	}
	public void setDisableColliders(bool flag)
	{
		// A true flag disables every non-null room collider and false enables them.
		for (int i=0;i<Ship.Instance().roomsBoxColliders.Count;i++)
		{
			if(Ship.Instance().roomsBoxColliders[i] != null)
			{
				Ship.Instance().roomsBoxColliders[i].enabled=!flag;
			}
		}
	}

	// Back button on Store panel
	public void RoomInventoryButton()
	{
		// Clears any pending placement. The store panel is hidden only when the inventory panel is
		// assigned, and its own reference is not null-checked.
		_roomToPlace = null;
		if(_roomInventoryPanel != null)
		{
			_roomInventoryPanel.SetActive(false);
			_roomStorePanel.SetActive(false);
			
		}
	}
	
	public void popUP(string description)
	{
		// Shows a one-button alert with description as its body. OK plays the confirm sound and
		// destroys the popup.
		PopUp.Instance().CreatePopUp(PopUp.PopUpType.ALERT, "ALERT_TITLE", description, "OK", string.Empty, string.Empty);
		GameObject popup = PopUp.Instance()._popupObject;

		//add listener to the confirm button of the PopUp
		UnityEngine.Events.UnityAction _confirmCallBack = () =>
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			PopUp.Instance().Destroy();

		};
		Button _confirmButton = popup.transform.Find("Panel/Button1").GetComponent<Button>();
		// Removing earlier listeners ensures only this callback runs on the reused Button1.
		_confirmButton.onClick.RemoveAllListeners();
		_confirmButton.onClick.AddListener (_confirmCallBack);
		
	}


	
	public void MoveRoomToInventory()
	{
		// Records the clicked room in ShipView.inventoryRoomsList, keyed by room code, with the
		// count stored as a string.
		_roomToPlace = null;
		if (filledRoomClicked)
		{
			RoomStateMachine roomStateMachine = filledRoomClicked.GetComponent<RoomStateMachine>();

			// Rooms that are constructing, upgrading, assigned or collecting are left alone with
			// no popup.
			if (!roomStateMachine.IsCurrentState<RoomStateConstructing>()
				    && !roomStateMachine.IsCurrentState<RoomStateUpgrade>()
				    && !roomStateMachine.IsCurrentState<RoomStateAssisgned>()
				    && !roomStateMachine.IsCurrentState<RoomStateCollection>())
			{
				string roomKey = filledRoomClicked.GetComponent<RoomStateMachine>().code;
				ShipView.RoomType roomType = filledRoomClicked.GetComponent<RoomStateMachine>().roomType;
				string roomList = "";
				
				if (ShipView.Instance().inventoryRoomsList.ContainsKey(roomKey))
				{
					roomList = ShipView.Instance().inventoryRoomsList[roomKey];
					// For example, a stored "2" becomes "3", and an absent key is added as "1".
					// int.Parse throws if the stored value is not an integer string.
					int index = int.Parse(roomList);
					index++;
					ShipView.Instance().inventoryRoomsList[roomKey] = index.ToString();
				}
				else
				{
					ShipView.Instance().inventoryRoomsList.Add(roomKey,"1");
				}
				
				popUP(roomStateMachine.label + " has been moved to Inventory.");
			}
		}
	}

	public void popUPBox(string description)
	{
		// Same popup and confirm binding as popUP.
		PopUp.Instance().CreatePopUp(PopUp.PopUpType.ALERT, "ALERT_TITLE", description, "OK", string.Empty, string.Empty);
		GameObject popup = PopUp.Instance()._popupObject;
		UnityEngine.Events.UnityAction _confirmCallBack = () =>
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			PopUp.Instance().Destroy();
		};

		Button _confirmButton = popup.transform.Find("Panel/Button1").GetComponent<Button>();
		_confirmButton.onClick.RemoveAllListeners();
		_confirmButton.onClick.AddListener (_confirmCallBack);
	}
	
	public void RoomPlaceAlertYesButtonAction(ALERT_FROM _alertFrom)
	{
		// _alertFrom is not read. The call only turns off manual placement and closes the popup.
		ShipView.Instance()._placeRoomsManually = false;
		PopUp.Instance().Destroy();
	}

	public void StoreBackButtonAction()
	{
		// Clears both the empty-room selection and the pending room before hiding the store.
		ShipView.Instance()._emptyRoomClicked = null;
		_roomToPlace = null;
		_storeObj.SetActive(false);
	}
	private static UnityEngine.Events.UnityAction cut;
    private static UnityEngine.Events.UnityAction cuu;
	public void SetAlertWithOneButtonAction(bool showAlert)
	{
		// A false argument does nothing. A true one shows the inventory alert, whose OK button
		// routes through AlertOkButtonAction.
		if(showAlert)
		{
			PopUp.Instance().CreatePopUp(PopUp.PopUpType.ALERT, "ALERT_TITLE", "ROOM_INVENTORY_MESSAGE", "OK", string.Empty, string.Empty);
			GameObject popup = PopUp.Instance()._popupObject;
			UnityEngine.Events.UnityAction _confirmCallBack = () =>
			{
			    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			    AlertOkButtonAction();
			};
			Button _confirmButton = popup.transform.Find("Panel/Button1").GetComponent<Button>();
			_confirmButton.onClick.RemoveAllListeners();
			_confirmButton.onClick.AddListener(_confirmCallBack);
        }
	}

	public void AlertOkButtonAction()
	{
		PopUp.Instance().Destroy();
	}
	
	public void DisableAllAlerts(bool enable)
	{
		// A true argument hides all three alert objects and false shows them. None are
		// null-checked.
		_alertWithOneButtonsObj.SetActive(!enable);
		_alertWithTwoButtonsObj.SetActive(!enable);
		_alertWithThreeButtonsObj.SetActive(!enable);
	}
	public void enableTitlePanel(bool enable, string text=""){
		if(_topTitlePanel!=null){
			_topTitlePanel.SetActive(enable); 
			// The text is set even when enable is false.
			_topTitlePanel.transform.Find("Title/Text").GetComponent<Text>().text = text;
			// Deactivating and then reactivating Title in one call fires its OnDisable and
			// OnEnable handlers again.
			_topTitlePanel.transform.Find("Title").gameObject.SetActive(false);
			_topTitlePanel.transform.Find("Title").gameObject.SetActive(true);
		}
	}

	public void CheatIncreaseXP()
	{
    }

	public void CheatIncreaseResource()
	{
	}

}
