/*
 * Holds phaser effect settings and, on Awake, mutes the start particle's sound when sound effects
 * are switched off.
 */
using UnityEngine;

public class PhaserProperty : MonoBehaviour {

	public ParticleEffectsData phaserStartParticle;
	public ParticleEffectsData phaserEndParticle;
	public Vector3[] playerSidePhaserPositions;
	public Vector3[] enemySidePhaserPositions;
	public Vector3 playerSideSpawingPoint;
	public Vector3 enemySideSpawningPoint;
	public float phaserSpeed;
	public float phaserLifeTime;


	// Use this for initialization
	void Awake () {
		if (phaserStartParticle.particleEffect.gameObject != null) {

			// Only a stored sfx value of 0 disables the AudioSource; with no saved key the sound
			// stays on.
			if (PlayerPrefs.HasKey ("sfx")) {
				if (PlayerPrefs.GetInt ("sfx") == 0) {
					AudioSource source = phaserStartParticle.particleEffect.GetComponent<AudioSource> ();
					if (source != null) {
						source.enabled = false;
					}
				}
			}
		}
	}
}
