/*
 * Extends the Hud with officer healing and speed-up popups, cheat toggles, control of the
 * dilithium plus icon, deferred popups and the free officer pack schedule. Each popup method
 * computes a cost and compares it with the collected totals. If the player can pay, it fills the
 * shared resource popup and rewires its two buttons; if not, it opens the insufficient-resource
 * popup and hands it a follow-up method. The officer, or the player and room, are stored in fields
 * before that check so the follow-up methods can reuse them later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class Hud : MonoBehaviour
{
	public static int XP_ROOM_CONSTRUCTED = 0;

	/// <summary>
	/// Heals an officer looked up by code in the saved session data and the game info dictionary;
	/// that dictionary's indexer throws KeyNotFoundException for an unknown code.
	/// </summary>
	public void OfficerHealPopup(string officerCode)
	{
		SessionOfficerData OfficerData = SessionOfficerSavedData.Instance ().getOfficerData (officerCode);

		OfficerDataStruct m_Officer = GameInfoController.Instance ().GetOfficerDataDict () [officerCode];

		// These are stored before the affordability check so that OfficerHealFromOtsideStoreLink
		// can repeat the heal later from the insufficient-resource path.
		odStructForStoreLink = m_Officer;
		sessionODForStoreLink = OfficerData;

		int baseResource_command = m_Officer.healingCost.command;
		int baseResource_research = m_Officer.healingCost.research;
		int baseResource_power = m_Officer.healingCost.power;

		// Integer division here would make the ratio 0 or 1, so the division is done in floats; a
		// maxHealth of zero gives NaN or infinity and the costs below come out undefined.
		float currentHealthPercent = (float)OfficerData.health / OfficerData.maxHealth;

		// The cost is the base less the truncated share already covered by health, so truncation
		// rounds the charge up: a base of 90 at a quarter health gives 90 - (int)22.5 = 68.
		int commandCount = baseResource_command - (int)(baseResource_command * currentHealthPercent);
		int researchCount = baseResource_research - (int)(baseResource_research * currentHealthPercent);
		int powerCount = baseResource_power - (int)(baseResource_power * currentHealthPercent);
		
		// All three costs must fit the collected totals; a shortfall in any one resource sends the
		// whole heal to the insufficient-resource popup.
		if (commandCount <= _CollectibleCommand && researchCount <= _CollectibleResearch && powerCount <= _CollectiblePower) 
		{
			PopUp.Instance ().CreateResourcePopUp ("HEAL_OFFICER", commandCount, researchCount, powerCount, 0, false, " " + m_Officer.label + " " + LocalizationManager.Instance.GetText("HEAL_OFFICER_RESOURCES"));
			GameObject m_PopUp = PopUp.Instance ()._popupObject;
			Button yesButton = m_PopUp.transform.Find ("Panel/Button1").GetComponent<Button> ();
			Button noButton = m_PopUp.transform.Find ("Panel/Button2").GetComponent<Button> ();
			
			// Runtime listeners are cleared first so that a tap runs only the handler added below.
			yesButton.onClick.RemoveAllListeners ();
			yesButton.onClick.AddListener (() => {

				// Confirming pays first. It then marks the officer as healing in the sickbay,
				// clears its ship, takes one bed, saves the data and closes the popup, and only
				// then updates the healing manager.
				UpdateResources (commandCount, researchCount, powerCount, 0, true, false, false, true, true);
				SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_TAP_CONFIRM); //Soundmanager
				TweenAnimationManager.Instance ().ButtonFeedback (yesButton.transform, Vector3.one, Vector3.one * 0.8f);
				DisableStore ();
				OfficerData.isInSickBay = true;
				OfficerData.isHealing = true;
				OfficerData.shipAssigned = string.Empty;
				OfficerData.jobAssigned = "Sickbay";
				MainDriver.Instance ().UpdateSickBayBedCount (1);
				SessionOfficerSavedData.Instance ().UpdateOfficerData (OfficerData);
				PopUp.Instance ().Destroy ();
				OfficerHealingManager.Instance ().UpdateSickBayOfficerInDictionary (OfficerData);
			});
			
			noButton.onClick.RemoveAllListeners ();
			noButton.onClick.AddListener (() => {
				SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_POPUP_CLOSE); //Soundmanager
				TweenAnimationManager.Instance ().ButtonFeedback (noButton.transform, Vector3.one, Vector3.one * 0.8f);
				PopUp.Instance ().Destroy ();
			});

			PopUp.Instance ().negativeActionButton = noButton;
		} 
		else 
		{
			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_ALERT); //Soundmanager
			ShowInsufficientResourcePopup (commandCount, researchCount, powerCount, 0, OfficerHealFromOtsideStoreLink);
		}
	}

	/// <summary>
	/// Repeats the confirm steps of the code-based heal on the stored fields, with no affordability
	/// check. Costs are recomputed from current health, so they match the popup's figures only if
	/// health has not changed since.
	/// </summary>
	void OfficerHealFromOtsideStoreLink(){

		int baseResource_command = odStructForStoreLink.healingCost.command;
		int baseResource_research = odStructForStoreLink.healingCost.research;
		int baseResource_power = odStructForStoreLink.healingCost.power;

		float currentHealthPercent = (float)sessionODForStoreLink.health / sessionODForStoreLink.maxHealth;

		int commandCount = baseResource_command - (int)(baseResource_command * currentHealthPercent);
		int researchCount = baseResource_research - (int)(baseResource_research * currentHealthPercent);
		int powerCount = baseResource_power - (int)(baseResource_power * currentHealthPercent);


		UpdateResources (commandCount, researchCount, powerCount, 0, true, false, false, true, true);

		DisableStore ();

		sessionODForStoreLink.isInSickBay = true;
		sessionODForStoreLink.isHealing = true;
		sessionODForStoreLink.shipAssigned = string.Empty;
		sessionODForStoreLink.jobAssigned = "Sickbay";
		MainDriver.Instance ().UpdateSickBayBedCount (1);
		SessionOfficerSavedData.Instance ().UpdateOfficerData (sessionODForStoreLink);
		PopUp.Instance ().Destroy ();
		OfficerHealingManager.Instance ().UpdateSickBayOfficerInDictionary (sessionODForStoreLink);

	}

	/// <summary>
	/// Heals a ship-view player in a room. Costs come from the player's cost dictionary, whose
	/// indexer throws if a key is missing, and are scaled by missing health like the code-based
	/// overload.
	/// </summary>
	public void OfficerHealPopup(SVPlayerStateMachine psm, RoomStateMachine rsm)
	{
		// Saved for OfficerHealFromShipViewStoreLink; each call replaces the previous pair.
		psmForStoreLink = psm;
		rsmForStoreLink = rsm;
		int commandCost = psm.GetPlayerHealingCost () ["Command"];
		int researchCost = psm.GetPlayerHealingCost () ["Research"];
		int powerCost = psm.GetPlayerHealingCost () ["Power"];
		
		float currentHealthPercent = (float)psm.health / psm.maxHealth;

		int commandCount = commandCost - (int)(commandCost * currentHealthPercent);
		int researchCount = researchCost - (int)(researchCost * currentHealthPercent);
		int powerCount = powerCost - (int)(powerCost * currentHealthPercent);

		if (commandCount <= _CollectibleCommand && researchCount <= _CollectibleResearch && powerCount <= _CollectiblePower) 
		{
			PopUp.Instance ().CreateResourcePopUp ("HEAL_OFFICER", commandCount, researchCount, powerCount, 0, false, "  " + psm.label + " " + LocalizationManager.Instance.GetText("HEAL_OFFICER_RESOURCES"));
			GameObject m_PopUp = PopUp.Instance ()._popupObject;
			Button yesButton = m_PopUp.transform.Find ("Panel/Button1").GetComponent<Button> ();
			Button noButton = m_PopUp.transform.Find ("Panel/Button2").GetComponent<Button> ();
			
			yesButton.onClick.RemoveAllListeners ();
			
			// Confirming sets the clicked room to the room holding rsm and zooms to it with 15. It
			// then starts healing through psm and refreshes the healing manager's entry from saved
			// data.
			yesButton.onClick.AddListener (() => {
				SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_TAP_CONFIRM); //Soundmanager
				TweenAnimationManager.Instance ().ButtonFeedback (yesButton.transform, Vector3.one, Vector3.one * 0.8f);
				DisableStore ();
				GameObject parentRoom = ShipView.Instance ().getParentRoom (rsm.gameObject);
				UIManager.Instance ().filledRoomClicked = parentRoom;
				ShipView.Instance ().setTileToZoom (parentRoom, 15f);
				psm.StartHealingOfficer(rsm);
				OfficerHealingManager.Instance ().UpdateSickBayOfficerInDictionary (SessionOfficerSavedData.Instance ().getOfficerData (psm.code));
			});
			
			noButton.onClick.RemoveAllListeners ();
			noButton.onClick.AddListener (() => {
				SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_POPUP_CLOSE); //Soundmanager
				TweenAnimationManager.Instance ().ButtonFeedback (noButton.transform, Vector3.one, Vector3.one * 0.8f);
				PopUp.Instance ().Destroy ();
			});

			PopUp.Instance ().negativeActionButton = noButton;
		} 
		else 
		{
			SoundManager.Instance ().playSound (SoundManager.SOUND_ID.SFX_ALERT); //Soundmanager
			ShowInsufficientResourcePopup (commandCount, researchCount, powerCount, 0, OfficerHealFromShipViewStoreLink);
		}
	}

	/// <summary>
	/// Runs the ship-view confirm steps on the stored player and room, so it acts on whatever the
	/// latest OfficerHealPopup call passed in.
	/// </summary>
	void OfficerHealFromShipViewStoreLink(){

		DisableStore ();
		GameObject parentRoom = ShipView.Instance ().getParentRoom (rsmForStoreLink.gameObject);
		UIManager.Instance ().filledRoomClicked = parentRoom;
		ShipView.Instance ().setTileToZoom (parentRoom, 15f);
		psmForStoreLink.StartHealingOfficer(rsmForStoreLink);
		OfficerHealingManager.Instance ().UpdateSickBayOfficerInDictionary (SessionOfficerSavedData.Instance ().getOfficerData (psmForStoreLink.code));
	}

	/// <summary>
	/// Speeds up one player's healing for dilithium. When the balance is below the cost, the
	/// shop-linked insufficient popup opens and no confirm popup is built.
	/// </summary>
	public void OfficerHealingSpeedUpPopup(SVPlayerStateMachine psm)
	{
		int speedUpCost = psm.GetPlayerHealingSpeedUpCost ();
		
		if (_CollectibleDilithium < speedUpCost) {
			ShowInsufficientResourcePopup (0, 0, 0, speedUpCost, ShowShop);
			return;
		}
		PopUp.Instance ().CreateResourcePopUp ("SPEEDUP_HEALING", 0, 0, 0, speedUpCost);
		GameObject m_PopUp = PopUp.Instance ()._popupObject;
		Button yesButton = m_PopUp.transform.Find ("Panel/Button1").GetComponent<Button> ();
		Button noButton = m_PopUp.transform.Find ("Panel/Button2").GetComponent<Button> ();

		yesButton.onClick.RemoveAllListeners ();
		yesButton.onClick.AddListener (() => {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM); //Soundmanager
			TweenAnimationManager.Instance().ButtonFeedback (yesButton.transform, Vector3.one, Vector3.one * 0.8f);
			// Dilithium is deducted before the speed-up, and the economy event below records the
			// cost as a negative amount.
			UpdateResources(0, 0, 0, speedUpCost, true);
			psm.SpeedUpHealingOfficer();

			Dictionary<string, object> eventObject = new Dictionary<string, object>{
				{"Officer_name" ,psm.label},
				{"Current_level" , _currentLevel},
				{"Dilithium",speedUpCost}
			};
			STAnalytics.Instance().OnLogEvent (STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.OFFICER_HEAL_SPEEDUP, eventObject);

			STGameManager.Instance ().TriggerEconamyTransactionEvents ("Officer_Heal_Speedup", "Heal sick officer in less time", -speedUpCost, 0, 0, 0, null, psm.label);
			
		});

		noButton.onClick.RemoveAllListeners ();
		noButton.onClick.AddListener (() => {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE); //Soundmanager
			TweenAnimationManager.Instance().ButtonFeedback (noButton.transform, Vector3.one, Vector3.one * 0.8f);
			PopUp.Instance ().Destroy ();
		});

		PopUp.Instance ().negativeActionButton = noButton;
	}

	/// <summary>
	/// Speeds up healing for an officer given by code, with the cost taken from the healing manager
	/// rather than from a player object.
	/// </summary>
	public void OfficerHealingSpeedUpPopup(string officerCode, bool isFromShipView)
	{
		int speedUpCost = OfficerHealingManager.Instance ().GetPlayerHealingSpeedUpCost (officerCode);
		if (_CollectibleDilithium < speedUpCost) {
			ShowInsufficientResourcePopup (0, 0, 0, speedUpCost, ShowShop);
			return;
		}
		PopUp.Instance ().CreateResourcePopUp ("SPEEDUP_HEALING", 0, 0, 0, speedUpCost);
		GameObject m_PopUp = PopUp.Instance ()._popupObject;
		Button yesButton = m_PopUp.transform.Find ("Panel/Button1").GetComponent<Button> ();
		Button noButton = m_PopUp.transform.Find ("Panel/Button2").GetComponent<Button> ();
		
		yesButton.onClick.RemoveAllListeners ();
		yesButton.onClick.AddListener (() => {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM); //Soundmanager
			TweenAnimationManager.Instance().ButtonFeedback (yesButton.transform, Vector3.one, Vector3.one * 0.8f);
			UpdateResources(0, 0, 0, speedUpCost, true);

			// When called from the ship view, a live player is sped up directly; if no player is
			// found, or the call came from elsewhere, the manager's timer is finished instead.
			if(isFromShipView){
				SVPlayerStateMachine m_SvPSM = SVPlayerManager.Instance().getPlayer(officerCode);
				if(m_SvPSM != null){
					m_SvPSM.SpeedUpHealingOfficer();
				}
				else
					OfficerHealingManager.Instance().FinishOfficerTimer(officerCode);
			}
			else
				OfficerHealingManager.Instance().FinishOfficerTimer(officerCode);

			PopUp.Instance().Destroy();

			// The label lookup runs after payment, speed-up and popup close, so an unknown code
			// throws only after those steps are done.
			OfficerDataStruct m_Officer = GameInfoController.Instance ().GetOfficerDataDict () [officerCode];
			Dictionary<string, object> eventObject = new Dictionary<string, object>{
				{"Officer_name" ,m_Officer.label},
				{"Current_level" , _currentLevel},
				{"Dilithium",speedUpCost}
			};
			STAnalytics.Instance().OnLogEvent (STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.OFFICER_HEAL_SPEEDUP, eventObject);
			STGameManager.Instance ().TriggerEconamyTransactionEvents ("Officer_Heal_Speedup", "Heal sick officer in less time", -speedUpCost, 0, 0, 0, null, m_Officer.label);
			
		});
		
		noButton.onClick.RemoveAllListeners ();
		noButton.onClick.AddListener (() => {
			// Declining here also disables the store, which the other speed-up overloads do not
			// do.
			DisableStore ();
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE); //Soundmanager
			TweenAnimationManager.Instance().ButtonFeedback (noButton.transform, Vector3.one, Vector3.one * 0.8f);
			PopUp.Instance().Destroy();
		});
		PopUp.Instance ().negativeActionButton = noButton;
	}
			
	/// <summary>
	/// Speeds up a list of players for the sum of their costs; an empty list gives a total cost of
	/// 0.
	/// </summary>
	public void OfficerHealingSpeedUpPopup(List<SVPlayerStateMachine> psm)
	{
		int speedUpCost = 0;
		for(int i = 0; i < psm.Count ; i++){
			speedUpCost += psm[i].GetPlayerHealingSpeedUpCost();
		}

		if (_CollectibleDilithium < speedUpCost) {
			ShowInsufficientResourcePopup (0, 0, 0, speedUpCost, ShowShop);
			return;
		}
		PopUp.Instance ().CreateResourcePopUp ("SPEEDUP_HEALING", 0, 0, 0, speedUpCost);
		GameObject m_PopUp = PopUp.Instance ()._popupObject;
		Button yesButton = m_PopUp.transform.Find ("Panel/Button1").GetComponent<Button> ();
		Button noButton = m_PopUp.transform.Find ("Panel/Button2").GetComponent<Button> ();

		yesButton.onClick.RemoveAllListeners ();
		yesButton.onClick.AddListener (() => {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM); //Soundmanager
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.AM_STING_CONGRATULATION);
			TweenAnimationManager.Instance().ButtonFeedback (yesButton.transform, Vector3.one, Vector3.one * 0.8f);

			StringBuilder namesOfficers = new StringBuilder();
			// Each player is sped up and its manager timer is finished, and the labels are joined
			// with commas: A and B build "A,B,", and the trailing comma is removed below.
			for(int i = 0; i < psm.Count ; i++){
				psm[i].SpeedUpHealingOfficer();
				OfficerHealingManager.Instance().FinishOfficerTimer(psm[i].code);
				namesOfficers.Append(psm[i].label);
				namesOfficers.Append(',');
			}

			// Payment is made once, for the total, after all the speed-ups.
			UpdateResources(0, 0, 0, speedUpCost, true);
			int index = namesOfficers.Length;
			// This guard keeps Remove from running on an empty builder, which would be out of
			// range.
			if(index > 0)
				namesOfficers.Remove(index-1, 1);
			Dictionary<string, object> eventObject = new Dictionary<string, object>{
				{"Dilithium",speedUpCost},
				{"Current_level" , _currentLevel},
				{"Officer_name" ,namesOfficers.ToString()}
			};
			STAnalytics.Instance().OnLogEvent (STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.HEAL_ALL_OFFICER, eventObject);

		});
		
		noButton.onClick.RemoveAllListeners ();
		noButton.onClick.AddListener (() => {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE); //Soundmanager
			TweenAnimationManager.Instance().ButtonFeedback (noButton.transform, Vector3.one, Vector3.one * 0.8f);
			PopUp.Instance().Destroy();
		});
		PopUp.Instance ().negativeActionButton = noButton;
	}

	/// <summary>
	/// Showing the panel is immediate; hiding it waits 0.25 seconds through Invoke.
	/// </summary>
	public void EnableCheatPanel(bool enable = true)
	{
		if (enable) {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POP_UP); //Soundmanager
			cheatPanel.SetActive (enable);
		} else {
			// Invoke finds the method by its name string, so renaming DisableCheatPanel stops the
			// panel from hiding.
			Invoke("DisableCheatPanel",0.25f);
		}
	}

	void DisableCheatPanel()
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE); //Soundmanager
		cheatPanel.SetActive (false);
	}

	public void PurchaseCheatToggle()
	{
		// PlayerPrefs keeps the 1 or 0 across app restarts.
		PlayerPrefs.SetInt ("purchaseToggle",purchaseToggle.isOn? 1:0);
		MainDriver.Instance ().SetPurchaseCheatStatus (purchaseToggle.isOn);
	}
	
	public void AwayMissionCheatToggle()
	{
		PlayerPrefs.SetInt ("missionToggle",awaymissionToggle.isOn? 1:0);
		MainDriver.Instance ().SetAwayMissionCheatStatus (awaymissionToggle.isOn);
	}
	
	public IEnumerator PlayMusicAfterDelay(float delaytime, SoundManager.SOUND_ID soundId, Const.SCENE sceneName)
	{
		yield return new WaitForSeconds (delaytime);
		// The music plays only if the active scene's build index equals the enum's integer value,
		// so the enum order must match the build settings. Leaving the scene during the wait skips
		// the music.
		if(SceneManager.GetActiveScene().buildIndex == (int)sceneName){
			SoundManager.Instance().playSound(soundId, true);
		}
	}

	public void ShowBlackBg(bool enable, int index = 0)
	{
		// Find searches only direct children named BlackBG; if none exists, the .gameObject access
		// throws.
		GameObject m_BlackBG = this.transform.Find ("BlackBG").gameObject;
		m_BlackBG.SetActive (enable);
		if (enable)
			m_BlackBG.transform.SetSiblingIndex (index);
		else
			m_BlackBG.transform.SetAsFirstSibling ();
	}

	public void CheckAndEnablePlusImageInhudDilithium(float delay = 1f)
	{
		// Invoke calls CheckInDelay by name once the delay has passed.
		Invoke ("CheckInDelay", delay);
	}

	void CheckInDelay()
	{
		Transform plusImgInHud = DilithiumCountText.transform.parent.transform.Find("plusImage");
		if( plusImgInHud != null)
		{
			// The plus icon shows only in ship view, system or fleet setup, and never while the
			// spin wheel is active.
			if((MainDriver.Instance().IsInShipView() || MainDriver.Instance().IsInSystem() || MainDriver.Instance().IsInFleetSetUp()) && !isSpinWheelActive)
			{
				plusImgInHud.gameObject.SetActive(true);
			}
			else
			{
				plusImgInHud.gameObject.SetActive(false);
			}
		}
	}

	public void ToggleDilithiumButton(bool isenable)
	{
		Transform plusImgInHud = DilithiumCountText.transform.parent.transform.Find("plusImage");
		if( plusImgInHud != null)
		{
			if(isenable)
			{
				plusImgInHud.gameObject.SetActive(true);
			}
			else
			{
				plusImgInHud.gameObject.SetActive(false);
			}
		}
	}
	
	public bool isPlusDilithiumActive()
	{
		// Without a plusImage child, the method reports true.
		bool activeStatus = true;
		Transform plusImgInHud = DilithiumCountText.transform.parent.transform.Find("plusImage");
		if( plusImgInHud != null)
		{
			if(plusImgInHud.gameObject.activeInHierarchy)
			{
				activeStatus = true;
			}
			else
			{
				activeStatus = false;
			}
		}

		return activeStatus;
	}

	/// <summary>
	/// Polls once per frame until no quark or level-up popup is open and the ship view is active,
	/// and keeps waiting for as long as that does not happen.
	/// </summary>
	public IEnumerator ShowTrainingCompletePopUpOnOtherPopUpClose(Action<string, string, int> callback, string code, string trainingType, int amount)
	{
		while(IsQuarkOpen() || !MainDriver.Instance().IsInShipView() || IsLevelUpOpen())  
		{  
			yield return null;  
		}
		if (MainDriver.Instance().IsInShipView()) {
			callback(code, trainingType, amount);		
		}
	}
	
	/// <summary>
	/// The same wait as above, with fleet setup in place of the ship view.
	/// </summary>
	public IEnumerator ShowShipReadyPopUpOnOtherPopUpClose(Action<ShipSessionData> callback, ShipSessionData shipData)
	{
		while(IsQuarkOpen() || !MainDriver.Instance().IsInFleetSetUp() || IsLevelUpOpen())  
		{  
			yield return null;  
		}
		if (MainDriver.Instance().IsInFleetSetUp()) {
			callback(shipData);		
		}
	}

	public bool ProductionMultiplierStatus()
	{
		// True while the reset timestamp lies after the current one; equal timestamps count as
		// expired.
		bool m = ((doubleProductionResetTime - TimerManager.Instance().GetTimeStamp())>0)? true:false;	
		return m;
	}
	
	/// <summary>
	/// With isRefresh, a stored 1 is returned at once. Any other non-zero value is saved and then
	/// checked against the level schedule.
	/// </summary>
	public int FreeOfficerPackStatus(bool isRefresh = true)
	{	
		if(isRefresh && isFreeOfficerPackUnlocked == 1)
		{
			return isFreeOfficerPackUnlocked;
		}

		if(isFreeOfficerPackUnlocked != 0)
		{
			SessionCommon.Instance().SaveFreeOfficerPackStatus();
				
			// The schedule is read from the first two entries of freeOfficerDetailsString, first
			// level then period; int.Parse throws FormatException on text that is not a whole
			// number.
			int m_levelInPlist1 = int.Parse(freeOfficerDetailsString[0]);
			int m_levelInPlist2 = int.Parse(freeOfficerDetailsString[1]);
		
			// The pack unlocks (value 0) at the first level from the config and then every period
			// after it. With 5 and 3, levels 5, 8 and 11 unlock it, and level 2 does not. A period
			// of zero throws DivideByZeroException.
			if(_currentLevel == m_levelInPlist1 || (_currentLevel > m_levelInPlist1 && (_currentLevel-m_levelInPlist1)%m_levelInPlist2 == 0))
			{
				isFreeOfficerPackUnlocked = 0;
				SessionCommon.Instance().SaveFreeOfficerPackStatus();
			}
		}
		return isFreeOfficerPackUnlocked;
	}
	
	public int FreeOfficerNextLevel()
	{
		int m_levelInPlist1 = int.Parse(freeOfficerDetailsString[0]);
		int m_levelInPlist2 = int.Parse(freeOfficerDetailsString[1]);
		
		int m_freeOfficerNextLevel = 0;
		int m_currentLvl = _currentLevel;
		
		// Below the first level the answer is that level: with a first level of 5, level 3 gives
		// 5.
		if(m_currentLvl < m_levelInPlist1)
		{
			m_freeOfficerNextLevel = m_levelInPlist1;
		}
		else
		{
			// The remainder is taken from the level less the first level, as the unlock check above
			// counts: with a first level of 5 and a period of 3, level 6 gives 6 - 1 + 3 = 8.
			int reminder = (m_currentLvl - m_levelInPlist1)%m_levelInPlist2;
			// A level that is itself an unlock level moves on to the next one: level 8 gives 8 - 0
			// + 3 = 11.
			m_freeOfficerNextLevel = m_currentLvl -reminder+ m_levelInPlist2;
		}
		
		return m_freeOfficerNextLevel;
	}

	public void ShowPurchasedShipCutScene(Sprite shipSprite, ShipSessionData shipData)
	{
		flyingShipPanel.SetActive(true);
		flyingShipPanel.transform.Find("ShipImage").GetComponent<Image>().sprite = shipSprite;
		flyingShipPanel.transform.Find("ShipName").GetComponent<Text>().text = shipData.label;
		// Kept for HidePurchasedShipCutScene, which must run after this call so the landing
		// animation gets this ship.
		purchasedShipData = shipData;
	}
	
	public void HidePurchasedShipCutScene()
	{	
		// Hiding stops playback, turns the panel off and unloads the ship asset bundle, then
		// passes the stored ship to the landing animation.
		flyingShipPanel.GetComponent<Animator>().StopPlayback();
		flyingShipPanel.SetActive(false);
		MainDriver.Instance().shipMapAssetDownloader.UnloadAssetBundle();
		FleetBattleSetup.Instance().PlayShipLaningOnPlatformAnimation(purchasedShipData);
	}		

	void OnApplicationPause(bool pause)
	{
		// Unity calls this with false when the app resumes; probe data is refreshed only once
		// initSuccess is set.
		if(!pause && initSuccess)
		{
			UpdateProbeGenerationData();
		}
	}
}
