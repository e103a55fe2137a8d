/*
 * Per-platform state machine for a fleet ship bay, with idle, construct, repair, upgrade and
 * damaged states, starting in idle. Each state's Enter sets fs_ShipState and then calls
 * OnStateChanged, which toggles the platform's timer display, adds or removes the ship from the
 * selected fleet list, and saves the ship. The shared _timer is created by the timed states and
 * handed to the platform here for display, and the completion handlers reset the ship's saved
 * progress fields. Ship data is found through the platform's shipCode, and popup helpers show a
 * ready message once construction ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System;
using Framework.StateMachine;

public class FSShipStateMachine : MachineBehaviour
{
	/// <summary>
	/// Set by each state's Enter before OnStateChanged reads it.
	/// </summary>
	public Const.FLEETSETUPSHIP_STATE fs_ShipState;

	
	/// <summary>
	/// Created by the construct, repair and upgrade Enter methods and destroyed by their Execute on
	/// completion.
	/// </summary>
	public Timer _timer;

	[HideInInspector]
	public PVPShipPlatform pvpShipPlatform;

	public override void AddStates() 
	{
			
		AddState<FSShipStateIdle>();
		AddState<FSShipStateConstruct>();
		AddState<FSShipStateRepair>();
		AddState<FSShipStateUpgrade>();	
		AddState<FSShipStateDamaged>();

		SetInitialState<FSShipStateIdle>();
	}


	// Use this for initialization
	void Awake () 
	{
		pvpShipPlatform = GetComponent<PVPShipPlatform>();
		// Stays NONE until the initial idle state's Enter overwrites it.
		fs_ShipState = Const.FLEETSETUPSHIP_STATE.NONE;
	}

	/// <summary>
	/// Reads fs_ShipState, so each state must set it before calling; the ship is null for an empty
	/// platform. Busy ships (constructing, repairing, upgrading) are taken out of
	/// fleetShipsSelected and idle ones put back, so the selection holds only available ships.
	/// </summary>
	public void OnStateChanged()
	{
		ShipSessionData ship = GetCurrentShipSessionData();
		switch(fs_ShipState)
		{
		    case Const.FLEETSETUPSHIP_STATE.CONSTRUCT:
				ship.isShipConstructing = true;
			    pvpShipPlatform.EnableOrDisableTimer(true);
				RemoveShipFromFleetShipList(ship);
			    break;
		    case Const.FLEETSETUPSHIP_STATE.REPAIR:
				// REPAIR and IDLE guard against a null ship, and the save after the switch is
				// skipped for an empty bay.
				if(ship != null)
				{
			    ship.isShipRepairing = true;
				pvpShipPlatform.EnableOrDisableTimer(true);
				RemoveShipFromFleetShipList(ship);
				}
			    break;
		    case Const.FLEETSETUPSHIP_STATE.IDLE:
				pvpShipPlatform.EnableOrDisableTimer(false);
			    if(ship != null)
			    	AddShipToFleetShipList(ship);
			    break;
			case Const.FLEETSETUPSHIP_STATE.UPGRADE:
				pvpShipPlatform.EnableOrDisableTimer(true);
				RemoveShipFromFleetShipList(ship);
				break;
		    case Const.FLEETSETUPSHIP_STATE.DAMAGED:
				pvpShipPlatform.EnableOrDisableTimer(false);
			    break;
		}

        if(ship != null)
        	SessionShipSavedData.Instance().UpdateShipData(ship.code, ship, true);
	}	

	private void RemoveShipFromFleetShipList(ShipSessionData ship){
		if(SessionShipSavedData.Instance().fleetShipsSelected.Contains(ship.code))	
		{
			SessionShipSavedData.Instance().fleetShipsSelected.Remove(ship.code);
		}
	}
	
	/// <summary>
	/// The Contains check keeps each ship code at most once in the selection list.
	/// </summary>
	private void AddShipToFleetShipList(ShipSessionData ship){
		if(!SessionShipSavedData.Instance().fleetShipsSelected.Contains(ship.code))	
		{
			SessionShipSavedData.Instance().fleetShipsSelected.Add(ship.code);
		}
	}

	public void UpdateTimerForShip()
	{
		pvpShipPlatform.UpdateTimer(_timer);
	}

	/// <summary>
	/// Updates the display only while a ShipUpgradeStore instance exists.
	/// </summary>
	public void UpdateTimerForShipPart()
	{
		if(ShipUpgradeStore.Instance() != null)	
		{
			pvpShipPlatform.UpdateTimer(_timer);
		}
	}
	
	/// <summary>
	/// Records the upgrade code in usedUpgrades if absent, so codes already added by the upgrade
	/// state are not duplicated.
	/// </summary>
	public void OnUpgradeTimerCompleted(ShipUpgradeData shipUpgradeData)
	{
		ShipSessionData ship = GetCurrentShipSessionData();
		if(!ship.usedUpgrades.Contains(shipUpgradeData.code))
		{
			ship.usedUpgrades.Add(shipUpgradeData.code);
		}

		// Drops the first character and parses the rest as a ShipAbility number, so a code such as
		// X12 yields ability 12; int.Parse throws if the remainder is not numeric.
		string upgradeCode = shipUpgradeData.code.Remove(0,1);

		if(shipUpgradeData.isPassiveAbility == true)
		{
			FBShipAbilityHandler.Instance.ApplyAbilityBasedLogic((ShipAbility)(int.Parse(upgradeCode)),null,shipUpgradeData.upgradeability, ship.code, false);
		}

		ship = GetCurrentShipSessionData();

		// Clearing recentShipUpgradeCode makes the next upgrade Enter pick a new code, and a zero
		// finish time makes it start a fresh timer.
		ship.recentShipUpgradeCode = String.Empty;
		ship.isShipUpgrading = false;
		ship.shipUpgradeFinishTime = 0;
		SessionShipSavedData.Instance().UpdateShipData(ship.code, ship, true);
	}
	
	/// <summary>
	/// Restores hull, shield and phaser values to their maximums, clears the repair flag and finish
	/// time, and saves.
	/// </summary>
	public void OnRepairTimerCompleted()
	{
		Hud.Instance().hudBottomPanel.ShowOrHideDamagedShipIndicator(SpaceStation.Instance().CheckAnyOfTheShipsNeedsRepair());
		ShipSessionData ship = GetCurrentShipSessionData();
		ship.hullValue = ship.maxHullValue;
		ship.shieldValue = ship.maxShieldValue;
		ship.phaserValue = ship.maxPhaserValue;
		ship.isShipRepairing = false;
		ship.shipRepairFinishTime = 0;
		SessionShipSavedData.Instance().UpdateShipData(ship.code, ship, true);
	}

	/// <summary>
	/// Looks up the ship definition by the platform's shipCode, or returns a default struct when
	/// the platform is empty.
	/// </summary>
	public ShipDataStruct GetCurrentShipData()
	{
		string shipCode = String.Empty;
		if(GetComponent<PVPShipPlatform>().isEmpty == false)
		{
			shipCode = GetComponent<PVPShipPlatform>().shipCode;
	 		return GameInfoController.Instance().GetShipsDataDict()[shipCode];
		}
		else return new ShipDataStruct();
	}	
	
	/// <summary>
	/// Returns null when the platform is empty.
	/// </summary>
	public ShipSessionData GetCurrentShipSessionData()
	{
		string shipCode = String.Empty;
		ShipSessionData shipData = null;
		if(GetComponent<PVPShipPlatform>().isEmpty == false)
		{
			shipCode = GetComponent<PVPShipPlatform>().shipCode;
			shipData = SessionShipSavedData.Instance().getShipData(shipCode);
		}
		return shipData;
	}

	public IEnumerator OnShipConstructionComplete(ShipSessionData shipData)
	{
		yield return new WaitForSeconds(0.5f);
		CreateShipReadyPopUp(shipData);
	}

	public IEnumerator OnTutorialShipConstructionComplete(ShipSessionData ship)
	{
		yield return new WaitForSeconds(0.5f);
		CreateShipReadyPopupForTutorialShip(ship);
	}

	/// <summary>
	/// Shows the ready popup only once the fleet setup tutorial is completed; old listeners are
	/// removed first so reused popup buttons do not also run earlier handlers.
	/// </summary>
	public void CreateShipReadyPopupForTutorialShip(ShipSessionData ship)
	{
		if(MainDriver.Instance().IsFleetSetupTutorialCompleted() == false)
			return;
			
		PopUp.Instance().ShowShipReadyPopUp(ship,ship.label + " " + LocalizationManager.Instance.GetText("FLEET_SHIP_READY"),pvpShipPlatform.shipImage.sprite);

		Button okButton = PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
		Button closeButton = PopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>();

		okButton.onClick.RemoveAllListeners();
		closeButton.onClick.RemoveAllListeners();		
		okButton.onClick.AddListener(delegate {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one,Vector3.one * 0.8f);
			PopUp.Instance().Destroy();
		});
		
		closeButton.onClick.AddListener (delegate() {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
			TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one,Vector3.one * 0.8f);
			PopUp.Instance().Destroy();
		});

		PopUp.Instance().negativeActionButton = closeButton;
	}

	public void CreateShipReadyPopUp(ShipSessionData ship)
	{
		// While a Quark or level-up popup is open, this method hands itself to a Hud coroutine as
		// a callback to be shown later, and returns.
		if(Hud.Instance().IsQuarkOpen() || Hud.Instance().IsLevelUpOpen())
		{
			System.Action<ShipSessionData> ShipReadyCallBack = CreateShipReadyPopUp;
			ShipSessionData shipData = ship;
			Hud.Instance().StartCoroutine(Hud.Instance().ShowShipReadyPopUpOnOtherPopUpClose(ShipReadyCallBack,shipData));
			return;
		}

		// Tutorial ships and an unfinished fleet setup tutorial get no popup here.
		if(MainDriver.Instance().IsFleetSetupTutorialCompleted() == false || MainDriver.Instance().IsTutorialShip(ship.code) == true)
			return;
		
		PopUp.Instance().ShowShipReadyPopUp(ship,ship.label + " " + LocalizationManager.Instance.GetText("FLEET_SHIP_READY"),pvpShipPlatform.shipImage.sprite);

		Button okButton = PopUp.Instance()._popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
		Button closeButton = PopUp.Instance()._popupObject.transform.Find("Panel/Button2").GetComponent<Button>();

		okButton.onClick.RemoveAllListeners();
		closeButton.onClick.RemoveAllListeners();		
		okButton.onClick.AddListener(delegate {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
			TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one,Vector3.one * 0.8f);
			PopUp.Instance().Destroy();
		});
		
		closeButton.onClick.AddListener (delegate() {
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
			TweenAnimationManager.Instance().ButtonFeedback(closeButton.transform, Vector3.one,Vector3.one * 0.8f);
			PopUp.Instance().Destroy();
		});

		// Registers the close button as the popup's negative action.
		PopUp.Instance().negativeActionButton = closeButton;
	}

	public void TutorialNextState(){
		// Moves the tutorial to TutorialFleetIntroduction only when a tutorial object exists.
		if(MainDriver.Instance()._tutManager._tutorialGO != null)
		{	
			TutorialStateMachine tutS = MainDriver.Instance()._tutManager._tutorialGO.GetComponent<TutorialStateMachine>();
			tutS.ChangeState<TutorialFleetIntroduction>();
		}
	}
}
