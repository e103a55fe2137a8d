/*
 * Provides one lazily created, game-wide helper object that the rest of the game calls through
 * Instance(). Its work covers preparing the fleet before a battle, damaging ship rooms after hull
 * loss, choosing PvP bot fleets and match names, cost and dilithium arithmetic, building officer
 * and crew sprites with swapped uniform colors, UI hit tests that decide whether touches pass
 * through, and analytics events. Most methods read and write other session singletons, such as
 * SessionShipSavedData, SessionRoomSavedData, Hud and MVController, rather than state of their
 * own. Only a little state lives here: damagedRoomCodes from damageRooms, the enemy list stored by
 * setEmemyList, the crew color arrays rebuilt by GetCrewOldNewColors, and the speedup offset
 * string. InitSpeedupCostOffsetFromMasterValues must load that string before GetRequiredDilithium
 * can parse it. The analytics properties are plain wrappers over backing fields, which
 * UpdateDefaultData refreshes from the HUD and session counters.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;

/// <summary>
/// S t game manager.
/// </summary>
public class STGameManager {

	#region PRIVATE_MEMBER_VARIABLES

	/// <summary>
	/// The single shared instance. Only Instance() assigns it, on the first call, and nothing in
	/// this class resets it, so all callers share the fields below for the life of the program.
	/// </summary>
	private static STGameManager 					_instance = null;

	#endregion PRIVATE_MEMBER_VARIABLES

	#region PUBLIC_MEMBER_VARIABLES
	
	public int									loadingStartTime = 0;
	public int									loadingEndTime = 0;
	public bool									_bROButtonTapped = false;
	/// <summary>
	/// A comma-separated master value cached by InitSpeedupCostOffsetFromMasterValues.
	/// GetRequiredDilithium reads entry 0 as a step length (multiplied by 60), entry 1 as dilithium
	/// per step and entry 2 as a cap, so it must be loaded before any dilithium cost is computed.
	/// </summary>
	private string								timePerDilitiumOffset = "";
	private string[] 							crewCodes;

	/// <summary>
	/// Filled only by getAvailableShipsforBattle while the PvP tutorial is incomplete. It holds
	/// every code from the PvPTutorialPlayerShips master value, even though just the first two are
	/// used there.
	/// </summary>
	public string[] pvpDummyShipsList;
	
	private PlayerManager 						playerManagrInstance	= null;
	private EnemyManager 						enemyManagerInstance	= null;
	private PSectorManager 						sectormanagerInstance	= null;
	private ShipView 							shipviewInstance = null;

	//Dev Scene
	public List<string> 						damagedRoomCodes = null;
	/// <summary>
	/// Used as the exclusive upper bound of Random.Range for HARD bots, so a HARD bot fleet has at
	/// most 4 ships.
	/// </summary>
	const int 									MAX_SHIPS_ALLOWED_IN_PVP = 5;
	public string								FBPlayerName;
	public string								FBEnemyName;
	/// <summary>
	/// The last bot fleet chosen. setEmemyList replaces it and getEnemyList returns the same list
	/// reference.
	/// </summary>
	private List<string> 						enemyShips;


	//Colors
	public Vector3[] 							crewOldColors = null;
	/// <summary>
	/// Rebuilt together with crewOldColors by GetCrewOldNewColors. Entry i of the old array is a
	/// source color that the swap material replaces with entry i of this array, and each channel is
	/// scaled to the range 0..1.
	/// </summary>
	public Vector3[] 							crewNewColors = null;

	#endregion PUBLIC_MEMBER_VARIABLES

	#region INIT_METHODS

	/// <summary>
	/// Backing fields for the public analytics properties further down. UpdateDefaultData
	/// overwrites all of them in one pass.
	/// </summary>
	private bool        _tutorial_completed;
	private int         _hard_currency_balance;
	private int         _hard_currency_bought;
	private int         _hard_currency_spent;
	private int         _hard_currency_earned;
	private int         _soft_currency_balance;
	private int         _soft_currency_bought;
	private int         _soft_currency_spent;
	private int         _soft_currency_earned;
	private int         _soft_currency_2_balance;
	private int         _soft_currency_2_bought;
	private int         _soft_currency_2_spent;
	private int         _soft_currency_2_earned;
	private int         _soft_currency_3_balance;
	private int         _soft_currency_3_bought;
	private int         _soft_currency_3_spent;
	private int         _soft_currency_3_earned;
	private int         _num_pve_played;
	private int         _num_pvp_played;
	private int         _num_pve_won;
	private int         _num_pvp_won;
	private int         _current_pve_energy;
	private int         _max_pve_energy;
	private int         _player_level;
	private int         _leaderboard_score;
	private int         _leaderboard_rank;
	private int _num_prestige;
	
	
	private string      _special_event_names;
	private string      _special_event_types;
	private string      _ab_test;
	private string      _guild_id;
	private string      _game_username;
	private string      _google_play_services_id;
	private string      _google_play_services_alias;
	private string      _server_version;
	private string      _first_server_version;
	private string      _legacy_user;
	private string _platform;

	/// <summary>
	/// The first call constructs the manager and every later call returns that same object. No lock
	/// guards the check, so the first call is expected to come from Unity's main thread like the
	/// rest of this code.
	/// </summary>
	public static STGameManager Instance()
	{
		if ( _instance == null )
		{
			_instance = new STGameManager();
		}
		return _instance;
	}

	/// <summary>
	/// Caches the TimeToDilithium master value string. GetRequiredDilithium splits and parses it on
	/// every call, so this must run once master values are available and before any speedup cost is
	/// asked for.
	/// </summary>
	public void InitSpeedupCostOffsetFromMasterValues() {
		timePerDilitiumOffset = MVController.Instance ().getStringMasterValueBasedOnKey ("TimeToDilithium");
	}
	#endregion INIT_METHODS

	#region SHIP_METHODS

	/// <summary>
	/// A room qualifies only if it is placed in the ship, its roomType is not 2 and its roomState
	/// is exactly 1. Failing any one test rejects it. damageRooms sets picked rooms to state 3, so
	/// rooms already damaged fail the state test and are not picked again.
	/// </summary>
	private bool canDamageRoom(RoomSessionData rsd){
		bool result = true;
		
		if(!rsd.isInShip){
			result = false;
		}
		else if(rsd.roomType == 2){
			result = false;
		}
		else if(rsd.roomState != 1){
			result = false;
		}
		
		return result;
	}

	/// <summary>
	/// Adds a new FloatingEffect on every call, so calling it twice on the same object leaves two
	/// components.
	/// </summary>
	public void setFloatingEffect (GameObject obj) {
		obj.AddComponent<FloatingEffect>();
	}
	/// <summary>
	/// Fills damagedRoomCodes according to current flag ship hull
	/// </summary>
	public void damageRooms()
	{
		// Random damage.
		damagedRoomCodes = new List<string>();
		
		// find total hull damage
		ArrayList shipCodes = SessionShipSavedData.Instance().fleetShipsSelected;
		// The loop leaves sd on the first ship in the selected fleet that has isFlagShip set. The
		// hull percentage below is taken from that ship only.
		ShipSessionData sd = null;
		
		for (int i=0;i<shipCodes.Count;i++)
		{
			sd = SessionShipSavedData.Instance().getShipData( shipCodes[i].ToString() );
			if(sd.isFlagShip)
			{
				break;
			}
		}
		// Percent of hull lost. For example, hull 300 of 400 gives (1 - 0.75) * 100 = 25, and hull
		// 399 of 400 gives 0.25, which CeilToInt raises to 1, so any hull loss counts as at least
		// one percent.
		float hullDamage = (1.00f - (float)sd.hullValue/(float)sd.maxHullValue)*100;
		int hullDamageCount = Mathf.CeilToInt(hullDamage);
		
		// A full hull gives 0 or less. The method then returns with damagedRoomCodes as a new
		// empty list, and the flagship repair at the end is skipped.
		if (hullDamageCount <= 0) return;
		// Calculate total no. of random rooms to damage
		float roomDamagePercent = MVController.Instance().getRoomDamagePercent(hullDamageCount);

		// From these rooms select X rooms at random
		List<RoomSessionData> eligibleRooms = new List<RoomSessionData>();
		// Only rooms of the current ship are examined, and each one is filtered through
		// canDamageRoom.
		foreach (string _roomCode in SessionRoomSavedData.Instance().roomHashSavedDataCurrentShip.Keys)
		{
			RoomSessionData rd = SessionRoomSavedData.Instance().getRoomSavedData(_roomCode);
			if(canDamageRoom(rd)){
				eligibleRooms.Add(rd);
			}			
		}
		// Sorting by a fresh random key for each room shuffles the list, so taking the first N
		// rooms below gives a random selection without repeats.
		eligibleRooms = eligibleRooms.OrderBy(x => UnityEngine.Random.value).ToList();

		// damage rooms
		int roomsToDamage = Mathf.CeilToInt(((float)eligibleRooms.Count/100.0f)*roomDamagePercent);
		// For 1 to 4 rooms set, always at least one room should be damaged
		if (eligibleRooms.Count > 0 && roomsToDamage == 0) {
			// The rounding-up formula only gives 0 when the damage percent is 0 or less. For
			// example, 10 eligible rooms at 25 percent give ceil(2.5) = 3, and 3 rooms at 20
			// percent give ceil(0.6) = 1. This line raises a 0 to 1, so at least one eligible room
			// is damaged.
			roomsToDamage = 1;
		}

		for(int i = 0; i < eligibleRooms.Count; i++)
		{
			// Stops after roomsToDamage rooms. If the count exceeds the number of eligible rooms,
			// every eligible room is damaged.
			if (roomsToDamage <= i) break;
            damagedRoomCodes.Add(eligibleRooms[i].code);
            eligibleRooms[i].roomState = 3;                     // DAMAGED
            // Each damaged room is saved right away, so the session room data agrees with
            // damagedRoomCodes as soon as the loop finishes.
            SessionRoomSavedData.Instance().saveRoomData(eligibleRooms[i]);
		}
		// This branch is reached when hull was lost but no room was eligible. The flagship named
		// by currentFlagShipCode then gets full hull and shield and is saved, so the hull loss
		// leaves no lasting effect. Instance() here is this same object.
		if (STGameManager.Instance ().damagedRoomCodes.Count <= 0) {
			ShipSessionData tempShipData = SessionShipSavedData.Instance ().getShipData (SessionShipSavedData.Instance ().currentFlagShipCode);
			tempShipData.hullValue = tempShipData.maxHullValue;
			tempShipData.shieldValue = tempShipData.maxShieldValue;
			SessionShipSavedData.Instance().UpdateShipData (tempShipData.code, tempShipData, true);
		}
	}
	
	/// <summary>
	/// Makes the officers of fleet ships with no hull and no shield left sick.
	/// </summary>
	public void makeOfficersSick()
	{
		// Checks every selected fleet ship. Only ships with both hull and shield at exactly 0
		// affect their officers.
		ArrayList shipCodes = SessionShipSavedData.Instance().fleetShipsSelected;
		for (int i=0;i<shipCodes.Count;i++) 
		{
			ShipSessionData sd = SessionShipSavedData.Instance().getShipData( shipCodes[i].ToString() );
			if (sd.hullValue == 0 && sd.shieldValue == 0) {
				ArrayList assignedOfficerCode = sd.officersAssigned;
				
				if (assignedOfficerCode != null) 
				{
					for (int j = 0; j < assignedOfficerCode.Count; j++) 
					{
						SessionOfficerData oSession = SessionOfficerSavedData.Instance().getOfficerData(assignedOfficerCode[j].ToString());
						// Each officer's health is set to 0 and saved one by one. The officer is
						// also passed to UpdateAMAssignedOfficer with MISSION_OFFICER.REMOVE.
						oSession.health = 0;
						SessionOfficerSavedData.Instance().UpdateOfficerData(oSession);
						SessionCommon.Instance().UpdateAMAssignedOfficer (oSession.code, MISSION_OFFICER.REMOVE);
					}
					// Saves the ship's officer list as it stands. The officers keep their
					// assignment to the ship; only their health and mission assignment change.
					SessionShipSavedData.Instance().saveShipAssignedOfficers( sd.code, sd.officersAssigned);
				}
			}
		}
	}
	/// <summary>
	/// Gets the available ships for battle.
	/// </summary>
	/// <returns>The available ships for battle.</returns>
	public List<string> getAvailableShipsforBattle()
	{
		// Becomes true when the flagship is seen with hull above 0 and is neither repairing,
		// upgrading nor constructing. If it stays false, the whole result is discarded below.
		bool isFlagShipAvailable = false;
		List<string> availableCodes = new List<string>();
        // Until the PvP tutorial is completed, the player's real fleet is ignored. The result is
        // the first two codes of the PvPTutorialPlayerShips master value, so that value must hold
        // at least two comma-separated codes or the indexing below throws.
        if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED"))
        {
            string pvpDummyShips = MVController.Instance().getStringMasterValueBasedOnKey("PvPTutorialPlayerShips") + "";
            pvpDummyShipsList = pvpDummyShips.Split(new char[] { ',' });
            for (int i = 0; i < 2; i++)
            {
                availableCodes.Add(pvpDummyShipsList[i]);
            }
        }
        else
        {
            for (int i = 0; i < SessionShipSavedData.Instance().fleetShipsSelected.Count; i++)
            {
                ShipSessionData t = SessionShipSavedData.Instance().getShipData(SessionShipSavedData.Instance().fleetShipsSelected[i] as string);
                // Because isFlagShipAvailable is OR-ed into the test, once it is true it stays
                // true. Ships after the flagship repeat the same readiness test but can never
                // clear the flag.
                if (t.isFlagShip || isFlagShipAvailable)
                {
                    if (t.hullValue > 0 && !t.isShipRepairing && !t.isShipUpgrading && !t.isShipConstructing)
                    {
                        isFlagShipAvailable = true;
                    }
                }
                // Every ready ship is added in fleet order, the flagship included, whatever its
                // position in the list.
                if (t.hullValue > 0 && !t.isShipRepairing && !t.isShipUpgrading && !t.isShipConstructing)
                {
                    availableCodes.Add(t.code);
                }
            }
            // A flagship that is not ready, or no flagship at all, blocks battle entirely. An
            // empty list is returned even when other ships are ready.
            if (!isFlagShipAvailable)
            {
                availableCodes.Clear();
                return availableCodes;
            }
        }

        return availableCodes;
    }

	// Filter ships that are appropriate for the bots to fight against the player
	public List<string> getAppropriateShipsforBotsBattle()
	{
        // During the PvP tutorial the bot fleet comes straight from the
        // PVPTutorialEnemyPlayerShipCodes master value. It is returned without being stored
        // through setEmemyList, so getEnemyList still reports the previous list.
        if (!(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED"))
        {
            string EnemyShips = MVController.Instance().getStringMasterValueBasedOnKey("PVPTutorialEnemyPlayerShipCodes") + "";
            string[] enemyShips = EnemyShips.Split(new char[] { ',' });
			return enemyShips.ToList ();
        }

        List<string> botsShips = new List<string>();
		// Bot ships are drawn from all ships in the player's ship hash, not only the selected
		// fleet, and the fleet size decides how many are taken.
		Hashtable shipsHash = SessionShipSavedData.Instance().getAllShipHash();
		int _shipCount = SessionShipSavedData.Instance().fleetShipsSelected.Count;
	
		if(FBOnlineGameplayHandler.Instance()._botsType == FBOnlineGameplayHandler.BotsType.EASY)
		{
			// Random.Range with ints excludes the maximum. With 4 fleet ships an EASY bot gets 1
			// to 3 ships, and with 1 fleet ship Range(1, 1) returns 1. Bot types other than EASY
			// and HARD keep the full fleet size.
			_shipCount = UnityEngine.Random.Range(1, _shipCount);
		}
		else if(FBOnlineGameplayHandler.Instance()._botsType == FBOnlineGameplayHandler.BotsType.HARD)
		{
			// The lower bound is the fleet size minus one, floored at 1. For example, 4 fleet
			// ships give Range(3, 5), so 3 or 4 bot ships, and 1 fleet ship gives Range(1, 5), so
			// 1 to 4.
			int min_chk = (_shipCount - 1);
			
			if(min_chk <= 1)	// Minimum allowed ships in a fleet
			{
				min_chk = 1;	
			}

			_shipCount = UnityEngine.Random.Range(min_chk, MAX_SHIPS_ALLOWED_IN_PVP);
		}

		int index = 0;
		// Takes the first _shipCount keys in Hashtable enumeration order, which Hashtable does not
		// define. Which ships the bot receives therefore depends on the table's internal layout,
		// not on any ranking. Keys after the count is reached are still fetched but not added.
		foreach (string key in shipsHash.Keys)
		{
			ShipSessionData tsd = SessionShipSavedData.Instance().getShipData(key);
			if(index < _shipCount)
			{
				index++;
				botsShips.Add(tsd.code);
			}
		}
		
		// Stores the chosen list as the current enemy fleet that getEnemyList returns.
		setEmemyList(botsShips);
		return botsShips;
	}


	
	/// <summary>
	/// Checks if officersAssigned to all ships.
	/// </summary>
	/// <returns><c>true</c>, if officers assigned to all ships was checked, <c>false</c> otherwise.</returns>
	public bool CheckIfOfficersAssignedToAllShips ()
	{
		// Returns false at the first fleet ship whose officer list exists but is empty. A ship
		// whose list is null is not treated as missing officers, and an empty fleet returns true.
		bool isOfficersAssigned = true;
		for (int i = 0; i < SessionShipSavedData.Instance().fleetShipsSelected.Count; i++) {
			ShipSessionData t = SessionShipSavedData.Instance().getShipData (SessionShipSavedData.Instance().fleetShipsSelected [i] as string);
			if(t.officersAssigned!=null && t.officersAssigned.Count==0)
			{
				return false;
			}
		}
		return isOfficersAssigned;
	}
	
	/// <summary>
	/// Removes the unwanted ships from fleet.
	/// </summary>
	public void updateFleetSelectedShips()
	{
		// Codes are collected first and removed in a second loop. Removing entries from
		// fleetShipsSelected while walking it by index would shift later entries and skip some of
		// them.
		List<string> CheckedShipCodes=new List<string>();
		for (int i = 0; i < SessionShipSavedData.Instance().fleetShipsSelected.Count; i++) {
			ShipSessionData t = SessionShipSavedData.Instance().getShipData (SessionShipSavedData.Instance().fleetShipsSelected [i] as string);
			// The flagship is never removed here, even when it is busy or has no hull left.
			// getAvailableShipsforBattle handles that case instead.
			if(t.isFlagShip)
				continue;
			// A non-flagship ship is dropped if it is constructing, upgrading or repairing, or has
			// a hull of 0 or less.
			if(t.isShipConstructing || t.isShipUpgrading || t.isShipRepairing || t.hullValue <= 0)
			{
				CheckedShipCodes.Add(t.code);
			}
		}
		for (int i = 0; i < CheckedShipCodes.Count; i++) {
			ShipSessionData _data = SessionShipSavedData.Instance().getShipData(CheckedShipCodes[i]);
			if(SessionShipSavedData.Instance().fleetShipsSelected.Contains(CheckedShipCodes[i]))
			{
				// Only ships still present in the selection are unflagged and removed. The
				// Contains check keeps repeated calls from acting twice on the same code.
				_data.isFleetShip=false;
				SessionShipSavedData.Instance().fleetShipsSelected.Remove(CheckedShipCodes[i]);
			}
			// Every officer of each dropped ship is marked as not in the fleet through
			// saveOfficerInFleet(code, false). A null officer list skips this loop.
			for (int j = 0; _data.officersAssigned != null && j < _data.officersAssigned.Count; j++) {
				SessionOfficerData _offData=SessionOfficerSavedData.Instance().getOfficerData(_data.officersAssigned[j]  as string);
				SessionOfficerSavedData.Instance().saveOfficerInFleet(_data.officersAssigned[j] as string, false);
			}
		}
	}

	#endregion SHIP_METHODS

	#region ENEMY_METHODS
	/// <summary>
	/// Sets the emeny list.
	/// </summary>
	/// <returns>The emeny list.</returns>
	/// <param name="_availabeShips">_available ships.</param>
	public List<string> setEmemyList(List<string> _availabeShips)
	{
		// The previous list object is emptied before it is replaced. Any caller still holding a
		// list from an earlier getEnemyList sees it become empty, and passing in the list that is
		// already stored empties that list before storing it again.
		if(enemyShips != null)
		{
			enemyShips.Clear();
			enemyShips = null;
		}
		enemyShips =_availabeShips;
		return enemyShips;
	}

	/// <summary>
	/// Gets the enemy list.
	/// </summary>
	/// <returns>The enemy list.</returns>
	public List<string> getEnemyList()
	{
		// Returns the stored reference itself, not a copy. It is null until setEmemyList has run
		// at least once.
		return enemyShips;
	}

	#endregion ENEMY_METHODS
	
	#region UTILITY_METHODS
	/// <summary>
	/// Helper method to check whether object is UI element or not. We are using raycast for that.
	/// This might be useful in certain scenario. Do remember, it might not work as you expect it,
	/// thus considered as a reference.
	/// </summary>
	/// <returns>Return true/false, if object belongs to UI or not.</returns>
	/// <param name="canvas">Canvas element used by current UI system.</param>
	/// <param name="layerName">Name of the layer to be consider as "UI".</param>
	public bool Utility_IsUIObject(GameObject canvas, string objNameToCheck, string layerName = "UI")
	{
		// Raycasts through the canvas's GraphicRaycaster at the current mouse position, then walks
		// each hit up its parent chain looking for a name that contains objNameToCheck. The canvas
		// object must carry a GraphicRaycaster for the raycast to run.
		bool temp = false;
		GraphicRaycaster graph = canvas.GetComponent<GraphicRaycaster>();
		PointerEventData p = new PointerEventData(null);
		p.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();
		graph.Raycast(p, results);		
		foreach(RaycastResult r in results)
		{
			Transform t = r.gameObject.transform;
			// The walk ends when it reaches an object with no parent, so the root's own name is
			// never tested. A match only breaks this inner loop; the remaining hits are still
			// walked, but temp stays true.
			while(t.parent != null)
			{
				if(t.name.Contains(objNameToCheck))
				{
					temp = true;
					break;
				}
                else if (t.parent != null)
                {
                    t = t.parent;
                }
			}
		}
		return temp;
	}
	
	/// <summary>
	/// Helper method to check whether object is UI element or not. We are using raycast for that.
	/// This might be useful in certain scenario. Do remember, it might not work as you expect it,
	/// thus considered as a reference.
	/// </summary>
	/// <returns>Return true/false, if object belongs to UI or not.</returns>
	/// <param name="canvas">Canvas element used by current UI system.</param>
	/// <param name="layerName">Name of the layer to be consider as "UI".</param>
	/// <param name="screenspace">if set to <c>true</c> screenspace.</param>
	public bool Utility_IsUI(GameObject canvas, string layerName = "UI", bool screenspace = true)
	{
		bool temp = false;
		GraphicRaycaster graph = canvas.GetComponent<GraphicRaycaster>();
		PointerEventData p = new PointerEventData(null);
		p.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();
		graph.Raycast(p, results);

		// In screen-space mode a hit counts when its root object's name contains "Canvas".
		// Otherwise each hit's ancestors, excluding the root, are searched for such a name.
		if(screenspace)
		{
			foreach(RaycastResult r in results)
			{
				if(r.gameObject.transform.root.name.Contains("Canvas"))
				{
					temp = true;
					// The first qualifying hit ends the search, since one match is enough for a
					// true result.
					break;
				}
			}
		}
		else
		{
			foreach(RaycastResult r in results)
			{		
				Transform t = r.gameObject.transform;
				while(t.parent != null)
				{
					if(t.name.Contains("Canvas"))
					{
						temp = true;
						break;
					}
					else if(t.parent != null)
					{
						t = t.parent;
					}
				}
			}
		}
		return temp;
	}
	/// <summary>
	/// Gets the percentage value from complete value of y
	/// </summary>
	/// <returns>The percentage.</returns>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	public float getXPercentOfY(float x,float y)
	{
		// Percentage of a value, for example getXPercentOfY(20, 150) = 3000 / 100 = 30.
		return (x*y)/100;
	}
	/// <summary>
	/// Gets the completed percentage.
	/// </summary>
	/// <returns>The completed percentage.</returns>
	/// <param name="remainingValue">Remaining value.</param>
	/// <param name="totalValue">Total value.</param>
	public float getCompletedPercentage(float remainingValue,float totalValue)
	{
		// For example, 30 remaining of 120 gives (1 - 0.25) * 100 = 75. With a totalValue of 0,
		// float division yields infinity or NaN instead of throwing.
		return (1-((remainingValue)/(totalValue)))*100;
	}


	public Cost getCostWithPercentage( Cost cost, int percentage, bool increase )
	{
		Cost c = Cost.Zero();
		
		if(increase)
		{
			// Each amount changes by its percentage rounded up. For example, a cost of 150 at 15
			// percent gives ceil(22.5) = 23, so 173 when increasing. When decreasing, the same
			// rounding gives 150 - 23 = 127, so a decrease always removes at least the exact
			// share, and percentages above 100 make amounts negative.
			c.command = cost.command + Mathf.CeilToInt( getXPercentOfY(percentage, (float)cost.command) );
			c.research = cost.research + Mathf.CeilToInt( getXPercentOfY(percentage, (float)cost.research) );
			c.power = cost.power + Mathf.CeilToInt( getXPercentOfY(percentage, (float)cost.power) );
			c.dilithium = cost.dilithium + Mathf.CeilToInt( getXPercentOfY(percentage, (float)cost.dilithium) );
			c.points = cost.points + Mathf.CeilToInt( getXPercentOfY(percentage, (float)cost.points) );
            c.rankPoints = cost.rankPoints + Mathf.CeilToInt(getXPercentOfY(percentage, (float)cost.rankPoints));
        }
        else
		{
			c.command = cost.command - Mathf.CeilToInt( getXPercentOfY(percentage, (float)cost.command) );
			c.research = cost.research - Mathf.CeilToInt( getXPercentOfY(percentage, (float)cost.research) );
			c.power = cost.power - Mathf.CeilToInt( getXPercentOfY(percentage, (float)cost.power) );
			c.dilithium = cost.dilithium - Mathf.CeilToInt( getXPercentOfY(percentage, (float)cost.dilithium) );
			c.points = cost.points - Mathf.CeilToInt( getXPercentOfY(percentage, (float)cost.points) );
            c.rankPoints = cost.rankPoints - Mathf.CeilToInt(getXPercentOfY(percentage, (float)cost.rankPoints));
        }
		
		// Time to complete unchanged
		c.time = cost.time;
		return c;
	}
	/// <summary>
	/// Sets the text color based on officer rating.
	/// </summary>
	/// <param name="textToColor">Text to color.</param>
	/// <param name="rarity">Rarity.</param>
	public void SetTextColorBasedOnOfficerRarity (Text textToColor,int rarity) {
		// Lower numbers are rarer tiers: 1 is super rare, 2 rare, 3 medium and 4 basic. Any other
		// value leaves the text color unchanged.
		switch (rarity) {
			case 1:
				textToColor.color = (Color)Const.COLOR_CODE_SUPERRARE_OFFICER_TEXT;
				break;
			case 2:
				textToColor.color = (Color)Const.COLOR_CODE_RARE_OFFICER_TEXT;
				break;
			case 3:
				textToColor.color = (Color)Const.COLOR_CODE_MEDIUM_OFFICER_TEXT;
				break;
			case 4:
				textToColor.color = (Color)Const.COLOR_CODE_BASIC_OFFICER_TEXT;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Sets the officer rarity type text.
	/// </summary>
	/// <param name="rarityTypeText">Rarity type text.</param>
	/// <param name="rarity">Rarity.</param>
	public void SetOfficerRarityTypeText(Text rarityTypeText, int rarity) {
		// Writes the localized tier name, a space and the localized officer title, then applies
		// the matching tier color. An unknown rarity leaves both the text and its color as they
		// were.
		switch (rarity) {
			case 1:
				rarityTypeText.text = LocalizationManager.Instance.GetText("OFFICER_SUPERRARE")+" "+LocalizationManager.Instance.GetText("OFFICER_TITLE");;
				break;
			case 2:
				rarityTypeText.text = LocalizationManager.Instance.GetText("OFFICER_RARE")+" "+LocalizationManager.Instance.GetText("OFFICER_TITLE");
				break;
			case 3:
				rarityTypeText.text =LocalizationManager.Instance.GetText("OFFICER_MEDIUM")+" "+LocalizationManager.Instance.GetText("OFFICER_TITLE");
				break;
			case 4:
				rarityTypeText.text = LocalizationManager.Instance.GetText("OFFICER_COMMON")+" "+LocalizationManager.Instance.GetText("OFFICER_TITLE");
				break;
			default:
				break;
		}	
		SetTextColorBasedOnOfficerRarity (rarityTypeText, rarity);
	}

	/// <summary>
	/// Changes the color asper uniform.
	/// </summary>
	/// <param name="isOfficer">If set to <c>true</c> is officer.</param>
	/// <param name="code">Code.</param>
	/// <param name="spriteRenderer">Sprite renderer.</param>
	/// <param name="uniformColor">Uniform color.</param>
	/// <param name="isFemale">If set to <c>true</c> is female.</param>
	public void ChangeColorAsperUniform(bool isOfficer,string code,SpriteRenderer spriteRenderer,string uniformColor, bool isFemale = true)
	{
		// Only uniform names containing Red, Yellow or Gray are recolored. Any other name returns
		// at once and the renderer keeps its current material and shader.
		if(!uniformColor.Contains ("Red") && !uniformColor.Contains ("Yellow") && !uniformColor.Contains ("Gray"))
		{
			return;
		}
		// Each call instantiates a fresh copy of the SwapColors material, so every sprite gets its
		// own color parameters instead of sharing one asset.
		Material mat = UnityEngine.Object.Instantiate(Resources.Load("Materials/SwapColors",typeof(Material)))as Material;
		// The shader is switched on the current material first. Its main texture is then copied to
		// the new material before that material replaces the current one.
		spriteRenderer.material.shader = Shader.Find("Custom/SwapColors");

		if(isOfficer)
		{
			// The officer code must exist in the officer dictionary or the lookup throws. Color
			// pair i is written to the shader properties _Seed plus i for the old color and _Fruit
			// plus i for the new color.
			OfficerDataStruct officerData = GameInfoController.Instance().GetOfficerDataDict ()[code];
			if(officerData.oldColors != null && officerData.newColors != null)
			{
				for(int i = 0; i < officerData.oldColors.Length; i++)
				{
					mat.SetColor("_Seed" + i, new Color(officerData.oldColors [i].x, officerData.oldColors [i].y, officerData.oldColors [i].z));
					mat.SetColor("_Fruit" + i, new Color(officerData.newColors [i].x, officerData.newColors [i].y, officerData.newColors [i].z));
				}
			}
		}
		else
		{
			// Crew colors are reloaded from master values on every call, which replaces the shared
			// crewOldColors and crewNewColors arrays before they are read.
			GetCrewOldNewColors (true);
			if(crewOldColors != null && crewNewColors != null)
			{
				// Loops over the old array only. Both arrays are allocated from the same count in
				// GetCrewOldNewColors, so they have the same length.
				for(int i = 0; i < crewOldColors.Length; i++)
				{
					mat.SetColor("_Seed" + i, new Color(crewOldColors [i].x, crewOldColors [i].y, crewOldColors [i].z));
					mat.SetColor("_Fruit" + i, new Color(crewNewColors [i].x, crewNewColors [i].y, crewNewColors [i].z));
				}
			}
		}
		// The original sprite texture must be carried over, or the new material would render
		// without it.
		mat.mainTexture = spriteRenderer.material.mainTexture;
		spriteRenderer.material = mat;
	}

	/// <summary>
	/// Gets the crew old new colors.
	/// </summary>
	/// <param name="isFemale">If set to <c>true</c> is female.</param>
	public void GetCrewOldNewColors (bool isFemale = true) {
		// The color string holds '&'-separated groups: the first lists old colors and the second
		// new colors. Each color is ',' separated and made of three '#'-separated channels from 0
		// to 255. For example, a made-up entry 255#128#0 becomes (1, 0.502, 0).
		int colorCount = 0;
		string colorString;
		if (isFemale) {
			colorCount = MVController.Instance().getMasterValueBasedOnKey("CrewColourCountFemale");
			colorString = MVController.Instance().getStringMasterValueBasedOnKey("CrewColorValueFemale");
		}
		else {
			colorCount = MVController.Instance().getMasterValueBasedOnKey("CrewColourCountMale");
			colorString = MVController.Instance().getStringMasterValueBasedOnKey("CrewColorValueMale");
		}

		// With a count of 0 or less nothing is rebuilt, and the arrays from an earlier call remain
		// in place.
		if (colorCount > 0) {
			crewOldColors = new Vector3[colorCount];
			crewNewColors = new Vector3[colorCount];

			string[] seperatedColorData = colorString.Split (new char[]{ '&' });
			// k always equals j, so group 0 fills the old colors, group 1 fills the new ones, and
			// any further groups are split but ignored. Each group must hold no more colors than
			// colorCount, or the array writes go out of range.
			int k = 0;
			for (int j = 0; j < seperatedColorData.Length; j++) {
				string[] colors = seperatedColorData [k].Split (new char[]{ ',' });
				if (k == 0) {
					for (int i = 0; i < colors.Length; i++) {
						string[] color = colors [i].Split (new char[]{ '#' });
						crewOldColors [i] = new Vector3 (float.Parse (color [0]) / 255, float.Parse (color [1]) / 255, float.Parse (color [2]) / 255);
					}
				}
				if (k == 1) {
					for (int i = 0; i < colors.Length; i++) {
						string[] color = colors [i].Split (new char[]{ '#' });
						crewNewColors [i] = new Vector3 (float.Parse (color [0]) / 255, float.Parse (color [1]) / 255, float.Parse (color [2]) / 255);
					}
				}
				k++;
			}
		}
	}

	/// <summary>
	/// Creates the character.
	/// </summary>
	/// <returns>The character.</returns>
	/// <param name="isCrew">If set to <c>true</c> is crew.</param>
	/// <param name="isawayMission">If set to <c>true</c> isaway mission.</param>
	public GameObject createCharacter (string code, bool isCrew, bool isawayMission = false) {
		// Away missions use the Player_officer_multi prefab and other views use
		// SVPlayer_officer_multi. Both must have children named MaleOfficer_Body and
		// MaleOfficer_Head, which are looked up for every gender.
		string prefabName = isawayMission ? "Player_officer_multi" : "SVPlayer_officer_multi";
		
		GameObject _officerObject =GameObject.Instantiate(ResourceDatabase.Instance().GetPrefab(prefabName)) as GameObject;

		GameObject _objBody = _officerObject.transform.Find ("MaleOfficer_Body").gameObject;
		GameObject _objHead = _officerObject.transform.Find ("MaleOfficer_Head").gameObject;
		SpriteRenderer renderer = _objBody.GetComponent<SpriteRenderer>();
		
		// SkinController is turned off on both parts before the animator controllers below are
		// assigned. The colors come from the swap material instead.
		_objBody.GetComponent<SkinController>().enabled = false;
		_objHead.GetComponent<SkinController>().enabled = false;

		//Size of character according to Sector view size
		if (isawayMission) {
			// Only the non-away-mission branch scales the character to 1.2 and adds a
			// BoxCollider2D. Away-mission characters get no collider from this method.
			_officerObject.transform.localScale = Vector3.one;
		} else {
			_officerObject.transform.localScale = new Vector3 (1.2f, 1.2f, 1f);
            //these two lines were recalculated so the colliders were adjusted acording to the size change in character
			_officerObject.AddComponent<BoxCollider2D> ();
			_officerObject.GetComponent<BoxCollider2D> ().size = new Vector2 (0.11f, 0.33f);
			_officerObject.GetComponent<BoxCollider2D> ().offset = new Vector2 (0f, 0.15f);
		}
		
		//Controller setup for body and head 
		if(isCrew) {
			// Crew bodies use a controller named from VOY, the gender and the fixed skin suffix,
			// and their heads use a controller named by the crew code. Crew are always recolored
			// as a Gray uniform.
			CrewDataStruct officerData = GameInfoController.Instance().GetCrewDataDict()[code];
			_objBody.GetComponent<Animator>().runtimeAnimatorController = ResourceDatabase.Instance().GetAnimatorController("VOY" + "_" + officerData.gender + "Officer_Skin_Blue");
			_objHead.GetComponent<Animator>().runtimeAnimatorController = ResourceDatabase.Instance().GetAnimatorController(officerData.code);
			ChangeColorAsperUniform(false, code, renderer, "Gray", officerData.gender.ToLower() == "female");
		} else {
			OfficerDataStruct officerData = GameInfoController.Instance().GetOfficerDataDict()[code];
			// Officer body controllers combine generation and gender. For example, generation VOY
			// and gender Female give VOY_FemaleOfficer_Skin_Blue.
			_objBody.GetComponent<Animator>().runtimeAnimatorController = ResourceDatabase.Instance().GetAnimatorController(officerData.generation + "_" + officerData.gender + "Officer_Skin_Blue");
			_objHead.GetComponent<Animator>().runtimeAnimatorController = ResourceDatabase.Instance().GetAnimatorController(officerData.code);

			// If either controller failed to load, away-mission callers get null and the instance
			// is destroyed, so they must check for null. In other views the character is still
			// returned and recolored.
			if ((_objBody.GetComponent<Animator>().runtimeAnimatorController == null) || (_objHead.GetComponent<Animator>().runtimeAnimatorController == null)) {
				if(isawayMission) {
					UnityEngine.Object.Destroy(_officerObject);
					return null;
				}
			}

			ChangeColorAsperUniform (true, code, renderer, officerData.uniformColor, officerData.gender.ToLower () == "female");
		}

		return _officerObject;
	}
	#endregion UTILITY_METHODS

	#region ANALYTICS

	/// <summary>
	/// Checks if can allow touch.
	/// </summary>
	/// <returns><c>true</c>, if allow touch was caned, <c>false</c> otherwise.</returns>
	/// <param name="otherCanvas">Other canvas.</param>
	public bool CanAllowTouch (Canvas otherCanvas =null) {
		// Touch is refused when the pointer is over a Canvas-named UI hit on the loading screen,
		// the HUD or the optional extra canvas. Since && binds tighter than ||, each target is
		// tested only when it is not null.
		bool canTouch = true;
		GameObject loader = MainDriver.Instance().LoadingGO;
		GameObject _hud = Hud.Instance().gameObject;

		if(loader!=null && Utility_IsUI(loader, "UI", true) || (_hud != null && Utility_IsUI(_hud, "UI", true)) || ((otherCanvas!=null)?Utility_IsUI(otherCanvas.gameObject, "UI", true):false) )
		{
			canTouch = false;
		}

		return canTouch;
	}

	public bool IsOneTileRange(PathNode cNode,PathNode tNode)
	{
		bool isRange = false;
		// True when the two nodes differ by at most one row and one column, diagonals included;
		// the same node also counts. For example, (2,3) and (3,4) are in range, but (2,3) and
		// (4,3) are not.
		int row = cNode._row - tNode._row;
		int col = cNode._col -tNode._col;

		if (Mathf.Abs (row) <= 1 && Mathf.Abs (col) <= 1) {
			isRange = true;
		}
		return isRange;
	}

	/// <summary>
	/// A difficulty label for the player, based on recent PvP wins. None tells GetPvP_MatchName to
	/// compute the label itself.
	/// </summary>
	public enum PvPPlayerType
	{
		None = 0 ,
		Easy,
		Medium,
		Hard,
	}

	public PvPPlayerType GetPvP_PlayerType()
	{
		PvPPlayerType pType = PvPPlayerType.Easy;
		
		// Each entry of the last-battles list is parsed as an integer, where 1 means a win. Three
		// or more wins give Hard, 1 or 2 give Medium, and none gives Easy. A null list also gives
		// Easy, and a non-numeric entry throws.
		ArrayList matchResults = SessionCommon.Instance().GetLast5BattleData();
		
		// possible the player did not opt for battle
		if(matchResults != null)
		{
			int wins  = 0;
			for(int i = 0 ; i < matchResults.Count ; i++ )
			{
				bool isWon = int.Parse(matchResults[i] + "") == 1;
				if(isWon )
				{
					wins += 1;
				}
			}
			
			if(wins >= 3)
			{
				pType = PvPPlayerType.Hard;
			}
			else if(wins >= 1) // 1 - 2
			{
				pType = PvPPlayerType.Medium;
			}
			else
			{
				
				pType = PvPPlayerType.Easy;
			}
		}
		
		return pType;
	}
	
	public int GetPvP_RankLevel()
	{
		// Master values read as 0 fall back to a range of 100.
		float range = MVController.Instance().getMasterValueBasedOnKey("pvpRankRankRangeOffset") ;
		if(range == 0 )
		{
			range = 100;
		}
		
		float bs = MVController.Instance( ).getMasterValueBasedOnKey("pvpRankRankRangeBaseValue");
		if(bs == 0)
		{
			bs = 0;
		}
		
		int rp = Hud.Instance()._rankPoints;
		// The rank level is ceil(log base bs of rankPoints / range), using float division. For
		// example, 800 points with range 100 and base 2 give log2(8) = 3, and 900 points give
		// about 3.17, which rounds up to 4.
		float rl = (float)Mathf.Log(rp/range, bs);
		
		return Mathf.CeilToInt(rl);
	}
	
	public string GetPvP_MatchName(PvPPlayerType playerType = PvPPlayerType.None)
	{
		int rl = GetPvP_RankLevel();
		
		if(playerType == PvPPlayerType.None)
		{
			playerType = GetPvP_PlayerType();
		}
				
		// Joins rank level and difficulty with '#'. The enum prints its member name, so rank level
		// 3 and Medium give 3#Medium.
		string mn = rl + "#" + playerType;
		return mn;
	}
	
	
	public enum TUTORIAL_TYPE
	{
		INTRO,
		SHIP_VIEW,
		FLEET_SETUP,
		SYSTEM,
		AWAY_MISSION,
		PVP
	}

	/// <summary>
	/// Step numbers of a tutorial for TriggerTutorialEventForKongregate: START is step 1 and
	/// MIDDLE step 2 (the away-mission maps that follow report 3 and 4).
	/// </summary>
	public enum TUTORIAL_STATE
	{
		START = 1,
		MIDDLE = 2
	}


	/// <summary>
	/// Gets the required dilithium according to time.
	/// </summary>
	/// <returns>The required dilithium.</returns>
	/// <param name="time">Time.</param>
	/// <param name="type">Type.</param>
	public int GetRequiredDilithium(int time, Const.Dilithium_Type type = Const.Dilithium_Type.NONE)
	{
		// Converts a duration into dilithium in whole steps, using the cached offset string. The
		// step length is entry 0 times 60 and must not be 0. For example, with entries 5, 2 and 40
		// the step is 300, so a time of 1000 gives 3 full steps plus a remainder, that is 4 steps,
		// 8 dilithium, under the cap of 40.
		int minRequiredTime;
		int totalTime = time;
		string[] keys = timePerDilitiumOffset.Split (new char[] { ',' });
		minRequiredTime = int.Parse (keys [0]) * 60;
		// Times above 21,600,000 are capped before dividing, so any longer time costs the same as
		// that cap, before the entry 2 cap applies.
		totalTime = totalTime > 21600000 ? 21600000 : totalTime;
		int dilithValue = totalTime / minRequiredTime;
		int addDilith = Convert.ToInt32 (totalTime % minRequiredTime);
		if (addDilith != 0) {
			dilithValue++;
		}
		dilithValue *= int.Parse (keys [1]);
		if (dilithValue > int.Parse (keys [2])) {
			dilithValue = int.Parse (keys [2]);
		}
		return dilithValue;
	}

	/// <summary>
	/// Gets the level data.
	/// </summary>
	/// <returns>The level data.</returns>
	/// <param name="levelNumber">Level number.</param>
	public LevelDataStruct GetLevelData(int levelNumber)
	{
		ArrayList lvlData = GameInfoController.Instance().GetLevelDataArrayList();
		LevelDataStruct lData;
		// Level numbers start at 1, and level n reads entry n-1. A level at or past the entry
		// count reads the last entry instead. For example, with 10 entries, levels 1 to 9 read
		// entries 0 to 8 and level 10 or higher reads entry 9. A level below 1 indexes out of
		// range.
		if(levelNumber <= lvlData.Count-1)
		{
			lData = new LevelDataStruct(lvlData[levelNumber-1] as Hashtable);
		}else{
			lData = new LevelDataStruct(lvlData[lvlData.Count-1] as Hashtable);
		}
		return lData;
	}

	/// <summary>
	/// Triggers the missions analytics events.
	/// </summary>
	/// <param name="eventName">Event name.</param>
	/// <param name="mapCode">Map code.</param>
	public void TriggerMissionAnalyticsEvents(STAnalytics.EVENT_NAME eventName,string mapCode = "")
	{
		// Nothing is logged while isAwayMissionPanelOpened is true. Otherwise the map code,
		// current level and the selected planet's label are sent to all analytics types.
		if (!SV_OfficerStorymanager.Instance ().isAwayMissionPanelOpened) {
			PlanetSessionData pSession = PlanetSessionSavedData.Instance().getPlanetData(GlobalVariable.Instance.planetCodeSelected);
			Dictionary<string, object> dict = new Dictionary<string, object >{
				{ "Map_code", mapCode},
				{ "Current_level", Hud.Instance()._currentLevel},
				{ "Planet_Name", pSession.label},
			};
			STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, eventName, dict);
		}
	}

	/// <summary>
	/// Triggers the current level only event.
	/// </summary>
	/// <param name="eventName">Event name.</param>
	public void TriggerCurrentLevelOnlyEvent(STAnalytics.EVENT_NAME eventName)
	{
		// Sends only the HUD's current level as a parameter, to all analytics types.
		Dictionary<string, object> dict = new Dictionary<string, object >{
			{ "Current_level", Hud.Instance()._currentLevel}
		};

		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, eventName , dict);
	}

	/// <summary>
	/// Triggers the tutorial event.
	/// </summary>
	/// <param name="eventName">Event name.</param>
	public void TriggerTutorialEvent(STAnalytics.EVENT_NAME eventName)
	{
		// Sends the event with an empty parameter dictionary to all analytics types.
		Dictionary<string, object> dict = new Dictionary<string, object >{
		};
		
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, eventName , dict);
	}

	/// <summary>
	/// Triggers the tutorial event other than kongregate.
	/// </summary>
	/// <param name="eventName">Event name.</param>
	public void TriggerTutorialEventOtherThanKongregate(STAnalytics.EVENT_NAME eventName)
	{
		// The same empty payload, but sent only to the FLURRY analytics type.
		Dictionary<string, object> dict = new Dictionary<string, object >{
		};
		
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.FLURRY, eventName , dict);
	}

	/// <summary>
	/// Triggers the tutorial event for kongregate.
	/// </summary>
	/// <param name="tutorialType">Tutorial type.</param>
	/// <param name="description">Description.</param>
	/// <param name="stepNum">Step number.</param>
	/// <param name="isFinalStep">If set to <c>true</c> is final step.</param>
	public void TriggerTutorialEventForKongregate(string tutorialType, string description, int stepNum, bool isFinalStep)
	{

		// Always logged under the tutorial_step_ends event name to the KONGREGATE type, whatever
		// tutorial is passed. The caller supplies the type, step and final flag as parameters.
		Dictionary<string, object> dict = new Dictionary<string, object >
		{
			{ "tutorial_type", tutorialType},
			{ "description", description},
			{ "step_number", stepNum},
			{ "is_final", isFinalStep}
		};
		
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.tutorial_step_ends , dict);
	}

	/// <summary>
	/// Triggers the econamy transaction events.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="resources_summary">Resources summary.</param>
	/// <param name="hard_currency_change">Hard currency change.</param>
	/// <param name="soft_currency_change">Soft currency change.</param>
	/// <param name="soft_currency_2_change">Soft currency 2 change.</param>
	/// <param name="soft_currency_3_change">Soft currency 3 change.</param>
	/// <param name="resources_change">Resources change.</param>
	/// <param name="context_of_offer">Context of offer.</param>
	public void TriggerEconamyTransactionEvents(string type, string resources_summary, int hard_currency_change, int soft_currency_change, int soft_currency_2_change, int soft_currency_3_change, ArrayList resources_change, string context_of_offer)
	{
		// Packs the currency changes and resource list into one economy_transactions event for the
		// KONGREGATE type. The ArrayList is stored by reference, not copied.
		Dictionary<string, object> dict = new Dictionary<string, object >
		{
			{ "type", type},
			{ "resources_summary", resources_summary},
			{ "hard_currency_change", hard_currency_change},
			{ "soft_currency_change", soft_currency_change},
			{ "soft_currency_2_change", soft_currency_2_change},
			{ "soft_currency_3_change", soft_currency_3_change},
			{ "resources_change", resources_change},
			{ "context_of_offer", context_of_offer}
		};
		
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.economy_transactions , dict);
	}

	/// <summary>
	/// Triggers the econamy transaction events.
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="resources_summary">Resources summary.</param>
	/// <param name="hard_currency_change">Hard currency change.</param>
	/// <param name="soft_currency_change">Soft currency change.</param>
	/// <param name="soft_currency_2_change">Soft currency 2 change.</param>
	/// <param name="soft_currency_3_change">Soft currency 3 change.</param>
	/// <param name="resources_change">Resources change.</param>
	/// <param name="context_of_offer">Context of offer.</param>
	public void TriggerEconamyTransactionEvents(string type, string resources_summary, float hard_currency_change, int soft_currency_change, int soft_currency_2_change, int soft_currency_3_change, ArrayList resources_change, string context_of_offer)
	{
		// Matches the overload above except that hard_currency_change is a float. The value is
		// boxed as given, so this event carries a float where the other carries an int.
		Dictionary<string, object> dict = new Dictionary<string, object >
		{
			{ "type", type},
			{ "resources_summary", resources_summary},
			{ "hard_currency_change", hard_currency_change},
			{ "soft_currency_change", soft_currency_change},
			{ "soft_currency_2_change", soft_currency_2_change},
			{ "soft_currency_3_change", soft_currency_3_change},
			{ "resources_change", resources_change},
			{ "context_of_offer", context_of_offer}
		};
		
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.economy_transactions , dict);
	}

	/// <summary>
	/// Triggers the nav actions event.
	/// </summary>
	/// <param name="nav_element_name">Nav element name.</param>
	/// <param name="sub_nav_element_name">Sub nav element name.</param>
	/// <param name="description">Description.</param>
	/// <param name="origin">Origin.</param>
	/// <param name="result">Result.</param>
	public void TriggerNavActionsEvent(string nav_element_name, string sub_nav_element_name, string description, string origin, string result)
	{
		// Five string fields go into a single nav_actions event. Null arguments are stored as null
		// values.
		Dictionary<string, object> dict = new Dictionary<string, object >
		{
			{ "nav_element_name", nav_element_name},
			{ "sub_nav_element_name", sub_nav_element_name},
			{ "description", description},
			{ "origin", origin},
			{ "result", result},
		};
		
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.nav_actions , dict);
	}

	/// <summary>
	/// Triggers the task appears event.
	/// </summary>
	/// <param name="task_id">Task identifier.</param>
	/// <param name="task_type">Task type.</param>
	/// <param name="task_description">Task description.</param>
	public void TriggerTaskAppearsEvent(string task_id, string task_type, string task_description)
	{
		Dictionary<string, object> dict = new Dictionary<string, object >
		{
			{ "task_id", task_id},
			{ "task_type", task_type},
			{ "task_description", task_description},
		};
		
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.task_completes , dict);
	}

	/// <summary>
	/// Triggers the task completes event.
	/// </summary>
	/// <param name="task_id">Task identifier.</param>
	/// <param name="task_type">Task type.</param>
	/// <param name="task_description">Task description.</param>
	/// <param name="hard_currency_change">Hard currency change.</param>
	/// <param name="soft_currency_change">Soft currency change.</param>
	/// <param name="soft_currency_2_change">Soft currency 2 change.</param>
	/// <param name="soft_currency_3_change">Soft currency 3 change.</param>
	/// <param name="resources_change">Resources change.</param>
	public void TriggerTaskCompletesEvent(string task_id, string task_type, string task_description, int hard_currency_change, int soft_currency_change, int soft_currency_2_change, int soft_currency_3_change, ArrayList resources_change)
	{
		// Same currency fields as the economy event, keyed by task, and logged as task_completes.
		Dictionary<string, object> dict = new Dictionary<string, object >
		{
			{ "task_id", task_id},
			{ "task_type", task_type},
			{ "task_description", task_description},
			{ "hard_currency_change", hard_currency_change},
			{ "soft_currency_change", soft_currency_change},
			{ "soft_currency_2_change", soft_currency_2_change},
			{ "soft_currency_3_change", soft_currency_3_change},
			{ "resources_change", resources_change}
		};
		
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.task_completes , dict);
	}

	/// <summary>
	/// Triggers the settings changes event.
	/// </summary>
	/// <param name="setting">Setting.</param>
	/// <param name="new_value">If set to <c>true</c> new value.</param>
	public void TriggerSettingsChangesEvent(string setting, bool new_value)
	{
		// Records one setting name and its new boolean state.
		Dictionary<string, object> dict = new Dictionary<string, object >
		{
			{ "setting", setting},
			{ "new_value", new_value},
		};
		
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.settings_changes , dict);
	}

	/// <summary>
	/// Triggers the resources event.
	/// </summary>
	/// <param name="resource_type">Resource type.</param>
	/// <param name="resource_subtype">Resource subtype.</param>
	/// <param name="resource_quantity">Resource quantity.</param>
	/// <param name="source_type">Source type.</param>
	public void TriggerResourcesEvent(string resource_type, string resource_subtype, int resource_quantity, string source_type)
	{
		// Records a resource type, subtype, quantity and source as one resources event.
		Dictionary<string, object> dict = new Dictionary<string, object >
		{
			{ "resource_type", resource_type},
			{ "resource_subtype", resource_subtype},
			{ "resource_quantity", resource_quantity},
			{ "source_type", source_type},
		};
		
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.resources , dict);
	}

	/// <summary>
	/// Triggers the loading end event.
	/// </summary>
	/// <param name="load_time_ms">Load time in ms.</param>
	/// <param name="loading_type">Loading type.</param>
	public void TriggerLoadingEndEvent(int load_time_ms, string loading_type)
	{
		// The load time in milliseconds and the loading type are logged together under
		// loading_ends.
		Dictionary<string, object> dict = new Dictionary<string, object >
		{
			{ "load_time_ms", load_time_ms},
			{ "loading_type", loading_type},
		};
		
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.loading_ends , dict);
	}

	/// <summary>
	/// Triggers the foreground visits event.
	/// </summary>
	/// <param name="background_time">Background time.</param>
	/// <param name="last_skew_refresh_time">Last skew refresh time.</param>
	public void TriggerForegroundVisitsEvent(int background_time, string last_skew_refresh_time)
	{
		// The foreground and background visit events share this shape: an elapsed time and the
		// last refresh string.
		Dictionary<string, object> dict = new Dictionary<string, object >
		{
			{ "background_time", background_time},
			{ "last_skew_refresh_time", last_skew_refresh_time},
		};
		
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.foreground_visits , dict);
	}

	/// <summary>
	/// Triggers the background visits event.
	/// </summary>
	/// <param name="foreground_time">Foreground time.</param>
	/// <param name="last_skew_refresh_time">Last skew refresh time.</param>
	public void TriggerBackgroundVisitsEvent(int foreground_time, string last_skew_refresh_time)
	{
		Dictionary<string, object> dict = new Dictionary<string, object >
		{
			{ "foreground_time", foreground_time},
			{ "last_skew_refresh_time", last_skew_refresh_time},
		};
		
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.background_visits , dict);
	}

	/// <summary>
	/// Triggers the social actions event.
	/// </summary>
	/// <param name="social_network">Social network.</param>
	/// <param name="action_type">Action type.</param>
	/// <param name="action_detail">Action detail.</param>
	public void TriggerSocialActionsEvent(string social_network, string action_type, string action_detail)
	{
		Dictionary<string, object> dict = new Dictionary<string, object >
		{
			{ "social_network", social_network},
			{ "action_type", action_type},
			{ "action_detail", action_detail},
		};
		
		STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.KONGREGATE, STAnalytics.EVENT_NAME.social_actions , dict);
	}

	/// <summary>
	/// Updates the default data.
	/// </summary>
	private void UpdateDefaultData()
	{
		// Balances are read from the HUD: collectible dilithium as hard currency, then command,
		// research and power as soft currencies 1 to 3. Bought, spent and earned counters are
		// reset to 0.
		hard_currency_balance = Hud.Instance ()._CollectibleDilithium;
		hard_currency_bought = 0;
		hard_currency_spent = 0;
		hard_currency_earned = 0;
		
		soft_currency_balance = Hud.Instance ()._CollectibleCommand;;
		soft_currency_bought = 0;
		soft_currency_spent = 0;
		soft_currency_earned = 0;
		
		soft_currency_2_balance = Hud.Instance ()._CollectibleResearch;
		soft_currency_2_bought = 0;
		soft_currency_2_spent = 0;
		soft_currency_2_earned = 0;
		
		soft_currency_3_balance = Hud.Instance ()._CollectiblePower;
		soft_currency_3_bought = 0;
		soft_currency_3_spent = 0;
		soft_currency_3_earned = 0;
		
		// PvE and PvP play and win counts come from the session counters each time this runs.
		num_pve_played = SessionCommon.Instance().GetNoOfMissionsPlayed();
		num_pve_won =  SessionCommon.Instance().GetNoOfMissionsWon();
		
		num_pvp_played = SessionCommon.Instance().GetNoOfBattledsPlayed();
		num_pvp_won = SessionCommon.Instance().GetNoOfBattledsWon();
		
		special_event_names = null;
		special_event_types =  null;
		ab_test = null;
		
		// PvE energy is the HUD probe count, measured against a fixed maximum of 5.
		current_pve_energy = Hud.Instance().  _probeCount;
		max_pve_energy = 5;
		
		player_level = Hud.Instance()._currentLevel;
		
		leaderboard_score = 0;
		leaderboard_rank = 0;
		
		tutorial_completed = false;
		
		guild_id = null;
		
		game_username = SessionManager.Instance ().getUser ();
		google_play_services_id = null;
		google_play_services_alias = null;
		
		// Server versions are fixed strings here, and the remaining identity and event fields are
		// cleared to null or 0.
		server_version = "1.0";
		first_server_version = "1.0";
		legacy_user = null;
		num_prestige = 0;
	}

	/// <summary>
	/// A plain get/set wrapper over its backing field. Every property down to num_prestige follows
	/// this pattern with no validation, so values are whatever UpdateDefaultData or callers last
	/// wrote.
	/// </summary>
	public int hard_currency_balance
	{
		get { return _hard_currency_balance; }
		set{ _hard_currency_balance = value;}
	}
	
	public int hard_currency_bought
	{
		get { return _hard_currency_bought; }
		set{ _hard_currency_bought = value;}
	}
	
	public int hard_currency_spent
	{
		get { return _hard_currency_spent; }
		set{ _hard_currency_spent = value;}
	}
	
	public int hard_currency_earned
	{
		get { return _hard_currency_earned; }
		set{ _hard_currency_earned = value;}
	}
	
	public int soft_currency_balance
	{
		get { return _soft_currency_balance; }
		set{ _soft_currency_balance = value;}
	}
	
	public int soft_currency_bought
	{
		get { return _soft_currency_bought; }
		set{ _soft_currency_bought = value;}
	}
	
	public int soft_currency_spent
	{
		get { return _soft_currency_spent; }
		set{ _soft_currency_spent = value;}
	}
	
	public int soft_currency_earned
	{
		get { return _soft_currency_earned; }
		set{ _soft_currency_earned = value;}
	}
	
	
	public int soft_currency_2_balance
	{
		get { return _soft_currency_2_balance; }
		set{ _soft_currency_2_balance = value;}
	}
	
	public int soft_currency_2_bought
	{
		get { return _soft_currency_2_bought; }
		set{ _soft_currency_2_bought = value;}
	}
	
	public int soft_currency_2_spent
	{
		get { return _soft_currency_2_spent; }
		set{ _soft_currency_2_spent = value;}
	}
	
	public int soft_currency_2_earned
	{
		get { return _soft_currency_2_earned; }
		set{ _soft_currency_2_earned = value;}
	}
	
	public int soft_currency_3_balance
	{
		get { return _soft_currency_3_balance; }
		set{ _soft_currency_3_balance = value;}
	}
	
	public int soft_currency_3_bought
	{
		get { return _soft_currency_3_bought; }
		set{ _soft_currency_3_bought = value;}
	}
	
	public int soft_currency_3_spent
	{
		get { return _soft_currency_3_spent; }
		set{ _soft_currency_3_spent = value;}
	}
	
	public int soft_currency_3_earned
	{
		get { return _soft_currency_3_earned; }
		set{ _soft_currency_3_earned = value;}
	}
	
	
	public int num_pve_played
	{
		get { return _num_pve_played; }
		set{ _num_pve_played = value;}
	}
	
	public int num_pve_won
	{
		get { return _num_pve_won; }
		set{ _num_pve_won = value;}
	}
	
	
	public int num_pvp_played
	{
		get { return _num_pvp_played; }
		set{ _num_pvp_played = value;}
	}
	
	public int num_pvp_won
	{
		get { return _num_pvp_won; }
		set{ _num_pvp_won = value;}
	}
	
	
	public string special_event_names
	{
		get { return _special_event_names; }
		set{ _special_event_names = value;}
	}
	
	
	public string special_event_types
	{
		get { return _special_event_types; }
		set{ _special_event_types = value;}
	}
	
	
	
	public string ab_test
	{
		get { return _ab_test; }
		set{ _ab_test = value;}
	}
	
	
	public int current_pve_energy
	{
		get { return _current_pve_energy; }
		set{ _current_pve_energy = value;}
	}
	
	public int max_pve_energy
	{
		get { return _max_pve_energy; }
		set{ _max_pve_energy = value;}
	}
	
	public int player_level
	{
		get { return _player_level; }
		set{ _player_level = value;}
	}
	
	public bool tutorial_completed
	{
		get { return _tutorial_completed; }
		set{ _tutorial_completed = value;}
	}
	
	
	public string guild_id
	{
		get { return _guild_id; }
		set{ _guild_id = value;}
	}
	
	public int leaderboard_score
	{
		get { return _leaderboard_score; }
		set{ _leaderboard_score = value;}
	}
	
	public int leaderboard_rank
	{
		get { return _leaderboard_rank; }
		set{ _leaderboard_rank = value;}
	}
	
	public string game_username
	{
		get { return _game_username; }
		set{ _game_username = value;}
	}
	
	public string google_play_services_id
	{
		get { return _google_play_services_id; }
		set{ _google_play_services_id = value;}
	}
	
	public string google_play_services_alias
	{
		get { return _google_play_services_alias; }
		set{ _google_play_services_alias = value;}
	}
	
	public string server_version
	{
		get { return _server_version; }
		set{ _server_version = value;}
	}

	public string first_server_version
	{
		get { return _first_server_version; }
		set{ _first_server_version = value;}
	}
	
	public string legacy_user
	{
		get { return _legacy_user; }
		set{ _legacy_user = value;}
	}
	
	public int num_prestige
	{
		get { return _num_prestige;}
		set{ _num_prestige = value;}
	}

	/// <summary>
	/// Read-only and computed on each read from the Application.platform enum name, for example
	/// Android or IPhonePlayer.
	/// </summary>
	public string platform
	{
		get { return Application.platform.ToString();}
	}

    public string GetOfficerHeadAssetBundleName(string officerCode) {
        // Maps each listed officer code to one of the numbered head bundles and lower-cases the
        // name, so o12 gives officerhead_1. Any code not listed returns an empty string, so
        // callers must handle that result.
        string assetName = string.Empty;

        switch (officerCode) {
            case "o12":
            case "o13":
            case "o14":
            case "o21":
            case "o34":
                assetName = "OfficerHead_1";
                break;
            case "o22":
            case "o25":
            case "o26":
            case "o36":
            case "o476":
                assetName = "OfficerHead_2";
                break;
            case "o28":
            case "o29":
            case "o30":
            case "o31":
                assetName = "OfficerHead_3";
                break;
            case "o40":
            case "o41":
            case "o47":
            case "o105":
            case "o106":
                assetName = "OfficerHead_4";
                break;
            case "o35":
            case "o108":
            case "o109":
            case "o110":
            case "o111":
                assetName = "OfficerHead_5";
                break;
            case "o282":
            case "o283":
            case "o284":
            case "o285":
            case "o286":
                assetName = "OfficerHead_6";
                break;
            case "o33":
            case "o112":
            case "o137":
            case "o278":
            case "o279":
                assetName = "OfficerHead_7";
                break;
            case "o24":
            case "o287":
            case "o291":
            case "o293":
            case "o303":
                assetName = "OfficerHead_8";
                break;
            case "o294":
            case "o295":
            case "o296":
            case "o301":
            case "o314":
                assetName = "OfficerHead_9";
                break;
            case "o27":
            case "o304":
            case "o306":
            case "o307":
            case "o308":
                assetName = "OfficerHead_10";
                break;
            case "o107":
            case "o309":
            case "o311":
            case "o312":
            case "o313":
                assetName = "OfficerHead_11";
                break;
            case "o11":
            case "o433":
            case "o434":
            case "o435":
            case "o477":
                assetName = "OfficerHead_12";
                break;
            case "o37":
            case "o464":
            case "o465":
            case "o466":
            case "o467":
                assetName = "OfficerHead_13";
                break;
            case "o432":
            case "o675":
            case "o676":
            case "o677":
            case "o678":
                assetName = "OfficerHead_14";
                break;
            case "o679":
            case "o680":
            case "o681":
            case "o682":
            case "o824":
                assetName = "OfficerHead_15";
                break;
            case "o475":
                assetName = "OfficerHead_18";
                break;
            case "o825":
            case "o826":
            case "o827":
            case "o828":
            case "o829":
                assetName = "OfficerHead_16";
                break;
            case "o830":
            case "o831":
                assetName = "OfficerHead_17";
                break;

        }
        return assetName.ToLower();
    }

    public void DisableRoomPlaceIndicator()
    {
        // Does nothing when no empty room is selected. Otherwise it hides the placement indicator
        // on that room and clears the selection, so a second call does nothing.
        if (ShipView.Instance()._emptyRoomClicked != null)
        {
            RoomStateMachine roomState = ShipView.Instance()._emptyRoomClicked.GetComponent<RoomStateMachine>();
            roomState.EnableRoomPlaceIndicator(1, 1, false, false);
            ShipView.Instance()._emptyRoomClicked = null;
        }
    }

    public bool HaveEnoughStorage(int command, int research, int power)
    {
        bool isEnough = false;
        // Free space for each resource is the absolute difference between total capacity and the
        // current collectible amount, and all three requests must fit. For example, a command
        // total of 1000 with 700 held leaves 300, so 300 fits and 301 fails.
        if (command <= Mathf.Abs(Hud.Instance()._commandTotal - Hud.Instance()._CollectibleCommand) &&
            research <= Mathf.Abs(Hud.Instance()._researchTotal - Hud.Instance()._CollectibleResearch) &&
            power <= Mathf.Abs(Hud.Instance()._powerTotal - Hud.Instance()._CollectiblePower))
        {
            isEnough = true;
        }
        return isEnough;
    }

    public void SendSupportMail(string email, int topicIndex)
    {
        string _country = Hud.Instance().countryCode;
        // An empty or missing HUD country code falls back to US.
        if (string.IsNullOrEmpty(_country))
            _country = "US";

        string _appVersion = Application.version;
        // First, get the OS.
        string _osName = SystemInfo.operatingSystem.ToString();

        // If we couldn't read any OS information, let the user know that they're using an Android device.
        if (string.IsNullOrEmpty(_osName))
        {
            _osName = "Android";
        }
        string _deviceName = SystemInfo.deviceName;
        // A device name of "<unknown>" is treated like an empty one and replaced by the device
        // model.
        if (string.IsNullOrEmpty(_deviceName) || _deviceName.Equals("<unknown>"))
            _deviceName = SystemInfo.deviceModel;


        Utility.DebugLogError("Zendesk Request Creation Start");
        // The request is opened with a fixed subject and a feedback tag. Its extra info carries
        // the player ID from GetSKUDID on a new line.
        var config = new ZendeskSDK.ZDKRequestCreationConfig
        {
            RequestSubject = "Trexels-2 Feedback",
            Tags = new[] { "feedback" },
            AdditionalRequestInfo = "\n Player ID = " + SessionManager.Instance().GetSKUDID()
        };
        ZendeskSDK.ZDKRequests.ShowRequestCreationWithConfig (config);
    }
  #endregion ANALYTICS
}
