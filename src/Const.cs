/*
 * Gathers the game's shared values in one class: string keys and names, tuning numbers, screen
 * offsets and colours, and the enums and nested classes that other code uses for scenes, rooms,
 * characters, ships, abilities and tutorial steps. Members declared const are fixed at compile
 * time and copied into each use, while members declared static without readonly are shared fields
 * that any code may reassign at runtime, so they act as global state. HeadSpriteSheet builds a
 * name from the officer's own code, and BodyIdleSpriteWithColor looks the code up in the
 * dictionary from GameInfoController.Instance(). Static initializers, including both random
 * success rates, run once.
 */
using UnityEngine;

public class Const {

	#region TUTORIAL_FLOW
	/// <summary>
	/// Both flow names are const, so each use is replaced by the literal at compile time; code
	/// choosing a flow must match one of these two strings exactly, since C# string equality is
	/// case-sensitive.
	/// </summary>
	public const string OLD_FLOW="OldTutorialFlow";
	public const string NEW_FLOW="NewTutorialFlow";
	#endregion

	/// <summary>
	/// ////PLAYER INFO/////
	/// </summary>

	public static int PLAYER_LEVEL_REQUIRED_FOR_SOCIAL_BUTTON = 4;

	/*
	 * Code ID's
	 * */

	public static string NONWALKABLE = "nonwalkable";
	/// <summary>
	/// Tile code strings are matched exactly; they are static and not readonly, so reassigning one
	/// at runtime changes the value that every later comparison sees.
	/// </summary>
	public static string WALKABLE = "walkable";
	public static string FLOOR_HAZARD = "floorhazard";
	/*	MANUAL	 */
	public static string SHIP_CODE_o116 = 	"o116";
	/// <summary>
	/// The same three codes, in the same order, appear as literals in tempShipCode below; that
	/// array does not refer to these fields, so reassigning one here leaves the array unchanged.
	/// </summary>
	public static string SHIP_CODE_o141 = "o141";
	public static string SHIP_CODE_o395 = "o395";

	public static float SPEECH_BUBBLE_VISIBILTY_TIME = 5f;

	/*
	 * Spaceship properties
	 * Percentage chance that an officer will speak their short and long 
	 * codes should it be highly probable to happen.
	 * */

	public static int SB_PERCENTAGE_OFFICER_BEGINS_THEIR_TURN = 10;
	/// <summary>
	/// The success and failure interaction chances are equal at 25, two and a half times the 10 for
	/// an officer beginning a turn.
	/// </summary>
	public static int SB_PERCENTAGE_OFFICER_SUCCESSFUL_INTERACTING = 25;
	public static int SB_PERCENTAGE_OFFICER_FAILS_INTERACTING = 25;

	/*
	 * 
	 **************** SHIP VIEW ****************
	 * 
	 * */
	
	public const int REFERENCE_RES_WIDTH = 2048;
	/// <summary>
	/// A 20 by 20 grid gives 400 cells; these are static fields, so code that sizes arrays from
	/// them must read them after any runtime change, not before.
	/// </summary>
	public static int MAP_WIDTH = 20;
	public static int MAP_HEIGHT = 20;
	/// <summary>
	/// Tiles are wider than tall, 120 against 100, so three tiles multiplied out give 360 across
	/// but 300 down.
	/// </summary>
	public static int TILE_WIDTH = 120;
	public static int TILE_HEIGHT = 100;
	
	/// <summary>
	/// Success is 1 and failure 0, so a series of outcomes can be summed into a count of successes.
	/// </summary>
	public const int SKILL_SUCCESS = 1;
	public const int SKILL_FAILURE = 0;
	/// <summary>
	/// Skill chance bounds span 1 to 100; a chance clamped to these bounds never reaches 0.
	/// </summary>
	public const int MAX_SKILL_CHANCE = 100;
	public const int MIN_SKILL_CHANCE = 1;
	/// <summary>
	/// Const, so the count of tutorial skill steps is fixed at three when the code is compiled.
	/// </summary>
	public const int TUTORIAL_AM_SKILL_MAX_STEPS = 3;

	//Ship Death
	public const int ShipDeathDelay = 4;

	//Ship Purchase Cutscene
	public const string SHIP_PURCHASE_CUTSCENE="ShipPurchaseCutScene";

	/// <summary>
	/// Each numbered name is the base name "Default" followed by one digit from 0 to 3; for example
	/// index 2 corresponds to "Default2".
	/// </summary>
	public const string SHIP_SHELL_FG_NAME="Default";
	public const string SHIP_SHELL_FG_NAME0="Default0";
	public const string SHIP_SHELL_FG_NAME1="Default1";
	public const string SHIP_SHELL_FG_NAME2="Default2";
	public const string SHIP_SHELL_FG_NAME3="Default3";

	public const int MAX_PROBE_CAPACITY=5;
	public const int PROBE_GEN_TIME_INTERVAL=1800;
	public const int TEMPORARY_AWM_COLLECTIBLE_DILLITHIUM=20;
	public const int TEMPORARY_ACTION_POINT_INIT=5;
	/// <summary>
	/// Fleet battle starting values: 5 action points, the same as TEMPORARY_ACTION_POINT_INIT, and
	/// 100 health, the same as MAX_HEALTH below.
	/// </summary>
	public const int FB_ACTION_POINTS_INIT=5;
	public const int FB_HEALTH_POINTS_INIT=100;
	public const int ROOM_DEFAULT_HEIGHT=1;
	public const int ROOM_DEFAULT_WIDTH=1;
	public const int DEFAULT_RESOURCE_VALUE=10;
	public const float RESOURCES_MOVING_SPEED=100f;
	public const float WAIT_TIME=6f;
	public const float WAIT_TIME_THREE=3f;
	public const int DISCOUNT=1;
	public const float TWEEN_ANIMATION_OFFSET_Y=0.08f;
	public const float TWEEN_ANIMATION_OFFSET_Z=0.06f;
	/// <summary>
	/// COMMON_ZERO_INT and ZERO hold the same int zero, and COMMON_ZERO_FLOAT and FLOAT_ZERO the
	/// same float zero, so each pair is interchangeable.
	/// </summary>
	public const int COMMON_ZERO_INT=0;
	public const float COMMON_ZERO_FLOAT=0f;
	public const int ZERO=0;
	public const int ONE=1;
	public const float FLOAT_ZERO=0f;
	public const float FLOAT_POINTFIVE=0.5f;
	public const float FLOAT_THREE=3f;
	public const float FLOAT_FOURSECS=4f;
	
