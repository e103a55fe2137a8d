using UnityEngine;

/// <summary>
/// A phaser particle object and its offset from the phaser.
/// </summary>
[System.Serializable]
public class ParticleEffectsData
{
	public GameObject particleEffect;
	public Vector3 pos;
}
