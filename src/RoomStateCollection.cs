/*
 * Handles a room whose resource is ready. Enter sets state and sprite and, while the ship-view
 * tutorial is unfinished, fires the COLLECT event. Execute waits for one of five resource flags on
 * RoomStateMachine, plays a matching sound, then sends command, power and research rooms back to
 * RoomStateAssisgned for another cycle; dilithium and probe rooms go to RoomStateIdle. Exit
 * removes the collectible icon, clears every flag and saves.
 */
using UnityEngine;
using Framework.StateMachine;

public class RoomStateCollection : State
{
	private	RoomStateMachine 		_ptrInstance;

	public RoomStateCollection () {}
	
	public override void Enter ()
	{
		base.Enter ();
		
		_ptrInstance	= GetMachine<RoomStateMachine>();
		_ptrInstance.roomState = ShipView.RoomState.Collection;
		// set roomtype ui icon
		if(_ptrInstance._uiSprite != null)
		{
			_ptrInstance._spriteRenderer.sprite = _ptrInstance._uiSprite;
		}
		
		if(MainDriver.Instance()._tutManager != null)
		{
			if(!(bool)TutorialSessionSavedData.Instance().GetTutorialData("SHIPVIEWCOMPLETED"))
				MainDriver.Instance()._tutManager.FireEvent("COLLECT");
		}
		
		_ptrInstance.EnableDisableRoomAnimationBasedOnAssignedCharacter ();
	}

	public override void Execute ()
	{
		// Non-parent cells of a multi-cell room leave for RoomStateIdle at once, without sound or
		// flag handling.
		if (_ptrInstance.isMultipleRoom && _ptrInstance.getMultiRoomParentRowCol() != _ptrInstance._row + "," + _ptrInstance._col) {
			// do not process pl collect, pl return, call mg_collect, mg_return, finish constr or other player calls. 
			_ptrInstance.ChangeState<RoomStateIdle>();
			return;
		}
		// The first set flag in this order picks the sound; a probe flag alone plays none.
		if (_ptrInstance._commandRoomFlag == true) {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_SV_COMMAND,false,false,1.0f,false);
		} else if (_ptrInstance._researchRoomFlag == true) {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_SV_RESEARCH,false,false,1.0f,false);
		} else if (_ptrInstance._powerRoomFlag == true) {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_SV_POWER,false,false,1.0f,false);
		} else if (_ptrInstance._dilithiumRoomFlag == true) {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_SV_DILITHIUM,false,false,1.0f,false);
		}
		
		if (_ptrInstance._commandRoomFlag == true || _ptrInstance._powerRoomFlag == true || _ptrInstance._researchRoomFlag == true || _ptrInstance._dilithiumRoomFlag == true || _ptrInstance._probeRoomFlag == true) {
			_ptrInstance._commandRoomFlag = false;
			_ptrInstance._powerRoomFlag   = false;
			_ptrInstance._researchRoomFlag= false;
			// Resetting finishTime makes the next RoomStateAssisgned.Enter pass 0 to its Timer
			// instead of the finished cycle's time.
			_ptrInstance.finishTime	= 0;
			if (_ptrInstance._dilithiumRoomFlag == true) {
				_ptrInstance._dilithiumRoomFlag = false;
				_ptrInstance.ChangeState<RoomStateIdle>();
			} else {
				if (_ptrInstance._probeRoomFlag == true) {
					_ptrInstance._probeRoomFlag = false;
					_ptrInstance.ChangeState<RoomStateIdle>();
				} else {
					_ptrInstance.ChangeState<RoomStateAssisgned>();
				}
			}
		}
	}
	
	public override void Exit	()
	{
		base.Exit ();

		if (_ptrInstance.isMultipleRoom && _ptrInstance.getMultiRoomParentRowCol() != _ptrInstance._row + "," + _ptrInstance._col) {
			// do not process pl collect, pl return, call mg_collect, mg_return, finish constr or other player calls. 
			return;
		}

		// Destroys the icon named "collectibleIcons" that RoomStateAssisgned.Enter attached to
		// this room.
		if (_ptrInstance.transform.Find("collectibleIcons")!=null) {
			GameObject.Destroy (_ptrInstance.transform.Find("collectibleIcons").gameObject);
		}

		_ptrInstance._commandRoomFlag = false;
		_ptrInstance._powerRoomFlag   = false;
		_ptrInstance._researchRoomFlag= false;
		_ptrInstance._dilithiumRoomFlag= false;
		_ptrInstance._probeRoomFlag= false;
		
		SessionRoomSavedData.Instance().SaveRoomData(_ptrInstance);
	}	
}
