/*
 * Moves a ship across the tile grid as one state of its state machine. Enter plays the movement
 * sound, shows the ship's ranges, takes the first solved-path node as source, sets facing from the
 * input direction, and may place a nanite swarm on the source tile. Each frame, Execute moves the
 * ship toward a path node at a fixed speed. Bots take one node and then return to the active
 * state. Player and opponent ships walk the whole path, dropping each node once it is reached.
 * With an empty path and ability 201, the ship instead flies into the selected enemy and then
 * switches to the die state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FBShipStateMove : Framework.StateMachine.State
{
	private FBShipStateMachine _instance;

	public GameObject source;

	/// <summary>
	/// Speed in world units per second, scaled by Time.deltaTime: at 60 fps a frame moves about
	/// 0.033 units.
	/// </summary>
	private float speed = 2f;

	/// <summary>
	/// Seconds spent sitting on the enemy tile during the ability 201 run; once past 1 the ship
	/// switches to the die state.
	/// </summary>
	private float waitTimerForBlast;

	public override void Enter()
	{
		base.Enter();
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.PVP_SHIP_MOVEMENT, false,false, 1f, false);
		// The machine is fetched first because every later step reads its fields.
		this._instance = base.GetMachine<FBShipStateMachine>();
		this._instance.showRange(this._instance._currentTile.GetComponent<PathNode>(), this._instance._longRange, this._instance._shortRange, false);
		switch (this._instance._type)
		{
		case FBShipStateMachine.PlayerType.PLAYER:
		{
			// Source stays unset for bots, or when the path is null or empty.
			if (this._instance._playerPathFinder.solvedPath != null)
			{
				if (this._instance._playerPathFinder.solvedPath.Count > 0)
				{
					this.source = this._instance._playerPathFinder.solvedPath[0].gameObject;
					break;
				}
			}
			break;
		}
		case FBShipStateMachine.PlayerType.OPPONENT:
		{
			if (this._instance._playerPathFinder.solvedPath != null)
			{
				if (this._instance._playerPathFinder.solvedPath.Count > 0)
				{
					this.source = this._instance._playerPathFinder.solvedPath[0].gameObject;
				}
			}
			break;
		}
		}

		// Input 0, 4, 6 and 2 map to south, north, west and east; any other value leaves facing
		// unchanged.
		if (this._instance._inputDirection == 0)
		{
			this._instance.direction = Const.DIRECTIONS.SOUTH;
			this._instance.FlipRender(false, false, 1);
		}
		else if (this._instance._inputDirection == 4)
		{
			this._instance.direction = Const.DIRECTIONS.NORTH;
			this._instance.FlipRender(false, false, 0);
		}
		else if (this._instance._inputDirection == 6)
		{
			this._instance.direction = Const.DIRECTIONS.WEST;
			this._instance.FlipRender(true, false, 0);
		}
		else if (this._instance._inputDirection == 2)
		{
			this._instance.direction = Const.DIRECTIONS.EAST;
			this._instance.FlipRender(true, false, 1);
		}
		// Reads the ability data under key "o202" and passes its shield percentage to the swarm
		// created on the source tile.
		if (_instance._officerAbilityList.Contains(OfficerAbility.ABILITY_202) && this._instance.shouldEmitNaniteSwarm) {
			FBTile tile = this.source.GetComponent<FBTile>();
			OfficerAbilityData tempData = GameInfoController.Instance().GetofficerAbilityDataDict()["o" + 202];
			FBOfficerAbilityData data = FBShipAbilityHandler.Instance.GetOfficerAbilityData(tempData.abilityCode, 0);
			_instance.CreateNaniteSwarm(tile, data._shieldPercentage);
		}
	}

	public override void Execute()
	{
		// Bots aim at path node 1, not 0, and stop after reaching it.
		if (this._instance._type == FBShipStateMachine.PlayerType.BOTS)
		{
			if (this._instance._playerPathFinder.solvedPath != null && this._instance._playerPathFinder.solvedPath.Count > 1)
			{
				Vector3 vector = this._instance._playerPathFinder.solvedPath[1].transform.position + Const.FB_SHIP_OFFSET;
				// Facing follows the quadrant of the target: from (1,1) toward (0,0.5), x and y
				// are both greater, so the ship faces south. If either coordinate is equal, no
				// branch fires and facing stays.
				if (this._instance.transform.position.x > vector.x)
				{
					if (this._instance.transform.position.y > vector.y)
					{
						this._instance.direction = Const.DIRECTIONS.SOUTH;
						this._instance.FlipRender(false, false, 1);
					}
				}
				if (this._instance.transform.position.x < vector.x)
				{
					if (this._instance.transform.position.y < vector.y)
					{
						this._instance.direction = Const.DIRECTIONS.NORTH;
						this._instance.FlipRender(false, false, 0);
					}
				}
				if (this._instance.transform.position.x > vector.x)
				{
					if (this._instance.transform.position.y < vector.y)
					{
						this._instance.direction = Const.DIRECTIONS.WEST;
						this._instance.FlipRender(true, false, 0);
					}
				}
				if (this._instance.transform.position.x < vector.x)
				{
					if (this._instance.transform.position.y > vector.y)
					{
						this._instance.direction = Const.DIRECTIONS.EAST;
						this._instance.FlipRender(true, false, 1);
					}
				}
				// MoveTowards never overshoots, so the ship can come within 0.02 of the node.
				Vector3 vector2 = Vector3.MoveTowards(this._instance.transform.position, vector, this.speed * Time.deltaTime);
				this._instance.transform.position = vector2;
				float num = Mathf.Abs(Vector3.Distance(this._instance.transform.position, vector));
				if (num < 0.02f)
				{
					// On arrival, node 1 becomes the current tile, swarm damage is taken if that
					// tile is affected, the tile sprite is refreshed and the move is charged.
					this._instance._currentTile = this._instance._playerPathFinder.solvedPath[1].gameObject;
					if (_instance.IsCurrentTileEffectedByNaniteSwarm()) {
						_instance.TakeDamageFromNaniteSwarm();
					}
					this._instance._currentTile.GetComponent<SpriteRenderer>().sprite = FBMapManager.Instance().getCurrentTileSprite(this._instance._currentTile);
					if (this._instance._playerPathFinder.solvedPath.Count > 1)
					{
						this._instance.UpdatePlayerStepCount(FBShipManager.Instance().COST_FOR_MOVE);
					}
					this._instance._playerPathFinder.solvedPath.RemoveAt(0);
					// The whole path is cleared, so the bot needs a new path before moving again.
					this._instance._playerPathFinder.solvedPath.Clear();
					this.source = null;
					this._instance.ChangeState<FBShipStateActive>();
				}
			}
			else
			{
				// With no node past the first, the bot switches to attacking and returns to the
				// active state.
				this.source = null;
				this._instance._actionType = FBShipStateMachine.PlayerActionType.ATTACK;
				this._instance.ChangeState<FBShipStateActive>();
			}
		}
		else if (this._instance._type == FBShipStateMachine.PlayerType.PLAYER || this._instance._type == FBShipStateMachine.PlayerType.OPPONENT)
		{
			// Player and opponent ships head for node 0 and remove each node as it is reached.
			if (this._instance._playerPathFinder.solvedPath.Count > 0)
			{
				Vector3 vector = this._instance._playerPathFinder.solvedPath[0].transform.position + Const.FB_SHIP_OFFSET;
				Vector3 vector2 = Vector3.MoveTowards(this._instance.transform.position, vector, this.speed * Time.deltaTime);
				this._instance.transform.position = vector2;
				float num = Mathf.Abs(Vector3.Distance(this._instance.transform.position, vector));
				if (num < 0.02f)
				{
					this._instance._currentTile = this._instance._playerPathFinder.solvedPath[0].gameObject;
					this._instance._currentTile.GetComponent<SpriteRenderer>().sprite = FBMapManager.Instance().getCurrentTileSprite(this._instance._currentTile);
					// A step is charged only while more nodes remain. A 3-node path charges twice:
					// at counts 3 and 2, but not at 1.
					if (this._instance._playerPathFinder.solvedPath.Count > 1)
					{
						this._instance.UpdatePlayerStepCount(FBShipManager.Instance().COST_FOR_MOVE);
					}
					this._instance._playerPathFinder.solvedPath.RemoveAt(0);
				}
				// The ship returns to the active state only if it still has action points.
				// Otherwise it stays in this state, and later frames with an empty path fall
				// through to the ability 201 branch.
				if (this._instance._playerPathFinder.solvedPath.Count == 0)
				{
					this._instance._playerPathFinder.solvedPath.Clear();
					this.source = null;
					if (this._instance.HasActionPoints())
					{
						if (MainDriver.Instance()._tutManager != null && !(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED")) {
							MainDriver.Instance()._tutManager.FireEvent("SHIPMOVEFINISHED");
						}
						this._instance.ChangeState<FBShipStateActive>();
					}
				}
				// Same quadrant facing rule as for bots, but here it is checked after moving.
				if (this._instance.transform.position.x > vector.x)
				{
					if (this._instance.transform.position.y > vector.y)
					{
						this._instance.direction = Const.DIRECTIONS.SOUTH;
						this._instance.FlipRender(false, false, 1);
					}
				}
				if (this._instance.transform.position.x < vector.x)
				{
					if (this._instance.transform.position.y < vector.y)
					{
						this._instance.direction = Const.DIRECTIONS.NORTH;
						this._instance.FlipRender(false, false, 0);
					}
				}
				if (this._instance.transform.position.x > vector.x)
				{
					if (this._instance.transform.position.y < vector.y)
					{
						this._instance.direction = Const.DIRECTIONS.WEST;
						this._instance.FlipRender(true, false, 0);
					}
				}
				if (this._instance.transform.position.x < vector.x)
				{
					if (this._instance.transform.position.y > vector.y)
					{
						this._instance.direction = Const.DIRECTIONS.EAST;
						this._instance.FlipRender(true, false, 1);
					}
				}
			}else if (this._instance._officerAbilityList.Contains(OfficerAbility.ABILITY_201)) {
				// Ability 201 flies the ship onto the tile of the enemy chosen for attack.
				FBShipStateMachine target = FBShipManager.Instance().selectedEnemyToAttack.GetComponent<FBShipStateMachine>();
				Vector3 targetPos = target._currentTile.transform.position + Const.FB_SHIP_OFFSET;
				Vector3 pos = Vector3.MoveTowards(this._instance.transform.position, targetPos, this.speed * Time.deltaTime);
				this._instance.transform.position = pos;
				float distance = Mathf.Abs(Vector3.Distance(this._instance.transform.position, targetPos));
				if(distance < 0.02f){
					// The isPlaying check keeps the explosion from restarting on each frame spent
					// at the target.
					ParticleSystem ps = this._instance.gameObject.transform.Find("Explosion New").GetComponent<ParticleSystem>();
					if(!ps.isPlaying){
						ps.Play();
					}
					int damage = this._instance._healthPoints * 0;
					// Damage goes to the shield while it has points, otherwise to health, on every
					// frame spent at the target.
					if(target._shieldPoints >0) {
						target.reduceShield(damage);
					}
					else{
						target.reduceHealth(damage);
					}
					waitTimerForBlast += Time.deltaTime;
					// Removing ability 201 stops this branch from running again, and the state
					// check keeps the die state from being re-entered.
					if(waitTimerForBlast > 1f) {
						if (_instance._officerAbilityList.Contains(OfficerAbility.ABILITY_201)) {
							_instance._officerAbilityList.Remove(OfficerAbility.ABILITY_201);
						}
						if (!_instance.IsCurrentState<FBShipStateDie> ()) {
							_instance.ChangeState<FBShipStateDie> ();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Exit adds nothing beyond the base state.
	/// </summary>
	public override void Exit()
	{
		base.Exit();
	}
}
