/*
 * Fleet-setup tutorial step that shows two ship-detail messages before handing over to
 * TutorialFleetAssignOfficer. Enter clears pending Invokes and any open popup, builds a
 * three-entry instructionEventDict and calls NextIntroInstruction with _iEventIndex at 1. Entries
 * 1 and 2 each show localized text, schedule NextIntroInstruction after five seconds and wire the
 * Next button. Entry 3, and a Next tap on entry 2, both switch state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialFleetShipDetails : Framework.StateMachine.State
{
    TutorialStateMachine instance;

	public override void Enter()
	{
		instance = GetMachine<TutorialStateMachine>();
		base.Enter();

		// This keeps a NextIntroInstruction scheduled by the previous state from firing during
		// this one.
		instance.CancelInvoke();
		STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.FLEET_SETUP.ToString(), this.ToString(), 3, false);

		if (instance.TutorialPanel == null)
		{
			instance.CreateTutorialSpeechBubble(Hud.Instance().transform);
		}

		if (PopUp.Instance()._popupObject != null)
		{
			instance.DestroyElement(PopUp.Instance()._popupObject);
		}

		instance.EnableDisableUIPanels(false, "o2");
		instance.ShowAllButton(false);

		InitializeInstructionEventDictionary();
		instance._iEventIndex = 1;
        instance.NextIntroInstruction();

		instance.CreateTutorialSpeechBubble(Hud.Instance().transform);

		instance.TutorialPanel.GetComponent<Image>().raycastTarget = true;
		
        instance.TutorialPanel.SetActive(true);

		STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEET_TUT_9);

		TutorialManager.enabledShipOption += OnShipOptionEnabled;
	}

	public override void Execute()
	{
	}

	public override void Exit()
	{
		base.Exit();
		TutorialManager.enabledShipOption -= OnShipOptionEnabled;
	}

	void InitializeInstructionEventDictionary()
	{
		instance.instructionEventDict = new Dictionary<int, System.Action<int>>();
		instance.instructionEventDict.Add(1, (i) =>
		{
			instance._iEventIndex++;
			instance.TutorialText.text = LocalizationManager.Instance.GetText("FT_SHIP_DETAIL1");
			instance.TutorialPanel.SetActive(true);
			instance.Invoke("NextIntroInstruction", 5f);
			instance.TutorialNextButton.gameObject.SetActive(true);
			// Listeners from the previous state are cleared here, so only this handler runs on
			// this tap.
			instance.TutorialNextButton.onClick.RemoveAllListeners();
			// The tap cancels the five-second call before advancing, so this step is not advanced
			// twice.
			instance.TutorialNextButton.onClick.AddListener(() =>
			{
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
				instance.CancelInvoke("NextIntroInstruction");
				instance.NextIntroInstruction();
			});
		});

		instance.instructionEventDict.Add(2, (i) =>
		{
			instance._iEventIndex++;
			instance.TutorialText.text = LocalizationManager.Instance.GetText("FT_ASSIGN_OFFICER1");
			instance.TutorialPanel.SetActive(true);
			instance.Invoke("NextIntroInstruction", 5f);
			instance.TutorialNextButton.gameObject.SetActive(true);
			instance.TutorialNextButton.onClick.RemoveAllListeners();
			instance.TutorialNextButton.onClick.AddListener(() =>
			{
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
				instance.CancelInvoke("NextIntroInstruction");
				// A tap switches state directly after cancelling the timer; entry 3 performs the
				// same hide-and-switch without a tap.
				instance.TutorialPanel.SetActive(false);
				instance.ChangeState<TutorialFleetAssignOfficer>();
			});
		});

		instance.instructionEventDict.Add(3, (i) =>
		{
			instance.TutorialPanel.SetActive(false);
			instance.ChangeState<TutorialFleetAssignOfficer>();
		});
	}

	void OnShipOptionEnabled(int i)
	{
    }
}
