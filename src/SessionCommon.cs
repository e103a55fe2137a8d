/*
 * Keeps one shared Hashtable of player-wide session values, such as currencies, level, counters,
 * ad timers, PvP and mission tallies, officer assignments and story progress, and writes it to
 * sessionCommonData.json after serializing it and passing it through AESCryptography.Encrypt. Data
 * mostly flows one way: the Update methods copy fields from the Hud, STGameManager or
 * SV_OfficerStorymanager singletons into the table, and most of them then call SaveDataToFile,
 * while a few change memory only and wait for a later save. LoadDataToHashtable fills the table
 * from the file, or with defaults when no file exists, so it needs to run before getters read
 * keys. All non-static access goes through the single lazily created instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SessionCommon
{
	/// <summary>
	/// Each constant is a key in commonHashData and in the saved file. The string, not the constant
	/// name, is what gets stored, and some differ from their names (KEY_DILITHIUM is stored as
	/// "badges"). Changing a string would leave values in existing files under the old key.
	/// </summary>
	public const string KEY_UDID = "username";

	public const string KEY_SK_UDID = "skudid";

	public const string KEY_COMMAND = "command";

	public const string KEY_RESEARCH = "research";

	public const string KEY_POWER = "power";

	public const string KEY_DILITHIUM = "badges";

	public const string KEY_LEVEL = "level";

	public const string KEY_XP = "xp";

	public const string KEY_RANKPOINTS = "rankPoints";

	public const string KEY_PROBECOUNT = "probeCount";

	public const string KEY_FLAGSHIPCODE = "flagShipCode";

	public const string KEY_PLAYERNAME = "playerName";

	public const string KEY_PROBE_END_TIME = "probeEndTime";

	public const string KEY_INCREMENTAL_ZOOM = "isIncrementalZoom";

	public const string KEY_BOUGHT_SPIN_WHEEL = "boughtSpinWheel";

	public const string KEY_LANGUAGE = "language";

	public const string KEY_UNLOCKED_ROOMS_TO_VISIT = "unlockedRoomsListToVisit";

	public const string KEY_SYSTEM_COUNTER_TO_VISIT = "systemVisitCounter";

	public const string KEY_QUEST_COUNTER_TO_VISIT = "questVisitCounter";

	public const string KEY_ACHIEVEMENTS_COUNTER_TO_VISIT = "achievementVisitCounter";

	public const string KEY_QUARK_COUNTER_TO_VISIT = "quarkVisitCounter";

	public const string KEY_SPIN_COUNTER_TO_VISIT = "spinVisitCounter";

	public const string KEY_SPIN_WHEEL_RESET_TIME = "spinWheelResetTime";

	public const string KEY_IS_PAID_SPIN = "ispaidspin";

	public const string KEY_IS_FREEOFFICER_UNLOCKED = "isFreeOfficerUnlocked";

	public const string KEY_CREW_COUNT = "crewCount";

	public const string KEY_SICK_CREW_COUNT = "sickCrewCount";

	public const string KEY_PVP_BATTLE_DATA = "pvpBattleData";

	public const string KEY_MISSIONS_PLAYED_DATA = "missionsPlayedData";

	public const string KEY_FACEBOOK_ID = "facebookId";

	public const string KEY_VIDEO_REWARDS = "videoRewards";

	public const string KEY_AVATAR_IMAGE_CODE = "avatarimagecode";

	public const string KEY_RATE_ME_INDEX = "ratemeindex";

	public const string KEY_NUMBER_OF_PURCHASE = "numberofpurchase";

	public const string KEY_RARE_OFFICER_LUCKY_NUMBER = "rareofficernumber";

	public const string KEY_SR_OFFICER_LUCKY_NUMBER = "srareofficernumber";

	public const string KEY_INFINITE_PROBE_FINISH_TIME = "infiniteProbeFinishTime";

	public const string KEY_USER_EMAIL_ADDRESS = "emailaddress";

	public const string KEY_DAILYREWARD_DAY = "dailyRewardDay";

	public const string KEY_LAST_REWARD_CLAIM_TIME = "lastRewardClaimTime";

	public const string KEY_LAST_SEEN_DAILY_REWARD = "lastSeenDailyReward";

	public const string KEY_OFFICER_STORY_DATA = "officerStoryData";

	public const string KEY_OFFICER_STORY_COMPLETED_STORY = "officerStoryCompletedStory";

	public const string KEY_OFFICER_STORY_SELECTED_OFFICER = "officerStorySelectedOfficer";

	public const string KEY_OFFICER_STORY_CURRENT_STORY = "officerStoryCurrentStory";

	public const string KEY_OFFICER_STORY_CURRENT_STEP = "officerStoryCurrentStep";

	public const string KEY_CURRENT_WATCH_VIDEO_PER_DAY_LIMIT = "SpinWheelPerDayLimit";

	public const string KEY_CURRENT_WATCH_VIDEO_TIME_STAMP = "SpinWheelTimeStamp";

	public const string KEY_TIME_STAMP_DOUBLE_REWARD = "DoubleRewardTimeStamp";

	public const string KEY_PER_DAY_LIMIT_DOUBLE_REWARD = "DoubleRewardLimit";

	public const string KEY_TIME_STAMP_REVIVE = "ReviveVTimeStamp";

	public const string KEY_PER_DAY_LIMIT_REVIVE = "ReviveVLimit";

	public const string KEY_TIME_STAMP_QUARK = "QuarkTimeStamp";

	public const string KEY_PER_DAY_LIMIT_QUARK = "QuarkLimit";

	public const string KEY_LAST_SPECIAL_OFFER_SHOWN_TIME_STAMP = "LastSpecialOfferShownTime";

	public const string KEY_SPECIAL_OFFER_PURCHASED = "SpecialOfferPurchased";

	public const string KEY_PRODUCTION_MULTIPLIER_INDEX = "ProductionMultiplierIndex";

	public const string KEY_PRODUCTION_MULTIPLIER_RESET_TIME = "ProductionMultiplierResetTime";

	public const string KEY_ADS_NETWORK_OW = "OfferWallNetwork";

	public const string KEY_FLOW_TYPE = "FlowType";

	/// <summary>
	/// Backing field for Instance(); it is created on the first call and reused after that.
	/// </summary>
	private static SessionCommon sessionCommonData = null;

	/// <summary>
	/// Set from the loaded "modifySession" entry and always turned false again during the load.
	/// SaveDataToFile writes its inverse into the table.
	/// </summary>
	private bool modifySession;

	private Hashtable pvpHashData;

	/// <summary>
	/// Holds every persisted value and is the object that gets serialized. Getters hand out live
	/// references into it, so changes callers make to returned tables or lists become part of the
	/// next save.
	/// </summary>
	private Hashtable commonHashData;

	/// <summary>
	/// The constructor is private, so instances come only from Instance(). The field is always null
	/// at this point, so a fresh empty table is always created.
	/// </summary>
	private SessionCommon()
	{
		if (commonHashData == null)
		{
			commonHashData = new Hashtable();
		}
	}

	public static SessionCommon Instance()
	{
		if (sessionCommonData == null)
		{
			sessionCommonData = new SessionCommon();
		}
		return sessionCommonData;
	}

	/// <summary>
	/// Returns the live table, not a copy; writes through it are saved by the next SaveDataToFile.
	/// </summary>
	public Hashtable GetCommonHashData()
	{
		return commonHashData;
	}

	/// <summary>
	/// Snapshot of most Hud fields plus language, Facebook id and the two user ids. Indexer
	/// assignment adds missing keys and replaces existing ones, so this works on a loaded table or
	/// a default one. Revive, quark, double-reward, PvP and mission data are not touched here and
	/// keep their stored values.
	/// </summary>
	public void UpdateAllCommonDataToHash()
	{
		commonHashData[KEY_COMMAND] = Hud.Instance()._CollectibleCommand;
		commonHashData[KEY_RESEARCH] = Hud.Instance()._CollectibleResearch;
		commonHashData[KEY_POWER] = Hud.Instance()._CollectiblePower;
		commonHashData[KEY_DILITHIUM] = Hud.Instance()._CollectibleDilithium;
		commonHashData[KEY_LEVEL] = Hud.Instance()._currentLevel;
		commonHashData[KEY_XP] = Hud.Instance()._currentXP;
		commonHashData[KEY_RANKPOINTS] = Hud.Instance()._rankPoints;
		commonHashData[KEY_PROBECOUNT] = Hud.Instance()._probeCount;
		commonHashData[KEY_FLAGSHIPCODE] = Hud.Instance()._currentShip;
		commonHashData[KEY_PLAYERNAME] = Hud.Instance().GetProfileName();
		commonHashData[KEY_PROBE_END_TIME] = Hud.Instance().probeTimerFinishTime;
		commonHashData[KEY_BOUGHT_SPIN_WHEEL] = Hud.Instance().isBuySpin;
		commonHashData[KEY_LANGUAGE] = LocalizationManager.Instance.GetCurrentLanguage();
		commonHashData[KEY_UNLOCKED_ROOMS_TO_VISIT] = Hud.Instance().listOfUnlockedRoomsNotVisited;
		commonHashData[KEY_SYSTEM_COUNTER_TO_VISIT] = Hud.Instance().COUNTER_SYSTEM;
		commonHashData[KEY_QUEST_COUNTER_TO_VISIT] = Hud.Instance().COUNTER_QUEST;
		commonHashData[KEY_ACHIEVEMENTS_COUNTER_TO_VISIT] = Hud.Instance().COUNTER_ACHIEVEMENT;
		commonHashData[KEY_QUARK_COUNTER_TO_VISIT] = Hud.Instance().COUNTER_QUARK;
		commonHashData[KEY_SPIN_COUNTER_TO_VISIT] = Hud.Instance().COUNTER_SPIN;
		commonHashData[KEY_SPIN_WHEEL_RESET_TIME] = Hud.Instance().SPINWHEEL_RESET_TIME;
		commonHashData[KEY_IS_PAID_SPIN] = Hud.Instance().isPaidSpin;
		commonHashData[KEY_IS_FREEOFFICER_UNLOCKED] = Hud.Instance().isFreeOfficerPackUnlocked;
		commonHashData[KEY_CREW_COUNT] = Hud.Instance()._crewTotal;
		commonHashData[KEY_FACEBOOK_ID] = FacebookManager.Instance.playerFBID;
		commonHashData[KEY_VIDEO_REWARDS] = Hud.Instance().VIDEO_REWARD_COUNT;
		commonHashData[KEY_AVATAR_IMAGE_CODE] = Hud.Instance().GetProfileCode();
		commonHashData[KEY_RATE_ME_INDEX] = Hud.Instance()._rateMeIndex;
		commonHashData[KEY_NUMBER_OF_PURCHASE] = Hud.Instance().purchasedCount;
		commonHashData[KEY_USER_EMAIL_ADDRESS] = Hud.Instance()._emailAddress;
		commonHashData[KEY_UDID] = SessionManager.Instance().getUser();
		commonHashData[KEY_SK_UDID] = SessionManager.Instance().GetSKUDID();
		SaveDataToFile();
	}

	/// <summary>
	/// Uses Hashtable.Add, which throws on a key that is already present, so this must only run on
	/// an empty table, for example after construction or ClearSavedData. PvP, mission, revive and
	/// modifySession entries are not seeded; the methods that use them add them when first needed.
	/// </summary>
	public void AddDefaultDataToHash()
	{
		commonHashData.Add(KEY_UDID, SessionManager.Instance().getUser());
		commonHashData.Add(KEY_SK_UDID, SessionManager.Instance().GetSKUDID());
		commonHashData.Add(KEY_COMMAND, 0);
		commonHashData.Add(KEY_RESEARCH, 0);
		commonHashData.Add(KEY_POWER, 0);
		commonHashData.Add(KEY_DILITHIUM, 0);
		commonHashData.Add(KEY_LEVEL, 1);
		commonHashData.Add(KEY_XP, 0);
		commonHashData.Add(KEY_RANKPOINTS, 0);
		// Starting values that are not zero: 5 probes, level 1, quark counter 1, free officer flag
		// -1 and production multiplier index 1.
		commonHashData.Add(KEY_PROBECOUNT, 5);
		commonHashData.Add(KEY_FLAGSHIPCODE, string.Empty);
		commonHashData.Add(KEY_PLAYERNAME, string.Empty);
		commonHashData.Add(KEY_PROBE_END_TIME, 0);
		commonHashData.Add(KEY_INCREMENTAL_ZOOM, false);
		commonHashData.Add(KEY_BOUGHT_SPIN_WHEEL, false);
		commonHashData.Add(KEY_LANGUAGE, string.Empty);
		commonHashData.Add(KEY_UNLOCKED_ROOMS_TO_VISIT, new ArrayList());
		commonHashData.Add(KEY_SYSTEM_COUNTER_TO_VISIT, 0);
		commonHashData.Add(KEY_QUEST_COUNTER_TO_VISIT, 0);
		commonHashData.Add(KEY_ACHIEVEMENTS_COUNTER_TO_VISIT, 0);
		commonHashData.Add(KEY_QUARK_COUNTER_TO_VISIT, 1);
		commonHashData.Add(KEY_SPIN_COUNTER_TO_VISIT, 0);
		commonHashData.Add(KEY_SPIN_WHEEL_RESET_TIME, 0);
		commonHashData.Add(KEY_IS_PAID_SPIN, false);
		commonHashData.Add(KEY_IS_FREEOFFICER_UNLOCKED, -1);
		commonHashData.Add(KEY_CREW_COUNT, 0);
		commonHashData.Add(KEY_FACEBOOK_ID, string.Empty);
		commonHashData.Add(KEY_VIDEO_REWARDS, 0);
		commonHashData.Add(KEY_AVATAR_IMAGE_CODE, string.Empty);
		commonHashData.Add(KEY_RATE_ME_INDEX, 0);
		commonHashData.Add(KEY_USER_EMAIL_ADDRESS, string.Empty);
		commonHashData.Add(KEY_NUMBER_OF_PURCHASE, 0);
		commonHashData.Add(KEY_RARE_OFFICER_LUCKY_NUMBER, 0);
		commonHashData.Add(KEY_SR_OFFICER_LUCKY_NUMBER, 0);
		commonHashData.Add(KEY_CURRENT_WATCH_VIDEO_PER_DAY_LIMIT, 0);
		commonHashData.Add(KEY_CURRENT_WATCH_VIDEO_TIME_STAMP, 0);
		commonHashData.Add(KEY_TIME_STAMP_DOUBLE_REWARD, 0);
		commonHashData.Add(KEY_PER_DAY_LIMIT_DOUBLE_REWARD, 0);
		commonHashData.Add(KEY_TIME_STAMP_QUARK, 0);
		commonHashData.Add(KEY_PER_DAY_LIMIT_QUARK, 0);
		commonHashData.Add(KEY_INFINITE_PROBE_FINISH_TIME, 0);
		commonHashData.Add(KEY_DAILYREWARD_DAY, 0);
		commonHashData.Add(KEY_LAST_REWARD_CLAIM_TIME, 0);
		commonHashData.Add(KEY_LAST_SEEN_DAILY_REWARD, 0);
		// The nested table is added first and then fetched back so its inner list can be added;
		// UpdateAMAssignedOfficer and GetOfficersAssignedToAM read this shape.
		commonHashData.Add("awayMissionAssignedOfficer", new Hashtable());
		Hashtable hashtable = commonHashData["awayMissionAssignedOfficer"] as Hashtable;
		hashtable.Add("officersAssigned", new ArrayList());
		// Officer story defaults: no completed stories, no selected officer or current story, and
		// step 0. This matches the reset that UpdateOfficerStoryData applies after a story is
		// completed.
		commonHashData.Add(KEY_OFFICER_STORY_DATA, new Hashtable());
		Hashtable hashtable2 = commonHashData[KEY_OFFICER_STORY_DATA] as Hashtable;
		hashtable2.Add(KEY_OFFICER_STORY_COMPLETED_STORY, new ArrayList());
		hashtable2.Add(KEY_OFFICER_STORY_SELECTED_OFFICER, string.Empty);
		hashtable2.Add(KEY_OFFICER_STORY_CURRENT_STORY, string.Empty);
		hashtable2.Add(KEY_OFFICER_STORY_CURRENT_STEP, 0);
		commonHashData.Add(KEY_LAST_SPECIAL_OFFER_SHOWN_TIME_STAMP, 0);
		commonHashData.Add(KEY_SPECIAL_OFFER_PURCHASED, 0);
		commonHashData.Add(KEY_PRODUCTION_MULTIPLIER_INDEX, 1);
		commonHashData.Add(KEY_PRODUCTION_MULTIPLIER_RESET_TIME, 0);
		commonHashData.Add(KEY_ADS_NETWORK_OW, 0);
		commonHashData.Add(KEY_FLOW_TYPE, 0);
	}

	/// <summary>
	/// Empties memory only; the file on disk is untouched until the next SaveDataToFile.
	/// </summary>
	public void ClearSavedData()
	{
		commonHashData.Clear();
	}

	/// <summary>
	/// Narrower snapshot of only the three currencies, the dilithium value, level and XP, followed
	/// by a save.
	/// </summary>
	public void UpdateHudCommonData()
	{
		commonHashData[KEY_COMMAND] = Hud.Instance()._CollectibleCommand;
		commonHashData[KEY_RESEARCH] = Hud.Instance()._CollectibleResearch;
		commonHashData[KEY_POWER] = Hud.Instance()._CollectiblePower;
		commonHashData[KEY_DILITHIUM] = Hud.Instance()._CollectibleDilithium;
		commonHashData[KEY_LEVEL] = Hud.Instance()._currentLevel;
		commonHashData[KEY_XP] = Hud.Instance()._currentXP;
		SaveDataToFile();
	}

	/// <summary>
	/// Updates memory without saving; the value reaches disk with the next SaveDataToFile call from
	/// any method.
	/// </summary>
	public void UpdateRateMeData()
	{
		commonHashData[KEY_RATE_ME_INDEX] = Hud.Instance()._rateMeIndex;
	}

	public void UpdatePurchaseCountData()
	{
		commonHashData[KEY_NUMBER_OF_PURCHASE] = Hud.Instance().purchasedCount;
		SaveDataToFile();
	}

	/// <summary>
	/// Stores both lucky numbers from the Hud together and saves them.
	/// </summary>
	public void UpdateRareSuperRareIndex()
	{
		commonHashData[KEY_RARE_OFFICER_LUCKY_NUMBER] = Hud.Instance().rareSelectedNo;
		commonHashData[KEY_SR_OFFICER_LUCKY_NUMBER] = Hud.Instance().superRareSelectedNo;
		SaveDataToFile();
	}

	public void UpdateCounterData()
	{
		commonHashData[KEY_SYSTEM_COUNTER_TO_VISIT] = Hud.Instance().COUNTER_SYSTEM;
		commonHashData[KEY_QUEST_COUNTER_TO_VISIT] = Hud.Instance().COUNTER_QUEST;
		commonHashData[KEY_ACHIEVEMENTS_COUNTER_TO_VISIT] = Hud.Instance().COUNTER_ACHIEVEMENT;
		commonHashData[KEY_QUARK_COUNTER_TO_VISIT] = Hud.Instance().COUNTER_QUARK;
		commonHashData[KEY_SPIN_COUNTER_TO_VISIT] = Hud.Instance().COUNTER_SPIN;
		SaveDataToFile();
	}

	public void UpdateProbeCount()
	{
		commonHashData[KEY_PROBE_END_TIME] = Hud.Instance().probeTimerFinishTime;
		commonHashData[KEY_PROBECOUNT] = Hud.Instance()._probeCount;
		SaveDataToFile();
	}

	public void UpdateDailyRewardData()
	{
		commonHashData[KEY_DAILYREWARD_DAY] = Hud.Instance().currentDailyRewardDay;
		commonHashData[KEY_LAST_REWARD_CLAIM_TIME] = Hud.Instance().lastRewardClaimTime;
		commonHashData[KEY_LAST_SEEN_DAILY_REWARD] = Hud.Instance().lastSeenDailyReward;
		SaveDataToFile();
	}

	/// <summary>
	/// Both branches leave the key holding the Hud value. The timestamp goes under
	/// KEY_CURRENT_WATCH_VIDEO_TIME_STAMP and the spin count goes under the per-day-limit key.
	/// </summary>
	public void UpdateSpinWheelTimeAndCount()
	{
		if (commonHashData.ContainsKey(KEY_CURRENT_WATCH_VIDEO_TIME_STAMP))
		{
			commonHashData[KEY_CURRENT_WATCH_VIDEO_TIME_STAMP] = Hud.Instance().spinWheelTimeStamp;
		}
		else
		{
			commonHashData.Add(KEY_CURRENT_WATCH_VIDEO_TIME_STAMP, Hud.Instance().spinWheelTimeStamp);
		}
		if (commonHashData.ContainsKey(KEY_CURRENT_WATCH_VIDEO_PER_DAY_LIMIT))
		{
			commonHashData[KEY_CURRENT_WATCH_VIDEO_PER_DAY_LIMIT] = Hud.Instance().spinWheelCount;
		}
		else
		{
			commonHashData.Add(KEY_CURRENT_WATCH_VIDEO_PER_DAY_LIMIT, Hud.Instance().spinWheelCount);
		}
		SaveDataToFile();
	}

	public void UpdateDoubleRewardTimeAndCount()
	{
		if (commonHashData.ContainsKey(KEY_TIME_STAMP_DOUBLE_REWARD))
		{
			commonHashData[KEY_TIME_STAMP_DOUBLE_REWARD] = Hud.Instance().doubleRewardTimeStamp;
		}
		else
		{
			commonHashData.Add(KEY_TIME_STAMP_DOUBLE_REWARD, Hud.Instance().doubleRewardTimeStamp);
		}
		if (commonHashData.ContainsKey(KEY_PER_DAY_LIMIT_DOUBLE_REWARD))
		{
			commonHashData[KEY_PER_DAY_LIMIT_DOUBLE_REWARD] = Hud.Instance().doubleRewardCount;
		}
		else
		{
			commonHashData.Add(KEY_PER_DAY_LIMIT_DOUBLE_REWARD, Hud.Instance().doubleRewardCount);
		}
		SaveDataToFile();
	}

	public void UpdateQuarkRewardTimeAndCount()
	{
		if (commonHashData.ContainsKey(KEY_TIME_STAMP_QUARK))
		{
			commonHashData[KEY_TIME_STAMP_QUARK] = Hud.Instance().quarkVideoTimeStamp;
		}
		else
		{
			commonHashData.Add(KEY_TIME_STAMP_QUARK, Hud.Instance().quarkVideoTimeStamp);
		}
		if (commonHashData.ContainsKey(KEY_PER_DAY_LIMIT_QUARK))
		{
			commonHashData[KEY_PER_DAY_LIMIT_QUARK] = Hud.Instance().quarkVideoCount;
		}
		else
		{
			commonHashData.Add(KEY_PER_DAY_LIMIT_QUARK, Hud.Instance().quarkVideoCount);
		}
		SaveDataToFile();
	}

	/// <summary>
	/// The revive keys are not in the defaults, so the first call on a new table takes the Add
	/// branches.
	/// </summary>
	public void UpdateReviveTimeAndCount()
	{
		if (commonHashData.ContainsKey(KEY_TIME_STAMP_REVIVE))
		{
			commonHashData[KEY_TIME_STAMP_REVIVE] = Hud.Instance().reviveRewardTimeStamp;
		}
		else
		{
			commonHashData.Add(KEY_TIME_STAMP_REVIVE, Hud.Instance().reviveRewardTimeStamp);
		}
		if (commonHashData.ContainsKey(KEY_PER_DAY_LIMIT_REVIVE))
		{
			commonHashData[KEY_PER_DAY_LIMIT_REVIVE] = Hud.Instance().reviveRewardCount;
		}
		else
		{
			commonHashData.Add(KEY_PER_DAY_LIMIT_REVIVE, Hud.Instance().reviveRewardCount);
		}
		SaveDataToFile();
	}

	/// <summary>
	/// Takes the finish time from the caller instead of from the Hud.
	/// </summary>
	public void UpdateInfiniteProbeFinishTime(int infiniteProbeFinishTime)
	{
		commonHashData[KEY_INFINITE_PROBE_FINISH_TIME] = infiniteProbeFinishTime;
		SaveDataToFile();
	}

	/// <summary>
	/// An empty or null profile name is ignored, so a stored name is never blanked. SaveDataToFile
	/// writes nothing until this key holds a non-empty name. This method does not save.
	/// </summary>
	public void UpdatePlayerName()
	{
		string text = Hud.Instance().GetProfileName();
		if (!string.IsNullOrEmpty(text))
		{
			commonHashData[KEY_PLAYERNAME] = text;
		}
	}

	/// <summary>
	/// Same non-empty guard as UpdatePlayerName; it does not save.
	/// </summary>
	public void UpdateUserEmailAddress()
	{
		string text = Hud.Instance().GetEmailAddress();
		if (!string.IsNullOrEmpty(text))
		{
			commonHashData[KEY_USER_EMAIL_ADDRESS] = text;
		}
	}

	public void UpdatePlayerProfileCode()
	{
		commonHashData[KEY_AVATAR_IMAGE_CODE] = Hud.Instance().GetProfileCode();
		SaveDataToFile();
	}

	public void UpdateLanguage(string language)
	{
		commonHashData[KEY_LANGUAGE] = language;
		SaveDataToFile();
	}

	public void UpdateFlagShipCode()
	{
		commonHashData[KEY_FLAGSHIPCODE] = Hud.Instance()._currentShip;
		SaveDataToFile();
	}

	/// <summary>
	/// Parses through ToString, so it reads the value whether it is held as a boxed number or as
	/// text. int.Parse throws on text that is not an integer. A missing key is added as 0 in memory
	/// only.
	/// </summary>
	public int GetLastSpecialOfferShowTime()
	{
		int result = 0;
		if (commonHashData.ContainsKey(KEY_LAST_SPECIAL_OFFER_SHOWN_TIME_STAMP))
		{
			result = int.Parse(commonHashData[KEY_LAST_SPECIAL_OFFER_SHOWN_TIME_STAMP].ToString());
		}
		else
		{
			commonHashData.Add(KEY_LAST_SPECIAL_OFFER_SHOWN_TIME_STAMP, 0);
			result = 0;
		}
		return result;
	}

	public void SaveLastSpecialOfferShownTime(int time)
	{
		if (commonHashData.ContainsKey(KEY_LAST_SPECIAL_OFFER_SHOWN_TIME_STAMP))
		{
			commonHashData[KEY_LAST_SPECIAL_OFFER_SHOWN_TIME_STAMP] = time;
		}
		else
		{
			commonHashData.Add(KEY_LAST_SPECIAL_OFFER_SHOWN_TIME_STAMP, time);
		}
		SaveDataToFile();
	}

	/// <summary>
	/// Only a stored value of exactly 1 counts as purchased. A missing key, 0 or any other integer
	/// gives false.
	/// </summary>
	public bool IsSpecialOfferPurchased()
	{
		int num = 0;
		if (commonHashData.ContainsKey(KEY_SPECIAL_OFFER_PURCHASED))
		{
			num = int.Parse(commonHashData[KEY_SPECIAL_OFFER_PURCHASED].ToString());
		}
		bool result = false;
		if (num == 1)
		{
			result = true;
		}
		return result;
	}

	public void SaveSpecialOfferPurchased()
	{
		if (commonHashData.ContainsKey(KEY_SPECIAL_OFFER_PURCHASED))
		{
			commonHashData[KEY_SPECIAL_OFFER_PURCHASED] = 1;
		}
		else
		{
			commonHashData.Add(KEY_SPECIAL_OFFER_PURCHASED, 1);
		}
		SaveDataToFile();
	}

	/// <summary>
	/// Writes the Hud flag only when the key already exists, but saves in either case.
	/// </summary>
	public void SaveFreeOfficerPackStatus()
	{
		if (commonHashData.ContainsKey(KEY_IS_FREEOFFICER_UNLOCKED))
		{
			commonHashData[KEY_IS_FREEOFFICER_UNLOCKED] = Hud.Instance().isFreeOfficerPackUnlocked;
		}
		SaveDataToFile();
	}

	/// <summary>
	/// When a key is missing, it is added with the given argument. This method
	/// writes nothing to disk; the values reach the file on the next SaveDataToFile.
	/// </summary>
	public void SaveProductionMultiplierPackData(int index, int resetTime)
	{
		if (commonHashData.ContainsKey(KEY_PRODUCTION_MULTIPLIER_INDEX))
		{
			commonHashData[KEY_PRODUCTION_MULTIPLIER_INDEX] = index;
		}
		else
		{
			commonHashData.Add(KEY_PRODUCTION_MULTIPLIER_INDEX, index);
		}
		if (commonHashData.ContainsKey(KEY_PRODUCTION_MULTIPLIER_RESET_TIME))
		{
			commonHashData[KEY_PRODUCTION_MULTIPLIER_RESET_TIME] = resetTime;
		}
		else
		{
			commonHashData.Add(KEY_PRODUCTION_MULTIPLIER_RESET_TIME, resetTime);
		}
	}

	/// <summary>
	/// Stores the value and pushes it to MainDriver through UpdateOWData; nothing is written to
	/// disk here.
	/// </summary>
	public void SaveOWNetwork(int value)
	{
		if (!commonHashData.ContainsKey(KEY_ADS_NETWORK_OW))
		{
			commonHashData.Add(KEY_ADS_NETWORK_OW, value);
		}
		else
		{
			commonHashData[KEY_ADS_NETWORK_OW] = value;
		}
		UpdateOWData();
	}

	/// <summary>
	/// The value reaches MainDriver only when IfContainKey finds it non-zero. For example, a stored
	/// 2 sets adsOWtype to 2, while a stored 0 leaves adsOWtype as it was. Because IfContainKey
	/// already parsed the value, this TryParse succeeds.
	/// </summary>
	public void UpdateOWData()
	{
		if (IfContainKey(KEY_ADS_NETWORK_OW))
		{
			string s = commonHashData[KEY_ADS_NETWORK_OW].ToString();
			int.TryParse(s, out MainDriver.Instance().adsOWtype);
		}
	}

	/// <summary>
	/// Stores the value without saving, then calls UpdateFlowData.
	/// </summary>
	public void SaveFlowNetwork(int value)
	{
		if (!commonHashData.ContainsKey(KEY_FLOW_TYPE))
		{
			commonHashData.Add(KEY_FLOW_TYPE, value);
		}
		else
		{
			commonHashData[KEY_FLOW_TYPE] = value;
		}
		UpdateFlowData();
	}

	/// <summary>
	/// Sets a fixed flow name on MainDriver and does not read KEY_FLOW_TYPE.
	/// </summary>
	public void UpdateFlowData()
	{
		MainDriver.Instance().flowTypeStr = "NewTutorialFlow";
	}

	/// <summary>
	/// True only when the key exists and its text parses to a non-zero integer. For example, "3"
	/// gives true, while "0" or "abc" give false, because a failed TryParse leaves 0.
	/// </summary>
	public bool IfContainKey(string key)
	{
		bool result = false;
		if (commonHashData.ContainsKey(key))
		{
			int result2 = 0;
			int.TryParse(commonHashData[key].ToString(), out result2);
			if (result2 == 0)
			{
				result = false;
			}
			else
			{
				result = true;
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// The Hashtable indexer returns null for a missing key, so a table with no player name, or an
	/// empty one, skips the write completely.
	/// </summary>
	public void SaveDataToFile()
	{
		if (string.IsNullOrEmpty(GetValue("playerName") as string))
		{
			return;
		}
		// In the friendship view the file goes to the friend session export location; otherwise it
		// goes under the data path's Session/ExtractedDownload folder.
		string text = (!MainDriver.Instance().IsInFriendShipView()) ? (MainDriver.Instance().GetDataPath() + "/Session/ExtractedDownload") : FriendSessionManager.Instance().exportDownloadedSessionFilesLocation;
		text += "/sessionCommonData.json";
		// Stores the inverse of modifySession. Because loading always leaves modifySession false,
		// saves normally write 1.
		commonHashData["modifySession"] = ((!modifySession) ? 1 : 0);
		// The whole table is serialized to a string, encrypted, and written as text;
		// LoadDataToHashtable reverses these steps with Decrypt and ParseJSONText.
		string data = AESCryptography.Encrypt(PListManager.SaveHashToString(commonHashData));
		PListManager.SaveTextToFile(text, data);
	}

	/// <summary>
	/// Passing false reads from the friend session export location instead of the player's own
	/// folder; saves still follow the friendship-view check in SaveDataToFile.
	/// </summary>
	public void LoadDataToHashtable(bool isLoadingCommonSession = true)
	{
		string text = (!isLoadingCommonSession) ? FriendSessionManager.Instance().exportDownloadedSessionFilesLocation : (MainDriver.Instance().GetDataPath() + "/Session/ExtractedDownload");
		text += "/sessionCommonData.json";
		if (File.Exists(text))
		{
			string result = PListManager.ParseJSONFileToString(text);
			string s = AESCryptography.Decrypt(result);
			// Fills the existing table through ref. Keys that the file does not contain keep
			// whatever the table already held.
			PListManager.ParseJSONText(s, ref commonHashData);
			// A file without "modifySession" is treated as 0. For example, with no key, 0 is
			// added, modifySession becomes true, the achievements counter is reset to 0 and the
			// flag is set back to false, so the next save writes 1 and the reset does not repeat.
			if (!commonHashData.ContainsKey("modifySession"))
			{
				commonHashData.Add("modifySession", 0);
			}
			modifySession = (commonHashData["modifySession"].ToString() == "0");
			if (modifySession)
			{
				modifySession = false;
				commonHashData[KEY_ACHIEVEMENTS_COUNTER_TO_VISIT] = 0;
			}
		}
		else
		{
			if (commonHashData == null)
			{
				commonHashData = new Hashtable();
			}
			// With no file, defaults are added with Add. This throws if the table already holds
			// any of those keys, so it relies on the table being empty here.
			AddDefaultDataToHash();
		}
	}

	/// <summary>
	/// Returns null for a missing key instead of throwing.
	/// </summary>
	public object GetValue(string key)
	{
		return commonHashData[key];
	}

	/// <summary>
	/// Updates the played count, and the won count on a win, in both the table and STGameManager.
	/// It then appends 1 for a win or 0 for a loss to a history of at most five entries.
	/// </summary>
	public void UpdatePvPBattleData(bool battleStatus)
	{
		if (commonHashData.ContainsKey(KEY_PVP_BATTLE_DATA))
		{
			Hashtable hashtable = commonHashData[KEY_PVP_BATTLE_DATA] as Hashtable;
			int num = int.Parse(hashtable["noOfBattlesPlayed"].ToString());
			num++;
			STGameManager.Instance().num_pvp_played = num;
			hashtable["noOfBattlesPlayed"] = num;
			int num2 = int.Parse(hashtable["noOfBattlesWon"].ToString());
			if (battleStatus)
			{
				num2++;
				STGameManager.Instance().num_pvp_won = num2;
				hashtable["noOfBattlesWon"] = num2;
			}
			ArrayList arrayList = hashtable["last5BattlesStatus"] as ArrayList;
			// Drops the oldest entry before appending so the list stays at five. For example,
			// [1,0,0,1,1] followed by a loss becomes [0,0,1,1,0].
			if (arrayList.Count == 5)
			{
				arrayList.RemoveAt(0);
			}
			arrayList.Add((!battleStatus) ? 0 : 1);
			hashtable["last5BattlesStatus"] = arrayList;
		}
		else
		{
			// This is the first recorded battle, so the played count is 1, the won count is 1 or
			// 0, and the history has one entry.
			Hashtable hashtable2 = new Hashtable();
			hashtable2.Add("noOfBattlesPlayed", 1);
			hashtable2.Add("noOfBattlesWon", (!battleStatus) ? 0 : 1);
			STGameManager.Instance().num_pvp_played = 1;
			STGameManager.Instance().num_pvp_won = ((!battleStatus) ? 0 : 1);
			ArrayList arrayList2 = new ArrayList();
			arrayList2.Add((!battleStatus) ? 0 : 1);
			hashtable2.Add("last5BattlesStatus", arrayList2);
			commonHashData.Add(KEY_PVP_BATTLE_DATA, hashtable2);
		}
		SaveDataToFile();
	}

	/// <summary>
	/// Returns null when no battle has been recorded. Otherwise it returns the live list, so
	/// changes to it are kept.
	/// </summary>
	public ArrayList GetLast5BattleData()
	{
		ArrayList result = null;
		if (commonHashData.ContainsKey(KEY_PVP_BATTLE_DATA))
		{
			Hashtable hashtable = commonHashData[KEY_PVP_BATTLE_DATA] as Hashtable;
			result = (hashtable["last5BattlesStatus"] as ArrayList);
		}
		return result;
	}

	public int GetNoOfBattledsPlayed()
	{
		int result = 0;
		if (commonHashData.ContainsKey(KEY_PVP_BATTLE_DATA))
		{
			Hashtable hashtable = commonHashData[KEY_PVP_BATTLE_DATA] as Hashtable;
			result = int.Parse(hashtable["noOfBattlesPlayed"].ToString());
		}
		return result;
	}

	public int GetNoOfBattledsWon()
	{
		int result = 0;
		if (commonHashData.ContainsKey(KEY_PVP_BATTLE_DATA))
		{
			Hashtable hashtable = commonHashData[KEY_PVP_BATTLE_DATA] as Hashtable;
			result = int.Parse(hashtable["noOfBattlesWon"].ToString());
		}
		return result;
	}

	/// <summary>
	/// Same counting as UpdatePvPBattleData, but for missions and with no history list.
	/// </summary>
	public void UpdateMissionsData(bool battleStatus)
	{
		if (commonHashData.ContainsKey(KEY_MISSIONS_PLAYED_DATA))
		{
			Hashtable hashtable = commonHashData[KEY_MISSIONS_PLAYED_DATA] as Hashtable;
			int num = int.Parse(hashtable["noOfMissionsPlayed"].ToString());
			num++;
			STGameManager.Instance().num_pve_played = num;
			hashtable["noOfMissionsPlayed"] = num;
			int num2 = int.Parse(hashtable["noOfMissionsWon"].ToString());
			if (battleStatus)
			{
				num2++;
				STGameManager.Instance().num_pve_won = num2;
				hashtable["noOfMissionsWon"] = num2;
			}
		}
		else
		{
			Hashtable hashtable2 = new Hashtable();
			hashtable2.Add("noOfMissionsPlayed", 1);
			hashtable2.Add("noOfMissionsWon", (!battleStatus) ? 0 : 1);
			STGameManager.Instance().num_pve_won = ((!battleStatus) ? 0 : 1);
			STGameManager.Instance().num_pve_played = 1;
			commonHashData.Add(KEY_MISSIONS_PLAYED_DATA, hashtable2);
		}
		SaveDataToFile();
	}

	public int GetNoOfMissionsPlayed()
	{
		int result = 0;
		if (commonHashData.ContainsKey(KEY_MISSIONS_PLAYED_DATA))
		{
			Hashtable hashtable = commonHashData[KEY_MISSIONS_PLAYED_DATA] as Hashtable;
			result = int.Parse(hashtable["noOfMissionsPlayed"].ToString());
		}
		return result;
	}

	public int GetNoOfMissionsWon()
	{
		int result = 0;
		if (commonHashData.ContainsKey(KEY_MISSIONS_PLAYED_DATA))
		{
			Hashtable hashtable = commonHashData[KEY_MISSIONS_PLAYED_DATA] as Hashtable;
			result = int.Parse(hashtable["noOfMissionsWon"].ToString());
		}
		return result;
	}

	/// <summary>
	/// ADD skips codes that are already present, so the list holds each code at most once. REMOVE
	/// and ADD on a missing or existing code make no change. CLEAR empties the list. The table and
	/// list are written back so that freshly created ones become part of the saved data.
	/// </summary>
	public void UpdateAMAssignedOfficer(string officerCode, MISSION_OFFICER action)
	{
		Hashtable hashtable = commonHashData["awayMissionAssignedOfficer"] as Hashtable;
		if (hashtable == null)
		{
			hashtable = new Hashtable();
		}
		ArrayList arrayList = null;
		if (hashtable.ContainsKey("officersAssigned"))
		{
			arrayList = (hashtable["officersAssigned"] as ArrayList);
		}
		else
		{
			arrayList = new ArrayList();
			hashtable["officersAssigned"] = arrayList;
		}
		if (action == MISSION_OFFICER.ADD)
		{
			if (!arrayList.Contains(officerCode))
			{
				arrayList.Add(officerCode);
			}
		}
		else if (action == MISSION_OFFICER.REMOVE)
		{
			if (arrayList.Contains(officerCode))
			{
				arrayList.Remove(officerCode);
			}
		}
		else if (action == MISSION_OFFICER.CLEAR)
		{
			arrayList.Clear();
		}
		hashtable["officersAssigned"] = arrayList;
		commonHashData["awayMissionAssignedOfficer"] = hashtable;
		SaveDataToFile();
	}

	/// <summary>
	/// Creates the nested table and list when they are missing and stores them in memory without
	/// saving. It returns the live list, so a caller's changes are saved by the next
	/// SaveDataToFile.
	/// </summary>
	public ArrayList GetOfficersAssignedToAM()
	{
		Hashtable hashtable = commonHashData["awayMissionAssignedOfficer"] as Hashtable;
		if (hashtable == null)
		{
			hashtable = new Hashtable();
		}
		ArrayList arrayList = null;
		if (hashtable.ContainsKey("officersAssigned"))
		{
			arrayList = (hashtable["officersAssigned"] as ArrayList);
		}
		else
		{
			arrayList = new ArrayList();
			hashtable["officersAssigned"] = arrayList;
		}
		commonHashData["awayMissionAssignedOfficer"] = hashtable;
		return arrayList;
	}

	/// <summary>
	/// With a story code, marks that story completed, at most once per code, and resets the
	/// selected officer, current story and step. With no code, copies the current progress from
	/// SV_OfficerStorymanager. Both paths save.
	/// </summary>
	public void UpdateOfficerStoryData(string storyCode = "")
	{
		if (!commonHashData.ContainsKey(KEY_OFFICER_STORY_DATA))
		{
			commonHashData.Add(KEY_OFFICER_STORY_DATA, new Hashtable());
		}
		Hashtable hashtable = commonHashData[KEY_OFFICER_STORY_DATA] as Hashtable;
		if (hashtable == null)
		{
			hashtable = new Hashtable();
		}
		if (!hashtable.ContainsKey(KEY_OFFICER_STORY_COMPLETED_STORY))
		{
			hashtable.Add(KEY_OFFICER_STORY_COMPLETED_STORY, new ArrayList());
		}
		ArrayList arrayList = hashtable[KEY_OFFICER_STORY_COMPLETED_STORY] as ArrayList;
		if (arrayList == null)
		{
			arrayList = new ArrayList();
		}
		if (!string.IsNullOrEmpty(storyCode))
		{
			if (!arrayList.Contains(storyCode))
			{
				arrayList.Add(storyCode);
			}
			if (hashtable.ContainsKey(KEY_OFFICER_STORY_SELECTED_OFFICER))
			{
				hashtable[KEY_OFFICER_STORY_SELECTED_OFFICER] = string.Empty;
			}
			else
			{
				hashtable.Add(KEY_OFFICER_STORY_SELECTED_OFFICER, string.Empty);
			}
			if (hashtable.ContainsKey(KEY_OFFICER_STORY_CURRENT_STORY))
			{
				hashtable[KEY_OFFICER_STORY_CURRENT_STORY] = string.Empty;
			}
			else
			{
				hashtable.Add(KEY_OFFICER_STORY_CURRENT_STORY, string.Empty);
			}
			if (hashtable.ContainsKey(KEY_OFFICER_STORY_CURRENT_STEP))
			{
				hashtable[KEY_OFFICER_STORY_CURRENT_STEP] = 0;
			}
			else
			{
				hashtable.Add(KEY_OFFICER_STORY_CURRENT_STEP, 0);
			}
			SaveDataToFile();
		}
		else
		{
			if (hashtable.ContainsKey(KEY_OFFICER_STORY_COMPLETED_STORY))
			{
				hashtable[KEY_OFFICER_STORY_COMPLETED_STORY] = arrayList;
			}
			else
			{
				hashtable.Add(KEY_OFFICER_STORY_COMPLETED_STORY, arrayList);
			}
			if (hashtable.ContainsKey(KEY_OFFICER_STORY_SELECTED_OFFICER))
			{
				hashtable[KEY_OFFICER_STORY_SELECTED_OFFICER] = SV_OfficerStorymanager.Instance().selectedOfficerCode;
			}
			else
			{
				hashtable.Add(KEY_OFFICER_STORY_SELECTED_OFFICER, SV_OfficerStorymanager.Instance().selectedOfficerCode);
			}
			if (hashtable.ContainsKey(KEY_OFFICER_STORY_CURRENT_STORY))
			{
				hashtable[KEY_OFFICER_STORY_CURRENT_STORY] = SV_OfficerStorymanager.Instance().currentStoryCode;
			}
			else
			{
				hashtable.Add(KEY_OFFICER_STORY_CURRENT_STORY, SV_OfficerStorymanager.Instance().currentStoryCode);
			}
			if (hashtable.ContainsKey(KEY_OFFICER_STORY_CURRENT_STEP))
			{
				hashtable[KEY_OFFICER_STORY_CURRENT_STEP] = SV_OfficerStorymanager.Instance().currentStoryStep;
			}
			else
			{
				hashtable.Add(KEY_OFFICER_STORY_CURRENT_STEP, SV_OfficerStorymanager.Instance().currentStoryStep);
			}
			SaveDataToFile();
		}
	}

	/// <summary>
	/// Returns the live nested table, or null when the key is missing.
	/// </summary>
	public Hashtable GetOfficerStorySessionData()
	{
		if (commonHashData.ContainsKey(KEY_OFFICER_STORY_DATA))
		{
			Hashtable result = commonHashData[KEY_OFFICER_STORY_DATA] as Hashtable;
			return result;
		}
		return null;
	}

	/// <summary>
	/// Changes the flagship data held by SessionShipSavedData, not this table, and writes nothing
	/// to disk.
	/// </summary>
	public void RemoveOfficerFromFlagShip(string officerCode)
	{
		ShipSessionData currentFlagShipData = SessionShipSavedData.Instance().getCurrentFlagShipData();
		if (currentFlagShipData.officersAssigned.Contains(officerCode))
		{
			currentFlagShipData.officersAssigned.Remove(officerCode);
		}
	}

	/// <summary>
	/// A null officer gives false without looking up the flagship.
	/// </summary>
	public bool CheckIfFlagShipContainsThisOfficer(SessionOfficerData officerData)
	{
		bool result = false;
		if (officerData != null)
		{
			ShipSessionData currentFlagShipData = SessionShipSavedData.Instance().getCurrentFlagShipData();
			if (currentFlagShipData.officersAssigned.Contains(officerData.code))
			{
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Only fleet ships with a non-null officer list are checked. The loop stops at the first
	/// match.
	/// </summary>
	public bool AnyFleetShipContainsThisOfficer(string officerCode)
	{
		bool result = false;
		foreach (string key in SessionShipSavedData.Instance().getAllShipHash().Keys)
		{
			ShipSessionData shipData = SessionShipSavedData.Instance().getShipData(key);
			if (shipData.isFleetShip && shipData.officersAssigned != null && shipData.officersAssigned.Contains(officerCode))
			{
				result = true;
				break;
			}
		}
		return result;
	}
}
