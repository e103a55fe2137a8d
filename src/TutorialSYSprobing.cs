/*
 * Tutorial state for probing a system, driven by polling in Execute, where each step fires once
 * behind its own flag. Enter shows a speech bubble, and its Continue button swaps in the first
 * probing instruction. Once the machine's TutorialPanel is null, a tapping hand is put on the HUD
 * probe button, and dragging a probe swaps it for a text popup. Confirming the probe popup shows a
 * new bubble under the fleet battle UI. Choosing at least one away-mission officer moves the hand
 * to the engage button with a third popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Framework.StateMachine;


//This state is for tutorial's probing experience
public class TutorialSYSprobing : State
{
	TutorialStateMachine instance;
	GameObject textGO;
	GameObject textOnly;
	GameObject handGO;
	GameObject handGesture;
	Text speedUpText;
	Text speedUpTextTitle;
	Button continueButton;
	Button inventoryBtn;
	Button handGesturesBtn;
	Button probebtn;

	/// <summary>
	/// Step flags set in order by Execute. Nothing in this class clears them, so each branch runs
	/// at most once per instance.
	/// </summary>
	bool isProbeHighlighted = false;
	bool isProbeGenerated = false;
	bool isSystemProbed = false;
	bool isEngaged = false;
	Animator handAnimator;
	public override void Enter()
	{
		instance = this.GetMachine<TutorialStateMachine>();
		base.Enter ();
		// Prefabs only; Execute instantiates copies of them when each step begins.
		textGO = ResourceDatabase.Instance ().GetPrefab ("TutorialStepTwo");
		handGO = ResourceDatabase.Instance ().GetPrefab ("HandGestures");
		handAnimator = handGO.GetComponent<Animator> ();

		instance.CreateTutorialSpeechBubble (Hud.Instance().transform);
		speedUpText = instance.TutorialPanel.transform.Find ("PopUpBG/Speech/Title").GetComponent<Text> ();
		continueButton = instance.TutorialPanel.transform.Find ("PopUpBG/Speech/Continue").GetComponent<Button> ();
		speedUpText.text = LocalizationManager.Instance.GetText ("TUTORIAL_SYS_PROBING_SPEED_UP4");
		instance.getPlayerNameGO = instance.TutorialPanel;

		probebtn = Hud.Instance ().probeButtonObject.GetComponent<Button> ();

		// Hides the Image child of Continue while keeping the button usable.
		continueButton.transform.Find ("Image").GetComponent<Image> ().enabled = false;
		continueButton.onClick.RemoveAllListeners ();
		continueButton.onClick.AddListener (() => {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false);
			ShowInstruction (LocalizationManager.Instance.GetText ("TUTORIAL_SYS_PROBING1"));
			continueButton.gameObject.SetActive (false);
		});
	}
		
	public override void Execute()
	{
	
		// Waits until the machine's TutorialPanel reference is null before highlighting the probe
		// button.
		if(instance.TutorialPanel == null && !isProbeHighlighted) {
			handGesture = Object.Instantiate (handGO);
			handGesture.transform.SetParent (probebtn.transform, false);
			handAnimator = handGesture.GetComponent<Animator> ();
			handAnimator.Play ("TapHold");
			// Subtracts 0.5 from x and y scale, so a prefab at scale 1 ends at 0.5.
			handGesture.transform.localScale -= new Vector3(.5f, .5f, 0);
			isProbeHighlighted = true;

		}

		// A non-null dragged object in HudProbeDragManager means the player has started dragging a
		// probe.
		if (isProbeHighlighted && HudProbeDragManager.Instance().draggedObject != null && !isProbeGenerated) {
			handGesture.SetActive (false);
			textOnly = Object.Instantiate (textGO);
			// With the MainDriver device flag set, the popup is shifted 157 units right.
			if(MainDriver.Instance()._bdeviceIsIphoneX) {
				textOnly.GetComponent<RectTransform>().anchoredPosition = new Vector2(157f, 0);
			}
			textOnly.transform.SetParent (Hud.Instance().gameObject.transform);
			speedUpTextTitle = textOnly.transform.Find ("PopUpBG/Speech/Title").GetComponent<Text> ();
			speedUpTextTitle.text = LocalizationManager.Instance.GetText ("TUTORIAL_SYS_PROBING_SPEED_UP1");
			isProbeGenerated = true;
		}

		// Runs once the probe popup's OK flag is set in PSectorManager. It replaces the drag popup
		// with a bubble whose Continue shows the second instruction.
		if (PSectorManager.Instance().isProbePoupOkClicked && !isSystemProbed) {
			textOnly.SetActive (false);
			instance.CreateTutorialSpeechBubble (Hud.Instance().transform);
			if(MainDriver.Instance()._bdeviceIsIphoneX) {
				instance.TutorialPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(157f, 0);
			}
			instance.TutorialPanel.transform.SetParent (FleetBattleUIManager.Instance().gameObject.transform);
			speedUpText = instance.TutorialPanel.transform.Find ("PopUpBG/Speech/Title").GetComponent<Text> ();
			speedUpText.text = LocalizationManager.Instance.GetText ("TUTORIAL_SYS_PROBING_SPEED_UP2");
			continueButton = instance.TutorialPanel.transform.Find ("PopUpBG/Speech/Continue").GetComponent<Button> ();
			continueButton.onClick.RemoveAllListeners ();
			continueButton.onClick.AddListener (() => {
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false);
				ShowInstruction (LocalizationManager.Instance.GetText ("TUTORIAL_SYS_PROBING2"));
				continueButton.gameObject.SetActive (false);
			});
			isSystemProbed = true;
		}

		// Reuses the hand created in the first step, moving it onto the engage button once the
		// away-mission panel is open with at least one officer selected.
		if (PSectorManager.Instance().AwayMissionSelectionPanel.activeInHierarchy && AwayMissionInfoManager.Instance().selectedOfficersCount > 0 && !isEngaged) {
			handGesture.SetActive (true);
			handGesture.transform.SetParent (AwayMissionInfoManager.Instance().engageButton.transform, false);
			textOnly = Object.Instantiate (textGO);
			if(MainDriver.Instance()._bdeviceIsIphoneX) {
				textOnly.GetComponent<RectTransform>().anchoredPosition = new Vector2(157f, 0);
			}
			textOnly.transform.SetParent (Hud.Instance().gameObject.transform);
			speedUpTextTitle = textOnly.transform.Find ("PopUpBG/Speech/Title").GetComponent<Text> ();
			speedUpTextTitle.text = LocalizationManager.Instance.GetText ("TUTORIAL_SYS_PROBING_SPEED_UP3");
			isEngaged = true;
		}


}

	public override void Exit()
	{
		base.Exit();
	}

	#region Private Functions
	/// <summary>
	/// Passes an empty options array and a callback that does nothing, so the instruction only
	/// shows text.
	/// </summary>
	private void ShowInstruction(string instruction, bool withNextButton = false)
	{
		instance.ShowInstruction(instruction, OnInstructionNextButtonClick, new string[0], withNextButton);
	}

	//NextButtonClickCallback
	private void OnInstructionNextButtonClick(int i)
	{

	}

	#endregion
}
