using UnityEngine;
using Framework.StateMachine;

/// <summary>
/// Player state attack.
/// </summary>
public class PlayerStateAttack : State {
	/// <summary>
	/// The _instance.
	/// </summary>
	private PlayerStateMachine _instance;

	/// <summary>
	/// The time to complete info text animator.
	/// </summary>
	private Timer timeToCompleteInfoTextAnim;

	/// <summary>
	/// Execute this instance.
	/// </summary>
	public override void Execute() {
	}

	/// <summary>
	/// Enter this instance.
	/// </summary>
	public override void Enter() {
		base.Enter();
		_instance = GetMachine<PlayerStateMachine>();
		// The state field is written before any other work so code reading the character's state
		// sees ATTACK from the first frame of this state.
		_instance._playerState = Const.CHARACTER_STATE.ATTACK;

		_instance.getTileRangeObject().SetActive(false);

		// Only the active officer plays the swipe, waits for the attack and counts toward the
		// running attack total; inactive officers just take the ATTACK state.
		if (_instance.bIsActive) {
			_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.ATTACK_PRIMARY_SWIPE);
			_instance.waitForAttack = true;
			PlayerManager.Instance()._totalAttackDone++;
		}

		// The analytics event is sent only when an attacked enemy is recorded; its subtype comes
		// from that enemy's state machine.
		if (PlayerManager.Instance().attackedEnemyGO != null) {
			EnemyStateMachine _gos = PlayerManager.Instance().attackedEnemyGO.GetComponent<EnemyStateMachine>();
			AMManager.Instance().TriggerMissionAnalyticEvent(STAnalytics.EVENT_NAME.MISSION_COMBAT_START, _gos._subType);
		}
	}

	/// <summary>
	/// Exit this instance.
	/// </summary>
	public override void Exit() {
		base.Exit();
	}
}


/// <summary>
/// Player state attack fade in.
/// </summary>
public class PlayerStateAttackFadeIn : State {
	/// <summary>
	/// The _instance.
	/// </summary>
	private PlayerStateMachine _instance;


	/// <summary>
	/// Enter this instance.
	/// </summary>
	public override void Enter() {
		base.Enter();

		_instance = GetMachine<PlayerStateMachine>();

		// DISABLE ALL GENERAL INPUT WHEN IN COMBAT MODE
		Hud.Instance().go_SideButtonPanel.SetSideButtonsInteractivity(false);
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_ENTER_COMBAT_MODE, false, false, 1f);
		FloorHazardManager.Instance().isAttackStarted = true;

		// Combat is entered behind a screen fade; Execute waits on Fade.fadeFinished before moving
		// to the attack.
		Fade.In(PlayerManager.Instance().screenFade, 0.1f, 0.6f);
		_instance.getTileRangeObject().SetActive(false);

		_instance._battleEffectPS = Instantiate(Resources.Load("Prefabs/AwayMission/BattleParticleSystem")) as GameObject;
		// The battle effect sits two units to the right of the officer, at the same height and
		// depth.
		_instance._battleEffectPS.transform.position = new Vector3(_instance.transform.position.x + 2, _instance.transform.position.y, _instance.transform.position.z);

		// Combat runs at double speed; the fade-out state sets the time scale back to 1.
		Time.timeScale = 2.0f;
	}

	/// <summary>
	/// Execute this instance.
	/// </summary>
	public override void Execute() {
		_instance._amManagerInstance.enableDirectionalArrowObj(false);
		// The attack starts only once the fade is done, an attack animation is running, and
		// neither side's animation-start flag is still set.
		if (Fade.fadeFinished && PlayerManager.Instance().isAttackAnimRunning() && !PlayerManager.Instance().bPAnimStart && !PlayerManager.Instance().bEAnimStart) {
			// The shared fade flag is cleared so the next fade-driven state does not act on this
			// finished fade.
			Fade.fadeFinished = false;
			_instance.ChangeState<PlayerStateAttack>();
		}
	}

	/// <summary>
	/// Exit this instance.
	/// </summary>
	public override void Exit() {
		base.Exit();
	}
}


/// <summary>
/// Player state attack fade out.
/// </summary>
public class PlayerStateAttackFadeOut : State {
	/// <summary>
	/// The _instance.
	/// </summary>
	private PlayerStateMachine _instance;

	/// <summary>
	/// Enter this instance.
	/// </summary>
	public override void Enter() {
		base.Enter();
		_instance = GetMachine<PlayerStateMachine>();

		//ENABLE SIDE BUTTON PANELS AFTER COMBAT
		Hud.Instance().go_SideButtonPanel.SetSideButtonsInteractivity(true);
		// The attack count is reset so the next combat starts from zero.
		PlayerManager.Instance()._totalAttackDone = 0;

		Fade.Out(PlayerManager.Instance().screenFade, 0.1f);
		_instance.getTileRangeObject().SetActive(false);
		_instance._battleEffectPS.SetActive(false);
		// Normal speed is set back here, undoing the double speed set on entering combat.
		Time.timeScale = 1.0f;



		//if main camera parent is not null then disable the animator
		if (Camera.main.transform.parent != null) {
			Camera.main.transform.parent.gameObject.GetComponent<Animator>().enabled = false;
		}

		// The effect is hidden first and then destroyed.
		Destroy(_instance._battleEffectPS);
	}

	/// <summary>
	/// Execute this instance.
	/// </summary>
	public override void Execute() {
		if (Fade.fadeFinished) {
			// The mission goes back to its idle state only if the officer is alive and still has
			// steps left; the officer itself always goes to idle.
			if (_instance.IsPlayerAlive() && _instance.GetMaxStepCount() - _instance.GetPlayerStepCount() > 0) {
				if (MainDriver.Instance()._tutManager != null) {
					MainDriver.Instance()._tutManager.FireEvent("ATTACKFINISHED");
				}
				_instance._amManagerInstance.amsm.ChangeState<AMStateIdle>();
			}
			// The fade flag is cleared before the state change so idle does not see a stale
			// finished fade.
			Fade.fadeFinished = false;

			_instance.ChangeState<PlayerStateIdle>();

		}
	}

	/// <summary>
	/// Exit this instance.
	/// </summary>
	public override void Exit() {
		base.Exit();
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_AM, true, false, 1f);
		SoundManager.Instance().PlayRandomAMMusic(false);
		// The hazard manager is told that combat is over, undoing the flag set when combat began.
		FloorHazardManager.Instance().isAttackStarted = false;
	}
}
