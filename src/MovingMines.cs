/*
 * Mine weapon that plays its explosion particles on Blast. On the first StartAction it targets the
 * nearest enemy, paths from its current tile to that enemy's tile and enters Move.
 */
using UnityEngine;

public class MovingMines : DeployableWeapon 
{
	
	public override void InitializeWeapon (int weaponRange, int damage)
	{
		base.InitializeWeapon (weaponRange, damage);
	}
	
	public override void Blast ()
	{
		base.Blast ();
		explosionParicle.Play();
	}
	
	public override void StartAction ()
	{
		base.StartAction ();
		
		// isAttacking is never cleared here, so later calls do nothing.
		if(!isAttacking)
		{	
			isAttacking = true;
			targetEnemy = FBShipAbilityHandler.Instance.GetNearestEnemy(FBGameplayHandler.Instance()._enemiesList);
			targetTile = targetEnemy._currentTile;
			SetWeaponPath(dwsm.currentTile, targetEnemy._currentTile);
			
			if(!dwsm.IsCurrentState<DWStateMachineMove>())
			{
				dwsm.ChangeState<DWStateMachineMove>();
			}
		}
	}
}
