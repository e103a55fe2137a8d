/*
 * Gives the rest of the game typed access to a table of tuning values, stored as a Hashtable under
 * string keys. Instance() creates one shared object on first use. Init() on that object fetches
 * the table from GameInfoController, and every getter reads only that stored reference, so Init
 * must run before the getters. The public constants are key names that callers pass to the generic
 * int, float and string getters. The room and network getters each use their own keys and the text
 * formats stored under them; most fall back to 0, an empty string or a fixed default when a key is
 * missing.
 */
using UnityEngine;
using System.Collections;
using System;

public class MVController 
{
	
	/// <summary>
	/// Holds the shared instance; it stays null until the first Instance() call.
	/// </summary>
	private static MVController _instance = null;
	/// <summary>
	/// Creates the instance on the first call and returns that same object on every later call; the
	/// table stays unset until Init is called on it.
	/// </summary>
	public static MVController Instance()
	{
		if(_instance == null)
		{
			_instance = new MVController();
		}
		return _instance;
	}
	
	/// <summary>
	/// Table of values keyed by name, set only by Init. It is null before Init, and every getter
	/// except the string and tutorial ones calls ContainsKey on it directly, which throws while it
	/// is null.
	/// </summary>
	Hashtable masterVlauesData;
	
	// Constants for Data Structure Key Objects

	public const string GOOGLE_API_KEY = "googleAPIKey";
	/// <summary>
	/// These constants are only lookup keys for the table. The Hashtable compares string keys
	/// exactly, including case, so a key that differs in spelling or case from the data counts as
	/// missing and returns the getter's default.
	/// </summary>
	public const string I_TUNES_APP_ID = "iTunesAppId";
	public const string PRIVACY_POLICY_LINK = "privacypolicyLink";
	public const string DISABLE_PVP = "StopPvP";
	public const string MIN_LVL_FOR_SOCIAL_BUTTON = "EnableSocialAchievements";
	public const string MIN_LVL_FOR_PVP = "LevelToEnablePVP";
	public const string HURRY_RESET_TIME = "hurryresettime";
	public const string HURRY_EXPLOIT_TIMER = "HurryExploitTimer";
	public const string ROOM_COST_MULT = "RoomCostIncrementValue";
	public const string ROOM_COST_DILITHIUM_MULT = "RoomCostDilithiumIncrement";
	public const string MIN_LVL_FOR_REWARDEDVIDEO = "LevelToEnableRewardVideo";
	public const string MIN_LVL_FOR_FLEET = "LevelToEnableFleet";
	public const string TUTORLAL_MAPS_TOTAL_COUNT = "TutorialMapsTotalCount";
	public const string COLLECTION_STATE_PATCH = "PatchForCollectionState";
	public const string MIN_VALUE_FOR_ALL_SLOT = "leveltogetallslot";
	
	public const string PROBE_GEN_TIME = "Probetimer";
	public const string PROBE_FULL_PACK_COST = "CostToFillProbes";
	public const string PROBE_IAP_TOTAL_TIME = "TimerForInfiniteProbes";
	public const string PROBE_IAP_COST = "IAPCostForInfiniteProbe";

	public const string DEFAULT_COMMAND_VALUE = "defaultCommandValue";
	public const string DEFAULT_RESEARCH_VALUE = "defaultResearchValue";
	public const string DEFAULT_POWER_VALUE = "defaultPowerValue";
	public const string DEFAULT_DILITHIUM_VALUE = "defaultDilithiumValue";
	public const string BASE_COMMAND_VALUE = "baseCommandValue";
	public const string BASE_RESEARCH_VALUE = "baseResearchValue";
	public const string BASE_POWER_VALUE = "basePowerValue";
	
	public const string ENEMY_BULLET_DAMAGE = "enemyBulletDamage";
	public const string PLAYER_BULLET_DAMAGE = "playerBulletDamage";
	public const string DAMAGE_AMPLIFIER = "damageAmplifier";

