/*
 * Beams an officer in: Enter starts the beam sound, animation and timer, makes the layer-1 fog
 * sprites within sight range transparent, updates fog of war and loads the officer's saved health.
 * Execute polls the timer and, once it completes, swaps those same sprites to a fixed fog sprite
 * and moves to PlayerStateIdle. Meanwhile it keeps the beam effect drawn just above the officer's
 * head. Exit re-shows the directional arrow and enables the directional buttons only for the
 * currently controlled player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Framework.StateMachine;

/// <summary>
/// Player state beam in.
/// </summary>
public class PlayerStateBeamIn : State {
	/// <summary>
	/// The _instance.
	/// </summary>
	private PlayerStateMachine _instance;
	/// <summary>
	/// The timer.
	/// </summary>
	private Timer timer;
	/// <summary>
	/// The layer1 objs.
	/// </summary>
	private List<GameObject> Layer1Objs = new List<GameObject>();

	/// <summary>
	/// The officer head sprite renderer.
	/// </summary>
	private SpriteRenderer officerHeadSpriteRenderer;

	/// <summary>
	/// Enter this instance.
	/// </summary>
	public override void Enter() {

		base.Enter();

		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_BEAMOUT, false, false, 0.3f);
		_instance = GetMachine<PlayerStateMachine>();
		// Created fresh on every Enter; Execute reads isTimerCompleted to leave this state.
		timer = new Timer((int)Const.GAME_TIMER.PLAYER_BEAM_IN, 1);
		_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.BEAM_IN);

		// transform.Find returns null when no child has this name, so the chained GetComponent
		// needs that child to exist.
		officerHeadSpriteRenderer = _instance.transform.Find("MaleOfficer_Head").GetComponent<SpriteRenderer>();


		// Kept in a field so Execute can work on the same objects once the timer completes.
		Layer1Objs = _instance._amManagerInstance.GetLayer1GameObject(_instance.playerCurrentTile, _instance.playerSightRange);
		for (int i = 0; i < Layer1Objs.Count; i++) {
			Color c = Layer1Objs[i].GetComponent<SpriteRenderer>().color;
			c.a = Const.COLOR_VALUE_TRANSPARENT;
			Layer1Objs[i].GetComponent<SpriteRenderer>().color = c;

		}
		_instance._amManagerInstance.updateFogOfWar(_instance.playerCurrentTile, _instance.playerSightRange);


		SessionOfficerData _officer = SessionOfficerSavedData.Instance().getOfficerData(_instance.officerCode);

		//IF THE OFFICER IS DEAD HP WILL BE 0 THEN SHOW 0 AS THEIR HP
		_instance.setHealth(_officer.health);
		_instance._playerState = Const.CHARACTER_STATE.BEAM_IN;
		_instance.getTileRangeObject().SetActive(false);
		_instance._amManagerInstance.enableDirectionalArrowObj(false);
	}

	/// <summary>
	/// Execute this instance.
	/// </summary>
	public override void Execute() {

		if (timer != null && timer.isTimerCompleted) {
			for (int i = 0; i < Layer1Objs.Count; i++) {
				Color c = Layer1Objs[i].GetComponent<SpriteRenderer>().color;
				c.a = Const.COLOR_VALUE_TRANSPARENT;
				Layer1Objs[i].GetComponent<SpriteRenderer>().color = c;
				// The sprite is read from the fog dictionary under the key "15", so that key must
				// be present.
				Layer1Objs[i].GetComponent<SpriteRenderer>().sprite = _instance._amManagerInstance.fogOfWarSpritesDict["15"];

			}
			_instance.ChangeState<PlayerStateIdle>();
		}

		if (officerHeadSpriteRenderer != null) {
			// Runs every frame, even on the frame the state change is requested. Using the head's
			// sorting layer with its order plus one draws the effect over the head.
			_instance.beamOutEffect.GetComponent<SpriteRenderer>().sortingLayerName = officerHeadSpriteRenderer.sortingLayerName;
			_instance.beamOutEffect.GetComponent<SpriteRenderer>().sortingOrder = officerHeadSpriteRenderer.sortingOrder + 1;
		}

	}

	/// <summary>
	/// Exit this instance.
	/// </summary>
	public override void Exit() {
		base.Exit();

		_instance._amManagerInstance.enableDirectionalArrowObj(true);

		// Equals on a GameObject compares object identity, so only the player that PlayerManager
		// holds as current gets interactive buttons.
		if (PlayerManager.Instance().currentPlayerGO.Equals(_instance.gameObject)) {
			AMManager.Instance().SetDirectionalButtonInteractivity(true);
		}
	}

}
