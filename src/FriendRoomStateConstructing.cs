/*
 * Runs a room's build timer. Enter shows a "CONSTRUCTING" overlay, starts a Timer from the room
 * cost's time and resumes any saved finish, pause and advanced time. Execute advances the fill bar
 * and countdown until the timer completes. On completion it clears all timing fields and destroys
 * the overlay and timer. It then moves unlock reward rooms to Generate and all other rooms to
 * Idle, creates a crew for crew rooms and raises HUD capacity for bin rooms.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;

public class FriendRoomStateConstructing : Framework.StateMachine.State
{
	private FriendRoomStateMachine _instance;
	private int constructionTime;

	private GameObject FG;

	private RoomDataStruct rds;

	public override void Enter()
	{
		base.Enter();
		_instance = GetMachine<FriendRoomStateMachine> ();

		_instance.roomState = FriendShipView.FriendRoomState.Construction;

		// The tag is set before the multi-room early return, so every cell of the room carries it.
		_instance.tag = "ConstructingRoom";

		if (_instance._uiSprite != null)
		{
			_instance._spriteRenderer.sprite = _instance._uiSprite;
		}

		if (_instance.isMultipleRoom && (_instance.getMultiRoomParentRowCol () != _instance._row + "," + _instance._col))
			return;

		_instance.svroomPrefab = _instance.createRoomAnimPrefab("CONSTRUCTING", new Color32(255,186,00,77));
		_instance.svroomPrefab.transform.Find("Canvas/Frame/BG").gameObject.SetActive(true);
		FG = _instance.svroomPrefab.transform.Find("Canvas/Frame/BG/FG").gameObject;
		_instance.timerText = _instance.svroomPrefab.transform.Find("Canvas/Frame/Timer").GetComponent<Text>();
		FG.GetComponent<Image>().fillAmount = 0;
		FG.GetComponent<Image>().color = Const.COLOR_SVROOM_FG_GREEN;
		
		int passedTime = 0;
		//Check if room has been assigned corresponding time
		if (_instance.finishTime > 0) {
			passedTime = _instance.finishTime;
		} else {
			SVPlayerManager.Instance ().SpawnCrew (_instance);
		}
		
		//Check if room is paused and has corresponding time
		int pausedTime = 0;
		if (_instance.pauseTime > 0) {
			pausedTime =  _instance.pauseTime;
		}
		
		rds = RoomStore.Instance.roomthumbnailDict [_instance.code]._roomData;
		// Cost time is multiplied by 60, so a value of 10 gives 600.
		constructionTime = rds.roomCost.time * 60;
		
		_instance._timer = new Timer (constructionTime,1, passedTime, pausedTime);
		_instance.finishTime = _instance._timer.getFinishTime ();
		
		if (pausedTime > 0) {
			_instance._timer.Pause ();
			_instance.pauseTime = _instance._timer.getPausedTime ();
		}
		
		if (_instance.advancedTime > 0) {
			_instance._timer.updateTimer(_instance.advancedTime);
		}
		
		if(_instance.getMultiRoomParentRowCol() == _instance._row + "," + _instance._col)
		{
			SessionRoomSavedData.Instance().saveRoomData(_instance);
		}
	}
	
	public override void Execute()
	{
		if (_instance.isMultipleRoom && (_instance.getMultiRoomParentRowCol () != _instance._row + "," + _instance._col))
		{
			_instance.ChangeState<FriendRoomStateIdle>();
			return;
		}
		
		if (_instance._timer.isTimerCompleted)
		{
			// Times are zeroed so the next state starts its own timer from scratch instead of
			// resuming this build.
			_instance.finishTime = 0;
			_instance.pauseTime = 0;
			_instance.advancedTime = 0;
			_instance.roomState = FriendShipView.FriendRoomState.Idle;
			
			if (FG != null) {
				FG.GetComponent<Image> ().fillAmount = 1;
			}
			Destroy(_instance.svroomPrefab);
			
			_instance._timer.Destroy();
			// The timer is nulled so later null checks in other states see no running timer.
			_instance._timer = null;
			
			if (_instance.roomType == FriendShipView.RoomType.UnlockRewardRoom) 
			{
				if(_instance.isRewardCollectedRoomTypeUnlock == false)
				{
					_instance.isRewardCollectedRoomTypeUnlock = true;
				}
				_instance.ChangeState<FriendRoomStateGenerate>();
			
			}
			else
			{
				_instance.ChangeState<FriendRoomStateIdle>();
				
				//increase ship's capacity
				if (_instance.roomType == FriendShipView.RoomType.BinCommandRoom || _instance.roomType == FriendShipView.RoomType.BinPowerRoom || _instance.roomType == FriendShipView.RoomType.BinResearchRoom)
				{
					Hud.Instance().UpdateAllResourceCapacityOfShipInHUD();
				}
			}
			
			// These branches run after the ChangeState call within the same Execute, so crew
			// creation and capacity changes happen whichever state was chosen.
			if (_instance.GetRoomType () == FriendShipView.RoomType.CrewRoom) 
			{
				SVPlayerStateMachine spsm = SVPlayerManager.Instance().CreateCrew(_instance.gameObject, true);
				spsm._crewRoomParent = _instance.gameObject;
				// The new crew's code is stored as both parentCrew and assignedCrew, and
				// playerAssigned keeps the crew's state machine.
				_instance.parentCrew = spsm.code;	
				_instance.playerAssigned = spsm;	
				_instance.assignedCrew = _instance.playerAssigned.code;
			}
			else if(_instance.GetRoomType () == FriendShipView.RoomType.BinCommandRoom)
			{
				Hud.Instance()._commandTotal += Const.BIN_COMMAND_CAPACITY;
			}
			else if(_instance.GetRoomType () == FriendShipView.RoomType.BinPowerRoom)
			{
				Hud.Instance()._powerTotal += Const.BIN_POWER_CAPACITY;
			}
			else if(_instance.GetRoomType () == FriendShipView.RoomType.BinResearchRoom)
			{
				Hud.Instance()._researchTotal += Const.BIN_RESEARCH_CAPACITY;
			}
			Hud.Instance().UpdateHUDData();
			
		}
		else
		{
			int time = _instance._timer.getRemainingTime ();
			// Fill updates only once some time has passed: 150 left out of 600 gives 0.75.
			if (time < constructionTime) {
				if (FG != null) {
					FG.GetComponent<Image> ().fillAmount = 1 - ((float)(time) / (float)constructionTime);
				}
			}
			
			if (_instance.timerText != null) {
				_instance.timerText.gameObject.SetActive (true);
				_instance.timerText.text = new Time_HHMMSS (_instance._timer.getRemainingTime (), true).formattedTime;
			}
		}
	}
	
	public override void Exit()
	{
		base.Exit();
		// Rebuilds room animations for the finished room on the way out.
		_instance.AddRoomAnimations();
	}
}
