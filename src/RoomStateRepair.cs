/*
 * Runs a room repair as a state. Enter resets the per-repair fields, builds the progress overlay
 * and a countdown Timer on the shared RoomStateMachine, and stores the timer's finish and pause
 * times there so they can be saved. Each Execute tick either heals the room and redraws the bar
 * and clock, or, once the timer completes, tears everything down and returns the room to idle.
 * Only the tile whose row and column match the multi-room parent does this work.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Framework.StateMachine;
using UnityEngine.UI;


public class RoomStateRepair : State
{
    private const int _iZERO = 0;
    private const int _iONE = 1;

    private const int _iSTARTTIME = 20;
    private const int _iMAXPERCENTAGE = 100;
    
    Color32 _SVROOMPREFAB = new Color32(0, 120, 0, 65);

    GameObject _ptrFG;

    int _iMaxRepairTime = 0;
    /// <summary>
    /// Remaining time seen on the previous tick, so HealRoom heals only when the remaining time has
    /// changed.
    /// </summary>
    int _iPrevTime = 0;
    int _iTime = 0;
    int _iFinishTime = 0;
    int _iPauseTime = 0;

    float _fDamage = 0;
    float _fHealingPoint = 0;
    
    RoomStateMachine _ptrInstance = null;

    /// <summary>
    /// Spreads the missing health over the timer's duration, recomputed each call: with max 100,
    /// health 40 and duration 600, one change adds 60/600 = 0.1. When one unit of time remains, it
    /// also adds the full maximum health.
    /// </summary>
    private void HealRoom()
    {
        _fDamage = _ptrInstance.MAX_HEALTH_POINTS - _ptrInstance.GetHealth();
        _fHealingPoint = _fDamage / _ptrInstance._timer.getDuration();

        if (_iPrevTime != _iTime)
        {
            if (_iTime == _iONE)
            {
                _ptrInstance.AddHealth(_ptrInstance.MAX_HEALTH_POINTS);
            }

            _ptrInstance.AddHealth(_fHealingPoint);
        }
    }

    public override void Enter()
	{
        base.Enter();

        _ptrInstance = GetMachine<RoomStateMachine>();
		_ptrInstance.roomState = ShipView.RoomState.Repair;
		_ptrInstance.tag = "Repair";

        // Cleared on every entry so values from an earlier repair don't carry into this one.
        _ptrFG = null;
        _iMaxRepairTime = _iZERO;
        _iPrevTime = _iZERO;
        _iTime = _iZERO;
        _iFinishTime = _iZERO;
        _iPauseTime = _iZERO;
        _fDamage = 0;
        _fHealingPoint = 0;
        if (_ptrInstance._uiSprite != null)
        {
            _ptrInstance._spriteRenderer.sprite = _ptrInstance._uiSprite;
        }

        // Non-parent tiles of a multi-tile room stop here, leaving the overlay, timer and
        // notification to the parent tile.
        if (_ptrInstance.isMultipleRoom && (_ptrInstance.getMultiRoomParentRowCol() != (_ptrInstance._row + "," + _ptrInstance._col)))
        {
            return;
        }

        _ptrInstance.svroomPrefab = _ptrInstance.createRoomAnimPrefab("REPAIRING", _SVROOMPREFAB, true);

		_ptrInstance.svroomPrefab.transform.Find("Canvas/Frame/BG").gameObject.SetActive(true);
        _ptrInstance._textFieldTimer = _ptrInstance.svroomPrefab.transform.Find("Canvas/Frame/Timer").GetComponent<Text>();
        _ptrFG = _ptrInstance.svroomPrefab.transform.Find("Canvas/Frame/BG/FG").gameObject;
        _ptrFG.GetComponent<Image>().color = Const.COLOR_SVROOM_FG_GREEN;
        _ptrFG.GetComponent<Image>().fillAmount = _ptrInstance.GetHealth() / _ptrInstance.MAX_HEALTH_POINTS;
    
        // Finish and pause times saved on the machine are handed to the Timer, so a repair loaded
        // from saved data is rebuilt from them.
        if (_ptrInstance.finishTime > 0) 
        {
            _iFinishTime = _ptrInstance.finishTime;
        }
    
        if (_ptrInstance.pauseTime > _iZERO)
        {
            _iPauseTime = _ptrInstance.pauseTime;
        }
    
        RoomThumbnail rt = RoomStore.Instance.roomthumbnailDict[_ptrInstance.code];
        int iRoomRepairTimerPercen = MVController.Instance().getRoomRepairTimerBasedOnLevel(_ptrInstance.upgradeLevelCount);

        // The repair cost time times 60, raised by the level percentage with integer math: time 10
        // and 25 percent give 600 + 600*25/100 = 750.
        _iMaxRepairTime = rt._roomData.roomRepairCost.time * 60;
        if (iRoomRepairTimerPercen > _iZERO)
        {
            _iMaxRepairTime += _iMaxRepairTime * iRoomRepairTimerPercen / _iMAXPERCENTAGE;
        }

        // The timer is built from the computed repair time.
        _ptrInstance._timer = new Timer(_iMaxRepairTime, _iONE, _iFinishTime, _iPauseTime);
        _ptrInstance.finishTime = _ptrInstance._timer.getFinishTime();

        // A saved pause time leaves the new timer paused and writes its paused time back to the
        // machine.
        if (_iPauseTime > _iZERO)
        {
            _ptrInstance._timer.Pause();
            _ptrInstance.pauseTime = _ptrInstance._timer.getPausedTime();
        }
    
        if (_ptrInstance.advancedTime > _iZERO)
        {
            _ptrInstance._timer.updateTimer(_ptrInstance.advancedTime);
        }
    
        // With more than one assigned character and no recorded advance, updateTimer gets
        // remaining minus remaining/count: 600 remaining and 3 characters pass 600 - 200 = 400.
        if ((_ptrInstance.assignedCharacters != null) && (_ptrInstance.assignedCharacters.Count > _iONE) && (_ptrInstance.advancedTime == _iZERO))
        {
            int iPlayerCount = _ptrInstance.assignedCharacters.Count;
            int iRemainingTime = _ptrInstance._timer.getRemainingTime();
            _ptrInstance._timer.updateTimer(iRemainingTime - (iRemainingTime / iPlayerCount));
        }
                
        if (_ptrInstance.getMultiRoomParentRowCol() == _ptrInstance._row + "," + _ptrInstance._col)
        {
            SessionRoomSavedData.Instance().SaveRoomData(_ptrInstance);
        }
        _ptrInstance.EnableDisableRoomAnimationBasedOnAssignedCharacter();

        // Scheduled with the remaining time after any pause, advance or crew adjustment above.
        Utility.ScheduleNotification(Utility.NOTIFICATION_TYPE.ROOM_REPAIR, _ptrInstance._timer.getRemainingTime(), _ptrInstance.label, _ptrInstance.code);
    }

	public override void Execute()
	{
        if (_ptrInstance.isMultipleRoom && (_ptrInstance.getMultiRoomParentRowCol() != (_ptrInstance._row + "," + _ptrInstance._col)))
        {
            return;
        }

        // On completion, saved times are cleared and the overlay, fire alert and timer are
        // destroyed. Characters are reassigned, the parent's data is saved, and the room goes
        // idle.
        if (_ptrInstance._timer.isTimerCompleted)
        {
            Hud.Instance().UpdateRewardsXP(Hud.XP_ROOM_REPIAR);

            if (_ptrFG != null)
            {
                _ptrFG.GetComponent<Image>().fillAmount = _iONE;
            }

            _ptrInstance.finishTime = _iZERO;                 
            _ptrInstance.pauseTime = _iZERO;
            _ptrInstance.advancedTime = _iZERO;
            _ptrInstance.roomState = ShipView.RoomState.Idle;

            if (_ptrFG != null)
            {
                _ptrFG.GetComponent<Image>().fillAmount = _iONE;
            }
            
            GameObject.Destroy(_ptrInstance.svroomPrefab);
            GameObject.Destroy(_ptrInstance.fireAlertRoomObj);

            _ptrInstance._timer.Destroy();
            _ptrInstance._timer = null;
            
            if (Hud.Instance().go_RoomOptionsPanel.activeInHierarchy == true)
            {
                Hud.Instance().ShowRoomOptions(false);
            }

            SVPlayerManager.Instance().ReassignAllCCharacters(_ptrInstance);

            if (_ptrInstance.getMultiRoomParentRowCol() == _ptrInstance._row + "," + _ptrInstance._col)
            {
                SessionRoomSavedData.Instance().SaveRoomData(_ptrInstance);                
            }
            // by default go to idle state.
            _ptrInstance.ChangeState<RoomStateIdle>();

            // The room leaves damagedRoomCodes after the switch to idle. When none remain, the
            // current flagship's hull is set back to its maximum and saved.
            STGameManager.Instance().damagedRoomCodes.Remove(_ptrInstance.code);
            if (_ptrInstance.getMultiRoomParentRowCol() == _ptrInstance._row + "," + _ptrInstance._col)
            {
                SessionRoomSavedData.Instance().SaveRoomData(_ptrInstance);
            }

            if (STGameManager.Instance().damagedRoomCodes.Count <= _iZERO) 
            {
                var shipData = SessionShipSavedData.Instance().getShipData(SessionShipSavedData.Instance().currentFlagShipCode);
                shipData.hullValue = shipData.maxHullValue;
                SessionShipSavedData.Instance().UpdateShipData(shipData.code, shipData, true);
            }

            Hud.Instance().ShowPopUpMsg("REPAIR_SUCCESSFUL_MSG", Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_NORMAL);
        }
        else
        {
            // The remaining time drives HealRoom. _iPrevTime is updated only after healing, so the
            // next tick compares against this one.
            _iTime = _ptrInstance._timer.getRemainingTime();
            HealRoom();
            if (_ptrFG != null)
            {
                _ptrFG.GetComponent<Image>().fillAmount = _ptrInstance.GetHealth() / _ptrInstance.MAX_HEALTH_POINTS;
            }

            if (_ptrInstance._textFieldTimer != null)
            {
                _ptrInstance._textFieldTimer.gameObject.SetActive(true);
                _ptrInstance._textFieldTimer.text = new Time_HHMMSS(_ptrInstance._timer.getRemainingTime(), true).formattedTime;
            }
            _iPrevTime = _iTime;
        }
    }

	public override void Exit()
    {
        base.Exit();
    }
}
