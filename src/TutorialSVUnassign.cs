/*
 * A tutorial step that guides the player to unassign crew from the flagship's default room, then
 * to tap the HUD build button, the "OtherTab" tab and the build button of store item "o16". Enter
 * resolves the room, limits the room options panel, places the tapping hand and wires the
 * listeners. Each handler moves the hand to the next button and passes its own button to the
 * machine's RemoveListenerWithDelay. Execute polls each frame: it wires the "o16" build button,
 * and it keeps reopening the room options once the room's timer completes until unassign is
 * pressed. If "CREWUNASSIGNED" is already saved, Enter resumes at the build-button prompt.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class TutorialSVUnassign : Framework.StateMachine.State
{
	#region declarations
	TutorialStateMachine instance;
	RoomStateMachine rsm;
	Button continueButton;
	BoxCollider2D boxCollider;
	Text textObject;

	Text tapInstructionText;
	GameObject roomToCollect;
	GameObject indicator;
	private Button speedUpBtnGO;
	private Button moveBtn;
	private Button rushBtn;
	private GameObject unAssignBtnGO;
	private GameObject crewCountText;
	private GameObject assignTextGO;
	private GameObject buildBtnGO;
	private Button hudBuildButton;
	private GameObject roomOptionPanel;
	private GameObject tabHolder;
	private Button tabHolderButton;
	private Button buildCommandButton;
	private Button buildButton;
	/// <summary>
	/// Set once by Execute when the room is assigned and its timer has completed; it is not reset
	/// within this state.
	/// </summary>
	private bool isResourceReady = false;
	/// <summary>
	/// Set by the unassign handler; it stops Execute from reopening the room options.
	/// </summary>
	private bool isUnAssigned = false;
	private GameObject crewQuarterBuildBtn;
	#endregion
	public override void Enter()
	{
		instance = (TutorialStateMachine)GetMachine<TutorialStateMachine>();
		base.Enter();
		MainDriver.Instance()._tutManager.focusUI.gameObject.SetActive(false);
		STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.SHIP_VIEW.ToString(), "TutorialSVUnassign", 6, false); //Kongregate

		// Cleared on each entry so that the first Execute looks up and wires the store button
		// again.
		crewQuarterBuildBtn = null;
        // On these two saved steps the room comes from the flagship's defaultshiproom, whose first
        // two characters are parsed as row and column. For example, "34" gives row 3 and column 4,
        // and a non-digit makes TryParse write 0. In other cases the machine's existing row and
        // col are used.
        if (MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "COLLRESOURCE" || MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "CREWUNASSIGNED")
        {
			ShipDataStruct shipData = GameInfoController.Instance().GetShipsDataDict()[SessionShipSavedData.Instance().currentFlagShipCode];
			int.TryParse(shipData.defaultshiproom[0].ToString(), out instance.row);
			int.TryParse(shipData.defaultshiproom[1].ToString(), out instance.col);
        }
		roomToCollect = Ship.Instance().getRoomObjectUsingRowAndCol(instance.row, instance.col);
		rsm = roomToCollect.GetComponent<RoomStateMachine>();

        // When crew is already unassigned, the room options are not opened again.
        if (MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView != "CREWUNASSIGNED")
        {
			instance.CreateRoomOption(rsm, true);
        }
		instance.CreateTutorialSpeechBubble(Hud.Instance().transform);
		instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_UNASSIGN_CREW");
		instance.TutorialNextButton.gameObject.SetActive(false);
		instance.TutorialPanel.SetActive(true);

		roomOptionPanel = Hud.Instance().go_RoomOptionsPanel;
		buildBtnGO = Hud.Instance().go_SideButtonPanel.buildButtonObject;
		hudBuildButton = buildBtnGO.GetComponent<Button>();
		speedUpBtnGO = roomOptionPanel.transform.Find("Panel/UpgradeButton").GetComponent<Button>();
		moveBtn = roomOptionPanel.transform.Find("Panel/MoveButton").GetComponent<Button>();
		rushBtn = roomOptionPanel.transform.Find("Panel/RushButton").GetComponent<Button>();
		unAssignBtnGO = roomOptionPanel.transform.Find("Panel/UnAssignButton").gameObject;
		crewCountText = roomOptionPanel.transform.Find("Panel/#CrewCount").gameObject;
		assignTextGO = roomOptionPanel.transform.Find("Panel/AssignedTxt").gameObject;
		tabHolder = RoomStore.Instance._tabHolderObj.transform.Find("OtherTab").gameObject;
		tabHolderButton = tabHolder.GetComponent<Button>();
		buildCommandButton	= RoomStore.Instance._tabHolderObj.transform.Find("CommandTab").GetComponent<Button>();

		// Only the unassign button on the room options stays usable.
		crewCountText.SetActive(false);
		assignTextGO.SetActive(false);
		rushBtn.interactable = false;
		moveBtn.interactable = false;
		speedUpBtnGO.interactable = false;

		instance.TutorialHandTapGesture.transform.SetParent(unAssignBtnGO.transform, true);
		instance.TutorialHandTapGesture.GetComponent<RectTransform>().localScale = Vector3.one;
		instance.TutorialHandTapGesture.GetComponent<RectTransform>().localPosition = new Vector3(91f, 54f, 0f);
		instance.TutorialHandTapGesture.SetActive(true);

		Dictionary<string, object> values = new Dictionary<string, object>
						{
							{"Current_level",Hud.Instance()._currentLevel},
						};
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SHIP_TUT_20, values);

		// Resume path: the HUD build button is enabled after 1 s, and the hand and focus move to
		// it straight away.
		if (MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "CREWUNASSIGNED")
        {
			instance.StartCoroutine(instance.EnableDIsableButtonWithDelay(hudBuildButton, true, 1f));
			instance.TutorialHandTapGesture.transform.SetParent(buildBtnGO.transform, false);
			instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector2(-84.2f, -24.67f);
			instance.TutorialHandTapGesture.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 200f);
			instance.TutorialHandTapGesture.transform.localScale = new Vector3(-1f, 1f, 1f);
			MainDriver.Instance()._tutManager.focusUI.transform.SetParent(buildBtnGO.transform, false);
			instance.StartCoroutine(instance.StepBuildRoomFocus(2.1f, 0f, 0f));

			instance.TutorialHandTapGesture.SetActive(true);
			instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_BUILD_CREWQUARTER1");
			STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_21);
		}

		// Listeners are added without clearing first; each one relies on RemoveListenerWithDelay
		// to detach afterwards.
		unAssignBtnGO.GetComponent<Button>().onClick.AddListener(() =>
		{
			UnAssignButtonAction();
		}
		);

		// On the resume path, tapping build also locks every store item except "o16". CommandTab
		// is disabled here and re-enabled in Exit.
		buildBtnGO.GetComponent<Button>().onClick.AddListener(() =>
		{
			if (MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == "CREWUNASSIGNED")
			{
				DisableAllRoomButtons();
			}
			tabHolderButton.interactable = true;
			buildCommandButton.interactable = false;
			instance.TutorialHandTapGesture.transform.SetParent(tabHolder.transform, false);
			instance.TutorialHandTapGesture.transform.localScale = new Vector3(1f, 1f, 1f);
			instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector2(76f, -60f);
			instance.TutorialHandTapGesture.SetActive(true);

			instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_BUILD_CRQR_BUTTON");

			STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_22);
			// Both are invoked by name on the machine: defocus runs after 0.1 s and the focus
			// object is reparented after 0.6 s.
			instance.Invoke("StepBuildRoomDeFocus",0.1f);
			instance.Invoke("ChangeParentofFocusObj",0.6f);
			instance.StartCoroutine(instance.RemoveListenerWithDelay(buildBtnGO.GetComponent<Button>()));
		}
		);

		// This handler uses crewQuarterBuildBtn, which the first Execute sets. The tab is only
		// reached after build is tapped, so the field is filled by then.
		tabHolderButton.onClick.AddListener(() =>
		{
			buildBtnGO.GetComponent<Button>().interactable = false;
			tabHolderButton.interactable = false;
			instance.TutorialHandTapGesture.transform.SetParent(crewQuarterBuildBtn.transform, false);
			instance.TutorialHandTapGesture.GetComponent<RectTransform>().sizeDelta = new Vector2(180f,180f);
			instance.TutorialHandTapGesture.GetComponent<RectTransform>().localPosition = new Vector3(125f, -52f, 0f);
			instance.TutorialHandTapGesture.SetActive(true);
			instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_BUILD_BUTTON_CRQR");
			instance.StartCoroutine(instance.RemoveListenerWithDelay(tabHolderButton));
			STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_23);
		}
		);
	}

	public override void Execute()
	{
		// The lookup is by path under the room store panel and runs once per entry. It is the same
		// "o16" item that DisableAllRoomButtons leaves enabled.
		if (crewQuarterBuildBtn == null)
        {
			crewQuarterBuildBtn = Hud.Instance().roomStorePanel.transform.Find("RoomsScroll View/Viewport/Content/o16/BuildButton").gameObject; ;
			buildButton = crewQuarterBuildBtn.GetComponent<Button>();
			buildButton.interactable = true;
			buildButton.onClick.AddListener(() =>
			{
				// Saving "CRQUARTER" and switching to "FINISHCRQR" after 1 s ends this step.
				TutorialSessionSavedData.Instance().SaveTutorialData("CRQUARTER",true);
				instance.TutorialPanel.SetActive(false);
				instance.StartCoroutine(instance.changeStateWithDelay("FINISHCRQR", 1f));
				instance.StartCoroutine(instance.RemoveListenerWithDelay(buildButton));
			});
		}
		if (!isResourceReady)
		{
			// The room stays not ready while rsm or its timer is null, or while the room is not
			// Assigned.
			if (rsm != null && rsm.roomState == ShipView.RoomState.Assigned && rsm._timer != null)
			{
				if (rsm._timer.isTimerCompleted == true)
				{
					isResourceReady = true;
				}
			}
		}
		// Until unassign is pressed, any frame on which the panel is closed reopens it with the
		// same controls hidden or disabled, so the player cannot dismiss it.
		if (isResourceReady==true && roomOptionPanel.activeInHierarchy == false && !isUnAssigned)
        {
			roomOptionPanel.SetActive(true);
			roomOptionPanel.transform.Find("Panel").GetComponent<RoomOptions_v3>().txtAssigned.gameObject.SetActive(false);
			roomOptionPanel.transform.Find("Panel").GetComponent<RoomOptions_v3>().txtCrewCount.gameObject.SetActive(false);
			roomOptionPanel.transform.Find("Panel").GetComponent<RoomOptions_v3>().btnMove.interactable = false;
			roomOptionPanel.transform.Find("Panel").GetComponent<RoomOptions_v3>().btnUpgrade.interactable = false;
			roomOptionPanel.transform.Find("Panel").GetComponent<RoomOptions_v3>().btnRush.interactable = false;
		}

	}
	public override void Exit()
	{
		base.Exit();
		// Restores CommandTab, which the build handler disabled.
		buildCommandButton.interactable = true;
	}


	/// <summary>
	/// Disables the build and info buttons on every store thumbnail, then re-enables build on "o16"
	/// only. The order matters because the loop also covers "o16". Scrolling and the ResearchTab
	/// and PowerTab tabs are switched off too. A missing "o16" key makes the indexer throw.
	/// </summary>
	void DisableAllRoomButtons()
	{
        foreach (string s in RoomStore.Instance.roomthumbnailDict.Keys)
        {
			RoomThumbnail thumbnail = RoomStore.Instance.roomthumbnailDict[s].GetComponent<RoomThumbnail>();
			thumbnail.buildButton.interactable = false;
			thumbnail.infoButton.interactable = false;
		}
		RoomThumbnail crewRoom = RoomStore.Instance.roomthumbnailDict["o16"].GetComponent<RoomThumbnail>();
		crewRoom.buildButton.interactable = true;
		RoomStore.Instance._roomsScrollPanel.GetComponent<ScrollRect>().enabled = false;
		RoomStore.Instance._tabHolderObj.transform.Find("ResearchTab").gameObject.GetComponent<Button>().interactable = false;
		RoomStore.Instance._tabHolderObj.transform.Find("PowerTab").gameObject.GetComponent<Button>().interactable = false;

	}

	/// <summary>
	/// isUnAssigned is set first so that Execute stops reopening the room options. Saving
	/// "CREWUNASSIGNED" makes a later Enter take the resume path.
	/// </summary>
	void UnAssignButtonAction()
    {
		isUnAssigned = true;
		buildBtnGO.GetComponent<Button>().interactable = true;
		instance.TutorialHandTapGesture.transform.SetParent(buildBtnGO.transform, false);
		instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector2(-84.2f, -24.67f);
		instance.TutorialHandTapGesture.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 200f);
		instance.TutorialHandTapGesture.transform.localScale = new Vector3(-1f, 1f, 1f);
		instance.CreateRoomOption(rsm, false);
		MainDriver.Instance()._tutManager.focusUI.transform.SetParent(buildBtnGO.transform, false);
		instance.StartCoroutine(instance.StepBuildRoomFocus(0.1f, 0f, 0f));

		instance.StartCoroutine(instance.EnableDisableFocusWithDelay(0.1f, true));

		instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_BUILD_CREWQUARTER1");
		instance.TutorialHandTapGesture.SetActive(true);
		TutorialSessionSavedData.Instance().SaveTutorialData("CREWUNASSIGNED", true);
		instance.StartCoroutine(instance.RemoveListenerWithDelay(unAssignBtnGO.GetComponent<Button>()));
		STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_21);
	}
}