	public const string SHIELD_UPGRADE_PRICE_INCREMENT = "ShieldUpgradePriceIncrement";
	public const string HULL_UPGRADE_PRICE_INCREMENT = "HullUpgradePriceIncrement";
	public const string PHASER_UPGRADE_PRICE_INCREMENT = "PhaserUpgradePriceIncrement";

	public const string RANKPOINTS_REWARDS_VALUE = "rankPointsRewardsValue";
	public const string RANKPOINTS_PENALTY_VALUE = "rankPointsPenaltyValue";

	public const string ENABLE_CHEAT = "EnableCheat";
	public const string AM_CHEAT_ENABLE = "amcheatEnable";
	public const string AM_CHEAT_MAP_LIST = "AwayMissionMaps";


	public const string SPEECH_BUBBLE_VISIBILTY_TIME = "speechBubbleVisibilityTime";
	public const string SB_PERCENTAGE_OFFICER_BEGINS_THEIR_TURN = "sbPercentageForOfficerBeginsTurn";
	public const string SB_PERCENTAGE_OFFICER_SUCCESSFUL_INTERACTING = "sbPercentageForInteractSuccess";
	public const string SB_PERCENTAGE_OFFICER_FAILS_INTERACTING = "sbPercentageForInteractFailed";

	public const string SPIN_WHEEL_REWARD_PROBABILITY = "DaboWheelRewardPercentage";
	public const string SPIN_WHEEL_BASE_REWARD = "DaboWheelBaseReward";
	public const string SPIN_WHEEL_PAID_REWARD_INCREMENT = "DaboWheelPaidRewardIncrement";
	public const string SPIN_WHEEL_PAID = "DaboWheelPaidSpinCost";
	public const string SPIN_WHEEL_TIMER= "DaboWheelTimer";
	public const string SPIN_BONUS_PERCENTAGE= "paidspinbonusmultiplier";
	public const string SPIN_OFFICER_PROBABILITY= "dabowheelofficerprobability";

	public const string LOADING_AWAYMISSION_HINT_COUNT = "LoadingHintsAwayMissionCount";
	public const string LOADING_PVP_HINT_COUNT = "LoadingHintsFleetBattleCount";
	public const string LOADING_SV_HINT_COUNT = "LoadingHintsShipViewCount";
	public const string LOADING_SYS_HINT_COUNT = "LoadingHintsSystemCount";
	public const string LOADING_QUARKS_HINT_COUNT = "LoadingHintsQuarksCount";
	public const string LOADING_FV_HINT_COUNT = "LoadingHintsFleetViewCount";
	public const string LOADING_STORE_HINT_COUNT = "LoadingHintsStoreCount";

	public const string ROOM_MAX_UPGRADE_LEVEL = "roomMaxUpgradeLevel";
	public const string ROOMS_RESALE_COST = "RoomsResaleCost";
	public const string PVP_RANK_RANGE_OFFSET = "pvpRankRankRangeOffset";
	public const string PVP_RANK_RANGE_BASE_VALUE = "pvpRankRankRangeBaseValue";
	public const string LANGUAGES_SUPPORTED= "LanguagesSupported";
	public const string TUTORIAL_PVP_ENEMYSHIP_CODES = "PVPTutorialEnemyPlayerShipCodes";
	public const string TUTORIAL_PVP_ENEMYSHIP_POSITION= "PvPTutorialEnemyShipPositions";
	public const string TUTORIAL_PVP_PLAYERSHIP_POSITION= "PvPTutorialPlayerShipPositions";
	public const string TUTORIAL_PVP_PLAYERSHIP_CODES = "PvPTutorialPlayerShips";
	public const string TUTORIAL_PVP_ENEMYOFFICER_CODES = "PvPTutorialEnemyOfficers";
	public const string TUTORIAL_PVP_HAND_POSITION = "PvPTutorialHandGesturePositions";
	public const string PVP_REWARD= "PvP Rewards";
	public const string ASSET_BUNDLE_INTERNAL_FILE_NAMES = "AssetBundleInternalFileNames";
	public const string HOTSPOT_TIME = "HotspotTime";
	public const string MAIN_CAMERA_UNIVERSE_SV_DEPTH = "MainCameraUniverseSVDepth";
	public const string MAIN_CAMERA_UNIVERSE_FS_DEPTH = "MainCameraUniverseFSDepth";
	//Alert Fire
	public const string RUSH_SUCCESS_CHANCE_OFFSET = "RushSuccessChanceOffset";
	public const string FIRE_ALERT_MAGIC_NUMBER = "FireAlertMagicNumber";
	public const string RED_ALERT_DAMAGE_PER_SECOND = "RedAlertDamagePerSecond";

