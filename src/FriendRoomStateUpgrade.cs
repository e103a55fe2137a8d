 /*
  * Runs a room's timed upgrade. Enter marks the room as Upgrade and tags it. It builds a blue
  * progress overlay for the parent cell only and works out the duration from the room's upgrade
  * cost in minutes, raised by a level-based percentage. It then starts a Timer that resumes any
  * stored finish, pause and advanced times. Execute fills the bar and shows a countdown. When the
  * timer is done, it raises upgradeLevelCount, plays the new level's room animation, awards XP,
  * returns to Idle, destroys the overlay and timer, and saves.
  */
 using UnityEngine; 
 using UnityEngine.UI;
 using Framework.StateMachine;

 public class FriendRoomStateUpgrade : State 
 {
	FriendRoomStateMachine _instance;
	
	/// <summary>
	/// Holds the overlay created by this state; completion destroys this object.
	/// </summary>
	private GameObject svroomPrefab;
	private GameObject FG;

	/// <summary>
	/// Full upgrade length in seconds, the denominator of the progress fraction in Execute.
	/// </summary>
	int upgradeTime;

	public override void Enter()
	{
		base.Enter();
		_instance = GetMachine<FriendRoomStateMachine>();

		_instance.roomState = FriendShipView.FriendRoomState.Upgrade;
		
		_instance.tag = "Upgrading";		
		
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
		
		svroomPrefab = _instance.createRoomAnimPrefab("UPGRADING", new Color32(31, 177, 249, 77), true);

		FG = svroomPrefab.transform.Find("Canvas/Frame/BG/FG").gameObject;

		_instance.timerText = svroomPrefab.transform.Find("Canvas/Frame/Timer").GetComponent<Text>();
		int finish = 0;
		if (_instance.finishTime > 0)
		{
			finish = _instance.finishTime;
		}
		int pause_time = 0;
		if (_instance.pauseTime > 0)
		{
			pause_time = _instance.pauseTime;
		}

		RoomThumbnail roomThumb = RoomStore.Instance.roomthumbnailDict[_instance.code];
		int upgrateTimer = MVController.Instance().getRoomUpgradeTimerBasedOnLevel(_instance.upgradeLevelCount);
		// Minutes times 60, plus a percentage; e.g. 5 minutes and 10 percent gives 300 + 3000/100
		// = 330 seconds.
		upgradeTime = roomThumb._roomData.roomUpgradeCost.time * 60;
		if(upgrateTimer > 0)
		{
			upgradeTime = upgradeTime + upgradeTime*upgrateTimer/100;
		}
		_instance._timer = new Timer(upgradeTime, 1, finish, pause_time);
		_instance.finishTime = _instance._timer.getFinishTime();
		if (pause_time > 0)
		{
			_instance._timer.Pause();
			_instance.pauseTime = _instance._timer.getPausedTime();
		}
		// Any stored advanced time is applied to the new timer, moving its countdown forward.
		if (_instance.advancedTime > 0)
		{
			_instance._timer.updateTimer(_instance.advancedTime);
		}
		if(_instance.getMultiRoomParentRowCol() == (_instance._row + "," + _instance._col))
		{
			SessionRoomSavedData.Instance().saveRoomData(_instance);
		}

		_instance.svroomPrefab.transform.Find("Canvas/Frame/BG").gameObject.SetActive(true);
		FG = _instance.svroomPrefab.transform.Find("Canvas/Frame/BG/FG").gameObject;
		
		_instance.timerText = _instance.svroomPrefab.transform.Find("Canvas/Frame/Timer").GetComponent<Text>();
		
		FG.GetComponent<Image>().fillAmount = 0;
	}

	public override void Execute()
	{	
		if(_instance.isMultipleRoom && _instance.getMultiRoomParentRowCol() != (_instance._row + "," + _instance._col))
		{	
			_instance.ChangeState<FriendRoomStateIdle>();
			return;
		}	
    	if (_instance._timer.isTimerCompleted == true )
		{
			_instance.finishTime = 0;
			_instance.pauseTime = 0;
			_instance.advancedTime = 0;
			_instance.roomState = FriendShipView.FriendRoomState.Idle;
			FG.GetComponent<Image>().fillAmount = 1;
			
			// updating the roomvisual and next level's properties
			_instance.upgradeLevelCount++;
			_instance.PlayRoomAnimation(_instance, _instance.code, _instance.upgradeLevelCount);
			
			Hud.Instance().UpdateRewardsXP(Hud.XP_ROOM_UPGRADED);
			
			_instance.ChangeState<FriendRoomStateIdle>();
			
			GameObject.Destroy(svroomPrefab);

			_instance._timer.Destroy();
            _instance._timer = null;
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
			
			  // A bar fraction of 1 - remaining/total; e.g. 33 left of 330 gives 0.9.
			  if (time < upgradeTime)
			  {
				float upgrade_tick = ((float) time);
					
				if(FG != null)
				{
					FG.GetComponent<Image>().fillAmount = 1-((float)time/(float)upgradeTime) ;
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
		base.Exit();

		// duplicate room state animation
		if(_instance.isMultipleRoom && _instance.getMultiRoomParentRowCol() != (_instance._row + "," + _instance._col))
		{	
			return;
		}
	}
 }
