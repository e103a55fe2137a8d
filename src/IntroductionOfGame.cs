/*
 * Runs the first tutorial stage, a timed intro sequence of voice-over lines and narration texts
 * over changing backgrounds, as a state of TutorialStateMachine. Enter loads the intro panel,
 * builds a dictionary of numbered step handlers on the machine and runs the starting step. Each
 * handler advances the machine's shared _iEventIndex, shows its text and schedules the machine's
 * NextIntroInstruction after a delay. It also rewires the continue button to cancel that pending
 * call and reschedule it at 0.1 s. Saved flags let a returning player resume mid-sequence or skip
 * the intro entirely, and both the skip-all button and the last step lead to ShowChooseCaptain.
 */
using UnityEngine;
using Framework.StateMachine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// This class is used to implement the functionalities of first tutorial stage
/// </summary>
public class IntroductionOfGame : State
{
	/// <summary>
	/// _ptr skip button, to invoke the skip button game object
	/// </summary>
	GameObject _ptrSkipButtonGO;

	/// <summary>
	/// allBG game object to instantiate the tutorial panel in the game
	/// </summary>
	GameObject allBG;
	/// <summary>
	/// _ptr intro panel, instantiated game object to show the gameplay snippet
	/// </summary>
	GameObject _ptrIntroPanel;
	/// <summary>
	/// _ptr all text panel, to enable/disable the different text feeds given in the tutorial scene
	/// </summary>
	GameObject _ptrAllTextPanel;

	/// <summary>
	/// _ptr continue button, to continue of given sequence
	/// </summary>
	Button _ptrContinueButtonGO, _ptrSkipNextBG;

	/// <summary>
	/// The _ptr skip all button instance
	/// </summary>
	UnityEngine.UI.Button _ptrSkipAll;

	/// <summary>
	/// _ptr background image component
	/// </summary>
	UnityEngine.UI.Image _ptrBackground;
	/// <summary>
	/// background sprites
	/// </summary>
	Sprite[] BG;

	/// <summary>
	/// The voice over text instance to show the corresponding voice over
	/// </summary>
	Text voiceOverText;

	/// <summary>
	/// iindex to keep track of the current tutorial step displayed
	/// </summary>
	int _iTextIndex;

	/// <summary>
	/// iscene1 index limit, tells the exit condition for stage 1 of the intro sequence
	/// </summary>
	int _iScOneLimit;
	/// <summary>
	/// The iscene2 limit, tells the exit condition for stage 2 of the intro sequence
	/// </summary>
	int _iScTwoLimit;
	/// <summary>
	/// The _iSC 3 limit, tells the exit condition for stage 3 of the intro sequence
	/// </summary>
	int _iScThreeLimit;

    /// <summary>
    /// Added to the shared TutorialPanel in Enter and destroyed in Exit so the sorting override
    /// does not outlive this state.
    /// </summary>
    Canvas canvas;

	/// <summary>
	/// Cached in Enter; every step handler, button listener and Exit use it, so it must be set
	/// before InitializeInstructionEventDictionary runs.
	/// </summary>
	TutorialStateMachine instance;

	public override void Enter()
	{
		instance = GetMachine<TutorialStateMachine>();
		base.Enter ();

		Utility.RegisterForNotifying();

		// Once the intro was finished or skipped, the state hands straight to captain selection
		// and none of the panel setup below runs.
		if ((bool)TutorialSessionSavedData.Instance ().GetTutorialData ("INTROVIDEOCOMPLETE"))
        {
			instance.ShowChooseCaptain ();
			return;
		}

        STGameManager.Instance().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.SHIP_VIEW.ToString(), this.GetType().Name, 1, false);

		// The limits only feed the resume indices below; for example after INTROSTEPONE the
		// sequence restarts at event 5 + 1 = 6.
		_iTextIndex = 0;
		_iScOneLimit = 5;
		_iScTwoLimit = 9;
		_iScThreeLimit = 12;
		
		allBG = Resources.Load("Prefabs/Common/IntroPanel") as GameObject;

		_ptrIntroPanel = (GameObject) GameObject.Instantiate(allBG);

        // The sortingOrder of short.MaxValue (32767) makes the speech bubble draw above other
        // canvases in the loading hierarchy.
        instance.CreateTutorialSpeechBubble(MainDriver.Instance().LoadingGO.transform);
        canvas = instance.TutorialPanel.AddComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingOrder = short.MaxValue;
        voiceOverText = instance.TutorialPanel.transform.Find("PopUpBG/Speech/Title").GetComponent<Text>();
		// Hides the bubble's own Continue control, because advancing is handled by the intro
		// panel's button.
		instance.TutorialPanel.transform.Find("PopUpBG/Speech/Continue").gameObject.SetActive(false);


