/*
 * Loads a JSON game-data file into a root Hashtable once, then turns its entity groups into typed
 * dictionaries and lists that callers reach through the shared object returned by Instance(). If
 * MainDriver's bGameInfoLoaded flag is already set, ReadGameInfo goes straight to the callback.
 * Otherwise it empties the previous collections, parses the file, reads the top-level sections,
 * builds quests, initialises master values and hands off to FilterGameInfo. FilterGameInfo sends
 * each group, by its code, to a Filter method, then sets the flag and invokes the callback. Most
 * Filter methods skip entries whose status is "0", flatten the cost array into keys and store
 * structs by code.
 */
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// A class that reads and loads gameinfo.
/// </summary>
public class GameInfoController  {

		/// <summary>
		/// Assigned in ReadGameInfo. FilterGameInfo sets the loaded flag through this field, so it
		/// depends on ReadGameInfo having run first.
		/// </summary>
		private MainDriver mainDriver = null;
		
		//root hashtable containg gameinfo
		private Hashtable gameinfoHash;
		
		//array of entity groups e.g oc1,oc2
		private ArrayList entityGroups;
		
		//Hashtable containing master values
		private Hashtable masterValues;
		
		//array representation of levels data	
		private ArrayList levelsData;
		
		//arrayList representation of quests data	
		private ArrayList questsData;
		
		//dictionary of rooms data
		private Dictionary<string, RoomDataStruct> _roomsDataDict;
		
		//dictionary of ships data
		private Dictionary<string, ShipDataStruct> _shipsDataDict;
		
		//dictionary of officers data
		private Dictionary<string, OfficerDataStruct> _officersDataDict;
		
		//dictionary of quests data
		private Dictionary<string, Quest> _questDataDict;
		
		//dictionary of planets data
		private Dictionary<string, PlanetDataStruct> _planetsDataDict;
		
		//dictionary of awayMissionMaps data
		private Dictionary<string, AwayMissionMapStruct> _awaymissionMapsDict;
		
		//dictionary of crews data
		private Dictionary<string, CrewDataStruct> _crewDataDict;
		
		//dictionary of ShipUpgradeData
		private Dictionary<string, ShipUpgradeData> _shipUpgradeDataDict;
		
		//dictionary of TrainingCost
		private Dictionary<string, TrainingCost> _trainingCostDict;
		
		//dictionary of InteractibleData
		private Dictionary<string, InteractibleData> _interactibleDataDict;
		
		//dictionary of AchievementData
		private Dictionary<string, Achievement> _achievementDataDict;
		
		//dictionary of OfficerAbilities
		private Dictionary<string, OfficerAbilityData> _officerAbilityDataDict;
		
		//dictionary of shopDataStruct
		private Dictionary<string, ShopItemCommonStruct> _purchaseDataDict;
	
		//list of ShopDetail
		private List<StructShopDetail> _shopStructDetailList;
		
		//list of Combo packs
		private List<ComboPackDataClass> _comboPackDataList;
	
		//list of multipliers
		private List<MultiplierPackDataClass> _multiplierPackDataList;

		//list of all possible achievements data
		private List<Achievement> _allPossibleAchievements;

		/// <summary>
		/// Filled from groups oc14, oc25 and oc29. These lists are not keyed, so unlike the
		/// dictionaries they keep duplicate entries.
		/// </summary>
		private List<FBBotDataStruct> _fbBotDataList;
        private List<StructDailyRewardData> _dailyRewardDataList;
        private List<FloorHazardData> _floorHazardDataList;

        /// <summary>
        /// Created lazily on the first Instance() call and then returned to every caller, so every
        /// collection below is state shared across the game.
        /// </summary>
        private static GameInfoController gameInfo = null;
		public static GameInfoController Instance() {

				if(null == gameInfo) {
					gameInfo = new GameInfoController ();
				}
				return gameInfo;
		}
		//load gameinfo file in mainmemory and converts to a dictionary
		//call back is called when file copy and conversion get completed
		public void ReadGameInfo(string filePath,MainDriver.CallBack callBack = null) {
			// Kept in the field because FilterGameInfo, called at the end of this method, reads it
			// to set bGameInfoLoaded.
			mainDriver = MainDriver.Instance ();
			// On a repeat call the parsing is skipped but the callback still fires, so callers get
			// it on both the cached path and the loading path.
			if (mainDriver.bGameInfoLoaded) {
				if (callBack != null) {
					callBack.Invoke ();
				}
				return;
			}

            //Remove dictionaries from memory
            ClearGameinfoDataDictionaries();

			//convert gameinfo.json to PlainHashtable
			PListManager.ParseJSONFile (filePath,ref gameinfoHash);
			//get all entity enroups
			entityGroups = gameinfoHash["entityGroups"] as ArrayList;
			// The as-casts give null instead of throwing when a section has another type.
			// entityGroups and questsData are later iterated without a null check, so those two
			// sections must be present as arrays.
			masterValues = gameinfoHash["masterValues"] as Hashtable;
			levelsData = gameinfoHash["levels"] as ArrayList;
			// FilterQuest reads questsData, so this assignment has to come before that call.
			questsData = gameinfoHash["quests"] as ArrayList;
			//filter quests
			FilterQuest();
			//load master values
			MVController.Instance().Init();
			//convert arraylist to dictionaries for easy accesssing of gameinfo
			FilterGameInfo(callBack);
		}

