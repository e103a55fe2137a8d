using System;
using UnityEngine;
using UnityEngine.UI;
using Framework;
using Framework.StateMachine;

/// <summary>
///  The story state of the room.
/// </summary>
public class RoomStateInStory : State
{
    private const int _iZERO = 0;                                               // constant
    private const int _iONE = 1;                                                // constant

    private RoomStateMachine _instance;                                         // pointer to the RoomStateMachine object.                                                                                             
    GameObject svroomPrefab = null;                                             // SVROOMPrefab
    GameObject FG = null;                                                       // progress bar.
    int finishTime = 0;                                                         // finish time for the official to move to the room.
    int pauseTime = 0;
    private Color32 _SVPREFABCOLOR = new Color32(31, 177, 249, 77);             // color for the SVROOMPrefab
    public Timer _timer;                                                        // timer for the state.

    public RoomStateInStory()
	{

	}//end function RoomStateInStory

    /// <summary>
    ///  Start into the story instance.
    /// </summary>
	public override void Enter()
	{
        base.Enter();
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_UPGRADE_START, false, false, 1f, false);

        _instance = GetMachine<RoomStateMachine>();                             // get the RoomStateMachine object

        svroomPrefab = null;
        finishTime = 0;
        pauseTime = 0;
        
        _instance.roomState = ShipView.RoomState.Story;                          // change the state into ROOM STORY STATE.
        _instance.tag = "Upgrading";                                            //Set tag as upgrading


        if (_instance._uiSprite != null)                                         // set the sprite if not null
        {
            _instance._spriteRenderer.sprite = _instance._uiSprite;
        }

        if (_instance.isMultipleRoom && _instance.getMultiRoomParentRowCol() != _instance._row + "," + _instance._col)           // Not parent room, exit the state and decline production change
        {
            return;
        }
        svroomPrefab = _instance.createRoomAnimPrefab("PROGRESS", _SVPREFABCOLOR, true);


        Transform txtTimer = svroomPrefab.transform.Find("Canvas/Frame/Timer");
        if (txtTimer)
            txtTimer.gameObject.SetActive(false);

        FG = svroomPrefab.transform.Find("Canvas/Frame/BG/FG").gameObject;
        // The bar runs 4 seconds longer than the officer's move into the room.
        finishTime = SV_OfficerStorymanager.Instance().officerInRoomTimeDelay + 4;

        _timer = new Timer(finishTime, _iONE, _iZERO, _iZERO);


        // This uses the room's own prefab field, set when the animation prefab is created.
        _instance.svroomPrefab.transform.Find("Canvas/Frame/BG").gameObject.SetActive(true);

        FG = _instance.svroomPrefab.transform.Find("Canvas/Frame/BG/FG").gameObject;

        _instance._textFieldTimer = _instance.svroomPrefab.transform.Find("Canvas/Frame/Timer").GetComponent<Text>();

        FG.GetComponent<Image>().fillAmount = 0.0f;                              // set to empty initially.

	}//end function Enter

    /// <summary>
    ///  Continius execution of the instance.
    /// </summary>
    public override void Execute()
    {
        if (_instance.isMultipleRoom && _instance.getMultiRoomParentRowCol() != _instance._row + "," + _instance._col)           // Not parent room, exit the state and decline production change
        {
            _instance.ChangeState<RoomStateIdle>();
            return;
        }
        
        if(_timer != null && _timer.isTimerCompleted)
        {
            _instance.finishTime = 0;
            _instance.pauseTime = 0;
            _instance.advancedTime = 0;
            FG.GetComponent<Image>().fillAmount = 1;

            _instance.PlayRoomAnimation(_instance, _instance.code, _instance.upgradeLevelCount);
            _instance.ChangeState<RoomStateIdle>();
            UnityEngine.Object.Destroy(svroomPrefab);
            _timer.Destroy();
            _timer = null;

            if (Hud.Instance().go_RoomOptionsPanel.activeInHierarchy)
                Hud.Instance().ShowRoomOptions(false, null);                   // hide the options for rooms.
        }
        else
        {
            // A child cell never reaches this point, since the check above sends it to idle first.
            int time = _timer.getRemainingTime();
            if ((time < finishTime) && (FG != null))
            {
                // Fill is the elapsed share, e.g. 3 of 12 seconds left gives 0.75.
                FG.GetComponent<Image>().fillAmount = 1 - (float)time / (float)finishTime;
            }
        }
    }//end function Execute

    /// <summary>
    ///  Leave the instance.
    /// </summary>
    public override void Exit()
	{
		base.Exit();

        if (_instance.isMultipleRoom && _instance.getMultiRoomParentRowCol() != _instance._row + "," + _instance._col)           // Not parent room, exit the state
        {
            return;
        }

	}//end function Exit

}//end class RoomStateInStory
