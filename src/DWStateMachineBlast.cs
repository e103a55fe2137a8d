/*
 * Explosion state: on entry it fires the weapon's Blast and applies damage only when Attack
 * flagged a hit, then reports to the gameplay handler once the particles stop.
 */
using UnityEngine;
using Framework.StateMachine;

public class DWStateMachineBlast : State 
{	
	DWStateMachine _instance;
	
	public override void Enter ()
	{
		base.Enter ();
		_instance = GetMachine<DWStateMachine>();
		
		_instance.weapon.Blast();
		
		if(_instance.shouldDamageEnemyShip)
		{
			// The flag is cleared first, so one flag yields one hit; shields take it while above
			// zero, otherwise health does.
			_instance.shouldDamageEnemyShip = false;
			
			if(_instance.weapon.targetEnemy._shieldPoints > 0)
			{
				_instance.weapon.targetEnemy.reduceShield(_instance.weapon.damage);
			}
			else
			{
				_instance.weapon.targetEnemy.reduceHealth(_instance.weapon.damage);
			}
		}
	}
	
	public override void Execute ()
	{
		if(_instance.weapon.explosionParicle.isStopped)
		{
			FBGameplayHandler.Instance().OnDeployableWeaponActionComplete(_instance.weapon);	
		}
	}
	
	public override void Exit ()
	{
		base.Exit ();
	}
}
