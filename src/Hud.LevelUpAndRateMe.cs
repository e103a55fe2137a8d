/*
 * Runs the HUD's bottom-bar navigation, resource and XP bookkeeping, level-ups and the rate-me
 * popup. The ship-view buttons enter ship view directly when the flagship's bundle is a tutorial
 * ship or already downloaded. Otherwise they start a one-bundle download whose callback loads the
 * scene. Resource changes flow through UpdateResources. InstantUpdateHUDData adds the values first
 * and sets isInstantAdded so UpdateResources skips its own add and then clears the flag. The
 * rateMePopup field is shared by ShowRateMePopup, RateUsSecondWindow and CloseRateMePopUp, and
 * each path that removes the popup also unregisters CloseRateMePopUp from ExitTheGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public partial class Hud : MonoBehaviour
{

	/// <summary>
	/// Pauses the healing timer up front, even when the scene change later fails. It then picks one
	/// of four outcomes: load ship view now, show a no-internet message, start a download, or warn
	/// that a download is already running.
	/// </summary>
	private void SystemShipViewButtonAction ()
	{
		OfficerHealingManager.Instance ().PauseHealingTimer ();
		MainDriver mainDriverInstance = MainDriver.Instance ();

		// The same flagship code drives both the tutorial-ship test and the bundle lookup, so a
		// tutorial ship never needs a download.
		string defaultShipCode = SessionShipSavedData.Instance ().currentFlagShipCode;
		if (mainDriverInstance.IsTutorialShip (defaultShipCode))
		{
			SystemLoadShipview ();
		}
		else
		{
			StructBundle flagShipBundleDetails = mainDriverInstance._downloadManager.GetBundleLink (defaultShipCode);
			bool isDefaultShipAvailable = mainDriverInstance._downloadManager.IsBundleDownloaded (flagShipBundleDetails.bundleName);

			if (isDefaultShipAvailable)
			{
				SystemLoadShipview ();
			}
			else
			{
				if (!Utility.IsInternetAvailable ())
				{
					string alertMsg = "Check your internet connection. One/More file(s) are missing to enter into shipview";
					ShowPopUpMsg (alertMsg, Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
				}
				else
				{
					// downloadStarted keeps a second download from starting while one is running;
					// in that case only the ASSETS_LOADING alert is shown.
					if (!MainDriver.Instance ().downloadStarted)
					{
						// Resets the driver's download progress fields before a new request, so
						// they reflect this download: start time in whole seconds, last loaded
						// index -1, current index 0.
						MainDriver.Instance ()._iAssetStartTime = (int)Time.time;
						MainDriver.Instance ()._iLastBundleLoadedIndex = -1;
						MainDriver.Instance ()._iCurrentBundleIndex = 0;
						MainDriver.Instance ().EnableDownloadLoading (true);
						mainDriverInstance.bNoNetwork = false;
						mainDriverInstance.bLowNetWork = false;

						// Only the flagship's code is requested, so just that one bundle is
						// fetched.
						List<string> requestedBundles = new List<string> ();
						requestedBundles.Add (defaultShipCode);

						StartCoroutine (MainDriver.Instance ().DownloadBundlesData (requestedBundles, SystemLoadShipview));
						// CheckDownloadComplete receives this same method as its callback, so
						// re-entering it repeats the availability check above.
						StartCoroutine (MainDriver.Instance ().CheckDownloadComplete (this.SystemShipViewButtonAction));

					}
					else
					{
						PopUp.Instance ().CreateAlertWithOneButton ("ALERT_TITLE", "ASSETS_LOADING", "COMMON_OK", null);
					}
				}
			}
		}
	}

	/// <summary>
	/// Gated twice: first by player level, then, until the fleet-setup tutorial is done, by officer
	/// availability. Only after both checks pass does it unload the system asset bundle, switch to
	/// FleetSetup and disconnect the network manager.
	/// </summary>
	private void SystemFleetButtonAction ()
	{
		SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_TAP_GENERIC);
		if (_currentLevel < MIN_LVL_TO_FLEET)
		{
			string alertMsg = LocalizationManager.Instance.GetText ("YOU_NEED_REACH") + " " + MIN_LVL_TO_FLEET;
			PopUp.Instance ().CreateAlertWithOneButton ("ALERT_TITLE", alertMsg, "OK", null);
			return;
		}

		// GetTutorialData returns an object that must be cast; the officer check applies only
		// while the FLEETSETUPCOMPLETED flag is false.
		if (!((bool)TutorialSessionSavedData.Instance ().GetTutorialData ("FLEETSETUPCOMPLETED")))
		{
			if (SessionOfficerSavedData.Instance ().OfficerUnavailableForTutorial (Const.SCENE.FleetSetup.ToString ()))
			{
				PopUp.Instance ().CreateAlertWithOneButton ("ALERT_TITLE", "POPUP_NO_OFFICER_FOR_FLEET_TUTORIAL", "OK", null);
				return;
			}
		}

		// The system scene's asset bundle is unloaded before the scene change.
		MainDriver.Instance ().systemAssetDownloader.UnloadAssetBundle ();
		MainDriver.Instance ().LoadSceneByName (Const.SCENE.FleetSetup.ToString ());

		if (FBNetworkManager.Instance != null)
		{
			FBNetworkManager.Instance.Disconnect ();
		}
	}

	/// <summary>
	/// Only acts while the shop or quark window is open: it closes them and re-highlights the
	/// system button. Otherwise the tap just plays a sound.
	/// </summary>
	private void SystemButtonAction ()
	{
		SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_TAP_GENERIC);
		if (go_Shop.activeInHierarchy || go_QuarkObject.activeInHierarchy)
		{
			CloseStoreAndQuarkWindows ();
			hudBottomPanel.HighlightSelectedButton (hudBottomPanel.systemButton);
		}
	}

	/// <summary>
	/// Load callback for the fleet ship-view flow. It hides the download loader, sets loading hint
	/// 2 and switches to ShipView.
	/// </summary>
	private void FleetLoadShipView ()
	{
		OfficerHealingManager.Instance ().PauseHealingTimer ();
		MainDriver.Instance ().EnableDownloadLoading (false);
		SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_TAP_GENERIC);
		MainDriver.Instance ().setLoadingHint (2);
		MainDriver.Instance ().LoadSceneByName (Const.SCENE.ShipView.ToString ());
		if (FBNetworkManager.Instance != null)
		{
			FBNetworkManager.Instance.Disconnect ();
		}
	}

	/// <summary>
	/// Mirrors SystemShipViewButtonAction. The difference is that the healing timer is paused
	/// inside FleetLoadShipView, so it is paused only when the scene actually loads.
	/// </summary>
	private void FleetShipViewButtonAction ()
	{
		string defaultShipCode = SessionShipSavedData.Instance ().currentFlagShipCode;
		MainDriver mainDriverInstance = MainDriver.Instance ();

		if (mainDriverInstance.IsTutorialShip (defaultShipCode))
		{
			FleetLoadShipView ();
		}
		else
		{
			StructBundle flagShipBundleDetails = MainDriver.Instance ()._downloadManager.GetBundleLink (defaultShipCode);
			bool isDefaultShipAvailable = MainDriver.Instance ()._downloadManager.IsBundleDownloaded (flagShipBundleDetails.bundleName);

			if (isDefaultShipAvailable)
			{
				FleetLoadShipView ();
			}
			else
			{
				if (!Utility.IsInternetAvailable ())
				{
					Utility.DebugLogError ("============= No Internet Connection =============");
					string alertMsg = "Check your internet connection. One/More file(s) are missing to enter into shipview";
					ShowPopUpMsg (alertMsg, Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_ALERT);
				}
				else
				{
					if (!MainDriver.Instance ().downloadStarted)
					{
						MainDriver.Instance ()._iAssetStartTime = (int)Time.time;
						MainDriver.Instance ()._iLastBundleLoadedIndex = -1;
						MainDriver.Instance ()._iCurrentBundleIndex = 0;
						MainDriver.Instance ().EnableDownloadLoading (true);
						mainDriverInstance.bNoNetwork = false;
						mainDriverInstance.bLowNetWork = false;

						List<string> requestedBundles = new List<string> ();
						requestedBundles.Add (defaultShipCode);

						StartCoroutine (MainDriver.Instance ().DownloadBundlesData (requestedBundles, FleetLoadShipView));
						StartCoroutine (MainDriver.Instance ().CheckDownloadComplete (this.FleetShipViewButtonAction));

					}
					else
					{
						PopUp.Instance ().CreateAlertWithOneButton ("ALERT_TITLE", "ASSETS_LOADING", "COMMON_OK", null);
					}
				}
			}
		}
	}

	/// <summary>
	/// Also waits for the system tutorial's officer check when SYSCOMPLETED is false. A failed
	/// check returns after the timer pause, sound and analytics event have already run.
	/// </summary>
	private void FleetLoadSystem ()
	{
		OfficerHealingManager.Instance ().PauseHealingTimer ();
		SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_TAP_GENERIC);
		TriggerSystemButtonTapAnalyticEvent ();

		if (!((bool)TutorialSessionSavedData.Instance ().GetTutorialData ("SYSCOMPLETED")))
		{
			if (SessionOfficerSavedData.Instance ().OfficerUnavailableForTutorial (Const.SCENE.System.ToString ()))
			{
				PopUp.Instance ().CreateAlertWithOneButton ("ALERT_TITLE", "POPUP_NO_OFFICER_FOR_SYSTEM_TUTORIAL", "OK", null);
				return;
			}
		}

		AwayMissionMenu ();

		if (FBNetworkManager.Instance != null)
		{
			FBNetworkManager.Instance.Disconnect ();
		}
	}

	/// <summary>
	/// Forwards to the ship-view handler's system action so both screens share one path.
	/// </summary>
	private void FleetSystemButtonAction ()
	{
		SVSystemButtonAction ();
	}

	/// <summary>
	/// Same as SystemButtonAction, but re-highlights the fleet button.
	/// </summary>
	private void FleetButtonAction ()
	{
		SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_TAP_GENERIC);
		if (go_Shop.activeInHierarchy || go_QuarkObject.activeInHierarchy)
		{
			CloseStoreAndQuarkWindows ();
			hudBottomPanel.HighlightSelectedButton (hudBottomPanel.fleetButton);
		}

	}

	/// <summary>
	/// An additively loaded scene is not ready until the next frame, so the scene handle is taken
	/// now and activated one frame later by SetActive.
	/// </summary>
	public void OnLoadingAdditive (string sceneName)
	{
		SceneManager.LoadScene (sceneName, LoadSceneMode.Additive);
		StartCoroutine (SetActive (SceneManager.GetSceneByName (sceneName)));
	}

	/// <summary>
	/// The loop body runs exactly once, so this yields a single frame before making the scene
	/// active.
	/// </summary>
	public IEnumerator SetActive (Scene scene)
	{
		int i = 0;
		while (i == 0)
		{
			i++;
			yield return null;
		}

		SceneManager.SetActiveScene (scene);
	}

	/// <summary>
	/// Toggles the global sound flag. Turning it on replays the last sound played; turning it off
	/// stops everything.
	/// </summary>
	public void enableSound ()
	{
		SoundManager.Instance ().enableSound = !SoundManager.Instance ().enableSound;
		if (SoundManager.Instance ().enableSound)
		{
			muiscOnOffText.text = "SOUND ON";
			SoundManager.Instance ().playSound (SoundManager.Instance ().lastSoundPlayed, true);
		}
		else
		{
			muiscOnOffText.text = "SOUND OFF";
			SoundManager.Instance ().stopAllSounds ();
		}
	}

	/// <summary>
	/// Adds each capped resource only while it is below its total, so one add can overshoot. For
	/// example, command 90 of 100 plus 30 becomes 120, and later adds are blocked. Dilithium has no
	/// cap.
	/// </summary>
	public void InstantUpdateHUDData (int command, int research, int power, int dilithium, bool isUpdatinghud = true)
	{
		// Set before UpdateResources so that call neither adds the amounts a second time nor uses
		// raw amounts for the storage popup.
		isInstantAdded = true;
		if (_probeCount < 0)
		{
			_probeCount = 0;
		}

		if (_CollectibleCommand < _commandTotal)
		{
			_CollectibleCommand += command;
		}
		if (_CollectibleResearch < _researchTotal)
		{
			_CollectibleResearch += research;
		}
		if (_CollectiblePower < _powerTotal)
		{
			_CollectiblePower += power;
		}
		_CollectibleDilithium += dilithium;

		// Records the change with subtract, earned and bought all false and check true.
		// isUpdatinghud decides whether the HUD is redrawn.
		UpdateResources (command, research, power, dilithium, false, false, false, true, isUpdatinghud);
		SessionCommon.Instance ().UpdateHudCommonData ();
	}

	/// <summary>
	/// Redraws the resource panel from the cached fields, but only while bUpdateStorageValues is
	/// set. Each MaxLimitText marker shows when its resource is at or above its total.
	/// </summary>
	public void UpdateHUDData ()
	{
		if (!bUpdateStorageValues)
		{
			return;
		}
		if (_probeCount < 0)
		{
			_probeCount = 0;
		}
		FormatProbeCountAndDisplay ();

		if (_CollectibleCommand >= _commandTotal)
		{
			gameObject.transform.Find ("HudPanel/ResourcePanel/CommandBtn/MaxLimitText").gameObject.SetActive (true);
		}
		else
		{
			gameObject.transform.Find ("HudPanel/ResourcePanel/CommandBtn/MaxLimitText").gameObject.SetActive (false);
		}

		if (_CollectiblePower >= _powerTotal)
		{
			gameObject.transform.Find ("HudPanel/ResourcePanel/PowerBtn/MaxLimitText").gameObject.SetActive (true);
		}
		else
		{
			gameObject.transform.Find ("HudPanel/ResourcePanel/PowerBtn/MaxLimitText").gameObject.SetActive (false);
		}

		if (_CollectibleResearch >= _researchTotal)
		{
			gameObject.transform.Find ("HudPanel/ResourcePanel/ResearchBtn/MaxLimitText").gameObject.SetActive (true);
		}
		else
		{
			gameObject.transform.Find ("HudPanel/ResourcePanel/ResearchBtn/MaxLimitText").gameObject.SetActive (false);
		}

		// The ulong casts depend on the counts being non-negative; the subtract path of
		// UpdateResources clamps them at 0.
		CommandCountText.text = Utility.convertValuetoMillionOrBillion ((ulong)_CollectibleCommand);
		PowerCountText.text = Utility.convertValuetoMillionOrBillion ((ulong)_CollectiblePower);
		ResearchCountText.text = Utility.convertValuetoMillionOrBillion ((ulong)_CollectibleResearch);
		DilithiumCountText.text = Utility.convertValuetoMillionOrBillion ((ulong)_CollectibleDilithium);
		// Fill is count over total, for example 50 / 200 = 0.25. An overshoot such as 120 / 100
		// displays as full because fillAmount is clamped to 0..1.
		_commandBar.fillAmount = (float)_CollectibleCommand / (float)_commandTotal;
		_powerBar.fillAmount = (float)_CollectiblePower / (float)_powerTotal;
		_researchBar.fillAmount = (float)_CollectibleResearch / (float)_researchTotal;
		_xpBar.fillAmount = (float)_currentXP / (float)_currentXPTotal;
		XPLevel.text = _currentLevel.ToString ();
		XPText.text = _currentXP.ToString () + "/" + _currentXPTotal.ToString ();
		XPLevelText.text = _currentLevel.ToString ();

		SessionCommon.Instance ().UpdateHudCommonData ();
	}

	/// <summary>
	/// Raises at most one level per call and carries the excess XP. For example, 250 XP with a 100
	/// total becomes level+1 with 150 XP against the next level's total, even if 150 still meets
	/// that total.
	/// </summary>
	public void CheckLevelIncrease ()
	{
		if (_currentXP >= _currentXPTotal)
		{
			_currentLevel++;
			STGameManager.Instance ().player_level = _currentLevel;
			_currentXP = _currentXP - _currentXPTotal;
			// The new threshold comes from the level data of the level just reached.
			_currentXPTotal = STGameManager.Instance ().GetLevelData (_currentLevel).points;
			XPText.text = _currentXP.ToString () + "/" + _currentXPTotal.ToString ();

			XPLevelText.text = STR_LEVEL_PREFIX;
			XPLevel.text = _currentLevel.ToString ();
			SocialButtonAsPerPlayerLevelRequired ();
			AchievementButtonAsPerPlayerLevelRequired ();
			UpdateRiftLockedStatus ();
			QuestManager.Instance ().initQuests ();
			UpdateHUDData ();
			

			// Rooms are matched against the new level, since _currentLevel was already
			// incremented. When any unlock, the room bundle loads first and the level-up UI waits
			// for its callback.
			List<string> unlockedRooms = GetUnlockedRooms ();
			if (unlockedRooms.Count > 0)
			{
				var pendingBundle = new Dictionary<int, object> ();
				pendingBundle.Add (0, true);//Must add "showLoading" flag at 0 index of dic as true or false
				MainDriver.Instance ().roomAssetDownloader.LoadAssetBundle (pendingBundle, () =>
				{
					gameObject.GetComponent<LevelUpUI> ().ShowLevelup (unlockedRooms);
				});
			}
			else
			{
				GetComponent<LevelUpUI> ().ShowLevelup (unlockedRooms);
			}
			FreeOfficerPackStatus (false);
		}
	}

	/// <summary>
	/// Rift lock status is refreshed only while the player is in the system scene.
	/// </summary>
	public void UpdateRiftLockedStatus ()
	{
		if (MainDriver.Instance ().IsInSystem ())
		{
			PSectorManager.Instance ().RiftLockedStatus ();
		}
	}

	/// <summary>
	/// RatemeLevelOffsets is a comma-separated list of levels, and _rateMeIndex points at the next
	/// entry to match. With "5,10,20", index 1 and level 10, the popup shows and the index moves to
	/// 2. Any other level leaves the index unchanged, because the match is exact.
	/// </summary>
	public void RateMePopupPre ()
	{
		string ratemeoffsetstring = mvController.getStringMasterValueBasedOnKey ("RatemeLevelOffsets");
		string[] ratemeoffsets = ratemeoffsetstring.Split (',');

		if (_rateMeIndex < ratemeoffsets.Length)
			if (_currentLevel == int.Parse (ratemeoffsets [_rateMeIndex].ToString ()))
			{
				_rateMeIndex++;
				ShowRateMePopup ();
			}
	}

	/// <summary>
	/// Same test as RateMePopupPre, but it neither advances _rateMeIndex nor shows anything.
	/// </summary>
	public bool IsToShowRatePopUp ()
	{
		string ratemeoffsetstring = mvController.getStringMasterValueBasedOnKey ("RatemeLevelOffsets");
		string[] ratemeoffsets = ratemeoffsetstring.Split (',');

		if (_rateMeIndex < ratemeoffsets.Length)
			if (_currentLevel == int.Parse (ratemeoffsets [_rateMeIndex].ToString ()))
			{
				return true;
			}
		return false;
	}

	/// <summary>
	/// Animation callback; IsLevelUpAnimationOver reports the flag.
	/// </summary>
	public void LevelUpAnimationEnded ()
	{
		isLevelUpAnimationOver = true;
	}

	public bool IsLevelUpAnimationOver ()
	{
		return isLevelUpAnimationOver;
	}

	/// <summary>
	/// Grants the rewards of the level just left, since _currentLevel already holds the new one:
	/// reaching level 6 pays level 5's rewards. At level 0 it falls back to level 0's data.
	/// </summary>
	private void CloseLevelupPopup ()
	{
		SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_TAP_GENERIC);
		var currentLevel = _currentLevel;
		int prevLevel = currentLevel - 1;

		if (prevLevel < 0)
			prevLevel = currentLevel;

		var levelData = STGameManager.Instance ().GetLevelData (prevLevel);

		// Passed with earned true, so the amounts are logged as earned, and with check true, so
		// the storage-deficiency popup can appear.
		UpdateResources (levelData.rewards.command, levelData.rewards.research, levelData.rewards.power, levelData.rewards.dilithium, false, true, false, true);
	}

	/// <summary>
	/// After 5 seconds the button is shown, unless it has been destroyed in the meantime.
	/// </summary>
	private IEnumerator ShowButtonWithDelay (GameObject btn)
	{
		yield return new WaitForSeconds (5);
		if (btn != null)
		{
			btn.SetActive (true);
		}
	}

	/// <summary>
	/// Clears competing UI first: any open PopUp, the achievement, quest and settings panels. It
	/// then builds a fresh rate-me popup under the HUD and wires its first-stage buttons.
	/// </summary>
	public void ShowRateMePopup ()
	{
        if (PopUp.Instance()._popupObject != null)
			PopUp.Instance ().Destroy ();

		if (AchievementManager.Instance ().AchievementPanel != null)
		{
			Destroy (AchievementManager.Instance ().AchievementPanel);
		}
		if (QuestManager.Instance ().questPanel != null)
		{
			Destroy (QuestManager.Instance ().questPanel);
		}
		if (go_SettingPanel != null)
		{
			Destroy (go_SettingPanel);
		}

		rateMePopup = Instantiate (Resources.Load ("Prefabs/Common/RateMePopup")) as GameObject;
		rateMePopup.transform.SetParent (this.gameObject.transform, false);

		rateMePopup.transform.Find ("Panel/titleText").GetComponent<Text> ().text = LocalizationManager.Instance.GetText ("RATE_ME_TITLE").ToString ();
		rateMePopup.transform.Find ("Panel/descText").GetComponent<Text> ().text = LocalizationManager.Instance.GetText ("ARE_YOU_ENJOYING").ToString ();

		if (TweenAnimationManager.Instance () != null)
		{
			TweenAnimationManager.Instance ().PopUpIncoming (rateMePopup.transform.GetChild (0).transform, 0.4f);
		}

		var yesBtn = rateMePopup.transform.Find ("Panel/Button1").GetComponent<Button> ();
		var noBtn = rateMePopup.transform.Find ("Panel/Button2").GetComponent<Button> ();
		var closeBtn = rateMePopup.transform.Find ("Panel/Button5").GetComponent<Button> ();

		// Runtime listeners are cleared before adding, so each button runs only the handler set
		// here.
		yesBtn.onClick.RemoveAllListeners ();
		// "Yes" logs Rate_Game=Yes to Flurry and moves to the positive second stage.
		yesBtn.onClick.AddListener (delegate () {
			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			TweenAnimationManager.Instance ().ButtonFeedback (yesBtn.transform, Vector3.one, Vector3.one * 0.8f);

			Dictionary<string, object> parameters = new Dictionary<string, object> ();
			parameters.Add ("Rate_Game", "Yes");
			STAnalytics.Instance ().OnLogEvent (STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.Rate_Game, parameters);

			StartCoroutine (RateUsSecondWindow ());
		});
		noBtn.onClick.RemoveAllListeners ();
		// "Later" logs Rate_Game=Later and moves to the critical second stage (isPositiveFeedback
		// false).
		noBtn.onClick.AddListener (delegate () {
			TweenAnimationManager.Instance ().ButtonFeedback (noBtn.transform, Vector3.one, Vector3.one * 0.8f);

			Dictionary<string, object> parameters = new Dictionary<string, object> ();
			parameters.Add ("Rate_Game", "Later");
			STAnalytics.Instance ().OnLogEvent (STAnalytics.ANALYTICS_TYPE.FLURRY, STAnalytics.EVENT_NAME.Rate_Game, parameters);

			StartCoroutine(RateUsSecondWindow(false));
		});
		closeBtn.onClick.RemoveAllListeners ();
		closeBtn.onClick.AddListener (delegate () {
			TweenAnimationManager.Instance ().ButtonFeedback (closeBtn.transform, Vector3.one, Vector3.one * 0.8f);
			CloseRateMePopUp ();
		});
		// Registered here and unregistered by CloseRateMePopUp and by both second-stage buttons.
		ExitTheGame.Instance ().AddActionToList(CloseRateMePopUp);

	}

	/// <summary>
	/// Swaps the two first-stage buttons for review and feedback buttons after 0.1 s. The title and
	/// description texts are chosen by whether the answer was positive.
	/// </summary>
	private IEnumerator RateUsSecondWindow (bool isPositiveFeedback=true)
	{
		rateMePopup.transform.Find ("Panel/Button1").gameObject.SetActive (false);
		rateMePopup.transform.Find ("Panel/Button2").gameObject.SetActive (false);
		var closeBtn = rateMePopup.transform.Find ("Panel/Button5").GetComponent<Button> ();

		yield return new WaitForSeconds (0.1f);
		var reviewbtn = rateMePopup.transform.Find ("Panel/Button3").GetComponent<Button> ();
		var feedBackBtn = rateMePopup.transform.Find ("Panel/Button4").GetComponent<Button> ();
		reviewbtn.gameObject.SetActive (true);
		feedBackBtn.gameObject.SetActive (true);

        if (isPositiveFeedback)
        {
            rateMePopup.transform.Find("Panel/titleText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("HEADER_POSITIVE_FEEDBACK").ToString();
            rateMePopup.transform.Find("Panel/descText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("PLEASE_SEND_US_FEEDBACK").ToString();
        }
        else
        {
            rateMePopup.transform.Find("Panel/titleText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("HEADER_CRITICAL_FEEDBACK").ToString();
            rateMePopup.transform.Find("Panel/descText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("CRITICAL_FEEDBACK").ToString();
        }

		reviewbtn.onClick.RemoveAllListeners ();
		// Review opens the store page, then unregisters and destroys the popup directly, without
		// the closing tween or UpdateRateMeData.
		reviewbtn.onClick.AddListener (delegate () {
			TweenAnimationManager.Instance ().ButtonFeedback (reviewbtn.transform, Vector3.one, Vector3.one * 0.8f);
			Utility.RateMeOpenStorePage ();
			ExitTheGame.Instance ().RemoveActionFromList (CloseRateMePopUp);
			Destroy (rateMePopup);
        });
		feedBackBtn.onClick.RemoveAllListeners ();
		// Feedback destroys the popup the same way and then opens the settings panel through
		// FeedbackButtonAction.
		feedBackBtn.onClick.AddListener (delegate () {
			TweenAnimationManager.Instance ().ButtonFeedback (feedBackBtn.transform, Vector3.one, Vector3.one * 0.8f);
			ExitTheGame.Instance ().RemoveActionFromList (CloseRateMePopUp);
			Destroy(rateMePopup);
			this.FeedbackButtonAction();
		});
	}

	private void FeedbackButtonAction ()
	{
		ShowSettingPanel (true);
	}

	/// <summary>
	/// Unregisters itself first, so the exit action list no longer holds it once closing starts. It
	/// saves rate-me data and hands the popup to LevelUpUI.DestroyLevelupPopup when the outgoing
	/// tween on child 1 completes.
	/// </summary>
	void CloseRateMePopUp ()
	{
		ExitTheGame.Instance ().RemoveActionFromList (CloseRateMePopUp);
		SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_POPUP_CLOSE);

		SessionCommon.Instance ().UpdateRateMeData ();

		if (TweenAnimationManager.Instance () != null)
		{
			TweenAnimationManager.Instance ().PopUpOutgoing (rateMePopup.transform.GetChild (1).transform, 0.15f,()=> {
                GetComponent<LevelUpUI> ().DestroyLevelupPopup (rateMePopup);
			});
		}
	}

    /// <summary>
    /// Calls unlockBasedOnLevel on every room thumbnail, then collects the codes whose
    /// currUnlockLevel equals the current level exactly. Returns an empty list when none match.
    /// </summary>
    private List<string> GetUnlockedRooms ()
	{
		var rooms = new List<string> ();

		foreach (var roomCode in RoomStore.Instance.roomthumbnailDict.Keys)
		{
			RoomThumbnail itemround = RoomStore.Instance.roomthumbnailDict [roomCode];

			itemround.unlockBasedOnLevel ();

			if (_currentLevel == itemround.currUnlockLevel)
			{
				rooms.Add (itemround.code);
			}
        }

        return rooms;
	}

	/// <summary>
	/// Hidden below the minimum level, in the PvP or AwayMission scenes, or while the quark object
	/// has children; otherwise it is shown and made interactable.
	/// </summary>
	public void SocialButtonAsPerPlayerLevelRequired ()
	{
		if (_currentLevel < MIN_LVL_FOR_SOCIAL_BUTTON || SceneManager.GetActiveScene().name == Const.SCENE.PvP.ToString() || go_QuarkObject.transform.childCount > 0 ||SceneManager.GetActiveScene().name == Const.SCENE.AwayMission.ToString())
		{
			go_SocialButton.SetActive (false);
		}
		else
		{
			go_SocialButton.SetActive (true);
			go_SocialButton.GetComponent<Button> ().interactable = true;
		}
	}

	/// <summary>
	/// Uses the same rules as the social button, but does not touch interactable.
	/// </summary>
	public void AchievementButtonAsPerPlayerLevelRequired ()
	{
		if (_currentLevel < MIN_LVL_FOR_ACHIEVEMENT_BUTTON || SceneManager.GetActiveScene().name == Const.SCENE.PvP.ToString() || go_QuarkObject.transform.childCount > 0 || SceneManager.GetActiveScene().name == Const.SCENE.AwayMission.ToString())
		{
			go_AchievementsButton.SetActive (false);
		}
		else
		{
			go_AchievementsButton.SetActive (true);
		}
	}

	/// <summary>
	/// With a source transform, the XP text updates when the flying particle arrives; otherwise it
	/// updates at once. During an away mission the level-up check is deferred by setting
	/// isLevelUpDuringAwayMission.
	/// </summary>
	public void UpdateRewardsXP (int value, Transform sourceObj = null)
	{
		_currentXP += value;
		if (sourceObj != null)
		{
			FlyXPanimationFromSource (sourceObj);
		}
		else
		{
			XPText.text = _currentXP.ToString () + "/" + _currentXPTotal.ToString ();
		}

		if (MainDriver.Instance ().IsInAwayMission ())
		{
			isLevelUpDuringAwayMission = true;
		}
		else
		{
			CheckLevelIncrease ();
		}
	}

	/// <summary>
	/// Spawns the XP particle at the source's world position and tweens it to the XP text over 1
	/// second. On arrival it refreshes the text, destroys the particle and bumps the text between
	/// its scale and half that scale. The sound plays either way.
	/// </summary>
	private void FlyXPanimationFromSource (Transform source)
	{
		GameObject objSourceParticle = Resources.Load ("Prefabs/Common/ResourceFlyXPNew") as GameObject;

		objSourceParticle = GameObject.Instantiate (objSourceParticle, this.transform) as GameObject;
		objSourceParticle.transform.position = source.position;

		Transform desObj = XPText.transform;
		if (TweenAnimationManager.Instance () != null)
		{
			Vector3 targetObj = desObj.transform.position;

			TweenAnimationManager.Instance ().MoveObjectToTarget (objSourceParticle.transform, targetObj, 1f, () => {
				XPText.text = _currentXP.ToString () + "/" + _currentXPTotal.ToString ();

				Destroy (objSourceParticle);

				//Action after value increases (Loop Bump action)
				Vector2 tartgetScale = desObj.transform.localScale;
				TweenAnimationManager.Instance ().LoopBump (desObj.transform, false, tartgetScale, tartgetScale / 2);
			});
		}

		SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_FLY_XP);
	}

	/// <summary>
	/// Rank points never drop below 0: 10 plus -25 gives 0. The value is mirrored to the
	/// leaderboard score, saved to the common hash and sent to the server.
	/// </summary>
	public void UpdatePublicRankPoints (int value)
	{
		_rankPoints += value;
		if (_rankPoints < 0)
		{
			_rankPoints = 0;
		}
		STGameManager.Instance ().leaderboard_score = _rankPoints;
		publicRankPointsText.text = "PVP POINTS " + _rankPoints;

		SessionCommon.Instance ().UpdateAllCommonDataToHash ();
		StartCoroutine (SKApiHandler.Instance.UpdateUserRankPoints ((int)_rankPoints, 1));
	}

	/// <summary>
	/// Additions are capped at 5, so 4 + 3 gives 5. With deduct true no cap is applied and no lower
	/// clamp happens here. A negative count is reset to 0 later, by UpdateHUDData or
	/// InstantUpdateHUDData.
	/// </summary>
	public void UpdateProbeCount (int probeCount, bool deduct = false)
	{
		_probeCount += probeCount;
		if (_probeCount >= 5&&(!deduct))
		{
			_probeCount = 5;
		}
		STGameManager.Instance ().current_pve_energy = _probeCount;
		STGameManager.Instance ().max_pve_energy = 5;  
        COUNTER_PROBE = 1;
	}

	/// <summary>
	/// Central resource entry point. Subtraction logs the amounts as spent and clamps each count at
	/// 0, so 20 - 30 command gives 0. Addition logs bought, or else earned, and adds each capped
	/// resource only while it is below its total. Both paths optionally redraw the HUD and always
	/// zip and upload the session.
	/// </summary>
	public void UpdateResources (int command, int research, int power, int dilithium, bool subtract, bool earned = false, bool bought = false, bool check = true, bool isUpdatinghud = true)
	{
		if (subtract)
		{
			STGameManager.Instance ().hard_currency_spent = dilithium;
			STGameManager.Instance ().soft_currency_spent = command;
			STGameManager.Instance ().soft_currency_2_spent = research;
			STGameManager.Instance ().soft_currency_3_spent = power;

			_CollectibleCommand -= command;
			_CollectibleResearch -= research;
			_CollectiblePower -= power;
			_CollectibleDilithium -= dilithium;
			if (_CollectibleCommand <= 0)
			{
				_CollectibleCommand = 0;
			}
			if (_CollectibleResearch <= 0)
			{
				_CollectibleResearch = 0;
			}
			if (_CollectiblePower <= 0)
			{
				_CollectiblePower = 0;
			}
			if (_CollectibleDilithium <= 0)
			{
				_CollectibleDilithium = 0;
			}
			if(dilithium>0)
				AchievementManager.Instance().CheckSpendDilithiumAchievement(dilithium);
		}
		else
		{
			// A negative dilithium amount on the add path still counts as spending for the
			// achievement, using its absolute value.
			if (dilithium < 0) {
				AchievementManager.Instance().CheckSpendDilithiumAchievement(dilithium * -1);
			}
			
			if (check)
			{
				// In instant mode the counts already include the amounts, so only the first
				// positive resource is passed as 1. The check then asks whether one more unit
				// would exceed its total.
				if (isInstantAdded)
				{
					int com = 0;
					int research1 = 0;
					int power1 = 0;

					if (command > 0)
						com = 1;
					else if (research > 0)
						research1 = 1;
					else if (power > 0)
						power1 = 1;

					ShowResourceStorageDeficiencyPopup (com, research1, power1);
				}
				else
				{
					ShowResourceStorageDeficiencyPopup (command, research, power);
				}
			}

			// bought takes precedence: when both flags are true, only the bought amounts are
			// recorded.
			if (bought)
			{
				STGameManager.Instance ().hard_currency_bought = dilithium;
				STGameManager.Instance ().soft_currency_bought = command;
				STGameManager.Instance ().soft_currency_2_bought = research;
				STGameManager.Instance ().soft_currency_3_bought = power;
			}
			else if (earned)
			{
				STGameManager.Instance ().hard_currency_earned = dilithium;
				STGameManager.Instance ().soft_currency_earned = command;
				STGameManager.Instance ().soft_currency_2_earned = research;
				STGameManager.Instance ().soft_currency_3_earned = power;
			}

			if (!isInstantAdded)
			{
				if (_CollectibleCommand < _commandTotal)
				{
					_CollectibleCommand += command;
				}
				if (_CollectibleResearch < _researchTotal)
				{
					_CollectibleResearch += research;
				}
				if (_CollectiblePower < _powerTotal)
				{
					_CollectiblePower += power;
				}
				_CollectibleDilithium += dilithium;
			}

			// Cleared on every add, so instant mode covers only the call right after
			// InstantUpdateHUDData.
			isInstantAdded = false;
		}

        if (isUpdatinghud)
			UpdateHUDData ();


		SessionManager.Instance ().zipAndUploadFiles (SessionManager.UPLOAD_SESSION.UpdateResources);
	}

	/// <summary>
	/// Shows at most one popup, for the first resource whose addition would exceed its storage. For
	/// example, research total 100 with 80 held plus 30 gives 110 &gt; 100, so the 2-second green
	/// ALERT_RESOURCE_STORAGE_DEFICIENCY message appears.
	/// </summary>
	public void ShowResourceStorageDeficiencyPopup (int command, int research, int power)
	{
		if (command > 0 && _commandTotal < (_CollectibleCommand + command))
		{
			ShowPopUpMsg ("ALERT_RESOURCE_STORAGE_DEFICIENCY", 2f, Color.green);
		}
		else if (research > 0 && _researchTotal < _CollectibleResearch + research)
		{
			ShowPopUpMsg ("ALERT_RESOURCE_STORAGE_DEFICIENCY", 2f, Color.green);
		}
		else if (power > 0 && _powerTotal < _CollectiblePower + power)
		{
			ShowPopUpMsg ("ALERT_RESOURCE_STORAGE_DEFICIENCY", 2f, Color.green);
		}


	}



}