	public const string ROOMS_REPAIR_COST = "RoomsRepairCost";
	public const string ROOM_REPAIR_TIMER = "RoomRepairTimer";
	public const string TIME_TO_DILITHIUM = "TimeToDilithium";
	public const string VIDEO_ADS_REWARDS = "VideoAdRewards";
	public const string VIDEO_ADS_REWARDS_TYPE = "VideoAdsRewardType";
	public const string VIDEO_ADS_OFFSET = "VideoAdsOffset";
	public const string CREW_HEAD_CODES = "CrewHeadsCodes";
	public const string AM_XP_REWARDS = "AMXPReward";

	//Away Missions
	public const string BRIDGE_ROOM_HOTSPOTS = "BridgeRoomHotspotValues" ;
	public const string SICKBAY_HOTSPOTS = "SickBayHotspots" ;
	public const string TRANSPORTER_ROOM_HOTSPOTS = "TransporterRoomHotspots" ;
	public const string MAINENGG_ROOM_L1_HOTSPOTS = "MainEngineeringL1Hotspots" ;
	public const string MAINENGG_ROOM_L2_HOTSPOTS = "MainEngineeringL2Hotspots" ;
	
	public const string CONST_MUL_ADD_ALLIEDNPC = "ConstMulAddAlliedNPC" ;
	public const string CONST_MUL_ADD_HOSTILE = "ConstMulAddHostile" ;
	public const string CONST_MUL_ADD_INJUREDNPC = "ConstMulAddInjuredNPC" ;
	public const string CONST_MUL_ADD_NETURALNPC = "ConstMulAddNeturalNPC" ;
	public const string CONST_MUL_ADD_ALIENDEVICE = "ConstMulAddAlienDevice";
	public const string CONST_MUL_ADD_BLOCKAGE = "ConstMulAddBlockage";
	public const string CONST_MUL_ADD_ALIENPLANT = "ConstMulAddAlienPlant";
	public const string CONST_MUL_ADD_TRANSPONDER = "ConstMulAddTransponder";
	public const string CONST_MUL_ADD_DILTHIUMOUTCROP = "ConstMulAddDilthiumOutcrop";
	public const string COMBAT_SKILLS_PORPORTION_FOR_HEALTH = "CombatSkillsToHealth" ;
	public const string COMBAT_SKILLS_PORPORTION_FOR_DAMAGE = "CombatSkillsToDamage" ;
	public const string LEVEL_TO_ENABLE_SKILL_INC_FOR = "LevelToEnableSkillIncFor" ;
	public const string SUCCESS_REWARD_DILITHIUM_OUTCROP = "SuccessRewardDilithiumOutcrop";
	public const string DEFAULT_XP_FOR_ACTIONS = "DefaultXPForActions";
	public const string RATE_ME_LEVEL_OFFSETS = "RatemeLevelOffsets";
	public const string SUPPORT_MAIL_OPTION_TYPE = "Supportmailfilter";
	public const string CREW_COLOR_COUNT_MALE = "CrewColourCountMale";
	public const string CREW_COLOR_COUNT_FEMALE = "CrewColourCountFemale";
	public const string CREW_COLOR_VALUE_MALE = "CrewColorValueMale";
	public const string CREW_COLOR_VALUE_FEMALE = "CrewColorValueFemale";
	public const string SHIP_UPGRADE_COST_MULTIPLIER = "ShipUpgradeCostMultiplier";
	public const string SHIP_SCRAP_COST_DIVIDER = "ShipScrapCostDivider";
	public const string DEEP_LINK_HEAL_COST = "AMHealOfficerCost";
	public const string DILITHIUM_PER_DOLLAR = "dilithiumPerDollar";
	public const string BONUS_DILITHIUM_PERCENT = "Bonusdilithiumpercentage";
	public const string SHOP_DATA_STRING = "Officerpackdata";
	public const string SHOP_UNIQ_OFFICER = "UniqueOfficerFromPackData";
	public const string OFFICER_PATROL_PERCENTAGE = "OfficerPatrolPercent";
	public const string OFFICER_PACK_CODES = "officerpackcodes";
	public const string FREE_OFFICER_PACK= "LevelOfficerPack";

