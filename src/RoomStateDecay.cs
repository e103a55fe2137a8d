using UnityEngine;
using UnityEngine.UI;
using Framework;
using Framework.StateMachine;

/// <summary>
///  The decay state of the room.
/// </summary>
public class RoomStateDecay : State
{
    private RoomStateMachine _ptrInstance;                                       // pointer to the RoomStateMachine object.                                                                                             
    GameObject _ptrGOProgressBar = null;                                          // progress bar gameobject.
    int _iPreviousTime = 0;                                                       // last remaining time seen by the timer

    public RoomStateDecay()
	{

	}//end function RoomStateDecay

    /// <summary>
    ///  Start a new room with the decay state.
    /// </summary>
	public override void Enter()
	{
        base.Enter();

        _ptrInstance = GetMachine<RoomStateMachine>();                           // get the RoomStateMachine object

        _ptrInstance.roomState = ShipView.RoomState.Decay;                       // change the state into DECAY 

        _ptrInstance.CreateSkillIncreasedText(_ptrInstance,
                LocalizationManager.Instance.GetText("UI_RUSH_FAILURE_TITLE"),
                Color.white,
                new Vector3(Const.FLOAT_TEXTSCALE, Const.FLOAT_TEXTSCALE, Const.FLOAT_TEXTSCALE));


        _iPreviousTime = 0;                                                      // previous time count at start is 0 

        if (_ptrInstance._uiSprite != null)                                      // set the sprite if not null
        {
            _ptrInstance._spriteRenderer.sprite = _ptrInstance._uiSprite;
        }

        //Multiroom functionality
        if (_ptrInstance.isMultipleRoom && _ptrInstance.getMultiRoomParentRowCol() != _ptrInstance._row + "," + _ptrInstance._col) //Not parent room, exit the state and decline damage change
        {
            return;
        }


        // The decay duration scales with the room's footprint, so a 2x1 room burns twice as long
        // as a 1x1.
        int totalDamageTime = RoomStateMachine.MAGIC_NUMBER_DAMAGE * _ptrInstance.multiRoomHeight * _ptrInstance.multiRoomWidth;
        //Get character slot count
        int characterSlotCount = 1;
        if (_ptrInstance.assignedCharacters != null)
        {
            characterSlotCount = 1 + _ptrInstance.assignedCharacters.Count;
        }
        _ptrInstance.damageTime = totalDamageTime / characterSlotCount;



        // A saved finish time is only reused when positive, so a resumed fire continues where it
        // left off instead of restarting.
        int ifinishTime = 0;
        if (_ptrInstance.finishTime > 0)
        {
            ifinishTime = _ptrInstance.finishTime;
        }


        int ipauseTime = 0;
        if (_ptrInstance.pauseTime > 0)
        {
            ipauseTime = _ptrInstance.pauseTime;
        }

        _ptrInstance._timer = new Timer(_ptrInstance.damageTime, 1, ifinishTime, ipauseTime);
        // The finish time is written back so that saving and reloading keep the same deadline.
        _ptrInstance.finishTime = _ptrInstance._timer.getFinishTime();

        // A saved pause time means the fire was paused when saved, so the timer is paused again
        // and its paused time stored back.
        if (ipauseTime > 0)
        {
            _ptrInstance._timer.Pause();
            _ptrInstance.pauseTime = _ptrInstance._timer.getPausedTime();
        }

        // Seeding with the current remaining time makes the first health loss wait for the first
        // tick instead of happening on entry.
        _iPreviousTime = _ptrInstance._timer.getRemainingTime();                      // get the remaining time of the timer

        for (int i = 0; i < _ptrInstance._fireInstanceCount; ++i)                     // create the fire prefabs
        {
            _ptrInstance.CreateFireObject();
        }

        _ptrInstance.svroomPrefab = _ptrInstance.createRoomAnimPrefab("FIRE ALERT", new Color32(0, 65, 0, 32), true);
        _ptrInstance.svroomPrefab.transform.Find("Canvas/Frame/BG").gameObject.SetActive(true);

         if(_ptrInstance._textFieldTimer != null)
            _ptrInstance._textFieldTimer.gameObject.SetActive(false);


        _ptrGOProgressBar = _ptrInstance.svroomPrefab.transform.Find("Canvas/Frame/BG/FG").gameObject;

        _ptrGOProgressBar.GetComponent<Image>().fillAmount = 0.0f;                    // set to empty initially.

        _ptrGOProgressBar.GetComponent<Image>().color = Const.COLOR_SVROOM_FG_RED;

        //Save only parent room fire state on room save data below, rest all child and empty rooms just play animation
        if (_ptrInstance.getMultiRoomParentRowCol() == _ptrInstance._row + "," + _ptrInstance._col)
        {
            SessionRoomSavedData.Instance().SaveRoomData(_ptrInstance);
        }

        _ptrInstance.EnableDisableRoomAnimationBasedOnAssignedCharacter();
    }//end function Enter

