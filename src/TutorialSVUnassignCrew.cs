/*
 * Tutorial state that leads the player from tapping the unassign button of a room, through the HUD
 * build button and the OtherTab tab, to the build button of the o16 room thumbnail, which saves
 * CRQUARTER and moves to FINISHCRQR. Enter finds the target room and locks the room option buttons
 * other than unassign. It also places the hand gesture on the unassign button and wires click
 * handlers. Each handler moves the hand and text on to the next control, and most of them schedule
 * RemoveListenerWithDelay on their own button. Execute finds the o16 button lazily and keeps the
 * room options panel open until crew is unassigned. The saved CREWUNASSIGNED flag lets a resumed
 * session start at the build step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Framework.StateMachine;
using System.Collections.Generic;

public class TutorialSVUnassignCrew : State
{
	TutorialStateMachine instance;
	RoomStateMachine rsm;
	Button continueButton;
	BoxCollider2D boxCollider;
	Text textObject;
	Text tapInstructionText;
	GameObject roomToCollect;
	GameObject indicator;
	Button speedUpBtnGO;
	Button moveBtn;
	Button rushBtn;
	Button destroyBtn;
	GameObject unAssignBtnGO;
	GameObject crewCountText;
	GameObject assignTextGO;
	GameObject buildBtnGO;
	Button hudBuildButton;
	GameObject roomOptionPanel;
	GameObject tabHolder;
	Button tabHolderButton;
	Button buildCommandButton;
	Button buildButton;
	/// <summary>
	/// Null until Execute finds it. Enter resets it to null, so each entry finds the button again
	/// and attaches a new click handler to it.
	/// </summary>
	GameObject crewQuarterBuildBtn;
	/// <summary>
	/// Latches true once the room is Assigned and its timer has completed. Enter does not clear it.
	/// </summary>
	bool isResourceReady=false;
	/// <summary>
	/// Mirrors the saved CREWUNASSIGNED value. Enter loads it and UnAssignButtonAction sets it, and
	/// it stops that action from running twice.
	/// </summary>
	bool isUnAssigned = false;
	

	public override void Enter()
	{
		instance = this.GetMachine<TutorialStateMachine>();
		base.Enter ();

		MainDriver.Instance()._tutManager.focusUI.gameObject.SetActive(false); //Compulsorily hide focus at this point

        STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.SHIP_VIEW.ToString(), "TutorialSVUnassign", 6, false);

		crewQuarterBuildBtn = null;

		// On these two checkpoints the room comes from the flagship's defaultshiproom: its first
		// two characters are parsed as row and column, so a value starting "35" gives row 3, col
		// 5, and a non-digit gives 0. On any other checkpoint the row and col already stored on
		// the machine are used.
		if(MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "COLLRESOURCE" || MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "CREWUNASSIGNED") {
			ShipDataStruct shipdata = GameInfoController.Instance ().GetShipsDataDict () [SessionShipSavedData.Instance ().currentFlagShipCode];
			int.TryParse(shipdata.defaultshiproom[0].ToString(), out instance.row);
			int.TryParse(shipdata.defaultshiproom[1].ToString(), out instance.col);
		}
		roomToCollect = Ship.Instance ().getRoomObjectUsingRowAndCol (instance.row, instance.col);

		rsm = roomToCollect.GetComponent<RoomStateMachine>();

		//Create instructions only once
		if(MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView != "CREWUNASSIGNED") {
			instance.CreateRoomOption (rsm, true);
		}
		instance.CreateTutorialSpeechBubble(Hud.Instance().transform);
		instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_UNASSIGN_CREW");
		// Progress is driven by taps on real buttons, so the speech bubble's next button stays
		// hidden.
		instance.TutorialNextButton.gameObject.SetActive (false);
		instance.TutorialPanel.SetActive (true);

		roomOptionPanel = Hud.Instance ().go_RoomOptionsPanel;
		buildBtnGO = Hud.Instance().GetProperWrenchButton();
		hudBuildButton = buildBtnGO.GetComponent<Button>();
		// These are fixed child paths of the room options panel. If a child is renamed, Find
		// returns null and the chained GetComponent or gameObject access throws.
		speedUpBtnGO = roomOptionPanel.transform.Find("Panel/UpgradeButton").GetComponent<Button> ();
		moveBtn = roomOptionPanel.transform.Find ("Panel/MoveButton").GetComponent<Button> ();
		rushBtn = roomOptionPanel.transform.Find ("Panel/RushButton").GetComponent<Button> ();
		unAssignBtnGO = roomOptionPanel.transform.Find ("Panel/UnAssignButton").gameObject;
		destroyBtn = roomOptionPanel.transform.Find ("Panel/DeconstructButton").GetComponent<Button> ();
		crewCountText = roomOptionPanel.transform.Find ("Panel/#CrewCount").gameObject;
		assignTextGO = roomOptionPanel.transform.Find ("Panel/AssignedTxt").gameObject;


		//Focus on unassign button
		MainDriver.Instance()._tutManager.focusUI.transform.SetParent(unAssignBtnGO.transform,false);
		instance.StartCoroutine(instance.StepBuildRoomFocus(0.5f, 0f, 0f));

		tabHolder = RoomStore.Instance._tabHolderObj.transform.Find ("OtherTab").gameObject;
		tabHolderButton = tabHolder.GetComponent<Button> ();
		buildCommandButton = RoomStore.Instance._tabHolderObj.transform.Find ("CommandTab").GetComponent<Button> ();

		//Hide crew count and status of room
		crewCountText.SetActive(false);
		assignTextGO.SetActive(false);
		// Only the unassign button is left usable, so the player cannot move, rush, upgrade or
		// deconstruct the room during this step.
		rushBtn.interactable = false;
		moveBtn.interactable = false;
        speedUpBtnGO.interactable = false;
        destroyBtn.interactable = false;

		// Parented with world position kept, then scale and local position are reset, so the hand
		// ends at the fixed offset (91,54) from the button whatever its previous parent was.
		instance.TutorialHandTapGesture.transform.SetParent(unAssignBtnGO.transform, true);
		instance.TutorialHandTapGesture.GetComponent<RectTransform>().localScale = Vector3.one;
		instance.TutorialHandTapGesture.GetComponent<RectTransform>().localPosition = new Vector3(91,54,0);
		instance.TutorialHandTapGesture.SetActive (true);

		Dictionary<string, object> getUnAssign_KongParams = new Dictionary<string, object>(){
			{"Current_level", Hud.Instance()._currentLevel}
		};

		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SHIP_TUT_20, getUnAssign_KongParams);

		// Resumed session where unassign is already saved: the hand moves to the HUD build button,
		// which is enabled after 1 second. The -1 x scale mirrors the hand.
		if(MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "CREWUNASSIGNED") {
			//Then stay tutorial at something else
			instance.StartCoroutine(instance.EnableDIsableButtonWithDelay(hudBuildButton, true, 1f));
			instance.TutorialHandTapGesture.transform.SetParent (buildBtnGO.transform, false);
			instance.TutorialHandTapGesture.GetComponent<RectTransform> ().anchoredPosition = new Vector2(-84.2f, -24.67f);
			instance.TutorialHandTapGesture.GetComponent<RectTransform> ().sizeDelta = new Vector2(200,200);
			instance.TutorialHandTapGesture.transform.localScale = new Vector3(-1,1,1);
			instance.TutorialHandTapGesture.SetActive (true);
			instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_BUILD_CREWQUARTER1");

            STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_21);

		}

		// Existing handlers are cleared first, so re-entering the state does not stack a second
		// UnAssignButtonAction on the button.
		unAssignBtnGO.GetComponent<Button>().interactable = true;
		unAssignBtnGO.GetComponent<Button> ().onClick.RemoveAllListeners ();
		unAssignBtnGO.GetComponent<Button> ().onClick.AddListener(() => {
			UnAssignButtonAction();
		});

		// HUD build tap: enables only OtherTab, keeps the command tab off until Exit, and moves
		// the hand and text to OtherTab.
		buildBtnGO.GetComponent<Button> ().onClick.AddListener (() => {

			// The checkpoint is read at click time, not at Enter, so only a session already past
			// unassign locks the room store down to o16.
			if(MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "CREWUNASSIGNED") {
				DisableAllRoomButtons();
			}

			tabHolderButton.interactable = true;
			buildCommandButton.interactable = false;


			instance.TutorialHandTapGesture.transform.SetParent(tabHolder.transform,false);
			instance.TutorialHandTapGesture.transform.localScale = new Vector3(1,1,1);
			instance.TutorialHandTapGesture .GetComponent<RectTransform>().anchoredPosition = new Vector2(76,-60);
			instance.TutorialHandTapGesture.SetActive (true);
			instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_BUILD_CRQR_BUTTON");

            STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_22);

			instance.StartCoroutine(instance.RemoveListenerWithDelay(buildBtnGO.GetComponent<Button>()));

		});

		// OtherTab tap: uses crewQuarterBuildBtn, which Execute must have found before this tap,
		// to place the hand on the o16 build button.
		tabHolderButton.onClick.AddListener (() => {

			buildBtnGO.GetComponent<Button>().interactable = false;
			tabHolderButton.interactable = false;

			instance.TutorialHandTapGesture.transform.SetParent(crewQuarterBuildBtn.transform,false);
			instance.TutorialHandTapGesture .GetComponent<RectTransform>().sizeDelta = new Vector2(180,180);
			instance.TutorialHandTapGesture .GetComponent<RectTransform>().localPosition = new Vector3(125,-52,0);
			instance.TutorialHandTapGesture.SetActive (true);
			instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_BUILD_BUTTON_CRQR");

			instance.StartCoroutine(instance.RemoveListenerWithDelay(tabHolderButton));

            STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_23);
		});

		// bool.Parse accepts only "True" or "False" (case-insensitive), so any other stored text
		// throws here, after all the wiring above is done.
		isUnAssigned = bool.Parse(TutorialSessionSavedData.Instance().GetTutorialData("CREWUNASSIGNED").ToString());
	}

	/// <summary>
	/// Polled each frame: finds and hooks the o16 build button, latches when the room's timer
	/// completes, and keeps the options panel open until unassign.
	/// </summary>
	public override void Execute()
	{
		
		//code to get the CrewQuarter's build button so that we can attach some listener to it
		if(crewQuarterBuildBtn == null) {
			// Runs only while the field is null, so the handler is added once per Enter.
			crewQuarterBuildBtn = Hud.Instance().roomStorePanel.transform.Find("RoomsScroll View/Viewport/Content/o16/BuildButton").gameObject;
			buildButton = crewQuarterBuildBtn.GetComponent<Button>();
			buildButton.interactable = true;
			// Final tap: saves CRQUARTER, hides the bubble and changes to FINISHCRQR after 1
			// second.
			buildButton.onClick.AddListener(() => {
				TutorialSessionSavedData.Instance().SaveTutorialData("CRQUARTER", true);
				instance.TutorialPanel.SetActive(false);
				instance.StartCoroutine(instance.changeStateWithDelay("FINISHCRQR", 1.0f));
				instance.StartCoroutine(instance.RemoveListenerWithDelay(buildButton));
			});
		}

		if (!isResourceReady && rsm!=null) {
			if ( rsm.roomState == ShipView.RoomState.Assigned && rsm._timer != null  && rsm._timer.isTimerCompleted ) {
				isResourceReady=true;
			}
		}


		// Until unassign, reopening the panel whenever it closes stops the player from dismissing
		// it. The texts and buttons are hidden again each time because reopening can restore them.
		if (roomOptionPanel != null && isResourceReady && !roomOptionPanel.activeInHierarchy) {

			if (!isUnAssigned) {
				roomOptionPanel.SetActive (true);
				roomOptionPanel.transform.Find("Panel").GetComponent<RoomOptions_v3>().txtAssigned.gameObject.SetActive(false);
				roomOptionPanel.transform.Find("Panel").GetComponent<RoomOptions_v3>().txtCrewCount.gameObject.SetActive(false);
				roomOptionPanel.transform.Find("Panel").GetComponent<RoomOptions_v3>().btnMove.interactable = false;
				roomOptionPanel.transform.Find("Panel").GetComponent<RoomOptions_v3>().btnUpgrade.interactable = false;
				roomOptionPanel.transform.Find("Panel").GetComponent<RoomOptions_v3>().btnRush.interactable = false;

			}
		}
	}



	/// <summary>
	/// Turns the command tab back on after the build handler disabled it.
	/// </summary>
	public override void Exit()
	{
		base.Exit();

		buildCommandButton.interactable = true;
	}

	#region User Defined Functions
	/// <summary>
	/// Turns off the build and info buttons of every room thumbnail, then turns o16's build button
	/// back on. Scrolling and the research and power tabs are frozen, so o16 is the only choice
	/// left.
	/// </summary>
	void DisableAllRoomButtons()
	{
		foreach(string roomId in RoomStore.Instance.roomthumbnailDict.Keys)
		{
			RoomThumbnail roomBtn = RoomStore.Instance.roomthumbnailDict[roomId].GetComponent<RoomThumbnail>();
			roomBtn.buildButton.interactable = false;
			roomBtn.infoButton.interactable = false;
		}

		RoomThumbnail crewBtn = RoomStore.Instance.roomthumbnailDict["o16"].GetComponent<RoomThumbnail>();
		crewBtn.buildButton.interactable = true;

		//Disable Scroll View
		RoomStore.Instance._roomsScrollPanel.GetComponent<ScrollRect>().enabled = false;
		RoomStore.Instance._tabHolderObj.transform.Find ("ResearchTab").gameObject.GetComponent<Button> ().interactable = false;
		RoomStore.Instance._tabHolderObj.transform.Find ("PowerTab").gameObject.GetComponent<Button> ().interactable = false;
	}

	/// <summary>
	/// Guarded by isUnAssigned so it runs once. Fades the focus circle and hides it after 0.8
	/// seconds, moves the hand to the HUD build button, saves CREWUNASSIGNED, and schedules removal
	/// of its own listener.
	/// </summary>
	void UnAssignButtonAction()
	{
		if(isUnAssigned) { return; }

		if (MainDriver.Instance()._tutManager.focusUIAnim != null){
			MainDriver.Instance()._tutManager.focusUIAnim.Play("CircleOutAnim");
			instance.StartCoroutine(instance.EnableDisableFocusWithDelay(.8f, false));
		}

		isUnAssigned = true;
		buildBtnGO.GetComponent<Button>().interactable = true;
		instance.TutorialHandTapGesture.transform.SetParent (buildBtnGO.transform,false);
		instance.TutorialHandTapGesture.GetComponent<RectTransform> ().anchoredPosition = new Vector2(-84.2f, -24.67f);
		instance.TutorialHandTapGesture.GetComponent<RectTransform> ().sizeDelta = new Vector2(200,200);
		instance.TutorialHandTapGesture.transform.localScale = new Vector3(-1,1,1);

		instance.CreateRoomOption (rsm, false);
		instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_BUILD_CREWQUARTER1");
		instance.TutorialHandTapGesture.SetActive (true);
		TutorialSessionSavedData.Instance ().SaveTutorialData ("CREWUNASSIGNED", true);
		instance.StartCoroutine(instance.RemoveListenerWithDelay(unAssignBtnGO.GetComponent<Button>()));

        STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_21);

    }
	#endregion
}
