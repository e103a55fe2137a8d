/*
 * Deployable weapon whose overrides just call the base, so its Blast and StartAction do nothing.
 */
using UnityEngine;

public class Fighter : DeployableWeapon 
{
	public override void InitializeWeapon (int weaponRange, int damage)
	{
		base.InitializeWeapon (weaponRange, damage);
	}
	
	public override void Blast ()
	{
		base.Blast ();
	}
	
	public override void StartAction ()
	{
		base.StartAction ();
	}
}
