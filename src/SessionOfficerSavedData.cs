/*
 * Keeps the persistent record of purchased officers and moves it between disk, plain
 * SessionOfficerData objects and live SVPlayerStateMachine instances. The shared instance from
 * Instance() owns a root Hashtable. That root holds the per-officer table under
 * "purchasedOfficers" plus a "modifyOfficerSession" flag. loadData decrypts and parses the file
 * into the root and, while the flag reads "0", runs a one-time migration. The update and save
 * methods edit the per-officer table and then call saveData, which serialises the whole root,
 * encrypts it and rewrites the file. Reads go through getOfficerData, which builds a new object
 * each time, so changes persist only through those update and save methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public class SessionOfficerSavedData
{
	/// <summary>
	/// Root table written to disk; after construction, loading or migration its "purchasedOfficers"
	/// entry refers to the same object as purchasedOfficersData.
	/// </summary>
	private Hashtable officerHashSavedData;
	/// <summary>
	/// Maps an officer code to a Hashtable of that officer's saved fields, keyed by the names
	/// getOfficerData reads back.
	/// </summary>
	private Hashtable purchasedOfficersData;
	
	/// <summary>
	/// True only between reading a "0" flag and running the migration in loadData; saveData turns
	/// it into the stored flag, writing 0 while true and 1 otherwise.
	/// </summary>
	private bool modifySessionOnce;
	
	/// <summary>
	/// Backing field for Instance(); created lazily on the first call and shared afterwards.
	/// </summary>
	static SessionOfficerSavedData sessionOfficerData;
	
	/// <summary>
	/// Selects which test isOfficerAvailable applies across the purchased officers.
	/// </summary>
	public enum CHECK_OFFICER_AVAILABILITY{
		PURCHASED,
		SICK,
		TRAINING,
	}
		
	/// <summary>
	/// Links the empty officer table into the root so saveData and loadData see one structure from
	/// the start.
	/// </summary>
	public SessionOfficerSavedData(){
		officerHashSavedData = new Hashtable();
		purchasedOfficersData = new Hashtable();	
		officerHashSavedData["purchasedOfficers"] = purchasedOfficersData;
	}
	
	public static SessionOfficerSavedData Instance()
	{
		if (sessionOfficerData == null) {
			sessionOfficerData = new SessionOfficerSavedData ();			
		}
		return sessionOfficerData;

	}

	/// <summary>
	/// Writes nothing while either table is empty, so a session with no purchased officer never
	/// creates the file. The folder depends on MainDriver.IsInFriendShipView(). "purchasedOfficers"
	/// is reassigned because loadData or ModifySession may have replaced purchasedOfficersData with
	/// another table.
	/// </summary>
	public void saveData(){
		if( officerHashSavedData == null || officerHashSavedData.Count <= 0 ||
			purchasedOfficersData == null || purchasedOfficersData.Count <= 0 )
			return;
		string dataPath = MainDriver.Instance ().IsInFriendShipView () ? FriendSessionManager.Instance ().exportDownloadedSessionFilesLocation : MainDriver.Instance ().GetDataPath() + "/Session/ExtractedDownload";
		dataPath += "/officerHashSavedData.json";

		// After a migration modifySessionOnce is false, so 1 is stored and the next loadData skips
		// ModifySession.
		officerHashSavedData["modifyOfficerSession"] = modifySessionOnce ? 0 : 1;
		officerHashSavedData["purchasedOfficers"] = purchasedOfficersData;
		
		// The whole root is serialised to text and encrypted before writing, so loadData must
		// decrypt before parsing.
		string appendSectionsClosingBracket = AESCryptography.Encrypt(PListManager.SaveHashToString(officerHashSavedData));
		
		PListManager.SaveTextToFile(dataPath, appendSectionsClosingBracket);
	}
	
	/// <summary>
	/// Does nothing when the file is missing, leaving the in-memory tables as they are. A missing
	/// flag counts as "0": a file saved without it triggers ModifySession once, and the following
	/// saveData stores 1 so the migration is not repeated.
	/// </summary>
	public void loadData(){
		string dataPath = MainDriver.Instance ().IsInFriendShipView () ? FriendSessionManager.Instance ().exportDownloadedSessionFilesLocation : MainDriver.Instance ().GetDataPath() + "/Session/ExtractedDownload";
		dataPath += "/officerHashSavedData.json";
		
		if( File.Exists( dataPath ) == true ){
			// Load what is already there
			string decryptedData = AESCryptography.Decrypt(PListManager.ParseJSONFileToString(dataPath));
			PListManager.ParseJSONText(decryptedData, ref officerHashSavedData);

			// Rebinds the officer table to the loaded one so later edits reach the root that
			// saveData writes.
			if( officerHashSavedData.ContainsKey( "purchasedOfficers" ) == true ){
				purchasedOfficersData = officerHashSavedData["purchasedOfficers"] as Hashtable;
			}
			
			if( officerHashSavedData.ContainsKey( "modifyOfficerSession" ) == false ){
				officerHashSavedData["modifyOfficerSession"] = 0;
			}			
			modifySessionOnce = officerHashSavedData["modifyOfficerSession"].ToString() == "0";
			// Cleared before the call so the next save records the migration as done.
			if (modifySessionOnce){
				modifySessionOnce = false;
				ModifySession();	
			}
				
		}	
	}
	
	/// <summary>
	/// psm.code must be both purchased and in the catalogue dictionary: getOfficerData returns null
	/// for unknown codes and the dictionary indexer throws. Saved state fills the variable fields,
	/// while base skills, sight range, uniform colour, unlock level and healing cost come from the
	/// catalogue. InitSpeechBubble runs last, after every field is set.
	/// </summary>
	public void setPlayerDataToPlayerStateMachine( SVPlayerStateMachine psm ){
		SessionOfficerData sod = getOfficerData(psm.code);
		OfficerDataStruct ods = GameInfoController.Instance().GetOfficerDataDict()[psm.code];
		
		psm.categoryCode = sod.categoryCode;
		psm.label = sod.label;
		psm.labelShort = sod.labelShort;
		psm.officerType = sod.officerType;
		psm.health = sod.health;
		psm.maxHealth = sod.maxHealth;
		psm.combatSkills = sod.combatSkills;
		psm.scienceSkills = sod.scienceSkills;
		psm.diplomacySkills = sod.diplomacySkills;
		psm.engineeringSkills = sod.engineeringSkills;
		psm.basecombatSkills = ods.baseCombatSkills;
		psm.basescienceSkills = ods.baseScienceSkill;
		psm.basediplomacySkills = ods.baseDiplomacySkill;
		psm.baseengineeringSkills = ods.baseEngineeringSkill;
  		psm._freePool = sod.isFree;
		psm.isInSickBay = sod.isInSickBay;
		psm.isHealing = sod.isHealing;
		psm.isUnderTraining = sod.isUnderTraining;
		psm.parentRoomRowCol = sod.parentRoomRowCol;
		psm.currentRoomRowCol = sod.currentRoomRowCol;
		psm.gender = sod.gender;
		psm.race = sod.race;
		psm.designation = sod.designation;
		psm.generation = sod.generation;
		psm.finishHealTime = sod.finishHealTime;
		psm.finishTrainTime = sod.finishTrainTime;
		psm.trainingType = sod.trainingType;
		psm.isInFleet = sod.isInFleet;
		// playerState is stored as an int and cast back to the enum here.
		psm.playerState = (Const.CHARACTER_STATE) sod.playerState;
        psm._default = ods.isdefault;
		psm.range = ods.sightRange;
        psm.uniformcolor = ods.uniformColor;
		psm.unlockedLevel = ods.unlockLevel;
		psm.healingCost = ods.healingCost;
        psm.officerDataStruct = ods;
        psm.InitSpeechBubble();
    }

	/// <summary>
	/// Adds an entry built from catalogue defaults only when the code is absent; a repeat purchase
	/// keeps the existing entry but still saves. labelShort is stored under "officerShortName", the
	/// key getOfficerData reads.
	/// </summary>
	public void SaveOfficerPurchased(string officerCode){
		if (purchasedOfficersData.ContainsKey (officerCode) == false) {
			SessionOfficerData sod = GetDefaultData(officerCode);
			
			Hashtable newOfficer = new Hashtable();
			
			newOfficer["code"] = sod.code;
			newOfficer["categoryCode"] = sod.categoryCode;
			newOfficer["label"] = sod.label;
			newOfficer["officerShortName"] = sod.labelShort;
			newOfficer["officerType"] = sod.officerType;
			newOfficer["health"] = sod.health;
			newOfficer["maxHealth"] = sod.maxHealth;
			newOfficer["combatSkills"] = sod.combatSkills;
			newOfficer["scienceSkills"] = sod.scienceSkills;
			newOfficer["diplomacySkills"] = sod.diplomacySkills;
			newOfficer["engineeringSkills"] = sod.engineeringSkills;
			newOfficer["actionPoints"] = sod.actionPoints;
			newOfficer["isFree"] = sod.isFree;
			newOfficer["isInSickBay"] = sod.isInSickBay;
			newOfficer["isUnderTraining"] = sod.isUnderTraining;
			newOfficer["parentRoomRowCol"] = sod.parentRoomRowCol;
			newOfficer["currentRoomRowCol"] = sod.currentRoomRowCol;
			newOfficer["gender"] = sod.gender;
			newOfficer["race"] = sod.race;
			newOfficer["designation"] = sod.designation;
			newOfficer["generation"] = sod.generation;
			newOfficer["finishHealTime"] = sod.finishHealTime;
			newOfficer["finishTrainTime"] = sod.finishTrainTime;
			newOfficer["trainingType"] = sod.trainingType;
			newOfficer["isHealing"] = sod.isHealing;
			newOfficer["isInFleet"] = sod.isInFleet;
			newOfficer["playerState"] = sod.playerState;
			newOfficer["jobAssigned"] = sod.jobAssigned;
			newOfficer["shipAssigned"] = sod.shipAssigned;
			
			// New entries are marked unlocked and purchased at once.
			newOfficer["isUnlocked"] = true;
			newOfficer["isPurchased"] = true;
			newOfficer["isEngagedInStory"] = sod.isEngagedInStory;

            purchasedOfficersData.Add (officerCode, newOfficer);
		} else {
			// Already Purchased;
		}
		
		saveData();
	}
		
	/// <summary>
	/// Returns without saving for codes that are not purchased. Skill values are not written, so
	/// stored skills keep whatever saveOfficerSkills or the other overload last put there. Range,
	/// uniform colour, unlock level and the unlocked and purchased flags are written only by this
	/// overload.
	/// </summary>
	public void UpdateOfficerData(SVPlayerStateMachine svpsm){
		if( purchasedOfficersData.ContainsKey(svpsm.code) == false ){
			return;
		}
		
		Hashtable officerData = purchasedOfficersData[svpsm.code] as Hashtable;
		OfficerDataStruct ods = GameInfoController.Instance().GetOfficerDataDict()[svpsm.code];

		officerData["code"] = svpsm.code;
		officerData["categoryCode"] = svpsm.categoryCode;
		officerData["label"] = svpsm.label;
		officerData["officerShortName"] = svpsm.labelShort;
		officerData["officerType"] = svpsm.officerType;
		// Clamps the live object too: health 120 with maxHealth 100 leaves both the machine and
		// the stored value at 100.
		if (svpsm.health > svpsm.maxHealth)
			svpsm.health = svpsm.maxHealth;
		officerData["health"] = svpsm.health;
		officerData["maxHealth"] = svpsm.maxHealth;
		officerData["actionPoints"] = svpsm.actionPoints;
		officerData["isFree"] = svpsm._freePool;
		officerData["isInSickBay"] = svpsm.isInSickBay;
		officerData["isUnderTraining"] = svpsm.isUnderTraining;
		officerData["parentRoomRowCol"] = svpsm.parentRoomRowCol;
		officerData["currentRoomRowCol"] = svpsm.currentRoomRowCol;
		officerData["range"] = svpsm.range;
		officerData["gender"] = svpsm.gender;
		officerData["race"] = svpsm.race;
		officerData["designation"] = svpsm.designation;
		officerData["generation"] = svpsm.generation;
        officerData["uniformcolor"] = svpsm.uniformcolor;
		officerData["unlockedLevel"] = svpsm.unlockedLevel;
		officerData["finishHealTime"] = svpsm.finishHealTime;
		officerData["finishTrainTime"] = svpsm.finishTrainTime;
		officerData["trainingType"] = svpsm.trainingType;
		officerData["isHealing"] = svpsm.isHealing;
		officerData["isInFleet"] = svpsm.isInFleet;
		officerData["playerState"] = (int)svpsm.playerState;
		officerData["jobAssigned"] = svpsm.jobAssigned;
		officerData["shipAssigned"] = svpsm.shipAssigned;
		officerData["isUnlocked"] = svpsm.isUnlocked;
		officerData["isPurchased"] = svpsm.isPurchased;
		officerData["isEngagedInStory"] = svpsm.isEngagedInStory;
		
		saveData();
		
	}
	
	/// <summary>
	/// Has no presence check, so sod.code must already be in the officer table. It writes all four
	/// skills and leaves the range, colour, unlock and purchase keys untouched.
	/// </summary>
	public void UpdateOfficerData( SessionOfficerData sod ){
		Hashtable officerData = purchasedOfficersData[sod.code] as Hashtable;
		OfficerDataStruct ods = GameInfoController.Instance().GetOfficerDataDict()[sod.code];

		officerData["code"] = sod.code;
		officerData["categoryCode"] = sod.categoryCode;
		officerData["label"] = sod.label;
		officerData["officerShortName"] = sod.labelShort;
		officerData["officerType"] = sod.officerType;
		officerData["health"] = sod.health;
		officerData["maxHealth"] = sod.maxHealth;
		officerData["combatSkills"] = sod.combatSkills;
		officerData["scienceSkills"] = sod.scienceSkills;
		officerData["diplomacySkills"] = sod.diplomacySkills;
		officerData["engineeringSkills"] = sod.engineeringSkills;
		officerData["actionPoints"] = sod.actionPoints;
		officerData["isFree"] = sod.isFree;
		officerData["isInSickBay"] = sod.isInSickBay;
		officerData["isUnderTraining"] = sod.isUnderTraining;
		officerData["parentRoomRowCol"] = sod.parentRoomRowCol;
		officerData["currentRoomRowCol"] = sod.currentRoomRowCol;
		officerData["gender"] = sod.gender;
		officerData["race"] = sod.race;
		officerData["designation"] = sod.designation;
		officerData["generation"] = sod.generation;
		officerData["finishHealTime"] = sod.finishHealTime;
		officerData["finishTrainTime"] = sod.finishTrainTime;
		officerData["trainingType"] = sod.trainingType;
		officerData["isHealing"] = sod.isHealing;
		officerData["isInFleet"] = sod.isInFleet;
		officerData["playerState"] = sod.playerState;
		officerData["jobAssigned"] = sod.jobAssigned;
		officerData["shipAssigned"] = sod.shipAssigned;
		officerData["isEngagedInStory"] = sod.isEngagedInStory;
	
		saveData();
	}

	/// <summary>
	/// Builds a fresh record from the catalogue entry; the code must exist there or the dictionary
	/// indexer throws. Health starts full, with health and maxHealth both set to healthPoints, and
	/// room positions are empty strings rather than the constructor's "0,0".
	/// </summary>
	public SessionOfficerData GetDefaultData(string officerCode){
		SessionOfficerData sod = new SessionOfficerData();

		OfficerDataStruct ods = GameInfoController.Instance().GetOfficerDataDict()[officerCode];
		
		sod.code = ods.code;
		sod.categoryCode = ods.categoryCode;
		sod.label = ods.label;
		sod.labelShort = ods.officerShortName;
		sod.health = ods.healthPoints;
		sod.maxHealth = ods.healthPoints;
		sod.combatSkills = ods.baseCombatSkills;
		sod.scienceSkills = ods.baseScienceSkill;
		sod.diplomacySkills = ods.baseDiplomacySkill;
		sod.engineeringSkills = ods.baseEngineeringSkill;
		sod.actionPoints = ods.actionPoints;
		sod.isFree = false;
		sod.isHealing = false;
		sod.isInSickBay = false;
		sod.isUnderTraining = false;
		sod.parentRoomRowCol = string.Empty;
		sod.currentRoomRowCol = string.Empty;
		sod.gender = ods.gender;
		sod.race = ods.race;
		sod.designation = ods.designation;
		sod.generation = ods.generation;

		sod.finishHealTime = 0;
		sod.finishTrainTime = 0;
		sod.trainingType = 0;
		sod.isInFleet = false;
		sod.jobAssigned = string.Empty;
		sod.shipAssigned = string.Empty;
		sod.job = string.Empty;

		sod.playerState = 0;

		return sod;
	}
	
	/// <summary>
	/// This and the following save methods change only officers already in the table and ignore
	/// unknown keys, yet still call saveData in every case.
	/// </summary>
	public void saveOfficerTrainingUpdate(string key, bool isTraining, int trainingType, int traininigTime){
		if (purchasedOfficersData.Contains (key)) {
			Hashtable officer = (Hashtable)purchasedOfficersData[key];
			officer["isUnderTraining"] = isTraining;
			officer["finishTrainTime"] = traininigTime;
			officer["trainingType"] = trainingType;
		}
		
		saveData();
	}
	
	public void saveOfficerInFleet(string key, bool isInfleet){
		if (purchasedOfficersData.Contains (key)) {
			Hashtable officer = (Hashtable)purchasedOfficersData[key];
			officer["isInFleet"] = isInfleet;
		}
		
		saveData ();
	}
	
	public void saveOfficerHealth(string key, int health){
		if (purchasedOfficersData.Contains (key)) {
			Hashtable officer = (Hashtable)purchasedOfficersData[key];
			officer["health"] = health;
		}
		
		saveData ();
	}
		
	/// <summary>
	/// isDefault is written only when true, so an existing true value is never cleared here.
	/// </summary>
	public void saveOfficerPurchased(string key, bool isDefault = false){
		if (purchasedOfficersData.Contains (key)) {
			Hashtable officer = (Hashtable)purchasedOfficersData[key];
			officer["isPurchased"] = true;
			if( isDefault )
				officer["isDefault"] = isDefault;
		}
		
		saveData();
	}
		
	public void savePlayerUnlockedData(string key){
		if (purchasedOfficersData.Contains (key)) {
			Hashtable officer = (Hashtable)purchasedOfficersData[key];
			officer["isUnlocked"] = true;
		}
		
		saveData();
	}
		
	/// <summary>
	/// Adds deltas rather than replacing: a stored combat value of 5 with combat 3 becomes 8. Zero
	/// or negative deltas are skipped, so skills cannot be lowered through this method.
	/// </summary>
	public void saveOfficerSkills(string key, int combat, int science, int engineering, int diplomacy){
		if (purchasedOfficersData.Contains (key)) {
			Hashtable officer = (Hashtable)purchasedOfficersData[key];
			if( diplomacy > 0 )
				officer["diplomacySkills"] = int.Parse( officer["diplomacySkills"].ToString() ) + diplomacy;
			if( engineering > 0 )
				officer["engineeringSkills"] = int.Parse( officer["engineeringSkills"].ToString() ) + engineering;
			if( combat > 0 )
				officer["combatSkills"] = int.Parse( officer["combatSkills"].ToString() ) + combat;
			if( science > 0 )
				officer["scienceSkills"] = int.Parse( officer["scienceSkills"].ToString() ) + science;
		}
		
		saveData();
	}

	/// <summary>
	/// Read-modify-write through a fresh copy: the officer must be purchased, and every field
	/// getOfficerData fills is written back by UpdateOfficerData.
	/// </summary>
	public void ClearOfficerAssignedShipData( string officerCode ){
		SessionOfficerData sod = getOfficerData(officerCode);
		sod.shipAssigned = string.Empty;
		UpdateOfficerData(sod);	
	}

	/// <summary>
	/// Counts officers with health above 0 and no job or ship. FleetSetup needs at least one and
	/// System at least two. With one idle officer, System returns true and FleetSetup returns
	/// false; any other scene returns false.
	/// </summary>
	public bool OfficerUnavailableForTutorial( string targetScene ){
		bool disable = false;
	
		List<string> officersCodeList = new List<string> ();
		
		foreach (string key in purchasedOfficersData.Keys) {
			SessionOfficerData sod = getOfficerData(key);
			if( sod.health > 0 && sod.jobAssigned == string.Empty && sod.shipAssigned == string.Empty ){
				officersCodeList.Add( sod.code );
			}
		}

		if( targetScene == Const.SCENE.FleetSetup.ToString() && officersCodeList.Count < 1 ){
			disable = true;
		}

		if( targetScene == Const.SCENE.System.ToString() && officersCodeList.Count < 2 ){
			disable = true;
		}
		
		return disable;
	}

	/// <summary>
	/// Returns true as soon as one officer matches, and false for every option on an empty table.
	/// PURCHASED matches any entry, SICK needs health 0, sick bay or healing, and TRAINING needs
	/// isUnderTraining.
	/// </summary>
	public bool isOfficerAvailable(CHECK_OFFICER_AVAILABILITY checkFor){
		bool avail = false;
		
		foreach (string key in purchasedOfficersData.Keys) {
			SessionOfficerData sod = Instance().getOfficerData(key);
			
			if (checkFor == CHECK_OFFICER_AVAILABILITY.PURCHASED) {
				avail = true;
				break;
			} else if (checkFor == CHECK_OFFICER_AVAILABILITY.SICK) {
				if (sod.health == 0 || sod.isInSickBay || sod.isHealing) {
					avail = true;
					break;
				}
			} else if (checkFor == CHECK_OFFICER_AVAILABILITY.TRAINING) {
				if (sod.isUnderTraining) {
					avail = true;
					break;
				}
			}
		}
		
		return avail;
	}
	
	/// <summary>
	/// Returns null for an empty table or an unknown code, otherwise a new object filled from the
	/// stored entry; callers must persist edits through UpdateOfficerData. race, designation,
	/// generation, officerType, actionPoints and isEngagedInStory are not read here, so they keep
	/// the constructor defaults.
	/// </summary>
	public SessionOfficerData getOfficerData(string code){
		
		if (purchasedOfficersData == null || purchasedOfficersData.Count <= 0) {
			return null;
		} 
		
		SessionOfficerData sod = null;
		if (purchasedOfficersData.Contains (code)) {
			sod = new SessionOfficerData ();
			Hashtable officer = (Hashtable)purchasedOfficersData [code];
			
			sod.code = officer ["code"].ToString ();
			sod.categoryCode = officer ["categoryCode"].ToString ();
			sod.label = officer ["label"].ToString ();

			// When no short name was stored it falls back to the first space-separated word of the
			// label, so "Chief Engineer" gives "Chief".
			if (officer.Contains ("officerShortName") && officer["officerShortName"] != null) {
				sod.labelShort = officer ["officerShortName"].ToString ();	
			} else {
				string[] tokens = sod.label.Split( new char[]{' '} );
				sod.labelShort = tokens[0];
			}

			sod.health = int.Parse (officer ["health"].ToString ());
			sod.maxHealth = int.Parse (officer ["maxHealth"].ToString ());
			sod.combatSkills = int.Parse (officer ["combatSkills"].ToString ());
			sod.scienceSkills = int.Parse (officer ["scienceSkills"].ToString ());
			sod.diplomacySkills = int.Parse (officer ["diplomacySkills"].ToString ());
			sod.engineeringSkills = int.Parse (officer ["engineeringSkills"].ToString ());
			sod.isFree = bool.Parse (officer ["isFree"].ToString ());
			sod.isHealing = bool.Parse (officer ["isHealing"].ToString ());
			sod.isInSickBay = bool.Parse (officer ["isInSickBay"].ToString ());
			sod.isUnderTraining = bool.Parse (officer ["isUnderTraining"].ToString ());
			sod.parentRoomRowCol = officer ["parentRoomRowCol"].ToString ();
			sod.currentRoomRowCol = officer ["currentRoomRowCol"].ToString ();
			sod.gender = officer ["gender"].ToString ();
			sod.finishHealTime = int.Parse (officer ["finishHealTime"].ToString ());
			sod.finishTrainTime = int.Parse (officer ["finishTrainTime"].ToString ());
			sod.trainingType = int.Parse (officer ["trainingType"].ToString ());
			sod.isInFleet = bool.Parse (officer ["isInFleet"].ToString ());
			sod.jobAssigned = officer ["jobAssigned"].ToString ();
			sod.shipAssigned = officer ["shipAssigned"].ToString ();
			// job prefers the job assignment and falls back to the ship, so an officer with both
			// reports the job.
			if(officer ["jobAssigned"].ToString () != string.Empty )
				sod.job = officer ["jobAssigned"].ToString ();
			else if( officer ["shipAssigned"].ToString () != string.Empty )
				sod.job = officer ["shipAssigned"].ToString ();
			else
				sod.job = string.Empty; 
			sod.playerState = int.Parse (officer ["playerState"].ToString ());
		} else {
			return null;
		}
		
		return sod;
	}

	/// <summary>
	/// Empties only the root; purchasedOfficersData keeps its entries but is no longer linked, and
	/// saveData writes nothing while the root is empty.
	/// </summary>
	public void ClearSavedData(){
		officerHashSavedData.Clear();
	}

	public bool IsPurchased(string officerCode){
		bool isPurchased = false;
		isPurchased = purchasedOfficersData.ContainsKey(officerCode);
		return isPurchased;
	}

    /// <summary>
    /// Returns the live table, not a copy; edits made through it are written on the next saveData.
    /// </summary>
    public Hashtable GetAllOfficersHashtable()
    {
        return purchasedOfficersData;
    }
    


	/// <summary>
	/// Runs the one-time migration. It scans entries stored directly in the root and keeps
	/// Hashtables whose isPurchased or isUnlocked is true. Their obsolete keys are stripped by
	/// GetUpdatedHash, and together they become the new officer table. Everything else in the root,
	/// including the prior "purchasedOfficers" table unless it passes the same test, is dropped,
	/// and the flag string is carried across the Clear.
	/// </summary>
	private void ModifySession(){
		Hashtable updatedOfficerData = new Hashtable();
		
		foreach (string key in officerHashSavedData.Keys) {
			Hashtable officerData = officerHashSavedData[key] as Hashtable;
			if(officerData == null ) continue;
			if( officerData.ContainsKey("isPurchased") || officerData.ContainsKey("isUnlocked")){
				bool isPurchased = bool.Parse(officerData["isPurchased"].ToString ());
				bool isUnlocked = bool.Parse(officerData["isUnlocked"].ToString ());
				
				if( isPurchased || isUnlocked) {
					updatedOfficerData.Add(key, GetUpdatedHash(officerData));
				}
			}
		}
		
		string Sod = officerHashSavedData ["modifyOfficerSession"].ToString ();
		officerHashSavedData.Clear();
		
		purchasedOfficersData = updatedOfficerData;
		officerHashSavedData ["purchasedOfficers"] = purchasedOfficersData;
		officerHashSavedData ["modifyOfficerSession"] = Sod;
	}
	
	/// <summary>
	/// Removes the listed keys in place and returns the same instance. It also drops isPurchased
	/// and isUnlocked, the keys ModifySession just used to choose the entry.
	/// </summary>
	private Hashtable GetUpdatedHash(Hashtable data){
		data.Remove("basescienceSkills");
		data.Remove("strSBSuccess");
		data.Remove("repaircost");
		data.Remove("strSBInit");
		data.Remove("unlockedLevel");
        data.Remove("uniformcolor");
		data.Remove("isDefault");
		data.Remove("cost");
		data.Remove("rarity");
		data.Remove("generation");
		data.Remove("isPurchased");
		data.Remove("colourNumber");
		data.Remove("reviveCost");
		data.Remove("basediplomacySkills");
		data.Remove("baseengineeringSkills");
		data.Remove("isUnlocked");
		data.Remove("range");
		data.Remove("strSBFailure");
		data.Remove("basecombatSkills");
		data.Remove("officerSpecialAbilities");
		data.Remove("colorCode");
		return data;
	}

}