	public const string IS_SERVER_UNDER_MAINTENANCE = "isserverUnderMaintenance";
	public const string VIDEO_LIMIT_VALUE = "AdDaboowheel";
	public const string VIDEO_CAP_VALUE = "Adcap";
	public const string VIDEO_REWARD_MULTIPLIER= "VideoAdReward";
	public const string ROOM_INSTANT_UNLOCK = "RoomInstantUnlock";
	
	//PVP Levels
	public const string LEVEL_LIMIT_FOR_EASY_BOT= "LevelLimitForEasyPVPBot";
	public const string LEVEL_LIMIT_FOR_HARD_BOT= "LevelLimitForMediumPVPBot";
	
	public const string IOS_VERSION_NUMBER = "iOSversion";
	public const string ANDROID_VERSION_NUMBER = "Androidversion";
	public const string DILITHIUM_SPAWNING_SUCCESS_PERCENTAGE= "DilithiumOutcropChance";
	public const string ENABLE_DAILY_REWARDS = "EnableDailyRewards";
	public const string AM_REPEAT_ATTACK_TIMER= "AMRepeatAttackTimer";
	public const string OPPONENT_PUBLIC_RANK_RANGE = "OpponentPublicRankRange";
	public const string SHOW_SPECIAL_OFFER = "ShowSpecialOffer";
	public const string SPEIAL_OFFER_DISPLAY_INTERVAL = "SpecialOfferDisplayInterval";
	public const string AWM_COLLECTIBLE_COMMAND = "AMCommand";
	public const string AWM_COLLECTIBLE_RESEARCH = "AMReserach";
	public const string AWM_COLLECTIBLE_POWER = "AMPower";

	public const string DUPLICATE_OFFICER_SKILLS_PERC = "DuplicateOfficerAMStore";

	public const string XP_WEIGHTAGE_OBJECTIVES = "XPWeightageObjectives";
	public const string XP_WEIGHTAGE_LEVEL= "XPWeightageLevel";
	public const string AM_PERCENTAGEOF_HEALTHDAMAGE = "AMpercentageHD";
	public const string PVP_DEFAULT_OFFICER= "PvPDefaultOfficer";
	public const string INITIAL_LEVEL_TIMER= "InitialLevelTimer";
	public const string AB_XP_AM_REWARD_PERCENTAGE= "ABXpAMRewardPercentage";
	public const string AB_DIFFICULTY_LEVEL = "ABDifficultyLevel";
	public const string SUPPORT_ICON_LEVEL = "SupportIcon";

	//Rewarded Video Placements
	public const string RW_PLACEMENT_QUARK= "AdsPlacementQuark";
	public const string RW_PLACEMENT_SPIN_WHEEl= "AdsPlacementExtraSpin";
	public const string RW_PLACEMENT_AM_REVIVE= "AdsPlacementRevive";
	public const string RW_PLACEMENT_AM_WIN_DOUBLE_REWARD= "AdsPlacementDoubleMissionRewards";

