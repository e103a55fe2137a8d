/*
 * Handles the shop, Quark's window, settings panel, objective panel and resource rewards for the
 * HUD, and animates resource icons flying into their HUD counters. A reward runs as follows:
 * ShowRewardPopup builds a popup, and either button calls PopupButtonAction. That destroys the
 * popup, adds the resource and starts MoveResourceIconToHUD. That method's coroutine waits until
 * no popup or store-connecting panel is showing before tweening. The Quark window counts as open
 * whenever go_QuarkObject has children. CloseShop and EnableOrDisableHUDInfoBoxMiddlePanel check
 * that count before restoring the normal HUD. The profile setters store the value locally and then
 * ask SessionCommon to update.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public partial class Hud: MonoBehaviour
{
	/// <summary>
	/// Room-type overload: creates a new icon from a prefab chosen by the room type. When a
	/// TweenAnimationManager exists, the icon flies to the "flysourcedestinationObj" sibling of the
	/// matching HUD counter. Room types that are not listed keep the command prefab, RESOURCE.NONE
	/// and a null destination.
	/// </summary>
	public void MoveResourceIconToHUD (FriendShipView.RoomType  collectionType, Vector3 pos)
	{

		// The caller's position may carry depth, so z is flattened to zero before the icon is
		// placed.
		pos.z = 0;
		string prefabName = "ResourceFlyCommand";
		ShipView.RESOURCE type = ShipView.RESOURCE.NONE;
		GameObject destObj = null;

		if (collectionType == FriendShipView.RoomType.CommandGenRoom) {

			prefabName = "ResourceFlyCommand";
			destObj = _commandBar.gameObject;
			type = ShipView.RESOURCE.COMMAND;

		} else if (collectionType == FriendShipView.RoomType.ResearchGenRoom) {

			prefabName = "ResourceFlyResearch";
			destObj = _researchBar.gameObject;
			type = ShipView.RESOURCE.RESEARCH;

		} else if (collectionType == FriendShipView.RoomType.PowerGenRoom) {

			prefabName = "ResourceFlyPower";
			destObj = _powerBar.gameObject;
			type = ShipView.RESOURCE.POWER;

		} else if (collectionType == FriendShipView.RoomType.BoostDilithiumRoom) {

			prefabName = "ResourceFlyDilithium";
			destObj = DilithiumCountText.gameObject;
			type = ShipView.RESOURCE.DILITHIUM;

		} else if (collectionType == FriendShipView.RoomType.ProbeRoom) {

			prefabName = "Probe";
			destObj = probeButtonObject;
			type = ShipView.RESOURCE.PROBE;
		}

		GameObject iconToMove = (GameObject)Instantiate (Resources.Load ("Prefabs/Common/" + prefabName));
		// Scale follows the main camera's orthographic size, so the icon keeps a similar on-screen
		// size at any zoom; for example, size 10 gives a scale of 5.
		iconToMove.transform.localScale = Vector3.one * Camera.main.orthographicSize / 2;
		iconToMove.transform.position = pos;
		iconToMove.layer = LayerMask.NameToLayer ("FlyResources");

		if (TweenAnimationManager.Instance () != null) {
		
			// The fly camera copies the main camera's size and position, so the icon is framed at
			// the same place it was spawned.
			Camera c = FlyResourceCamera;
			c.enabled = true;
			c.orthographicSize = Camera.main.orthographicSize;
			c.transform.position = Camera.main.transform.position;

			// The target is the sibling named flysourcedestinationObj under the counter's parent,
			// not the counter itself; for dilithium that parent is the count text's parent.
			destObj = destObj.transform.parent.Find ("flysourcedestinationObj").gameObject;
			Vector3 targetPos = destObj.transform.position;

			// The destination's transform position is treated as screen coordinates and converted
			// to a world point through the fly camera, then nudged half a unit left.
			targetPos = c.ScreenToWorldPoint (targetPos);
			targetPos.x -= 0.5f;

			// When the 1.5 s tween ends, the icon is destroyed, HUD data is refreshed, the
			// resource animation plays and the counter's container bumps.
			TweenAnimationManager.Instance ().MoveObjectToTarget (iconToMove.transform, targetPos, 1.5f, () => {
				Destroy (iconToMove);
				UpdateHUDData ();
				TweenAnimationManager.Instance ().MoveObjectToResourceAnimation (type, 1f);
                TweenAnimationManager.Instance().LoopBump(destObj.transform.parent, false, Vector3.one, Vector3.one * 0.8f);
			});
		}
		iconToMove.layer = LayerMask.NameToLayer ("FlyResources");
	}

	/// <summary>
	/// Resource overload: reuses the single ShopResourceIcon instead of creating one, so
	/// overlapping calls move the same object. It hides all five children, shows the one for the
	/// resource, and passes the counter's container to the coroutine. PROBE passes
	/// probeButtonObject itself. Types that are not listed show the "Command" child with no
	/// destination.
	/// </summary>
	public void MoveResourceIconToHUD (ShipView.RESOURCE collectionType, Vector3 pos)
	{
		pos.z = 0;
		ShopResourceIcon.transform.position = pos;
		ShopResourceIcon.transform.Find ("Command").gameObject.SetActive (false);
		ShopResourceIcon.transform.Find ("Power").gameObject.SetActive (false);
		ShopResourceIcon.transform.Find ("Research").gameObject.SetActive (false);
		ShopResourceIcon.transform.Find ("Dilithium").gameObject.SetActive (false);
		ShopResourceIcon.transform.Find ("Probe").gameObject.SetActive (false);

		GameObject destObj = null;
		string childObj = "Command";
		switch (collectionType) {
		case ShipView.RESOURCE.COMMAND:
			childObj = "Command";
			destObj = _commandBar.transform.parent.gameObject;
			break;
		case ShipView.RESOURCE.POWER:
			childObj = "Power";
			destObj = _powerBar.transform.parent.gameObject;
			break;
		case ShipView.RESOURCE.RESEARCH:
			destObj = _researchBar.transform.parent.gameObject;
			childObj = "Research";
			break;
		case ShipView.RESOURCE.DILITHIUM:
			destObj = DilithiumCountText.transform.parent.gameObject;
			childObj = "Dilithium";
			break;
		case ShipView.RESOURCE.PROBE:
			childObj = "Probe";
			destObj = probeButtonObject;
			break;
		}
		// The shown child is reset to local zero, so it starts exactly at pos.
		GameObject radCollectionIconObj = ShopResourceIcon.transform.Find (childObj).gameObject;
		if (radCollectionIconObj) {
			radCollectionIconObj.SetActive (true);
			radCollectionIconObj.transform.localPosition = Vector3.zero;
		}

		StartCoroutine (CheckandMoveObjectToHUD (collectionType, radCollectionIconObj, destObj));
	}

	/// <summary>
	/// Hides the icon, waits 0.2 s, then waits frame by frame while the store-connecting panel is
	/// active or a PopUp exists. After that it tweens the icon to the container's
	/// flysourcedestinationObj over 1 s. Unlike the room overload, the destination is used as a
	/// world position without conversion. The icon is deactivated rather than destroyed at the end,
	/// because it is shared.
	/// </summary>
	IEnumerator CheckandMoveObjectToHUD (ShipView.RESOURCE type, GameObject objSource, GameObject desObj)
	{
		objSource.SetActive (false);
		yield return new WaitForSeconds (0.2f);

		while (connectingToStoreTextPanel.activeInHierarchy || PopUp.Instance ()._popupObject != null) {
			yield return new WaitForEndOfFrame ();
		}
		objSource.SetActive (true);

		if (type == ShipView.RESOURCE.DILITHIUM) {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_DILITHIUM_ADDTOHUD, false, false, 1f, false);
		}


		if (TweenAnimationManager.Instance () != null) {
			desObj = desObj.transform.Find ("flysourcedestinationObj").gameObject;
			Vector3 targetPos = desObj.transform.position;
			targetPos.x -= 0.5f;

			TweenAnimationManager.Instance ().MoveObjectToTarget (objSource.transform, targetPos, 1f, () => {
				objSource.SetActive (false);
				UpdateHUDData ();
				TweenAnimationManager.Instance ().MoveObjectToResourceAnimation (type, 1f);
                TweenAnimationManager.Instance().LoopBump(desObj.transform.parent, false, Vector3.one, Vector3.one * 0.8f);
			});
		}
	}

	/// <summary>
	/// Shows or hides the store-connecting panel and does nothing if the panel is null. On show,
	/// the description becomes the ellipsis script's base text. Auto-disable schedules
	/// DisablePanelIndelay through Invoke by method name, so renaming that method silently stops
	/// the auto-hide.
	/// </summary>
	public void EnableDisableConnectingStorepanel (bool isEnable, bool isAutoDisable = false, float disableTime = 1.0f, string DiscriptionText = "")
	{
		if (connectingToStoreTextPanel) {
			if (isEnable) {
				connectingToStoreTextPanel.gameObject.SetActive (true);
				connectingToStoreTextPanel.GetComponentInChildren<AddEllipsesScript> ().baseTextvalue = DiscriptionText;
				if (isAutoDisable) {
					Invoke ("DisablePanelIndelay", disableTime);
				}
			} else {
				connectingToStoreTextPanel.gameObject.SetActive (false);
			}
		}
	}

	void DisablePanelIndelay ()
	{
		EnableDisableConnectingStorepanel (false);
	}

	/// <summary>
	/// Returns without effect in any of these cases: the current mode's tutorial is unfinished,
	/// build index 5 or 6 is active, the spin wheel is active, isPlusDilithiumActive is false, or a
	/// daily reward popup is open.
	/// </summary>
	public void ShowShop ()
	{
		if (((MainDriver.Instance ().IsInShipView () && !(bool)TutorialSessionSavedData.Instance().GetTutorialData(
			"SHIPVIEWCOMPLETED")) ||
		    (MainDriver.Instance ().IsInFleetSetUp () && !(bool)TutorialSessionSavedData.Instance ().GetTutorialData (
			    "FLEETSETUPCOMPLETED")) ||
		    (MainDriver.Instance ().IsInSystem () && !(bool)TutorialSessionSavedData.Instance ().GetTutorialData ("SYSCOMPLETED")) ||
		    SceneManager.GetActiveScene ().buildIndex == 6 ||
		    SceneManager.GetActiveScene ().buildIndex == 5 ||
		    isSpinWheelActive ||
		    !isPlusDilithiumActive () ||
		    (DailyRewardManager.Instance () != null && DailyRewardManager.Instance ().dailyRewardPopup != null)))
			return;

		//Bring resource panel ahead to interact with it
		BringPanelAhead (false);
		// Resource data is refreshed before the shop is activated. Fleet, away-mission and
		// officer-training overlays are closed first, so they do not remain under the store.
		DisableStore ();
		go_Shop.GetComponent<ShopController> ().RefreshResourcesData ();

		if (MainDriver.Instance ().IsInFleetSetUp ()) {
			SpaceStation.Instance ().ResetFleetStation ();
			ShowShipOption (false);
		}

		if (MainDriver.Instance ().IsInSystem () && PSectorManager.Instance ().AwayMissionSelectionPanel != null && PSectorManager.Instance ().AwayMissionSelectionPanel.activeInHierarchy)
			AwayMissionInfoManager.Instance ().AwayMissionPanelCloseButtonAction ();

		if (MainDriver.Instance ().IsInShipView () && trainingOfficerUI.gameObject.activeInHierarchy)
			HideOfficerTrainingWindow ();

		go_Shop.SetActive (true);
		ShopController shController = go_Shop.GetComponent<ShopController> ();
		// The shop's close button is registered with ExitTheGame so that list can close the store;
		// the store then opens on the "offerzone" tab.
		ExitTheGame.Instance ().AddActionToList (shController.CloseButton);
		shController.OnStoreToggleClick ("offerzone");

		EnableOrDisableHUDInfoBoxMiddlePanel (false);
		go_SideButtonPanel.EnableOrDisableSideButtonPanel (false);
		hudBottomPanel.HighlightSelectedButton (hudBottomPanel.storeButton);
		QuestManager.Instance ().CheckVisitStoreQuest ();
		STGameManager.Instance().TriggerCurrentLevelOnlyEvent(STAnalytics.EVENT_NAME.STORE_BUTTON);
		ClearAllPopUp ();
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_MUSIC_STORE, true, true, 1f, false);
	}

	/// <summary>
	/// Does nothing if the shop is already hidden or a StorePopUp is open. Sound id 139 is stopped
	/// before the HUD is restored.
	/// </summary>
	public void CloseShop ()
	{
		if (!go_Shop.activeInHierarchy || StorePopUp.Instance ()._popupObject != null)
			return;
		go_Shop.SetActive (false);
		SoundManager.Instance ().stopSound (139);

		// The middle panel is enabled before the Quark check; this order is safe because the
		// helper refuses to enable it while the Quark window has children.
		EnableOrDisableHUDInfoBoxMiddlePanel (true);

		// If the Quark window is open, the shop returns to the Quark state (its music, its
		// highlighted button and only the settings button) and skips the scene-specific restore
		// below.
		if (go_QuarkObject.transform.childCount > 0) {
			int chilCount = go_QuarkObject.transform.childCount;
			if (chilCount > 0) {
				SoundManager.Instance ().playSound (SoundManager.SOUND_ID.LOOP_QUARK_MUSIC, true, false, 1f, false);
				hudBottomPanel.HighlightSelectedButton (hudBottomPanel.quarksButton);
				go_SideButtonPanel.EnableOnlySettingButton ();
				return;
			}
		}
		go_SideButtonPanel.EnableOrDisableSideButtonPanel (true);
		if (MainDriver.Instance ().IsInShipView ()) {
			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.LOOP_SV, true, false, 1f, false);
			hudBottomPanel.HighlightSelectedButton (hudBottomPanel.shipButton);

			// Unvisited unlocked rooms hide the build counter now and reactivate it after 2.5 s
			// through ActivateObjWithDelay.
			if (listOfUnlockedRoomsNotVisited.Count > 0) {
				counterOnBuildBtn.SetActive (false);
				StartCoroutine (ActivateObjWithDelay (2.5f, true));
			}
		} else if (MainDriver.Instance ().IsInSystem ()) {
			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.LOOP_SYSTEM, true, false, 1f, false);
			hudBottomPanel.HighlightSelectedButton (hudBottomPanel.systemButton);

		} else if (MainDriver.Instance ().IsInFleetSetUp ()) {
			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.LOOP_FLEET_SETUP, true, false, 1f, false);
			hudBottomPanel.HighlightSelectedButton (hudBottomPanel.fleetButton);

		}
	}

	/// <summary>
	/// The pop-up sound plays on every call, even when the panel already exists. A non-null
	/// go_SettingPanel means the panel is open; CloseSettinPanel destroys it to reopen the path.
	/// </summary>
	public void ShowSettingPanel (bool anySpecialPanel = false)
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP, false, false, 1f, false);
		if (go_SettingPanel != null)
			return;
		
		go_SettingPanel = (GameObject)Instantiate (Resources.Load ("Prefabs/Common/Settings"));
		// Passing false keeps the prefab's local layout under the HUD; child index 1 of the prefab
		// is what pops in.
		go_SettingPanel.transform.SetParent (this.transform, false);

		if (TweenAnimationManager.Instance ())
			TweenAnimationManager.Instance ().PopUpIncoming (go_SettingPanel.transform.GetChild (1).transform);

		// Taking InGameAlerts' sibling index inserts the settings panel just before it and shifts
		// the alerts one slot later, so alerts still draw over settings.
		GameObject ingamealert = gameObject.transform.Find ("InGameAlerts").gameObject;
		int ingamealertIndex = ingamealert.transform.GetSiblingIndex ();
		int order = 0;
		order = ingamealertIndex;
		go_SettingPanel.transform.SetSiblingIndex (order);

		// For the support case, the Support tab is selected, every toggle in its group is cleared,
		// and then only supportToggle is switched on.
		if (anySpecialPanel) {
			go_SettingPanel.GetComponent<Settings> ().OnCLickToggle ("Support");
			ToggleGroup toggleGrpForSupportButton = go_SettingPanel.GetComponent<Settings> ().supportToggle.transform.parent.GetComponent<ToggleGroup> ();
			toggleGrpForSupportButton.SetAllTogglesOff ();
			go_SettingPanel.GetComponent<Settings> ().supportToggle.isOn = true;
		}
	}

	public void CloseSettinPanel ()
	{
		// Removes itself from ExitTheGame's list before destroying the panel. Destroy is deferred
		// to the end of the frame, so go_SettingPanel compares as non-null until then.
		ExitTheGame.Instance ().RemoveActionFromList (CloseSettinPanel);
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false, 1f, false);
		Destroy(go_SettingPanel);
	}

	/// <summary>
	/// Works on TimerManager timestamps in seconds. A negative reset time means first use: it is
	/// set to now and COUNTER_QUARK is incremented. Once the reset time has passed, a spin moves it
	/// to now plus spinwheelResetTime. If there is no spin and the counter is zero, the counter is
	/// incremented instead.
	/// </summary>
	public void CheckSpinWheelCount (bool isSpin = false)
	{
		int timeNowInSeconds1 = TimerManager.Instance ().GetTimeStamp ();
		if (SPINWHEEL_RESET_TIME < 0) {
			SPINWHEEL_RESET_TIME = timeNowInSeconds1;
			COUNTER_QUARK++;
		} else if ((timeNowInSeconds1 - SPINWHEEL_RESET_TIME) > 0 && isSpin) {
			SPINWHEEL_RESET_TIME = timeNowInSeconds1 + spinwheelResetTime;
		} else if ((timeNowInSeconds1 - SPINWHEEL_RESET_TIME) > 0 && COUNTER_QUARK == 0) {
			COUNTER_QUARK++;
		}

		// The spin cost is shown until the reset time has strictly passed. For example, with reset
		// 1000, now 1200 and a spin with spinwheelResetTime 3600, the reset becomes 4800 and the
		// difference is -3600, so the cost is shown. On first use the difference is 0, so the cost
		// is also shown.
		if ((timeNowInSeconds1 - SPINWHEEL_RESET_TIME) > 0) {
			if (spinCostObject != null)
				spinCostObject.SetActive (false);
		} else {
			if (spinCostObject != null)
				spinCostObject.SetActive (true);
		}
		UpdateNotificationCounter ();
	}

	/// <summary>
	/// The music starts even if the window is already open; the open check is whether
	/// go_QuarkObject has any children.
	/// </summary>
	public void ShowQuark ()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_QUARK_MUSIC, true, false, 1f, false);
		if (go_QuarkObject.transform.childCount != 0) {
			return;
		}
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.QUARKS_BUTTON, new Dictionary<string, object> { { "Current_level", _currentLevel } });

		quarkPrefab = (GameObject)Instantiate (Resources.Load ("Prefabs/ShipView/Quark's")) as GameObject;
		// Parenting the prefab under go_QuarkObject is what makes IsQuarkOpen and the other
		// child-count checks report the window as open.
		quarkPrefab.transform.SetParent (go_QuarkObject.transform, false);
		spinWheelPrefab = quarkPrefab.transform.Find ("Spin-Wheel").gameObject;

		SessionCommon.Instance ().UpdateAllCommonDataToHash ();
		if (MainDriver.Instance ().IsInFleetSetUp ()) {
			SpaceStation.Instance ().ResetFleetStation ();
			ShowShipOption (false);
		}

		if (MainDriver.Instance ().IsInSystem () && PSectorManager.Instance ().AwayMissionSelectionPanel != null && PSectorManager.Instance ().AwayMissionSelectionPanel.activeInHierarchy)
			AwayMissionInfoManager.Instance ().AwayMissionPanelCloseButtonAction ();

		DisableStore ();
		// CloseShop runs after the Quark child exists, so when the shop was open it takes its
		// Quark branch and returns early instead of restoring scene music.
		CloseShop ();
		ClearAllPopUp ();
		EnableOrDisableHUDInfoBoxMiddlePanel (false);
		go_SideButtonPanel.EnableOnlySettingButton ();
		hudBottomPanel.HighlightSelectedButton (hudBottomPanel.quarksButton);
		UpdateNotificationCounter ();
		QuestManager.Instance ().CheckVisitQuarkQuest ();
	}

	public bool IsQuarkOpen ()
	{
		bool isActive = false;
		if (go_QuarkObject.transform.childCount > 0)
			isActive = true;
		return isActive;
	}

	public bool IsShopOpen ()
	{
		bool isActive = false;
		if (go_Shop.activeInHierarchy)
			isActive = true;

		return isActive;
	}

	/// <summary>
	/// Needs a LevelUpUI component on the same GameObject; open means its popup exists and is
	/// active in the hierarchy.
	/// </summary>
	public bool IsLevelUpOpen ()
	{
		bool isActive = false;
		if (GetComponent<LevelUpUI> ().levelUpPopup != null && GetComponent<LevelUpUI> ().levelUpPopup.activeInHierarchy)
			isActive = true;

		return isActive;
	}

	/// <summary>
	/// DestroyImmediate drops go_QuarkObject's child count at once. That matters because the next
	/// enable call refuses while the Quark window still has children.
	/// </summary>
	public void QuarkWindowCloseButtonAction ()
	{
		DestroyImmediate (quarkPrefab);
		DestroyImmediate (spinWheelPrefab);
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP, false, false, 1f, false);
		EnableOrDisableHUDInfoBoxMiddlePanel (true);
		go_SideButtonPanel.EnableOrDisableSideButtonPanel (true);
	}

	/// <summary>
	/// Removes the Quark window immediately and hides the shop. It then picks the loop music by
	/// comparing the active scene's name with Const.SCENE enum names; a scene matching none keeps
	/// the current music.
	/// </summary>
	void CloseStoreAndQuarkWindows ()
	{
		DestroyImmediate (quarkPrefab);
		DestroyImmediate (spinWheelPrefab);
		go_Shop.SetActive (false);
		string sceneName = SceneManager.GetActiveScene ().name;
		if (sceneName == Const.SCENE.PvP.ToString ()) 
		{
			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.LOOP_PVP_BATTLE, true, false, 1f, false);
		}
		if (sceneName == Const.SCENE.AwayMission.ToString ())
		{
			SoundManager.Instance ().PlayRandomAMMusic (false);
		}
		if (sceneName == Const.SCENE.System.ToString ())
		{
			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.LOOP_SYSTEM, true, false, 1f, false);
		}
		if (sceneName == Const.SCENE.ShipView.ToString ())
		{
			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.LOOP_SV, true, false, 1f, false);
		}
		if (sceneName == Const.SCENE.FleetSetup.ToString ())
		{
			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.LOOP_FLEET_SETUP, true, false, 1f, false);
		}

		EnableOrDisableHUDInfoBoxMiddlePanel (true);
		go_SideButtonPanel.EnableOrDisableSideButtonPanel (true);

		if (listOfUnlockedRoomsNotVisited.Count > 0) {
			counterOnBuildBtn.SetActive (false);
			StartCoroutine (ActivateObjWithDelay (2.5f, true));
		}
	}

	/// <summary>
	/// Does nothing while the fleet battle lobby panel is active. Enabling is also refused while
	/// the Quark window is open, but disabling is always allowed otherwise.
	/// </summary>
	void EnableOrDisableHUDInfoBoxMiddlePanel (bool enable)
	{
		if (FleetBattleUIManager.Instance() != null && FleetBattleUIManager.Instance().lobbyPanel.activeSelf)
			return;
		if (enable && go_QuarkObject.transform.childCount > 0)
			return;
		GameObject[] gObjs = new GameObject[]{ go_HUDInfoBoxMiddlePanel };
		EnableOrDisableGameobjects (gObjs, enable);
	}

	/// <summary>
	/// Defaults to the build button, and returns the ship store button only in fleet setup.
	/// </summary>
	public GameObject GetProperWrenchButton ()
	{
		GameObject properWrench = go_SideButtonPanel.buildButtonObject;
		if (MainDriver.Instance ().IsInShipView ())
			properWrench = go_SideButtonPanel.buildButtonObject;

		if (MainDriver.Instance ().IsInFleetSetUp ())
			properWrench = go_SideButtonPanel.shipStoreButtonObject;

		return properWrench;
	}

	/// <summary>
	/// Each call subtracts one from social_counters for each of Facebook and Twitter that is logged
	/// in, then refreshes the notification counter.
	/// </summary>
	public void CheckLoginStatus ()
	{
		if (Facebook.Unity.FB.IsLoggedIn)
			--social_counters;
		if (TwitterManager.Instance.isLogin)
			--social_counters;
		UpdateNotificationCounter ();
	}

	public void ClickOnFriendShip ()
	{
		// The ship map asset bundle is unloaded before the common HUD is hidden and the
		// FriendShipView scene is loaded with loading hint 2.
		MainDriver.Instance().shipMapAssetDownloader.UnloadAssetBundle();
		enableCommonHudCanvas (false);
		MainDriver.Instance ().setLoadingHint (2);
		MainDriver.Instance ().LoadSceneByName (Const.SCENE.FriendShipView.ToString ());
	}

	public ProfileInfo GetFacebookFriendInfo ()
	{
		return fbFriendInfo;
	}

	public void SetFacebookFriendInfo (ProfileInfo info)
	{
		fbFriendInfo = info;
	}

	public void ShowInterstitial ()
	{
		ShowInterstitialScript.Instance.ShowInterstitialButtonClicked ();
	}

	/// <summary>
	/// The name is written to the UI text, MainDriver and STGameManager before SessionCommon is
	/// told to update it.
	/// </summary>
	public void SetPlayerName (string name)
	{
		_playerName = name;
		_playerNameText.text = _playerName;
		MainDriver.Instance ().playerName = _playerName;
		STGameManager.Instance ().game_username = name;
		SessionCommon.Instance ().UpdatePlayerName ();
	}

	public string GetProfileName ()
	{
		return _playerName;
	}

	public string GetEmailAddress ()
	{
		return _emailAddress;
	}

	public void SetEmailAddress (string emailAddress)
	{
		_emailAddress = emailAddress;
		SessionCommon.Instance ().UpdateUserEmailAddress ();
	}

	public void SetPlayerProfileCode (string name)
	{
		_playerProfileImgCode = name;
		SessionCommon.Instance ().UpdatePlayerProfileCode ();
	}

	public string GetProfileCode ()
	{
		return _playerProfileImgCode;
	}

	public void DestroyeGO (GameObject Langobj)
	{
		if (Langobj != null)
			Destroy (Langobj);
	}

	public void AwayMissionMenu ()
	{
		// Shows loading with hint 3, re-enables the common HUD, refreshes the probe count and
		// closes the store, then starts the system asset bundle load with an empty argument map.
		MainDriver.Instance ().enableLoading ();
		MainDriver.Instance ().setLoadingHint (3);
		enableCommonHudCanvas (true);

		FormatProbeCountAndDisplay ();
		DisableStore ();
		MainDriver.Instance ().systemAssetDownloader.LoadAssetBundle (new Dictionary<int, object> ());
	}

	/// <summary>
	/// Nothing happens without an objective panel. When the panel is inactive, the close action is
	/// registered with ExitTheGame and the pop-in tween runs even if show is false. The objective
	/// text refresh and counter hide run on every call.
	/// </summary>
	public void ShowObjectivePanel (bool show)
	{
		if (go_objectivePanel != null) {
		
			if (!go_objectivePanel.activeInHierarchy) {
			
				if (show) {
					SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_POP_UP, false, false, 1f, false);
					go_objectivePanel.transform.localScale = Vector3.one;	
				}
				go_objectivePanel.SetActive (show);
				ExitTheGame.Instance ().AddActionToList (ObjectivePanelCloseButtonAction);

				if (TweenAnimationManager.Instance () != null) {
					TweenAnimationManager.Instance ().PopUpIncoming (go_objectivePanel.transform);
				}
			}
			AMObjective.Instance ().updateObjectiveText ();
			objectiveCounter.SetActive (false);

			//Tutorial
			if (MainDriver.Instance ()._tutManager != null && !(bool)TutorialSessionSavedData.Instance().GetTutorialData("AMINTRODONE")) {
				MainDriver.Instance ()._tutManager.FireEvent ("OBJDESC");
			}

			Button CloseButton = go_objectivePanel.transform.Find ("PopupBG/Close").GetComponent<Button> ();
			// Listeners are cleared before adding, so repeated calls leave exactly one close
			// handler. That handler mirrors ObjectivePanelCloseButtonAction and adds button
			// feedback.
			CloseButton.onClick.RemoveAllListeners ();
			CloseButton.onClick.AddListener (delegate() { 						
				ExitTheGame.Instance ().RemoveActionFromList (ObjectivePanelCloseButtonAction);
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false, 1f, false);
				TweenAnimationManager.Instance ().ButtonFeedback (CloseButton.transform, Vector3.one, Vector3.one * 0.8f);
				objectiveCounter.SetActive (false);

				//Tutorial
				if (MainDriver.Instance ()._tutManager != null && !(bool)TutorialSessionSavedData.Instance().GetTutorialData("AMINTRODONE")) {
					MainDriver.Instance ()._tutManager.FireEvent ("AMINTROQUIT");
				}
				if (TweenAnimationManager.Instance () != null) {
					TweenAnimationManager.Instance ().PopUpOutgoing (go_objectivePanel.transform, 0.15f, ()=> 
						{
							go_objectivePanel.SetActive (false);
						});
				}
			});
		}
	}

	/// <summary>
	/// Removes itself from ExitTheGame's list first. The panel is deactivated only after the 0.15 s
	/// outgoing tween, and stays active if no TweenAnimationManager exists.
	/// </summary>
	void ObjectivePanelCloseButtonAction ()
	{
		ExitTheGame.Instance ().RemoveActionFromList (ObjectivePanelCloseButtonAction);
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false, 1f, false);
		objectiveCounter.SetActive (false);

		//Tutorial
		if (MainDriver.Instance ()._tutManager != null && !(bool)TutorialSessionSavedData.Instance().GetTutorialData("AMINTRODONE")) {
			MainDriver.Instance ()._tutManager.FireEvent ("AMINTROQUIT");
		}

		if (TweenAnimationManager.Instance () != null) {
			TweenAnimationManager.Instance ().PopUpOutgoing (go_objectivePanel.transform, 0.15f, ()=> 
				{
				go_objectivePanel.SetActive (false);
			});						
		}
	}

	public void DestroyGameObject(GameObject obj)
	{
		if (obj != null)
			Destroy (obj);
	}

	public void GetDelayed (float delay, System.Action callback)
	{
		StartCoroutine (DelayExecution (delay, callback));
	}

	IEnumerator DelayExecution (float delay, System.Action callback)
	{
		// The scene name is captured before waiting, and the callback runs only if the active
		// scene name is unchanged. For example, with a delay of 2 s and a scene change at 1 s, the
		// callback is dropped.
		string currentScene = SceneManager.GetActiveScene ().name;
		yield return new WaitForSeconds (delay);
		if (SceneManager.GetActiveScene ().name.Equals (currentScene))
			if (callback != null)
				callback ();
	}

	/// <summary>
	/// Maps the resource to a display word; any other type, such as PROBE, falls back to "Command".
	/// The text is the localized WIN_TITLE, the amount and the word, such as "&lt;WIN_TITLE&gt; 50
	/// Power".
	/// </summary>
	public void ShowRewardPopup (int rewardToGive, ShipView.RESOURCE resourceType)
	{
		string collectionResourceName = "Command";
		switch (resourceType) {
		case ShipView.RESOURCE.COMMAND:
			collectionResourceName = "Command";
			break;
		case ShipView.RESOURCE.RESEARCH:
			collectionResourceName = "Research";
			break;
		case ShipView.RESOURCE.POWER:
			collectionResourceName = "Power";
			break;
		case ShipView.RESOURCE.DILITHIUM:
			collectionResourceName = "Dilithium";
			break;
		}
		PopUp.Instance ().CreatePopUp (1, "CONGRATULATION_TITLE", 
			LocalizationManager.Instance.GetText ("WIN_TITLE") + " " + rewardToGive + " " + collectionResourceName, "Ok", string.Empty, string.Empty, null);

		Button okButton = PopUp.Instance ()._popupObject.transform.Find ("Panel/Button1").GetComponent<Button> ();
		okButton.onClick.RemoveAllListeners ();
		okButton.onClick.AddListener (delegate() { 					
			PopupButtonAction (resourceType, rewardToGive, okButton.transform.position);
			TweenAnimationManager.Instance ().ButtonFeedback (okButton.transform, Vector3.one, Vector3.one * 0.8f);
		});

		Button closeButton = PopUp.Instance ()._popupObject.transform.Find ("Panel/Button2").GetComponent<Button> ();
		closeButton.onClick.RemoveAllListeners ();
		closeButton.onClick.AddListener (delegate() { 					
			// Both buttons grant the reward, and both use the OK button's position as the icon's
			// starting point; the close button is also registered as the popup's negative action.
			PopupButtonAction (resourceType, rewardToGive, okButton.transform.position);
			TweenAnimationManager.Instance ().ButtonFeedback (closeButton.transform, Vector3.one, Vector3.one * 0.8f);
		});

		PopUp.Instance ().negativeActionButton = closeButton;
	}

	public void PopupButtonAction (ShipView.RESOURCE resourceType, int rewardToGive, Vector3 pos)
	{
		// The popup is destroyed first, because CheckandMoveObjectToHUD waits while any PopUp
		// exists. The amount goes into the argument slot for its type (command, research, power,
		// dilithium). It is added immediately, while the icon is still flying. PROBE gets the
		// animation but no resource.
		PopUp.Instance ().Destroy ();
		MoveResourceIconToHUD (resourceType, pos);
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1f, false);

		switch (resourceType) {
		case ShipView.RESOURCE.COMMAND:
			UpdateResources (rewardToGive, 0, 0, 0, false,true,false,true);
			break;
		case ShipView.RESOURCE.RESEARCH:
			UpdateResources (0, rewardToGive, 0, 0,false ,true, false,true);
			break;
		case ShipView.RESOURCE.POWER:
			UpdateResources (0, 0, rewardToGive, 0,false, true, false,true);
			break;
		case ShipView.RESOURCE.DILITHIUM:
			UpdateResources (0, 0, 0, rewardToGive, false, true, false, true);
			break;
		}
	}

	//To handle sorting of resource panel 
	public void BringPanelAhead(bool ishighlighting)
	{
		// Highlighting adds a Canvas if one is missing and overrides sorting at 32767, the highest
		// sorting order Unity allows. Otherwise the override is cleared but the Canvas is kept;
		// ShowShop uses this to drop the panel back to its inherited order.
		if (ishighlighting)
		{
			if (go_ResourcePanel != null && !go_ResourcePanel.GetComponent<Canvas>()) {
				go_ResourcePanel.AddComponent<Canvas> ();

			}
			go_ResourcePanel.GetComponent<Canvas> ().overrideSorting = true;
			go_ResourcePanel.GetComponent<Canvas> ().sortingOrder = 32767;
		}
		else
		{
			if (go_ResourcePanel != null && go_ResourcePanel.GetComponent<Canvas> ()) {
				go_ResourcePanel.GetComponent<Canvas> ().overrideSorting = false;
			}
		}
	}
}
