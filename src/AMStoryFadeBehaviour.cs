/*
 * EnableParent deactivates the parent object, FadeIn disables the fade Animator, and the other two
 * methods do nothing.
 */
using UnityEngine;

public class AMStoryFadeBehaviour : MonoBehaviour
{
	public Animator animFade;

	public AMStoryFadeBehaviour()
	{
	}

	public void EnableParent()
	{
		base.transform.parent.gameObject.SetActive(false);
	}

	public void startPlanetMovement()
	{
	}

	public void FadeIn()
	{
		this.animFade.enabled = false;
	}

	public void FadeOut()
	{
	}
}
