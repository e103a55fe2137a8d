/*
 * Idle state of a planet sector's state machine. On entry it unlocks the planet by level or rank
 * when the player qualifies, loads saved progress, may advance the progress stage after a won
 * mission, computes the completion fraction for the progress display and sets the status label. On
 * its first Execute it reads the saved planet state and hands off to the matching state, or to the
 * locked state when the planet is not unlocked. All data is read from and written to the shared
 * PSectorStateMachine, whose fields later states also read.
 */
using Framework.StateMachine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PSectorIdleState : State {
    //***      VARIABLE DECLARATION      ***/
    private PSectorStateMachine _instance;

    /// <summary>
    /// Makes the check in Execute run only once; it is set at the end of the first pass and not
    /// cleared anywhere in this class.
    /// </summary>
    private bool executeOnce = false;


    /**
    * Called on entry, this state looks for the sector ownership information from the passed
    * planet from the PSectorStateMachine.
    */
    public override void Enter() {
        base.Enter();
        // The machine holds the planet configuration and UI references, and every step below reads
        // or writes it, so it must be fetched first.
        _instance = GetMachine<PSectorStateMachine>();

        //	INITIALIZE STATE
        _instance.state = PSectorManager.SECTOR_STATE_SAVE.SECTOR_IDLE;

        // Read before the unlock checks below, so it holds what was saved when Enter began; a null
        // result takes the else branch near the end, which only shows the progress UI.
        PlanetSessionData planetSessionData = PlanetSessionSavedData.Instance().getPlanetData(_instance.planetCode);
        PlanetDataStruct planetDataStruct = _instance.planetDataStruct;
        _instance.label = planetDataStruct.label;

        // unlockType 0 compares the player's level and 1 compares rank points against unlockValue;
        // any other value unlocks nothing here. Meeting the bar saves the planet data and
        // increments the HUD's COUNTER_SYSTEM each time Enter runs while the condition holds.
        if(_instance.unlockType == 0) {
            // Unlock by level
            if(Hud.Instance()._currentLevel >= _instance.unlockValue) {
                PlanetSessionSavedData.Instance().SavePlanetData(_instance.planetCode);

                Hud.Instance().COUNTER_SYSTEM++;

                // Analytics
                Dictionary<string, System.Object> planetUnlockEventParams = new Dictionary<string, System.Object>();
                // Only the level path logs an analytics event, carrying the planet label and the
                // current level.
                planetUnlockEventParams.Add("Planet_name", _instance.label);
                planetUnlockEventParams.Add("Current_level", Hud.Instance()._currentLevel);
                STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.PLANET_UNLOCK_LEVEL, planetUnlockEventParams);
            }
        } else if(_instance.unlockType == 1) {  // Unlock by rank
            if(Hud.Instance()._rankPoints >= _instance.unlockValue) {
                PlanetSessionSavedData.Instance().SavePlanetData(_instance.planetCode);
                Hud.Instance().COUNTER_SYSTEM++;
            }
        }
        
        if(planetSessionData != null) {
            _instance.statusOfProgressReward = planetSessionData.statusOfProgressReward;
            _instance.isMissionWon = planetSessionData.isMissionWon;
            // Stored ints are cast straight to the enums, so saved values must line up with the
            // enum order.
            _instance.currentProgressStage = (PSectorStateMachine.ProgressStage)planetSessionData.currentProgressStage;
            _instance.currentProgressLevel = (PSectorStateMachine.ProgressLevel)planetSessionData.currentProgressLevel;
            bool showRewardNotif = false;

            // progressionLimits holds one mission count per stage, separated by '#'. The code
            // below reads entries 0, 1 and 2, so it needs at least three, and each must parse as
            // an int or int.Parse throws.
            string[] progressStageLimit = planetDataStruct.progressionLimits.Split('#');

            // Any stage below Count is still in progress; Count itself means every stage is done
            // and takes the branch further down.
            if((int)_instance.currentProgressStage < (int)PSectorStateMachine.ProgressStage.Count) {
                _instance.occupiedPanelObj.SetActive(false);
                _instance.lockedPanelObj.SetActive(false);

                if(_instance.progressRewardButtonGO != null)
                    _instance.progressRewardButtonGO.SetActive(true);

                if(!_instance.progressPanel.activeSelf)
                    _instance.progressPanel.SetActive(true);

                // Total mission count of the planet
                _instance.missionTotalCount = planetDataStruct.missionMaps.Split(',').Length;

                int missionCountTotal = 0;

                // Clamped to the last stage so the sum below never reads past the third limit.
                int index = planetSessionData.currentProgressStage;
                if(index >= (int)PSectorStateMachine.ProgressStage.Count) {
                    index = (int)PSectorStateMachine.ProgressStage.Count - 1;
                }

                // Sums the limits up to and including the current stage. With limits "3#4#5" and
                // stored stage 1, missionCountTotal is 3 + 4 = 7, the mission count at which that
                // stage ends.
                for(int i = 0; i <= index; i++) {
                    missionCountTotal += int.Parse(progressStageLimit[i]);
                }

                // A win is consumed once: the flag is cleared on both the machine and the session
                // data, and the session data is saved at the end of Enter, so re-entering does not
                // advance the stage twice.
                if(_instance.isMissionWon) {
                    planetSessionData.isMissionWon = _instance.isMissionWon = false;

                    // A missionNumber past the stage's end moves on to the next stage. With the
                    // total of 7 above and missionNumber 8, index 1 becomes 2 and the animator
                    // plays "Badge_3".
                    if(planetSessionData.missionNumber > missionCountTotal) {
                        int idx = (int)_instance.currentProgressStage;

                        // The increment can reach Count, which marks all stages as done; the new
                        // stage is saved immediately.
                        if(idx < (int)PSectorStateMachine.ProgressStage.Count) {
                            idx++;

                            _instance.progressAnim.Play("Badge_" + (idx + 1));
                            _instance.currentProgressStage = (PSectorStateMachine.ProgressStage)idx;
                            planetSessionData.currentProgressStage = idx;
                            PlanetSessionSavedData.Instance().UpdatePlanetData(planetSessionData);
                        }
                    }

                    // The reward notice is raised only after a win at stage three or later. It is
                    // acted on after the percentage is known.
                    if(planetSessionData.currentProgressStage >= (int)PSectorStateMachine.ProgressStage.StageThree) {
                        showRewardNotif = true;
                    }
                }

                // progressionIndex is the number of missions done within the current stage, found
                // by subtracting the earlier stages' limits. With limits "3#4#5", missionNumber 5
                // in stage two gives 5 - 3 = 2.
                if((int)_instance.currentProgressStage == (int)PSectorStateMachine.ProgressStage.StageOne) {
                    _instance.progressionIndex = planetSessionData.missionNumber;
                } else if(_instance.currentProgressStage == PSectorStateMachine.ProgressStage.StageTwo) {
                    int prevCount = int.Parse(progressStageLimit[0]);

                    _instance.progressionIndex = planetSessionData.missionNumber - prevCount;
                } else if(_instance.currentProgressStage == PSectorStateMachine.ProgressStage.StageThree) {
                    int prevCount = int.Parse(progressStageLimit[0]) + int.Parse(progressStageLimit[1]);

                    _instance.progressionIndex = planetSessionData.missionNumber - prevCount;
                } else if(_instance.currentProgressStage == PSectorStateMachine.ProgressStage.Count) {
                    _instance.progressionIndex = int.Parse(progressStageLimit[2]);
                    _instance.progressionTotalCount = _instance.progressionIndex;
                }

                int currentProgressIndex = (int)_instance.currentProgressStage;

                // The total is the current stage's own limit, and the index is capped at it so the
                // fraction never exceeds 1. With the example above the total is 4, giving 2 / 4 =
                // 0.5.
                if((int)_instance.currentProgressStage < (int)PSectorStateMachine.ProgressStage.Count) {
                    _instance.progressionTotalCount = int.Parse(progressStageLimit[currentProgressIndex]);

                    if(_instance.progressionIndex > _instance.progressionTotalCount)
                        _instance.progressionIndex = _instance.progressionTotalCount;
                        
                    PlanetSessionSavedData.Instance().UpdatePlanetData(planetSessionData);
                }
            } else if(_instance.currentProgressStage == PSectorStateMachine.ProgressStage.Count) {
                _instance.progressionIndex = int.Parse(progressStageLimit[2]);
                _instance.progressionTotalCount = _instance.progressionIndex;

                _instance.occupiedPanelObj.SetActive(false);
                _instance.lockedPanelObj.SetActive(false);

                if(_instance.progressRewardButtonGO != null)
                    _instance.progressRewardButtonGO.SetActive(true);

                if(!_instance.progressPanel.activeSelf)
                    _instance.progressPanel.SetActive(true);
            }

            // At stage Count both the index and the total are the last stage limit, so the
            // completed fraction is 1.
            _instance.percentageCompleted = (float)_instance.progressionIndex / _instance.progressionTotalCount;
            // Hands level, stage and fraction to the machine's SetPlanetProgress; the fraction
            // must already be computed here.
            _instance.SetPlanetProgress((int)_instance.currentProgressLevel, (int)_instance.currentProgressStage, _instance.percentageCompleted);
            
            // Automaticaly collect on 100% complete
            if(showRewardNotif && _instance.percentageCompleted >= 1.0f && _instance.currentProgressStage == PSectorStateMachine.ProgressStage.StageThree) {
                showRewardNotif = false;
                // The reward is claimed only when a win has just been consumed, the bar is full
                // and the stage is exactly stage three. The current progress level is recorded as
                // the reward status on both the machine and the session data before the reward
                // button handler runs.
                _instance.statusOfProgressReward = planetSessionData.statusOfProgressReward = (int)_instance.currentProgressLevel;
                
                _instance.OnClickProgressRewardsButton();
            }

            // Persists every change made above, including the cleared win flag and any new stage.
            PlanetSessionSavedData.Instance().UpdatePlanetData(planetSessionData);
        } else {
            // With no session data, only the progress UI is shown, and the progression fields keep
            // whatever the machine already held.
            _instance.occupiedPanelObj.SetActive(false);
            _instance.lockedPanelObj.SetActive(false);

            if(_instance.progressRewardButtonGO != null)
                _instance.progressRewardButtonGO.SetActive(true);

            if(!_instance.progressPanel.activeSelf)
                _instance.progressPanel.SetActive(true);
        }

        // Finds the child named StatusText. The locked state writes to the same label, so this
        // assignment must happen before Execute can hand off to it.
        _instance.planetStateLabel = _instance.transform.Find("StatusText").GetComponent<Text>();
        if(planetDataStruct.isMapAvailable) {
            // The label is filled from the localisation table and also registered with AddText
            // under the same key; the label turns white when a map is available and red otherwise.
            _instance.planetStateLabel.text = LocalizationManager.Instance.GetText("TAP_TO_PROBE");
            LocalizationManager.Instance.AddText(_instance.planetStateLabel, "TAP_TO_PROBE");
            _instance.planetStateLabel.color = Color.white;
        } else {
            _instance.planetStateLabel.text = LocalizationManager.Instance.GetText("ALERT_COMING_SOON");
            LocalizationManager.Instance.AddText(_instance.planetStateLabel, "ALERT_COMING_SOON");
            _instance.planetStateLabel.color = Color.red;
        }

        // Fleet Slot box
        if(_instance.fleetSlot != null) {
            // fleetsCountContentObj is hidden only when a fleet slot is assigned.
            _instance.fleetsCountContentObj.SetActive(false);
        }


        // Set the planet title
        PSectorManager.Instance().setSelectionTitleText();
    }

    /**
     * Called to update the state, checks if the sector is ready to change state or is a mission complete state
     */
    public override void Execute() {
        // Runs the hand-off once: an unlocked planet moves to the state matching its saved
        // planetState, and a planet that is not unlocked moves to PSectorLockedState.
        if(!executeOnce) {
            if(PlanetSessionSavedData.Instance().IsPlanetunlocked(_instance.planetCode)) {
                PlanetSessionData planetData = PlanetSessionSavedData.Instance().getPlanetData(_instance.planetCode);
                switch((PSectorManager.SECTOR_STATE_SAVE)planetData.planetState) {
                    case PSectorManager.SECTOR_STATE_SAVE.SECTOR_LOCKED:
                        _instance.ChangeState<PSectorLockedState>();
                        break;

                    case PSectorManager.SECTOR_STATE_SAVE.SECTOR_MISSION_ACTIVE:
                        _instance.ChangeState<PSectorMissionActiveState>();
                        break;

                    // A completed mission keeps the sector in this idle state.
                    case PSectorManager.SECTOR_STATE_SAVE.SECTOR_MISSION_COMPLETE:
                        break;

                    case PSectorManager.SECTOR_STATE_SAVE.SECTOR_PROBE_COMPLETE:
                        _instance.ChangeState<PSectorProbingCompleteState>();
                        break;

                    case PSectorManager.SECTOR_STATE_SAVE.SECTOR_PROBING:
                        _instance.ChangeState<PSectorProbingState>();
                        break;

                    case PSectorManager.SECTOR_STATE_SAVE.SECTOR_PVP_ACTIVE:
                        _instance.ChangeState<PSectorPVPActiveState>();
                        break;

                    // Idle and any unknown value are rewritten as SECTOR_IDLE and saved.
                    default:
                        planetData.planetState = (int)PSectorManager.SECTOR_STATE_SAVE.SECTOR_IDLE;
                        PlanetSessionSavedData.Instance().UpdatePlanetData(planetData);
                        break;	
                }
            }
            else {
                _instance.ChangeState<PSectorLockedState>();
            }

            executeOnce = true;
        }
    }

    /**
     * Called when a state is being exited to perform any last minute functionality.
     */
    public override void Exit() {
        base.Exit();
    }
}
