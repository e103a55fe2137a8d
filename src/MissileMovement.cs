/*
 * Moves an object along its local x axis at a constant speed. Once it passes maxDistanceToReset,
 * it snaps back to its starting local position with a new random height, giving an endless loop.
 */
using UnityEngine;

public class MissileMovement : MonoBehaviour
{
		
	public float movementSpeed=10.0f;
	public float highSpeedOffset=10.0f;
	public bool isSuperFastShip;
	public Vector3 offset;
	public float minYvalue;
	public float maxYvalue;
	private Vector3 initialPosition;
	public float maxDistanceToReset;

	// Use this for initialization
	void Start ()
	{
		if(isSuperFastShip)
		{
			// Example: a speed of 10 with an offset of 10 moves at 20 units per second.
			movementSpeed += highSpeedOffset; 
		}
		initialPosition = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The sign of the speed sets the travel direction, and so which side of maxDistanceToReset
		// triggers the reset.
		if (movementSpeed < 0)
		{
			if (transform.localPosition.x <=  maxDistanceToReset)
			{
				initialPosition.y = ( Random.Range(minYvalue, maxYvalue));
				transform.localPosition = initialPosition;
			}
		} 
		else
		{
			if (transform.localPosition.x >=   maxDistanceToReset)
			{
				initialPosition.y = (Random.Range(minYvalue, maxYvalue));
				transform.localPosition = initialPosition;
			}
		}
		transform.Translate (Vector3.right*Time.deltaTime*movementSpeed); 
	}
}
