 /*
  * Runs a room's timed repair. Enter sets the room to Repair and tags it. For a single room, or
  * the cell of a multi-cell room that matches getMultiRoomParentRowCol, it builds a green progress
  * overlay. It then starts a Timer that picks up any stored finish and pause times. Each Execute
  * either heals the room once per timer second and refreshes the fill bar and countdown text, or,
  * when the timer is done, awards XP, clears the stored times, destroys the overlay and timer,
  * saves and returns to Idle. Other cells of a multi-cell room go back to Idle on their first
  * Execute.
  */
 using UnityEngine; 
 using UnityEngine.UI;
 using Framework.StateMachine;

 public class FriendRoomStateRepair : State 
 {
	/// <summary>
	/// Assigned in Enter, so Execute, HealRoom and Exit all rely on Enter running first.
	/// </summary>
	FriendRoomStateMachine _instance;
	private GameObject FG;

	int maxRepairTime;

	/// <summary>
	/// Remaining seconds seen on the last frame, so HealRoom adds health only when the timer's
	/// second changes and not on every frame.
	/// </summary>
	int prevTime;
	int time;
	float damage;
	float healingPoint;

	public override void Enter()
	{
		base.Enter();
		_instance = GetMachine<FriendRoomStateMachine>();

		_instance.roomState = FriendShipView.FriendRoomState.Repair;
		_instance.tag = "Repair";

		//Change the room's icon
		if(_instance._uiSprite != null)
		{
			_instance._spriteRenderer.sprite = _instance._uiSprite;
		}			

		// duplicate room state animation
		if(_instance.isMultipleRoom && _instance.getMultiRoomParentRowCol() != (_instance._row + "," + _instance._col))
		{	
			return;
		}

		_instance.svroomPrefab = _instance.createRoomAnimPrefab("REPAIRING", new Color32(0, 120, 0, 65), true);
		_instance.svroomPrefab.transform.Find("Canvas/Frame/BG").gameObject.SetActive(true);

		FG = _instance.svroomPrefab.transform.Find("Canvas/Frame/BG/FG").gameObject;
		
		_instance.timerText = _instance.svroomPrefab.transform.Find("Canvas/Frame/Timer").GetComponent<Text>();
		
		FG.GetComponent<Image>().color = Const.COLOR_SVROOM_FG_GREEN;
		// The bar starts at the current health fraction, so a half-damaged room shows half full.
		FG.GetComponent<Image>().fillAmount = _instance.GetHealth()/_instance.MAX_HEALTH_POINTS;

		int finish = 0;
		if (_instance.finishTime > 0)
		{
			finish = _instance.finishTime;
		}
				//pause_time
		int pause_time = 0;
		if (_instance.pauseTime > 0)
		{
			pause_time = _instance.pauseTime;
		}

		RoomThumbnail roomThumb = RoomStore.Instance.roomthumbnailDict[_instance.code];
		int repairTimer = MVController.Instance().getRoomRepairTimerBasedOnLevel(_instance.upgradeLevelCount);
		// The repair cost time is multiplied by 60 to get seconds; e.g. a cost of 10 gives 600.
		maxRepairTime = roomThumb._roomData.roomRepairCost.time*60;
		if(repairTimer > 0)
		{
			// Adds a level-based percentage, multiplying before dividing to keep integer
			// precision; e.g. 600 with 25 gives 600 + 15000/100 = 750.
			maxRepairTime = maxRepairTime + maxRepairTime*repairTimer/100;
		}
		_instance._timer = new Timer(maxRepairTime, 1, finish, pause_time);
		_instance.finishTime = _instance._timer.getFinishTime();
		// When the room was saved while paused, the new timer is paused again and the paused time
		// is stored back.
		if (pause_time > 0)
		{
			_instance._timer.Pause();
			_instance.pauseTime = _instance._timer.getPausedTime();
		}
		if (_instance.advancedTime > 0)
		{
			_instance._timer.updateTimer(_instance.advancedTime);
		}
		// Only the cell matching the parent row,col writes to session save data.
		if(_instance.getMultiRoomParentRowCol() == (_instance._row + "," + _instance._col))
		{
			SessionRoomSavedData.Instance().saveRoomData(_instance);
		}
	}
	
	public override void Execute()
	{		
		if(_instance.isMultipleRoom && _instance.getMultiRoomParentRowCol() != (_instance._row + "," + _instance._col))
		{	
			_instance.ChangeState<FriendRoomStateIdle>();
			return;
		}

		if (_instance._timer !=null)
		{
    		 // Completion resets finish, pause and advanced times to 0, so the next timed state
    		 // starts fresh.
    		 if (_instance._timer.isTimerCompleted)
    		{
				if (FG != null)
					FG.GetComponent<Image>().fillAmount = 1;
								
				Hud.Instance().UpdateRewardsXP(Hud.XP_ROOM_REPIAR);
				_instance.finishTime = 0;
				_instance.pauseTime = 0;
				_instance.advancedTime = 0;
				_instance.roomState = FriendShipView.FriendRoomState.Idle;

				if(FG != null)
				{
					FG.GetComponent<Image>().fillAmount = 1;
				}
				GameObject.Destroy(_instance.svroomPrefab);

				_instance._timer.Destroy();
				_instance._timer = null;
				
				if(_instance.getMultiRoomParentRowCol() == (_instance._row + "," + _instance._col))
				{
					SessionRoomSavedData.Instance().saveRoomData(_instance);
				}
								_instance.ChangeState<FriendRoomStateIdle>();

				STGameManager.Instance().damagedRoomCodes.Remove(_instance.code);
			if(_instance.getMultiRoomParentRowCol() == (_instance._row + "," + _instance._col))
			{
				SessionRoomSavedData.Instance().saveRoomData(_instance);
			}
			// When no damaged room codes remain, the current flagship's hull is set back to its
			// maximum and saved.
			if ( STGameManager.Instance().damagedRoomCodes.Count <= 0 )
			{
				ShipSessionData flagshipdata = SessionShipSavedData.Instance().getShipData(SessionShipSavedData.Instance().currentFlagShipCode);
				flagshipdata.hullValue = flagshipdata.maxHullValue;
				SessionShipSavedData.Instance().UpdateShipData(flagshipdata.code, flagshipdata, true);
			}
    		}
			else
	    	{
				time = _instance._timer.getRemainingTime();	
				HealRoom();
						
				if (FG != null)
					FG.GetComponent<Image>().fillAmount = _instance.GetHealth()/_instance.MAX_HEALTH_POINTS;
		
				string temp = time.ToString("D"); 	
				
				if (_instance.timerText != null)
				{
					_instance.timerText.gameObject.SetActive(true);
					_instance.timerText.text = new Time_HHMMSS(_instance._timer.getRemainingTime()).formattedTime;
				}
				prevTime = time;
			}
		}
	}

	/// <summary>
	/// Splits the health still missing over the timer's full duration on every tick. The step
	/// shrinks as the room heals; e.g. MAX 100, health 40, duration 600 gives 0.1 now. At one
	/// second left it adds the full MAX, so the room ends at full health.
	/// </summary>
	void HealRoom()
	{
		damage = _instance.MAX_HEALTH_POINTS - _instance.GetHealth() ;
		healingPoint = damage/_instance._timer.getDuration();
		
		
		if(prevTime != time )
		{	
			if(time == 1)
				_instance.AddHealth(_instance.MAX_HEALTH_POINTS);
				
			_instance.AddHealth(healingPoint);
		}
	}

	public override void Exit() 
	{
		base.Exit();

		if(_instance.isMultipleRoom && _instance.getMultiRoomParentRowCol() != (_instance._row + "," + _instance._col))
		{	
			return;
		}
	}
 }
