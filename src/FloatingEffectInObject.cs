/*
 * Bobs the object up and down around yCenter on its local y axis, and hides the flash-mask objects
 * 0.1 s after each enable.
 */
using UnityEngine;

public class FloatingEffectInObject : MonoBehaviour
{
	public float speed = 5f;

	public int height = 20;

	public float yCenter;

	public GameObject[] imageFlashMask;

	/// <summary>
	/// Grows by 1 per LateUpdate, so the bob advances per frame, not per second.
	/// </summary>
	private float count;

	private void OnEnable()
	{
		Invoke("DisableMaskImageIndelay", 0.1f);
	}

	private void DisableMaskImageIndelay()
	{
		if (imageFlashMask != null && imageFlashMask.Length > 0)
		{
			for (int i = 0; i < imageFlashMask.Length; i++)
			{
				imageFlashMask[i].SetActive(false);
			}
		}
	}

	private void LateUpdate()
	{
		count += 1f;
		Debug.Log(Time.time * speed + " " + Mathf.PingPong(Time.time * speed, height));
		// PingPong stays in [0, height]; subtracting height/2 centres it, so height 20 moves y
		// between yCenter-10 and yCenter+10.
		base.transform.localPosition = new Vector3(base.transform.localPosition.x, yCenter + Mathf.PingPong(count * speed, height) - (float)height / 2f, base.transform.localPosition.z);
	}
}
