/*
 * Drives a friend-ship room through a recurring production cycle. Enter builds a progress overlay
 * and a hidden collectible icon for generating rooms and records the neighbouring rooms. It then
 * starts a Timer from the room's income time, restoring any saved finish, pause and advanced time.
 * Execute redraws the fill bar and countdown each tick until the timer completes, then reveals the
 * icon, shows a popup, removes the overlay and saves. Only the cell whose row,col matches the
 * multi-room parent does this work, and other cells of a multi-cell room drop to Idle.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;

public class FriendRoomStateAssisgned : Framework.StateMachine.State {
	private FriendRoomStateMachine _instance;

	/// <summary>
	/// Holds the collectibleIcons child created in Enter; Execute uses its active flag to tell
	/// whether the finished cycle has already been handled.
	/// </summary>
	public GameObject _collectibleIcon;

	/// <summary>
	/// Cycle length passed to the Timer, also used as the denominator of the fill bar in Execute.
	/// </summary>
	private int workScheduleTime;

	private Image FG;

	public override void Enter()
	{
		base.Enter();
		_instance = GetMachine<FriendRoomStateMachine> ();
		_instance.roomState = FriendShipView.FriendRoomState.Assigned;
		if (_instance._uiSprite != null)
		{
			_instance._spriteRenderer.sprite = _instance._uiSprite;
		}

		// A room spanning several cells shares one parent cell. A cell at row 2, column 3 builds
		// the key "2,3"; if that differs from the parent key, the cell keeps only the sprite and
		// skips the overlay, timer and save.
		if (_instance.isMultipleRoom && (_instance.getMultiRoomParentRowCol () != _instance._row + "," + _instance._col))
			return;
		
		//Show collectible icons if room can make collectibles
		if (_instance.GetRoomType () == FriendShipView.RoomType.CommandGenRoom
		    || _instance.GetRoomType () == FriendShipView.RoomType.PowerGenRoom
		    || _instance.GetRoomType () == FriendShipView.RoomType.ResearchGenRoom
		    || _instance.GetRoomType () == FriendShipView.RoomType.ProbeRoom)
		{
			_instance.svroomPrefab = _instance.createRoomAnimPrefab("GENERATING", new Color32(00,00,10,30));
			_instance.svroomPrefab.transform.Find("Canvas/Frame/BG").gameObject.SetActive(true);
			FG = _instance.svroomPrefab.transform.Find("Canvas/Frame/BG/FG").gameObject.GetComponent<Image>();
			_instance.timerText = _instance.svroomPrefab.transform.Find("Canvas/Frame/Timer").GetComponent<Text>();
			FG.fillAmount = 0;
			FG.color = Const.COLOR_SVROOM_FG_GREEN;
				
			if (_collectibleIcon != null)
			{
				GameObject.DestroyImmediate (_collectibleIcon);
			}
			// Any previous icon is destroyed first, so re-entering this state does not leave two
			// collectibleIcons children under the room.
			_collectibleIcon = Instantiate( Resources.Load("Prefabs/ShipView/collectibleIcons") ) as GameObject;
			_collectibleIcon.name = "collectibleIcons";
			_collectibleIcon.transform.SetParent (_instance.transform);
			_collectibleIcon.transform.SetAsFirstSibling ();
				
			_collectibleIcon.GetComponent<BoxCollider2D>().size = new Vector2 (_instance.multiRoomWidth, _instance.multiRoomHeight);
			_collectibleIcon.GetComponent<BoxCollider2D>().offset = new Vector2 (0f, 0f);
			
			// Centres the icon over the whole multi-cell area: a 2x1 room gives (1, 0.5) and a 1x1
			// room gives (0.5, 0.5).
			float xA = 0.5f * _instance.multiRoomWidth;
			float yA = 1 + (-0.5f * _instance.multiRoomHeight);
			
			_collectibleIcon.transform.localPosition = new Vector3 (xA, yA, 0.5f);
			_collectibleIcon.transform.localScale = new Vector3 (1f, 1f, 1f);
			// The icon stays hidden until Execute sees the timer complete, and only the child that
			// matches the room type is switched on.
			_collectibleIcon.SetActive (false);			
				
			if (_instance.GetRoomType () == FriendShipView.RoomType.CommandGenRoom)
			{
				_collectibleIcon.transform.Find ("Command").gameObject.SetActive (true);
			}
			else if (_instance.GetRoomType () == FriendShipView.RoomType.PowerGenRoom)
			{
				_collectibleIcon.transform.Find ("Power").gameObject.SetActive (true);
			} 
			else if (_instance.GetRoomType () == FriendShipView.RoomType.ResearchGenRoom)
			{
				_collectibleIcon.transform.Find ("Research").gameObject.SetActive (true);
			}
			else if (_instance.GetRoomType () == FriendShipView.RoomType.ProbeRoom)
			{
				_collectibleIcon.transform.Find ("Probe").gameObject.SetActive (true);
			}
		
			if (_instance.GetRoomType() != FriendShipView.RoomType.ProbeRoom)
			{
				// Rebuilt on every entry from the parent room's neighbours, stored as code_index
				// keys with duplicates skipped.
				_instance.boostRoomsListConnected = new System.Collections.Generic.List<string>();
				System.Collections.Generic.List<FriendRoomStateMachine> roomlist = FriendShip.Instance().getAdjecentRooms(FriendShipView.Instance().getParentRoom(_instance.gameObject).GetComponent<FriendRoomStateMachine>());
				for(int i = 0; i< roomlist.Count; i++)
				{
					if(!_instance.boostRoomsListConnected.Contains(roomlist[i].code + "_" + roomlist[i]._index))
					{
						_instance.boostRoomsListConnected.Add(roomlist[i].code + "_" + roomlist[i]._index);
					}
				}
			}
		}
		
		// passedTime is the saved finish time, or 0 for a fresh cycle; pausedTime restores a
		// paused timer in the same way.
		int passedTime = 0;
		//Check if room has been assigned corresponding time
		if(_instance.finishTime > 0)
		{
			passedTime = _instance.finishTime;
		}
		
		//Check if room is paused and has corresponding time
		int pausedTime = 0;
		if(_instance.pauseTime > 0)
		{
			pausedTime = _instance.pauseTime;
		}
		
		RoomThumbnail raptor = RoomStore.Instance.roomthumbnailDict[_instance.code];
		
		// Income time is multiplied by 60, so a value of 5 gives a 300-unit cycle.
		workScheduleTime = raptor._roomData.roomRecurringIncome.time * 60;
		
		_instance._timer = new Timer(workScheduleTime, 1, passedTime, pausedTime);
		// The timer's finish time is written back, so the next save and any re-entry resume the
		// same cycle.
		_instance.finishTime = _instance._timer.getFinishTime ();
		if (pausedTime > 0)
		{
			_instance._timer.Pause ();
			_instance.pauseTime = _instance._timer.getPausedTime ();
		}
		
		// Saved advanced time is applied after the pause handling.
		if (_instance.advancedTime > 0)
		{
			_instance._timer.updateTimer (_instance.advancedTime);
		}
		if (_instance.getMultiRoomParentRowCol () == _instance._row + "," + _instance._col)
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
		if (_instance.GetRoomType () == FriendShipView.RoomType.ProbeRoom
		    || _instance.GetRoomType () == FriendShipView.RoomType.CommandGenRoom
		    || _instance.GetRoomType () == FriendShipView.RoomType.PowerGenRoom
		    || _instance.GetRoomType () == FriendShipView.RoomType.ResearchGenRoom)
		{ 
			// The inactive-icon check makes completion run once; after the icon is shown, this
			// whole block is skipped until the state is left.
			if (_instance._timer != null && (!_collectibleIcon.activeInHierarchy))
			{
				if (_instance._timer.isTimerCompleted)		//Timer finished
				{ 									
					_instance.finishTime = _instance._timer.getFinishTime() - _instance._timer.getRemainingTime();	//Setting finish time as the adjusted time
					_collectibleIcon.SetActive(true); 			//Show collectible Icons

					//Notification to the user	
					if (_instance.roomType == FriendShipView.RoomType.ProbeRoom)
					{
						Hud.Instance().ShowPopUpMsg("POPUP_PROBE_GENERATED",2f,Const.COLOR_COLLECTIBLES);
					}
					else if(_instance.roomType == FriendShipView.RoomType.CommandGenRoom)
					{
						Hud.Instance().ShowPopUpMsg("POPUP_COMAND_GENERATED",2f,Const.COLOR_COLLECTIBLES);
					}
					else if(_instance.roomType == FriendShipView.RoomType.ResearchGenRoom)
					{
						Hud.Instance().ShowPopUpMsg("POPUP_RESEARCH_GENERATED",2f,Const.COLOR_COLLECTIBLES);
					}
					else if(_instance.roomType == FriendShipView.RoomType.PowerGenRoom)
					{
						Hud.Instance().ShowPopUpMsg("POPUP_POWER_GENERATED",2f,Const.COLOR_COLLECTIBLES);
					}					
					
					// Destroying the overlay here removes the progress bar and countdown once the
					// produce is waiting.
					if (_instance.svroomPrefab != null)
					{
						Destroy(_instance.svroomPrefab);
					}							
					
					//Save session
					if (_instance.getMultiRoomParentRowCol () == _instance._row + "," + _instance._col)
					{
						SessionRoomSavedData.Instance().saveRoomData(_instance);
					}
				}
				else
				{
					int time = _instance._timer.getRemainingTime ();
					// Fill grows as time runs down: 75 remaining out of 300 gives 1 - 0.25 = 0.75.
					if(time < workScheduleTime && FG != null)
					{
						FG.fillAmount = 1 - ((float)time/(float)workScheduleTime);
					}
					if(_instance.timerText != null)
					{
						_instance.timerText.gameObject.SetActive(true);
						_instance.timerText.text = new Time_HHMMSS (_instance._timer.getRemainingTime(), true).formattedTime;
					}
				}
			}
		}
	}

	public override void Exit()
	{
		base.Exit();
	}
}
