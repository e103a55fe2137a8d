/*
 * Asks the player for a profile name and then hands off to IntroStoryEntryState. Enter loads the
 * name panel prefab, plays a pop sound, spawns it under the tutorial root and tweens it in. It
 * hides the Continue button and its background, and fills the placeholder, title and header with
 * localized text. Execute shows Continue only while the input holds text, and pulses the
 * placeholder colour between colorStart and colorEnd. The Continue handler stores the typed name,
 * disables the tutorial root's Image, switches state and logs an analytics event. It then tweens
 * the panel out and destroys it once the tween finishes.
 */
using System.Collections.Generic;
using Framework.StateMachine;
using UnityEngine;
using UnityEngine.UI;

public class SelectNameIntroState : State
{

	private TutorialStateMachine instance;

	private GameObject namePanel;
	private GameObject continueButton;
	private GameObject buttonBackground;

	private InputField inputField;
	private Text placeHolderText;

	public Color colorStart = Color.white;
	public Color colorEnd = Color.black;
	public float duration = 0.3f;

	public override void Enter()
	{
		base.Enter();
		instance = GetMachine<TutorialStateMachine>();

		namePanel = Resources.Load("Prefabs/Common/TutorialInputNamePanel") as GameObject;
		
		if (namePanel)
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP, false, false, 1.0f);

			namePanel = GameObject.Instantiate(namePanel, MainDriver.Instance()._tutManager._tutorialGO.transform);

			if (TweenAnimationManager.Instance()) {
				TweenAnimationManager.Instance().PopUpIncoming (namePanel.transform, 0.4f);
			}

			buttonBackground = namePanel.transform.Find("PopUpBG/Scroll View/ContinueButton").gameObject;
			continueButton = namePanel.transform.Find("PopUpBG/Scroll View/Continue").gameObject;
			// Continue stays hidden until Execute sees a non-empty name, so an empty name can
			// never be submitted.
			continueButton.SetActive(false);
			buttonBackground.SetActive(false);

			inputField = namePanel.transform.Find ("PopUpBG/Scroll View/InputField").GetComponent<InputField> ();
			placeHolderText = inputField.transform.Find("Placeholder").GetComponent<Text>();
			Text titleText = namePanel.transform.Find ("PopUpBG/Scroll View/Title").GetComponent<Text>();
			Text headerText = namePanel.transform.Find ("PopUpBG/Scroll View/Header").GetComponent<Text>();

			placeHolderText.text = LocalizationManager.Instance.GetText ("TAP_TO_ENTER");
			titleText.text = LocalizationManager.Instance.GetText ("ENTER_NAME2");
			headerText.text=LocalizationManager.Instance.GetText ("CREATE_PROFILE");

			continueButton.GetComponent<Button> ().onClick.RemoveAllListeners();
			continueButton.GetComponent<Button> ().onClick.AddListener (() => {
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1.0f);
				// The Image on the shared tutorial root is turned off before the intro state
				// starts.
				MainDriver.Instance()._tutManager._tutorialGO.GetComponent<Image>().enabled = false;
				instance.SetplayerName(inputField.text.ToString());
				// The state switches before the outgoing tween begins. The panel is destroyed
				// later, in the tween callback, using the namePanel field captured by the closure.
				instance.ChangeState<IntroStoryEntryState>();

				STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SHIP_TUT_1, new Dictionary<string, object>{});

				if (TweenAnimationManager.Instance()) {
					TweenAnimationManager.Instance ().PopUpOutgoing (namePanel.transform, 0.15f, () => {
						GameObject.Destroy (namePanel);
					});
				}
			});
		}
		
	}

	public override void Execute()
	{	
		// inputField is only assigned when the prefab loaded in Enter, so a failed load leaves
		// Execute doing nothing.
		if (inputField != null)
		{
			if (string.IsNullOrEmpty(inputField.text))
			{
				continueButton.SetActive(false);
				buttonBackground.SetActive(false);
			}

			// The namePanel check uses Unity's destroyed-object equality. Once the panel is
			// destroyed, the buttons are not turned back on.
			if (!string.IsNullOrEmpty(inputField.text) && namePanel != null)
			{
				continueButton.SetActive(true);
				buttonBackground.SetActive(true);
			}

			// PingPong makes t rise from 0 to 1 and fall back every 2 × duration seconds. For
			// example, with duration 0.3 and Time.time 0.45, PingPong gives 0.15, so t is 0.5 and
			// the colour sits halfway between colorStart and colorEnd.
			float t = Mathf.PingPong(Time.time, duration) / duration;
			placeHolderText.color = Color.Lerp(colorStart, colorEnd, t);
			
		}
	}

	public override void Exit()
	{
		base.Exit();
	}
}
