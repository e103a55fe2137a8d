using UnityEngine;
using Framework.StateMachine;

/// <summary>
/// Player state beam out.
/// </summary>
public class PlayerStateBeamOut : State {
	/// <summary>
	/// The timer.
	/// </summary>
	private Timer timer;

	/// <summary>
	/// The _instance.
	/// </summary>
	private PlayerStateMachine _instance;


	/// <summary>
	/// The beam in object.
	/// </summary>
	private GameObject beamInObject;

	/// <summary>
	/// Enter this instance.
	/// </summary>
	public override void Enter() {
		base.Enter();
		// Execute runs the end-of-beam-out work once, when this timer completes.
		timer = new Timer((int)Const.GAME_TIMER.PLAYER_BEAM_OUT, 123);
		_instance = GetMachine<PlayerStateMachine>();
		_instance._playerState = Const.CHARACTER_STATE.BEAM_OUT;
		_instance.getTileRangeObject().SetActive(false);

		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_BEAMOUT, false, false, 0.3f);

		_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.BEAM_OUT);
		_instance.EnableHealthBar(false);
		_instance.EnableActionPtBar(false);

		_instance._amManagerInstance.playArrowAnimations("Arrow_FadeOut_anim");

	}

	/// <summary>
	/// Execute this instance.
	/// </summary>
	public override void Execute() {

		if (timer != null) {
			if (timer.getRemainingTime() > 0) {
				// The arrows are hidden every frame while the timer runs, so nothing can turn them
				// back on during the beam-out.
				_instance._amManagerInstance.enableDirectionalArrowObj(false);
			}

			if (timer.isTimerCompleted) {
				// The timer is dropped after completion so the HUD and unload work below run only
				// once.
				timer.Destroy();
				timer = null;
				Hud.Instance().enableCommonHudCanvas(true);

				MainDriver.Instance().amMapAssetDownloader.UnloadAssetBundle();
				MainDriver.Instance().officerAssetDownloader.UnloadAssetBundle();
			}
		}
	}

	/// <summary>
	/// Exit this instance.
	/// </summary>
	public override void Exit() {
		base.Exit();
	}
}
