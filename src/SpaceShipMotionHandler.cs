using UnityEngine;

/// <summary>
/// On the system map's draggable spaceship: while enabled (OnMouseHandler turns it on during a
/// hold-and-drag and off on release), the ship flies towards the hold point that OnMouseHandler
/// keeps under the finger, turning to face its way.
/// </summary>
public class SpaceShipMotionHandler : MonoBehaviour
{
	public Transform target;
	public float speed = 2f;
	public float stopDistance = 0.05f;

	void OnEnable()
	{
		if (target == null)
		{
			OnMouseHandler[] handlers = FindObjectsOfType<OnMouseHandler>();
			for (int i = 0; i < handlers.Length; i++)
			{
				if (handlers[i].DragObj == gameObject && handlers[i].holdObject != null)
				{
					target = handlers[i].holdObject.transform;
					break;
				}
			}
		}
	}

	void Update()
	{
		if (target == null)
			return;

		Vector3 to = target.position;
		to.z = transform.position.z;
		Vector3 dir = to - transform.position;
		if (dir.magnitude <= stopDistance)
			return;

		transform.position = Vector3.MoveTowards(transform.position, to, speed * Time.deltaTime);
		float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90f;
		transform.rotation = Quaternion.Euler(0f, 0f, angle);
	}
}
