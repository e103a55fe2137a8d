/*
 * Plays the opening voice-over sequence before any building starts. Enter locks map zoom, hides
 * buttons and spawns a skip button. It resets the voice-over index to 0 and fills the event table
 * with steps 1 to 4. The first ShowInstructionWithDalay call raises the index to 1 and schedules
 * NextVO. Each step shows its text, advances the index, schedules NextVO in 8 seconds and rebinds
 * the skip button. Entry 4 stops the music and calls OnVoiceOverCompleteForShipview. Exit destroys
 * the skip button and the voice-over text object.
 */
using Framework.StateMachine;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialSVPrebuildInstructions : State
{
	private TutorialStateMachine instance;
	private string SV_VOICEOVER_SV_PART_1b;
	private string SV_VOICEOVER_SV_PART_1a, SV_VOICEOVER_OFFICER_LOG, SV_VOICEOVER_SV_PART_1c;

	private void InitializeInstructionString()
	{
		SV_VOICEOVER_OFFICER_LOG = LocalizationManager.Instance.GetText("SV_VOICEOVER_OFFICER_LOG");
		SV_VOICEOVER_SV_PART_1c = LocalizationManager.Instance.GetText("SV_VOICEOVER_SV_PART_1c");
	}

	public override void Enter()
	{
		instance = GetMachine<TutorialStateMachine>();
		// Map zoom stays off for the whole ship-view tutorial and is restored in
		// TutorialSVCollectresource's Exit.
		Ship.Instance().transform.GetComponent<Zoom>().canZoomOnMap = false;
		AsteroidMovmentScript.inZoomInState = true;
		instance.ShowAllButton(false);
		instance.CreateTutorialSpeechBubble(Hud.Instance().transform);
		instance.HideInstruction();
		instance.TutorialNextButton.gameObject.SetActive(false);
		// The skip button is stored on the machine so Exit can destroy it.
		instance.skipButtonGO = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/ShipView/SkipButton")) as GameObject;
		instance.skipButtonGO.transform.SetParent(Hud.Instance().gameObject.transform, false);
		instance.skipButton = instance.skipButtonGO.GetComponent<Button>();
		instance._iVOeventIndex = 0;
		InitializeInstructionString();
		InitializeInstructionEventDictionary();
		ShowInstructionWithDalay(0.1f, true);
		STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.SHIP_VIEW.ToString(), "TutorialSVPrebuildInstructions", 3, false);
	}
	public override void Execute() { }
	public override void Exit()
	{
		base.Exit();
		if (instance.skipButton != null)
		{
			instance.DestroyElement(instance.skipButton.gameObject);
		}
		if (instance.voiceOverTextGO != null)
		{
			instance.DestroyElement(instance.voiceOverTextGO);
		}
	}
	private void InitializeInstructionEventDictionary()
	{
		instance.voiceOverEventDict = new Dictionary<int, Action<int>>
		{
			{1, (a) =>
			{
				Step1();
			}},
			{2, (a) =>
			{
				Step2();
				// Step2 ends by stopping music, and the background loop starts only after Step2
				// returns; Step3 stops it again.
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_TUTORIAL_BG, true, true);
			}},
			{3, (a) =>
			{
				Step3();
			}},
			{4, (a) =>
			{
				SoundManager.Instance().stopMusic();
				instance.OnVoiceOverCompleteForShipview();
			}}
		};
	}
	/// <summary>
	/// shouldIncreaseIndex is false only for the skip button. Each step has already advanced the
	/// index when scheduling its 8-second call, so a skip after Step1 (index 2) cancels that call
	/// and runs NextVO in 0.1 seconds with index still 2.
	/// </summary>
	private void ShowInstructionWithDalay(float waitTime, bool shouldIncreaseIndex = true)
	{
		if (shouldIncreaseIndex)
		{
			instance._iVOeventIndex++;
		}
		instance.Invoke("NextVO", waitTime);
	}
	private void SkipInstructionIfClickedOnScreen()
	{
		// Clearing the listeners before each step leaves exactly one skip handler, so one tap
		// reschedules NextVO only once.
		instance.skipButton.onClick.RemoveAllListeners();
		instance.skipButton.onClick.AddListener(() =>
		{
			instance.CancelInvoke("NextVO");
			SoundManager.Instance().stopMusic();
			ShowInstructionWithDalay(0.1f, false);
		});
	}
	private void Step1()
	{
		instance.ShowInstruction(SV_VOICEOVER_OFFICER_LOG, null, new string[0], true);
		ShowInstructionWithDalay(8f);
		SkipInstructionIfClickedOnScreen();
	}

	private void Step2()
	{
		instance.ShowInstruction(SV_VOICEOVER_SV_PART_1c, null, new string[0], true);
		ShowInstructionWithDalay(8f);
		SkipInstructionIfClickedOnScreen();
		SoundManager.Instance().stopMusic();
	}
	private void Step3()
	{
		SoundManager.Instance().stopMusic();
		instance.VO_our_first_job();
		ShowInstructionWithDalay(8f);
		SkipInstructionIfClickedOnScreen();
	}
}
