using Framework.StateMachine;


/// <summary>
/// Player state die.
/// </summary>
public class PlayerStateDie : State {
	/// <summary>
	/// The _instance.
	/// </summary>
	private PlayerStateMachine _instance;

	/// <summary>
	/// The player death time.
	/// </summary>
	private const int PLAYER_DEATH_DELAY = 3;

	/// <summary>
	/// The death timer.
	/// </summary>
	private Timer deathTimer;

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
		_instance._playerState = Const.CHARACTER_STATE.DIE;

		_instance.SetPlayerAliveStatus(false);
		// The tile is freed before moving on, because the beam-out state entered next starts at
		// once.
		PlayerDead();

		_instance.ChangeState<PlayerStateBeamOut>();

		AchievementManager.Instance().CheckLooseAnOfficer();
	}

	/// <summary>
	/// Exit this instance.
	/// </summary>
	public override void Exit() {
		base.Exit();
	}

	/// <summary>
	/// Players the dead.
	/// </summary>
	public void PlayerDead() {

		// The dead officer's tile becomes walkable again and its path-node links are rebuilt, so
		// others can path through it.
		_instance.playerCurrentTile.tag = Const.WALKABLE;
		_instance._amManagerInstance.SetNodeConnectionOnStateChange(_instance.playerCurrentTile, null);
		_instance.resetPlayer();
	}
}