	/// <summary>
	/// Scene ids take implicit values in declaration order, PermissionCheck 0 through ResetGame 10;
	/// inserting a member shifts every later value, so any stored or compared int would change.
	/// </summary>
	public enum SCENE
	{
		PermissionCheck,
		Loader,
		ShipView,
		FleetSetup,
		System,
		AwayMission,
		PvP,
		FriendShipView,
		Quark,
		Shop,
		ResetGame
	};

	/// <summary>
	/// Two bundle kinds, AwayMissionMaps 0 and ShipMaps 1; ToString() on a member gives its name
	/// exactly as written.
	/// </summary>
	public enum BUNDLE
	{
		AwayMissionMaps,
		ShipMaps
	}
	
	/// <summary>
	/// A static array: the field can be reassigned and its elements changed in place, so a change
	/// made by any caller is seen by all others.
	/// </summary>
	public static string[] crewMembers = new string[] { "o993","o992","o990","o991" };
	
	public static float TIMER_THRESHOLD = 1200;
	public static string[] tempShipCode = new string[] { "o116","o141","o395" };
	
	/// <summary>
	/// These thresholds relate to TIMER_THRESHOLD's 1200 above: construction 600 is half, assigned
	/// 300 a quarter and upgrade 900 three quarters.
	/// </summary>
	public static float CONSTRUCTION_TIMER_THRESHOLD = 600;
	public static float ASSIGNED_TIMER_THRESHOLD = 300;
	public static float UPGRADE_TIMER_THRESHOLD = 900;
	
	/// <summary>
	/// Each resource bin holds up to 5000, five times the 1000 base value of the matching storage
	/// room below.
	/// </summary>
	public static int BIN_COMMAND_CAPACITY = 5000;
	public static int BIN_RESEARCH_CAPACITY = 5000;
	public static int BIN_POWER_CAPACITY = 5000;

	public static int INTERACTIBLE_RANGE = 2;
	public static int BLOCKAGE_BOMB_THROW_RANGE = 3;

	public const int MAX_FIRE_COUNT = 12;
	
	/// <summary>
	/// The lift tile id is a string, not an int, so it must be compared as the text "27".
	/// </summary>
	public static string SHIP_LIFT_TILE="27";
	public static int SECTOR_PROBING_TIME=30;
	/// <summary>
	/// Storage base values start at 1000 and the saved values at 0; the saved fields are static and
	/// writable, so they can carry runtime values between callers.
	/// </summary>
	public static int COMMAND_STORAGE_ROOM_BASE_VALUE=1000;
	public static int RESEARCH_STORAGE_ROOM_BASE_VALUE=1000;
	public static int POWER_STORAGE_ROOM_BASE_VALUE=1000;
	public static int COMMAND_STORAGE_ROOM_SAVED_VALUE=0;
	public static int RESEARCH_STORAGE_ROOM_SAVED_VALUE=0;
	public static int POWER_STORAGE_ROOM_SAVED_VALUE=0;
	
	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so each rate falls in 0 to 98; the
	/// draw happens once, during static initialization, so both values stay fixed for the run
	/// unless reassigned.
	/// </summary>
	public static int SUCCESS_RATE_LEFT=UnityEngine.Random.Range(0,99);
	public static int SUCCESS_RATE_RIGHT=UnityEngine.Random.Range (0,99);
	
	/// <summary>
	/// The PvP text scale of 0.18 is 2.25 times the regular 0.08.
	/// </summary>
	public static float FLOAT_TEXTSCALE=0.08f;
	public static float FLOAT_TEXTSCALE_PVP=0.18f;
	
	
	/// <summary>
	/// Colour levels on Unity's 0 to 1 scale: 0.75 for a mid value, 1 for solid, 0 for transparent.
	/// </summary>
	public static float COLOR_VALUE_MID=0.75f;
	public static float COLOR_VALUE_SOLID=1f;
	public static float COLOR_VALUE_TRANSPARENT=0f;
	
	public static int TEMP_REWARD=1000;
	public static int TEMP_LEVELUP_REWARD=500;

	public static int OFFICER_HEAD_IDLE=34;
	public static int OFFICER_BODY_IDLE=64;

	/// <summary>
	/// Builds a sprite name by joining the officer's generation, uniform colour and gender with
	/// underscores and appending "_S". For example, the parts "a", "b" and "c" give "a_b_c_S".
	/// </summary>
	/// <summary>
	/// Name of the officer's head sprite, the officer code plus "_head" (as in OfficerPopUp/PackOpen).
	/// </summary>
	public static string HeadSpriteSheet(SessionOfficerData officerData)
	{
		// Concatenating a null code gives just "_head", while a null officerData throws a
		// NullReferenceException; for example the code "o993" gives "o993_head".
		return officerData.code + "_head";
	}

	public static string BodyIdleSpriteWithColor(string officerCode)
	{
		// The dictionary indexer throws KeyNotFoundException when officerCode is not a key, so
		// callers must pass a code present in the officer data; the lookup is repeated on every
		// call.
		OfficerDataStruct dataContainer = GameInfoController.Instance().GetOfficerDataDict() [officerCode];
		
		return (dataContainer.generation + "_" + dataContainer.uniformColor + "_" + dataContainer.gender+ "_S");
	}
	
