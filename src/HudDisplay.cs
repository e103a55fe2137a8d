/*
 * Attaches a component to a scene object whose Start does nothing.
 */
using UnityEngine;

public class HudDisplay : MonoBehaviour
{

	void Start(){
	}

}