		/// <summary>
		/// Sends each entity group, by its "code" entry, to the matching Filter method; codes with
		/// no case are ignored. It must run after ReadGameInfo has set entityGroups and mainDriver.
		/// The callback is passed through so that it fires only after every group is built.
		/// </summary>
		public void FilterGameInfo(MainDriver.CallBack callBack = null) {
			// Groups are processed in file order. A code that appears twice replaces the earlier
			// dictionary for most Filter methods, but FilterInteractibles adds to its existing
			// dictionary instead.
			for(int i=0; i< entityGroups.Count; i++ ) {
				Hashtable entityGroup = entityGroups[i] as Hashtable;
				// Every group must carry a "code" entry. The codes oc6, oc7, oc8, oc9, oc10, oc17,
				// oc18 and oc21 all go to FilterInteractibles, which merges them into one shared
				// dictionary.
				switch(entityGroup["code"].ToString()){
					case "oc1":	
						FilterRoom(entityGroup);
						break;
					case "oc2":
						FilterShips(entityGroup);
						break;
					case "oc3":	
						FilterOfficers(entityGroup);
						break;
					case "oc4":	
						FilterPlanets(entityGroup);
						break;
					case "oc12": 
						FilterAwayMissionMapData(entityGroup);
						break;
					case "oc13":	
						FilterCrews(entityGroup);
						break;
					case "oc15":	
						FilterShipUpgrades(entityGroup);
						break;
					case "oc11":
						FilterTrainingItems(entityGroup);
						break;
					case "oc6": 
						FilterInteractibles(entityGroup);
						break;
					case "oc7": 
						FilterInteractibles(entityGroup);
						break;
					case "oc8": 
						FilterInteractibles(entityGroup);
						break;
					case "oc9": 
						FilterInteractibles(entityGroup);
						break;
					case "oc10": 
						FilterInteractibles(entityGroup);
						break;
					case "oc20": 
						FilterAchievements(entityGroup);
						break;
					case "oc17": 
						FilterInteractibles(entityGroup);
						break;
					case "oc18": 
						FilterInteractibles(entityGroup);
						break;
					case "oc19": 
						FilterOfficerAbilities(entityGroup);
						break;
					case "oc21": 
						FilterInteractibles(entityGroup);
						break;
					case "oc22": 
						FilterShopList(entityGroup);
					break;

                    //fb bots
                case "oc14":
                FilterFbBotData(entityGroup);
                break;

                    //daily rewards
                    case "oc25":
                    FilterDailyRewardData(entityGroup);
                    break;

                    //floor hazards
                    case "oc29":
                    FilterFloorHazardList(entityGroup);
                    break;
				}
			}

			//set game info loaded flag for no redownload the game info
			mainDriver.bGameInfoLoaded = true;



			Utility.LoagLoadingFlow ("Loading ======== FilterGameInfo bGameInfoLoaded", false);
			// The callback runs after bGameInfoLoaded is set, so code inside it already sees the
			// data as loaded.
			if(callBack != null)  {
				callBack.Invoke();
			}
		}
		
		/// <summary>
		/// Gets the type of the room resource based on the room code.
		/// </summary>
		/// <returns>The room resource type based on code.</returns>
		/// <param name="roomCode">Room code.</param>
		public int GetRoomResourceTypeBasedOnCode(string roomCode) {
			// The indexer throws KeyNotFoundException for a code that is not in the dictionary.
			// That includes rooms skipped by FilterRoom because their status was "0".
			RoomDataStruct roomData = _roomsDataDict[roomCode];
			int roomResourceType = 0;
			// Maps the room type string to a number. For example, "Research" gives 1, and any type
			// other than the three named ones gives 3.
			switch(roomData.roomType) {
				case "Command":
					roomResourceType = 0;
					break;
				case "Research":
					roomResourceType = 1;
					break;
				case "Power":
					roomResourceType = 2;
					break;
				default:
					roomResourceType = 3;
					break;
			}
			return roomResourceType;
		}
		
		/// <summary>
		/// Reads the cost based on type.
		/// </summary>
		/// <returns>Cost Object</returns>
		/// <param name="costArray">Cost array.</param>
		/// <param name="costType">Cost type.</param>
		public Cost ReadCostBasedOnType(ArrayList costArray, string costType) {
			// Reads only the first element of the cost array. For [{cost:{...}, income:{...}}] and
			// costType "income", the income hash is wrapped in a Cost. A missing type reaches the
			// Cost constructor as null.
			return new Cost(((Hashtable)costArray[0])[costType] as Hashtable);
		}
		
		/// <summary>
		/// Does the same lookup as ReadCostBasedOnType but returns the raw hash. The Filter methods
		/// write that hash back into the entity so the struct constructors can read it by key.
		/// </summary>
		private Hashtable ReadCostHashBasedOnType(ArrayList costArray, string costType) {
			return ((Hashtable)costArray[0])[costType] as Hashtable;
		}