	/// <summary>
	/// ////ANIMATION POSITIONS///////
	/// </summary>
	
	
	public static Vector3 SV_PLAYER_OFFSET=new Vector3(0.518f,0.067f,0f);
	/// <summary>
	/// Vector3 is a struct, so reading an offset copies it and changing the copy leaves the shared
	/// field alone; assigning the field itself changes it for every caller.
	/// </summary>
	public static Vector3 SV_SICKBED_OFFSET = new Vector3(0.320f, 0.130f, 0.0f);
	/// <summary>
	/// Each AM_ offset in this group uses x 0.5 and differs only in y: 0.25 for player, enemy,
	/// hazard and blockage, 0 for collectible, device, transponder and cloak, 0.3 for the
	/// collectible particle and 0.45 for the outcrop.
	/// </summary>
	public static Vector3 AM_PLAYER_OFFSET=new Vector3(0.5f,0.25f,0f);
	public static Vector3 FB_SHIP_OFFSET=new Vector3(0.5f,0.25f,0f);
	public static Vector3 AM_ENEMY_OFFSET=new Vector3(0.5f,0.25f,0);
	public static Vector3 AM_COLLECTIBLE_OFFSET=new Vector3(0.5f,0f,0f);
	public static Vector3 AM_FLOOR_HAZARD_OFFSET=new Vector3(0.5f,0.25f,0);
	public static Vector3 AM_COLLECTIBLE_PARTICLE_OFFSET=new Vector3(0.5f,0.3f,0f);
	public static Vector3 AM_ALIENDEVICE_OFFSET=new Vector3(0.5f,0f,0f);
	public static Vector3 AM_ALIENTRANSPONDER_OFFSET=new Vector3(0.5f,0f,0f);
	public static Vector3 AM_BLOCKAGE_OFFSET=new Vector3(0.5f,0.25f,0f);
	public static Vector3 AM_CLOAK_OFFSET=new Vector3(0.5f,0f,0);
	public static Vector3 AM_DILOUTCROP_OFFSET=new Vector3(0.5f,0.45f,0f);
	
	
	/// <summary>
	/// COLOR CODES
	/// </summary>
	public static Color32 COMMAND_COLOR_CODE=new Color32(243,178,00,255);
	/// <summary>
	/// Color32 takes bytes from 0 to 255 per channel, and every colour in this group has alpha 255,
	/// fully opaque.
	/// </summary>
	public static Color32 RESEARCH_COLOR_CODE=new Color32(51,102,255,255);
	public static Color32 POWER_COLOR_CODE=new Color32(255,36,39,255);
	public static Color32 OFFICER_COLOR_CODE=new Color32(204,19,86,255);
	public static Color32 DILITHIUM_COLOR_CODE=new Color32(218,112,218,255);
	public static Color32 SPECIALOFFER_COLOR_CODE=new Color32(153,85,221,255);
	
	
	//EXPANSION PANEL VIEW COLORS
	public static Color32 COLOR_CODE_BASIC_PACK=new Color(00, 255, 0,255);
	/// <summary>
	/// new Color takes floats on a 0 to 1 scale; the implicit conversion to Color32 clamps each
	/// channel first, so 255 becomes full intensity and this reads as opaque yellow, just as the
	/// basic pack reads as opaque green.
	/// </summary>
	public static Color32 COLOR_CODE_MEDIUM_PACK=new Color(255, 255, 0,255);
	/// <summary>
	/// The premium and special packs share the same colour, 209, 0, 255.
	/// </summary>
	public static Color32 COLOR_CODE_PREMIUM_PACK=new Color32(209, 0, 255,255);
	public static Color32 COLOR_CODE_SPECIAL_PACK=new Color32(209, 0, 255,255);
	
	
	//BYK OFFICER PANEL VIEW COLORS
	public static Color32 COLOR_CODE_BASIC_OFFICER=new Color(00, 255, 0,255);
	/// <summary>
	/// These divide byte values by 255f to build a 0 to 1 Color, which the conversion to Color32
	/// scales back to about the same bytes; 183/255f returns to about 183.
	/// </summary>
	public static Color32 COLOR_CODE_MEDIUM_OFFICER=new Color(183/255f, 145/255f, 56/255f,255/255f);
	public static Color32 COLOR_CODE_RARE_OFFICER=new Color(56/255f, 102/255f, 183/255f,255/255f);
	public static Color32 COLOR_CODE_SUPERRARE=new Color(134/255f, 56/255f, 183/255f,255/255f);
	
	/// <summary>
	/// Text colours are given directly as Color32 bytes; the basic text colour is white.
	/// </summary>
	public static Color32 COLOR_CODE_BASIC_OFFICER_TEXT=new Color32(255,255,255, 255);
	public static Color32 COLOR_CODE_MEDIUM_OFFICER_TEXT=new Color32(255,184,0, 255);
	public static Color32 COLOR_CODE_RARE_OFFICER_TEXT=new Color32(00,186,255, 255);
	public static Color32 COLOR_CODE_SUPERRARE_OFFICER_TEXT=new Color32(213,46,255, 255);

	/// <summary>
	/// AM_FOG_OFFSET is the only away-mission offset with y 0.5.
	/// </summary>
	public static Vector3 AM_FOG_OFFSET=new Vector3(0.5f,0.5f,0);
	public static Vector3 PLAYER_ARRWS_OFFSET=new Vector3(0f,0f,0f);

	public static Color COLOR_SVROOM_FG_GREEN=new Color(0f,0.8f,0f,0.9f);
	public static Color COLOR_SVROOM_FG_RED=new Color(0f,0.8f,0f,0.9f);

	public static int PLAYER_CHANCE_TIMER=10;
	public static int SICKBAY_MAX_CAP = 4;

	public static int MAX_HEALTH=100;

	/// <summary>
	/// playerprefs
	/// </summary>

	public static string COMMAND_COUNT="CommandCount";
	public static string RESEARCH_COUNT="ResearchCount";
	public static string POWER_COUNT="PowerCount";
	public static string DILITHIUM_COUNT="DilithiumCount";
	
	public static string AVAILABLE_PROBES="AvailableProbes";
	public static string SECTOR_STATE_PROBED="Probed";
	public static string SECTOR_STATE_MISSION_ACTIVE="MissionActive";
	public static string SECTOR_STATE_COMPLETE="MissionsCompleted";
	
	public static string PVP_LOADINGMSG="PVP_SEARCHING_OPPO";
	
	public static string DISCARD_SHIP_MSG = "DISCARD_SHIP_MSG";
	public static string HANGAR_SHIP_MSG = "HANGAR_SHIP_MSG";
	public static string REPAIR_SHIP_PROMPT_MSG = "REPAIR_SHIP_PROMPT_MSG";

	public static int SECTOR_PLANET_COUNT_MAX=3;
	public static int PVP_PLANET_MAX_COUNT=3;

	public static int TIME_SPEEDUPCOST=60;
	public static int DILITHIUM_GENERATING_TIME=30;
	public static int DILITHIUM_GENERATION_COUNT=1;
	public static int COMBAT_PERCENTAGE_DIFF=5;
	public static int BOT_START_TIME=10;
	public static int BUNDLE_DOWNLOAD_MAX_TIME=60;
	public static int NETWORK_CONNECTION_CHECK_TIME=15;

	//Prefab

	public const string ALERT_WITH_2_BUTTONS = "AlertWithOneButton_New";
	public const string ALERT_WITH_3_BUTTONS = "AlertWithThreeButtons_New";
	public const string ALERT_WITH_2_BUTTONS_COMBAT = "AlertWithTwoButtonsCombat";
	public const string ALERT_WITH_FB_LOGIN = "AlertWithOneButton_FBLogin";
	public const string ALERT_LEADERBOARD = "AlertLeaderboard";
	public const string ALERT_WITH_STORY_STEP_COMPLETE = "AlertWithOneButton_StoryStepComplete";
	public const string ALERT_MAINTAINENCE_BREAK = "MaintainencePopUp";
	public const string ALERT_TITLE="ALERT_TITLE";

