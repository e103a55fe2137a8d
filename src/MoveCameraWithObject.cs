using UnityEngine;

/// <summary>
/// On the ship-view (and friend-ship) main camera: while a room tile, a room from the store or a
/// character ghost is dragged (SetMoveCameraWithDrag(obj, true ...)), the camera scrolls towards
/// the screen edge the object is held near, so it can be carried to a part of the ship that is
/// off screen. SetMoveCameraWithDrag(obj, false ...) or (obj, null) ends it. The camera stays
/// inside the ship's map limits.
/// </summary>
public class MoveCameraWithObject : MonoBehaviour
{
	/// <summary>Share of the screen at each edge where the camera starts to follow.</summary>
	public float edge = 0.1f;
	/// <summary>World units per second at the very edge.</summary>
	public float speed = 3f;

	public GameObject objectToFollow;
	public GameObject sourceObject;
	public bool isMove;
	public bool isCharacter;

	public void SetMoveCameraWithDrag(GameObject obj, bool isMove = true, bool isCharacter = false)
	{
		this.objectToFollow = obj;
		this.sourceObject = null;
		this.isMove = isMove;
		this.isCharacter = isCharacter;
	}

	/// <summary>
	/// Same, for a ghost dragged out of a character (source); called with source null when the
	/// ghost is dropped, which stops following.
	/// </summary>
	public void SetMoveCameraWithDrag(GameObject obj, GameObject source, bool isMove = false, bool isCharacter = false)
	{
		this.objectToFollow = obj;
		this.sourceObject = source;
		this.isMove = isMove;
		this.isCharacter = isCharacter;
	}

	void LateUpdate()
	{
		if (!isMove || objectToFollow == null)
			return;

		Camera cam = GetComponent<Camera>();
		if (cam == null)
			return;

		Vector3 viewport = cam.WorldToViewportPoint(objectToFollow.transform.position);
		float dx = 0f;
		float dy = 0f;
		if (viewport.x < edge)
			dx = -(edge - viewport.x) / edge;
		else if (viewport.x > 1f - edge)
			dx = (viewport.x - (1f - edge)) / edge;
		if (viewport.y < edge)
			dy = -(edge - viewport.y) / edge;
		else if (viewport.y > 1f - edge)
			dy = (viewport.y - (1f - edge)) / edge;
		if (dx == 0f && dy == 0f)
			return;

		dx = Mathf.Clamp(dx, -1f, 1f);
		dy = Mathf.Clamp(dy, -1f, 1f);
		Vector3 pos = transform.position + new Vector3(dx, dy, 0f) * speed * Time.deltaTime;

		float minX = Ship.MIN_X, maxX = Ship.MAX_X, minY = Ship.MIN_Y, maxY = Ship.MAX_Y;
		if (MainDriver.Instance().IsInFriendShipView())
		{
			minX = FriendShip.MIN_X; maxX = FriendShip.MAX_X; minY = FriendShip.MIN_Y; maxY = FriendShip.MAX_Y;
		}
		pos.x = Mathf.Clamp(pos.x, Mathf.Min(minX, maxX), Mathf.Max(minX, maxX));
		pos.y = Mathf.Clamp(pos.y, Mathf.Min(minY, maxY), Mathf.Max(minY, maxY));
		transform.position = pos;
	}
}