		/// <summary>
		/// Returns the level_id of the first entry whose count is above zero, or 0 when no entry
		/// qualifies or the list is empty. For example, [{level_id:3,count:0},{level_id:5,count:2}]
		/// gives 5. The list order decides the result, not the smallest level_id.
		/// </summary>
		public int getUnlockLevel(ArrayList unlockLevelData){
			int tempMinLevel=0;
			for (int i = 0; i < unlockLevelData.Count; i++) {
				Hashtable unlockLevels = unlockLevelData [i] as Hashtable;
				               
				// Both count and level_id go through Int32.Parse, so a non-numeric value throws
				// FormatException.
				int count = Int32.Parse (unlockLevels ["count"].ToString ());
				if (count > 0) {
					tempMinLevel = Int32.Parse (unlockLevels["level_id"].ToString());
					break;
				}
			}
			return tempMinLevel;
		}
		
		/// <summary>
		/// Gets the updated unlock levels.
		/// </summary>
		/// <returns>updated unlock levels(count > 0).</returns>
		/// <param name="unlockLevelData">Unlock level data.</param>
		private ArrayList getUpdatedUnlockLevels(ArrayList unlockLevelData) {
			// Keeps the entries with a count above zero, in their original order, in a new list.
			// The input list itself is not changed.
			ArrayList updatedUnlockLevelData = new ArrayList();
			for (int i = 0; i < unlockLevelData.Count; i++) {
				Hashtable unlockLevels = unlockLevelData [i] as Hashtable;
				int count = Int32.Parse (unlockLevels ["count"].ToString ());
				if (count > 0) {
					updatedUnlockLevelData.Add(unlockLevels);
				} 
			}
			return updatedUnlockLevelData;
		}
		
		/// <summary>
		/// Gets the training cost.
		/// </summary>
		/// <returns>The training cost.</returns>
		/// <param name="trainingType">Training type.</param>
		public TrainingCost GetTrainingCost(ShipView.TrainingType trainingType) {
			string trainingCode = string.Empty;
			// Maps each training type to the code that FilterTrainingItems stores it under. The
			// dictionary only ever holds these five codes.
			switch(trainingType) {
				case ShipView.TrainingType.Combat:
					trainingCode = "o19";
					break;
				case ShipView.TrainingType.Science:
					trainingCode = "o54";
					break;
				case ShipView.TrainingType.Diplomacy:
					trainingCode = "o52";
					break;
				case ShipView.TrainingType.Engineering:
					trainingCode = "o53";
					break;
				case ShipView.TrainingType.Special:
					trainingCode = "o61";
					break;
			}
		 
			// The indexer throws KeyNotFoundException if that code was absent from the loaded data
			// or marked deleted there.
			return GetTrainingCostDict()[trainingCode];
		}
		
		/// <summary>
		/// Rebuilds the room dictionary from scratch on each call. Each room's cost array and
		/// unlock levels are expanded in place on the parsed Hashtable before RoomDataStruct is
		/// built from it.
		/// </summary>
		private void FilterRoom(Hashtable hashData) {
			ArrayList roomsData = hashData["entities"] as ArrayList;
			_roomsDataDict = new Dictionary<string, RoomDataStruct>();
			for (int i = 0; i < roomsData.Count; i++) {
				Hashtable roomData = roomsData[i] as Hashtable;
				// Status "0" marks a deleted entry. Such entries are skipped entirely and never
				// reach the dictionary.
				bool isDeleted = roomData["status"].ToString()=="0";
				if(isDeleted) continue;
				ArrayList roomCost = roomData["cost"] as ArrayList;
				// All six sub-hashes are read before "cost" is removed, because they all come from
				// the array stored under that key.
				Hashtable _cost = ReadCostHashBasedOnType(roomCost, "cost");
				Hashtable _income = ReadCostHashBasedOnType(roomCost, "income");
				Hashtable _recurringIncome = ReadCostHashBasedOnType(roomCost, "recurringIncome");
				Hashtable _repairCost = ReadCostHashBasedOnType(roomCost, "repaircost");
				Hashtable _upgradeCost = ReadCostHashBasedOnType(roomCost, "upgradeCost");
				Hashtable _unlockCost = ReadCostHashBasedOnType(roomCost, "unlock");
				// "cost" is removed first because Hashtable.Add throws ArgumentException on an
				// existing key. The other keys are added directly, so the raw entity must not
				// already carry any of them.
				roomData.Remove("cost");
				roomData.Add("cost", _cost);
				roomData.Add("income", _income);
				roomData.Add("recurringIncome", _recurringIncome);
				roomData.Add("repaircost", _repairCost);
				roomData.Add("upgradeCost", _upgradeCost);
				roomData.Add("unlock", _unlockCost);
				//for filtering locked levels.
				ArrayList updatedUnlockLevels = getUpdatedUnlockLevels(roomData["levels"] as ArrayList);
				roomData.Remove("levels");
				roomData.Add("levels", updatedUnlockLevels);
				// Computed from the filtered list, so the value is the first remaining entry's
				// level_id, or 0 when no entry remains.
				roomData.Add("unlockLevel", getUnlockLevel(updatedUnlockLevels));
				//disable item if locked level data not there.
				if(updatedUnlockLevels.Count == 0) {
					// The room is still added to the dictionary, but marked disabled. Entries with
					// status "0" in the data are different: they were skipped above.
					roomData["status"] = "0";
				}
				RoomDataStruct roomDataStruct = new RoomDataStruct(roomData);
				// Dictionary.Add throws on a duplicate code, so codes must be unique within the
				// group.
				_roomsDataDict.Add(roomDataStruct.code, roomDataStruct);
			}
		}
		