	public const string PLACE_ROOM_DESC="PLACE_ROOM_DES";

	public const string OKAY_BUTTON_TEXT="OKAY";

	//Popup view
	public const int ONE_BUTTON_POPUP = 1;
	/// <summary>
	/// Popup kind ids run 1 to 5 and are distinct, so one int selects exactly one layout; none uses
	/// 0.
	/// </summary>
	public const int TWO_BUTTON_POPUP = 2;
	public const int THREE_BUTTON_POPUP = 3;
	public const int TWP_BUTTON_POPUP_COMBAT = 4;
	public const int ONE_BUTTON_FBLOGIN_POPUP = 5;

	/// <summary>
	/// Room names are compared as exact strings; they contain spaces and capitals, so any match
	/// must use the same spelling.
	/// </summary>
	public const string RESOURCE_FARM = "Resource Farm";
	public const string RESOURCE_STORAGE = "Resource Storage";
	public const string CREW_ROOM = "Crew Room";
	public const string TRAINING = "Training";
	public const string PROBE_ROOM = "Probe Generator";
	public const string BOOST_ROOM = "Boost";

	/// <summary>
	/// Training labels are matched as written, spelling included, so each constant should be used
	/// rather than retyped.
	/// </summary>
	public const string TRAINING_COMBAT = "Train Command";
	public const string TRAINING_ENGINEERING = "Train Engineerin";
	public const string TRAINING_SCIENCE = "Training Science";
	public const string TRAINING_DIPLOMACY = "Training Diploma";
	
	/// <summary>
	/// Training codes share the o-prefixed form of the crew and ship codes above.
	/// </summary>
	public const string TRAINING_COMBAT_CODE = "o19";
	public const string TRAINING_DIPLOMACY_CODE = "o52";
	public const string TRAINING_ENGINEERING_CODE = "o53";
	public const string TRAINING_SCIENCE_CODE = "o54";
	public const string TRAINING_SPECIAL_CODE = "o61";

	public const string COMMAND = "Command";
	
	public const string RESEARCH = "Research";
	public const string POWER = "Power";
	public const string OTHER = "Other";
	
	public const string CAPTAIN_ROOM="CaptainQuarter";
	
	public const string HEALTH = "Health";
	public const string SHIELD = "Shield";
	public const string PHASER = "Phaser";
	
	/// <summary>
	/// Each repair key is a stat name with "Repair" appended, for example HEALTH plus "Repair"
	/// gives "HealthRepair"; the upgrade keys below follow the same pattern with "Upgrade".
	/// </summary>
	public const string HEALTH_REPAIR = "HealthRepair";
	public const string SHIELD_REPAIR = "ShieldRepair";
	public const string PHASER_REPAIR= "PhaserRepair";
	
	/// <summary>
	/// REPAIR_ALL and ALL_REPAIR hold different strings, "RepairAll" and "AllRepair", so they never
	/// compare equal.
	/// </summary>
	public const string REPAIR_ALL = "RepairAll";
	public const string UPGRADE_ALL = "UpgradeAll";
	public const string ALL_REPAIR = "AllRepair";
	
	public const string HEALTH_UPGRADE = "HealthUpgrade";
	public const string SHIELD_UPGRADE = "ShieldUpgrade";
	public const string PHASER_UPGRADE= "PhaserUpgrade";
	
	
	public const string RUSH_BUTTON_NAME = "RUSH";
	public const string UPGRADE_BUTTON_NAME = "UPGRADE";
	public const string REPAIR_BUTTON_NAME = "REPAIR";
	public const string SPEEDUP_BUTTON_NAME = "FINISH";
	public const string REPAIRROOM_BUTTON_NAME="REPAIR ROOMS";
	public const string UNLOCK_BUTTON_NAME="UNLOCK";
	

	public const string SMALL_SHIP = "Small";
	public const string MEDIUM_SHIP = "Medium";
	public const string LARGE_SHIP = "Large";

	/// <summary>
	/// Eight fixed x, y pairs; cases one to three lie at negative x and four to eight at positive
	/// x, and every y is negative, from -149 to -28.
	/// </summary>
	public const float caseOneXPosition = -182f;
	public const float caseOneYPosition = -100f;
	public const float caseTwoXPosition = -152f;
	public const float caseTwoYPosition = -47f;
	public const float caseThreeXPosition = -123f;
	public const float caseThreeYPosition = -147f;
	public const float caseFourXPosition = 71f;
	public const float caseFourYPosition = -146f;
	public const float caseFiveXPosition = 142f;
	public const float caseFiveYPosition = -149f;
	public const float caseSixXPosition = 172f;
	public const float caseSixYPosition = -90f;
	public const float caseSevenXPosition = 129f;
	public const float caseSevenYPosition = -28f;
	public const float caseEightXPosition = 185f;
	public const float caseEightYPosition = -100f;

	/// <summary>
	/// Default random bounds give an x span of 500, from -250 to 250, and a y span of 100, from
	/// -200 to -100; each minimum lies below its maximum.
	/// </summary>
	public const int DEFAULT_RANDOMXMIN = -250;
	public const int DEFAULT_RANDOMXMAX = 250;
	public const int DEFAULT_RANDOMYMIN = -200;
	public const int DEFAULT_RANDOMYMAX = -100;

	public const string OFFICER_SKIN_TOS = "tos";
	public const string OFFICER_SKIN_VOY = "voy";
	public const string OFFICER_SKIN_TNG = "tng";
	public const string OFFICER_SKIN_DS9 = "ds9";
	public const string OFFICER_SKIN_ENT = "ent";
	public const string OFFICER_SKIN_RED = "red";
	public const string OFFICER_SKIN_YELLOW = "yellow";
	public const string OFFICER_SKIN_BLUE = "blue";
	public const string MALE_OFFICER_SKIN = "_maleofficer_skin_";
	public const string FEMALE_OFFICER_SKIN = "_femaleofficer_skin_";

	/// <summary>
	/// Each cost key equals the name of the matching COST_TYPE member, so
	/// COST_TYPE.repaircost.ToString() gives the same "repaircost" as COST_REPAIR.
	/// </summary>
	public const string COST_COST = "cost";
	public const string COST_INCOME = "income";
	public const string COST_RESALE = "resale";
	public const string COST_RESURRING = "recurring";
	public const string COST_UNLOCK = "unlock";
	public const string COST_RECURRINGINCOME = "recurringIncome";
	public const string COST_REPAIR = "repaircost";
	public const string COST_UPGRADE = "upgradeCost";

