/*
 * Builds or rebuilds a room on a timer. Enter shows a "CONSTRUCTING" overlay and starts a Timer
 * for the construction time, resuming from a saved finishTime and pauseTime when present. It then
 * saves the room and schedules a notification. Execute fills the progress bar; on completion it
 * clears the timing fields, destroys overlay and timer, awards XP, reassigns characters and picks
 * the next state by room type. Exit adds room animations and plays the done sound; for the parent
 * cell it also checks the ship-full achievement and saves PlayerPrefs.
 */
using UnityEngine;
using Framework.StateMachine;
using System;
using UnityEngine.UI;

public class RoomStateConstructing : State
{
	private RoomStateMachine 		_ptrInstance;
	private GameObject 				_ptrGOProgressBar;
	private RoomDataStruct			_ptrRoomDataStructure;
	/// <summary>
	/// Construction length in seconds; the progress bar divides by it.
	/// </summary>
	private int 					_iConstructionTime;

	public RoomStateConstructing () {}
	
	public override void Enter ()
	{

		base.Enter();
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_CONSTRUCT_START,false,false,1.0f,false);

		_ptrInstance	= GetMachine<RoomStateMachine>();
		_ptrInstance.roomState = ShipView.RoomState.Construction;
		// Tag and state are set before the multi-cell check, so every cell of the room carries
		// them.
		_ptrInstance.tag = "ConstructingRoom";
		if (_ptrInstance.isMultipleRoom && _ptrInstance.getMultiRoomParentRowCol() != _ptrInstance._row + "," + _ptrInstance._col) {
			// do not process pl collect, pl return, call mg_collect, mg_return, finish constr or other player calls. 
			return;
		}
		_ptrInstance.svroomPrefab      = _ptrInstance.createRoomAnimPrefab("CONSTRUCTING", new Color32 (255, 186, 0, 77));
		_ptrInstance.svroomPrefab.transform.Find("Canvas/Frame/BG").gameObject.SetActive(true);
		_ptrInstance._textFieldTimer = _ptrInstance.svroomPrefab.transform.Find ("Canvas/Frame/Timer").GetComponent<Text>();
		_ptrGOProgressBar		= _ptrInstance.svroomPrefab.transform.Find ("Canvas/Frame/BG/FG").gameObject;
		_ptrGOProgressBar.GetComponent<Image>().fillAmount = 0.0f;
		_ptrGOProgressBar.GetComponent<Image>().color = Const.COLOR_SVROOM_FG_GREEN;

		int _iTimeOfConstructinn = 0;
		// A positive finishTime means construction is resuming and is passed to the Timer; only a
		// fresh start spawns crew.
		if (_ptrInstance.finishTime > 0) {
			_iTimeOfConstructinn = _ptrInstance.finishTime;
		} else {
			// spawn crew characters
			SVPlayerManager.Instance().SpawnCrew(_ptrInstance);
		}
	int pauseTime = 0;
	if (_ptrInstance.pauseTime > 0) {
		pauseTime = _ptrInstance.pauseTime;		
	}
		_ptrRoomDataStructure = RoomStore.Instance.roomthumbnailDict[_ptrInstance.code]._roomData;
		// IsUserA players and those above GetABTestMinLvl use roomCost.time times 60; the rest get
		// GetABTestRoomConstructionTimer.
		if (MainDriver.Instance().IsUserA) {
			_iConstructionTime = _ptrRoomDataStructure.roomCost.time * 60;
		} else if (Hud.Instance()._currentLevel <= MainDriver.Instance().GetABTestMinLvl()) {
			_iConstructionTime = MainDriver.Instance().GetABTestRoomConstructionTimer();
		} else {
			_iConstructionTime = _ptrRoomDataStructure.roomCost.time * 60;
		}
		_ptrInstance._timer = new Timer (_iConstructionTime, 1, _iTimeOfConstructinn, pauseTime);
		_ptrInstance.finishTime = _ptrInstance._timer.getFinishTime ();
		if (pauseTime > 0) {
			_ptrInstance._timer.Pause ();
			_ptrInstance.pauseTime = _ptrInstance._timer.getPausedTime();
		}
		if (_ptrInstance.advancedTime > 0) {
			_ptrInstance._timer.updateTimer(_ptrInstance.advancedTime);
		}
		// update time when extra characters are assigned
		if (_ptrInstance.assignedCharacters != null && _ptrInstance.assignedCharacters.Count>1 && _ptrInstance.advancedTime==0) {
			int factor = _ptrInstance.assignedCharacters.Count;
			int remTime = _ptrInstance._timer.getRemainingTime();
			_ptrInstance._timer.updateTimer(remTime - (remTime/factor));
		}
		
