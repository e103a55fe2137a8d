/*
 * Runs a downed officer's revive countdown. Enter marks the player not alive, starts a timer, and
 * shows a popup with the officer's name, portrait, revive cost and remaining time. Execute
 * refreshes the countdown every frame. When the timer reports completion and no revive happened,
 * it re-enables the side buttons and switches to PlayerStateDie. Paying dilithium and watching a
 * rewarded video both end in DismissRevivePopup followed by ReviveOfficer. Closing the popup, or
 * the back action registered with ExitTheGame, only marks the timer complete, which leads to the
 * die state.
 */
using UnityEngine;
using Framework.StateMachine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayerStateRevive : State 
{
	private PlayerStateMachine _instance;
	private Timer timer;
	private GameObject revivePopUp;
	private OfficerDataStruct officerDataStruct;
	private int reviveCost;
	private Text timeText;
	private bool isrevived;

	public override void Execute () 
	{
		if(timer != null)
		{
			//Get Time Remaining
			if(timer.isTimerCompleted)
			{
				// The timer is destroyed and nulled so that completion is handled on one frame
				// only.
				timer.Destroy();
				timer = null;
				// A revive calls DismissRevivePopup, which marks the timer complete, and then
				// ReviveOfficer sets isrevived in the same call. So by the time this check runs, a
				// revived officer does not fall into the die state.
				if(!isrevived)
				{
					Hud.Instance().go_SideButtonPanel.SetSideButtonsInteractivity(true);
					// set state to dying
					_instance.ChangeState<PlayerStateDie>();
					
					GameObject.Destroy(revivePopUp);
				}
			}
			else
			{
				if(revivePopUp != null)
				{
					timeText.text = timer.getRemainingTime().ToString();
				}
			}
		}
	}

	public override void Enter() 
	{
		base.Enter ();

		_instance = GetMachine<PlayerStateMachine>();
		_instance._playerState = Const.CHARACTER_STATE.REVIVE;

		officerDataStruct = _instance.officerDataStruct;
		reviveCost = officerDataStruct.reviveCost;

		// Any time scaling in effect is reset to normal while the revive choice is shown.
		Time.timeScale =1;
		timer = new Timer(10,99,0,0);
		isrevived = false;

		_instance._amManagerInstance.isPlayerRevive = true;

		// set  player alive status
		_instance.SetPlayerAliveStatus(false);
		CreateRevivePopUp();
	}

	public override void Exit() 
	{
		base.Exit();
		ExitTheGame.Instance().RemoveActionFromList(DismissRevivePopup);
		GameObject.Destroy(revivePopUp);
	}

	public void CreateRevivePopUp()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.STING_OFFICER_DOWN, false, false, 1f, false);
		revivePopUp =  GameObject.Instantiate(Resources.Load("Prefabs/AwayMission/RevivePopUp")) as GameObject;
		revivePopUp.transform.SetParent (PopUp.Instance().gameObject.transform,false);

		// DismissRevivePopup is registered as the back action. Each button path removes it so that
		// it cannot fire again after a choice is made.
		ExitTheGame.Instance().AddActionToList(DismissRevivePopup);

		Vector3 localPos = new Vector3(0.0f, 0.0f, 0.0f);
		revivePopUp.GetComponent<RectTransform>().localPosition = localPos;
		revivePopUp.transform.localScale =  Vector3.one;

		// for Timer 
		timeText = revivePopUp.transform.Find ("Panel/Timer").GetComponent<Text>();

		// REVIVE Using Dilithium
		Text reviveText = revivePopUp.transform.Find ("Panel/Button1/Cost/Text").GetComponent<Text> ();
		Text officerName = revivePopUp.transform.Find ("Panel/OfficerName").GetComponent<Text>();

		officerName.text = officerDataStruct.label;

		revivePopUp.transform.Find ("Panel/OfficerImage/body").GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite(Const.BodyIdleSpriteWithColor(officerDataStruct.code));
		revivePopUp.transform.Find ("Panel/OfficerImage/head").GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite(officerDataStruct.code+"_head");
		Text videoAdText = revivePopUp.transform.Find ("Panel/VideoAdDescription").GetComponent<Text>();
		if(QuarkManager.CheckIfVideoRewardsToShowRevive()) {
			videoAdText.text = LocalizationManager.Instance.GetText("VIDEO_AD_REVIVE_TEXT");
			LocalizationManager.Instance.AddText(videoAdText, "VIDEO_AD_REVIVE_TEXT");
		}
		else {
			videoAdText.text = string.Empty;
		}

		// The cost has a floor of 1, and the field itself is changed. For example, a stored cost
		// of 0 shows 1, and ReviveSpendingDilithium then charges 1.
		if(reviveCost<1)
		{
			reviveCost = 1;
		}
		reviveText.text = reviveCost.ToString();
		timeText.text = timer.getRemainingTime().ToString();

		Button reviveUsingDilithiumButton = revivePopUp.transform.Find ("Panel/Button1").GetComponent<Button> ();
		reviveUsingDilithiumButton.onClick.RemoveAllListeners();

		reviveUsingDilithiumButton.onClick.AddListener (()=>
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false,false,1.0f,false);
			TweenAnimationManager.Instance().ButtonFeedback(reviveUsingDilithiumButton.transform,Vector3.one,Vector3.one*0.8f);
			// The countdown pauses while payment is handled. The insufficient-funds popup's
			// buttons resume it.
			timer.Pause();
			ReviveSpendingDilithium();
			ExitTheGame.Instance().RemoveActionFromList(DismissRevivePopup);

			reviveUsingDilithiumButton.onClick.RemoveAllListeners();
		});

		Button videoRewardButton = revivePopUp.transform.Find ("Panel/Button3").GetComponent<Button> ();

		if(QuarkManager.CheckIfVideoRewardsToShowRevive()) 
		{
			videoRewardButton.onClick.RemoveAllListeners();	
			videoRewardButton.onClick.AddListener(() => 
			{
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false,false,1.0f,false);
				TweenAnimationManager.Instance().ButtonFeedback(videoRewardButton.transform,Vector3.one,Vector3.one*0.8f);
				// Check if Internet is Present
				if(!Utility.IsInternetAvailable())
				{
					PopUp.Instance().CreateAlertWithOneButton("ALERT_TITLE", "NO_INTERNET", "COMMON_OK", null, false);
				}
				else
				{
					timer.Pause();
					ShowRewardVideo();
					ExitTheGame.Instance().RemoveActionFromList(DismissRevivePopup);
					// The button is disabled so that the video cannot be requested a second time
					// from this popup.
					videoRewardButton.interactable = false;
				}
			});
		}
		else
		{
			videoRewardButton.gameObject.SetActive(false);
			// Without the video button, the dilithium button is moved to x = 0, keeping its
			// height.
			reviveUsingDilithiumButton.transform.localPosition = new Vector2(0f,reviveUsingDilithiumButton.transform.localPosition.y);
		}
			

		// Close popup  
		Button closeButton = revivePopUp.transform.Find ("Panel/Button2").GetComponent<Button> ();
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener (()=>
		{
			ExitTheGame.Instance().RemoveActionFromList(DismissRevivePopup);
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false,false,1.0f,false);
			TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform,Vector3.one,Vector3.one*0.8f);
			if(TweenAnimationManager.Instance()!=null){
				TweenAnimationManager.Instance().PopUpOutgoing(revivePopUp.transform.GetChild(0).transform, 0.15f,    delegate
					{
						Destroy(revivePopUp);
					});
			}
			// This does not destroy state directly. Marking the timer complete with isrevived
			// false makes the next Execute switch to PlayerStateDie.
			timer.isTimerCompleted = true;
		});
	}

	private void ShowRewardVideo()
	{
		// Play Ambient Sound
		SoundManager.Instance().PlayRandomAMMusic(true);

		// execute ROV
		ShowRewardedVideoScript.Instance.RewardPlacementTag = MVController.Instance().getStringMasterValueBasedOnKey("AdsPlacementRevive");
		PlacementVideoReward.Instance().sourceType = 	RewardScreenType.AM_REVIVE;
		// A successful video ends in ReviveFromVideoAd, which dismisses the popup and revives the
		// officer.
		PlacementVideoReward.Instance().onSuccessCallback += ReviveFromVideoAd;
		ShowRewardedVideoScript.Instance.ShowRewardedVideoButtonClicked();

		Dictionary<string, object> eventValues = new Dictionary<string, object>{{"Watch_Ad", "Officer_revive"}};
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.Watch_Ad, eventValues);
	}

	private void ReviveFromVideoAd()
	{
		// set background music to normal
		SoundManager.Instance().PlayRandomAMMusic(false);

		QuarkManager.UpdateValueOnRewardingRevive();
		DismissRevivePopup();
		ReviveOfficer();
	}

	public void ReviveSpendingDilithium()
	{
		// For example, 3 dilithium against a cost of 5 gives -2, so the insufficient-resource
		// popup opens with ReviveYesButtonAction as its callback. With exactly 5 dilithium the
		// result is 0, so the branch below pays and revives.
		if(Hud.Instance()._CollectibleDilithium - reviveCost < 0)
		{
			Hud.Instance().ShowInsufficientResourcePopup(0,0,0,reviveCost,ReviveYesButtonAction);

			Button btn = PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
			Button btn1 = PopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>();
			// Both popup buttons get the same listener: resume the countdown and close the popup,
			// so the player can still choose another path before time runs out.
			btn.gameObject.SetActive(true);
			PopUp.Instance()._popupObject.transform.Find("Panel/StoreButton").gameObject.SetActive(false);
			btn.onClick.AddListener(() =>
			{
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.AM_STING_CONGRATULATION, false,false,1.0f,false);
				TweenAnimationManager.Instance().ButtonFeedback(btn.transform,Vector3.one,Vector3.one*0.8f);
				timer.Resume();
				PopUp.Instance().Destroy();
			});
			btn1.onClick.AddListener(() =>
			{
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.AM_STING_CONGRATULATION, false,false,1.0f,false);
				TweenAnimationManager.Instance().ButtonFeedback(btn1.transform,Vector3.one,Vector3.one*0.8f);
				timer.Resume();
				PopUp.Instance().Destroy();
			});
		}
		else
		{
			// The cost is passed in the same fourth slot that ShowInsufficientResourcePopup uses
			// for dilithium.
			Hud.Instance().UpdateResources (0, 0, 0, reviveCost,true);
			ReviveYesButtonAction();

			Dictionary<string, object> eventValues = new Dictionary<string, object>{{"Dilithium", reviveCost}, {"Current level", Hud.Instance()._currentLevel}, {"officer name", officerDataStruct.label},{"map code", AMManager.Instance().mapCode}};
			STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.OFFICER_REVIVE, eventValues);
		}
	}

	private void ReviveYesButtonAction()
	{
		DismissRevivePopup();
		ReviveOfficer();
	}

	private void ReviveOfficer()
	{
		// isrevived is set before anything else, and it is the flag Execute reads to avoid the die
		// state.
		isrevived = true;

		 //set revive status to temporary data
		_instance.SetOfficerReviveStatus(isrevived);
		
		// set health restored
		_instance.AddHealth(_instance.GetMaxHealthPoints()/2);
		
		// set state alive
		_instance.SetPlayerAliveStatus(true);

		// update here
		_instance.UpdateHealthBar();
		_instance._amManagerInstance.isPlayerRevive = false;

		// The get-up coroutine is started on the state machine object rather than on this state.
		_instance.StartCoroutine(_instance.GetUpAfterReviveSuccessful());

		AMManager.Instance().enableAbortAndSkipTurnButtons(true);
		Hud.Instance().go_SideButtonPanel.SetSideButtonsInteractivity(true);
		SessionOfficerSavedData.Instance().saveOfficerHealth(_instance.officerCode,_instance.GetHealthPoints());
		
		// The officer is added back to the mission's assigned-officer list after having been
		// downed.
		SessionCommon.Instance().UpdateAMAssignedOfficer(_instance.officerCode, MISSION_OFFICER.ADD);
	}

	private void DismissRevivePopup()
	{
		// Marking the timer complete is what ends the countdown in Execute. Whether that leads to
		// death depends on isrevived when the next Execute runs.
		timer.isTimerCompleted = true;
		AMManager.Instance().enableAbortAndSkipTurnButtons(true);
		GameObject.Destroy(revivePopUp);
	}
}