	/// <summary>
	/// Ability keys are short codes; all 33 values in this group are distinct, so none collides
	/// with another.
	/// </summary>
	public const string ABILITY_WEAPON_TYPE = "WT";
	public const string ABILITY_IS_PASSIVE_ABILITY = "IPA";
	public const string ABILITY_INCREASE_SHORTRANGE_VOLLEYHULLDAMAGE = "ISRVHD";
	public const string ABILITY_INCREASE_LONGRANGE_VOLLEYHULLDAMAGE = "ILRVHD";
	public const string ABILITY_INCREASE_SHORTRANGE_VOLLEYSHIELDAMAGE = "ISRVSD";
	public const string ABILITY_INCREASE_LONGRANGE_VOLLEYSHIELDDAMAGE = "ILRVSD";
	public const string ABILITY_INCREASE_SHORTRANGE_VOLLEYOFFICERDAMAGE = "ISRVOD";
	public const string ABILITY_INCREASE_LONGRANGE_VOLLEYOFFICERDAMAGE = "ILRVOD";
	public const string ABILITY__INCREASE_HULLDAMAGE_PERCENTAGE = "IHDP";
	public const string ABILITY__INCREASE_SHIELDAMAGE_PERCENTAGE = "ISDP";
	public const string ABILITY__INCREASE_OFFICERDAMAGE_PERCENTAGE = "IODP";
	public const string ABILITY__INCREASE_HULLMAXHEALTH = "IHMH";
	public const string ABILITY__INCREASE_SHIELDMAXHEALTH = "ISMH";
	public const string ABILITY_INCREASE_OFFICERSLOT = "IOS";
	public const string ABILITY_INCREASE_ACTIONPOINT = "IAP";
	public const string ABILITY_REDUCE_ENEMY_AP_PERVOLLEY = "REAPPV";
	public const string ABILITY_SHIELD_FIRST = "SF";
	public const string ABILITY_HULL_FIRST = "HF";
	public const string ABILITY_OFFICER_FIRST = "OF";
	public const string ABILITY_IS_SHIELD_DOWN = "ISD";
	public const string ABILITY_IS_OFFICER_DOWN = "IOD";
	public const string ABILITY_COOLDOWN_TURNS = "CT";
	public const string ABILITY__INCREASE_VOLLEYCOUNT = "IVC";
	public const string ABILITY_ABILITYTURNCOUNT = "ATC";
	public const string ABILITY_REDUCE_AP = "RAP";
	public const string ABILITY_REDUCE_MISSILE_DAMAGE = "RMD";
	public const string ABILITY_DIVIDE_DAMAGE_BETWEEN_TARGETSHIPS = "DDBTS";
	public const string ABILITY_AFTER_LONG_RANGE_ATTACK = "ALRA";
	public const string ABILITY__NO_OF_TURN_ABILITYSTAYS = "NOTAS";
	public const string ABILITY_MINE_RANGE = "MR";
	public const string ABILITY_FIGHTER_RANGE = "FR";
	public const string ABILITY_REWARD = "RWDS";
	public const string ABILITY_DIPLOMACY_VALUE = "DP";

	public const string FIRST_TIME_QUARK_VISIT = "FIRSTTIMEQUARKVISIT";
	public const string FIRST_TIME_SHOP_VISIT = "FIRSTTIMESHOPVISIT";

	/// <summary>
	/// Ship View Tutorial flow Constants
	/// </summary>
	public const int TUTORIAL_PVP_DAMAGE=5;

	public const string TUTORIAL_SV_ENDED="SVENDED";
	/// <summary>
	/// Tutorial step keys are all distinct strings; four of them reappear with identical values in
	/// the nested TUTORIAL_STATUS class, so either constant names the same key.
	/// </summary>
	public const string TUTORIAL_SHIPVIEW_COMPLETED="SHIPVIEWCOMPLETED";
	public const string TUTORIAL_FLEETSETUP_COMPLETED="FLEETSETUPCOMPLETED";
	public const string TUTORIAL_SYS_COMPLETED="SYSCOMPLETED";
	public const string TUTORIAL_AM_COMPLETED="AMCOMPLETED";
	public const string TUTORIAL_AM_INTRO_DONE="AMINTRODONE";
	public const string TUTORIAL_LAST_STEP_SV="SHIPVIEWLASTSTEP";
	public const string TUTORIAL_LAST_STEP_FS="FLEETSETUPLASTSTEP";
	public const string TUTORIAL_LAST_STEP_SY="SYSTEMLASTSTEP";
	public const string TUTORIAL_STEP_CHOOSE_SHIPCAP="CHOOSESHIPCAP";
	public const string TUTORIAL_STEP_PRE_BUILD_INS="PREBUILDINS";
	public const string TUTORIAL_STEP_BUY_ROOM="BUYROOM";
	public const string TUTORIAL_STEP_FINISH_ROOM="FINISHROOM";
	public const string TUTORIAL_STEP_ASSIGN_CREW="ASSIGNCREW";
	public const string TUTORIAL_STEP_RUSH_ROOM="RUSHROOM";
	public const string TUTORIAL_COLLECT_DONE="COLLRESOURCE";
	public const string TUTORIAL_CREW_UNASSIGNED="CREWUNASSIGNED";
	public const string TUTORIAL_STEP_TASK_INS="TASKINS";
	public const string TUTORIAL_STEP_BUY_CRQUARTER="CRQUARTER";
	public const string TUTORIAL_STEP_FINISH_CRQUARTER="FINISHCRQR";
	public const string TUTORIAL_STEP_FLEET_INS="FLEETINS";
	public const string TUTORIAL_STEP_BUY_SHIP="BUYSHIP";
	public const string TUTORIAL_STEP_FINISH_SHIP="FINISHSHIP";
	public const string TUTORIAL_STEP_ASSIGN_OFFICER="ASSIGNOFFICER";
	public const string TUTORIAL_STEP_NO_OF_TUTMAP_FINISHED="NOOFTUTMAPFINISHED";
	public const string TUTORIAL_STEP_SYSINTRO="SYSTEMINFO";
	public const string TUTORIAL_STEP_PROBE="SYSPROBE";
	public const string TUTORIAL_STEP_SYSASSIGNED="SYSTEMASSIGNED";
	public const string TUTORIAL_PVP_STARTED="PVPSTART";
	public const string TUTORIAL_PVP_INTRO="PVPINTRO";
	public const string TUTORIAL_PVP_COMPLETED="PVPCOMPLETED";
	public const string TUTORIAL_ROOM_CONSTRUCTION_IN_PROGRESS="ROOMCONSTRUCTING";
	public const string TUTORIAL_SHIP_CONSTRUCTION_IN_PROGRESS="SHIPCONSTRUCTING";
	public const string INTRO_VIDEO_COMPLETE="INTROVIDEOCOMPLETE";
	public const string INTRO_VIDEO_SCR1="INTROSTEPONE";
	public const string INTRO_VIDEO_SCR2="INTROSTEPTWO";
	public const string INTRO_VIDEO_SCR3="INTROSTEPTHREE";

