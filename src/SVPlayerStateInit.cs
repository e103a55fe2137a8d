using UnityEngine;
using Framework.StateMachine;

/// <summary>
/// Initial state. It loads saved session data into the officer, then hands off to the state stored
/// in playerState.
/// </summary>
public class SVPlayerStateInit : State
{
    /*!
      \brief private object variable `_instance` is a refrence to State machine.
    */
    private SVPlayerStateMachine _instance;

    /*!
     \brief This function is called to initialize functions that needs one time execution.
    */
    public override void Enter()
    {
        base.Enter();

        /*! Value of `_instance` is assigned a reference to State machine. */
        _instance = this.GetMachine<SVPlayerStateMachine>();

        // With no saved data, playerState keeps whatever value the machine already holds.
        SessionOfficerData sessionOfficerData_TempObj = SessionOfficerSavedData.Instance().getOfficerData(_instance.code);
        /*! Validate if session data has this officer details */
        if (sessionOfficerData_TempObj != null)
        {
            /*! Assign player session data to player object variables*/
            SVPlayerManager.Instance().getPlayerData(_instance, sessionOfficerData_TempObj);
        }

    }

    /*!
     \brief This function is called to initialize player.
    */
    public override void Execute()
    {
        // This is called on every Execute until setPlayerState changes state away from Init.
        SVPlayerManager.Instance().setPlayerState(_instance,(Const.CHARACTER_STATE)_instance.playerState);
    }

    /*!
      \brief This function is called to initialize player objects.
    */
    public void initPlayers()
    {
       
       
    }

    /*!
        \brief Called when a state has completed its execution.
    */
    public override void Exit()
    {
        base.Exit();
    }


}
