/*
 * Base for weapons that move over the grid and explode. It holds the target, damage, range and
 * speed that the DWStateMachine states read, and subclasses override Blast and StartAction.
 */
using UnityEngine;

public class DeployableWeapon : MonoBehaviour 
{
	[HideInInspector]
	public DWStateMachine dwsm;  
	public ParticleSystem explosionParicle;
	[HideInInspector]
	public PathFinder _weaponPathFinder;
	[HideInInspector]
	public GameObject targetTile;
	[HideInInspector]
	public FBShipStateMachine targetEnemy;
	[HideInInspector]
	public bool isAttacking;
	[HideInInspector]
	public int movementRange;
	public int movementSpeed = 2;
	[HideInInspector]
	public int damage;	
	
	public virtual void InitializeWeapon(int weaponRange, int damagePoint)
	{
		damage = damagePoint;
		movementRange = weaponRange;
		// Each call adds another PathFinder component to the game object.
		_weaponPathFinder = gameObject.AddComponent<PathFinder>();
		_weaponPathFinder.Init();
		dwsm = GetComponent<DWStateMachine>();
	}
	
	public void SetWeaponPath(GameObject source, GameObject destinition)
	{
		// Resets gridCreated and rebuilds the node list, then sets the start and the end, in that
		// order.
		_weaponPathFinder.gridCreated = false;
		_weaponPathFinder.CreateNodesList(null);
		_weaponPathFinder.SetStartTarget(source);
		_weaponPathFinder.SetEndTarget(destinition,true);
	}
	
	public virtual void Blast()
	{
	}
	
	public virtual void StartAction()
	{
		
	}
}