	/// <summary>
	/// Intro flow constants
	/// </summary>
	/// 
	public const string NAME_PANEL_DESC="ENTER_NAME2";
	public const string NAME_PANEL_PLACEHOLDER="TAP_TO_ENTER";
	public const string NAME_PANEL_TITLE="CREATE_PROFILE";

	/// <summary>
	/// Constant names and values do not line up one for one: scene 1 uses INTRO_TEXT1 and 2, scene
	/// 2 uses 3 and 4, scene 3 uses 5, and scene 5 uses 6 to 8.
	/// </summary>
	public const string INTRO_TEXT_SCENE1_TEXT1="INTRO_TEXT1";
	public const string INTRO_TEXT_SCENE1_TEXT2="INTRO_TEXT2";
	public const string INTRO_TEXT_SCENE2_TEXT1="INTRO_TEXT3";
	public const string INTRO_TEXT_SCENE2_TEXT2="INTRO_TEXT4";
	public const string INTRO_TEXT_SCENE3_TEXT1="INTRO_TEXT5";
	public const string INTRO_TEXT_SCENE5_TEXT1="INTRO_TEXT6";
	public const string INTRO_TEXT_SCENE5_TEXT2="INTRO_TEXT7";
	public const string INTRO_TEXT_SCENE5_TEXT3="INTRO_TEXT8";


	/// <summary>
	/// Five intro wait times, from 2f to 8f, adding up to 27.7 together.
	/// </summary>
	public const float waitTimeText1=6.5f;
	public const float waitTimeText2=6f;
	public const float waitTimeText3=8f;
	public const float waitTimeText4=5.2f;
	public const float waitTimeText5=2f;

	public const string TOTAL_MAP_PLAYED="TOTALMAPPLAYED";

	//FriendSessionShis
public	const int FRIEND_SESSION_ACTION_RESET_TIME = 24;
public	const string FRIEND_SHIP_VISIT_ACTION_TAKEN = "TotalActionTaken";
public	const string FRIEND_SHIP_VISIT_REMAINING_TIMER = "RemainingTimer";

	public const string PROBE_PANEL_TITLE= "GET_PROBE_HEADER";
	public const string PROBE_PANEL_DESCRIPTION1= "GET_SINGLE_PROBE";
	public const string PROBE_PANEL_DESCRIPTION2= "GET_ALL_PROBES";
	public const string PROBE_PANEL_DESCRIPTION3= "GET_UNLIMITED_PROBES";
	public const string PROBE_PANEL_HOURS_TEXT= "UNLIMITED_PROBE_DURATION";
	public static float DEFAULT_MESSAGE_POPUP_TIME=2f;

	/// <summary>
	/// Color is a struct, so each read copies it; normal and collectibles both start as Color.green
	/// but are separate fields that can be reassigned independently.
	/// </summary>
	public static Color COLOR_NORMAL=Color.green;
	public static Color COLOR_COLLECTIBLES=Color.green;
	public static Color COLOR_WARNING=Color.yellow;
	public static Color COLOR_ALERT=Color.red;

	/// <summary>
	/// The last three hold plain English sentences, unlike the upper-case names before them.
	/// </summary>
	public const string CONNECTING_TO_STORE_TEXT="CONNECTING_TO_STORE";
	public const string PLEASE_WAIT_TEXT="PLEASE_WAIT";
	public const string PRODUCT_NOT_FOUND="Product not found or available.";
	public const string PURCHASING_NOT_INITIALIZED="Purchasing not initialized.";
	public const string UNCATEGORIZED_PRODUCT="Unrecognized product.";

	public const int KONGREGATE_GAME_ID = 0;
	public const string KONGREGATE_API_KEY = "YOUR_KONGREGATE_API_KEY";
	public const string ADJUST_PRODUCTION_STRING = "production";
	public const string ADJUST_SANDBOX_STRING = "sandbox";
	public const string ADJUST_APP_TOKEN = "YOUR_ADJUST_APP_TOKEN";
	public const string ADJUST_INSTALL_TOKEN = "YOUR_ADJUST_INSTALL_TOKEN";
	public const string ADJUST_SESSION_TOKEN = "YOUR_ADJUST_SESSION_TOKEN";
	public const string ADJUST_SALE_TOKEN = "YOUR_ADJUST_SALE_TOKEN";
	public const int LIVE_SWRVE_APP_ID = 0;
	public const string LIVE_SWRVE_API_KEY = "YOUR_LIVE_SWRVE_API_KEY";
	public const int SANDBOX_SWRVE_APP_ID = 0;
	public const string SANDBOX_SWRVE_API_KEY = "YOUR_SANDBOX_SWRVE_API_KEY";
	public const string LIVE_KONG_ANALYTICS_ID = "YOUR_LIVE_KONG_ANALYTICS_ID";
	public const string LIVE_KONG_ANALYTICS_KEY = "YOUR_LIVE_KONG_ANALYTICS_KEY";
	public const string LIVE_DELTA_ENVIRONMENT_KEY = "YOUR_LIVE_DELTA_ENVIRONMENT_KEY";
	public const string LIVE_DELTA_COLLECT_URL = "YOUR_LIVE_DELTA_COLLECT_URL";
	public const string LIVE_DELTA_ENGAGE_URL = "YOUR_LIVE_DELTA_ENGAGE_URL";
	public const string SANDBOX_KONG_ANALYTICS_ID = "YOUR_SANDBOX_KONG_ANALYTICS_ID";
	public const string SANDBOX_KONG_ANALYTICS_KEY = "YOUR_SANDBOX_KONG_ANALYTICS_KEY";
	public const string SANDBOX_DELTA_ENVIRONMENT_KEY = "YOUR_SANDBOX_DELTA_ENVIRONMENT_KEY";
	public const string SANDBOX_DELTA_COLLECT_URL = "YOUR_SANDBOX_DELTA_COLLECT_URL";
	public const string SANDBOX_DELTA_ENGAGE_URL = "YOUR_SANDBOX_DELTA_ENGAGE_URL"; 