		/// <summary>
		/// Expands ship costs the same way FilterRoom does, with resale in place of the room-only
		/// cost keys.
		/// </summary>
		private void FilterShips(Hashtable hashData) {
			ArrayList shipsData = hashData["entities"] as ArrayList;
			_shipsDataDict = new Dictionary<string, ShipDataStruct>();
			for (int i = 0; i < shipsData.Count; i++) {
				Hashtable shipData = shipsData[i] as Hashtable;
				bool isDeleted = shipData["status"].ToString()=="0";
				if(isDeleted) continue;
				ArrayList shipCost = shipData["cost"] as ArrayList;
				Hashtable _cost = ReadCostHashBasedOnType(shipCost, "cost");
				Hashtable _repairCost = ReadCostHashBasedOnType(shipCost, "repaircost");
				Hashtable _resale = ReadCostHashBasedOnType(shipCost, "resale");
				Hashtable _unlock = ReadCostHashBasedOnType(shipCost, "unlock");
				Hashtable _income = ReadCostHashBasedOnType(shipCost, "income");
				shipData.Remove("cost");
				shipData.Add("cost", _cost);
				shipData.Add("income", _income);
				shipData.Add("repaircost", _repairCost);
				shipData.Add("resale", _resale);
				shipData.Add("unlock", _unlock);
				// The levels list is kept unfiltered here. getUnlockLevel already ignores
				// zero-count entries, so unlockLevel matches what filtering would give.
				shipData.Add("unlockLevel", getUnlockLevel(shipData["levels"] as ArrayList));
				ShipDataStruct shipDataStruct = new ShipDataStruct(shipData);
				_shipsDataDict.Add(shipDataStruct.code, shipDataStruct);
			}
		}
		
		/// <summary>
		/// Officers keep only cost and repaircost from the cost array, plus the computed
		/// unlockLevel.
		/// </summary>
		public void FilterOfficers(Hashtable hashData) {
			ArrayList officersData = hashData["entities"] as ArrayList;
			_officersDataDict = new Dictionary<string, OfficerDataStruct>();
			for (int i = 0; i < officersData.Count; i++) {
				Hashtable officerData = officersData[i] as Hashtable;
				bool isDeleted = officerData["status"].ToString()=="0";
				if(isDeleted) continue;
				ArrayList officerCost = officerData["cost"] as ArrayList;
				Hashtable _cost = ReadCostHashBasedOnType(officerCost, "cost");
				Hashtable _repairCost = ReadCostHashBasedOnType(officerCost, "repaircost");
				officerData.Remove("cost");
				officerData.Add("cost", _cost);
				officerData.Add("repaircost", _repairCost);
				officerData.Add("unlockLevel", getUnlockLevel(officerData["levels"] as ArrayList));
				OfficerDataStruct officerDataStruct = new OfficerDataStruct(officerData);
				_officersDataDict.Add(officerDataStruct.code, officerDataStruct);
			}
		}
		
		/// <summary>
		/// Called from ReadGameInfo rather than from the group switch, because quests come from the
		/// top-level "quests" section and not from an entity group.
		/// </summary>
		public void FilterQuest() {
			_questDataDict = new Dictionary<string, Quest>();
			for (int i = 0; i < questsData.Count; i++) {
				Hashtable questData = questsData[i] as Hashtable;
				bool isDeleted = questData["status"].ToString()=="0";
				if(isDeleted) continue;

				// Quests flagged "1" as officer stories go to the story manager instead of the
				// quest dictionary.
				if(questData.ContainsKey("isOfficerstory") && questData["isOfficerstory"].ToString()=="1"){
					if(SV_OfficerStorymanager.Instance()!=null)
						SV_OfficerStorymanager.Instance().AddStoryList(questData); 
				
					// The continue runs whether or not the manager exists, so officer-story quests
					// never appear in the quest dictionary.
					continue;
				}

				Quest quest = new Quest(questData);
				_questDataDict.Add(quest.code, quest);
			}
		}
		
		public void FilterPlanets(Hashtable hashData) {
			_planetsDataDict = new Dictionary<string, PlanetDataStruct>();
			ArrayList planetData = hashData["entities"] as ArrayList;
			for (int i = 0; i < planetData.Count; i++) {
				Hashtable planetHash = planetData[i] as Hashtable;
				bool isDeleted = planetHash["status"].ToString()=="0";
				if(isDeleted) continue;
				PlanetDataStruct planet = new PlanetDataStruct(planetHash);
				_planetsDataDict.Add(planet.code, planet);
			}
			// The save runs only when the saved planet file is absent, so on later loads an
			// existing file is left untouched.
			if (!System.IO.File.Exists (MainDriver.Instance().GetDataPath() + "/Session/ExtractedDownload/planetHashSavedData.json")) {
				PlanetSessionSavedData.Instance().SavePlanetData ("o74");
			}
		}

