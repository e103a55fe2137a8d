/*
 * Animation event target that collapses the player info HUD for its current player once the hide
 * animation finishes.
 */
using UnityEngine;

public class PlayerHUDAnimationEvent : MonoBehaviour {

	public void OnPlayerHUDHideAnimationComplete () {
		AwayMissionPlayerInfoHud.Instance ().isExpanded = false;
		AwayMissionPlayerInfoHud.Instance ().ExpandPlayerInfoHUD (false, AwayMissionPlayerInfoHud.Instance ().currentPlayerName);
	}
}
