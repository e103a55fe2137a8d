/*
 * Walks the player through finishing the crew quarters that were just bought. Enter picks the
 * target room and wires the next button and the room options' upgrade button. For IsUserA players
 * it also zooms to the room and parks the hand on that upgrade button. Execute counts time while
 * the room is in Construction and, for IsUserA players, opens the room options every 5.2 seconds.
 * It also saves the construction flag. RoomConstructionCompleted runs when the upgrade button is
 * tapped, or once when the room reaches Idle. It saves progress and moves to
 * TutorialSVCollectresource.
 */
using Framework.StateMachine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class TutorialSVFinishCRQR : State
{
	private TutorialStateMachine instance;
	private RoomStateMachine rsm;
	private GameObject targetRoom, roomOptionPanel, finishBtnGO;
	private Button moveButton, unAssignButton;
	private bool isRoomUnderConstruction = false, isRoomReady = false;
	private float waitTime = 0;

	public override void Enter()
	{
		instance = GetMachine<TutorialStateMachine>();
		base.Enter();
		STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.SHIP_VIEW.ToString(), "TutorialSVFinishCRQR", 7, false);
		instance.ShowAllButton(false);
		// The crew quarters just bought, under construction (the second tile, as a restart finds it).
		targetRoom = Ship.Instance()._roomsList.Find(r => r.GetComponent<RoomStateMachine>().code == "o16" && r.GetComponent<RoomStateMachine>().roomState == ShipView.RoomState.Construction) ?? Ship.Instance()._roomsList[1];
		rsm = targetRoom.GetComponent<RoomStateMachine>();
		roomOptionPanel = Hud.Instance().go_RoomOptionsPanel;
		moveButton = roomOptionPanel.transform.Find("Panel/MoveButton").GetComponent<Button>();
		unAssignButton = roomOptionPanel.transform.Find("Panel/UnAssignButton").GetComponent<Button>();
		finishBtnGO = roomOptionPanel.transform.Find("Panel/UpgradeButton").gameObject;
		Hud.Instance().isTutorialBtn = true;
		if (MainDriver.Instance().IsUserA)
		{
			UIManager.Instance().filledRoomClicked = targetRoom;
			ShipView.Instance().setTileToZoom(targetRoom, 15f);
			instance.CreateTutorialSpeechBubble(Hud.Instance().transform);
			instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_BUILD_CREWQUARTER2");
			instance.TutorialHandTapGesture.transform.SetParent(finishBtnGO.transform, false);
			instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector2(-144f, 0f);
			instance.TutorialHandTapGesture.GetComponent<RectTransform>().sizeDelta = new Vector2(180f, 180f);
			instance.TutorialHandTapGesture.GetComponent<RectTransform>().rotation = new Quaternion(0f, 180f, 0f, 0f);
		}
		STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_24);
		instance.TutorialNextButton.onClick.RemoveAllListeners();
		instance.TutorialNextButton.onClick.AddListener(() =>
		{
			instance.StopCoroutine("changeStateWithDelay");
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
			TutorialNextButtonAction();
		});
		if (MainDriver.Instance().IsUserA)
		{
			instance.TutorialNextButton.gameObject.SetActive(true);
			instance.TutorialPanel.SetActive(true);
			instance.ShowOrHideTutorialNextButton(true);
		}
		// This listener is added without clearing others, and RoomConstructionCompleted later
		// passes the button to RemoveListenerWithDelay.
		finishBtnGO.GetComponent<Button>().onClick.AddListener(() =>
		{
			RoomConstructionCompleted();
		});
		// Read from saved data so a session resumed mid-construction still reaches the Idle check
		// in Execute.
		isRoomUnderConstruction = bool.Parse(TutorialSessionSavedData.Instance().GetTutorialData("ROOMCONSTRUCTING").ToString());
	}

	public override void Execute()
	{
		if (rsm != null && rsm.roomState == ShipView.RoomState.Construction)
		{
			// waitTime accumulates frame time and resets past 5.2 seconds, so at 60 frames per
			// second the options panel is reopened roughly every 312 frames while construction
			// lasts.
			waitTime += Time.deltaTime;
			if (waitTime > 5.2f)
			{
				waitTime = 0;
				if (MainDriver.Instance().IsUserA)
				{
					TutorialNextButtonAction();
				}
			}
			if (!isRoomUnderConstruction)
			{
				isRoomUnderConstruction = true;
				TutorialSessionSavedData.Instance().SaveTutorialTimerProgressData("ROOMCONSTRUCTING", true);
			}
		}
		// isRoomReady keeps RoomConstructionCompleted from being called again by later frames.
		if (isRoomUnderConstruction && rsm != null && rsm.roomState == ShipView.RoomState.Idle && !isRoomReady)
		{
			isRoomReady = true;
			RoomConstructionCompleted();
		}
	}
	public override void Exit()
	{
		// Re-enables the build and info buttons of every store thumbnail before leaving the
		// tutorial step.
		EnableAllRoomButtons(true);
		base.Exit();
		if (roomOptionPanel.activeInHierarchy)
		{
			instance.CreateRoomOption(rsm, false);
		}
		instance.DestroyElement(instance.TutorialHandTapGesture);
		instance.TutorialPanel.SetActive(false);
	}

	private void TutorialNextButtonAction()
	{
		// Acts only when the view is not zoomed onto a room. It opens the options panel if needed
		// and disables move and unassign, leaving the upgrade button as the one to tap.
		if (!ShipView.Instance()._zoomOnRoom)
		{
			if (!roomOptionPanel.activeInHierarchy)
			{
				instance.CreateRoomOption(rsm, true);
			}
			instance.TutorialHandTapGesture.SetActive(true);
			instance.TutorialPanel.SetActive(false);
			moveButton.interactable = false;
			unAssignButton.interactable = false;

		}
	}

	private void EnableAllRoomButtons(bool enable)
	{
		foreach (string id in RoomStore.Instance.roomthumbnailDict.Keys)
		{
			RoomThumbnail room = RoomStore.Instance.roomthumbnailDict[id].GetComponent<RoomThumbnail>();
			room.buildButton.interactable = enable;
			room.infoButton.interactable = enable;
		}
	}
	private void RoomConstructionCompleted()
	{
		// The construction flag is cleared and FINISHCRQR saved before the state change, so a
		// resumed session does not re-enter this step.
		TutorialSessionSavedData.Instance().SaveTutorialTimerProgressData("ROOMCONSTRUCTING", false);
		ShipView.Instance().BlackoutShip(Color.clear);
		TutorialSessionSavedData.Instance().SaveTutorialData("FINISHCRQR", true);
		instance.ChangeState<TutorialSVCollectresource>();

		instance.StartCoroutine(instance.RemoveListenerWithDelay(finishBtnGO.GetComponent<Button>()));
		{
			Dictionary<string, object> _flrAppDict = new Dictionary<string, object> { { "Dilithium", "1" } };
			STAnalytics.Instance().OnLogEvent(
				STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.SHIP_TUT_25, _flrAppDict
			);
		}
	}
}