    /// <summary>
    ///  Continius execution of the instance.
    /// </summary>
    public override void Execute()
    {
        // A child cell leaves decay on its first frame and returns to idle, because only the
        // parent cell keeps burning.
        if (_ptrInstance.isMultipleRoom && _ptrInstance.getMultiRoomParentRowCol() != _ptrInstance._row + "," + _ptrInstance._col) //Not parent room, exit the state and decline damage change
        {
            _ptrInstance.ChangeState<RoomStateIdle>();
            return;
        }

        // Timer expiry and zero health both end in the damaged state, with the same cleanup; the
        // timer is cleared so no later state sees a stale one.
        if (_ptrInstance._timer.isTimerCompleted)                                    // timer completed
        {
            ShipView.Instance().SetNormalMode();
            _ptrInstance._iRushCounter = 0;                                          // reset the rush counter
            _ptrInstance._roomSelectionType = RoomStateMachine.RoomSelectionType.Normal;

            _ptrInstance.finishTime = 0;
            _ptrInstance._timer.Destroy();
            _ptrInstance._timer = null;

            Hud.Instance().ShowRoomOptions(false, null);                             // hide the options for rooms.
            _ptrInstance.ChangeState<RoomStateDamaged>();                            // change the instance state state to RoomStateDamaged
        }
        else if (_ptrInstance._health <= 0.0f)                                       // health reaches 0
        {
            ShipView.Instance().SetNormalMode();
            _ptrInstance._iRushCounter = 0;                                          // reset the rush counter
            _ptrInstance._roomSelectionType = RoomStateMachine.RoomSelectionType.Normal;

            _ptrInstance.finishTime = 0;
            _ptrInstance._timer.Destroy();
            _ptrInstance._timer = null;

            Hud.Instance().ShowRoomOptions(false, null);                             // hide the options for rooms.
            _ptrInstance.ChangeState<RoomStateDamaged>();                            // change the instance state state to RoomStateDamaged
        }
        else if (_iPreviousTime != _ptrInstance._timer.getRemainingTime())
        {
            _iPreviousTime = _ptrInstance._timer.getRemainingTime();                 // get the current remaining time

            _ptrInstance.SubtractHealth(RoomStateMachine.gs_fDamageForRoom);

            if (_ptrGOProgressBar != null)
            {
                // The bar shows the remaining share of health, so it shrinks as damage builds up.
                _ptrGOProgressBar.GetComponent<Image>().fillAmount = _ptrInstance.GetHealth() / _ptrInstance.MAX_HEALTH_POINTS;
            }


            // Fire objects are capped at 12, one more added per tick until the cap.
            if (_ptrInstance._fireInstanceCount < 12)
            {
                _ptrInstance._fireInstanceCount++;
                _ptrInstance.CreateFireObject();
            }
            else
            {
                _ptrInstance._fireInstanceCount = 12;
            }
        }

        ShipView.Instance().TextUpDown(_ptrInstance, 0.25f);
    }//end function Execute

    /// <summary>
    ///  Leave the instance.
    /// </summary>
    public override void Exit()
    {
        base.Exit();
    }//end function Exit

}//end class RoomStateDecay
