/*
 * Runs the opening steps of the system tutorial as numbered actions stored in the machine's
 * systemIntroEventDict. Enter rebuilds the dictionary, sets _iSystemEventIndex to 1 and calls step
 * 1. Each step increments the index, sets its text and schedules the machine's
 * NextSystemIntroInstruction after 8 seconds. It also rewires the next button so a tap cancels
 * that pending call and advances at once. Step 3's button and step 4 both save SYSTEMINFO and
 * switch to TutorialSystemProbe.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;


public class TutorialSystemIntroduction : Framework.StateMachine.State
{

	TutorialStateMachine instance;
	Text speedUpTextTitle;
    Button continueButton;
	Button inventoryBtn;
	Button handGesturesBtn;
	Button probebtn;
    Button engageButton;
	public override void Enter()
	{
		instance = GetMachine<TutorialStateMachine> ();
		base.Enter ();
        InitializeInstructionEventDictionary();
        // Starts at 1, the key of the step called at the end of Enter; steps 1 to 3 each increment
        // it as they run.
        instance._iSystemEventIndex =1;

        STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.SYSTEM.ToString(), "TutorialSystemIntroduction", 1, false);
        instance.ShowAllButton(false);
		Hud.Instance().UpdateNotificationCounter ();
		instance.CreateTutorialSpeechBubble(Hud.Instance().transform);

        instance.TutorialPanel.GetComponent<Image>().raycastTarget=true;
        instance.TutorialNextButton.transform.Find("Image").GetComponent<Image>().enabled=false;
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.AM_TUT_1, new Dictionary<string, object>(), false);
         probebtn = Hud.Instance().probeButtonObject.GetComponent<Button>();

        if (!instance.TutorialPanel.activeSelf)
        {
            instance.TutorialPanel.SetActive(true);
        }
        // Every step lambda ignores its int argument, so passing the index is only for the
        // Action<int> signature.
        instance.systemIntroEventDict[instance._iSystemEventIndex](instance._iSystemEventIndex);

	
    }

	public override void Execute()
	{
	}
	
	public override void Exit()
	{
		base.Exit ();
		// Leaving the intro hides the panel and the next button that the steps kept visible.
		instance.TutorialPanel.SetActive (false);
		instance.ShowOrHideTutorialNextButton (false);

    }

    void InitializeInstructionEventDictionary()
    {
        // A new dictionary each entry replaces the old one, so re-entering never hits Add's
        // duplicate-key exception.
        instance.systemIntroEventDict = new Dictionary<int, Action<int>>();
        instance.ShowOrHideTutorialNextButton(true);
        instance.systemIntroEventDict.Add(1, (a) =>
            {
                instance._iSystemEventIndex++;
                instance.VO_probe_ready_sir();
                instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_SYSTEM_INTRO1");
                // The named Invoke advances automatically after 8 seconds; CancelInvoke in the
                // button listener drops that pending call so one tap does not advance twice.
                instance.Invoke("NextSystemIntroInstruction", 8);
                instance.TutorialNextButton.onClick.RemoveAllListeners();
                instance.TutorialNextButton.onClick.AddListener(() =>
                    {

                        instance.CancelInvoke();
                        instance.NextSystemIntroInstruction();

                    });

            });

        instance.systemIntroEventDict.Add(2, (a) =>
            {

                instance._iSystemEventIndex++;
                instance.Invoke("NextSystemIntroInstruction", 8);
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
                if (!instance.TutorialPanel.activeSelf)
                {
                    instance.TutorialPanel.SetActive(true);
                }
                instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_SYSTEM_INTRO3");
                instance.TutorialNextButton.onClick.RemoveAllListeners();
                // Besides advancing, this tap clears animationPlay and sets the INTRO2 text and
                // AM_TUT_3 event, the same things step 3 does.
                instance.TutorialNextButton.onClick.AddListener(() =>
                    {

                        instance.CancelInvoke();
                        instance.NextSystemIntroInstruction();
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
                        instance.animationPlay=false;
                        instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_SYSTEM_INTRO2");
                        STGameManager.Instance ().TriggerTutorialEventOtherThanKongregate (STAnalytics.EVENT_NAME.AM_TUT_3);
                    });

                // animationPlay is set before HighlightObject starts on the probe button; step 3
                // and the step 2 button clear it again.
                instance.animationPlay=true;
                instance.StartCoroutine(instance.HighlightObject(probebtn.gameObject));
                STGameManager.Instance ().TriggerTutorialEventOtherThanKongregate (STAnalytics.EVENT_NAME.AM_TUT_2);
            });
        instance.systemIntroEventDict.Add(3, (a) =>
            {   
                instance._iSystemEventIndex++;
                instance.animationPlay=false;
                instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_SYSTEM_INTRO2");
                STGameManager.Instance ().TriggerTutorialEventOtherThanKongregate (STAnalytics.EVENT_NAME.AM_TUT_3);
                instance.Invoke("NextSystemIntroInstruction", 8);

                instance.TutorialNextButton.onClick.RemoveAllListeners();
                instance.TutorialNextButton.onClick.AddListener(() =>
                    {
                        instance.CancelInvoke();
                        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
                        // SYSTEMINFO is saved before switching so the intro counts as finished.
                        instance.tutorialSessionData.SaveTutorialData("SYSTEMINFO", true);
                        instance.ChangeState<TutorialSystemProbe>();

                    });
            });
        // Step 4 does the same save and switch as step 3's button, without waiting for a tap.
        instance.systemIntroEventDict.Add(4, (a) =>
            {   
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
                instance.tutorialSessionData.SaveTutorialData("SYSTEMINFO", true);
                instance.ChangeState<TutorialSystemProbe>();

            });

    }

    /// <summary>
    /// Repeats step 3's text and analytics without changing the index or scheduling anything.
    /// </summary>
    public void HighlightProbeButton()
    {
        instance.animationPlay=false;
        instance.TutorialText.text = LocalizationManager.Instance.GetText("TUTORIAL_SYSTEM_INTRO2");
        STGameManager.Instance ().TriggerTutorialEventOtherThanKongregate (STAnalytics.EVENT_NAME.AM_TUT_3);

	}
}
