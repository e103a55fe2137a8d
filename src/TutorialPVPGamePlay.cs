/*
 * Drives the guided first PvP fleet battle as a state that reacts to TutorialManager events and
 * polls the battle in Execute. The first ShipActive call hides the side panel and skip button,
 * pauses the turn timer and shows the intro. After that, each Next tap increments
 * instructionCounter and runs the matching entry of instructionEventDict. MoveOnGrid enables only
 * the NE direction, ShipMoveFinished points at a short-range enemy, and ShootEnemy rewinds the
 * counter so the next tap lands on the closing entry. Execute shows messages when one and then
 * zero opponents remain. The static TutorialStateMachine.tutorialAttackAgent flag is raised and
 * lowered along the way, and LoadSystem leaves the state for TutorialIdle.
 */
using Framework.StateMachine;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;

public class TutorialPVPGamePlay : State {
	/// <summary>
	/// Holds only "NE", which matches the single direction MoveOnGrid enables.
	/// </summary>
	private string[] directionalButtonCodeArray = new string[] {"NE"};

	TutorialStateMachine instance;

	FBShipStateMachine currentShip;
	GameObject sideButtonPanel;

	bool pvpGameStarted;
	bool hasPlayerCompletedMovementTutorial;
	bool isPlayerSwitchCompleted;
	bool hasPlayerKilledEnemy;
	bool isOneDown;

	Button abortPVPbtn;

	/// <summary>
	/// Starts at 0 and is incremented by each Next tap before lookup, so the first tap runs entry
	/// 1; ShootEnemy overwrites it to jump ahead.
	/// </summary>
	int instructionCounter;
	Dictionary<int, Action<int>> instructionEventDict;

	int dbcArrayIndex;
	RectTransform rect;

	public override void Enter(){
		base.Enter ();
		instance = GetMachine<TutorialStateMachine>();
		STGameManager.Instance ().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.AWAY_MISSION.ToString(), "TutorialPVPGamePlay", 3, false);

		// Each subscription here is removed in Exit, in the same set of six.
		TutorialManager.shipActive += ShipActive;
		TutorialManager.shipMoveFinished += ShipMoveFinished;
		TutorialManager.shootEnemyPvP += ShootEnemy;
		TutorialManager.moveOnGrid += MoveOnGrid;
		TutorialManager.officerAbilityUsed += OfficerAbilityUsed;
		TutorialManager.loadSystem += LoadSystem;
		instance.InitializeDirectionalArrowDict(true);
		InitializeInstructionEventDictionary();
		instructionCounter = 0;
		// Starts at -1 so the first GetNextIndexForDirecitionalButton call returns 0.
		dbcArrayIndex = -1;
		pvpGameStarted = false;
		hasPlayerCompletedMovementTutorial = false;
		isPlayerSwitchCompleted = false;
		hasPlayerKilledEnemy = false;
		isOneDown = false;

		instance.CreateTutorialSpeechBubble (Hud.Instance ().transform);
		instance.TutorialHandTapGesture.transform.SetParent (Hud.Instance ().transform, false);

