/*
 * First fleet-setup tutorial step: a chain of speech-bubble messages kept in FleetIntroEventDict
 * under keys 1 to 5. Enter disables platform clicks and side panels, builds the dictionary and
 * runs the entry for the machine's current _iFleetIntroEventIndex. Entries 1 to 4 each move that
 * index to the next key and schedule NextFleetintroEventInstruction on the machine after five
 * seconds. Where the Next button is wired, a tap cancels every pending Invoke and reschedules the
 * advance at 0.1 seconds. Entry 5 saves FLEETINS and switches to TutorialFleetPurchase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialFleetIntroduction : Framework.StateMachine.State
{
    TutorialStateMachine instance;

    private Text platformAnimationText;
    private Button continuetoAnimation;

    GameObject inventoryButtonGO;
    GameObject ussWells;

    public override void Enter()
    {
        instance = GetMachine<TutorialStateMachine>();
        base.Enter();

        STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.FLEET_SETUP.ToString(), this.ToString(), 1, false);

        instance.TutorialPanel.transform.SetParent(Hud.Instance().gameObject.transform);
        instance.TutorialPanel.SetActive(true);
		instance.DisablePlatformClick(0, false, false, true);
		instance.ShowAllButton(false);
		instance.EnableDisableUIPanels(false, "o2");

        InitializeInstructionEventDictionary();

		Hud.Instance().hudBottomPanel.damagedShipIndicator.SetActive(false);
		Hud.Instance().UpdateNotificationCounter();

        instance.TutorialPanel.GetComponent<Image>().raycastTarget = true;

        instance.CreateTutorialSpeechBubble(Hud.Instance().transform);

        instance.TutorialPanel.GetComponent<Image>().raycastTarget = true;

		var eventParams = new Dictionary<string, object>
		{
			{ "Current_level", Hud.Instance()._currentLevel }
		};
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.FLEET_TUT_1, eventParams);
		// The index is read from the machine and not reset here, so Enter resumes at whichever
		// entry it names. For index 1, entry 1 runs and leaves the index at 2.
		instance.FleetIntroEventDict[instance._iFleetIntroEventIndex].Invoke(instance._iFleetIntroEventIndex);

		// Removed again in Exit; the handler does nothing in this state.
		TutorialManager.enabledShipOption += OnShipOptionEnabled;
	}

	public override void Execute()
	{
    }

	public override void Exit()
	{
		base.Exit();
		instance.TutorialPanel.SetActive(false);
		TutorialManager.enabledShipOption -= OnShipOptionEnabled;
	}

	void InitializeInstructionEventDictionary()
	{
		instance.FleetIntroEventDict = new Dictionary<int, System.Action<int>>();

        instance.FleetIntroEventDict.Add(1, (i) =>
        {
            // The increment comes first, so the index already names the following entry before
            // this step's text and button are set up.
            instance._iFleetIntroEventIndex++;
            instance.Invoke("NextFleetintroEventInstruction", 5f);
			instance.VO_if_we_find_or_build();
			instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_SPEED_DES1");
			instance.ShowOrHideTutorialNextButton(true);
			instance.TutorialPanel.SetActive(true);
			instance.TutorialNextButton.gameObject.SetActive(true);
			instance.TutorialNextButton.onClick.RemoveAllListeners();
			instance.TutorialNextButton.onClick.AddListener(() =>
			{
				// CancelInvoke with no method name also drops the pending five-second call, so the
				// tap advances once, 0.1 seconds later.
				instance.CancelInvoke();
				instance.Invoke("NextFleetintroEventInstruction", 0.1f);
			});
        });

		instance.FleetIntroEventDict.Add(2, (i) =>
        {
			instance._iFleetIntroEventIndex++;
            instance.Invoke("NextFleetintroEventInstruction", 5f);
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEET_TUT_2);
			instance.TutorialPanel.SetActive(true);
			instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_PLATFORM_DES1");
			instance.TutorialNextButton.onClick.RemoveAllListeners();
			instance.TutorialNextButton.onClick.AddListener(() =>
			{
				instance.CancelInvoke();
				instance.Invoke("NextFleetintroEventInstruction", 0.1f);
			});
        });

        instance.FleetIntroEventDict.Add(3, (i) =>
        {
            instance._iFleetIntroEventIndex++;
            instance.Invoke("NextFleetintroEventInstruction", 5f);
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
            SpaceStation.Instance().HighlightSpaceStations();
            // Step 3 hides the Next button, so only the five-second timer moves past the station
            // highlight.
            instance.TutorialNextButton.gameObject.SetActive(false);
        });

		instance.FleetIntroEventDict.Add(4, (i) =>
        {
			instance._iFleetIntroEventIndex++;
            instance.Invoke("NextFleetintroEventInstruction", 5f);

            // Only when _bdeviceIsIphoneX is set is the panel moved, to anchored position (157,
            // 0); on other devices it keeps its current placement.
            if (MainDriver.Instance()._bdeviceIsIphoneX)
            {
                instance.TutorialPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2 (157, 0);
            }

            STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEET_TUT_3);
			instance.TutorialPanel.transform.SetParent(Hud.Instance().transform);

            instance.TutorialPanel.GetComponent<Image>().raycastTarget = true;

            instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_SPEED_DES2");
			SpaceStation.Instance().isHighlighted = false;
			instance.TutorialNextButton.gameObject.SetActive(true);
			instance.TutorialNextButton.onClick.RemoveAllListeners();
			instance.TutorialNextButton.onClick.AddListener(() =>
			{
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
				instance.CancelInvoke();
				instance.Invoke("NextFleetintroEventInstruction", 0.1f);
			});
        });

        instance.FleetIntroEventDict.Add(5, (i) =>
        {
			// The last entry neither increments the index nor schedules a timer. It saves FLEETINS
			// as done before switching to TutorialFleetPurchase.
			instance.TutorialPanel.SetActive(false);
			instance.ShowOrHideTutorialNextButton(false);
			instance.tutorialSessionData.SaveTutorialData(TutorialManager.TUTORIALKEY.FLEETINS.ToString(), true);
			instance.ChangeState<TutorialFleetPurchase>();
        });
	}

    void OnShipOptionEnabled(int i)
    {
    }
}
