/*
 * Routes game analytics calls to one of several backends, chosen on each call by ANALYTICS_TYPE:
 * the LocalAnalytics singleton, Flurry, Kongregate or Unity Analytics. Callers reach one lazily
 * created object through Instance() and name events with the EVENT_NAME enum. OnLogEvent casts
 * that enum to int and uses it as an index into the EventNames table, so the text sent is the
 * table entry, not the enum member's name. Sessions are opened with OnSessionStart and closed with
 * OnSessionEnd, and many backend choices fall into empty cases that do nothing. Parameters arrive
 * as a string-to-object dictionary and are reshaped for each backend that gets them.
 */
using UnityEngine;
using System.Collections;
using AnalyticsFlurry;
using System.Collections.Generic;

/// <summary>
/// Plain class, not a MonoBehaviour, so it needs no GameObject; its only instance state is the
/// EventNames table.
/// </summary>
public class STAnalytics
{

	/// <summary>
	/// Set on the first Instance() call and reused after that; nothing in this class resets it.
	/// </summary>
	private static STAnalytics _instance = null;

	/// <summary>
	/// DELTA and ADJUST are prepended to the event name in the Kongregate branch of OnLogEvent to
	/// make two extra event names per call.
	/// </summary>
	private const string DELTA="delta.";
	private const string SWRVE="swrve.";
	private const string ADJUST="adjust.";

	/// <summary>
	/// Each public method switches on this value, and a member with no case or an empty case makes
	/// the call do nothing. ALL does not mean every backend: in OnSessionStart it starts the local
	/// and Flurry sessions, in OnLogEvent it logs to Flurry only, in OnSessionEnd it does nothing,
	/// and OnFinishPurchase has no case for it.
	/// </summary>
	public enum ANALYTICS_TYPE
	{
		ALL,
		SK,
		FLURRY,
		KONGREGATE,
		SWRVE,
		UNITY,
		GOOGLE,
		UPSHOT
	}

	/// <summary>
	/// Event parameter names; ToString() gives the key (as the literal "Current_level" elsewhere).
	/// </summary>
	public enum PARAMETER
	{
		Map_code,
		Current_level,
		Planet_Name
	}

