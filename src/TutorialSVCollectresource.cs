/*
 * Ends the ship-view tutorial by pointing the player at the quest button. Enter shows the first
 * speech line and wires the shared next button and the quest button. It subscribes to
 * TutorialManager.questQuit. If the panel was hidden, Enter shows it and schedules
 * NextIntroInstruction after 5 seconds. Either way, the next button leads to PointOutQuestIcon,
 * which spawns a finger over the quest button and moves the focus effect there. Tapping the quest
 * button opens OnQuestWindowOpen, whose next button ends the tutorial for IsUserA players. Exit
 * unsubscribes and marks the ShipView tutorial finished.
 */
using Framework.StateMachine;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialSVCollectresource : State
{
	private TutorialStateMachine instance;
	private GameObject continueButton;
	private GameObject fingerGesture, blackBG, fingerGO, taskBtn;
	private Text btnQuestText;
	/// <summary>
	/// textColor is a copy of the quest label colour with alpha forced to 1; PointOutQuestIcon
	/// reapplies it so the label shows fully opaque.
	/// </summary>
	private Color textColor;
	private Button questBtn;

	public override void Enter()
	{
		instance = GetMachine<TutorialStateMachine>();
		base.Enter();
		instance._iEventIndex = 1;
		InitializeInstructionEventDictionary();
		STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.SHIP_VIEW.ToString(), "TutorialSVCollectresource", 8, false);
		fingerGO = ResourceDatabase.Instance().GetPrefab("HandGestures");
		taskBtn = Hud.Instance().go_QuestButton;
		questBtn = Hud.Instance().go_QuestButton.GetComponent<Button>();
		btnQuestText = questBtn.transform.Find("Text").GetComponent<Text>();
		textColor = btnQuestText.color;
		textColor.a = 1;
		blackBG = Hud.Instance().gameObject.transform.Find("BlackBG").gameObject;
		instance.CreateTutorialSpeechBubble(Hud.Instance().transform);
		instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_SV_COLLECT_RES1");
		STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.SHIP_TUT_26);
		continueButton = this.instance.TutorialNextButton.gameObject;
		continueButton.gameObject.SetActive(true);
		continueButton.GetComponent<Button>().onClick.RemoveAllListeners();
		continueButton.GetComponent<Button>().onClick.AddListener(() =>
		{
			// Cancels the pending 5-second NextIntroInstruction call scheduled below, so a manual
			// tap is not followed by that timed call.
			instance.CancelInvoke("NextIntroInstruction");
			continueButton.transform.Find("Image").GetComponent<Image>().enabled = true;
			PointOutQuestIcon();

		});
		questBtn.GetComponent<Button>().onClick.RemoveAllListeners();
		questBtn.GetComponent<Button>().onClick.AddListener(() =>
		{
			instance.ShowAllButton(true);
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
			blackBG.SetActive(false);
			fingerGesture.SetActive(false);
			instance.Invoke("StepBuildRoomDeFocus", 0.1f);
			instance.Invoke("ChangeParentofFocusObj", 0.5f);
			instance.StartCoroutine(instance.EnableDisableFocusWithDelay(0.55f, false));
			OnQuestWindowOpen();
			// Clearing the quest button's listeners inside its own handler makes this handler run
			// only on the first tap.
			questBtn.GetComponent<Button>().onClick.RemoveAllListeners();
		});
		// questQuit is reached through the type name, so it is a static event; Exit removes this
		// handler so it stops firing after the state is left.
		TutorialManager.questQuit += TutorialManager_questQuit;
		if (!instance.TutorialPanel.activeSelf)
		{
			instance.TutorialPanel.SetActive(true);
			instance.Invoke("NextIntroInstruction", 5f);
		}
		instance.ShowOrHideTutorialNextButton(false);

	}

	/// <summary>
	/// IsUserA players only lose the finger; other players save TASKINS and are sent on to
	/// TutorialRedirectToSystem.
	/// </summary>
	private void TutorialManager_questQuit(int obj)
	{
		if (MainDriver.Instance().IsUserA)
		{
			instance.DestroyElement(fingerGesture);
		}
		else
		{
			TutorialSessionSavedData.Instance().SaveTutorialData("TASKINS", true);
			instance.DestroyElement(fingerGesture);
			instance.ChangeState<TutorialRedirectToSystem>();
		}
	}

	public override void Execute(){}

	public override void Exit()
	{
		base.Exit();
		TutorialManager.questQuit -= TutorialManager_questQuit;
		// Only IsUserA players get their UI panels re-enabled and SHIPVIEWCOMPLETED saved here;
		// the remaining steps run for everyone.
		if (MainDriver.Instance().IsUserA)
		{
			instance.EnableDisableUIPanels(true, "o2");
			instance.tutorialSessionData.SaveTutorialData(TutorialManager.TutorialData.SHIPVIEWCOMPLETED.ToString(), true);
		}
		// Restores map zoom, which TutorialSVPrebuildInstructions switched off at the start, and
		// stops the ship view re-aiming at a tutorial tile.
		Ship.Instance().transform.GetComponent<Zoom>().canZoomOnMap = true;
		ShipView.Instance()._tileToZoom = null;
		instance.tutorialFinishState[Const.SCENE.ShipView.ToString()] = true;
		Hud.Instance().UpdateNotificationCounter();
		STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.SHIP_VIEW.ToString(), "Shipview Tutorial Completed", 9, true);
	}

	private void OnQuestWindowOpen()
	{
		instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_SV_COLLECT_RES2");
		instance.TutorialPanel.SetActive(true);
		continueButton = this.instance.TutorialNextButton.gameObject;
		continueButton.gameObject.SetActive(true);
		continueButton.transform.Find("Image").GetComponent<Image>().enabled = true;
		continueButton.GetComponent<Button>().onClick.RemoveAllListeners();
		continueButton.GetComponent<Button>().onClick.AddListener(() =>
		{
			instance.TutorialPanel.SetActive(false);
			if (MainDriver.Instance().IsUserA)
			{
				instance.ChangeState<TutorialEndState>();
			}
		});
	}
	private void PointOutQuestIcon()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
		questBtn.interactable = true;
		instance.TutorialPanel.SetActive(false);
		// A fresh finger is instantiated on each call and parented to the quest button at offset
		// (22, -57); the quest handler and questQuit later hide or destroy this instance.
		fingerGesture = UnityEngine.Object.Instantiate(fingerGO);
		fingerGesture.transform.SetParent(taskBtn.transform, false);
		fingerGesture.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(22, -57);
		blackBG.SetActive(false);
		btnQuestText.color = textColor;
		MainDriver.Instance()._tutManager.focusUI.transform.SetParent(taskBtn.transform, false);
		instance.StartCoroutine(instance.StepBuildRoomFocus(0.2f, 0, 0, 0));
	}
	private void InitializeInstructionEventDictionary()
	{
		// Replaces the machine's whole event table, so only index 1, set in Enter, is registered
		// while this state runs; it repeats the next button's action.
		instance.instructionEventDict = new Dictionary<int, Action<int>>
		{
			{1, (a) =>
			{
				continueButton.transform.Find("Image").GetComponent<Image>().enabled = true;
				PointOutQuestIcon();
			}}
		};
	}
}