		SessionRoomSavedData.Instance().SaveRoomData (_ptrInstance);
		_ptrInstance.EnableDisableRoomAnimationBasedOnAssignedCharacter ();	
		Utility.ScheduleNotification(Utility.NOTIFICATION_TYPE.ROOM_CONSTRUCTION,_ptrInstance._timer.getRemainingTime(),_ptrInstance.label,_ptrInstance.code);
	}
	
	public override void Execute ()
	{
		if (_ptrInstance.isMultipleRoom && _ptrInstance.getMultiRoomParentRowCol() != _ptrInstance._row + "," + _ptrInstance._col) {
			// do not process pl collect, pl return, call mg_collect, mg_return, finish constr or other player calls. 
			return;
		}
		if (_ptrInstance._timer != null) {
			if (_ptrInstance._timer.isTimerCompleted) {
				// handle training room completion
				if (_ptrInstance.IsTrainingRoom()) {
					ShipView.Instance()._tileToZoom = null;
				}
				Hud.Instance().UpdateRewardsXP(Hud.XP_ROOM_CONSTRUCTED);
				// Clearing these stops a later RoomStateAssisgned.Enter from handing the
				// construction's finish, pause or advance values to its Timer.
				_ptrInstance.finishTime = 0;
				_ptrInstance.pauseTime	= 0;
				_ptrInstance.advancedTime = 0;
				_ptrInstance.roomState = ShipView.RoomState.Idle;
				
				if (_ptrGOProgressBar != null) {
					_ptrGOProgressBar.GetComponent<Image>().fillAmount = 1.0f;
				}

				GameObject.Destroy (_ptrInstance.svroomPrefab);
				// Nulling the timer makes later Execute calls skip this block, including for crew
				// rooms where this room's own state is not changed here.
				_ptrInstance._timer.Destroy();
				_ptrInstance._timer 	  = null;

				if(Hud.Instance().go_RoomOptionsPanel.activeInHierarchy)
				{
					Hud.Instance().ShowRoomOptions(false, null);
				}
				
				// reassign all characters
				SVPlayerManager.Instance().ReassignAllCCharacters(_ptrInstance);


				// Reward rooms mark their reward as collected and move to RoomStateGenerate.
				if(_ptrInstance.roomType == ShipView.RoomType.UnlockRewardRoom)
				{
					if(_ptrInstance.isRewardCollectedRoomTypeUnlock == false)
						_ptrInstance.isRewardCollectedRoomTypeUnlock = true;
					_ptrInstance.ChangeState<RoomStateGenerate>();
				}
				else if (_ptrInstance.GetRoomType() == ShipView.RoomType.CrewRoom) {
					// spawn and assign crew person once this room is rebuilt complete
					RoomStateMachine _ptrParentCR = ShipView.Instance().getParentRoom(_ptrInstance.gameObject).GetComponent<RoomStateMachine>();
					_ptrParentCR.ChangeState<RoomStateIdle>();
					SVPlayerStateMachine _ptrSVPSM = SVPlayerManager.Instance().CreateCrew(_ptrInstance.gameObject);
					_ptrSVPSM._crewRoomParent = _ptrInstance.gameObject;
					_ptrInstance.parentCrew = _ptrSVPSM.code;
					_ptrInstance.playerAssigned = _ptrSVPSM;
					_ptrInstance.assignedCrew = _ptrInstance.playerAssigned.code;
				} else {
					// Other rooms go idle and add their income to storage capacity before the HUD
					// capacity refresh.
					_ptrInstance.ChangeState<RoomStateIdle>();
					_ptrInstance.UpdateStorageRoomCapacity(_ptrRoomDataStructure.GetIncome());
					//refresh data if there are houses with storage income
					Hud.Instance().UpdateAllResourceCapacityOfShipInHUD();
				}
				Hud.Instance().ShowPopUpMsg("CONSTRUCTION_SUCCESSFUL_MSG", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_NORMAL);
				QuestManager.Instance().checkRoomConstruct(_ptrInstance);
				// Increase the count of the AchievementsType for specific rooms built. 
				AchievementManager.Instance().BuildSpecificRoom(_ptrInstance);

				Hud.Instance().UpdateHUDData();

			} else {
				int remainingTime = _ptrInstance._timer.getRemainingTime();
				// Same fill rule as the work cycle: 7200 seconds with 1800 left gives 0.75.
				if (remainingTime < _iConstructionTime && _ptrGOProgressBar != null) {
					_ptrGOProgressBar.GetComponent<Image>().fillAmount = 1.0f - ((float)remainingTime / (float)_iConstructionTime);
				}
				if (_ptrInstance._textFieldTimer != null) {
					_ptrInstance._textFieldTimer.gameObject.SetActive(true);
					_ptrInstance._textFieldTimer.text = new Time_HHMMSS(_ptrInstance._timer.getRemainingTime(),true).formattedTime; 
				}
			}
		}
	}
	
	public override void Exit	()
	{
		base.Exit ();
		_ptrInstance.AddRoomAnimations();

		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_CONSTRUCTION_DONE, false, false, 1.0f, false);
		
		if (_ptrInstance.isMultipleRoom && _ptrInstance.getMultiRoomParentRowCol() != _ptrInstance._row + "," + _ptrInstance._col) {
			// do not process pl collect, pl return, call mg_collect, mg_return, finish constr or other player calls. 
			return;
		}
		// Runs once at least half the ship's rooms are placed, for example 10 of 20.
		if ((Ship.Instance().placedRoomsList.Count >= 0.5f * Ship.Instance()._roomsList.Count)) {
			AchievementManager.Instance().CheckShipFullAchievement (Ship.Instance().placedRoomsList.Count,Ship.Instance()._roomsList.Count);
		}
		PlayerPrefs.Save(); // this is to avoid data corruption if game crashes
	}	

}
