/*
 * Settles a room into its resting state. Enter picks the sprite, rebuilds the storage bar and silo
 * for bin rooms, and drops the crew assignment for rooms that are neither crew rooms nor static.
 * It then saves, sends collected unlock reward rooms on to Generate, adds animations and sets
 * stored values on the parent cell. Execute does nothing.
 */
using UnityEngine;
using Framework;

//Idle, or inactive room
public class FriendRoomStateIdle : Framework.StateMachine.State {
	private FriendRoomStateMachine _instance;
	private Sprite _tempSprite;

	public GameObject _collectibleIcon;
	public float speed = 5.0f;
	public override void Enter()
	{
		base.Enter();
		_instance = GetMachine<FriendRoomStateMachine> ();
		_instance.roomState = FriendShipView.FriendRoomState.Idle;

		// Cleared on each entry into Idle.
		_instance.assignCrewOnceForWorkSchedule = false;
		//Show command sprite
		if (_instance._uiSprite != null) 
		{
			_instance._spriteRenderer.sprite = _instance._uiSprite;
		}
		//Show Construction sprite
		if (_tempSprite != null) {
			_instance._spriteRenderer.sprite = _tempSprite;
		}
		_instance._uiSprite = null;
		
		if (_instance.GetRoomType () == FriendShipView.RoomType.BinCommandRoom ||
		    _instance.GetRoomType () == FriendShipView.RoomType.BinPowerRoom ||
		    _instance.GetRoomType () == FriendShipView.RoomType.BinResearchRoom) {
			
			// Any earlier storage prefab is removed so that re-entering Idle leaves only one.
			if (_instance._prefabSRParent != null)
				Destroy (_instance._prefabSRParent);
			
			_instance._prefabSRParent = Instantiate (Resources.Load ("Prefabs/ShipView/StorageRooms")) as GameObject;
			_instance._prefabSRParent.SetActive (false);
			
			if (_instance.GetRoomType () == FriendShipView.RoomType.BinCommandRoom) {
				// The bar child is chosen by colour: yellow for command, red for power, blue for
				// research.
				_instance._prefabSRBar = _instance._prefabSRParent.transform.Find ("yellow").gameObject;
			} else if (_instance.GetRoomType () == FriendShipView.RoomType.BinPowerRoom) {
				_instance._prefabSRBar = _instance._prefabSRParent.transform.Find ("red").gameObject;
			} else if (_instance.GetRoomType () == FriendShipView.RoomType.BinResearchRoom) {
				_instance._prefabSRBar = _instance._prefabSRParent.transform.Find ("blue").gameObject;
			}
			
			_instance._prefabSRSilo = _instance._prefabSRParent.transform.Find ("silo").gameObject;
			
			_instance._prefabSRParent.transform.parent = _instance.transform;
			_instance._prefabSRParent.transform.localPosition = new Vector3 (0.77f, 0.141f, 0.5f);
			_instance._prefabSRParent.transform.localScale = new Vector3 (1f, 1f, 1f);
			_instance._prefabSRSilo.transform.localPosition = new Vector3 (-0.047f, 0.268f, 0f);
			_instance._prefabSRSilo.GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
			_instance._prefabSRSilo.GetComponent<SpriteRenderer>().sortingOrder = 1;
			_instance._prefabSRSilo.SetActive (true);
			
			// The bar starts with zero vertical scale.
			_instance._prefabSRBar.transform.localScale = new Vector3 (1f, 0f, 1f);
			_instance._prefabSRBar.transform.localPosition = new Vector3 (0f, -0.013f, 0f);
			_instance._prefabSRBar.GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
			_instance._prefabSRBar.SetActive (true);		
		}
		
		if (_instance.GetRoomType() != FriendShipView.RoomType.CrewRoom && !_instance._isRoomStatic)
		{
			_instance.playerAssigned = null;
		}
		//save
		if (_instance.getMultiRoomParentRowCol () == _instance._row + "," + _instance._col)
		{
			SessionRoomSavedData.Instance().saveRoomData(_instance);
		}
		
		//Check for reward room
		if ((_instance.GetRoomType() == FriendShipView.RoomType.UnlockRewardRoom) && _instance.isRewardCollectedRoomTypeUnlock)
		{
			// ChangeState does not end Enter, so the animation and storage steps below still run.
			_instance.ChangeState<FriendRoomStateGenerate>();
		}
		
		_instance.AddRoomAnimations ();
		//Play Room Animation
		_instance.PlayRoomAnimation( _instance, _instance.code, _instance.upgradeLevelCount );
		
		if (_instance.getMultiRoomParentRowCol () == _instance._row + "," + _instance._col)
		{
			// Storage values are set only on the parent cell, and each bin type passes its own
			// saved-value constant.
			switch (_instance.GetRoomType ()) {
			case FriendShipView.RoomType.BinCommandRoom:
				_instance.InitStorageRoomValue(Const.COMMAND_STORAGE_ROOM_SAVED_VALUE);
				break;
					
			case FriendShipView.RoomType.BinResearchRoom:
				_instance.InitStorageRoomValue(Const.RESEARCH_STORAGE_ROOM_SAVED_VALUE);
				break;
					
			case FriendShipView.RoomType.BinPowerRoom:
				_instance.InitStorageRoomValue(Const.POWER_STORAGE_ROOM_SAVED_VALUE);
				break;
			}
		}
	}

	public override void Execute()
	{
		
	}

	public override void Exit()
	{
		base.Exit();
	}
}