	public const string PROGRESS_PANEL_TITLE="PROGRESS_PANEL_TITLE";
	public const string PROGRESS_PANEL_DESCRIPTION_INPROGRESS="PROGRESS_PANEL_DESCRIPTION_INPROGRESS";
	public const string PROGRESS_PANEL_DESCRIPTION_COMPLETE="PROGRESS_PANEL_DESCRIPTION_COMPLETE";
	public const string PROGRESS_PANEL_SUBTITLE="PROGRESS_PANEL_SUBTITLE";
	public const string PROGRESS_REWARD_CLAIMBUTTON="PROGRESS_REWARD_CLAIMBUTTON";
	public const string PROGRESS_REWARD_ALLCLAIMED="PROGRESS_REWARD_ALLCLAIMED";
	public const string AM_REATTACK_TEXT_KEY="AM_REATTACK_TEXT_KEY";

	public const float ROOM_INDICATOR_WIDTH=250f;
	public const float ROOM_INDICATOR_HEIGHT=206f;
	/// <summary>
	/// POS_OFFSET 0.5 and POS_Y_OFFSET 0.45 match the x and y of AM_DILOUTCROP_OFFSET.
	/// </summary>
	public const float POS_OFFSET=0.5f;
	public const float POS_Y_OFFSET=0.45f;


	public const string FIRE_OBJECT_NAME="FireFX";
	/// <summary>
	/// "Canvas/Frame" is also the prefix of OVERLAY, TEXT_PANEL and FRAME_BACKGROUND below, all
	/// slash-separated hierarchy paths.
	/// </summary>
	public const string FIRE_ALERT_FRAME="Canvas/Frame";
	public const string FIRE_ALERT_PREFAB="Prefabs/ShipView/FireFX";

	public const string ROOM_OUT_LINE="move-outline";
	public const string ROOM_ANIMATION="RoomAnimation";
	public const string SEPARATOR_LVL="_lvl";
	public const string SEPARATOR_X="x";
	public const string SEPARATOR_COMMA=",";
	public const string OVERLAY="Canvas/Frame/Overlay";
	public const string TEXT_PANEL="Canvas/Frame/Process Bg/Txt panel";
	public const string FRAME_BACKGROUND="Canvas/Frame/Process Bg";
	public const string TASK_ANIM_NAME="RoomProcess";

	/// <summary>
	/// Both prefab paths sit under "Prefabs/ShipView/", like FIRE_ALERT_PREFAB and SICK_BED_PREFAB.
	/// </summary>
	public const string TASK_ANIM_PREFAB_NAME="Prefabs/ShipView/SVRooms_Anim";
	public const string SKILL_TEXT_PREFAB_NAME="Prefabs/ShipView/LevelTextPrefab";

	/// <summary>
	/// SKILL_TEXT_TAG matches the last segment of SKILL_TEXT_PREFAB_NAME, "LevelTextPrefab".
	/// </summary>
	public const string SKILL_TEXT_TAG="LevelTextPrefab";
	public const string ROOM_ANIM_BAR="SVRooms_AnimationBar";
	public const string SICK_BED_PREFAB="Prefabs/ShipView/SickBed";


	/// <summary>
	/// Two bands of fire positions: x runs from 30 to 209 in band 1 or to 458 in band 2, and y from
	/// -175 to -145 in band 1 or -378 to -328 in band 2; each MIN lies below its MAX, so the y
	/// bands are 30 and 50 wide.
	/// </summary>
	public const int FIRE_POS_X_MIN=30;
	public const int FIRE_POS_X_MAX_1=209;
	public const int FIRE_POS_X_MAX_2=458;
	public const int FIRE_POS_Y_MIN_1=-175;
	public const int FIRE_POS_Y_MIN_2=-378;
	public const int FIRE_POS_Y_MAX_1=-145;
	public const int FIRE_POS_Y_MAX_2=-328;

	/// <summary>
	/// Rooms span 1 or 2 cells each way, and the 1 by 1 defaults above sit at the lower bound.
	/// </summary>
	public const int ROOM_MIN_HEIGHT=1;
	public const int ROOM_MAX_HEIGHT=2;
	public const int ROOM_MIN_WIDTH=1;
	public const int ROOM_MAX_WIDTH=2;
	public const int SORTING_ORDER=1999;

	/// <summary>
	/// Patrol times run 20 to 60 and idle times 2 to 5, each minimum below its maximum.
	/// </summary>
	public const int PATROL_MIN_TIME = 20;
	public const int PATROL_MAX_TIME = 60;

	public const int PATROL_IDEAL_MIN_TIME = 2;
	public const int PATROL_IDEAL_MAX_TIME = 5;

	/// <summary>
	/// The left and right patrol offsets mirror each other at x -0.2 and 0.2.
	/// </summary>
	public static Vector3 PATROL_OFFSET_LEFT = new Vector3(-0.2f,0f,0f);
	public static Vector3 PATROL_OFFSET_RIGHT = new Vector3(0.2f,0f,0f);

	/// <summary>
	/// None is 0, so a default-initialized field of this type reads as None.
	/// </summary>
	public enum DEPLOYABLE_WEAPON_TYPE
	{
		None,
		Mines,
		Fighter
	}

	/// <summary>
	/// CENTER is -1, outside the 0 to 7 run; the eight compass directions go clockwise from NORTH 0
	/// to NORTHWEST 7, and MAX_DIRECTIONS is 8, their count, usable as a loop bound or array size.
	/// </summary>
	public enum DIRECTIONS
	{
		CENTER = -1,
		NORTH = 0,
		NORTHEAST,
		EAST,
		SOUTHEAST,
		SOUTH,
		SOUTHWEST,
		WEST,
		NORTHWEST,
		MAX_DIRECTIONS
	}

	/// <summary>
	/// States start at NONE 0, so a default value reads as NONE; later members take 1 to 5 in
	/// order.
	/// </summary>
	public enum FLEETSETUPSHIP_STATE
	{
		NONE = 0,
		IDLE,
		CONSTRUCT,
		REPAIR,
		UPGRADE,
		DAMAGED
	}
	
	public enum INTERACTABLE_STATE
	{
		NONE = 0,
		IDLE,
		ASSIGNED,
		COMPLETED,
		FAILED,
		RESET
	}
	
	/// <summary>
	/// Spend kinds take 0 to 9 in declaration order, with NONE 0 as the default.
	/// </summary>
	public enum Dilithium_Type
	{
		NONE = 0,
		ROOM_CONSTRUCTION,
		ROOM_UPGRADW,
		ROOM_REPAIR,
		SICKCREW,
		TRAINING,
		SHIP_CONSTRUCTION,
		SHIP_UPGRADE,
		SHIP_REPAIR,
		PROBING
	}

