/*
 * Shared state for a deployable weapon's Idle, Move, Attack and Blast states: the weapon, the
 * number of tiles moved and the current tile.
 */
using UnityEngine;
using Framework.StateMachine;

public class DWStateMachine : MachineBehaviour 
{
	[HideInInspector]
	public DeployableWeapon weapon;
	[HideInInspector]
	public int movedTilesCount;
	[HideInInspector]
	public GameObject currentTile;
	[HideInInspector]
	public bool shouldDamageEnemyShip;
	
	public override void AddStates()
	{
		AddState<DWStateMachineIdle>();
		AddState<DWStateMachineMove>();
		AddState<DWStateMachineBlast>();
		AddState<DWStateMachineAttack>();
		
		SetInitialState<DWStateMachineIdle>();
	}
	
	/// <summary>
	/// Must run before any state acts, since every state but Idle reads weapon, and Move also reads
	/// currentTile.
	/// </summary>
	public void Init(GameObject tile,int weaponRange, int damage)
	{
		weapon = GetComponent<DeployableWeapon>();
		weapon.InitializeWeapon(weaponRange, damage);
		currentTile = tile;
	}
}