		/// <summary>
		/// Away mission maps keep cost and income from the cost array. Other cost types in it are
		/// dropped with the original "cost" key.
		/// </summary>
		public void FilterAwayMissionMapData(Hashtable hashData) {
			_awaymissionMapsDict = new Dictionary<string, AwayMissionMapStruct>();
			ArrayList awayMissionMapData = hashData["entities"] as ArrayList;
			for (int i = 0; i < awayMissionMapData.Count; i++) {
				Hashtable awayMissionMap = awayMissionMapData[i] as Hashtable;
				bool isDeleted = awayMissionMap["status"].ToString()=="0";
				if(isDeleted) continue;
				ArrayList missionCost = awayMissionMap["cost"] as ArrayList;
				Hashtable _cost = ReadCostHashBasedOnType(missionCost, "cost");
				Hashtable _income = ReadCostHashBasedOnType(missionCost, "income");
				awayMissionMap.Remove("cost");
				awayMissionMap.Add("cost", _cost);
				awayMissionMap.Add("income", _income);
				AwayMissionMapStruct awayMissionMapStruct = new AwayMissionMapStruct(awayMissionMap);
				_awaymissionMapsDict.Add(awayMissionMapStruct.code, awayMissionMapStruct);
			}
		}
		
		public void FilterCrews(Hashtable hashData) {
			_crewDataDict = new Dictionary<string, CrewDataStruct>();
			ArrayList crewesData = hashData["entities"] as ArrayList;
			for (int i = 0; i < crewesData.Count; i++) {
				Hashtable crewData = crewesData[i] as Hashtable;
				bool isDeleted = crewData["status"].ToString()=="0";
				if(isDeleted) continue;

				// Crews, ship upgrades, planets, officer abilities and achievements are built
				// straight from the raw hash, with no cost flattening.
				CrewDataStruct crewDataStruct = new CrewDataStruct(crewData);

				_crewDataDict.Add(crewDataStruct.code, crewDataStruct);
			}
		}
		
		public void FilterShipUpgrades(Hashtable hashData) {
			_shipUpgradeDataDict = new Dictionary<string, ShipUpgradeData>();
			ArrayList shipUpgradedData = hashData["entities"] as ArrayList;
			for (int i = 0; i < shipUpgradedData.Count; i++) {
				Hashtable upgradeData = shipUpgradedData[i] as Hashtable;
				bool isDeleted = upgradeData["status"].ToString()=="0";
				if(isDeleted) continue;
				ShipUpgradeData shipUpgradeData = new ShipUpgradeData(upgradeData);
				_shipUpgradeDataDict.Add(shipUpgradeData.code, shipUpgradeData);
			}
		}
		
		/// <summary>
		/// Builds one TrainingCost for each allowed code from its training points, phaser points
		/// and cost. GetTrainingCost reads the result.
		/// </summary>
		public void FilterTrainingItems(Hashtable hashData) {
			_trainingCostDict = new Dictionary<string, TrainingCost>();
			ArrayList entities = hashData["entities"] as ArrayList;
			for (int i = 0; i < entities.Count; i++) {
				Hashtable trainingData = entities[i] as Hashtable;
				bool isDeleted = trainingData["status"].ToString()=="0";
				if(isDeleted) continue;
				string trainingDataCode = trainingData["code"].ToString();
				// Only these five codes are kept; every other entity in the group is ignored.
				if(trainingDataCode!="o19" && trainingDataCode!="o52" && trainingDataCode!="o53" && trainingDataCode!="o54" && trainingDataCode!="o61"){
					continue;
				}
				// A fresh TrainingCost is made for each entity, so the "o61" case adds to zeros.
				// For example, trainingPoints 10 gives 10 in each of the four point fields.
				TrainingCost trainingCost = new TrainingCost();
				switch(trainingDataCode) {
					case "o19":
						trainingCost.combatPoints = Int32.Parse(trainingData["trainingPoints"].ToString());
						break;
					case "o54":
						trainingCost.sciencePoints = Int32.Parse(trainingData["trainingPoints"].ToString());
						break;
					case "o52":
						trainingCost.diplomacyPoints = Int32.Parse(trainingData["trainingPoints"].ToString());
						break;
					case "o53":
						trainingCost.engineeringPoints = Int32.Parse(trainingData["trainingPoints"].ToString());
						break;
					case "o61":
						int specialPoints = Int32.Parse(trainingData["trainingPoints"].ToString());
						trainingCost.combatPoints += specialPoints;
						trainingCost.sciencePoints += specialPoints;
						trainingCost.diplomacyPoints += specialPoints;
						trainingCost.engineeringPoints += specialPoints;
						break;
				}
				// A missing key and a null value both fall back to the default below.
				if(trainingData.Contains ("phaserPoints") 
							&& trainingData["phaserPoints"] != null) {
					trainingCost.phaserPoints = Int32.Parse(trainingData["phaserPoints"].ToString());
				} else {
					trainingCost.phaserPoints = 5; //take default phaser points as 5
				}
				// Only command, research, power, dilithium and time are copied from the parsed
				// Cost.
				Cost costValue = ReadCostBasedOnType(trainingData["cost"] as ArrayList, "cost");
				trainingCost.command = costValue.command;
				trainingCost.research = costValue.research;
				trainingCost.power = costValue.power;
				trainingCost.dilithium = costValue.dilithium;
				trainingCost.time = costValue.time;
				// Keyed by the code itself, so a repeated allowed code makes Add throw.
				_trainingCostDict.Add(trainingDataCode, trainingCost);
			}
		}
		
