using UnityEngine;

/// <summary>
/// Inspector-set list of sprites (e.g. the away-mission objective icons).
/// </summary>
[System.Serializable]
public class SpriteResource
{
	public Sprite[] sprites;
}
