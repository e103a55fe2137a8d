/*
 * Runs officer training in a room as a state. Enter picks a bar colour and training type from the
 * room type, finds the officer named by officerUnderTraining, and builds a countdown Timer whose
 * length comes from that officer's training type. Each Execute tick fills the bar and updates the
 * clock. When the timer completes, it shows a completion text, grants XP, clears the officer's
 * finish time, saves the room and returns it to idle. Non-parent tiles of a multi-tile room return
 * early on entry and switch to idle on their first tick.
 */
using System;
using UnityEngine;
using Framework.StateMachine;
using UnityEngine.UI;

public class RoomStateTraining : State
{
    private RoomStateMachine _instance = null;
    private SVPlayerStateMachine _ptrPsm = null;
    private GameObject FG;

    private int _iTotalTrainingTime = 0;
    private int _iFinishTime = 0;
    private int _iPauseTime = 0;

    private string _strTrainingType = null;
    
    Color32 _TRAININGCOLOR = new Color32(255, 186, 0, 0);
    Color32 _COMBATCOLOR = new Color32(255, 0, 0, 0);
    Color32 _SCIENCECOLOR = new Color32(0, 0, 255, 0);
    Color32 _ENGGCOLOR = new Color32(128, 0, 128, 0);
    Color32 _DIPLOMACYCOLOR = new Color32(255, 255, 0, 0);



    public RoomStateTraining()
	{
	}

	public override void Enter()
	{
		base.Enter();

        this._instance = base.GetMachine<RoomStateMachine>();
        this._ptrPsm = null;

        // Reset on every entry; only the finish time is refilled later, from the officer.
        this._iFinishTime = 0;
        this._iPauseTime = 0;

		this._instance.roomState = ShipView.RoomState.Training;

        if (this._instance._uiSprite != null)
        {
            _instance._spriteRenderer.sprite = this._instance._uiSprite;
        }

        // Non-parent tiles stop here, leaving the overlay, timer and notification to the parent
        // tile.
        if (this._instance.isMultipleRoom && (this._instance.getMultiRoomParentRowCol() != (this._instance._row + "," + this._instance._col)))
        {
            return;
        }
		// Each training room type has its own bar colour; a plain Training room takes the
		// training type string from the officer below.
		if (this._instance.GetRoomType() == ShipView.RoomType.Training) 
		{
            this._instance.svroomPrefab = this._instance.createRoomAnimPrefab("TRAINING", _TRAININGCOLOR, true);
        } 
		else if (this._instance.GetRoomType() == ShipView.RoomType.TrainingCombat) 
		{
            this._instance.svroomPrefab = this._instance.createRoomAnimPrefab("TRAINING", _COMBATCOLOR, true);
            _strTrainingType = ShipView.TrainingType.Combat.ToString();
		} 
		else if (this._instance.GetRoomType() == ShipView.RoomType.TrainingScience) 
		{
            this._instance.svroomPrefab = this._instance.createRoomAnimPrefab("TRAINING", _SCIENCECOLOR, true);
            _strTrainingType = ShipView.TrainingType.Science.ToString();
		} 
		else if (this._instance.GetRoomType() == ShipView.RoomType.TrainingEngineering) 
		{
            this._instance.svroomPrefab = this._instance.createRoomAnimPrefab("TRAINING", _ENGGCOLOR, true);
            _strTrainingType = ShipView.TrainingType.Engineering.ToString();
		} 
		else if (this._instance.GetRoomType() == ShipView.RoomType.TrainingDioplomacy) 
		{
            this._instance.svroomPrefab = this._instance.createRoomAnimPrefab("TRAINING", _DIPLOMACYCOLOR, true);
            _strTrainingType = ShipView.TrainingType.Diplomacy.ToString();
		}   

		this._instance._textFieldTimer = this._instance.svroomPrefab.transform.Find("Canvas/Frame/Timer").GetComponent<Text>();
		this._instance.svroomPrefab.transform.Find("Canvas/Frame/BG").gameObject.SetActive(true);
		this._instance._textFieldTimer = this._instance.svroomPrefab.transform.Find("Canvas/Frame/Timer").GetComponent<Text>();
		this.FG = this._instance.svroomPrefab.transform.Find("Canvas/Frame/BG/FG").gameObject;
		this.FG.GetComponent<Image>().fillAmount = 0;
        FG.GetComponent<Image>().color = Const.COLOR_SVROOM_FG_GREEN;
        
        // The officer is looked up by name, and a saved finishTrainTime on that officer is passed
        // to the Timer, so restored training is rebuilt from it.
        if (!string.IsNullOrEmpty(_instance.officerUnderTraining))
        {
            this._ptrPsm = SVPlayerManager.Instance().getPlayer(this._instance.officerUnderTraining);
        }
        
        if (this._ptrPsm.finishTrainTime > 0) 
        {
            this._iFinishTime = this._ptrPsm.finishTrainTime;
        }
        
        // Training length is the cost time for the officer's training type times 60; a time of 15
        // gives 900.
        this._iTotalTrainingTime = GameInfoController.Instance().GetTrainingCost(this._ptrPsm._trainingType).time * 60;
        if (this._instance.GetRoomType() == ShipView.RoomType.Training)
        {
            _strTrainingType = this._ptrPsm._trainingType.ToString();
        }
        this._instance._timer = new Timer(this._iTotalTrainingTime, 1, this._iFinishTime, this._iPauseTime);
        this._instance.finishTime = this._instance._timer.m_finishTime;

        // Only the parent tile's data is saved at this point.
        if (this._instance.getMultiRoomParentRowCol() == this._instance._row + "," + this._instance._col)
        {
            SessionRoomSavedData.Instance().SaveRoomData(this._instance);
        }
        this._instance.EnableDisableRoomAnimationBasedOnAssignedCharacter();

        Utility.ScheduleNotification(Utility.NOTIFICATION_TYPE.OFFICER_TRAINING_FINISHED, this._instance._timer.getRemainingTime(), this._instance.label, this._instance.code);
    }

