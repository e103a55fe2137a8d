/*
 * Handles the player's move state. Enter records the starting tile and, for the active player or
 * one allowed to move while unselected, notes the path's first and last tiles and plays the move
 * animation. Each Execute frame moves the rigidbody toward the first tile of the path finder's
 * solved path and removes that tile once it is reached. When the path is empty it updates path
 * nodes from the start tile to the end tile. Exit moves the directional arrow and clears the
 * one-move permission flag.
 */
using UnityEngine;
using Framework.StateMachine;

public class PlayerStateMove : State 
{
	private PlayerStateMachine _instance;

	public GameObject source;
	public GameObject destinition;

	private Rigidbody2D playerRigidBody;

	float speed = 2.0f;
	GameObject prevTile;

	GameObject pathObj;

	public  override void Enter () 
	{
		base.Enter();

		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_MOVE_CHARACTER, false,false,1.0f,false);

		_instance = GetMachine<PlayerStateMachine>();
		_instance._playerState = Const.CHARACTER_STATE.MOVE;
		_instance.getTileRangeObject().SetActive (false);

		// This is captured on Enter so that UpdatePathNodeForPlayer gets both the tile the move
		// began on and the tile it ended on.
		prevTile = _instance.playerCurrentTile; 
		playerRigidBody = (_instance.GetComponent<Rigidbody2D>());

		if (_instance.bIsActive || _instance.letMovenonSelectedPlayer)
		{
			if(_instance.playerPathFinder.solvedPath.Count > 0)
			{
				// If the path is empty, source and destinition are left as they were.
				source = _instance.playerPathFinder.solvedPath[0].gameObject;
				destinition = _instance.playerPathFinder.solvedPath[_instance.playerPathFinder.solvedPath.Count-1].gameObject;
			}
			// The walk animation is skipped while floor-hazard damage animation is still running
			// (damageAnimFlow above 0).
			if (FloorHazardManager.Instance().damageAnimFlow <= 0)
			{
				_instance.playAnimation(1, string.Empty);
			}
		}
	}

	public  override void Execute () 
	{
		if (_instance.bIsActive || _instance.letMovenonSelectedPlayer)
		{
			if (_instance.playerPathFinder.solvedPath.Count > 0)
			{
				// The same offset target is used for both the movement and the arrival check, so
				// the two agree on where the player stands on a tile.
				Vector3 nextTileInPath = _instance.playerPathFinder.solvedPath[0].transform.position + Const.AM_PLAYER_OFFSET;

				pathObj = _instance.playerPathFinder.solvedPath[0].gameObject;

				// At 2 units per second and 60 frames per second this is about 0.033 units a
				// frame. MoveTowards never overshoots, so the distance shrinks until it falls
				// under the 0.02 arrival threshold.
				Vector3 newPosition = Vector3.MoveTowards(_instance.transform.position, nextTileInPath, speed*Time.deltaTime);
				playerRigidBody.MovePosition(newPosition);

				float distanceOfplayerFromNextPath = Mathf.Abs (Vector3.Distance(_instance.transform.position, nextTileInPath));
				if (distanceOfplayerFromNextPath < 0.02f)
				{
					_instance.playerCurrentTile = _instance.playerPathFinder.solvedPath [0].gameObject;;
					_instance.playerCurrentTile.GetComponent<SpriteRenderer> ().sprite = _instance._amManagerInstance.getCurrentTileSprite(_instance.playerCurrentTile);
					// A step is deducted only while more than one tile remains and isDeductingStep
					// is true. For a path [A,B,C], reaching A and B can deduct one step each, and
					// reaching C deducts nothing. A false flag skips only the next deduction,
					// because it is set back to true right after.
					if(_instance.playerPathFinder.solvedPath.Count>1 && _instance.isDeductingStep)
					{
						_instance.UpdatePlayerStepCount(1);
					}
					_instance.isDeductingStep = true;
					_instance.playerPathFinder.solvedPath.RemoveAt (0);

					// show range while moving
					AMManager.Instance().ShowRange (_instance.playerSightRange, true, _instance);
				}

				// This is checked in the same frame as the removal, so the move finishes on the
				// frame the last tile is reached.
				if (_instance.playerPathFinder.solvedPath.Count == 0)
				{
					_instance.playerPathFinder.solvedPath.Clear();
					destinition = null;
					source = null;
					_instance.UpdatePathNodeForPlayer(_instance.playerCurrentTile, prevTile);
					
					if(MainDriver.Instance()._tutManager != null && !MainDriver.Instance().IsAwayMissionTutorialCompleted())
					{
						if(!MainDriver.Instance().IsAwayMissionTutorialCompleted())
						{
							MainDriver.Instance()._tutManager.FireEvent("PLAYERMOVEFINISHED");
						}
					}
				}

				
			}
		}
	}

	public  override void Exit () 
	{
		// The arrow is moved only for ordinary moves of the selected player. The flag is cleared
		// so that each permission to move an unselected player covers a single move.
		if (!_instance.letMovenonSelectedPlayer)
		{
			_instance._amManagerInstance.updateDirectionalArrowPosition (_instance);
		}
		_instance.letMovenonSelectedPlayer = false;
		base.Exit();
	}
}