		rect = instance.TutorialHandTapGesture.GetComponent<RectTransform>();
		abortPVPbtn = Hud.Instance().go_SideButtonPanel.transform.Find ("Abort Button").GetComponent<Button>();
	}

	public override void Execute(){
		// The all-down check comes first, so once the count reaches 0 the one-down branch is
		// skipped; each message is shown at most once because of its flag.
		if (FBShipManager.Instance().attackedEnemyGO != null) {
			if (FBGameplayHandler.Instance ()._opponentCount <= 0 && !hasPlayerKilledEnemy) {
				hasPlayerKilledEnemy = true;
				STGameManager.Instance ().TriggerTutorialEventOtherThanKongregate (STAnalytics.EVENT_NAME.FLEETBATLLES_TUT_14);
				ShowInstruction (LocalizationManager.Instance.GetText ("PVP_TUTORIAL_GAMEPLAY1"), true, true);
				instance.TutorialPanel.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
				instance.TutorialPanel.SetActive (true);
				
				FBUIManager.Instance ()._officerAbilityIconsViewport.SetActive (true);
				// ShowInstruction has just reset the Next listeners to the counter handler, so
				// this sound-and-completion listener is added alongside it.
				instance.TutorialNextButton.onClick.AddListener (() => {
					SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false);
					STGameManager.Instance ().TriggerTutorialEventOtherThanKongregate (STAnalytics.EVENT_NAME.FLEETBATLLES_TUT_COMPLETE);
				});
			} else if (FBGameplayHandler.Instance ()._opponentCount == 1 && !isOneDown) {
				ShowInstruction (LocalizationManager.Instance.GetText ("PVP_TUTORIAL_GAMEPLAY2"), false);
				TutorialStateMachine.tutorialAttackAgent = true;
				isOneDown = true;
			}
		}

	}
	
	public override void Exit(){
		TutorialManager.shipActive -= ShipActive;
		TutorialManager.shipMoveFinished -= ShipMoveFinished;
		TutorialManager.shootEnemyPvP -= ShootEnemy;
		TutorialManager.moveOnGrid -= MoveOnGrid;
		TutorialManager.officerAbilityUsed -= OfficerAbilityUsed;
		TutorialManager.loadSystem -= LoadSystem;

		base.Exit();
	}

	void ShipActive(int i){

		// Acts only while a current ship exists; currentShip and sideButtonPanel are cached here
		// and used by the other handlers and GetUIElementToActivateOrDeactivate.
		if (FBGameplayHandler.Instance ()._currentPlayerGo != null) {

			currentShip = FBGameplayHandler.Instance()._currentPlayerGo.GetComponent<FBShipStateMachine> ();
			sideButtonPanel = Hud.Instance().go_SideButtonPanel.gameObject;

			if (!pvpGameStarted) {
				pvpGameStarted = true;
				instance.ActivateOrDeactivateAMUIElements (GetUIElementToActivateOrDeactivate ("TUT_PVP_START"), false);
				instance.ActivateOrDeactivateAllDirectionalButtons (false);
				PausePlayerTimer ();
				STGameManager.Instance ().TriggerTutorialEventOtherThanKongregate (STAnalytics.EVENT_NAME.FLEETBATLLES_TUT_7);

				ShowInstruction (LocalizationManager.Instance.GetText ("PVP_TUTORIAL_GAMEPLAY3"));
				currentShip.HighlightPlayerAPBarForTutorial (true);
				FBUIManager.Instance ()._officerAbilityIconsViewport.SetActive (false);

			} else {

				// Runs once, on the first player turn after the intro; enemy turns only clear
				// tutorialAttackAgent.
				if (!isPlayerSwitchCompleted) {
					if (currentShip._type == FBShipStateMachine.PlayerType.PLAYER) {
						TutorialStateMachine.tutorialAttackAgent = true;
						isPlayerSwitchCompleted = true;
						PausePlayerTimer ();
						STGameManager.Instance ().TriggerTutorialEventOtherThanKongregate (STAnalytics.EVENT_NAME.FLEETBATLLES_TUT_12);
						ShowInstruction (LocalizationManager.Instance.GetText ("PVP_TUTORIAL_GAMEPLAY4"), false);

						instance.TutorialHandTapGesture.transform.SetParent (FBUIManager.Instance ()._officerAbilityIconsViewport.transform, false);
						instance.TutorialPanel.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (175, 0);
						instance.TutorialPanel.SetActive (true);
						rect.localPosition = new Vector3 (170, 5, 0);
						FBUIManager.Instance ()._officerAbilityIconsViewport.SetActive (true);

						ShowOrHideHandGesture (true);

						// Passes each long-range enemy's whole _shieldPoints to reduceShield,
						// before the hand points at the officer ability icons.
						for (int j = 0; j < currentShip.inLR_Enemies.Count; j++) {
							currentShip.inLR_Enemies [j].GetComponent<FBShipStateMachine> ().reduceShield (currentShip.inLR_Enemies [j].GetComponent<FBShipStateMachine> ()._shieldPoints);
						}

					} else {
						TutorialStateMachine.tutorialAttackAgent = false;
					}
				}
			}
		}

	}

	void ShipMoveFinished(int i){
		if (currentShip != null) {
			
			// Once the first move is handled, later moves are ignored.
			if (hasPlayerCompletedMovementTutorial)
				return;

			// Only the ship at index 0 leads to the short-range pointer; ShowHandGesture then
			// reads inSR_Enemies[0], which must exist.
			if (currentShip.index == 0){
				TutorialStateMachine.tutorialAttackAgent = false;
				hasPlayerCompletedMovementTutorial = true;
				instance.ActivateOrDeactivateAllDirectionalButtons (false);
				PausePlayerTimer();
				STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEETBATLLES_TUT_11);
				ShowInstruction(LocalizationManager.Instance.GetText("PVP_TUTORIAL_GAMEPLAY5"), false); 
				ShowHandGesture("SHORT_RANGE_ENEMY");
			}
		}  else {
			HideInstruction ();
		}
	}


	void ShootEnemy(int i){
		if (currentShip != null) {
			// Reads attackedEnemyGO, so it must already be set when this event is raised.
			FBShipStateMachine tempStateMachine = FBShipManager.Instance().attackedEnemyGO.GetComponent<FBShipStateMachine>();
			if (currentShip.index == 0) {
				if (currentShip.inSR_Enemies.Contains (tempStateMachine.gameObject)) {
					// Example: index 0 hits an enemy in either list, counter becomes 2 and the
					// next Next tap runs entry 3; index 1 hitting a long-range enemy sets 3, so
					// the tap runs entry 4.
					instructionCounter = 2;
				}

				if (currentShip.inLR_Enemies.Contains (tempStateMachine.gameObject)) {
					instructionCounter = 2;
				}
			}

			if (currentShip.index == 1) {
				if (currentShip.inLR_Enemies.Contains (tempStateMachine.gameObject)) {
					instructionCounter = 3;
				}
			}
		}
		HideInstruction ();
		ShowOrHideHandGesture (false);
		MakeAllEnemyShipsAttackable (true);
	}

	void MoveOnGrid(int i){
		// Logs the movement-funnel event with the current level only until the first move is done.
		if (hasPlayerCompletedMovementTutorial)
						return;

		//Logging events for implementing funnel 
		Dictionary<string, object > data_1 = new Dictionary<string, object > ();
		data_1 .Add ("Current_level", Hud.Instance()._currentLevel);
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.FLEET_TUT_10, data_1, false );
		STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEETBATLLES_TUT_10);

		ShowInstruction(LocalizationManager.Instance.GetText("PVP_TUTORIAL_GAMEPLAY6"), false);
		// Only NE is enabled and the hand is moved onto the direction panel to point at it.
		instance.ActivateOnlyOneDirectionalButton ("NE");
		TutorialStateMachine.tutorialAttackAgent = true;
		instance.TutorialHandTapGesture.transform.SetParent (FleetBattleHudUI.Instance ().moveDirectionPanel.transform, false);
		ShowOrHideHandGesture (true);
	}

	void OfficerAbilityUsed(int i){
		TutorialStateMachine.tutorialAttackAgent = false;
		STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEETBATLLES_TUT_13);
		ShowInstruction(LocalizationManager.Instance.GetText("PVP_TUTORIAL_GAMEPLAY7"), false);
		// ShowHandGesture shows the hand again itself; it also moves the hand to the first
		// long-range enemy.
		ShowOrHideHandGesture (true);
		ShowHandGesture("LONG_RANGE_ENEMY");
	}

	void LoadSystem(int i){
		instance.ChangeState<TutorialIdle>();
	}

	/// <summary>
	/// With the one-element array, the first call moves -1 to 0 and returns 0, and every later call
	/// returns 0 without changing the index.
	/// </summary>
	int GetNextIndexForDirecitionalButton(){
		if (dbcArrayIndex >= (directionalButtonCodeArray.Length - 1)){
			return 0;
		}
		dbcArrayIndex++;
		return dbcArrayIndex;
	}

	void InitializeInstructionEventDictionary(){
		instructionEventDict = new Dictionary<int, Action<int>>();
		// Entries 1 and 2 run on consecutive Next taps; entries 3 and 4 are reached after
		// ShootEnemy sets the counter to 2 or 3.
		instructionEventDict.Add(1, (a) => {
			STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEETBATLLES_TUT_8);
			ShowInstruction(LocalizationManager.Instance.GetText("PVP_TUTORIAL_GAMEPLAY8"));
			currentShip.HighlightPlayerAPBarForTutorial (false);
		});
		instructionEventDict.Add (2, (a) => {
			STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.FLEETBATLLES_TUT_9);
			ShowInstruction(LocalizationManager.Instance.GetText("PVP_TUTORIAL_GAMEPLAY9"), false);
			ShowHandGesture("LONG_RANGE_ENEMY");
			currentShip.HighlightPlayerAPBarForTutorial (true);
		});
		// Restores the player's controls and the turn timer and saves PVPCOMPLETED, ending the
		// guided part.
		instructionEventDict.Add (3, (a) => {
			abortPVPbtn.interactable = true;
			TutorialSessionSavedData.Instance().SaveTutorialData("PVPCOMPLETED", true);
			ResumePlayerTimer();

			HideInstruction();
			instance.ActivateOrDeactivateAllDirectionalButtons(true);
			instance.ActivateOrDeactivateAMUIElements (GetUIElementToActivateOrDeactivate ("TUT_PVP_END"), true);
			instance.ShowAllButton (true);
		});
		// Same restoration as entry 3 without resuming the timer, plus the final completion event.
		instructionEventDict.Add (4, (a) => {
			HideInstruction();
			instance.ActivateOrDeactivateAllDirectionalButtons (true);
			instance.ActivateOrDeactivateAMUIElements (GetUIElementToActivateOrDeactivate ("TUT_PVP_END"), true);
			instance.ShowAllButton (true);

			TutorialSessionSavedData.Instance().SaveTutorialData("PVPCOMPLETED", true);

			STGameManager.Instance ().TriggerTutorialEventForKongregate(STGameManager.TUTORIAL_TYPE.AWAY_MISSION.ToString(), "PvP tutorial completed", 4, true);
		});
	}

	void OnInstructionNextButtonClick(int index){
		// Counter values with no entry, such as 5 and above, do nothing.
		if (instructionEventDict.ContainsKey (index)) {
			instructionEventDict [index].Invoke (index);
		}
	}

	static UnityEngine.Events.UnityAction dnt;
	void ShowInstruction(string instruction, bool withNextButton = true, bool withraycast = false){
		if (!instance.TutorialPanel.activeInHierarchy) {
			instance.TutorialPanel.SetActive (true);
		}
		instance.TutorialText.text = instruction;
		if (withNextButton) {
			instance.TutorialNextButton.gameObject.SetActive (true);
			// Clearing the listeners first keeps one counter increment per tap no matter how often
			// ShowInstruction runs.
			instance.TutorialNextButton.onClick.RemoveAllListeners ();
			instance.TutorialNextButton.onClick.AddListener (() => {
				instructionCounter++;
				SoundManager.Instance().playSound (SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false);
				OnInstructionNextButtonClick (instructionCounter);
			});
		} else {
			instance.TutorialNextButton.gameObject.SetActive (false);
		}
		// Nothing in this class sets raycastTarget back to false.
		if (withraycast)
			instance.TutorialPanel.GetComponent<Image>().raycastTarget = true;
	}

	void HideInstruction(){
		instance.TutorialPanel.SetActive (false);
	}

	void ShowHandGesture(string target){
		// Unknown targets only show the hand where it already is.
		switch(target){
			case "SHORT_RANGE_ENEMY":
			instance.TutorialHandTapGesture.transform.position = GetInrangeEnemy(FBShipStateMachine.InRangeType.SHORT_RANGE).transform.position;
			break;
			case "LONG_RANGE_ENEMY":
			// Reparenting before positioning lets the world position taken from the enemy apply
			// under the direction panel.
			instance.TutorialHandTapGesture.transform.SetParent (FleetBattleHudUI.Instance ().moveDirectionPanel.transform, false);
			ShowOrHideHandGesture(true);
			instance.TutorialHandTapGesture.transform.position = GetInrangeEnemy (FBShipStateMachine.InRangeType.LONG_RANGE).transform.position;
			break;
		}
		ShowOrHideHandGesture (true);
	}

	/// <summary>
	/// Always takes the first entry of the chosen list, so that list must not be empty.
	/// </summary>
	GameObject GetInrangeEnemy(FBShipStateMachine.InRangeType inrangeType){
		if (inrangeType == FBShipStateMachine.InRangeType.SHORT_RANGE){
			return currentShip.inSR_Enemies [0].gameObject;
		} else {
			return currentShip.inLR_Enemies [0].gameObject;
		}
	}
	 
	void ShowOrHideHandGesture(bool active){
		instance.TutorialHandTapGesture.SetActive (active);
	}

	void PausePlayerTimer(){
		FBGameplayHandler.Instance ()._turnTimer.Pause ();
	}

	void ResumePlayerTimer(){
		FBGameplayHandler.Instance ()._turnTimer.Resume ();
	}

	/// <summary>
	/// Both known keys return the side panel and skip-turn button; any other key returns null.
	/// sideButtonPanel is null until ShipActive has run.
	/// </summary>
	GameObject[] GetUIElementToActivateOrDeactivate(string eventName){
		GameObject[] toReturn = null;
		switch (eventName) {
		case "TUT_PVP_START":
			toReturn = new GameObject[] { sideButtonPanel, FBMapManager.Instance().skipTurnBtn.gameObject};
			break;
		case "TUT_PVP_END":
			toReturn = new GameObject[] { sideButtonPanel, FBMapManager.Instance().skipTurnBtn.gameObject};
			break;
		}
		return toReturn;
	}

	/// <summary>
	/// Walks only the long-range list and toggles the Collider2D of ships whose range type is short
	/// or long range.
	/// </summary>
	void MakeAllEnemyShipsAttackable(bool isAttackable){
		for (int i = 0; i < currentShip.inLR_Enemies.Count; i++) {
			if (currentShip.inLR_Enemies [i].GetComponent<FBShipStateMachine> ().GetRangeType () == FBShipStateMachine.InRangeType.SHORT_RANGE || currentShip.inLR_Enemies [i].GetComponent<FBShipStateMachine> ().GetRangeType () == FBShipStateMachine.InRangeType.LONG_RANGE) {
				currentShip.inLR_Enemies [i].GetComponent<Collider2D> ().enabled = isAttackable;
			}
		}
	}
}