		/// <summary>
		/// Unlike the other Filter methods, this keeps the existing dictionary, so the several
		/// groups routed here accumulate into it. ClearGameinfoDataDictionaries sets it to null so
		/// that a new load starts empty. Codes must be unique across all those groups, or Add
		/// throws.
		/// </summary>
		public void FilterInteractibles(Hashtable hashData) {
			if(_interactibleDataDict == null) {
				_interactibleDataDict = new Dictionary<string, InteractibleData>();
			}
			ArrayList entities = hashData["entities"] as ArrayList;
			for (int i = 0; i < entities.Count; i++) {
				Hashtable interactibleData = entities[i] as Hashtable;
				bool isDeleted = interactibleData["status"].ToString()=="0";
				if(isDeleted) continue;
				ArrayList cost = interactibleData["cost"] as ArrayList;
				Hashtable _cost = ReadCostHashBasedOnType(cost, "cost");
				interactibleData.Remove("cost");
				interactibleData.Add("cost", _cost);
				InteractibleData interactibleDataStruct = new InteractibleData(interactibleData);
				_interactibleDataDict.Add(interactibleDataStruct.code, interactibleDataStruct);
			}
		}
		
		public void FilterAchievements(Hashtable hashdata) {
			_achievementDataDict = new Dictionary<string, Achievement>();
			ArrayList achievements = hashdata["entities"] as ArrayList;
			for (int i = 0; i < achievements.Count; i++) {
				Hashtable achievementData = achievements[i] as Hashtable;
				bool isDeleted = achievementData["status"].ToString()=="0";
				if(isDeleted) continue;
				Achievement achievement = new Achievement(achievementData);
				_achievementDataDict.Add(achievement.code, achievement);
			}
			// Called only after the achievement dictionary has been fully built for this group.
			AchievementManager.Instance().Init ();
		}
		
		public void FilterOfficerAbilities(Hashtable hashData) {
			_officerAbilityDataDict = new Dictionary<string, OfficerAbilityData>();
			ArrayList officerAbilities = hashData["entities"] as ArrayList;
			for (int i = 0; i < officerAbilities.Count; i++) {
				Hashtable officerAbilityData = officerAbilities[i] as Hashtable;
				bool isDeleted = officerAbilityData["status"].ToString()=="0";
				if(isDeleted) continue;
				OfficerAbilityData officerAbility = new OfficerAbilityData(officerAbilityData);
				_officerAbilityDataDict.Add(officerAbility.code, officerAbility);
			}
		}

		/// <summary>
		/// Filters the data of the shop items and segerate the items in seperate list
		/// and the resource that they provide like comboPacks, multiplier packs and individual packs.
		/// </summary>
		/// <param name="hashdata">Gameinfo hash containign entities of shop items.</param>
		public void FilterShopList(Hashtable hashdata = null) {
			// Resets all three shop lists and the purchase dictionary, then sorts each active item
			// into exactly one list by its purchaseType.
			ArrayList shopItems = hashdata["entities"] as ArrayList;
			_shopStructDetailList = new List<StructShopDetail>();
			_comboPackDataList = new List<ComboPackDataClass>();
			_multiplierPackDataList = new List<MultiplierPackDataClass>();
			_purchaseDataDict = new Dictionary<string,ShopItemCommonStruct>();
			int typeOfPurchase = 0;
			//Separate the items based on the type of shop item
			for (int i = 0; i < shopItems.Count; i++) {
				Hashtable shopItemData = shopItems[i] as Hashtable;
				bool isDeleted = shopItemData["status"].ToString()=="0";
				if(isDeleted) continue;
				// Reset for each item. int.TryParse also writes 0 when parsing fails, so an
				// unparsable purchaseType is treated as the RESOURCE value 0.
				typeOfPurchase = 0;
				//switch case will not work with string conversion will not work with enum 
				int.TryParse(shopItemData["purchaseType"].ToString(),out typeOfPurchase);
				// The integer is cast to the enum without a range check, so any value other than
				// the two pack types lands in the default list.
				ShipView.RESOURCE shopItemType = (ShipView.RESOURCE)typeOfPurchase;
				switch (shopItemType) {
					//Add comboPacks to list
					case ShipView.RESOURCE.DILITHIUM_RESOURCE_COMBO:
						ComboPackDataClass comboPackDataStruct = new ComboPackDataClass(shopItemData);
						_comboPackDataList.Add(comboPackDataStruct);
						break;
					//Add multiplier packs to list
					case ShipView.RESOURCE.RESOURCE_MULTIPLIER:
						MultiplierPackDataClass multiplierPackDataStruct = new MultiplierPackDataClass (shopItemData);
						_multiplierPackDataList.Add(multiplierPackDataStruct);
						break;
					//Add individaul packs to list
					default:
						StructShopDetail shopItemDataStruct = new StructShopDetail(shopItemData);
						_shopStructDetailList.Add(shopItemDataStruct);
						break;
				}
				// Items with a non-empty iapIdentifier also go into the purchase dictionary, keyed
				// by code, in addition to one of the lists above. Every item needs an
				// iapIdentifier entry for ToString to work.
				if(!string.IsNullOrEmpty(shopItemData["iapIdentifier"].ToString())) {
					//Shallow copy of shop data to maintain all data for effective purchasing(from google wallet and cash store) 
					_purchaseDataDict.Add(shopItemData["code"].ToString(),ShopDatatShallowCopy(shopItemData, shopItemType));
				}
			}
		}
 