	public const string PLAY_INTERSTIAL= "PlayInterstitialAds";

	//Loading without progress bar

	public const string BUNDLE_DOWNLOAD_MAX_TIME = "BundleDownloadMaxTime";
	public const string NETWORK_CONNECTION_CHECK_TIME = "NoNetworkCheckTime";
	public const string FH_LEVEL_INTERVAL = "FHLevelIntervals";
	public const string FH_GROUPWISE_INTERVAL = "FHGroupwiseInterval";
	public const string FH_PAUSE_TIME = "FHPauseTimeAfterDisable";

	//AM - PlanetIndex key for Honor Badge
	public const string KEY_PLANET_MAX_INDEX = "PlanetIndex";

	/// <summary>
	/// Stores whatever table GameInfoController currently returns. Calling Init again replaces the
	/// reference, so later reads see the newer table.
	/// </summary>
	public void Init()
	{
		masterVlauesData = GameInfoController.Instance().GetMasterValuesHash ();
	}

	/// <summary>
	/// Returns 0 when the key is absent, so callers cannot tell a missing key from a stored 0. A
	/// present value is turned to text and parsed as an int, so a non-integer value such as "1.5"
	/// makes int.Parse throw a FormatException.
	/// </summary>
	public int getMasterValueBasedOnKey(string key)
	{
		int value = 0;
		if(masterVlauesData.ContainsKey(key))
		{
			// ToString lets the value be stored either as a number or as text, because both parse
			// the same way once converted.
			value = int.Parse(masterVlauesData[key].ToString());
		}
		return value;
	}

	/// <summary>
	/// The only generic getter that tolerates a table that has not been set: it returns an empty
	/// string both before Init and for a missing key.
	/// </summary>
	public string getStringMasterValueBasedOnKey(string key)
	{
		string value = string.Empty;
		if(masterVlauesData == null){
			return string.Empty;
		}

		if(masterVlauesData.ContainsKey(key))
		{
			value = masterVlauesData[key].ToString();
		}
		return value;
	}

	/// <summary>
	/// float.Parse uses the invariant culture, so a dot is the decimal separator on every
	/// locale. A missing key gives 0.
	/// </summary>
	public float getFloatValueBasedOnKey(string key)
	{
		float value = 0f;
		// Unlike the string getter, this one has no null check, so calling it before Init throws
		// instead of returning 0.
		if(masterVlauesData.ContainsKey(key))
		{
			value = float.Parse(masterVlauesData[key].ToString(), System.Globalization.CultureInfo.InvariantCulture);
		}
		return value;
	}

	public string getTutorialInfo()
	{
		// Both the null check and the key check fall through to the built-in fallback below, so
		// this getter works before Init as well.
		if(masterVlauesData != null && masterVlauesData.ContainsKey("IntroShipAndCaptains"))
		{
			string data = masterVlauesData["IntroShipAndCaptains"].ToString();
			return data;
		}
		else
		{
			Debug.Log("IntroShipAndCaptains key missing");
			// Logs the missing key and returns a fixed fallback string in the same text format the
			// stored value is expected to use, so callers can parse either one the same way.
			return "o116,o11:o142,o12";
		}
	}

