using UnityEngine;

/// <summary>
/// Destroys its own object a set time after the timer is started. The fleet-battle ships carry it on
/// their "Explosion Die" particle object: FBShipStateDie starts it when the ship blows up, so the
/// explosion is removed once it has played.
/// </summary>
public class DestroyByTime : MonoBehaviour
{
	// Seconds between StartExplosionDieTimer and the destruction of this object.
	public float lifeTime = 3f;

	public void StartExplosionDieTimer()
	{
		Destroy(gameObject, lifeTime);
	}
}