	/// <summary>
	/// Values count up from 0 in declaration order, so FIRST_GAME_LAUNCH is 0 and
	/// background_visits, the 259th member, is 258. Each value is used directly as an index into
	/// EventNames, so inserting, removing or reordering a member moves every later event onto a
	/// different string unless EventNames changes the same way.
	/// </summary>
	public enum EVENT_NAME
	{
		FIRST_GAME_LAUNCH,
		QUIT_SPLASH,
		QUIT_LOADING,
		NAME_EDIT,
		ROOM_CONSTRUCTION,
		ROOM_CONSTRUCTION_SPEEDUP,
		ROOM_UPGRADE,
		ROOM_UPGRADE_SPEEDUP,
		ROOM_REPAIR,
		ROOM_REPAIR_SPEEDUP,
		ROOM_HURRY,
		ROOMS_HURRY_SUCCESS,
		ROOMS_HURRY_FAIL,
		ROOM_DECONSTRUCTION,
		ROOM_INSTANT_UNLOCK,
		ROOM_RESALE,
		ROOM_INVENTORY,
		ROOMS_PLACEFROMINVENTORY,
		ASSIGN_CREW,
		ASSIGN_CREW_REDALERT,
		SYSTEM_BUTTONTAP,
		PLANET_UNLOCK_LEVEL,
		PLANET_OCCUPIED,
		OCCUPIED_PLANET_INPROGRESS,
		OFFICER_ASSIGN,
		MISSION_START,
		MISSION_COMPLETED,
		MISSION_FAILED,
		MISSION_BEAMOUT,
		MISSION_CONTINUE,
		MISSION_REPLAYED,
		PLANET_PROBE,
		PLANET_PROBE_SPEEDUP,
		INTERATIVEOBJECT_START,
		INTERATIVEOBJECT_SUCEESS,
		INTERATIVEOBJECT_FAIL,
		INTERATIVEOBJECT_RETRY,
		MISSION_ABORT,
		MISSION_COMBAT_START,
		MISSION_COMBAT_SUCCESS,
		MISSION_COMBAT_FAIL,
		OFFICER_REVIVE,
		OFFICER_FOUND,
		OFFICER_FOUND_CLAIMED,
		OFFICER_FOUND_MISSIONFAILED,
		OFFICER_PACKPURCHASE,
		OFFICER_TRAIN,
		OFFICER_TRAIN_SPEEDUP,
		OFFICER_HEAL,
		OFFICER_HEAL_SPEEDUP,
		CREW_ASSIGN,
		QUARKS_BUTTON,
		DABOWHEEL_FREE_SPIN,
		DABOWHEEL_PURCHASE,
		DABOWHEEL_PURCHASE_SPIN,
		VIDEO_WATCHED,
		DILITHIUM_TO_COMMAND,
		DILITHIUM_TO_RESEARCH,
		DILITHIUM_TO_POWER,
		IAP_DILITHIUM,
		SHIP_PURCHASE,
		SHIP_CONTRUCTION_SPEEDUP,
		SHIP_UPGRADE,
		SHIP_UPGRADE_SPEEDUP,
		SHIP_OFFICER_ASSIGN,
		SHIP_OFFICER_UNASSIGN,
		SHIP_HANGAR,
		SHIP_DESTROY,
		SHIP_CURRENT_FLAGSHIP,
		SHIP_REPAIR,
		SHIP_REPAIR_SPEEDUP,
		SHIP_INSTANT_UNLOCK,
		MAKE_FLAGSHIP,
		RIFT_TAP,
		NEW_OPPONENT,
		BATTLE_ENGAGE,
		BATTLE_WIN_REALPLAYER,
		BATTLE_LOST_REALPLAYER,
		BATTLE_WIN_BOT,
		BATTLE_LOST_BOT,
		SHIP_ABILITYUSED,
		OFFICER_ABILITYUSED,
		FB_CONNECTED,
		FB_SHARE,
		FRIEND_INVITE,
		TWITTER_CONNECTED,
		TWEET_SENT,
		ACHEIVEMENT_TAP,
		ACHEIVEMENT_COMPLETED,
		ACHEIVEMENT_CLAIM,
		SETTINGS_BUTTON,
		MUSIC_TOGGLE,
		HELP_BUTTON,
		CREDITS,
		TASKS_TAP,
		TASKS_COMPLETED,
		TASK_CLAIM,
		LEVEL_UP,
		STORE_BUTTON,
		IAP_ATTEMPTS,
		IAP_TRANSACTIONS,
		IAP_FAILS,
		SKIPINTRO,
		INTRO_TUT_1,
		INTRO_TUT_2,
		INTRO_TUT_3,
		INTRO_TUT_4,
		INTRO_TUT_5,
		INTRO_TUT_6,
		INTRO_TUT_COMPLETE,
		SHIP_TUT_1,
		SHIP_TUT_2,
		SHIP_TUT_3,
		SHIP_TUT_4,
		SHIP_TUT_5,
		SHIP_TUT_6,
		SHIP_TUT_7,
		SHIP_TUT_8,
		SHIP_TUT_9,
		SHIP_TUT_10,
		SHIP_TUT_11,
		SHIP_TUT_12,
		SHIP_TUT_13,
		SHIP_TUT_14,
		SHIP_TUT_15,
		SHIP_TUT_16,
		SHIP_TUT_17,
		SHIP_TUT_18,
		SHIP_TUT_19,
		SHIP_TUT_20,
		SHIP_TUT_21,
		SHIP_TUT_22,
		SHIP_TUT_23,
		SHIP_TUT_24,
		SHIP_TUT_25,
		SHIP_TUT_26,
		SHIP_TUT_27,
		SHIP_TUT_28,
		SHIP_TUT_COMPLETE,
		FLEET_TUT_1,
		FLEET_TUT_2,
		FLEET_TUT_3,
		FLEET_TUT_4,
		FLEET_TUT_5,
		FLEET_TUT_6,
		FLEET_TUT_7,
		FLEET_TUT_8,
		FLEET_TUT_9,
		FLEET_TUT_10,
		FLEET_TUT_11,
		FLEET_TUT_12,
		FLEET_TUT_13,
		FLEET_TUT_14,
		FLEET_TUT_15,
		FLEET_TUT_16,
		FLEET_TUT_COMPLETE,
		AM_TUT_1,
		AM_TUT_2,
		AM_TUT_3,
		AM_TUT_4,
		AM_TUT_5,
		AM_TUT_6,
		AM_TUT_7,
		AM_TUT_8,
		AM_TUT_9,
		AM_TUT_10,
		MISSION1_TUT_1,
		MISSION1_TUT_2,
		MISSION1_TUT_3,
		MISSION1_TUT_4,
		MISSION1_TUT_5,
		MISSION1_TUT_6,
		MISSION1_TUT_7,
		MISSION1_TUT_8,
		MISSION1_TUT_9,
		MISSION1_TUT_10,
		MISSION1_TUT_11,
		MISSION1_TUT_12,
		MISSION1_TUT_13,
		MISSION1_TUT_14,
		MISSION1_TUT_15,
		MISSION1_TUT_16,
		MISSION1_TUT_17,
		MISSION1_TUT_18,
		MISSION1_TUT_19,
		MISSION1_TUT_20,
		MISSION1_TUT_COMPLETE,
		MISSION2_TUT_1,
		MISSION2_TUT_2,
		MISSION2_TUT_3,
		MISSION2_TUT_4,
		MISSION2_TUT_5,
		MISSION2_TUT_6,
		MISSION2_TUT_7,
		MISSION2_TUT_8,
		MISSION2_TUT_9,
		MISSION2_TUT_10,
		MISSION2_TUT_11,
		MISSION2_TUT_12,
		MISSION2_TUT_13,
		MISSION2_TUT_14,
		MISSION2_TUT_15,
		MISSION2_TUT_16,
		MISSION2_TUT_17,
		MISSION2_TUT_18,
		MISSION2_TUT_19,
		MISSION2_TUT_20,
		MISSION2_TUT_21,
		MISSION2_TUT_22,
		MISSION2_TUT_23,
		MISSION2_TUT_24,
		MISSION2_TUT_25,
		MISSION2_TUT_COMPLETE,
		MISSION3_TUT_1,
		MISSION3_TUT_2,
		MISSION3_TUT_3,
		MISSION3_TUT_4,
		MISSION3_TUT_5,
		MISSION3_TUT_6,
		MISSION3_TUT_7,
		MISSION3_TUT_8,
		MISSION3_TUT_9,
		MISSION3_TUT_10,
		MISSION3_TUT_11,
		MISSION3_TUT_12,
		MISSION3_TUT_13,
		MISSION3_TUT_14,
		MISSION3_TUT_COMPLETE,
		FLEETBATLLES_TUT_1,
		FLEETBATLLES_TUT_2,
		FLEETBATLLES_TUT_3,
		FLEETBATLLES_TUT_4,
		FLEETBATLLES_TUT_5,
		FLEETBATLLES_TUT_6,
		FLEETBATLLES_TUT_7,
		FLEETBATLLES_TUT_8,
		FLEETBATLLES_TUT_9,
		FLEETBATLLES_TUT_10,
		FLEETBATLLES_TUT_11,
		FLEETBATLLES_TUT_12,
		FLEETBATLLES_TUT_13,
		FLEETBATLLES_TUT_14,
		FLEETBATLLES_TUT_COMPLETE,
		player_level_ups,
		ad_start,
		ad_end,
		play_starts,
		play_ends,
		economy_transactions,
		tutorial_step_ends,
		resources,
		nav_actions,
		task_appears,
		task_completes,
		social_actions,
		settings_changes,
		loading_ends,
		foreground_visits,
		background_visits,
		/// <summary>
		/// The explicit numbers continue the implicit run where background_visits is 258, so they
		/// still match array positions. A value that skipped ahead would read the wrong entry or
		/// run past the end of EventNames and throw IndexOutOfRangeException.
		/// </summary>
		PROBE_FUFILL = 259,
		COLLECT_RESOURCES = 260,
		HEAL_ALL_OFFICER = 261,
		Daily_rewards = 262,
		Officer_Story_Start = 263,
		Officer_Story_Completed = 264,
		Reset_Data = 265,
		Rate_Game = 266,
		Planet_Progress = 267,
		Watch_Ad = 268,
		Quick_Buy = 269,
		Goto_store=270,
		AM_Heal_Deeplink=271,
		Floor_hazard=272,
	}
	