	/// <summary>
	/// Maps a ship damage percentage to a room damage percentage. The stored text is a
	/// comma-separated list of "min-max:percent" entries. For example, with "0-30:10,31-60:25" and
	/// an input of 45, the first range fails, 31 ≤ 45 ≤ 60 matches, and the result is 25.
	/// </summary>
	public int getRoomDamagePercent(int shipDamagePercentage)
	{
		int roomDamagePercentage = 0;
		if(masterVlauesData.ContainsKey("roomDamagePercent"))
		{
			string roomDamageData = masterVlauesData["roomDamagePercent"].ToString();
			char split = ',';
			// Each comma-separated piece is one range entry. The entries are checked in stored
			// order.
			string[] perSplitData = roomDamageData.Split(split);
			for(int i=0;i<perSplitData.Length;i++)
			{
				string[] rangeSplitData = perSplitData[i].Split(':');
				// Splits only the part before the colon on '-'. A negative bound would add an
				// extra '-' and break this parse.
				string[] perRange = rangeSplitData[0].Split('-');
				int minVal = int.Parse(perRange[0]);
				int maxVal = int.Parse(perRange[1]);
				// Both bounds are inclusive. When ranges overlap, the first matching entry wins
				// because of the break. If no range matches, the result stays 0.
				if(shipDamagePercentage >= minVal && shipDamagePercentage <= maxVal)
				{
					roomDamagePercentage = int.Parse(rangeSplitData[1]);
					break;
				}
			}
		}
		return roomDamagePercentage;
	}

	
	/// <summary>
	/// Looks up a per-level price increment from a comma-separated list in which the first item
	/// belongs to level 2. For example, with "100,200,300", level 3 reads index 1 and returns 200.
	/// </summary>
	public int getRoomUpgradePriceIncrementBasedOnLevel(int roomUpgradeLevel)
	{
		int upgradePriceIncrementValue = 0;
		// Levels 1 and below have no increment and return 0 without reading the table. There is no
		// upper bound here, so a level past the end of the list throws IndexOutOfRangeException.
		if(roomUpgradeLevel > 1)
		{
			if(masterVlauesData.ContainsKey("RoomUpgradePriceIncrement"))
			{
				string roomUpgradePriceIncData = masterVlauesData["RoomUpgradePriceIncrement"].ToString();
				char split = ',';
				string[] roomLevelUpgradeData = roomUpgradePriceIncData.Split(split);
				// Level n maps to index n-2, because level 2 is the first level that has an entry.
				upgradePriceIncrementValue = int.Parse(roomLevelUpgradeData[roomUpgradeLevel - 2].ToString());
			}
		}
		return upgradePriceIncrementValue;
	}

	/// <summary>
	/// Derives a repair cost by dividing the level's upgrade price increment by the RoomsRepairCost
	/// value. Integer division drops the remainder: 250 / 4 gives 62. Levels that give an increment
	/// of 0 always cost 0.
	/// </summary>
	public int getUpgradedRoomRepairCostsBasedOnLevel(int roomUpgradeLevel)
	{
		int upgradedRoomCost = getRoomUpgradePriceIncrementBasedOnLevel(roomUpgradeLevel);
		// Reads the divisor through the shared instance rather than this one. If RoomsRepairCost
		// is missing or 0, the divisor is 0 and the division throws DivideByZeroException.
		return (upgradedRoomCost / Instance().getMasterValueBasedOnKey(ROOMS_REPAIR_COST));
	}
	
	/// <summary>
	/// Uses the same level-to-index scheme as the price increment, with level 2 at index 0, but
	/// applies it to the resource increment list.
	/// </summary>
	public int getRoomResourceUpgradeIncrementBasedOnLevel(int roomUpgradeLevel)
	{
		int upgradeIncrementValue = 0;
		// Only levels 2 to 4 read the list, so at most indices 0 to 2 are used. Every other level
		// returns 0.
		if(roomUpgradeLevel > 1 && roomUpgradeLevel <5)
		{
			if(masterVlauesData.ContainsKey("RoomResourceUpgradeIncrement"))
			{
				string roomUpgradePriceIncData = masterVlauesData["RoomResourceUpgradeIncrement"].ToString();
				char split = ',';
				string[] roomLevelUpgradeData = roomUpgradePriceIncData.Split(split);
				upgradeIncrementValue = int.Parse(roomLevelUpgradeData[roomUpgradeLevel - 2].ToString());
			}
		}
		return upgradeIncrementValue;
	}
	