		/// <summary>
		/// Shops the datat shallow copy of allthe shop items to be maintained for buy from google wallet/cash store
		/// packs and manage data easily.
		/// </summary>
		/// <returns>The datat shallow copy of allthe shop items to be maintained for buy from google wallet/cash store.</returns>
		/// <param name="data">Data of items to be copied in class.</param>
		public ShopItemCommonStruct ShopDatatShallowCopy(Hashtable data, ShipView.RESOURCE resourceType) {
			// Copies the display and store fields into a new ShopItemCommonStruct. Store
			// identifiers are trimmed of whitespace, the resource amounts are set to zero and the
			// callback to null.
			ShopItemCommonStruct shopItemData = new ShopItemCommonStruct();
				shopItemData.code = data["code"].ToString();
				shopItemData.categoryCode = data["categoryCode"].ToString();
				shopItemData.cost = data["packCost"].ToString();
				shopItemData.title = data["label"].ToString();
				shopItemData.resourceType = resourceType;
				shopItemData.description = data["description"].ToString();
				shopItemData.iapIdentifier = data["iapIdentifier"].ToString().Trim();
				shopItemData.productidIos = data["productidIos"].ToString().Trim();
				shopItemData.productidAndroid = data["productidAndroid"].ToString().Trim();
				// discountPercentage is set only when the key exists; otherwise it keeps the
				// struct's default value.
				if(data.ContainsKey("discountpercentage")) {
					shopItemData.discountPercentage = Int32.Parse(data["discountpercentage"].ToString());
				}
				shopItemData.dilithiumValue = 0 ;
				shopItemData.commandValue = 0;
				shopItemData.researchValue = 0;
				shopItemData.powerValue = 0;
				shopItemData.callback = null;
			return shopItemData;
		}

		/// <summary>
		/// Filters the fb bot data.
		/// </summary>
		public void FilterFbBotData(Hashtable hashData) {
			// Bot entries are appended in file order, with no keying.
			_fbBotDataList = new List<FBBotDataStruct>();
			ArrayList fbEntities = hashData["entities"] as ArrayList;
			for (int i = 0; i < fbEntities.Count; i++) {
				Hashtable achievementData = fbEntities[i] as Hashtable;
				bool isDeleted = achievementData["status"].ToString()=="0";
				if(isDeleted) continue;
				_fbBotDataList.Add(new FBBotDataStruct(achievementData));
			}
		}


		//List of StructDailyRewardData
		public void FilterDailyRewardData(Hashtable hashdata) {
			_dailyRewardDataList = new List<StructDailyRewardData>();
			ArrayList fbEntities = hashdata["entities"] as ArrayList;
			for (int i = 0; i < fbEntities.Count; i++) {
				Hashtable dailyDataEntities = fbEntities[i] as Hashtable;
				bool isDeleted = dailyDataEntities["status"].ToString()=="0";
				if(isDeleted) continue;
				_dailyRewardDataList.Add(new StructDailyRewardData(dailyDataEntities));
			}

			//sort the items by dayOrder
			DailyRewardSort dailyrewardSort = new DailyRewardSort();
			// Sorted after filtering, so GetDailyRewardDataList returns the rewards in ascending
			// dayOrder.
			_dailyRewardDataList.Sort(dailyrewardSort);
		}

		//Sorts daily rewards by dayOrder
		public class DailyRewardSort : IComparer<StructDailyRewardData>{
		    /// <summary>
		    /// Returns a negative value when obj1 comes first. For example, dayOrder 2 against 5
		    /// gives -3, so day 2 sorts ahead.
		    /// </summary>
		    public int Compare(StructDailyRewardData obj1, StructDailyRewardData obj2){
		         return (obj1.dayOrder - obj2.dayOrder);
		    }
		}

        	//List of floorhazard
        	public void FilterFloorHazardList(Hashtable hashData) {
    			// Floor hazards are kept in file order, with deleted entries skipped.
    			_floorHazardDataList = new List<FloorHazardData>();
    			ArrayList fbEntities = hashData["entities"] as ArrayList;
    			for (int i = 0; i < fbEntities.Count; i++) {
    				Hashtable floorHash = fbEntities[i] as Hashtable;
    				bool isDeleted = floorHash["status"].ToString()=="0";
    				if(isDeleted) continue;
    				_floorHazardDataList.Add(new FloorHazardData(floorHash));
    			}
    		}
        #region Getters
        /// <summary>
        /// Never returns null: it creates an empty table if nothing has been parsed yet. The other
        /// getters return their fields directly. They give null before the matching group is
        /// filtered or after a clear, and callers receive the live collection, not a copy.
        /// </summary>
        public Hashtable GetGameinfoHashtable() {
            if (gameinfoHash == null) {
                gameinfoHash = new Hashtable();
            }
			return gameinfoHash;
		}
		
		public Hashtable GetMasterValuesHash() {
			return masterValues;
		}
		
		public ArrayList GetLevelDataArrayList() {
			return levelsData;
		}
		
		public Dictionary<string, RoomDataStruct> GetRoomDataDict() {
			return _roomsDataDict;
		}
		
		public Dictionary<string, ShipDataStruct> GetShipsDataDict() {
			return _shipsDataDict;
		}
		
