/*
 * Idles a player. Enter refreshes the health bar, directional arrows, tutorial events, tile range
 * visibility and the fog around the player. Each Execute counts a frame counter down from
 * MAX_VALUE and plays a random body-swing or breathing animation at a random count. It also shows
 * the arrows when the player can act and resets combat when too few steps remain to pay for it.
 * Execute skips the arrow and combat checks while the AM manager's isInteracting is true, which
 * PlayerStateInteracting sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Framework.StateMachine;

/// <summary>
/// Player state idle.
/// </summary>
public class PlayerStateIdle : State {
	/// <summary>
	/// The start position.
	/// </summary>
	private Vector2 startPos;
	/// <summary>
	/// The end position.
	/// </summary>
	private Vector2 endPos;
	/// <summary>
	/// The _instance.
	/// </summary>
	private PlayerStateMachine _instance;
	/// <summary>
	/// The counter.
	/// </summary>
	private int counter;
	/// <summary>
	/// The layer1 objs.
	/// </summary>
	private List<GameObject> Layer1Objs = new List<GameObject>();

	/// <summary>
	/// The random number.
	/// </summary>
	private int randomNumber;

	/// <summary>
	/// The M a x_ VALUE.
	/// </summary>
	private int MAX_VALUE = 1000;


	/// <summary>
	/// Execute this instance.
	/// </summary>
	public override void Execute() {
		if (_instance.IsPlayerActive()) {
			_instance.getTileRangeObject().SetActive(true);
		}

		// When it drops below zero the counter wraps back to MAX_VALUE, so the cycle runs 1000 to
		// 0 and then repeats.
		counter--;
		if (counter < 0) {
			counter = MAX_VALUE;
		}

		if (counter == MAX_VALUE / 2) {
			// The integer Range excludes its upper bound, so randomNumber is 0 to 498, always
			// below the 500 at which it is picked.
			randomNumber = UnityEngine.Random.Range(0, MAX_VALUE / 2 - 1);
		}

		// Example: randomNumber 120 fires 880 Execute calls after Enter. During damage animation
		// nothing plays and the counter is not reset, so it wraps at -1 instead.
		if (counter == randomNumber) {
			if ((float)FloorHazardManager.Instance().damageAnimFlow <= 0.0f) {
				// The parity of the counter picks between the two animations.
				if (counter % 2 == 0) {
					_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.BODYSWING);
				}else {
					_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.BREATHING);
				}
				counter = MAX_VALUE;
			}
		}

		// The early return skips both the arrow display and the combat reset below.
		if (_instance._amManagerInstance.isInteracting == true) {
			return;
		}

		if (  _instance.bIsActive 
			&& !_instance._amManagerInstance._diplomacyStart 
			&& !_instance._amManagerInstance._scienceStart 
			&& _instance.HasActionPoints()
			&& !PlayerManager.Instance().isAttackAnimRunning()) {
			_instance._amManagerInstance.enableDirectionalArrowObj(true);
		}



		// Example: max 10 steps, 8 used, COST_FOR_COMBAT 3 gives 2 < 3, so all combat is reset.
		// Unlike the check in Enter, this one also needs bIsInCombat.
		if (_instance.bIsActive && _instance.bIsInCombat && _instance.bIsInEnemyRange && _instance.GetMaxStepCount() - _instance.GetPlayerStepCount() < PlayerManager.Instance().COST_FOR_COMBAT) {
			_instance._amManagerInstance.amsm.resetAllCombat(true);
		}

	}

	/// <summary>
	/// Enter this instance.
	/// </summary>
	public override void Enter() {

		base.Enter();

		_instance = GetMachine<PlayerStateMachine>();
		_instance._playerState = Const.CHARACTER_STATE.IDLE;

		if ((float)FloorHazardManager.Instance().damageAnimFlow <= 0.0f) {
			_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.IDLE);
		}

		counter = MAX_VALUE;
		_instance.UpdateHealthBar();

		_instance._amManagerInstance.checkForDirectionalArrows(_instance);

		if (_instance.IsPlayerActive()) {
			ExitTheGame.Instance().isBackButtonEnable = true;
			if (MainDriver.Instance()._tutManager != null) {
				// AMINTRO fires each time an active player enters idle until the AMINTRODONE flag
				// reads true.
				if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData("AMINTRODONE")) {
					MainDriver.Instance()._tutManager.FireEvent("AMINTRO");
					STGameManager.Instance().TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME.MISSION1_TUT_2);
				}
				if(!MainDriver.Instance().IsAwayMissionTutorialCompleted()) {

                    MainDriver.Instance()._tutManager.FireEvent("PLAYERACTIVE");
				}
			}
			_instance.getTileRangeObject().SetActive(true);
			AwayMissionPlayerInfoHud.Instance().ActivateCurrentPlayerSelection(true, _instance.playerIndex);
		} else {
			_instance.getTileRangeObject().SetActive(false);
		}


		if (_instance.bIsActive && _instance.bIsInEnemyRange && _instance.GetMaxStepCount() - _instance.GetPlayerStepCount() < PlayerManager.Instance().COST_FOR_COMBAT) {
			_instance._amManagerInstance.amsm.resetAllCombat(true);
		}

		// Same transparency pass as at beam-in, over the current sight range.
		Layer1Objs = _instance._amManagerInstance.GetLayer1GameObject(_instance.playerCurrentTile, _instance.playerSightRange);
		for (int i = 0; i < Layer1Objs.Count; i++) {
			Color c = Layer1Objs[i].GetComponent<SpriteRenderer>().color;
			c.a = Const.COLOR_VALUE_TRANSPARENT;
			Layer1Objs[i].GetComponent<SpriteRenderer>().color = c;
		}
		_instance.UpdateFogOfWar();

	}

	/// <summary>
	/// Exit this instance.
	/// </summary>
	public override void Exit() {
		base.Exit();

		counter = 0;

	}
}
