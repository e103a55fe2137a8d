/*
 * Shows a drag ghost by loading the officer sprite for the given code (default "o11") and playing
 * the drag clip.
 */
using UnityEngine;

public class GhostPlayer : MonoBehaviour {
	public Animator anim_Ghost;
	public SpriteRenderer officerImage;
	public SVPlayerStateMachine stateMachine;

	public void PlayDragAnimation(string code = "o11")
	{
		officerImage.sprite = ResourceDatabase.Instance().GetSprite(code);
		anim_Ghost = anim_Ghost.GetComponent<Animator>();
		anim_Ghost.Play ("Drag Animation");
	}
}
