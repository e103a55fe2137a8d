using System;
using UnityEngine;

/// <summary>
/// Watches the screen: raises OnResolutionChange when Screen.width/height change and
/// OnOrientationChange when Input.deviceOrientation changes, checking every checkDelay seconds
/// while its object is active. Listeners subscribe to the static events (Hud).
/// </summary>
public class DeviceChange : MonoBehaviour
{
	public static event Action<Vector2> OnResolutionChange;
	public static event Action<DeviceOrientation> OnOrientationChange;
	public static float checkDelay = 0.5f;

	private Vector2 resolution;
	private DeviceOrientation orientation;
	private float nextCheck;

	void Start()
	{
		resolution = new Vector2(Screen.width, Screen.height);
		orientation = Input.deviceOrientation;
		nextCheck = Time.time + checkDelay;
	}

	void Update()
	{
		if (Time.time < nextCheck)
			return;
		nextCheck = Time.time + checkDelay;

		Vector2 currentResolution = new Vector2(Screen.width, Screen.height);
		if (currentResolution != resolution)
		{
			resolution = currentResolution;
			if (OnResolutionChange != null)
				OnResolutionChange(resolution);
		}

		DeviceOrientation currentOrientation = Input.deviceOrientation;
		if (currentOrientation != orientation)
		{
			orientation = currentOrientation;
			if (OnOrientationChange != null)
				OnOrientationChange(orientation);
		}
	}
}
