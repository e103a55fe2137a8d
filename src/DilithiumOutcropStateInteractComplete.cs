/*
 * Resolves an officer's action on a dilithium outcrop. Enter rolls the outcome once from the
 * player's engineering or science skill against the outcrop's skill points, starts a timer sized
 * by action and outcome, and reports the result to analytics. Execute polls that timer each tick.
 * A successful engineering roll plays the mining effects one step into the timer and, at
 * completion, pays the reward, frees the tile and returns player and outcrop to idle. A failed
 * engineering roll marks the outcrop used and destroys it.
 */
using System;
using UnityEngine;

public class DilithiumOutcropStateInteractComplete : Framework.StateMachine.State
{
	public override void Execute()
	{
		if (this.timer != null)
		{
			// This fires when remaining time first equals MAX_TIME_ENGINEERING_SUCCESS - 1, i.e. 2
			// of 3. checkOnce limits these effects to one run, even if Execute is called several
			// times while the timer still reads 2.
			if (!this.checkOnce && this.instance.actionType == ActionType.Engineering && this.timer.getRemainingTime() == this.MAX_TIME_ENGINEERING_SUCCESS - 1)
			{
				this.checkOnce = true;
				if (this.success == 1)
				{
					this.instance.dilOutState = DilithiumOutcropStateMachine.DilOutState.USED;
					this.instance.EnableDilithiumOutcropPopUp(false);
					SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_MINE_DILITHIUM, false, false, 1f, false);
					this.instance.anim.Play("DilithiumDestroyed");
					// The completed list is created lazily and kept free of duplicates, so each
					// outcrop is recorded once.
					if (this.doManager.completedDilOutList == null)
					{
						this.doManager.completedDilOutList = new global::System.Collections.Generic.List<UnityEngine.GameObject>();
					}
					if (!this.doManager.completedDilOutList.Contains(this.instance.gameObject))
					{
						this.doManager.completedDilOutList.Add(this.instance.gameObject);
					}
					this.psm.ShowSpeechBubbleText(Const.SB_PERCENTAGE_OFFICER_SUCCESSFUL_INTERACTING, Const.SPEECH_BUBBLE_VISIBILTY_TIME);
					Utility.CreateFlyingText(this.instance.transform, "+" + this.successRewardDilithiumOutcrop + " " + LocalizationManager.Instance.GetText("UI_DILITHIUM"), Color.magenta, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(0f, 0.5f, 0f), 0.75f);
				}
			}
			if (this.timer.isTimerCompleted)
			{
				// The abort and skip-turn buttons come back as soon as the timer ends, whatever
				// the action or outcome.
				AMManager.Instance().enableAbortAndSkipTurnButtons(true);
				if (this.instance.actionType == ActionType.Engineering)
				{
					if (this.success == 1)
					{
						if (MainDriver.Instance()._tutManager != null && !MainDriver.Instance().IsAwayMissionTutorialCompleted())
						{
							MainDriver.Instance()._tutManager.FireEvent("CROPPEDDILLITHIUM");
						}
						// Marking the tile walkable and refreshing node connections lets pathing
						// cross the mined outcrop.
						this.instance.currentTile.tag = Const.WALKABLE;
						AMManager.Instance().SetNodeConnectionOnStateChange(this.psm.playerCurrentTile, null);
						AMManager.Instance().ShowPopUpMsg("POPUP_DILITHIUM_OUTCROPING_SUCCESS", false);
						// The reward goes in the fourth resource slot and matches the amount shown
						// in the earlier flying text.
						Hud.Instance().UpdateResources(0, 0, 0, this.successRewardDilithiumOutcrop, false, true, false, true, true);
						QuestManager.Instance().CheckMineDilithiumQuest();
						this.instance.transform.Find("renderImage/pile-of-rubble").GetComponent<SpriteRenderer>().sortingLayerName = "BG";
						this.psm.ChangeState<PlayerStateIdle>();
						this.instance.ChangeState<DilithiumOutcropStateIdle>();
						// Nulling the timer makes the outer check skip every later Execute tick.
						this.timer.Destroy();
						this.timer = null;
					}
					else
					{
						Utility.CreateFlyingText(this.instance.transform, LocalizationManager.Instance.GetText("AM_INTERACTION_FAILED"), Color.red, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(0f, 0.5f, 0f), 0.75f);
						this.psm.ShowSpeechBubbleText(Const.SB_PERCENTAGE_OFFICER_FAILS_INTERACTING, Const.SPEECH_BUBBLE_VISIBILTY_TIME);
						this.instance.currentTile.tag = Const.WALKABLE;
						this.instance.anim.Play("DilithiumFailed");
						this.instance.dilOutState = DilithiumOutcropStateMachine.DilOutState.USED;
						AMManager.Instance().ShowPopUpMsg("POPUP_DILITHIUM_OUTCROPING_FAILURE", true);
						SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_MISSION_FAIL, false, false, 1f, false);
						AMManager.Instance().isInteracting = false;
						this.timer.Destroy();
						this.timer = null;
						AMManager.Instance().SetNodeConnectionOnStateChange(this.psm.playerCurrentTile, null);
						this.psm.ChangeState<PlayerStateIdle>();
						// The failed outcrop is removed after half a second. The timer is already
						// null, so later ticks do nothing.
						UnityEngine.Object.Destroy(this.instance.gameObject, 0.5f);
						this.instance = null;
					}
				}
			}
		}
	}

	public override void Enter()
	{
		base.Enter();
		this.checkOnce = false;
		this.doManager = DilithiumOutcropManager.Instance();
		this.successRewardDilithiumOutcrop = MVController.Instance().getMasterValueBasedOnKey("SuccessRewardDilithiumOutcrop");
		this.psm = PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>();
		this.instance = this.GetMachine<DilithiumOutcropStateMachine>();
		if (!MainDriver.Instance().IsAwayMissionTutorialCompleted())
		{
			this.success = 1;
		}
		if (this.instance.actionType == ActionType.Engineering)
		{
			// The skill check result feeds checkRandom, and a return of 1 counts as success
			// throughout this state. Engineering uses the 3-step timer in both outcomes, because
			// the result is applied partway through it.
			this.success = AMManager.Instance().checkRandom(AMManager.Instance().skillCheck(this.psm.engineeringSkills, this.instance.action1SkillPoints));
			this.timer = new Timer(this.MAX_TIME_ENGINEERING_SUCCESS, 1, 0, 0);
		}
		else if (this.instance.actionType == ActionType.Science)
		{
			this.success = AMManager.Instance().checkRandom(AMManager.Instance().skillCheck(this.psm.scienceSkills, this.instance.action2SkillPoints));
			// For science, the outcome only changes the timer length: 4 on success, 1 on failure.
			if (this.success == 1)
			{
				this.timer = new Timer(this.MAX_TIME_SCIENCE_SUCCESS, 1, 0, 0);
			}
			else
			{
				this.timer = new Timer(this.MAX_TIME_SCIENCE_FAILURE, 1, 0, 0);
			}
		}
		if (this.success == 1)
		{
			AMManager.Instance().TriggerInteractableAnalyticsEvent(this.instance.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_SUCEESS);
		}
		else
		{
			if (this.instance.actionType == ActionType.Engineering)
			{
				this.instance.isEngineeringFailed = true;
			}
			AMManager.Instance().TriggerInteractableAnalyticsEvent(this.instance.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_FAIL);
		}
	}

	public override void Exit()
	{
		base.Exit();
		// Exit releases the interaction lock and resets the outcrop's actionType to None.
		AMManager.Instance().isInteracting = false;
		this.instance.actionType = ActionType.None;
		SoundManager.Instance().HandleVolume(1f, 0);
	}

	private DilithiumOutcropStateMachine instance;

	private DilithiumOutcropManager doManager;

	/// <summary>
	/// 1 means the roll succeeded; any other value is handled as failure.
	/// </summary>
	private int success;

	private Timer timer;

	private PlayerStateMachine psm;

	private int successRewardDilithiumOutcrop;

	private bool checkOnce;

	/// <summary>
	/// Timer lengths for each action and outcome, passed as the first Timer argument.
	/// </summary>
	private int MAX_TIME_SCIENCE_SUCCESS = 4;

	private int MAX_TIME_SCIENCE_FAILURE = 1;

	private int MAX_TIME_ENGINEERING_SUCCESS = 3;

	private int MAX_TIME_ENGINEERING_FAILURE = 1;
}
