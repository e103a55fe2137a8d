using UnityEngine;

/// <summary>
/// Keeps its object (and the object's root) alive across scene loads; SoundManager puts it on
/// the "Sounds" object that holds the playing clips.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
