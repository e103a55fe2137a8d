/*
 * Holds an officer in the training animation until training ends, then applies the result and
 * returns the officer to a static room. Enter marks the story manager's officer as busy when it is
 * this officer and the story icon is showing. Execute finishes training once finishTrainTime is
 * zero or earlier than the timer's current time. Finishing updates the skills, clears the job,
 * frees the story officer, sets the state to idle, assigns a static room and saves the officer's
 * data.
 */
using UnityEngine;

public class SVPlayerStateTraining : Framework.StateMachine.State
{
	private SVPlayerStateMachine _instance;
  int timeToChangeAnimation = 6;
  Timer timer;

  public override void Enter()
	{
		base.Enter();
		
		_instance = GetMachine<SVPlayerStateMachine>();
		
		_instance.playerState = Const.CHARACTER_STATE.TRAINING;

    _instance.playAnimation(21);

    SV_OfficerStorymanager storymanager = SV_OfficerStorymanager.Instance();
    if (storymanager != null && storymanager.storyIcon != null && storymanager.storyIcon.activeInHierarchy && storymanager.selectedOfficerCode.Equals(_instance.code)) {
    	storymanager.isOfficerFree = false;
    }

    timer = new Timer(timeToChangeAnimation, 10);
  }
  
  public override void Execute()
	{
    if (timer != null) {
      if (_instance.isUnderTraining &&
        (_instance.finishTrainTime == 0 || _instance.finishTrainTime < timer.getCurrentTime()))
      {
          SVPlayerManager.Instance().UpdateTrainingSkills(_instance);

          _instance.isUnderTraining = false;
          _instance.jobAssigned = string.Empty;
          // The story officer that Enter marked busy is free again for the story's steps.
          if (SV_OfficerStorymanager.Instance().selectedOfficerCode.Equals(_instance.code)) {
            SV_OfficerStorymanager.Instance().isOfficerFree = true;
          }

          _instance.playerState = Const.CHARACTER_STATE.IDLE;

          int roomType = 23;
		  	// An officer with a recorded static room is reassigned to that room type, parsed from
		  	// the stored value; any other officer is assigned to the bridge room.
		  	if (ShipView.Instance().shipOfficerManager.officerAssignedToStaticRoom.Contains(_instance.code)) {
            roomType = int.Parse(ShipView.Instance().shipOfficerManager.officerAssignedToStaticRoom[_instance.code].ToString());
        	ShipView.Instance().shipOfficerManager.assigneOfficerToStaticRoom((ShipView.RoomType)roomType, _instance);
          } else {
            roomType = (int)ShipView.Instance().shipOfficerManager.getRandomStaticRoom(false);
			ShipView.Instance().shipOfficerManager.assigneOfficerToStaticRoom(ShipView.RoomType.BridgeRoom, _instance);
		  }

          SessionOfficerSavedData.Instance().UpdateOfficerData(_instance);
      } else
      {
        // While training continues, a PATROL move type is changed to ENTERED_ROOM.
        if (_instance.currentMoveTypeState == SVPlayerStateMachine.EMoveType.PATROL) {
          _instance.currentMoveTypeState = SVPlayerStateMachine.EMoveType.ENTERED_ROOM;
        }
      }
    }
  }	
	public override void Exit()
	{
		base.Exit();
	}
}