	/// <summary>
	/// Returns the upgrade time for a level from a comma-separated list, with level 2 at index 0.
	/// </summary>
	public int getRoomUpgradeTimerBasedOnLevel(int roomUpgradeLevel)
	{
		int upgradeTimerValue = 0;
		// Only levels 2 and 3 are read, using indices 0 and 1. Every other level gives 0, and that
		// 0 also reaches the repair timer below.
		if(roomUpgradeLevel > 1 && roomUpgradeLevel<4)
		{
			if(masterVlauesData.ContainsKey("RoomUpgradeTimer"))
			{
				string roomUpgradeTimerData = masterVlauesData["RoomUpgradeTimer"].ToString();
				char split = ',';
				string[] roomLevelUpgradeData = roomUpgradeTimerData.Split(split);
				upgradeTimerValue = int.Parse(roomLevelUpgradeData[roomUpgradeLevel - 2].ToString());
			}
		}
		return upgradeTimerValue;
	}

	/// <summary>
	/// Derives a repair time by dividing the level's upgrade time by RoomRepairTimer, using integer
	/// division. For example, 90 / 4 gives 22. Outside levels 2 and 3 the upgrade time is 0, so the
	/// result is 0.
	/// </summary>
	public int getRoomRepairTimerBasedOnLevel(int roomUpgradeLevel)
	{
		int turnTimer = getRoomUpgradeTimerBasedOnLevel(roomUpgradeLevel);
		// As with the repair cost, a missing or 0 RoomRepairTimer makes this division throw
		// DivideByZeroException.
		return (turnTimer/Instance().getMasterValueBasedOnKey(ROOM_REPAIR_TIMER));
	}

	/// <summary>
	/// Returns the stored address text unchanged, or an empty string when the key is absent. No
	/// format check is done here.
	/// </summary>
	public string getMasterServerIP()
	{
		string ipAddress = string.Empty;
		if(masterVlauesData.ContainsKey("masterServerIP"))
		{
			ipAddress = masterVlauesData["masterServerIP"].ToString();
		}
		return ipAddress;
	}
	/// <summary>
	/// Falls back to 23456 when masterServerPort is absent, but a present value that is not an
	/// integer throws.
	/// </summary>
	public int getMasterServerPortNumber()
	{
		int portNumber = 23456;
		if(masterVlauesData.ContainsKey("masterServerPort"))
		{
			portNumber = int.Parse(masterVlauesData["masterServerPort"].ToString());
		}
		return portNumber;
	}

	/// <summary>
	/// Follows the same pattern as the master server port: a stored integer overrides the 23456
	/// fallback.
	/// </summary>
	public int getNatFacilitatorPort()
	{
		int natFacilitatorPort = 23456;
		if(masterVlauesData.ContainsKey("natFacilitatorPort"))
		{
			natFacilitatorPort = int.Parse(masterVlauesData["natFacilitatorPort"].ToString());
		}
		return natFacilitatorPort;
	}

	/// <summary>
	/// Gives the low end of a port range, and getNetworkConnectionPortHigh gives the high end. Each
	/// reads its own key and falls back to 23456 on its own, so the two values are never checked
	/// against each other.
	/// </summary>
	public int getNetworkConnectionPortLow()
	{
		int networkConnectionPortLow = 23456;
		if(masterVlauesData.ContainsKey("networkConnectionPortLow"))
		{
			networkConnectionPortLow = int.Parse(masterVlauesData["networkConnectionPortLow"].ToString());
		}
		return networkConnectionPortLow;
	}

	/// <summary>
	/// When only one of the two range keys is present, that bound takes the stored value and the
	/// other stays at 23456.
	/// </summary>
	public int getNetworkConnectionPortHigh()
	{
		int networkConnectionPortHigh = 23456;
		if(masterVlauesData.ContainsKey("networkConnectionPortHigh"))
		{
			networkConnectionPortHigh = int.Parse(masterVlauesData["networkConnectionPortHigh"].ToString());
		}
		return networkConnectionPortHigh;
	}

}
