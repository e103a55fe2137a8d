/*
 * Runs the fleet-setup tutorial step in which the player swaps their flagship. Enter locks the
 * quest and achievement buttons, builds a two-entry instruction table on the shared machine and
 * runs entry 1. It also caches the ship-option buttons, picks a platform to point at and
 * subscribes to TutorialManager events. Entry 1 shows the swap prompt with a Next button and a
 * 5-second auto-advance; entry 2 locks the other platforms and points the hand at the chosen one.
 * OnShipOptionEnabled then leaves only the flagship button usable, and OnFlagShipSwapped restores
 * every control and moves to TutorialEndState. Exit marks the FleetSetup scene finished and
 * removes the handlers.
 */
using Framework.StateMachine;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class TutorialFleetShipSwap : State{

	TutorialStateMachine instance;
	GameObject flagShipButton;
	Button scrapButton;
	Button hangerButton;
	Button upgradeButton;
	Button officerButton;

	public TutorialFleetShipSwap(){
		
	}
	public override void Enter(){
		instance = GetMachine<TutorialStateMachine> ();
		base.Enter ();
		// Drops any Invoke still pending on the machine, so an instruction scheduled by an earlier
		// step cannot fire inside this one.
		instance.CancelInvoke ();

		Hud.Instance ().go_QuestButton.GetComponent<Button> ().interactable = false;
		Hud.Instance ().go_AchievementsButton.GetComponent<Button> ().interactable = false;

		// The table below is keyed 1 and 2, so the shared index starts at 1 to run the first
		// entry.
		instance._iFleetIntroEventIndex = 1;
		instance.CreateTutorialSpeechBubble (Hud.Instance ().transform);

		InitializeInstructionEventDictionary ();
		instance.FleetIntroEventDict [instance._iFleetIntroEventIndex].Invoke (instance._iFleetIntroEventIndex);

		flagShipButton = Hud.Instance ().shipOptionpanel.transform.Find ("FlagShipButton").gameObject;
		scrapButton = Hud.Instance ().shipOptionpanel.transform.Find ("ScrapShipButton").GetComponent<Button> ();
		hangerButton = Hud.Instance ().shipOptionpanel.transform.Find ("InventoryButton").GetComponent<Button> ();
		upgradeButton = Hud.Instance ().shipOptionpanel.transform.Find ("UpgradeButton").GetComponent<Button> ();
		officerButton = Hud.Instance().go_SideButtonPanel.officerButtonObject.GetComponent<Button>();		

		// Keeps a platform chosen earlier; otherwise takes the first non-empty platform, starting
		// at index 1 so platform 0 is never the target.
		if(instance.platformToClick == null){
			for (int i = 1; i < SpaceStation.Instance().allPlatformArray.Length; i++) {
				if (!SpaceStation.Instance ().allPlatformArray [i].isEmpty) {
					instance.platformToClick = SpaceStation.Instance ().allPlatformArray [i].gameObject;
					break;
				}
			}
		}

		instance.ShowAllButton (false);


		// These handlers are removed in Exit; entering again without an Exit would attach them
		// twice.
		TutorialManager.flagshipSwaped += OnFlagShipSwapped;
		TutorialManager.enabledShipOption += OnShipOptionEnabled;
		TutorialManager.officerAssigned += OnOfficerAssigned;
	}
	public override void Execute(){}
	
	public override void Exit(){
		base.Exit();

		// Records that the FleetSetup tutorial is done in the machine's per-scene completion map.
		instance.tutorialFinishState[Const.SCENE.FleetSetup.ToString()] = true;

		TutorialManager.flagshipSwaped -= OnFlagShipSwapped;
		TutorialManager.enabledShipOption -= OnShipOptionEnabled;
		TutorialManager.officerAssigned -= OnOfficerAssigned;
	}

	void InitializeInstructionEventDictionary(){
		instance.FleetIntroEventDict = new Dictionary<int, Action<int>>();
		// Advances the shared index before scheduling, so the next instruction refers to entry 2;
		// a Next tap cancels the pending 5-second call and advances at once.
		instance.FleetIntroEventDict.Add(1, (a) =>{
			instance._iFleetIntroEventIndex++;
			instance.TutorialText.text = LocalizationManager.Instance.GetText("LETS_SWAP_FLAGSHIP");
			instance.TutorialPanel.SetActive (true);
			instance.Invoke("NextFleetintroEventInstruction", 5);
			instance.TutorialNextButton.gameObject.SetActive(true);
			instance.TutorialNextButton.onClick.RemoveAllListeners();
			instance.TutorialNextButton.onClick.AddListener(()=>{
				instance.CancelInvoke("NextFleetintroEventInstruction");
				instance.NextFleetintroEventInstruction();
			});
		});
		instance.FleetIntroEventDict.Add(2, (a) =>{
			instance._iFleetIntroEventIndex++;
			instance.TutorialPanel.SetActive (false);
			for (int i = 0; i < SpaceStation.Instance().allPlatformArray.Length; i++) {
				// Platform 0 and every empty platform are made non-interactable; for example, with
				// platforms 0..3 and only 2 occupied, 0, 1 and 3 are locked. The lookup depends on
				// children being named "PlatformHolder/Platform" plus the index.
				if (SpaceStation.Instance ().allPlatformArray [i].isEmpty || i == 0) {
					SpaceStation.Instance ().transform.Find ("PlatformHolder/Platform" + i).GetComponent<Button> ().interactable = false;
				}
			}
			instance.TutorialHandTapGesture.transform.SetParent(instance.platformToClick.transform, false);
			instance.TutorialHandTapGesture.GetComponent<RectTransform>().sizeDelta = new Vector2(220, 220);
			instance.TutorialHandTapGesture.SetActive(true);
		});
	}

	/// <summary>
	/// Reports completion, unlocks all platforms and switches to the end state; the cached button
	/// fields stay valid after Exit, so they can still be re-enabled afterwards.
	/// </summary>
	private void OnFlagShipSwapped(int obj){

		STGameManager.Instance().TriggerTutorialEventForKongregate( STAnalytics.EVENT_NAME.FLEET_TUT_COMPLETE.ToString(), "Tap on screen to dismiss last message", 0, true );
		for (int i = 0; i < SpaceStation.Instance().allPlatformArray.Length; i++) {
			SpaceStation.Instance ().transform.Find ("PlatformHolder/Platform" + i).GetComponent<Button> ().interactable = true;
		}
		instance.ChangeState <TutorialEndState>();
		scrapButton.interactable = true;
		hangerButton.interactable = true;
		upgradeButton.interactable = true;
		officerButton.interactable = true;
	}

	/// <summary>
	/// Locks scrap, hangar, upgrade and officer so the only choice left is the flagship button.
	/// </summary>
	private void OnShipOptionEnabled(int i){
		scrapButton.interactable = false;
		hangerButton.interactable = false;
		upgradeButton.interactable = false;
		officerButton.interactable = false;
		instance.TutorialPanel.SetActive (false);
		instance.TutorialHandTapGesture.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 200);
		instance.TutorialHandTapGesture.transform.SetParent(flagShipButton.transform, false);
		// A negative x scale mirrors the hand, and the -138 offset places it beside the flagship
		// button rather than on top of it.
		instance.TutorialHandTapGesture.transform.localScale = new Vector2(-1, 1);
		instance.TutorialHandTapGesture.GetComponent<RectTransform>().anchoredPosition = new Vector2(-138, 0);
		instance.TutorialHandTapGesture.SetActive(true);
		flagShipButton.GetComponent<Button>().interactable = true;
	}

	private void OnOfficerAssigned(int i){
	}
}
