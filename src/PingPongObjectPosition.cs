/*
 * Bobs the object up and down around yCenter every frame while leaving its x and z unchanged.
 */
using UnityEngine;

public class PingPongObjectPosition : MonoBehaviour
{
	public float yCenter;

	public int speed = 5;

	public int height = 20;

	public PingPongObjectPosition()
	{
	}

	private void Start()
	{
	}

	private void LateUpdate()
	{
		// PingPong runs from 0 to height; subtracting height/2 centres it, so height 20 gives y
		// from yCenter-10 to yCenter+10.
		base.transform.position = new Vector3(base.transform.position.x, this.yCenter + Mathf.PingPong(Time.time * (float)this.speed, (float)this.height) - (float)this.height / 2f, base.transform.position.z);
	}
}
