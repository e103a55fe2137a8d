/*
 * Holds two music objects and two sound-effect objects; each private method switches its pair so
 * that only the second object of the pair stays active.
 */
using UnityEngine;

public class SFX_Controller : MonoBehaviour {
	public GameObject audioSource_1;
	public GameObject audioSource_2;
	public GameObject audioSFX_1;
	public GameObject audioSFX_2;
	AudioSource sfxManager;
    
	private void MusciTwoInit()
	{
		audioSource_1.SetActive(false);
		audioSource_2.SetActive(true);
	}

	private void SFXTwoInit()
	{
		audioSFX_2.SetActive(true);
		audioSFX_1.SetActive(false);
	}
}