	/// <summary>
	/// Wire names, one per EVENT_NAME value at the same position. Entries need not match the enum
	/// spelling: DABOWHEEL_PURCHASE_SPIN (index 54) sends "Dabowheel_Paid_Spin_Reward",
	/// QUARKS_BUTTON sends "Quark's_Button" and FB_CONNECTED sends "FB-Connected".
	/// </summary>
	private string[] EventNames = {
		"First_Game_Launch",
		"Quit_Splash",
		"Quit_Loading",
		"Name_Edit",
		"Room_Construction",
		"Room_Construction_Speedup",
		"Room_Upgrade",
		"Room_Upgrade_Speedup",
		"Room_Repair",
		"Room_Repair_Speedup",
		"Room_Hurry",
		"Rooms_Hurry_Success",
		"Rooms_Hurry_Fail",
		"Room_Deconstruction",
		"Room_Instant_Unlock",
		"Room_Resale",
		"Room_Inventory",
		"Rooms_PlaceFromInventory",
		"Assign_Crew",
		"Assign_Crew_Redalert",
		"System_Buttontap",
		"Planet_Unlock_Level",
		"Planet_Occupied",
		"Occupied_Planet_Inprogress",
		"Officer_Assign",
		"Mission_Start",
		"Mission_Completed",
		"Mission_Failed",
		"Mission_Beamout",
		"Mission_Continue",
		"Mission_Replayed",
		"Planet_Probe",
		"Planet_Probe_Speedup",
		"Interativeobject_Start",
		"Interativeobject_Suceess",
		"Interativeobject_Fail",
		"Interativeobject_Retry",
		"Mission_Abort",
		"Mission_Combat_Start",
		"Mission_Combat_Success",
		"Mission_Combat_Fail",
		"Officer_Revive",
		"Officer_Found",
		"Officer_Found_Claimed",
		"Officer_Found_missionfailed",
		"Officer_PackPurchase",
		"Officer_Train",
		"Officer_Train_Speedup",
		"Officer_Heal",
		"Officer_Heal_Speedup",
		"Crew_Assign",
		"Quark's_Button",
		"Dabowheel_Free_Spin",
		"Dabowheel_Purchase",
		"Dabowheel_Paid_Spin_Reward",
		"Video_Watched",
		"Dilithium_To_Command",
		"Dilithium_To_Research",
		"Dilithium_To_Power",
		"IAP_Dilithium",
		"Ship_Purchase",
		"Ship_Contruction_Speedup",
		"Ship_Upgrade",
		"Ship_Upgrade_Speedup",
		"Ship_Officer_Assign",
		"Ship_Officer_Unassign",
		"Ship_Hangar",
		"Ship_Destroy",
		"Ship_Current_Flagship",
		"Ship_Repair",
		"Ship_Repair_Speedup",
		"Ship_Instant_Unlock",
		"Make_Flagship",
		"Rift_Tap",
		"New_Opponent",
		"Battle_Engage",
		"Battle_Win_Realplayer",
		"Battle_lost_Realplayer",
		"Battle_Win_Bot",
		"Battle_lost_Bot",
		"Ship_Abilityused",
		"Officer_Abilityused",
		"FB-Connected",
		"FB_Share",
		"Friend_Invite",
		"Twitter_Connected",
		"Tweet_sent",
		"Acheivement_Tap",
		"Acheivement_Completed",
		"Acheivement_Claim",
		"Settings_button",
		"Music_toggle",
		"Help_button",
		"Credits",
		"Tasks_Tap",
		"Tasks_Completed",
		"Task_Claim",
		"Level_Up",
		"Store_Button",
		"iap_attempts",
		"iap_transactions",
		"iap_fails",
		"SkipIntro",
		"Intro_Tut_1",
		"Intro_Tut_2",
		"Intro_Tut_3",
		"Intro_Tut_4",
		"Intro_Tut_5",
		"Intro_Tut_6",
		"Intro_Tut_Complete",
		"Ship_Tut_1",
		"Ship_Tut_2",
		"Ship_Tut_3",
		"Ship_Tut_4",
		"Ship_Tut_5",
		"Ship_Tut_6",
		"Ship_Tut_7",
		"Ship_Tut_8",
		"Ship_Tut_9",
		"Ship_Tut_10",
		"Ship_Tut_11",
		"Ship_Tut_12",
		"Ship_Tut_13",
		"Ship_Tut_14",
		"Ship_Tut_15",
		"Ship_Tut_16",
		"Ship_Tut_17",
		"Ship_Tut_18",
		"Ship_Tut_19",
		"Ship_Tut_20",
		"Ship_Tut_21",
		"Ship_Tut_22",
		"Ship_Tut_23",
		"Ship_Tut_24",
		"Ship_Tut_25",
		"Ship_Tut_26",
		"Ship_Tut_27",
		"Ship_Tut_28",
		"Ship_Tut_complete",
		"Fleet_Tut_1",
		"Fleet_Tut_2",
		"Fleet_Tut_3",
		"Fleet_Tut_4",
		"Fleet_Tut_5",
		"Fleet_Tut_6",
		"Fleet_Tut_7",
		"Fleet_Tut_8",
		"Fleet_Tut_9",
		"Fleet_Tut_10",
		"Fleet_Tut_11",
		"Fleet_Tut_12",
		"Fleet_Tut_13",
		"Fleet_Tut_14",
		"Fleet_Tut_15",
		"Fleet_Tut_16",
		"Fleet_Tut_Complete",
		"AM_Tut_1",
		"AM_Tut_2",
		"AM_Tut_3",
		"AM_Tut_4",
		"AM_Tut_5",
		"AM_Tut_6",
		"AM_Tut_7",
		"AM_Tut_8",
		"AM_Tut_9",
		"AM_Tut_10",
		"Mission1_Tut_1",
		"Mission1_Tut_2",
		"Mission1_Tut_3",
		"Mission1_Tut_4",
		"Mission1_Tut_5",
		"Mission1_Tut_6",
		"Mission1_Tut_7",
		"Mission1_Tut_8",
		"Mission1_Tut_9",
		"Mission1_Tut_10",
		"Mission1_Tut_11",
		"Mission1_Tut_12",
		"Mission1_Tut_13",
		"Mission1_Tut_14",
		"Mission1_Tut_15",
		"Mission1_Tut_16",
		"Mission1_Tut_17",
		"Mission1_Tut_18",
		"Mission1_Tut_19",
		"Mission1_Tut_20",
		"Mission1_Tut_Complete",
		"Mission2_Tut_1",
		"Mission2_Tut_2",
		"Mission2_Tut_3",
		"Mission2_Tut_4",
		"Mission2_Tut_5",
		"Mission2_Tut_6",
		"Mission2_Tut_7",
		"Mission2_Tut_8",
		"Mission2_Tut_9",
		"Mission2_Tut_10",
		"Mission2_Tut_11",
		"Mission2_Tut_12",
		"Mission2_Tut_13",
		"Mission2_Tut_14",
		"Mission2_Tut_15",
		"Mission2_Tut_16",
		"Mission2_Tut_17",
		"Mission2_Tut_18",
		"Mission2_Tut_19",
		"Mission2_Tut_20",
		"Mission2_Tut_21",
		"Mission2_Tut_22",
		"Mission2_Tut_23",
		"Mission2_Tut_24",
		"Mission2_Tut_25",
		"Mission2_Tut_Complete",
		"Mission3_Tut_1",
		"Mission3_Tut_2",
		"Mission3_Tut_3",
		"Mission3_Tut_4",
		"Mission3_Tut_5",
		"Mission3_Tut_6",
		"Mission3_Tut_7",
		"Mission3_Tut_8",
		"Mission3_Tut_9",
		"Mission3_Tut_10",
		"Mission3_Tut_11",
		"Mission3_Tut_12",
		"Mission3_Tut_13",
		"Mission3_Tut_14",
		"Mission3_Tut_Complete",
		"Fleetbatlles_Tut_1",
		"Fleetbatlles_Tut_2",
		"Fleetbatlles_Tut_3",
		"Fleetbatlles_Tut_4",
		"Fleetbatlles_Tut_5",
		"Fleetbatlles_Tut_6",
		"Fleetbatlles_Tut_7",
		"Fleetbatlles_Tut_8",
		"Fleetbatlles_Tut_9",
		"Fleetbatlles_Tut_10",
		"Fleetbatlles_Tut_11",
		"Fleetbatlles_Tut_12",
		"Fleetbatlles_Tut_13",
		"Fleetbatlles_Tut_14",
		"Fleetbatlles_Tut_Complete",
		"player_level_ups",
		"ad_start",
		"ad_end",
		"play_starts",
		"play_ends",
		"economy_transactions",
		"tutorial_step_ends",
		"resources",
		"nav_actions",
		"task_appears",
		"task_completes",
		"social_actions",
		"settings_changes",
		"loading_ends",
		"foreground_visits",
		"background_visits",
		"Probe_fullfill",
		"COLLECT_RESOURCES",
		"Heal_all_officer",
		"Daily_rewards",
		"Officer_Story_Start",
		"Officer_Story_Completed",
		"Reset_Data",
		"Rate_Game",
		"Planet_Progress",
		"Watch_Ad",
		"Quick_Buy",
		"Goto_store",
		"AM_Heal_Deeplink",
		"Floor_hazard"
	};
	
