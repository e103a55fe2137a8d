using UnityEngine;

/// <summary>
/// Lets an object float gently up and down around the local position it had when the effect
/// started (STGameManager.setFloatingEffect).
/// </summary>
public class FloatingEffect : MonoBehaviour
{
	public float amplitude = 0.05f;
	public float speed = 1.5f;

	private Vector3 startPosition;
	private float startTime;

	void Start()
	{
		startPosition = transform.localPosition;
		startTime = Time.time;
	}

	void LateUpdate()
	{
		float offset = Mathf.Sin((Time.time - startTime) * speed) * amplitude;
		transform.localPosition = new Vector3(startPosition.x, startPosition.y + offset, startPosition.z);
	}
}
