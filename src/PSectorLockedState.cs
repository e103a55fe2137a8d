using Framework.StateMachine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the unlock requirement and hides the progress UI until the machine reports an unlock.
/// </summary>
public class PSectorLockedState : State {
    //***      VARIABLE DECLARATION      ***/
    private PSectorStateMachine _instance;

    /**
     * Called on entry, this state looks for the sector ownership information from the passed
     * planet and initializes lock colors if the sector is actually locked.
     */
    public override void Enter() {
        base.Enter();
        _instance = GetMachine<PSectorStateMachine>();

        //  INITIALIZE STATE
        _instance.state = PSectorManager.SECTOR_STATE_SAVE.SECTOR_LOCKED;

        PlanetDataStruct planetDataStruct = _instance.planetDataStruct;
        // Any unlock type other than 0 is shown as a rank requirement.
        if(planetDataStruct.unlocktype == 0) // Unlock by Level
            _instance.planetStateLabel.text = LocalizationManager.Instance.GetText("UNLOCK_LEVEL") + " " + planetDataStruct.unlockvalue;
        else // Unlock by Rank
            _instance.planetStateLabel.text = LocalizationManager.Instance.GetText("REQUIRED") + " " + planetDataStruct.unlockvalue + " " + LocalizationManager.Instance.GetText("RANK_UNLOCK");

        // A sector without a map shows "coming soon" instead of the requirement; only this text is
        // registered for language changes.
        if(!planetDataStruct.isMapAvailable) {
            _instance.planetStateLabel.text = LocalizationManager.Instance.GetText("ALERT_COMING_SOON");
            LocalizationManager.Instance.AddText(_instance.planetStateLabel, "ALERT_COMING_SOON");
        }
        _instance.planetStateLabel.color = Color.red;

        _instance.lockedPanelObj.SetActive(true);
        _instance.progressPanel.SetActive(false);
        // Unlike the idle state, this call does not check for null, so progressRewardButtonGO must
        // be assigned.
        _instance.progressRewardButtonGO.SetActive(false);
    }

    /**
     * Called to update the state, checks if the sector is ready to change state.
     */
    public override void Execute() {
        if(_instance.isPlanetUnLocked) {
            // The flag is cleared before changing state so the unlock is handled only once.
            _instance.isPlanetUnLocked = false;
            _instance.ChangeState<PSectorIdleState>();
        }
    }

    /**
     * Called when a state is being exited to perform any last minute functionality.
     */
    public override void Exit() {
        base.Exit();
    }
}
