/*
 * Runs a room upgrade as a state. Enter builds the overlay and a Timer sized from the room's
 * upgrade cost and level, restoring saved finish, pause and advanced times from the machine. Each
 * Execute tick advances the bar and clock. On completion, it raises upgradeLevelCount, plays that
 * level's room animation, checks quests, reassigns characters, updates storage capacity, saves and
 * returns to idle. Only the multi-room parent tile does this work.
 */
using UnityEngine;
using Framework.StateMachine;

using UnityEngine.UI;


public class RoomStateUpgrade : State
{
    private const int _iZERO = 0;
    private const int _iONE = 1;


    private RoomStateMachine _ptrInstance = null;

    GameObject svroomPrefab = null;
    GameObject FG;
    int _iUpgradeTime;
    int finishTime = 0;
    int pauseTime = 0;
    int upgradePercentage;
    RoomThumbnail room;
    Color32 _SVPREFABCOLOR = new Color32(31, 177, 249, 77);

	public RoomStateUpgrade()
	{
	}
	
    public override void Enter()
    {
        base.Enter();
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_UPGRADE_START);
        _ptrInstance = GetMachine<RoomStateMachine>();
        svroomPrefab = null;
        finishTime = 0;
        pauseTime = 0;

        _ptrInstance.roomState = ShipView.RoomState.Upgrade;
        _ptrInstance.tag = "Upgrading";

        if (_ptrInstance._uiSprite != null)
        {
            _ptrInstance._spriteRenderer.sprite = _ptrInstance._uiSprite;
        }

        // Non-parent tiles stop after the state, tag and sprite are set.
        if (_ptrInstance.isMultipleRoom && (_ptrInstance.getMultiRoomParentRowCol() != (_ptrInstance._row + "," + _ptrInstance._col)))
        {
            return;
        }
        svroomPrefab = _ptrInstance.createRoomAnimPrefab("UPGRADING", _SVPREFABCOLOR, true);
        FG = svroomPrefab.transform.Find("Canvas/Frame/BG/FG").gameObject;

        _ptrInstance._textFieldTimer = svroomPrefab.transform.Find("Canvas/Frame/Timer").GetComponent<Text>();
        
        // Saved finish and pause times feed the Timer, so an upgrade loaded from saved data is
        // rebuilt from them.
        if (_ptrInstance.finishTime > 0)
        {
            finishTime = _ptrInstance.finishTime;
        }

        if (_ptrInstance.pauseTime > 0)
        {
            pauseTime = _ptrInstance.pauseTime;
        }
        room = RoomStore.Instance.roomthumbnailDict[_ptrInstance.code];
        upgradePercentage = MVController.Instance().getRoomUpgradeTimerBasedOnLevel(_ptrInstance.upgradeLevelCount);

        // The upgrade cost time times 60, plus the level percentage in integer math: time 5 and 10
        // percent give 300 + 300*10/100 = 330.
        _iUpgradeTime = room._roomData.roomUpgradeCost.time * 60;
        if (upgradePercentage > 0)
        {
            _iUpgradeTime += _iUpgradeTime * upgradePercentage / 100;
        }
        _ptrInstance._timer = new Timer(_iUpgradeTime, 1, finishTime, pauseTime);
        _ptrInstance.finishTime = _ptrInstance._timer.getFinishTime();
        
        // A saved pause time leaves the new timer paused and writes its paused time back to the
        // machine.
        if (pauseTime > 0)
        {
            _ptrInstance._timer.Pause();
            _ptrInstance.pauseTime = _ptrInstance._timer.getPausedTime();
        }
        
        if (_ptrInstance.advancedTime > 0)
        {
            _ptrInstance._timer.updateTimer(_ptrInstance.advancedTime);
        }
        
        // With two or more assigned characters and no recorded advance, updateTimer gets remaining
        // minus remaining/count: 330 remaining and 2 characters pass 165.
        if ((_ptrInstance.assignedCharacters != null) && (_ptrInstance.assignedCharacters.Count > 1) && (_ptrInstance.advancedTime == 0))
        {
            int iPlayerCount = _ptrInstance.assignedCharacters.Count;
            int iRemainingTime = _ptrInstance._timer.getRemainingTime();
            _ptrInstance._timer.updateTimer(iRemainingTime - (iRemainingTime / iPlayerCount));
        }
        if (_ptrInstance.getMultiRoomParentRowCol() == _ptrInstance._row + "," + _ptrInstance._col)
        {
            SessionRoomSavedData.Instance().SaveRoomData(_ptrInstance);
        }
        // The bar and clock are taken from the machine's svroomPrefab, and the bar starts empty.
        _ptrInstance.svroomPrefab.transform.Find("Canvas/Frame/BG").gameObject.SetActive(true);