	/// <summary>
	/// Does no work; EventNames is filled by its field initializer whenever an instance is made.
	/// </summary>
	public STAnalytics () {
	}
	
	/// <summary>
	/// Creates the shared object on the first call and returns that same object on every later
	/// call. The constructor is public, so separate instances can also be made; they behave the
	/// same because they hold nothing but EventNames.
	/// </summary>
	public static STAnalytics Instance ()
	{
			if (_instance == null) {
			
					_instance = new STAnalytics ();
			}
			
			return _instance;
	}
	
	/// <summary>
	/// Only ALL, FLURRY and SK do work. SK starts the LocalAnalytics session, FLURRY starts the
	/// Flurry session with two fixed key strings, and ALL does both, the local session first. Every
	/// other case returns at once.
	/// </summary>
	public void OnSessionStart (ANALYTICS_TYPE analyticsType, string eventName = "", Dictionary<string,object> parameters = null)
	{
			switch (analyticsType) {
			
			case ANALYTICS_TYPE.ALL:

					LocalAnalytics.Instance ().OnSessionStart ();
					AnalyticsFlurry.Flurry.Instance.StartSession("YOUR_FLURRY_API_KEY_1","YOUR_FLURRY_API_KEY_2");
					
					break;
			
			case ANALYTICS_TYPE.FLURRY:


					AnalyticsFlurry.Flurry.Instance.StartSession("YOUR_FLURRY_API_KEY_1","YOUR_FLURRY_API_KEY_2");

					break;
			
			case ANALYTICS_TYPE.UPSHOT:
					break;
			
			case ANALYTICS_TYPE.GOOGLE:
					break;
			
			case ANALYTICS_TYPE.KONGREGATE:
					break;
			
			case ANALYTICS_TYPE.SK:
					LocalAnalytics.Instance ().OnSessionStart ();
					break;
			
			case ANALYTICS_TYPE.SWRVE:
					break;
			
			case ANALYTICS_TYPE.UNITY:
					break;
			}
	}
	/// <summary>
	/// Every branch that does work gets the event's wire name from EventNames[(int)eventId], so an
	/// eventId outside the table throws before any backend is called. The parameters are then
	/// reshaped into the form the chosen backend takes.
	/// </summary>
	public void OnLogEvent (ANALYTICS_TYPE analyticsType, EVENT_NAME eventId, Dictionary<string,object> parameters, bool timedEvent = false)
	{
			switch (analyticsType) {
			
			case STAnalytics.ANALYTICS_TYPE.ALL:
					// Flurry's LogEvent here takes string values, so each value is turned into
					// text with ToString(). For example, {"Current_level": 5} becomes
					// {"Current_level": "5"}. A null value throws NullReferenceException before
					// anything is logged. Null or empty parameters leave the dictionary empty, and
					// the event is still logged.
					Dictionary<string, string> SmarpaningParams = new Dictionary<string, string> ();
					
					if (parameters != null && parameters.Count > 0) {
							foreach (string s in parameters.Keys) {
									SmarpaningParams.Add (s, parameters [s].ToString ());
							}
							
					}
					AnalyticsFlurry.Flurry.Instance.LogEvent (EventNames [(int)eventId], SmarpaningParams);
					
					break;
			
			case STAnalytics.ANALYTICS_TYPE.FLURRY:
					// Same conversion as the ALL branch, with the same null-value rule; the two
					// branches make identical Flurry calls.
					Dictionary<string, string> FlurryParams = new Dictionary<string, string> ();
					
					if (parameters != null && parameters.Count > 0) {
							foreach (string s in parameters.Keys) {
									FlurryParams.Add (s, parameters [s].ToString ());
							}
							
					}
					AnalyticsFlurry.Flurry.Instance.LogEvent (EventNames [(int)eventId], FlurryParams);
					break;
			
			case STAnalytics.ANALYTICS_TYPE.UPSHOT:
					break;
			
			case STAnalytics.ANALYTICS_TYPE.GOOGLE:
					break;
			
			case STAnalytics.ANALYTICS_TYPE.KONGREGATE:

					// Sends three events per call, all with the same parameters object, which may
					// be null. The first uses the plain name and the others use it with DELTA and
					// ADJUST prepended. For example, MISSION_START gives "Mission_Start",
					// "delta.Mission_Start" and "adjust.Mission_Start".
					KongregateAPI kongregate = KongregateAPI.GetAPI ();	
					kongregate.Analytics.AddEvent (EventNames [(int)eventId], parameters);
					kongregate.Analytics.AddEvent (DELTA + EventNames [(int)eventId], parameters);
					kongregate.Analytics.AddEvent (ADJUST + EventNames [(int)eventId], parameters);
					
					break;
			
			case STAnalytics.ANALYTICS_TYPE.SK:
					
					// Stays null unless there is at least one parameter, so LocalAnalytics gets
					// null rather than an empty table for a null or empty dictionary.
					System.Collections.Hashtable SK_params = null;
					
					if (parameters != null && parameters.Count > 0) {
							// The Hashtable constructor copies the dictionary's entries, so later
							// changes to parameters do not reach the logged table.
							SK_params = new System.Collections.Hashtable (parameters);
					}
					// LocalAnalytics gets the wire name string from EventNames, not the enum
					// value.
					LocalAnalytics.Instance ().OnLogEvent (EventNames [(int)eventId], SK_params);
					break;
			
			case STAnalytics.ANALYTICS_TYPE.SWRVE:
					break;
			
			case STAnalytics.ANALYTICS_TYPE.UNITY:
					
					// The dictionary is passed on unchanged, null included; the cast only changes
					// its static type to the interface that Dictionary already implements.
					UnityEngine.Analytics.Analytics.CustomEvent(EventNames[(int)eventId] , (IDictionary<string, object>)parameters);
					
					break;
			}
	}
	
	
	/// <summary>
	/// Only SK does work here, ending the LocalAnalytics session. ALL, FLURRY and the other
	/// backends return without ending anything, so a local session started through ALL is closed
	/// only by a separate SK call.
	/// </summary>
	public void OnSessionEnd (ANALYTICS_TYPE analyticsType)
	{
			switch (analyticsType) {
			
			case ANALYTICS_TYPE.ALL:
					break;
			
			case ANALYTICS_TYPE.FLURRY:
					break;
			
			case ANALYTICS_TYPE.UPSHOT:
					break;
			
			case ANALYTICS_TYPE.GOOGLE:
					break;
			
			case ANALYTICS_TYPE.KONGREGATE:
					break;
			
			case ANALYTICS_TYPE.SK:
					LocalAnalytics.Instance ().OnSessionEnd ();
					break;
			
			case ANALYTICS_TYPE.SWRVE:
					break;
			
			case ANALYTICS_TYPE.UNITY:
					break;
			}
	}
	
	
	/// <summary>
	/// There are no cases for ALL or UPSHOT, so those values fall out of the switch with no effect.
	/// Only UNITY sends anything.
	/// </summary>
	public void OnFinishPurchase (ANALYTICS_TYPE analyticsType,Dictionary<string,object> parameters)
	{
			switch (analyticsType) {
			
			case STAnalytics.ANALYTICS_TYPE.FLURRY:
					break;
			
			case STAnalytics.ANALYTICS_TYPE.GOOGLE:
					break;
			
			case STAnalytics.ANALYTICS_TYPE.KONGREGATE:
					break;
			
			case STAnalytics.ANALYTICS_TYPE.SK:
					break;
			
			case STAnalytics.ANALYTICS_TYPE.SWRVE:
					break;
			
			case STAnalytics.ANALYTICS_TYPE.UNITY:
					// The values are fixed here: empty receipt, currency, structure and category
					// strings, quantity 0 and purchaseRecorded true. Every UNITY call therefore
					// sends the same arguments to Analytics.Transaction.
					string receipt = string.Empty; 
					int quantity = 0;
					string currency = string.Empty;  
					string structure= string.Empty;
					string category = string.Empty;
					bool purchaseRecorded = true;
					
					UnityEngine.Analytics.Analytics.Transaction(receipt,quantity, currency, structure, category, purchaseRecorded);
					
					break;
			}
	}

	
}
