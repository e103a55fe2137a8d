 /*
  * Counts down an officer's training in a room. Enter marks the room as Training and colours an
  * overlay by the training room type. It finds the officer named in officerUnderTraining and takes
  * the time left from that officer's finishTrainTime and the global clock, or 100 seconds when
  * there is no officer. The timer resumes any stored finish and pause times. Execute fills the bar
  * and shows HH:MM:SS until the timer is done. It then shows a completion text, awards XP and
  * refreshes the HUD, returns to Idle, destroys the timer and overlay, zeroes the officer's
  * finishTrainTime and saves. Exit saves the room every time.
  */
 using UnityEngine; 
 using UnityEngine.UI;
 using Framework.StateMachine;

 public class FriendRoomStateTraining : State 
 {
	FriendRoomStateMachine _instance;

	 /// <summary>
	 /// Public, so it can be set in the Unity inspector.
	 /// </summary>
	 public float speed = 0.0001f;
	SVPlayerStateMachine psm;

	private GameObject FG;
	RoomDataStruct rds;

	
	/// <summary>
	/// Total seconds for this run, fixed in Enter; Execute uses it as the denominator of the bar's
	/// progress.
	/// </summary>
	int trainingTime;
		

	 public override void Enter()
	{
		base.Enter();
		_instance = GetMachine<FriendRoomStateMachine>();

		_instance.roomState = FriendShipView.FriendRoomState.Training;
		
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

		// Each training room type gets the same label with a different tint; all tints use alpha
		// 77.
		if(_instance.GetRoomType() == FriendShipView.RoomType.Training)
		{
			_instance.svroomPrefab = _instance.createRoomAnimPrefab("TRAINING", new Color32(255, 186, 0, 77), true);
		}
		else if(_instance.GetRoomType() == FriendShipView.RoomType.TrainingCombat)
		{
			_instance.svroomPrefab = _instance.createRoomAnimPrefab("TRAINING", new Color32(255, 0, 0, 77), true);
		}
		else if(_instance.GetRoomType() == FriendShipView.RoomType.TrainingScience)
		{
			_instance.svroomPrefab = _instance.createRoomAnimPrefab("TRAINING", new Color32(0, 0, 255, 77), true);
		}
		else if(_instance.GetRoomType() == FriendShipView.RoomType.TrainingEngineering)
		{
			_instance.svroomPrefab = _instance.createRoomAnimPrefab("TRAINING", new Color32(128, 0, 128, 77), true);
		}
		else if(_instance.GetRoomType() == FriendShipView.RoomType.TrainingDioplomacy)
		{
			_instance.svroomPrefab = _instance.createRoomAnimPrefab("TRAINING", new Color32(255, 255, 0, 77), true);
		}
		

		_instance.timerText = _instance.svroomPrefab.transform.Find("Canvas/Frame/Timer").GetComponent<Text>();

		_instance.svroomPrefab.transform.Find("Canvas/Frame/BG").gameObject.SetActive(true);

		FG = _instance.svroomPrefab.transform.Find("Canvas/Frame/BG/FG").gameObject;
		
		_instance.timerText = _instance.svroomPrefab.transform.Find("Canvas/Frame/Timer").GetComponent<Text>();
		
		FG.GetComponent<Image>().fillAmount = 0;
		FG.GetComponent<Image>().color = Const.COLOR_SVROOM_FG_GREEN;
		
		
		// The officer lookup is skipped when no officer name is stored, which selects the
		// 100-second default below.
		if(!string.IsNullOrEmpty (_instance.officerUnderTraining))
			psm = SVPlayerManager.Instance().getPlayer(_instance.officerUnderTraining);
		
		// training time in seconds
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

		rds = RoomStore.Instance.roomthumbnailDict[_instance.code]._roomData;

		if(psm != null)
			trainingTime = psm.finishTrainTime - MainDriver.Instance().globalTimer.getCurrentTime();
		else
			trainingTime = 100;
		
		_instance._timer = new Timer(trainingTime, 1, finish, pause_time);
		_instance.finishTime = _instance._timer.getFinishTime();
		if (pause_time > 0)
		{
			_instance._timer.Pause();
			_instance.pauseTime = _instance._timer.getPausedTime();
		}
		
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

    	 if (_instance._timer.isTimerCompleted == true)
		{
			_instance.CreateSkillIncreasedText(_instance, SVPlayerManager.Instance().trainingTypeSelected.ToString() + " " + LocalizationManager.Instance.GetText("ALERT_TRAINING_COMPLETE"), Color.white, new Vector3(Const.FLOAT_TEXTSCALE,Const.FLOAT_TEXTSCALE,Const.FLOAT_TEXTSCALE));

			Hud.Instance().UpdateRewardsXP(Hud.XP_OFFICER_TRAINING_COMPLETE);
			Hud.Instance().UpdateHUDData();
			
			// The state change comes before the timer and overlay cleanup below, which runs
			// afterwards through the _instance and FG references this state still holds.
			_instance.ChangeState<FriendRoomStateIdle>();
			
			_instance.finishTime = 0;
			_instance.pauseTime = 0;
			_instance.roomState = FriendShipView.FriendRoomState.Idle;
			
			if(FG != null)
			{
				FG.GetComponent<Image>().fillAmount = 1;
			}

			_instance._timer.Destroy();
            _instance._timer = null;
			
			GameObject.Destroy(_instance.svroomPrefab);
			// Clearing the officer's finish time marks the officer as no longer training.
			if(psm != null)
				psm.finishTrainTime = 0;
			if(_instance.getMultiRoomParentRowCol() == (_instance._row + "," + _instance._col))
			{
				SessionRoomSavedData.Instance().saveRoomData(_instance);
			}

    }
		else
	    {
				// changes for status bar
			int time = _instance._timer.getRemainingTime();
			string temp = time.ToString("D");
			
			  // Progress is 1 - remaining/total; e.g. 100 seconds left of 400 gives 0.75. While
			  // the remaining time equals the total, the bar stays at the 0 set in Enter.
			  if (time < trainingTime)
			  {
				float train_tick = ((float) time);
					
				if(FG != null)
				{
					FG.GetComponent<Image>().fillAmount = 1-((float)time/(float)trainingTime) ;
				}
			}
			if(_instance.timerText != null)
			{
				_instance.timerText.gameObject.SetActive(true);
				_instance.timerText.text = new Time_HHMMSS(_instance._timer.getRemainingTime()).formattedTime;
			}
		}
	}

	public override void Exit() 
	{
		// Saved before base.Exit, and for every cell, unlike the parent-only saves in Enter and
		// Execute.
		SessionRoomSavedData.Instance().saveRoomData(_instance);
		base.Exit();
	}
	
 }
