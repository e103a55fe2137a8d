/*
 * Keeps its GameObject alive across scene loads, starting from Awake.
 */
using UnityEngine;

public class DoNotDestroy : MonoBehaviour {
	private void Awake() {
		DontDestroyOnLoad(gameObject);
	}
}