	public override void Execute()
	{
        // A non-parent tile sent into this state goes straight back to idle.
        if (_instance.isMultipleRoom && (this._instance.getMultiRoomParentRowCol() != (this._instance._row + "," + this._instance._col)))
        {
            this._instance.ChangeState<RoomStateIdle>();
            return;
        }
        if (this._instance._timer.isTimerCompleted)
        {
            if (Hud.Instance().go_RoomOptionsPanel.activeInHierarchy == true)
            {
                Hud.Instance().ShowRoomOptions(false);
            }            
            // The training type, upper-cased with a UI_ prefix, is the localisation key for the
            // name shown before the completion text.
            string sTemp = LocalizationManager.Instance.GetText("UI_" + _strTrainingType.ToUpper());
            this._instance.CreateSkillIncreasedText(this._instance, sTemp + " " + LocalizationManager.Instance.GetText("ALERT_TRAINING_COMPLETE")
                , Color.white, (new Vector3(Const.FLOAT_TEXTSCALE, Const.FLOAT_TEXTSCALE, Const.FLOAT_TEXTSCALE)));

            Hud.Instance().UpdateRewardsXP(Hud.XP_OFFICER_TRAINING_COMPLETE);
            Hud.Instance().UpdateHUDData(); 

            // The switch to idle comes before the saved times are cleared, the timer destroyed and
            // the officer's finish time reset. The rest of this block still runs on the same
            // machine and saves it at the end.
            this._instance.ChangeState<RoomStateIdle>();
            this._instance.finishTime = 0;
            this._instance.pauseTime = 0;
            this._instance.roomState = ShipView.RoomState.Idle;
            if (this.FG != null)
            {
                this.FG.GetComponent<Image>().fillAmount = 1;
            }
            this._instance._timer.Destroy();
            this._instance._timer = null;
            GameObject.Destroy(this._instance.svroomPrefab);
            this._ptrPsm.finishTrainTime = 0;
            SessionRoomSavedData.Instance().SaveRoomData(this._instance);
        }
        else
        {
            int remainingTime = this._instance._timer.getRemainingTime();
            // The bar fills as 1 minus remaining over total once remaining drops below total:
            // total 900 and remaining 225 give 0.75.
            if ((remainingTime < this._iTotalTrainingTime) && (this.FG != null))
            {
                this.FG.GetComponent<Image>().fillAmount = 1f - (float)remainingTime / _iTotalTrainingTime;
            }
            if (this._instance._textFieldTimer != null)
            {
                this._instance._textFieldTimer.gameObject.SetActive(true);
                this._instance._textFieldTimer.text = new Time_HHMMSS(this._instance._timer.getRemainingTime(), true).formattedTime;
            }
        }
        // Runs on every tick, whether or not training has just finished.
        ShipView.Instance().TextUpDown(_instance, 0.25f);
    }

	public override void Exit()
	{
		base.Exit();
	}
}
