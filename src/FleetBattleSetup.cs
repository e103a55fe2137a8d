/*
 * Runs the ship actions of the fleet setup scene: construction, upgrade and repair speed-ups,
 * upgrades, repairs, flagship swaps, moving ships to the hangar, scrapping, and the landing
 * animation. UI code calls the public methods. Most of them open a popup, wire its Yes/No buttons,
 * and on confirmation charge or refund resources through Hud. They then drive the selected
 * platform's ship state machine on SpaceStation, persist through SessionShipSavedData and log
 * analytics. Upgrade and repair keep their inputs in fields so that a confirmation or resource
 * callback that runs later can still read them. The landing animation is a pair:
 * PlayShipLaningOnPlatformAnimation must run before ShowShipOnLandingAnimationOver.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System;

public class FleetBattleSetup : MonoBehaviour
{
	/// <summary>
	/// Cached by Instance() on first use and reused for every later call.
	/// </summary>
	static FleetBattleSetup instance;

	public Camera cameraUniverse;

	private Canvas spaceStationCanvas;

	/// <summary>
	/// Written by UpgradeShip and read by shipUpgradeYesButtonAction. That method may run later as
	/// the callback handed to Hud's resource check, so the values must outlive the call.
	/// </summary>
	private Cost _cost;
	private string _shipUpgradeCode;
	private int _selectedPlatformIndex;

	/// <summary>
	/// Ship chosen in ShowRepairPopUp, kept for ShipRepairYesButtonAction, which can run later from
	/// a popup button.
	/// </summary>
	private ShipSessionData _shipData;

	/// <summary>
	/// Platform whose ship is hidden during the fly-in, remembered so
	/// ShowShipOnLandingAnimationOver can show it again and destroy the animation object.
	/// </summary>
	private PVPShipPlatform newShipLandingPlatorm;
	private GameObject landingAnimObj;

	/// <summary>
	/// Lazy lookup that needs a scene object named "FleetSetUp" with this component; if the object
	/// is absent, GetComponent is called on null and throws NullReferenceException.
	/// </summary>
	public static FleetBattleSetup Instance()
	{
		if(instance == null)
		{
			instance = GameObject.Find("FleetSetUp").GetComponent<FleetBattleSetup>();
		}
		return instance;
	}

	void Start()
	{
		MainDriver.Instance().DelayLoading(3f, "Scene Switch to PvP");//This is to avoid other mission scene to load before loading the fleet setup scene

		spaceStationCanvas = GameObject.Find("Canvas").GetComponent<Canvas>();
		ShipStore.Instance().InitializeShipInfo();
		// The universe camera's draw order comes from the master value table, so its depth can be
		// tuned without editing the scene.
		int customDepth = MVController.Instance().getMasterValueBasedOnKey("MainCameraUniverseFSDepth");
		cameraUniverse.depth = (float)customDepth;
		if(MainDriver.Instance().isTutorialActive)
		{
			// Invoke resolves the method by name at run time, so renaming FleetTutorial would
			// silently stop the tutorial from starting. The 4 second delay runs past the 3 second
			// loading delay above.
			Invoke("FleetTutorial",4f);
		}
		if(!MainDriver.Instance().IsFleetSetupTutorialCompleted())
		{
			// Platform 0's button stays disabled until the fleet setup tutorial is done; the
			// "NOFL" branch of FleetTutorial enables it again.
			SpaceStation.Instance().allPlatformButtonArray[0].enabled = false;
		}
	}

	/// <summary>
	/// Resumes the fleet setup tutorial at the step after the last saved checkpoint. It does
	/// nothing once that tutorial is completed or when the game is not in fleet setup.
	/// </summary>
	public void FleetTutorial()
	{
		if(MainDriver.Instance().IsInFleetSetUp())
		{
#region TUTORIAL_FLEETSETUP
			TutorialStateMachine tutorialSM = MainDriver.Instance()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();
			if(!MainDriver.Instance().IsFleetSetupTutorialCompleted())
			{
				// The "NOFL" value skips the tutorial entirely: all buttons are shown, platform 0
				// is unlocked and the tutorial is saved as completed, so the next check sees it
				// finished.
				if(tutorialSM.tutorialFL_CHEAT == "NOFL")
				{
					tutorialSM.ShowAllButton(true);
					SpaceStation.Instance().ResetFleetStation();
					tutorialSM.DisablePlatformClick(0,false,true);
					SpaceStation.Instance().allPlatformButtonArray[0].enabled = true;
					TutorialSessionSavedData.Instance().SaveTutorialData("FLEETSETUPCOMPLETED",true);
				}
				else
				{
					// Maps the last completed checkpoint to the state to enter next; an empty
					// string means no checkpoint yet, so the introduction starts. "FLEETINS" and
					// "BUYSHIP" both resume at the purchase step. An unlisted value leaves the
					// tutorial state unchanged. The IsCurrentState guards stop a state from being
					// re-entered and restarted.
					switch(MainDriver.Instance()._tutManager.tutorialLastCompletedForFleetSetup)
					{
						case "SHIPVIEWCOMPLETED":
						case "SYSCOMPLETED":
						case "AMCOMPLETED":
						case "NOOFTUTMAPFINISHED":
						case "":
							if(!tutorialSM.IsCurrentState<TutorialFleetIntroduction>())
							{
								tutorialSM.ChangeState<TutorialFleetIntroduction>();
							}
						break;
						case "FLEETINS":
						if(!tutorialSM.IsCurrentState<TutorialFleetPurchase>())
						{
							tutorialSM.ChangeState<TutorialFleetPurchase>();
						}
						break;
						case "BUYSHIP":
						if(!tutorialSM.IsCurrentState<TutorialFleetPurchase>())
						{
							tutorialSM.ChangeState<TutorialFleetPurchase>();
						}
						break;
						case "FINISHSHIP":
						if(!tutorialSM.IsCurrentState<TutorialFleetShipDetails>())
						{
							tutorialSM.ChangeState<TutorialFleetShipDetails>();
						}
						break;
						case "ASSIGNOFFICER":
						if(!tutorialSM.IsCurrentState<TutorialFleetShipSwap>())
						{
							tutorialSM.ChangeState<TutorialFleetShipSwap>();
						}
						break;

						default:break;
					}
				}
			}
#endregion
		}
	}

	void Update()
	{
		// A tap anywhere while the room store panel is open closes the store and resets the
		// station focus; these taps are ignored until the fleet setup tutorial is complete.
		if(Input.GetMouseButtonDown(0) && Hud.Instance().roomStorePanel.activeInHierarchy)
		{
			if(!MainDriver.Instance().IsFleetSetupTutorialCompleted())
			{
				return;
			}

			// The two checks are independent, so a single click can both close the store and reset
			// the station.
			if(STGameManager.Instance().CanAllowTouch(null) && !SpaceStation.Instance().isFocusingOnPlatform)
			{
				Hud.Instance().DisableStore();
			}
			if(STGameManager.Instance().CanAllowTouch(spaceStationCanvas) && !SpaceStation.Instance().isFocusingOnPlatform)
			{
				SpaceStation.Instance().ResetFleetStation();
			}
		}
	}

	/// <summary>
	/// Finishes the current ship's construction at once for dilithium. The price comes from the
	/// construction timer's remaining time.
	/// </summary>
	public void ShipConstructionSpeedUpPopUp()
	{

		if(!MainDriver.Instance().IsFleetSetupTutorialCompleted())
			STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEET_TUT_8);
		int cost = STGameManager.Instance().GetRequiredDilithium(SpaceStation.Instance().currentShipStateMachine._timer.getRemainingTime(), Const.Dilithium_Type.NONE);

		// During the tutorial a shortfall opens a popup that redirects elsewhere, passing only the
		// missing amount: a cost of 12 with 5 held passes 7. After the tutorial the generic
		// insufficient resource popup receives the full cost instead.
		if(!MainDriver.Instance().IsFleetSetupTutorialCompleted() && Hud.Instance()._CollectibleDilithium < cost){
			PopUp.Instance().DirectToAnotherScenePopUp(LocalizationManager.Instance.GetText("ALERT_RESOURCE_DEFICIENCY"),"ok",0,0,0,cost-Hud.Instance()._CollectibleDilithium);
			return;

		}

		if(Hud.Instance()._CollectibleDilithium < cost) {			
			Hud.Instance().ShowInsufficientResourcePopup(0,0,0, cost);
			return;
		}

		//tutorial for fleetsetup/universe
		if(MainDriver.Instance()._tutManager != null && !MainDriver.Instance().IsFleetSetupTutorialCompleted())
			MainDriver.Instance()._tutManager.FireEvent("SHIPSPEEDUP");

		//for right top corner Hud
		Hud.Instance().UpdateResources(0,0,0,cost, true);
		// Marking the timer complete is what ends construction; it is set only after the dilithium
		// has been charged above.
		SpaceStation.Instance().currentShipStateMachine._timer.isTimerCompleted = true;
		SpaceStation.Instance().ResetFleetStation();
		Hud.Instance().ShowPopUpMsg("CONSTRUCTION_SUCCESSFUL_MSG", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_NORMAL);

		//Recording quest analytics data
		Dictionary<string,object> questSpendDilithiumCostAnalyticsParam = new Dictionary<string, object>{
			{"Current_level" , Hud.Instance()._currentLevel},
			{"Dilithium_Cost" , cost},
			{"Ship_name" , SpaceStation.Instance().currentShipStateMachine.GetCurrentShipData().label}
		};
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL ,STAnalytics.EVENT_NAME.SHIP_CONTRUCTION_SPEEDUP ,questSpendDilithiumCostAnalyticsParam);
		// The spend is reported as a negative dilithium amount, paired with the ship's label.
		STGameManager.Instance().TriggerEconamyTransactionEvents("Ship_Construction_Speedup","Constructing ship in less time",-cost,0,0,0,null,SpaceStation.Instance().currentShipStateMachine.GetCurrentShipData().label);
	}

	/// <summary>
	/// The cost and code are stored in fields first, because the resource check receives
	/// shipUpgradeYesButtonAction as a callback and may invoke it later. When resources are already
	/// enough, the action runs at once below.
	/// </summary>
	public void UpgradeShip(Cost partUpgradeCost, string shipUpgradeCode)
	{
		_cost = partUpgradeCost;
		_shipUpgradeCode = shipUpgradeCode;
		_selectedPlatformIndex = SpaceStation.Instance().selectedPlatformIndex;

		if(Hud.Instance().CheckIfResourceAvailable(partUpgradeCost, new System.Action(shipUpgradeYesButtonAction)) == false)
		{
			return;
		}

		shipUpgradeYesButtonAction();
	}

	void shipUpgradeYesButtonAction()
	{
		// Charges command, research and power only; upgrades cost no dilithium here.
		Hud.Instance().UpdateResources(_cost.command, _cost.research, _cost.power, 0, true);
		string shipCode = SpaceStation.Instance().currentShipStateMachine.pvpShipPlatform.shipCode;

		// The upgrade code is written to the persisted ship data before the state change, so the
		// upgrade state can read which upgrade is in progress.
		ShipSessionData shipData = SessionShipSavedData.Instance().getShipData(shipCode);
		shipData.recentShipUpgradeCode = _shipUpgradeCode;
		SessionShipSavedData.Instance().UpdateShipData(shipData.code,shipData,true);

		// Entering UPGRADE only when not already in it avoids restarting a running upgrade state.
		if(SpaceStation.Instance().currentShipStateMachine.fs_ShipState != Const.FLEETSETUPSHIP_STATE.UPGRADE)
		{
			SpaceStation.Instance().currentShipStateMachine.ChangeState<FSShipStateUpgrade>();
		}
	}

	/// <summary>
	/// Despite its name this shows no confirmation: if enough dilithium is held, it charges the
	/// remaining time cost at once and completes the upgrade timer through SpeedUpUpgrade.
	/// </summary>
	public void ShowSpeedUpUpgradePopUp()
	{
		int speedCost = STGameManager.Instance().GetRequiredDilithium(SpaceStation.Instance().currentShipStateMachine._timer.getRemainingTime(), Const.Dilithium_Type.NONE);

		if(Hud.Instance()._CollectibleDilithium < speedCost) {			
			Hud.Instance().ShowInsufficientResourcePopup(0,0,0, speedCost);
			return;
		}

		SpaceStation.Instance().ResetFleetStation();
		Hud.Instance().UpdateResources(0,0,0,speedCost, true);
		Hud.Instance().ShowPopUpMsg("UPGRADE_SUCCESSFUL_MSG", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_NORMAL);
		SpeedUpUpgrade();

		// Looks up the in-progress upgrade through the ship shown in Hud's ship option panel; the
		// dictionary indexer throws KeyNotFoundException if that code has no entry.
		ShipUpgradeData sud = GameInfoController.Instance().GetShipUpgradeDataDict()[Hud.Instance().shipOption.ship.recentShipUpgradeCode];

		//Recording quest analytics data
		Dictionary<string,object> questSpendDilithiumCostAnalyticsParam = new Dictionary<string, object>{
			{"Current_level" , Hud.Instance()._currentLevel},
			{"Ship_name" , Hud.Instance().shipOption.ship.label},
			{"Upgrade_name" , sud.label},
			{"Dilithium_Cost" , speedCost}
		};
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL ,STAnalytics.EVENT_NAME.SHIP_UPGRADE_SPEEDUP ,questSpendDilithiumCostAnalyticsParam);
		STGameManager.Instance().TriggerEconamyTransactionEvents("Ship_Upgrade_Speedup","Upgrade ship ability in less time",-speedCost,0,0,0,null,Hud.Instance().shipOption.ship.label+"_"+sud.label);
	}

	/// <summary>
	/// Only flags the timer as done. It charges nothing itself; ShowSpeedUpUpgradePopUp charges
	/// before calling it.
	/// </summary>
	public void SpeedUpUpgrade()
	{
		SpaceStation.Instance().currentShipStateMachine._timer.isTimerCompleted = true;
	}

	/// <summary>
	/// Asks for confirmation before repairing a ship, using the repair cost from the static ship
	/// data. If any single resource is short, a deficiency popup shows the per-resource difference
	/// and gets ShipRepairYesButtonAction as its callback. A resource already covered gives a
	/// negative difference: cost 100/50/0 against 40/80/10 passes 60, -30 and -10.
	/// </summary>
	public void ShowRepairPopUp(ShipSessionData shipData)
	{
		_shipData = shipData;
		Cost cost = GameInfoController.Instance().GetShipsDataDict()[shipData.code].repairCost;
		
		if(cost.command > Hud.Instance()._CollectibleCommand || cost.research > Hud.Instance()._CollectibleResearch || cost.power > Hud.Instance()._CollectiblePower)
		{
			PopUp.Instance().CreateResourcePopUp("ALERT_RESOURCE_DEFICIENCY", cost.command  - Hud.Instance()._CollectibleCommand, cost.research  - Hud.Instance()._CollectibleResearch, cost.power  - Hud.Instance()._CollectiblePower, 0, true, ""
			, 0, 0,ShipRepairYesButtonAction);
			return;

		}

		// When resources suffice, a plain confirmation popup with the repair cost is built, and
		// its buttons are rewired below.
		PopUp.Instance().CreateResourcePopUp(Const.REPAIR_SHIP_PROMPT_MSG, cost.command, cost.research, cost.power);

		GameObject popupObj = PopUp.Instance()._popupObject;
		Button yesButton = popupObj.transform.Find("Panel/Button1").GetComponent<Button>();
		Button noButton = popupObj.transform.Find("Panel/Button2").GetComponent<Button>();

		if(TweenAnimationManager.Instance() != null)
		{
			TweenAnimationManager.Instance().PopUpIncoming(popupObj.transform, 0.4f);
		}

		// Clearing listeners before adding ensures one tap runs only the handler wired here and
		// not one left from an earlier popup setup.
		yesButton.onClick.RemoveAllListeners();
		yesButton.onClick.AddListener(() => {
			 
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			TweenAnimationManager.Instance().ButtonFeedback(yesButton.transform,Vector3.one,Vector3.one*  0.8f);
			ShipRepairYesButtonAction();
		});

		noButton.onClick.RemoveAllListeners();
		noButton.onClick.AddListener(() => {
			
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
			TweenAnimationManager.Instance().ButtonFeedback(noButton.transform,Vector3.one,Vector3.one*  0.8f);
			PopUp.Instance().Destroy();
		});
		
		PopUp.Instance().negativeActionButton = noButton;
	}

	/// <summary>
	/// Reads the cost again from _shipData and checks resources again, because this can run from a
	/// deferred callback after the balance changed. If the check fails, the popup is already closed
	/// and nothing is charged. The repair state is applied to SpaceStation's current state machine,
	/// not looked up from _shipData.
	/// </summary>
	void ShipRepairYesButtonAction()
	{
		Cost cost = GameInfoController.Instance().GetShipsDataDict()[_shipData.code].repairCost;

		SpaceStation.Instance().ResetFleetStation();
		PopUp.Instance().Destroy();
		if(Hud.Instance().CheckIfResourceAvailable(cost) == true)
		{
			Hud.Instance().UpdateResources(cost.command, cost.research, cost.power, 0, true);
			SpaceStation.Instance().currentShipStateMachine.ChangeState<FSShipStateRepair>();
		}
	}

	/// <summary>
	/// Completes the repair timer for dilithium. On a shortfall it passes itself to the
	/// insufficient resource popup so the attempt can be repeated.
	/// </summary>
	public void ShowRepairSpeedUpPopup()
	{
		int speedCost = STGameManager.Instance().GetRequiredDilithium(SpaceStation.Instance().currentShipStateMachine._timer.getRemainingTime(), Const.Dilithium_Type.NONE);

		if(Hud.Instance()._CollectibleDilithium < speedCost) {			
			Hud.Instance().ShowInsufficientResourcePopup(0,0,0, speedCost, ShowRepairSpeedUpPopup);
			return;
		}

		Hud.Instance().UpdateResources(0,0,0,speedCost, true);
		SpaceStation.Instance().currentShipStateMachine._timer.isTimerCompleted = true;
		SpaceStation.Instance().ResetFleetStation();
		Hud.Instance().ShowPopUpMsg("REPAIR_SUCCESSFUL_MSG", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_NORMAL);

		//Recording quest analytics data
		Dictionary<string,object> questSpendDilithiumCostAnalyticsParam = new Dictionary<string, object>{
			{"Current_level" , Hud.Instance()._currentLevel},
			{"Ship_name" , SpaceStation.Instance().currentShipStateMachine.GetCurrentShipData().label},
			{"Dilithium_Cost" , speedCost}
		};
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL ,STAnalytics.EVENT_NAME.SHIP_REPAIR_SPEEDUP ,questSpendDilithiumCostAnalyticsParam);
	}

	/// <summary>
	/// Asks the player to confirm making the given ship the flagship. Platform 0 is treated as the
	/// flagship platform: while its ship is repairing or upgrading, the swap is refused and the
	/// station is reset.
	/// </summary>
	public void ShowSwapShipPopup(ShipSessionData ship)
	{

		if(!MainDriver.Instance().IsFleetSetupTutorialCompleted())
			STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEET_TUT_15);
		FSShipStateMachine platform = SpaceStation.Instance().allPlatformArray[0].GetComponent<FSShipStateMachine>();
		if(platform.IsCurrentState<FSShipStateRepair>() || platform.IsCurrentState<FSShipStateUpgrade>())
		{
			PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "FLAGSHIP_OCCUPIED", "OK");
			SpaceStation.Instance().ResetFleetStation();
			return;
		}
		PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", LocalizationManager.Instance.GetText("ALERT_FLAG_SHIP"), "COMMON_OK");
		
		GameObject popupObj = PopUp.Instance()._popupObject;
		Button yesButton = popupObj.transform.Find("Panel/Button1").GetComponent<Button>();
		Button noButton = popupObj.transform.Find("Panel/Button2").GetComponent<Button>();
		
		yesButton.onClick.RemoveAllListeners();
		yesButton.onClick.AddListener(() => {
			
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			TweenAnimationManager.Instance().ButtonFeedback(yesButton.transform,Vector3.one,Vector3.one*  0.8f);
			// The room capacity check runs before the popup is destroyed; the swap itself happens
			// only if that check passes.
			CheckForRoomSpaceInNewShip(ship);
			PopUp.Instance().Destroy();
		});
		
		noButton.onClick.RemoveAllListeners();
		noButton.onClick.AddListener(() => {
			
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
			TweenAnimationManager.Instance().ButtonFeedback(noButton.transform,Vector3.one,Vector3.one*  0.8f);
			PopUp.Instance().Destroy();
		});
		
		PopUp.Instance().negativeActionButton = noButton;

		//For Yes Button Tutorial
		if (MainDriver.Instance()._tutManager._tutorialGO != null) 
		{
			TutorialStateMachine tutorialSM = MainDriver.Instance()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();

			if (tutorialSM != null && !MainDriver.Instance().IsFleetSetupTutorialCompleted()) {
				noButton.interactable = false;
				tutorialSM.TutorialHandTapGesture.transform.SetParent (yesButton.transform, false);
				tutorialSM.TutorialHandTapGesture.GetComponent<RectTransform> ().localScale = new Vector2(1, 1);
				tutorialSM.TutorialHandTapGesture.GetComponent<RectTransform> ().anchoredPosition = new Vector2(84f, 0f);
				tutorialSM.TutorialHandTapGesture.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Allows the swap only if the new ship can hold every room currently built on the flagship. A
	/// room is counted if it is in the ship and is either a half-size officers' quarters or one of
	/// the nine functional room states listed below. Rooms in any other state are ignored. For
	/// example, 6 functional plus 2 officer rooms need noOfRooms of at least 8; a 7-room ship is
	/// refused, and that outcome is only logged.
	/// </summary>
	void CheckForRoomSpaceInNewShip(ShipSessionData newFlagShipData)
	{
		if(!MainDriver.Instance().IsFleetSetupTutorialCompleted())
			STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEET_TUT_16);

		List<RoomSessionData> officerRoomList = new List<RoomSessionData>();
		List<RoomSessionData> roomList = new List<RoomSessionData>();
		foreach(string key in SessionRoomSavedData.Instance().roomHashSavedDataCurrentShip.Keys)
		{
			RoomSessionData _roomData = SessionRoomSavedData.Instance().getRoomSavedData(key);

			if (!_roomData.isInShip)
				continue;
			//Officer Room
			else if (_roomData.roomType == Const.Room_Type.Half &&
			    _roomData.roomState == Const.Room_State.OFFICERS_QUARTERS) {
				officerRoomList.Add (_roomData);
				continue;
			}
			//Main/function Rooms
			else if (_roomData.roomState == Const.Room_State.PARKINGLOT ||
				_roomData.roomState == Const.Room_State.BRIDGE ||
				_roomData.roomState == Const.Room_State.ENGINEERING ||
				_roomData.roomState == Const.Room_State.SCIENCELAB ||
				_roomData.roomState == Const.Room_State.TRAININGROOM ||
				_roomData.roomState == Const.Room_State.CARGOBAY ||
				_roomData.roomState == Const.Room_State.LAUNCHBAY ||
				_roomData.roomState == Const.Room_State.GENERATOR ||
				_roomData.roomState == Const.Room_State.BARRACKS) {		
				roomList.Add (_roomData);
				continue;
			}
		}

		if (GameInfoController.Instance().GetShipsDataDict () [newFlagShipData.code].noOfRooms >= roomList.Count + officerRoomList.Count) 
		{
			ChangeCurrentFlagShip(newFlagShipData); 
		}
		else
		{
			Debug.Log("Not able to change the ship");
		}


		officerRoomList.Clear ();
		officerRoomList = null;
		roomList.Clear ();
		roomList = null;


		// The shop's resource data is refreshed whether or not the swap happened.
		Hud.Instance().go_Shop.GetComponent<ShopController>().RefreshResourcesData();
	}

	/// <summary>
	/// Demotes the current flagship (if one is recorded) to a fleet ship and promotes the new ship.
	/// The old flagship's officers that also appear in the AM assignment list are removed from that
	/// assignment.
	/// </summary>
	public void ChangeCurrentFlagShip(ShipSessionData newFlagShipData)
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.AM_STING_CONGRATULATION);

		ShipSessionData previousFlagShipData = null;
		
		if(!string.IsNullOrEmpty(SessionShipSavedData.Instance().currentFlagShipCode))
		{
			previousFlagShipData = SessionShipSavedData.Instance().getShipData(SessionShipSavedData.Instance().currentFlagShipCode);
			
			previousFlagShipData.isFlagShip = false;
			previousFlagShipData.isFleetShip = true;

			//REMOVEING Previous flagship    
			ArrayList flgOfficersArray = SessionCommon.Instance().GetOfficersAssignedToAM();
			foreach(string officerName in previousFlagShipData.officersAssigned)
			{
				if (flgOfficersArray.Contains (officerName)) {
					SessionCommon.Instance ().UpdateAMAssignedOfficer (officerName, MISSION_OFFICER.REMOVE);
				}
			}
			
			SessionShipSavedData.Instance().UpdateShipData(previousFlagShipData.code,previousFlagShipData);
		}
		newFlagShipData.isFlagShip = true;
		newFlagShipData.isFleetShip = false;
		
		SessionShipSavedData.Instance().currentFlagShipCode = newFlagShipData.code;
		SessionShipSavedData.Instance().UpdateShipData(newFlagShipData.code,newFlagShipData);
		
		if(previousFlagShipData != null && newFlagShipData != null)
		{
			// Swaps the two ships' slots in the selected fleet list: [A, B, C] with A old and C
			// new becomes [C, B, A]. If either code is missing, IndexOf returns -1 and the indexed
			// assignment throws ArgumentOutOfRangeException.
			int fMissionIndex = SessionShipSavedData.Instance().fleetShipsSelected.IndexOf(previousFlagShipData.code);
			int sMissionIndex = SessionShipSavedData.Instance().fleetShipsSelected.IndexOf(newFlagShipData.code);
			SessionShipSavedData.Instance().fleetShipsSelected[fMissionIndex] = newFlagShipData.code;
			SessionShipSavedData.Instance().fleetShipsSelected[sMissionIndex] = previousFlagShipData.code;
			SessionShipSavedData.Instance().saveFleetData();
			// The station's displayed ships are swapped after the lists are saved, and the changed
			// flagship code is persisted separately.
			SpaceStation.Instance().SwapShipPosition(newFlagShipData, previousFlagShipData);
			SessionShipSavedData.Instance().changedFlagShipCode = newFlagShipData.code;
			SessionShipSavedData.Instance().SaveChangedFlagShipCode();
			SessionShipSavedData.Instance().saveData();
		}

		SpaceStation.Instance().ResetFleetStation();
		
		// Flagship quests are told about the new ship after all data has been saved.
		QuestManager.Instance().SetFlagShipQuest(newFlagShipData);
		
		Dictionary<string,object> questSpendDilithiumCostAnalyticsParam = new Dictionary<string, object>{
			{"Current_level" , Hud.Instance()._currentLevel},
			{"Ship_name" , newFlagShipData.label},
			{"No.of_rooms" , newFlagShipData.noOfRooms}
		};
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL ,STAnalytics.EVENT_NAME.MAKE_FLAGSHIP ,questSpendDilithiumCostAnalyticsParam);

		//tutorial for fleetsetup
		if(MainDriver.Instance()._tutManager != null && !MainDriver.Instance().IsFleetSetupTutorialCompleted())
			MainDriver.Instance()._tutManager.FireEvent("SHIPSWAPE");

		// The HUD's storage base values and capacities are recomputed last, after the flagship
		// data has changed.
		Hud.Instance().UpdateResourceStorageBaseValues();
		Hud.Instance().UpdateAllResourceCapacityOfShipInHUD();
	}

	/// <summary>
	/// Confirmation popup for sending a ship to the hangar. Yes resets the station focus before
	/// removing the ship.
	/// </summary>
	public void ShowMoveShipToInventoryPopUp(ShipSessionData ship)
	{
		PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", Const.HANGAR_SHIP_MSG, "COMMON_OK");
		GameObject popupObj = PopUp.Instance()._popupObject;
		Button yesButton = popupObj.transform.Find("Panel/Button1").GetComponent<Button>();
		Button noButton = popupObj.transform.Find("Panel/Button2").GetComponent<Button>();

		if(TweenAnimationManager.Instance() != null)
		{
			TweenAnimationManager.Instance().PopUpIncoming(popupObj.transform, 0.4f);
		}

		yesButton.onClick.RemoveAllListeners();
		yesButton.onClick.AddListener(() => {

			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			TweenAnimationManager.Instance().ButtonFeedback(yesButton.transform,Vector3.one,Vector3.one*  0.8f);

			SpaceStation.Instance().ResetFleetStation();
			RemoveShipFromStationToInventory(ship);
			PopUp.Instance().Destroy();
		});

		noButton.onClick.RemoveAllListeners();
		noButton.onClick.AddListener(() => {

			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
			TweenAnimationManager.Instance().ButtonFeedback(noButton.transform,Vector3.one,Vector3.one*  0.8f);
			PopUp.Instance().Destroy();
		});

		PopUp.Instance().negativeActionButton = noButton;
	}

	/// <summary>
	/// Takes a ship off its platform into the inventory and releases its officers and fleet
	/// selection, then saves.
	/// </summary>
	public void RemoveShipFromStationToInventory(ShipSessionData ship)
	{		
		// remove it from the station grid
		SpaceStation.Instance().RemoveShipFromPlatform(ship.code);
		
		// update ship data
		ship.isInInventory = true;
		// -1 marks the ship as occupying no station platform.
		ship.occupiedSpaceStationPlatformIndex = -1;
		// Must run before officersAssigned is cleared, because it walks that list to free each
		// officer.
		ClearOfficerJobData(ship);
		ship.officersAssigned.Clear();
		
		// remove it form the selected ships
		if(SessionShipSavedData.Instance().fleetShipsSelected.Contains(ship.code)){
			SessionShipSavedData.Instance().fleetShipsSelected.Remove(ship.code);
		}
		// Fleet data is saved even if the ship was not in the selected list.
		SessionShipSavedData.Instance().saveFleetData();
		SessionShipSavedData.Instance().UpdateShipData(ship.code, ship);
		
		// add it to the ship inventory
		ShipStore.Instance().PlaceShipToInventory(ship.code);

		Dictionary<string,object> questSpendDilithiumCostAnalyticsParam = new Dictionary<string, object>{
			{"Current_level" , Hud.Instance()._currentLevel},
			{"Ship_name" , ship.label}
		};
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL ,STAnalytics.EVENT_NAME.SHIP_HANGAR ,questSpendDilithiumCostAnalyticsParam);
	}

	/// <summary>
	/// Reverses the inventory flag and takes the ship out of the store's inventory. It does not set
	/// a platform index.
	/// </summary>
	public void PlaceShipFromInventoryToStation(string _shipCode){
		ShipSessionData _ship = SessionShipSavedData.Instance().getShipData(_shipCode);
		_ship.isInInventory = false;
		SessionShipSavedData.Instance().UpdateShipData(_shipCode,_ship);
		ShipStore.Instance().RemoveShipFromInventory(_ship);
	}

	/// <summary>
	/// Offers to scrap a ship for a fraction of its purchase price. Each positive cost is divided
	/// by shipScrapCostDivider with integer truncation: with a divider of 4, command 1000 gives 250
	/// and 999 gives 249. Zero or negative amounts pass through unchanged. A divider of 0 throws
	/// DivideByZeroException once any cost is positive.
	/// </summary>
	public void ScrapShip(ShipSessionData ship)
	{
		Cost shipCost = GameInfoController.Instance().GetShipsDataDict()[ship.code].shipCost;
		
		int resaleCommand = shipCost.command > 0 ? shipCost.command / ShipStore.Instance().shipScrapCostDivider : shipCost.command;
		int resaleResearch = shipCost.research > 0 ? shipCost.research / ShipStore.Instance().shipScrapCostDivider : shipCost.research;
		int resalePower = shipCost.power > 0 ? shipCost.power / ShipStore.Instance().shipScrapCostDivider : shipCost.power;
		int resalDilithium = shipCost.dilithium > 0 ? shipCost.dilithium / ShipStore.Instance().shipScrapCostDivider : shipCost.dilithium;

		PopUp.Instance().CreateResourcePopUp(Const.DISCARD_SHIP_MSG, resaleCommand, resaleResearch, resalePower, resalDilithium);

		GameObject popupObj = PopUp.Instance()._popupObject;
		Button yesButton = popupObj.transform.Find("Panel/Button1").GetComponent<Button>();
		Button noButton = popupObj.transform.Find("Panel/Button2").GetComponent<Button>();
				
		yesButton.onClick.RemoveAllListeners();
		yesButton.onClick.AddListener(() => {
			 
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			TweenAnimationManager.Instance().ButtonFeedback(yesButton.transform,Vector3.one,Vector3.one*  0.8f);
			// The lambda captures the amounts computed above, so the refund matches what the popup
			// showed.
			ResaleShip(ship, resaleCommand, resaleResearch, resalePower, resalDilithium);
			PopUp.Instance().Destroy();
		});

		noButton.onClick.RemoveAllListeners();
		noButton.onClick.AddListener(() => {
			
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
			TweenAnimationManager.Instance().ButtonFeedback(noButton.transform,Vector3.one,Vector3.one*  0.8f);
			PopUp.Instance().Destroy();
		});

		PopUp.Instance().negativeActionButton = noButton;
	}


	/// <summary>
	/// Refunds the given resources, removes the ship from its platform and the fleet, and drops it
	/// from the saved ships so it can be bought again.
	/// </summary>
	public void ResaleShip(ShipSessionData ship, int resale_C_Value, int resale_R_Value, int resale_P_value, int resale_D_value = 0)
	{
		Hud.Instance().UpdateResources(resale_C_Value, resale_R_Value, resale_P_value, resale_D_value, false, true, false, true, true);
		
		// remove it from the station grid
		SpaceStation.Instance().RemoveShipFromPlatform(ship.code); 
				
		// update ship sava data
		ship.isShipPurchased = false;
		ship.occupiedSpaceStationPlatformIndex = -1;
		// Officer jobs and upgrades are cleared while officersAssigned and usedUpgrades are still
		// filled; officersAssigned is emptied only afterwards.
		ClearOfficerJobData(ship);
		ClearShipUpgradeData(ship);
		ship.officersAssigned.Clear();
		if(SessionShipSavedData.Instance().fleetShipsSelected.Contains(ship.code)){
			SessionShipSavedData.Instance().fleetShipsSelected.Remove(ship.code);
		}
		SessionShipSavedData.Instance().saveFleetData();
		SessionShipSavedData.Instance().RemoveShip(ship.code);
		SessionShipSavedData.Instance().UpdateShipPurchaseStatus(ship.code,false);
		// Updates the store's buy button for this ship after its purchase status has been saved as
		// false.
		ShipStore.Instance().UpdateBuyButtonStatus(ship.code);
			
		SpaceStation.Instance().ResetFleetStation();

		// The analytics label is taken from the ship shown in Hud's ship option panel, not from
		// the ship parameter.
		Dictionary<string,object> questSpendDilithiumCostAnalyticsParam = new Dictionary<string, object>{
			{"Current_level" , Hud.Instance()._currentLevel},
			{"Ship_name" , Hud.Instance().shipOption.ship.label},
			{"Dilithium" , 0},
			{"Command" , resale_C_Value},
			{"Research" , resale_R_Value},
			{"Power" , resale_P_value}
		};
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL ,STAnalytics.EVENT_NAME.SHIP_DESTROY ,questSpendDilithiumCostAnalyticsParam);
		STGameManager.Instance().TriggerEconamyTransactionEvents("Ship_Destroy","Destroy's ship from fleet",0,resale_C_Value,resale_R_Value,resale_P_value,null,Hud.Instance().shipOption.ship.label);
	}
	
	/// <summary>
	/// One unit per full 60 of remaining time, with a floor of 1: 150 remaining gives 2, and 59
	/// gives 0, which is raised to 1.
	/// </summary>
	public int GetSpeedUpCostForCurrentShip(Timer timer)
	{
		int cost = 1;
		
		cost = timer.getRemainingTime() / 60;
		
		if(cost <= 0)
		{
			cost = 1;
		}
		
		return cost;
	}

	/// <summary>
	/// Frees every officer on the ship. An officer's shipAssigned is cleared when it contains the
	/// ship's label as a substring, and each officer is saved whether or not it changed.
	/// </summary>
	private void ClearOfficerJobData(ShipSessionData shipData)
	{
		for(int i = 0; i < shipData.officersAssigned.Count; i++)
		{
			SessionOfficerData _officer = SessionOfficerSavedData.Instance().getOfficerData(shipData.officersAssigned[i].ToString());
			if(_officer.shipAssigned.Contains(shipData.label))
			{
				_officer.shipAssigned = string.Empty;
			}
			SessionOfficerSavedData.Instance ().UpdateOfficerData (_officer);
		}
	}

	/// <summary>
	/// Walks usedUpgrades backwards and stops above index 1, so the entries at index 0 and 1 are
	/// never removed. Going backwards keeps removals from shifting entries not yet visited. Each
	/// upgrade code must exist in the upgrade table, else KeyNotFoundException is thrown.
	/// </summary>
	private void ClearShipUpgradeData(ShipSessionData ship)
	{
		Dictionary<string,ShipUpgradeData> shipUpgradeData = GameInfoController.Instance().GetShipUpgradeDataDict();
		for(int i = ship.usedUpgrades.Count-1; i > 1; i--)
		{
			if(!string.IsNullOrEmpty(ship.usedUpgrades[i].ToString()))
			{
				ShipUpgradeData sud = shipUpgradeData[ship.usedUpgrades[i].ToString()];
				// The ability number is the code after its first character; if that remainder is
				// not an integer, int.Parse throws FormatException.
				string shipAbilityChecker = sud.code.Remove(0, 1);

				// Only passive abilities are taken back from the ship before the upgrade entry is
				// dropped.
				if(sud.isPassiveAbility)
				{
					FBShipAbilityHandler.Instance.RemovePassiveAbility((ShipAbility)int.Parse(shipAbilityChecker), sud.upgradeability, ship);
				}
			
				ship.usedUpgrades.Remove(ship.usedUpgrades[i]);
			}
		}
		// Unlocked upgrades and the in-progress code are reset regardless of what the loop
		// removed.
		ship.unlockedUpgrades.Clear();
		ship.recentShipUpgradeCode = string.Empty;
	}

	/// <summary>
	/// A ship needs repair when hull or shield is below its maximum. Hull 80 of 100 with a full
	/// shield returns true.
	/// </summary>
	public bool NeedsRepair(ShipSessionData ship)
	{
		bool needsRepair = false;

		if(ship.hullValue < ship.maxHullValue || ship.shieldValue < ship.maxShieldValue)
		{
			needsRepair = true;
		}
		else
		{
			needsRepair = false;
		}

		return needsRepair;
	}

	/// <summary>
	/// Finds the first platform whose state machine currently holds this ship, hides the ship
	/// there, and spawns the ShipFlyIN prefab under PlatformHolder at that platform's position.
	/// Platforms without an FSShipStateMachine are skipped. If no platform matches, nothing is
	/// spawned and the fields keep their earlier values.
	/// </summary>
	public void PlayShipLaningOnPlatformAnimation(ShipSessionData shipData)
	{
		for(int i=0; i < SpaceStation.Instance().allPlatformArray.Length; i++)
		{
			if(SpaceStation.Instance().allPlatformArray[i].GetComponent<FSShipStateMachine>() != null)
			{
				FSShipStateMachine sm = SpaceStation.Instance().allPlatformArray[i].GetComponent<FSShipStateMachine>();
				if(sm.GetCurrentShipData().code.Equals(shipData.code))
				{
					newShipLandingPlatorm = SpaceStation.Instance().allPlatformArray[i];
					newShipLandingPlatorm.ShowOrHideShip(false);
					landingAnimObj = GameObject.Instantiate(Resources.Load("Prefabs/FleetSetUp/ShipFlyIN")) as GameObject;
					landingAnimObj.transform.SetParent(SpaceStation.Instance().transform.Find("PlatformHolder"));
					landingAnimObj.transform.position = sm.transform.position;
					landingAnimObj.transform.localScale = Vector3.one;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Second half of the landing pair: shows the hidden ship again and removes the fly-in object.
	/// If it is called before any landing was started, newShipLandingPlatorm is null and this
	/// throws.
	/// </summary>
	public void ShowShipOnLandingAnimationOver()
	{
		newShipLandingPlatorm.ShowOrHideShip(true);
		if(landingAnimObj != null)
		{
			Destroy(landingAnimObj);
		}
	}

	/// <summary>
	/// Closes the ship option panel when this object is disabled, and does nothing when Hud or its
	/// panel is missing.
	/// </summary>
	void OnDisable()
	{
		if(Hud.Instance()!=null && Hud.Instance().shipOptionpanel != null)
		{

			Hud.Instance().ShowShipOption(false);
		}
	}
	
}
