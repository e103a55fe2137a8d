/*
 * Showing the panel calls the PvP-entry UI toggle with false. Hiding it, only in online battle
 * mode, hides the waiting panel if shown and calls the PvP-exit toggle.
 */
using UnityEngine;

public class LobbyPanelUnet : MonoBehaviour {
	
	void OnEnable()
	{
		FBOnlineGameplayHandler.Instance().EnableDisableUIElementsEntryToPVP(false);
	}
	void OnDisable()
	{
		if(PSectorManager.isOnlineBattleMode)
		{
			if(FleetBattleUIManager.Instance().waitingPanelUNET.activeSelf)
			{
				FleetBattleUIManager.Instance().waitingPanelUNET.SetActive(false);
			}
			FBOnlineGameplayHandler.Instance().EnableDisableUIElementsExitFromPVP();
		}
	}
}
