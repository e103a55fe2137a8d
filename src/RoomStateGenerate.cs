using UnityEngine;
using Framework;
using Framework.StateMachine;

/// <summary>
///  State which generates some resources.
/// </summary>
public class RoomStateGenerate : State
{
    private RoomStateMachine _instance;                                           // room state machine.
    private GameObject _prefabParent = null;                                     // prefab which is used for displaying some data.
    private GameObject _collectibleIcon = null;                                   // object holding the resource image and count.
    private int generateTime;                                                    // time to generate resources.
    
    public RoomStateGenerate()
	{

	}//end function RoomStateGenerate

    /// <summary>
    /// Start this instance.
    /// </summary>
	public override void Enter()
	{
		base.Enter();

        _instance = GetMachine<RoomStateMachine>();                               // get room state machine.

        _instance.roomState = ShipView.RoomState.Generate;                        // Generate state.


        if (_instance._uiSprite != null)                                          // set the sprite if not null
        {
            _instance._spriteRenderer.sprite = _instance._uiSprite;
        }

        // Child cells of a multi-cell room skip production; only the parent cell runs the timer
        // and shows the collectible.
        if (_instance.isMultipleRoom && _instance.getMultiRoomParentRowCol() != _instance._row + "," + _instance._col)           // Not parent room, exit the state and decline production change
        {
            return;
        }

        // Any icon left from an earlier entry is removed first so there is never a second one.
        if (_collectibleIcon != null)
        {
            GameObject.DestroyImmediate(_collectibleIcon);
        }

        _collectibleIcon = GameObject.Instantiate(Resources.Load("Prefabs/ShipView/collectibleIcons")) as GameObject;
        _collectibleIcon.name = "collectibleIcons";
        _collectibleIcon.transform.SetParent(_instance.transform);
        _collectibleIcon.transform.SetAsFirstSibling();

        // The click area covers the whole footprint of a multi-cell room.
        _collectibleIcon.GetComponent<BoxCollider2D>().size = new Vector2(_instance.multiRoomWidth, _instance.multiRoomHeight);
        _collectibleIcon.GetComponent<BoxCollider2D>().offset = Vector2.zero;
        _collectibleIcon.transform.localPosition = new Vector3(0.5f, 0.51f, 0.5f);
        _collectibleIcon.transform.localScale = Vector3.one;

        _collectibleIcon.SetActive(false);

        if (_instance.GetRoomType() == ShipView.RoomType.UnlockRewardRoom)
        {
            _collectibleIcon.transform.Find("Command").gameObject.SetActive(true);
            Hud.Instance().ShowPopUpMsg("POPUP_COMAND_GENERATED",
                2f,
                Const.COLOR_COLLECTIBLES);
        }

        int ifinishTime = 0;
        // A positive saved finish time resumes the earlier production; the reward is shown at once
        // only if that production has already finished.
        if (_instance.finishTime > 0)
        {
            ifinishTime = _instance.finishTime;
        }

        generateTime = Const.DILITHIUM_GENERATING_TIME;
        _instance._timer = new Timer(generateTime, 1, ifinishTime, 0);
        _instance.finishTime = _instance._timer.getFinishTime();

        if (ifinishTime > 0 && _instance._timer.getRemainingTime() <= 0)
        {
            _collectibleIcon.SetActive(true);
            _collectibleIcon.transform.Find("Dilithium").gameObject.SetActive(true);
            Hud.Instance().ShowPopUpMsg("POPUP_DILITHIUM_GENERATED",
                2f,
                Const.COLOR_COLLECTIBLES);
        }
        

        if (_instance.getMultiRoomParentRowCol() == _instance._row + "," + _instance._col)
        { 
            SessionRoomSavedData.Instance().SaveRoomData(_instance);
        }        

        _instance.EnableDisableRoomAnimationBasedOnAssignedCharacter();
        
    }//end function Enter

    public override void Execute()
    {
        if (_instance.GetRoomType() == ShipView.RoomType.UnlockRewardRoom) // check the timer complition before leaving
        {
            // The reward is shown once: the hidden icon is the guard against repeating it every
            // frame.
            if ((null != _instance._timer) && (false == _collectibleIcon.activeSelf) && (true == _instance._timer.isTimerCompleted))
            {
                // The finish time is stored as the finish time minus the remaining time.
                _instance.finishTime = _instance._timer.getFinishTime() - _instance._timer.getRemainingTime();
                _collectibleIcon.SetActive(true);
                _collectibleIcon.transform.Find("Dilithium").gameObject.SetActive(true);

                Hud.Instance().ShowPopUpMsg("POPUP_DILITHIUM_GENERATED",
                    2f,
                    Const.COLOR_COLLECTIBLES);

                if (_instance.getMultiRoomParentRowCol() == _instance._row + "," + _instance._col)
                {
                    SessionRoomSavedData.Instance().SaveRoomData(_instance);
                }

            }
        }
    }

    /// <summary>
    /// Leave the state.
    /// </summary>
	public override void Exit()
	{
		base.Exit();
	}//end function Exit
}//end class RoomStateGenerate
