/*
 * Marks a room as damaged; Enter sets its tag, state and sprite. For the parent cell it also
 * builds a red "DAMAGED" overlay whose bar shows health over maximum health and sets a size-based
 * fire overlay sprite. It then removes any fire alert object, reassigns characters, saves and
 * hides room options. Execute does no work, so the bar keeps the fill set on entry.
 */
using UnityEngine;
using Framework.StateMachine;
using UnityEngine.UI;

public class RoomStateDamaged : State 
{ 
	private		RoomStateMachine 		_prtInstance;
	private 	GameObject 				_ptrGOProgressBar;

	public RoomStateDamaged () {}
	
	public override void Enter ()
	{
		base.Enter();
		_prtInstance     = GetMachine<RoomStateMachine>();
		_prtInstance.roomState = ShipView.RoomState.Damaged;
		// Tag, state and sprite are set before the multi-cell check, so all cells get them.
		_prtInstance.tag = "Damaged";
		// set roomtype ui icon
		if(_prtInstance._uiSprite != null)
		{
			_prtInstance._spriteRenderer.sprite = _prtInstance._uiSprite;
		}
		
		if (_prtInstance.isMultipleRoom && _prtInstance.getMultiRoomParentRowCol() != _prtInstance._row + "," + _prtInstance._col) {
			// do not process pl collect, pl return, call mg_collect, mg_return, finish constr or other player calls. 
			return;
		}
		_prtInstance.svroomPrefab      = _prtInstance.createRoomAnimPrefab("DAMAGED", new Color32 (255, 0, 0, 65));
		_prtInstance.svroomPrefab.transform.Find("Canvas/Frame/BG").gameObject.SetActive(true);
		_prtInstance._textFieldTimer = _prtInstance.svroomPrefab.transform.Find ("Canvas/Frame/Timer").GetComponent<Text>();
		_ptrGOProgressBar = _prtInstance.svroomPrefab.transform.Find ("Canvas/Frame/BG/FG").gameObject;
		_ptrGOProgressBar.GetComponent<Image>().fillAmount = _prtInstance.GetHealth() / _prtInstance.MAX_HEALTH_POINTS;
		_ptrGOProgressBar.GetComponent<Image>().color = Const.COLOR_SVROOM_FG_RED;
		Image _ptrOverlayFireGraphics = _prtInstance.svroomPrefab.transform.Find("Canvas/Frame/Overlay").GetComponent<Image>();
		_ptrOverlayFireGraphics.color = Color.white;
		// An empty roomSize falls back to "1x1" and is stored on the room before it picks the
		// overlay sprite.
		if (string.IsNullOrEmpty (_prtInstance.roomSize)) {
			_prtInstance.roomSize = "1x1";
		}
		_ptrOverlayFireGraphics.sprite = ResourceDatabase.Instance().GetSprite(_prtInstance.roomSize.ToString());
		if (_prtInstance.fireAlertRoomObj != null) {
		    // GetComponentsInChildren includes the object's own Transform, so the alert object
		    // itself is destroyed along with its children.
		    Transform[] items = _prtInstance.fireAlertRoomObj.GetComponentsInChildren<Transform>();
		    for (int i = 0; i < items.Length; ++i) {
				GameObject.Destroy (items[i].gameObject);		    	
		    }
		}
		// reassign all characters
		SVPlayerManager.Instance().ReassignAllCCharacters(_prtInstance);
		
		if (_prtInstance.getMultiRoomParentRowCol() == _prtInstance._row + "," + _prtInstance._col) {
			SessionRoomSavedData.Instance().SaveRoomData(_prtInstance);
		}		
		
		Hud.Instance().ShowRoomOptions(false, _prtInstance);
		_prtInstance.EnableDisableRoomAnimationBasedOnAssignedCharacter ();
	}
	
	public override void Execute ()
	{		
	}
	
	public override void Exit	()
	{
		base.Exit();
	}	
}
