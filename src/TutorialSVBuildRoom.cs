/*
 * Guides the player through building the o2 room on the flagship's default tile. Enter finds that
 * tile from the ship data and places a floating indicator and a tap popup on it. It also shows the
 * speech panel and wires the shared next button. Execute runs every frame. It locks other buttons
 * and moves the hand onto the store's build button once the empty tile is tapped. When the room
 * enters Construction, it starts a 6.5-second delayed switch to TutorialGenerateCommand and saves
 * progress. If the room turns Idle first, it cancels that switch and changes state at once. Exit
 * hides the panel and hand and destroys the tap popup.
 */
using Framework.StateMachine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialSVBuildRoom : State
{
	private TutorialStateMachine instance;
	private RoomStateMachine rsm;
	private GameObject indicator;
	private GameObject tapInstruction;
	private GameObject roomStorePanel;

	private GameObject roomObj;
	private GameObject roomObjTemp;
	private Button continueButton;
	private Coroutine delayedSwitch;

	private BoxCollider2D boxCollider;
	private Text textObject, tapInstructionText;
	private Animator fingerAnimator;
	private RectTransform rect;
	/// <summary>
	/// One-shot guards for Execute: isStoreOpened, isRoomBuilt and checkedTimerComplettion each
	/// flip to true once so their blocks run a single time, while isRoomConstructing is also
	/// mirrored into saved tutorial data under ROOMCONSTRUCTING.
	/// </summary>
	private bool isStoreOpened = false, isRoomConstructing = false, isDone = false, isRoomPlacedAlready = false,
	isRoomBuilt = false, checkedTimerComplettion = false;



	public override void Enter()
	{
		instance = GetMachine<TutorialStateMachine>();
		base.Enter();

		STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.SHIP_VIEW.ToString(), "TutorialSVBuildRoom", 4, false);
		instance.EnableDisableUIPanels(false, "o2");
		instance.EnableDisableRoomColliders(true);

		// The indicator floats above the target room until Execute sees the room in Construction
		// and destroys it.
		indicator = Object.Instantiate(ResourceDatabase.Instance().GetPrefab("TutorialStepThree"));

		ShipDataStruct shipData = GameInfoController.Instance().GetShipsDataDict()[SessionShipSavedData.Instance().currentFlagShipCode];
		// defaultshiproom is read as two single characters, so a value such as "34" yields row 3
		// and col 4; a non-digit character leaves the field at 0.
		int.TryParse(shipData.defaultshiproom[0].ToString(), out instance.row);
		int.TryParse(shipData.defaultshiproom[1].ToString(), out instance.col);
		roomObjTemp = Ship.Instance().getRoomObjectUsingRowAndCol(instance.row, instance.col);
		rsm = roomObjTemp.GetComponent<RoomStateMachine>();
		indicator.transform.SetParent(roomObjTemp.transform, false);
		indicator.transform.localPosition = new Vector3(0.0f, 0.75f, 1f);
		// ChangeState does not return by itself, so Enter returns here to keep the lines below
		// from running on a missing rsm.
		if (rsm == null)
		{
			instance.ChangeState<TutorialDestroy>();
			return;
		}
		boxCollider = rsm.gameObject.GetComponent<BoxCollider2D>();
		// The tile's collider is switched on here so the empty room can be tapped; it is switched
		// off again once building starts or when the room was already bought.
		boxCollider.enabled = true;
		fingerAnimator = instance.TutorialHandTapGesture.GetComponent<Animator>();
		fingerAnimator.Play("Tap");
		rect = instance.TutorialHandTapGesture.GetComponent<RectTransform>();
		instance.TutorialHandTapGesture.SetActive(true);

		tapInstruction = Object.Instantiate(ResourceDatabase.Instance().GetPrefab("TutorialStepTwo"));
		GameObject tapContinueButton = tapInstruction.transform.Find("PopUpBG/Speech/Continue").gameObject;
		tapContinueButton.SetActive(false);
		if (MainDriver.Instance()._bdeviceIsIphoneX)
		{
			tapInstruction.GetComponent<RectTransform>().anchoredPosition = new Vector2(157f, 0);
		}
		tapInstruction.transform.SetParent(Hud.Instance().transform);
		tapInstruction.GetComponent<RectTransform>().localScale = Vector3.one;
		tapInstructionText = tapInstruction.transform.Find("PopUpBG/Speech/Title").GetComponent<Text>();
		tapInstructionText.text = LocalizationManager.Instance.GetText("TUTORIAL_SVBUILDROOM1");
		if (roomStorePanel == null)
		{
			// Execute reparents the hand onto this build button, so it is looked up once here; the
			// path is fixed to the o2 entry, the only thumbnail RestrictPlayerToUnFollowTutorial
			// leaves buildable.
			roomStorePanel = Hud.Instance().roomStorePanel.transform.Find("RoomsScroll View/Viewport/Content/" + "o2" + "/BuildButton").gameObject;
		}
		instance.CreateTutorialSpeechBubble(Hud.Instance().transform);

		{
			Dictionary<string, object> _flrAppDict = new Dictionary<string, object> { { "Current_level", Hud.Instance()._currentLevel } };
			STAnalytics.Instance().OnLogEvent(
				STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SHIP_TUT_10, _flrAppDict
			);
		}

		instance.TutorialPanel.transform.Find("PopUpBG/Speech/Title").GetComponent<Text>().text = LocalizationManager.Instance.GetText("TUTORIAL_SVBUILDROOM2");
		continueButton = this.instance.TutorialNextButton;
		continueButton.gameObject.SetActive(true);
		continueButton.transform.Find("Image").GetComponent<Image>().enabled = false;

		// If user has already placed room
		if (MainDriver.Instance()._tutManager.tutorialLastCompletedForShipView == TutorialManager.TutorialData.BUYROOM.ToString())
		{
			// With the room already bought, the tapping steps are skipped: the same 6.5-second
			// switch used after construction starts here, the camera zooms onto the room and its
			// collider is disabled.
			delayedSwitch = instance.StartCoroutine(instance.changeStateWithDelay("TutorialGenerateCommand", 6.5f, true));
			isRoomPlacedAlready = true;
			UIManager.Instance().filledRoomClicked = rsm.gameObject;
			ShipView.Instance().setTileToZoom(rsm.gameObject, 15f);
			if (MainDriver.Instance().IsUserA)
			{
				instance.TutorialPanel.SetActive(true);
			}
			tapInstruction.SetActive(false);
			rsm.gameObject.GetComponent<BoxCollider2D>().enabled = false;
		}
		else
		{
			instance.TutorialPanel.SetActive(false);
			tapInstruction.SetActive(true);
		}
		// The next button is shared by the tutorial states, so earlier listeners are cleared
		// before this state's handler is attached.
		continueButton.onClick.RemoveAllListeners();
		continueButton.onClick.AddListener(() =>
		{
			// The delayed switch is stopped so it cannot fire a second ChangeState after
			// this click has already changed state.
			if (delayedSwitch != null)
			{
				instance.StopCoroutine(delayedSwitch);
			}
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			instance.TutorialPanel.SetActive(false);
			instance.ChangeState<TutorialGenerateCommand>();
		});

		instance.ShowAllButton(false);
		// Restoring the saved flag keeps a resumed session that is mid-construction from
		// re-running the Construction block in Execute; bool.Parse throws if the stored text is
		// not a boolean.
		isRoomConstructing = bool.Parse(TutorialSessionSavedData.Instance().GetTutorialData("ROOMCONSTRUCTING").ToString());
	}
	public override void Execute()
	{
		// Runs every frame, so any button re-enabled elsewhere is locked again on the next
		// Execute.
		RestrictPlayerToUnFollowTutorial();
		if (!isRoomPlacedAlready)
		{
			// Until a room is placed, the camera is re-aimed at the target tile each frame.
			ShipView.Instance().setTileToZoom(roomObjTemp, 15f);
		}
		// Setting indicator to null after destroying it stops this block from repeating and guards
		// the SetActive call in the store block below.
		if (indicator != null && rsm.roomState == ShipView.RoomState.Construction)
		{
			tapInstruction.SetActive(false);
			instance.DestroyElement(indicator);
			indicator = null;
		}
		// The empty tile was tapped, so the hand moves onto the store's build button;
		// isStoreOpened keeps this from repeating.
		if (!instance.TutorialPanel.gameObject.activeSelf && rsm.roomState == ShipView.RoomState.Empty && ShipView.Instance()._emptyRoomClicked != null && !isStoreOpened)
		{
			instance.TutorialHandTapGesture.transform.SetParent(roomStorePanel.transform, false);
			rect.anchoredPosition = new Vector3(156f, 0f, 0f);
			rect.sizeDelta = new Vector2(220f, 200f);
			isStoreOpened = true;
			tapInstruction.SetActive(false);
			MainDriver.Instance()._tutManager.focusUI.transform.SetParent(instance.TutorialHandTapGesture.transform, false);
			instance.StartCoroutine(instance.StepBuildRoomFocus(0.8f, -120f, 0f, 0f));
			instance.TutorialHandTapGesture.SetActive(true);
			indicator.SetActive(false);
		}

		// Runs once, because isRoomConstructing becomes true inside it; the saved BUYROOM flag is
		// what makes a later Enter take the already-placed path.
		if (rsm.roomState == ShipView.RoomState.Construction && !isRoomConstructing)
		{
			delayedSwitch = instance.StartCoroutine(instance.changeStateWithDelay("TutorialGenerateCommand", 6.5f, true));
			STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_11);
			instance.Invoke("StepBuildRoomDeFocus", 0.1f);
			instance.Invoke("ChangeParentofFocusObj", 0.6f);
			isRoomConstructing = true;
			TutorialSessionSavedData.Instance().SaveTutorialTimerProgressData("ROOMCONSTRUCTING", true);
			rsm.gameObject.GetComponent<BoxCollider2D>().enabled = false;
			TutorialSessionSavedData.Instance().SaveTutorialData("BUYROOM", true);
		}
		if (isRoomConstructing)
		{
			// Reaching Idle means construction finished before the 6.5-second switch fired, so
			// that coroutine is stopped to avoid a second ChangeState.
			if (rsm.roomState == ShipView.RoomState.Idle && !checkedTimerComplettion)
			{
				isRoomConstructing = false;
				TutorialSessionSavedData.Instance().SaveTutorialTimerProgressData("ROOMCONSTRUCTING", false);
				if (GameObject.Find("HandGestures") != null)
				{
					GameObject.Find("HandGestures").SetActive(false);
				}
				instance.TutorialHandTapGesture.SetActive(false);
				checkedTimerComplettion = true;
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
				instance.TutorialPanel.SetActive(false);
				TutorialSessionSavedData.Instance().SaveTutorialData("FINISHROOM", true);
				if (delayedSwitch != null)
				{
					instance.StopCoroutine(delayedSwitch);
				}
				instance.ChangeState<TutorialGenerateCommand>();
			}
			// Fires on the first frame isRoomConstructing is true, which is the frame construction
			// is detected or the first Execute after a restored session.
			if (!isRoomBuilt)
			{
				isRoomBuilt = true;
				STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_12);
				if (MainDriver.Instance().IsUserA)
				{
					instance.TutorialPanel.SetActive(true);
				}
				if (tapInstruction != null && tapInstruction.activeInHierarchy)
				{
					tapInstruction.SetActive(false);
				}
			}
		}
	}

	public override void Exit()
	{
		base.Exit();
		instance.TutorialPanel.SetActive(false);
		instance.DestroyElement(tapInstruction);
		instance.TutorialHandTapGesture.SetActive(false);
	}
	/// <summary>
	/// Disables the settings, officer and build side buttons and every store thumbnail's build
	/// button except o2's, keeping the player on the tutorial path.
	/// </summary>
	private void RestrictPlayerToUnFollowTutorial()
	{
		Hud.Instance().go_SideButtonPanel.settingButtonObject.GetComponent<Button>().interactable = false;
		Hud.Instance().go_SideButtonPanel.officerButtonObject.GetComponent<Button>().interactable = false;
		Hud.Instance().go_SideButtonPanel.buildButtonObject.GetComponent<Button>().interactable = false;
		foreach (RoomThumbnail room in RoomStore.Instance.roomthumbnailDict.Values)
		{
			if (room.code != "o2")
			{
				room.buildButton.interactable = false;
			}
		}
	}
}