		public Dictionary<string, OfficerDataStruct> GetOfficerDataDict() {
			return _officersDataDict;
		}
		
		public Dictionary<string, Quest> GetQuestDataDict() {
			return _questDataDict;
		}
		
		public Dictionary<string, PlanetDataStruct> GetPlanetDataDict() {
			return _planetsDataDict;
		}
		
		public Dictionary<string, AwayMissionMapStruct> GetAwayMissionDataDict() {
			return _awaymissionMapsDict;
		}
		
		public Dictionary<string, CrewDataStruct> GetCrewDataDict() {
			return _crewDataDict;
		}
		
		public Dictionary<string, ShipUpgradeData> GetShipUpgradeDataDict() {
			return _shipUpgradeDataDict;
		}
		
		/// <summary>
		/// Read by GetTrainingCost, which indexes it by one of the five training codes.
		/// </summary>
		public Dictionary<string, TrainingCost> GetTrainingCostDict() {
			return _trainingCostDict;
		}
		
		public Dictionary<string, InteractibleData> GetInteractibleDataDict() {
			return _interactibleDataDict;
		}
		
		public Dictionary<string, Achievement> GetAchievementDataDict() {
			return _achievementDataDict;
		}
		
		public Dictionary<string, OfficerAbilityData> GetofficerAbilityDataDict() {
			return _officerAbilityDataDict;
		}

		public List<StructShopDetail> GetShopStructDetailList() {
			return _shopStructDetailList;
		}
		public List<ComboPackDataClass> GetComboPackDataList() {
			return _comboPackDataList;
		}
		public List<MultiplierPackDataClass> GetMultiplierPackDataList() {
			return _multiplierPackDataList;
		}
		
		public Dictionary<string,ShopItemCommonStruct> GetPurchasedDataDict() {
			return _purchaseDataDict;
		}

		public List<FBBotDataStruct> GetFbBotDataList()
		{
			return _fbBotDataList;
		}

		public List<StructDailyRewardData> GetDailyRewardDataList()
		{
			return _dailyRewardDataList;
		}
		
		public List<FloorHazardData> GetFloorHazardDataList()
		{
			return _floorHazardDataList;
		}

		#endregion
		//Clean up items
		public void ClearGameinfoDataDictionaries() {
			//oc1
			if(_roomsDataDict != null) {
				//Use clear method for memory cleanup
				_roomsDataDict.Clear();
				// Clear empties the object itself, so any caller still holding a reference from a
				// getter sees an empty collection. Setting the field to null then makes the
				// getters return null until the next load.
				_roomsDataDict = null;
			}
			//oc2
			if(_shipsDataDict != null) {
				_shipsDataDict.Clear();
				_shipsDataDict = null;
			}
			//oc3
			if(_officersDataDict != null) {
				_officersDataDict.Clear();
				_officersDataDict = null;
			}
			// Quests are filled by FilterQuest from the top-level section, not from an entity
			// group.
			if(_questDataDict != null) {
				_questDataDict.Clear();
				_questDataDict = null;
			}
			//oc4
			if(_planetsDataDict != null) {
				_planetsDataDict.Clear();
				_planetsDataDict = null;
			}
			//oc12
			if(_awaymissionMapsDict != null) {
				_awaymissionMapsDict.Clear();
				_awaymissionMapsDict = null;
			}
			//oc13
			if(_crewDataDict != null) {
				_crewDataDict.Clear();
				_crewDataDict = null;
			}
			//oc15
			if(_shipUpgradeDataDict != null) {
				_shipUpgradeDataDict.Clear();
				_shipUpgradeDataDict = null;
			}
			// Filled by FilterTrainingItems from group oc11.
			if(_trainingCostDict != null) {
				_trainingCostDict.Clear();
				_trainingCostDict = null;
			}
			//oc6,oc7,oc8,oc9,oc10,oc17,oc18,oc21
			if(_interactibleDataDict != null) {
				// Setting this to null matters here, because FilterInteractibles creates a new
				// dictionary only when the field is null.
				_interactibleDataDict.Clear();
				_interactibleDataDict = null;
			}
			//oc20
			if(_achievementDataDict != null) {
				_achievementDataDict.Clear();
				_achievementDataDict = null;
			}
			//oc19
			if(_officerAbilityDataDict != null) {
				_officerAbilityDataDict.Clear();
				_officerAbilityDataDict = null;
			}
			//oc22
			if(_purchaseDataDict != null) {
				// This dictionary and the three lists below are all filled by FilterShopList.
				_purchaseDataDict.Clear();
				_purchaseDataDict = null;
			}
			if(_shopStructDetailList != null) {
				_shopStructDetailList.Clear();
				_shopStructDetailList = null;
			}
			if(_comboPackDataList != null) {
				_comboPackDataList.Clear();
				_comboPackDataList = null;
			}
			if(_multiplierPackDataList != null) {
				_multiplierPackDataList.Clear();
				_multiplierPackDataList = null;
			}
			// Filled by FilterFbBotData and FilterDailyRewardData, from groups oc14 and oc25.
			if(_fbBotDataList != null) {
				_fbBotDataList.Clear();
				_fbBotDataList = null;
			}
			if(_dailyRewardDataList != null) {
				_dailyRewardDataList.Clear();
				_dailyRewardDataList = null;
			}
		}
}
