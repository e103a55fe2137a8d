/*
 * Runs the dilithium cycle of an unlock reward room. Enter rebuilds a hidden collectibleIcons
 * child and, for reward rooms, shows the command icon and a popup. It then starts a Timer of
 * Const.DILITHIUM_GENERATING_TIME, resuming a saved finish time with no pause; a resumed timer
 * already at zero reveals the dilithium icon at once. Execute waits for the timer to finish, then
 * reveals the dilithium icon, shows a popup and saves.
 */
using UnityEngine;
using Framework;

public class FriendRoomStateGenerate : Framework.StateMachine.State {
	private FriendRoomStateMachine _instance;
	private GameObject _prefabParent;
	public GameObject _collectibleIcon;
	private int generateTime;
	public float speed = 5.0f;
	public override void Enter()
	{
		base.Enter();
		_instance = GetMachine<FriendRoomStateMachine> ();
		_instance.roomState = FriendShipView.FriendRoomState.Generate;
		//Show command sprite
		if (_instance._uiSprite != null)
		{
			_instance._spriteRenderer.sprite = _instance._uiSprite;
		}
		
		if (_instance.isMultipleRoom && (_instance.getMultiRoomParentRowCol () != _instance._row + "," + _instance._col))
			return;
		
		//Show collectible icons if room can make collectibles
		if (_collectibleIcon != null)
		{
			Destroy (_collectibleIcon );
		}
		if (_collectibleIcon != null)
		{
			GameObject.DestroyImmediate (_collectibleIcon);
		}
		_collectibleIcon = Instantiate( Resources.Load("Prefabs/ShipView/collectibleIcons") ) as GameObject;
		_collectibleIcon.name = "collectibleIcons";
		_collectibleIcon.transform.SetParent (_instance.transform);
		_collectibleIcon.transform.SetAsFirstSibling ();
		_collectibleIcon.GetComponent<BoxCollider2D>().size = new Vector2 (_instance.multiRoomWidth, _instance.multiRoomHeight);
		_collectibleIcon.GetComponent<BoxCollider2D>().offset = new Vector2 (0f, 0f);
		
		// Uses a fixed position, unlike the assigned state, which places the icon according to the
		// room size.
		_collectibleIcon.transform.localPosition = new Vector3 (0.5f, 0.51f, 0.5f);
		_collectibleIcon.transform.localScale = new Vector3 (1f, 1f, 1f);
		_collectibleIcon.SetActive (false);
		
		if(_instance.GetRoomType() == FriendShipView.RoomType.UnlockRewardRoom)
		{
			_collectibleIcon.transform.Find("Command").gameObject.SetActive(true);
			
			Hud.Instance().ShowPopUpMsg("POPUP_COMAND_GENERATED",2f,Const.COLOR_COLLECTIBLES);
		}
		int passedTime = 0;
		//Check if room has been assigned corresponding time
		if(_instance.finishTime > 0)
		{
			passedTime = _instance.finishTime;
		}
		
		generateTime = Const.DILITHIUM_GENERATING_TIME;
		// Pause time is always 0 here, so a saved pause is not restored in this state.
		_instance._timer = new Timer (generateTime, 1, passedTime, 0);	
		_instance.finishTime = _instance._timer.getFinishTime ();
		
		// Only a resumed cycle can already be due. Because the icon is then active, the check in
		// Execute keeps completion from firing a second time.
		if (passedTime > 0 && _instance._timer.getRemainingTime() <= 0)
		{
			_collectibleIcon.SetActive(true);
			_collectibleIcon.transform.Find("Dilithium").gameObject.SetActive(true);
			Hud.Instance().ShowPopUpMsg("POPUP_DILITHIUM_GENERATED",2f,Const.COLOR_COLLECTIBLES);
		}
		
		if (_instance.getMultiRoomParentRowCol () == _instance._row + "," + _instance._col)
		{
			SessionRoomSavedData.Instance().saveRoomData(_instance);
		}
	}
	
	public override void Execute()
	{
		// Only reward rooms do any work per tick.
		if(_instance.GetRoomType() == FriendShipView.RoomType.UnlockRewardRoom )
		{
			// The activeSelf check makes the reveal happen once per entry into this state.
			if (_instance._timer != null && (!_collectibleIcon.activeSelf))
			{
				if (_instance._timer.isTimerCompleted)		//Timer finished
				{ 											//Watch out for negative values
					_instance.finishTime = _instance._timer.getFinishTime() - _instance._timer.getRemainingTime();	//Setting finish time as the adjusted time
					_collectibleIcon.SetActive(true); 			//Show collectible Icons
					_collectibleIcon.transform.Find("Dilithium").gameObject.SetActive(true);
					
					//Show notification to the user
					Hud.Instance().ShowPopUpMsg("POPUP_DILITHIUM_GENERATED",2f,Const.COLOR_COLLECTIBLES);
					
					//Save session
					if (_instance.getMultiRoomParentRowCol () == _instance._row + "," + _instance._col)
					{
						SessionRoomSavedData.Instance().saveRoomData(_instance);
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
