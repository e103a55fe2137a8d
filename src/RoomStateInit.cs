using UnityEngine;
using Framework;
using Framework.StateMachine;

/// <summary>
///  Initialization state.
/// </summary>
public class RoomStateInit : State
{
    private RoomStateMachine _instance;                                       // pointer to the RoomStateMachine object.
    
    public RoomStateInit()
    {

    }//end function RoomStateInit


    /// <summary>
    ///  Enter this instance.
    /// </summary>
    public override void Enter()
    {
        base.Enter();

        _instance = GetMachine<RoomStateMachine>();                          // get the RoomStateMachine object

        _instance._spriteRenderer = _instance.gameObject.GetComponent<SpriteRenderer>();      // get the SpriteRenderer object.
        // Rooms with these tags are always treated as idle; other rooms go idle or empty by their
        // loaded state.
        if (_instance.gameObject.tag != "bridgeroom" &&
            _instance.gameObject.tag != "conferenceroom" &&
            _instance.gameObject.tag != "sickbayroom" &&
            _instance.gameObject.tag != "engineeringroom" &&
            _instance.gameObject.tag != "shuttlebay" &&
            _instance.gameObject.tag != "cargobay" &&
            _instance.gameObject.tag != "transporterroom")
        {
            // The initial sprite is kept as the empty-room sprite.
            _instance._emptySprite = _instance._spriteRenderer.sprite;          // backup the empty sprite
            initializeData(_instance); 
            if (_instance.roomState == ShipView.RoomState.Idle)
            {
                _instance.ChangeState<RoomStateIdle>();                                   // change the state machine state to RoomStateIdle
            }
            else
            {
                _instance.ChangeState<RoomStateEmpty>();                                  // change the state machine state to RoomStateEmpty
            }
        }
        else
        {
            initializeData(_instance);

            _instance.ChangeState<RoomStateIdle>();
        }

        _instance.EnableDisableRoomAnimationBasedOnAssignedCharacter();      
    }//end function Enter

    public void initializeData(RoomStateMachine rsm)
    {
        rsm._placeRoom = false;
        rsm.upgradeLevelCount = 1;
    }
    /// <summary>
    ///  Continius execution of this instance.
    /// </summary>
    public override void Execute()
    {

    }//end function Execute

    /// <summary>
    ///  Leave this instance.
    /// </summary>
    public override void Exit()
    {
        base.Exit();
    }//end function Exit
}//end class RoomStateInit
