using UnityEngine;

/// <summary>
/// One drifting asteroid of the background: its transform, speed and respawn timer.
/// </summary>
[System.Serializable]
public class AsteroidsData
{
	public Transform obj;
	public float speed;
	public Timer timer;
}
