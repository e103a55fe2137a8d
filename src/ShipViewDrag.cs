using UnityEngine;

/// <summary>
/// Pans the ship-view camera with a one-finger (mouse) drag, kept inside the ship's map limits
/// (Ship.MIN_X..MAX_X, MIN_Y..MAX_Y). Room, crew and officer drags turn panning off for the
/// current press by setting isDrag = false; it is on again from the next press.
/// Lives on the main camera; Instance() finds it or adds it there.
/// </summary>
public class ShipViewDrag : MonoBehaviour
{
	private static ShipViewDrag _instance;

	public bool isDrag = true;

	private bool pressed = false;
	private Vector3 lastWorldPoint;

	public static ShipViewDrag Instance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType<ShipViewDrag>();
			if (_instance == null && Camera.main != null)
			{
				_instance = Camera.main.gameObject.AddComponent<ShipViewDrag>();
			}
		}
		return _instance;
	}

	void Awake()
	{
		if (_instance == null)
			_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	void LateUpdate()
	{
		if (!Input.GetMouseButton(0))
		{
			// Released: the next press may pan again.
			pressed = false;
			isDrag = true;
			return;
		}

		Camera cam = GetComponent<Camera>() != null ? GetComponent<Camera>() : Camera.main;
		if (cam == null)
			return;

		Vector3 worldPoint = cam.ScreenToWorldPoint(Input.mousePosition);
		if (!pressed)
		{
			pressed = true;
			lastWorldPoint = worldPoint;
			return;
		}

		if (isDrag && Input.touchCount < 2 && STGameManager.Instance().CanAllowTouch())
		{
			Vector3 delta = lastWorldPoint - worldPoint;
			Vector3 pos = cam.transform.position + new Vector3(delta.x, delta.y, 0f);
			pos.x = Mathf.Clamp(pos.x, Mathf.Min(Ship.MIN_X, Ship.MAX_X), Mathf.Max(Ship.MIN_X, Ship.MAX_X));
			pos.y = Mathf.Clamp(pos.y, Mathf.Min(Ship.MIN_Y, Ship.MAX_Y), Mathf.Max(Ship.MIN_Y, Ship.MAX_Y));
			cam.transform.position = pos;
			// The world point under the finger moved with the camera.
			worldPoint = cam.ScreenToWorldPoint(Input.mousePosition);
		}
		lastWorldPoint = worldPoint;
	}
}
