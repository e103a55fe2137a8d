/*
 * Fleet-setup tutorial step that leads the player from an occupied station platform to assigning
 * an officer, then hands over to TutorialFleetShipSwap. Enter points the hand gesture at the
 * platform and subscribes to two static TutorialManager events. Opening the ship option starts a
 * coroutine that waits for the officer panel and then points at the first free officer's assign
 * button. The officer assignment event restores the screen and shows a closing message. Exit
 * removes both subscriptions and turns platform and panel input back on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialFleetAssignOfficer : Framework.StateMachine.State
{
	TutorialStateMachine instance;

	private Button assignButton;
	private GameObject officerPanel;
	private GameObject officerSlotGO;
	private GameObject assignButtonGO;
	private GameObject blackBG;

	private OfficerSlot officerSlot;
	private RectTransform rect;

	public override void Enter()
	{
		instance = GetMachine<TutorialStateMachine>();
		base.Enter();

		instance.CancelInvoke();

		STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.FLEET_SETUP.ToString(), this.ToString(), 4, false);

		instance.EnableDisableUIPanels(false, "o2");

		blackBG = Hud.Instance().gameObject.transform.Find("BlackBG").gameObject;

		instance.CreateTutorialSpeechBubble(Hud.Instance().transform);
		instance.TutorialPanel.SetActive(false);

		InitializeInstructionEventDictionary();
		// Entry 1 is the only key in the dictionary built just above, and it moves straight on to
		// TutorialFleetShipSwap.
		instance._iEventIndex = 1;

		var eventParams = new Dictionary<string, object>
		{
			{ "Current_level", Hud.Instance()._currentLevel }
		};
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.FLEET_TUT_10, eventParams);
		
		rect = instance.TutorialHandTapGesture.GetComponent<RectTransform>();
		// Only when resuming with FINISHSHIP as the last completed step is the tap target taken
		// from the station. Otherwise platformToClick keeps what an earlier state left on the
		// machine, and the SetParent below relies on it being set.
		if (MainDriver.Instance()._tutManager.tutorialLastCompletedForFleetSetup == "FINISHSHIP")
		{
			Hud.Instance().UpdateNotificationCounter();
			// Index 0 is skipped and the loop has no break, so the last occupied platform wins.
			// With platforms 1 and 3 occupied, platformToClick ends on platform 3, and both
			// platforms get the DisablePlatformClick call.
			for (int i = 1; i < SpaceStation.Instance().allPlatformArray.Length; i++)
		    {
		        if (SpaceStation.Instance().allPlatformArray[i].isEmpty == false)
		        {
					instance.platformToClick = SpaceStation.Instance().allPlatformArray[i].gameObject;
					instance.DisablePlatformClick(i, true, false, false);
				}
		    }
		}

		instance.TutorialHandTapGesture.transform.SetParent(instance.platformToClick.transform, false);
		instance.TutorialHandTapGesture.SetActive(true);

		instance.ShowAllButton(false);

		STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEET_TUT_12);

		// These are static events, so each subscription is paired with a removal in Exit;
		// otherwise this state's handlers would keep firing after it is left.
		TutorialManager.enabledShipOption += OnShipOptionEnabled;
		TutorialManager.officerAssigned += OnOfficerAssigned;
	}

	public override void Execute()
	{
    }
	
	public override void Exit()
	{
		assignButton.interactable = true;
		instance.EnableDisableUIPanels(true, "o2");
		instance.DisablePlatformClick(0, false, true);

		STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.FLEET_SETUP.ToString(), "Fleet setup tutorial completed", 5, true);

		instance.TutorialHandTapGesture.SetActive(false);

		SpaceStation.Instance().allPlatformButtonArray[0].enabled = true;

		base.Exit();

		TutorialManager.enabledShipOption -= OnShipOptionEnabled;
		TutorialManager.officerAssigned -= OnOfficerAssigned;
	}

	void InitializeInstructionEventDictionary()
	{
		instance.instructionEventDict = new Dictionary<int, System.Action<int>>();
		instance.instructionEventDict.Add(1, (i) =>
		{
            GoTONextState();
		});
	}

    void RearrangeShipStoreForTutorial(int i)
    {
		// The first entry from GetFreeOfficerStats(1) is moved to first child, so the hand points
		// at the top officer. The listener only plays a sound and records ASSIGNOFFICER; the
		// assignment itself arrives through the officerAssigned event.
		officerPanel = RoomStore.Instance.GetFreeOfficerStats(1)[0];
		assignButtonGO = officerPanel.transform.Find("BG/AssignButton").gameObject;
		officerPanel.transform.SetAsFirstSibling();
		assignButton = assignButtonGO.GetComponent<Button>();
		assignButton.interactable = true;

		assignButton.onClick.AddListener(() =>
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			instance.tutorialSessionData.SaveTutorialData(TutorialManager.TUTORIALKEY.ASSIGNOFFICER.ToString(), true);
		});

		PointOutAssignOfficerButton();
	}

	void PointOutAssignOfficerButton()
	{
		instance.TutorialHandTapGesture.transform.SetParent(assignButtonGO.transform, false);
		instance.TutorialHandTapGesture.SetActive(true);
		// The hand's size and offset are fixed for the assign button: 240 by 160 units, shifted
		// 102 units right of the button's local origin.
		rect.sizeDelta = new Vector2(240f, 160f);
		rect.localPosition = new Vector3(102f, 0f, 0f);
	}

    void RestrictPlayerToOtherAction()
    {
		instance.EnableDisableUIPanels(false, "o2");
		instance.BlockAllOfficerPanelFromDraggin(true);
    }

	void BlackOutBG(bool active)
	{
		blackBG.SetActive(active);
	}

	void OnShipOptionEnabled(int i)
	{
		Hud.Instance().shipOption.DisableAllShipOptionButtons();
		instance.TutorialHandTapGesture.SetActive(false);
		// The hand stays hidden while the panel loads. RearrangeShipStoreForTutorial is passed in
		// as the callback and shows the hand again on the assign button.
		instance.StartCoroutine(instance.WaitForOfficerPanelToBeInitialized(RearrangeShipStoreForTutorial));
		RestrictPlayerToOtherAction();
		BlackOutBG(true);
	}

	void OnOfficerAssigned(int i)
	{
		instance.BlockAllOfficerPanelFromDraggin(false);
		Hud.Instance().DisableStore();
		Hud.Instance().ShowShipOption(false);
		BlackOutBG(false);
		SpaceStation.Instance().ResetFleetStation();

		instance.TutorialText.text = LocalizationManager.Instance.GetText("FT_ASSIGN_OFFICER2");
		instance.TutorialPanel.SetActive(true);
		// The closing message can move on in two ways: a delayed NextIntroInstruction after five
		// seconds, or the Next button. The button cancels that pending call first, so it is not
		// left running after the state change.
		instance.Invoke("NextIntroInstruction", 5f);

		instance.TutorialNextButton.gameObject.SetActive(true);
		instance.TutorialNextButton.onClick.RemoveAllListeners();
		instance.TutorialNextButton.onClick.AddListener(() =>
		{
			instance.CancelInvoke("NextIntroInstruction");
			GoTONextState();
		});
	}

	void GoTONextState()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
		instance.ChangeState<TutorialFleetShipSwap>();
	}
}