		//Reset background music to intro background music
		SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_INTR_BG,false,true,1f);

		_ptrIntroPanel.transform.SetParent(MainDriver.Instance().LoadingGO.transform, false);

		// Kept hidden until a step with a voice-over line shows it through showVoiceOverText.
		instance.TutorialPanel.SetActive(false);

		_ptrBackground = _ptrIntroPanel.transform.Find("Bg_Image").GetComponent<Image>();
		_ptrBackground.sprite = instance.introBackgrounds[0]; 
		// The object named SkipButton acts as the per-step continue button; SKIPALL is the one
		// that ends the whole intro.
		_ptrContinueButtonGO = _ptrIntroPanel.transform.Find("ButtonPanel/SkipButton").GetComponent<Button>();
		_ptrSkipAll = _ptrIntroPanel.transform.Find("ButtonPanel/SKIPALL").GetComponent<UnityEngine.UI.Button> ();
		_ptrAllTextPanel = _ptrIntroPanel.transform.Find("AllTextGO").gameObject;

		InitializeInstructionEventDictionary ();
        // A fresh start begins at key 1; the saved-flag checks below can move it later, and they
        // run in order so the furthest saved step wins.
        instance._iEventIndex = 1;

		if((bool)TutorialSessionSavedData.Instance().GetTutorialData("INTROSTEPONE")) {
			instance._iEventIndex = _iScOneLimit + 1;
			// _iTextIndex is moved to the narration child that step expects, e.g. 3 after stage
			// one, matching where steps 2 to 5 would have left it.
			_iTextIndex = 3;
		}

		if((bool)TutorialSessionSavedData.Instance().GetTutorialData("INTROSTEPTWO")) {
			instance._iEventIndex = _iScTwoLimit + 1;
			_iTextIndex = 6;
		}

		if((bool)TutorialSessionSavedData.Instance().GetTutorialData("INTROSTEPTHREE")) {
			instance._iEventIndex = _iScThreeLimit + 1;
			_iTextIndex = 8;
		}
		
		// Runs the starting step directly; the remaining steps are reached through the delays each
		// step schedules.
		instance.instructionEventDict[instance._iEventIndex].Invoke(instance._iEventIndex);
	
		// Clearing first keeps re-entering the state from stacking a second skip handler on the
		// same button.
		_ptrSkipAll.GetComponent<UnityEngine.UI.Button> ().onClick.RemoveAllListeners ();

		_ptrSkipAll.GetComponent<UnityEngine.UI.Button> ().onClick.AddListener (delegate ()
		{
            Dictionary<string, object> analyticsDict = new Dictionary<string, object>()
            {
                { "Current_level", Hud.Instance()._currentLevel}
            };


            STAnalytics.Instance().OnLogEvent (STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SKIPINTRO,analyticsDict);
			// Saving the completion flag makes the next Enter take the early return to
			// ShowChooseCaptain.
			TutorialSessionSavedData.Instance().SaveTutorialData("INTROVIDEOCOMPLETE", true);
			
			MainDriver.Instance()._tutManager._tutorialGO.GetComponent<Image>().enabled = true;
			instance.TutorialPanel.SetActive(false);
            // CancelInvoke drops any pending NextIntroInstruction so a timed step cannot fire
            // after skipping.
            instance.CancelInvoke();
			SoundManager.Instance().stopMusic();
            SoundManager.Instance().stopSound((int)SoundManager.SOUND_ID.SFX_INTRO_COMMITTEE_001);
			instance.ShowChooseCaptain ();
		});
	}
	

	public override void Execute()
	{

	}

	public override void Exit()
	{
		// The intro panel is unloaded and destroyed before base.Exit so no intro UI stays under
		// the loading object.
		MainDriver.Instance().Unload(_ptrIntroPanel, false, true, 3);
		Destroy(canvas);
		instance.DestroyElement(_ptrIntroPanel, 0);
		base.Exit();
	}

	/// <summary>
	/// Shows the voice over text using different narrative present in the scene.
	/// </summary>
	/// <param name="speechString">Speech string.</param>
	/// <param name="showOrHide">If set to <c>true</c> show or hide.</param>
	private void showVoiceOverText(string speechString, bool showOrHide)
	{
		// Hiding leaves the previous text in place; only showing writes the new string.
		if(!showOrHide) {
			instance.TutorialPanel.SetActive(showOrHide);
		} else {
			instance.TutorialPanel.SetActive(showOrHide);
			voiceOverText.text = speechString;
		}
	}

	/// <summary>
	/// Initializes the instruction event dictionary, that stores all the event functions in a key value pair
	/// </summary>
	private void InitializeInstructionEventDictionary()
	{
		// Rebuilt on each Enter that reaches setup, replacing whatever handlers the machine held
		// before.
		instance.instructionEventDict = new Dictionary<int, System.Action<int>>();

		instance.instructionEventDict.Add(1, (a) =>
		{
			// The index is advanced first, before any delay is scheduled, so the pending
			// NextIntroInstruction sees the next step's key.
			instance._iEventIndex++;
			instance.Intro_VO_One();
			showVoiceOverText(LocalizationManager.Instance.GetText("INTRO_SCREEN1_TEXT1"), true);
            Dictionary<string, object> analyticsDict = new Dictionary<string, object>()
            {
                { "Current_level", Hud.Instance()._currentLevel}
            };


            STAnalytics.Instance().OnLogEvent (STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.INTRO_TUT_1,analyticsDict);
			// Voice-over step waits 4.5 s; the continue button also stops the voice-over music
			// before jumping ahead after 0.1 s.
			instance.Invoke("NextIntroInstruction", 4.5f);

			// Each step removes the previous step's listener so one press never triggers two
			// advances.
			_ptrContinueButtonGO.onClick.RemoveAllListeners();
			_ptrContinueButtonGO.onClick.AddListener(() =>
			{
				SoundManager.Instance().stopMusic();
				instance.CancelInvoke();
                instance.Invoke("NextIntroInstruction", 0.1f);
		    });
        });

        instance.instructionEventDict.Add(2, (a) =>
        {

            STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.INTRO_TUT_2);
			instance._iEventIndex++;
			SoundManager.Instance().stopMusic();	
			// Narration steps 2 to 5 hide the voice-over bubble and use the children of AllTextGO
			// instead, indexed by _iTextIndex.
			showVoiceOverText(string.Empty, false);
			// From a fresh start this fills child 0, then step 3 hides 0 and shows 1, step 4 hides
			// 1 and shows 2, and step 5 hides 2 and shows 3.
			_ptrAllTextPanel.transform.GetChild(_iTextIndex).transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("INTRO_SCREEN1_TEXT2");
			_ptrAllTextPanel.transform.GetChild(_iTextIndex).gameObject.SetActive(true);
			_iTextIndex++;
			instance.Invoke("NextIntroInstruction", 5f);

			_ptrContinueButtonGO.onClick.RemoveAllListeners();
			_ptrContinueButtonGO.onClick.AddListener(() =>
			{
				// The child just shown sits at _iTextIndex - 1 because the step already
				// incremented the index.
				_ptrAllTextPanel.transform.GetChild(_iTextIndex - 1).gameObject.SetActive(false);
				instance.CancelInvoke();
                instance.Invoke("NextIntroInstruction", 0.1f);
            });
        });

        instance.instructionEventDict.Add(3, (a) =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_INTRO_01, false, false, 1);
            STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.INTRO_TUT_3);
			instance._iEventIndex++;
			_ptrAllTextPanel.transform.GetChild(_iTextIndex - 1).gameObject.SetActive(false);
			_ptrAllTextPanel.transform.GetChild(_iTextIndex).transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("INTRO_SCREEN1_TEXT3");
			_ptrAllTextPanel.transform.GetChild(_iTextIndex).gameObject.SetActive(true);
			_iTextIndex++;
			instance.Invoke("NextIntroInstruction", 5f);

			_ptrContinueButtonGO.onClick.RemoveAllListeners();
			_ptrContinueButtonGO.onClick.AddListener(() =>
			{
				_ptrAllTextPanel.transform.GetChild(_iTextIndex - 1).gameObject.SetActive(false);
				instance.CancelInvoke();
                instance.Invoke("NextIntroInstruction", 0.1f);
            });

			// Saved after its text is shown, so a restart resumes at event 6 with _iTextIndex 3.
			TutorialSessionSavedData.Instance().SaveTutorialData("INTROSTEPONE", true);
        });

        instance.instructionEventDict.Add(4, (a) =>
        {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_INTRO_02, false, false, 1);
            STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.INTRO_TUT_4);
			instance._iEventIndex++;
			// Switches from the first background set in Enter to the third sprite of
			// introBackgrounds for the second screen.
			_ptrBackground.sprite = instance.introBackgrounds[2];
			_ptrAllTextPanel.transform.GetChild(_iTextIndex - 1).gameObject.SetActive(false);
			_ptrAllTextPanel.transform.GetChild(_iTextIndex).transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("INTRO_SCREEN2_TEXT1");
			_ptrAllTextPanel.transform.GetChild(_iTextIndex).gameObject.SetActive(true);
			_iTextIndex++;
			instance.Invoke("NextIntroInstruction", 5f);

            _ptrContinueButtonGO.onClick.RemoveAllListeners();
			_ptrContinueButtonGO.onClick.AddListener(() =>
			{
				_ptrAllTextPanel.transform.GetChild(_iTextIndex).gameObject.SetActive(false);
				instance.CancelInvoke();
                instance.Invoke("NextIntroInstruction", 0.1f);
            });
        });

        instance.instructionEventDict.Add(5, (a) =>
        {
            STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.INTRO_TUT_5);
			instance._iEventIndex++;
			_ptrAllTextPanel.transform.GetChild(_iTextIndex - 1).gameObject.SetActive(false);
			_ptrAllTextPanel.transform.GetChild(_iTextIndex).transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("INTRO_SCREEN2_TEXT2");
			_ptrAllTextPanel.transform.GetChild(_iTextIndex).gameObject.SetActive(true);
			_iTextIndex++;
			instance.Invoke("NextIntroInstruction", 5f);

			_ptrContinueButtonGO.onClick.RemoveAllListeners();
			_ptrContinueButtonGO.onClick.AddListener(() =>
			{
				_ptrAllTextPanel.transform.GetChild(_iTextIndex - 1).gameObject.SetActive(false);
				instance.CancelInvoke();
                instance.Invoke("NextIntroInstruction", 0.1f);
			});
        });

        instance.instructionEventDict.Add(6, (a) =>
        {
            STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.INTRO_TUT_6);
			instance._iEventIndex++;
			showVoiceOverText(LocalizationManager.Instance.GetText("INTRO_SCREEN2_TEXT3"), true);
			instance.Intro_VO_Three();
			// Hides the last narration child shown by step 5 while the voice-over bubble takes
			// over, for 7 s.
			_ptrAllTextPanel.transform.GetChild(_iTextIndex - 1).gameObject.SetActive(false);
			instance.Invoke("NextIntroInstruction", 7f);
			
			_ptrContinueButtonGO.onClick.RemoveAllListeners();
			_ptrContinueButtonGO.onClick.AddListener(() =>
			{
				SoundManager.Instance().stopMusic();
				instance.CancelInvoke();
                instance.Invoke("NextIntroInstruction", 0.1f);
			});            
        });

        instance.instructionEventDict.Add(7, (a) =>
        {
			instance._iEventIndex++;
			showVoiceOverText(LocalizationManager.Instance.GetText("INTRO_SCREEN2_TEXT4"), true);
            Dictionary<string, object> analyticsDict = new Dictionary<string, object>()
            {
                { "Current_level", Hud.Instance()._currentLevel}
            };


            // Completion is logged and saved here, one step before the panel is torn down, so a
            // restart after this point skips the intro.
            STAnalytics.Instance().OnLogEvent (STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.INTRO_TUT_COMPLETE,analyticsDict);
			instance.Intro_VO_Four();
			instance.Invoke("NextIntroInstruction", 3.5f);
			
			_ptrContinueButtonGO.onClick.RemoveAllListeners();
			_ptrContinueButtonGO.onClick.AddListener(() =>
			{
				SoundManager.Instance().stopMusic();
				instance.CancelInvoke();                            
                instance.Invoke("NextIntroInstruction", 0.1f);                
            });

			TutorialSessionSavedData.Instance().SaveTutorialData("INTROVIDEOCOMPLETE", true);
        });

        // Final step: it schedules nothing, cleaning up the panel and intro sound and moving on to
        // captain selection.
        instance.instructionEventDict.Add(8, (a) =>
        {
            MainDriver.Instance()._tutManager._tutorialGO.GetComponent<Image>().enabled = true;
            SoundManager.Instance().stopSound((int)SoundManager.SOUND_ID.SFX_INTRO_COMMITTEE_001);
            instance.DestroyElement(_ptrIntroPanel, 0);
			instance.TutorialPanel.SetActive(false);
			instance.ShowChooseCaptain ();
		});
	}
}
