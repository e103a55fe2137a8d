/*
 * Runs a room's production cycle once crew is assigned. Enter builds a "GENERATING" overlay with a
 * progress bar and timer text, a hidden collectible icon, the boost-room list and a hurry timer,
 * then starts the work Timer on the shared RoomStateMachine and schedules a notification. On each
 * Execute, the four generating room types are passed to CheckRoomType. CheckRoomType fills the bar
 * until the timer completes, then shows the icon, pops a message and removes the overlay. In
 * multi-cell rooms only the parent cell does this work; other cells just take the state and
 * sprite.
 */
using UnityEngine;
using Framework.StateMachine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class RoomStateAssisgned : State
{
	private  RoomStateMachine 		_ptrInstance;
	/// <summary>
	/// Created fresh in Enter for generating rooms and kept inactive until the work timer
	/// completes. Activating it is what stops CheckRoomType from running its completion steps a
	/// second time.
	/// </summary>
	private  GameObject					_ptrGOCollectibleIcon;
	private  GameObject 				_ptrGOProgressBar;
	/// <summary>
	/// Length of one work cycle in seconds, used as the divisor for the progress bar fill.
	/// </summary>
	private  int								_iWorkScheduleTime;
	
	public RoomStateAssisgned () {}
	
	/// <summary>
	/// Relies on Enter having created the collectible icon, which holds for the four generating
	/// types that Execute sends here. While the timer runs it updates the bar and text. On the
	/// first call that sees the timer completed it runs the completion steps; the now-active icon
	/// then blocks every later pass.
	/// </summary>
	private void CheckRoomType () {
		if (_ptrInstance._timer != null && !_ptrGOCollectibleIcon.activeInHierarchy) {
			if (_ptrInstance._timer.isTimerCompleted) {
				_ptrInstance.finishTime = _ptrInstance._timer.getFinishTime() - _ptrInstance._timer.getRemainingTime();
				_ptrGOCollectibleIcon.SetActive(true);
				_ptrInstance.ShowIndicatorForResourceReadyStatus();
				if (_ptrInstance.roomType == ShipView.RoomType.ProbeRoom) {
					Hud.Instance().ShowPopUpMsg("POPUP_PROBE_GENERATED", 2.0f, Const.COLOR_COLLECTIBLES);
					// Probe rooms release their characters on completion through
					// ReassignAllCCharacters; the other generating rooms keep theirs.
					SVPlayerManager.Instance().ReassignAllCCharacters(_ptrInstance);
				} else if (_ptrInstance.roomType == ShipView.RoomType.CommandGenRoom) {
					Hud.Instance().ShowPopUpMsg("POPUP_COMAND_GENERATED", 2.0f, Const.COLOR_COLLECTIBLES);
				} else if (_ptrInstance.roomType == ShipView.RoomType.ResearchGenRoom) {
					Hud.Instance().ShowPopUpMsg("POPUP_RESEARCH_GENERATED", 2.0f, Const.COLOR_COLLECTIBLES);
				} else if (_ptrInstance.roomType == ShipView.RoomType.PowerGenRoom) {
					Hud.Instance().ShowPopUpMsg("POPUP_POWER_GENERATED", 2.0f, Const.COLOR_COLLECTIBLES);
				}
				
				// Removes any open RushAlertPopUp once the cycle is complete and clears PopUp's
				// exists flag to match.
				if (GameObject.Find("RushAlertPopUp") != null) {
					GameObject go = GameObject.Find("RushAlertPopUp");
					GameObject.Destroy(go);	
					PopUp.Instance().SetPopupExistsStatus(false);
				}
				
				if(Hud.Instance().go_RoomOptionsPanel.activeInHierarchy)
				{
					Hud.Instance().ShowRoomOptions(false, null);
				}
				// Removes the "GENERATING" overlay that Enter built.
				if (_ptrInstance.svroomPrefab != null) {
					GameObject.Destroy(_ptrInstance.svroomPrefab);
				}
				// Saves only when this cell's row,col string matches the multi-room parent string.
				if (_ptrInstance.getMultiRoomParentRowCol() == _ptrInstance._row + "," + _ptrInstance._col) {
					SessionRoomSavedData.Instance().SaveRoomData(_ptrInstance);
				}
			} else {
				int remainingTime = _ptrInstance._timer.getRemainingTime();
				if (remainingTime < _iWorkScheduleTime && _ptrGOProgressBar != null) {
					// Example: a 3600-second cycle with 900 seconds left fills 1 - 900/3600 =
					// 0.75. While remaining time is not below the cycle length, the bar keeps the
					// 0 set in Enter.
					_ptrGOProgressBar.GetComponent<Image>().fillAmount = 1.0f - ((float)remainingTime / (float)_iWorkScheduleTime);
				}
				if (_ptrInstance._textFieldTimer != null) {
					_ptrInstance._textFieldTimer.gameObject.SetActive(true);
					_ptrInstance._textFieldTimer.text = new Time_HHMMSS(remainingTime, true).formattedTime; 
				}
			}
		}
	}

	public override void Enter ()
	{
		base.Enter ();
		
		_ptrInstance	= GetMachine<RoomStateMachine>();
		_ptrInstance.roomState = ShipView.RoomState.Assigned;
        // set roomtype ui icon
		if(_ptrInstance._uiSprite != null)
		{
			_ptrInstance._spriteRenderer.sprite = _ptrInstance._uiSprite;
		}
		
		// Cells other than the multi-room parent stop here, after state and sprite are set, so
		// every cell looks assigned but only the parent runs the timer.
		if (_ptrInstance.isMultipleRoom && _ptrInstance.getMultiRoomParentRowCol() != _ptrInstance._row + "," + _ptrInstance._col) {
			// do not process pl collect, pl return, call mg_collect, mg_return, finish constr or other player calls. 
			return;
		}
		if (_ptrInstance.GetRoomType() == ShipView.RoomType.CommandGenRoom || _ptrInstance.GetRoomType() == ShipView.RoomType.PowerGenRoom || _ptrInstance.GetRoomType() == ShipView.RoomType.ResearchGenRoom || _ptrInstance.GetRoomType() == ShipView.RoomType.ProbeRoom) {
			_ptrInstance.svroomPrefab      = _ptrInstance.createRoomAnimPrefab("GENERATING", new Color32 (0, 0, 10, 30));
			_ptrInstance.svroomPrefab.transform.Find("Canvas/Frame/BG").gameObject.SetActive(true);
			_ptrGOProgressBar		= _ptrInstance.svroomPrefab.transform.Find ("Canvas/Frame/BG/FG").gameObject;
			_ptrInstance._textFieldTimer = _ptrInstance.svroomPrefab.transform.Find ("Canvas/Frame/Timer").GetComponent<Text>();
			_ptrGOProgressBar.GetComponent<Image>().fillAmount = 0.0f;
			_ptrGOProgressBar.GetComponent<Image>().color = Const.COLOR_SVROOM_FG_GREEN;

			// DestroyImmediate removes an icon left from an earlier entry at once, not at frame
			// end. This way only one child named "collectibleIcons" exists when
			// RoomStateCollection.Exit looks it up by that name.
			if (_ptrGOCollectibleIcon != null) { 
				GameObject.DestroyImmediate (_ptrGOCollectibleIcon);
			}
			_ptrGOCollectibleIcon = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/ShipView/collectibleIcons"));
			_ptrGOCollectibleIcon.name = "collectibleIcons";
			_ptrGOCollectibleIcon.transform.SetParent(_ptrInstance.transform);
			_ptrGOCollectibleIcon.transform.SetAsFirstSibling ();
			// The collider spans the whole multi-room footprint with zero offset, so a tap
			// anywhere on the room reaches the icon.
			_ptrGOCollectibleIcon.GetComponent<BoxCollider2D> ().size = new Vector2 (_ptrInstance.multiRoomWidth, _ptrInstance.multiRoomHeight);
			_ptrGOCollectibleIcon.GetComponent<BoxCollider2D> ().offset = new Vector2 (0f, 0f);
			// Places the icon half the width across and 1 minus half the height down; a 2x2 room
			// gives local position (1, 0, 0.5).
			float _iWidth  = 0.5f * _ptrInstance.multiRoomWidth;
			float _iHeight = 1.0f + (-0.5f * _ptrInstance.multiRoomHeight);
			_ptrGOCollectibleIcon.transform.localPosition = new Vector3 (_iWidth, _iHeight, 0.5f);
			_ptrGOCollectibleIcon.transform.localScale    = new Vector3 (1f, 1f, 1f);
			// Stays hidden until CheckRoomType sees the timer complete; only the child matching
			// the room type is switched on.
			_ptrGOCollectibleIcon.SetActive(false);
			if (_ptrInstance.GetRoomType() == ShipView.RoomType.CommandGenRoom) {
				_ptrGOCollectibleIcon.transform.Find("Command").gameObject.SetActive(true);
			} else if (_ptrInstance.GetRoomType() == ShipView.RoomType.PowerGenRoom) {
				_ptrGOCollectibleIcon.transform.Find("Power").gameObject.SetActive(true);
			} else if (_ptrInstance.GetRoomType() == ShipView.RoomType.ResearchGenRoom) {
				_ptrGOCollectibleIcon.transform.Find("Research").gameObject.SetActive(true);
			} else if (_ptrInstance.GetRoomType() == ShipView.RoomType.ProbeRoom) {
				_ptrGOCollectibleIcon.transform.Find("Probe").gameObject.SetActive(true);
			}

			//Stores the Adjacent rooms connected to this room on load.
			if (_ptrInstance.GetRoomType() != ShipView.RoomType.ProbeRoom) {
				// Rebuilt on each entry from the parent room's adjacent rooms, keyed as code_index
				// with duplicates skipped. Probe rooms keep whatever list they already had.
				_ptrInstance.boostRoomsListConnected = new List<string>();
				List<RoomStateMachine> 	_roomsListConnected = Ship.Instance().getAdjecentRooms(ShipView.Instance().getParentRoom(_ptrInstance.gameObject).GetComponent<RoomStateMachine>());
				for(int i = 0 ; i <_roomsListConnected.Count ; i++){
					if(!_ptrInstance.boostRoomsListConnected.Contains(_roomsListConnected[i].code+"_"+_roomsListConnected[i]._index))
					{
						_ptrInstance.boostRoomsListConnected.Add(_roomsListConnected[i].code+"_"+_roomsListConnected[i]._index);
					}
				}
			}

		}
		
		// schedule for boost of energy 
		if(_ptrInstance._hurryTimer == null && _ptrInstance._hurryActive == false)
		{
			// A hurry timer is made only when none exists and no hurry is active. A saved
			// hurryRechargeFinishTime above 0 is passed in, and the new timer's finish time is
			// written back to the machine.
			int localTimeFinish = 0;
			if (_ptrInstance.hurryRechargeFinishTime > 0) {
				localTimeFinish = _ptrInstance.hurryRechargeFinishTime;
			} 
			_ptrInstance._hurryTimer = new Timer(_ptrInstance.hurryExploitTimer,121,localTimeFinish);
			_ptrInstance.hurryRechargeFinishTime = _ptrInstance._hurryTimer.getFinishTime();
		}
	// A positive saved finishTime or pauseTime is handed to the new Timer; otherwise 0 is passed
	// for each.
	int _iRingoFinishTime = 0;
	if (_ptrInstance.finishTime > 0) {
		_iRingoFinishTime = _ptrInstance.finishTime;	
	}
	int pauseTime = 0;
	if (_ptrInstance.pauseTime > 0) {
		pauseTime = _ptrInstance.pauseTime;		
	}
		RoomThumbnail _rTHumbnail = RoomStore.Instance.roomthumbnailDict[_ptrInstance.code];

		// Only players who have not done the tutorial room rush, are not IsUserA and are at or
		// below GetABTestMinLvl get GetABTestRoomConstructionTimer. Everyone else gets the room's
		// recurring income time times 60, so 5 becomes 300.
		if (MainDriver.Instance().IsRoomRushDoneInTutorial()) {
			_iWorkScheduleTime = _rTHumbnail._roomData.roomRecurringIncome.time * 60;
		} else if (MainDriver.Instance().IsUserA) {
			_iWorkScheduleTime = _rTHumbnail._roomData.roomRecurringIncome.time * 60;
		} else if (Hud.Instance()._currentLevel <= MainDriver.Instance().GetABTestMinLvl()) {
			_iWorkScheduleTime = MainDriver.Instance().GetABTestRoomConstructionTimer();
		} else {
			_iWorkScheduleTime = _rTHumbnail._roomData.roomRecurringIncome.time * 60;
		}
		_ptrInstance._timer = new Timer (_iWorkScheduleTime, 1, _iRingoFinishTime, pauseTime);
		// finishTime mirrors the running timer; RoomStateCollection resets it to 0 after
		// collection so the next entry starts anew.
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
		
		// The notification delay is the remaining time after the pause, advance and crew
		// adjustments above.
		if (_ptrInstance.GetRoomType() == ShipView.RoomType.CommandGenRoom) {
			Utility.ScheduleNotification(Utility.NOTIFICATION_TYPE.RESOURCE_GENERATION_FINISHED,_ptrInstance._timer.getRemainingTime(),"Command",_ptrInstance.code);
		} else if (_ptrInstance.GetRoomType() == ShipView.RoomType.PowerGenRoom) {
			Utility.ScheduleNotification(Utility.NOTIFICATION_TYPE.RESOURCE_GENERATION_FINISHED,_ptrInstance._timer.getRemainingTime(),"Power",_ptrInstance.code);
		} else if (_ptrInstance.GetRoomType() == ShipView.RoomType.ResearchGenRoom) {
			Utility.ScheduleNotification(Utility.NOTIFICATION_TYPE.RESOURCE_GENERATION_FINISHED,_ptrInstance._timer.getRemainingTime(),"Research",_ptrInstance.code);
		} else if (_ptrInstance.GetRoomType() == ShipView.RoomType.ProbeRoom) {
			Utility.ScheduleNotification(Utility.NOTIFICATION_TYPE.RESOURCE_GENERATION_FINISHED,_ptrInstance._timer.getRemainingTime(),"Probe",_ptrInstance.code);
		}
		if (_ptrInstance.IsParentRoom()) {
			SessionRoomSavedData.Instance().SaveRoomData(_ptrInstance);
		}
	}
	
	public override void Execute ()
	{
		if (_ptrInstance.isMultipleRoom && _ptrInstance.getMultiRoomParentRowCol() != _ptrInstance._row + "," + _ptrInstance._col) {
			// do not process pl collect, pl return, call mg_collect, mg_return, finish constr or other player calls. 
			return;
		}
		// A Fire-selected room with no timer is moved to RoomStateDecay, yet the rest of this
		// Execute call still runs.
		if (_ptrInstance._roomSelectionType == RoomStateMachine.RoomSelectionType.Fire) {
			if (_ptrInstance._timer==null) {
				_ptrInstance.ChangeState<RoomStateDecay>();
			}		
		}
		if (_ptrInstance.GetRoomType() == ShipView.RoomType.ProbeRoom || _ptrInstance.GetRoomType() == ShipView.RoomType.CommandGenRoom || _ptrInstance.GetRoomType() == ShipView.RoomType.PowerGenRoom || _ptrInstance.GetRoomType() == ShipView.RoomType.ResearchGenRoom) {
			CheckRoomType ();
		}
		ShipView.Instance().TextUpDown(_ptrInstance, 0.25f);
		_ptrInstance.EnableDisableRoomAnimationBasedOnAssignedCharacter ();
		// During the rush wait period the bar, its background and the timer text are hidden; the
		// activeSelf check makes this happen only once.
		if (_ptrInstance._rushWaitPeriod && _ptrGOProgressBar != null && _ptrGOProgressBar.activeSelf) {
			_ptrGOProgressBar.gameObject.SetActive(false);
			_ptrInstance.svroomPrefab.transform.Find("Canvas/Frame/BG").gameObject.SetActive(false);
			_ptrInstance._textFieldTimer.enabled = false;
		}
	}

	
	public override void Exit	()
	{
		base.Exit ();
	}	
}