        FG = _ptrInstance.svroomPrefab.transform.Find("Canvas/Frame/BG/FG").gameObject;
        _ptrInstance._textFieldTimer = _ptrInstance.svroomPrefab.transform.Find("Canvas/Frame/Timer").GetComponent<Text>();
        FG.GetComponent<Image>().fillAmount = 0;

        _ptrInstance.EnableDisableRoomAnimationBasedOnAssignedCharacter();

        Utility.ScheduleNotification(Utility.NOTIFICATION_TYPE.ROOM_UPGRADE, _ptrInstance._timer.getRemainingTime(), 
            _ptrInstance.label, _ptrInstance.code);
        
    }

	public override void Execute()
	{         
        // A non-parent tile in this state returns to idle at once.
        if (_ptrInstance.isMultipleRoom && (_ptrInstance.getMultiRoomParentRowCol() != (_ptrInstance._row + "," + _ptrInstance._col)))
        {
            _ptrInstance.ChangeState<RoomStateIdle>();
            return;
        }
        if (_ptrInstance._timer.isTimerCompleted)
        {
            Hud.Instance().UpdateRewardsXP(Hud.XP_ROOM_UPGRADED);

            _ptrInstance.finishTime = 0;                 
            _ptrInstance.pauseTime = 0;
            _ptrInstance.advancedTime = 0;
            _ptrInstance.roomState = ShipView.RoomState.Idle;
            FG.GetComponent<Image>().fillAmount = 1;

            // Raised before PlayRoomAnimation, which receives the new level.
            _ptrInstance.upgradeLevelCount++;
            _ptrInstance.PlayRoomAnimation(_ptrInstance, _ptrInstance.code, _ptrInstance.upgradeLevelCount);

            QuestManager.Instance().checkRoomUpgrade(_ptrInstance);

            _ptrInstance.ChangeState<RoomStateIdle>();

            GameObject.Destroy(svroomPrefab);

            _ptrInstance._timer.Destroy();
            _ptrInstance._timer = null;
            
            if (Hud.Instance().go_RoomOptionsPanel.activeInHierarchy == true)
            {
                Hud.Instance().ShowRoomOptions(false);
            }

            SVPlayerManager.Instance().ReassignAllCCharacters(_ptrInstance);               
            // Storage capacity is updated from the room data's income, then the HUD's capacity
            // display is refreshed.
            _ptrInstance.UpdateStorageRoomCapacity(room._roomData.GetIncome());
            Hud.Instance().UpdateAllResourceCapacityOfShipInHUD();
            
            if (_ptrInstance.getMultiRoomParentRowCol() == _ptrInstance._row + "," + _ptrInstance._col)
            {
                SessionRoomSavedData.Instance().SaveRoomData(_ptrInstance);
            }
            Hud.Instance().ShowPopUpMsg("UPGRADE_SUCCESSFUL_MSG", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_NORMAL);
        }
        else
        {
            int remainingTime = _ptrInstance._timer.getRemainingTime();
            // The bar fills as 1 minus remaining over total: 330 total and 66 remaining give 0.8.
            if ((remainingTime < this._iUpgradeTime) && (this.FG != null))
            {
                this.FG.GetComponent<Image>().fillAmount = 1f - (float)remainingTime / _iUpgradeTime;
            }
            if (_ptrInstance._textFieldTimer != null)
            {
                _ptrInstance._textFieldTimer.gameObject.SetActive(true);
                _ptrInstance._textFieldTimer.text = new Time_HHMMSS(_ptrInstance._timer.getRemainingTime(), true).formattedTime;
            }
        }     
    }

	public override void Exit()
    {
        base.Exit();
        if (_ptrInstance.isMultipleRoom && (_ptrInstance.getMultiRoomParentRowCol() != (_ptrInstance._row + "," + _ptrInstance._col)))
        {
            return;
        }
    }
}