	/// <summary>
	/// PROBED is 2 and MISSIONACTIVE 3; they line up in name with the sector state strings "Probed"
	/// and "MissionActive" above, but these are ints.
	/// </summary>
	public enum PLANET_STATE
	{
		NONE = 0,
		IDLE,
		PROBED,
		MISSIONACTIVE
	}

	/// <summary>
	/// ROOM_STATE values are implicit, 0 to 11; this enum is separate from the int constants of the
	/// nested Room_State class below.
	/// </summary>
	public enum ROOM_STATE{
		NONE=0,
		STATIC,
		IDLE,
		EMPTY,
		CONSTRUCTING,
		DAMAGED,
		DESTROYED,
		MOVE,
		ASSIGNED,
		REPAIR,
		UPGRADING,
		TRAINING
	}
	
	/// <summary>
	/// Every ROOM_TYPE member has an explicit value, 0 to 17 with no gaps, so reordering members
	/// does not change the stored numbers.
	/// </summary>
	public enum ROOM_TYPE{	
		EMPTY =0,
		BRIDGE=1,
		LIFT = 2,
		SICKBAY=3,
		ENGINEERING=4,
		CONFERENCE=5,
		TRANSPORTER=6,
		SHUTTLEBAY=7,
		RESOURCE_COMMAND=8,
		RESOURCE_RESEARCH=9,
		RESOURCE_POWER=10,
		STORAGE_COMMAND=11,
		STORAGE_RESEARCH=12,
		STORAGE_POWER=13,
		PROBE=14,
		CREW = 15,
		TRAINING = 16,
		MEDICAL	= 17
	}

	/// <summary>
	/// Twenty states take 0 to 19 by position; adding a member in the middle renumbers every one
	/// after it.
	/// </summary>
	public enum CHARACTER_STATE{
		NONE=0,
		IDLE,
		WALK,
		MOVE,
		MOVE_SHIP,
		MOVE_IDLE,
		ATTACK,
		BEAM_IN,
		BEAM_OUT,
		REST,
		ASSIGNED,
		WORK,
		TRAINING,
		ONTHEWAY,
		SICK,
		SIT,
		DIE,
		REVIVE,
		PATROL,
		IN_STORY
	}

	public enum SHIP_STATE
	{
		NONE=0,
		IDLE,
		WALK,
		MOVE,
		DIE
	}

	/// <summary>
	/// Rarity numbers fall as rarity rises, SuperRare 1 through Basic 4, so an ascending sort puts
	/// the rarest first; no member is 0, so a default-initialized field holds no named rarity.
	/// </summary>
	public enum OFFICER_RARITY{
		SuperRare=1,
		Rare=2,
		Medium=3,
		Basic=4
	}

	/// <summary>
	/// Members take 0 to 7 in the same order as the COST_ string keys above.
	/// </summary>
	public enum COST_TYPE
	{
		cost = 0,
		income,
		resale,
		recurring,
		unlock,
		recurringIncome,
		repaircost,
		upgradeCost
	}
	/// <summary>
	/// Animation ids for PlayerStateMachine.playAnimation: indices into
	/// GlobalVariable.characterAnimations.
	/// </summary>
	public enum PLAYER_CHARACTER_ANIMATION
	{
		/// <summary>
		/// Enum initializers must be compile-time constants, so each GlobalVariable animation id is
		/// a const int; BREATHING and IDLE share a value, so ToString() on that value may return
		/// either name.
		/// </summary>
		IDLE = GlobalVariable.ANIMATION_IDLE,
		WALK = GlobalVariable.ANIMATION_WALK,
		BEAM_IN = GlobalVariable.ANIMATION_BEAMIN,
		BEAM_OUT = GlobalVariable.ANIMATION_BEAMOUT,
		INTERACT = GlobalVariable.ANIMATION_KNEEL_USE_TOOL,
		SCIENCE = GlobalVariable.ANIMATION_STAND_AND_USE_CONSOLE,
		DIPLOMACY = GlobalVariable.ANIMATION_STAND_TALK,
		ATTACK_PRIMARY_SWIPE = GlobalVariable.ANIMATION_STAND_FIRE_PHASER,
		BODYSWING = GlobalVariable.ANIMATION_STAND_GESTURE,
		BREATHING = GlobalVariable.ANIMATION_IDLE
	}

	/// <summary>
	/// Durations in seconds of the away-mission officer timers.
	/// </summary>
	public enum GAME_TIMER
	{
		/// <summary>
		/// Both timers are 2; casting a member to int gives the seconds.
		/// </summary>
		PLAYER_BEAM_IN = 2,
		PLAYER_BEAM_OUT = 2
	}

	/// <summary>
	/// Room kinds compared with the int RoomSessionData.roomType/roomState (FleetBattleSetup).
	/// </summary>
	public static class Room_Type
	{
		/// <summary>
		/// Half is 0, the only kind in this class.
		/// </summary>
		public const int Half = 0;
	}

	public static class Room_State
	{
		/// <summary>
		/// Ten room ids, 0 to 9, as int constants so they compare with int fields without casts;
		/// OFFICERS_QUARTERS is 0, the same as a default int.
		/// </summary>
		public const int OFFICERS_QUARTERS = 0;
		public const int PARKINGLOT = 1;
		public const int BRIDGE = 2;
		public const int ENGINEERING = 3;
		public const int SCIENCELAB = 4;
		public const int TRAININGROOM = 5;
		public const int CARGOBAY = 6;
		public const int LAUNCHBAY = 7;
		public const int GENERATOR = 8;
		public const int BARRACKS = 9;
	}

	/// <summary>
	/// Tutorial keys of TutorialSessionSavedData, as the strings GetTutorialData takes.
	/// </summary>
	public static class TUTORIAL_STATUS
	{
		/// <summary>
		/// The values equal the TUTORIAL_*_COMPLETED strings above, so both sets name the same
		/// keys.
		/// </summary>
		public const string SHIPVIEWCOMPLETED = "SHIPVIEWCOMPLETED";
		public const string FLEETSETUPCOMPLETED = "FLEETSETUPCOMPLETED";
		public const string SYSCOMPLETED = "SYSCOMPLETED";
		public const string PVPCOMPLETED = "PVPCOMPLETED";
	}

	/// <summary>
	/// Tutorial keys; ToString() gives the key of TutorialSessionSavedData.
	/// </summary>
	public enum TUTORIAL_KEY
	{
		/// <summary>
		/// The member name is the key text, "SYSCOMPLETED", so renaming the member changes the key
		/// it produces.
		/// </summary>
		SYSCOMPLETED
	}
}
