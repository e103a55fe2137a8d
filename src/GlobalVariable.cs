/*
 * Holds shared game state in one lazily created object: the selected planet code and name, the
 * current level, the map type, loading-hint indices, and a table of animation names indexed by the
 * ANIMATION_* constants. GetCurrentPlanetData returns the away-mission map data. When the
 * away-mission panel is closed, it picks a map code from the selected planet's comma-separated
 * missionMaps list, using cheat settings, tutorial progress, the saved active mission or the
 * mission number. It then saves that code as the planet's active mission and looks it up in the
 * away-mission dictionary. When the panel is open, it looks up the key the caller passes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using SimpleJSON;

using System.Xml.Serialization;
public class GlobalVariable
{
    public enum MapType
    {
        Ice,
        Desert,
        Scrapyard,
        Forest
    }

    public enum PlanetState 
    {
        FirstMission,
        Probed,
        SavedMission,
        NewMission
    }

    /// <summary>
    /// Holds the most recent result of GetCurrentPlanetData, which overwrites it on every call.
    /// </summary>
    private AwayMissionMapStruct currentMapData;
    /// <summary>
    /// A negative value means unset, and GetCurrentPlanetData then fills it from Hud's
    /// planetIndexMax.
    /// </summary>
    public int g_iCurrentLevel = -1;
    public string planetCodeSelected = string.Empty;
    public string selectedPlanetName = string.Empty;
    public int LOADING_HINT_AWAYMISSION;
    public int LOADING_HINT_PVP = 10;
    public int LOADING_HINT_SHIPVIEW = 16;
    public GlobalVariable.MapType g_mapType;
    public static int TOTAL_MISSIONS = 3;
    public const int ANIMATION_IDLE = 0;
    public const int ANIMATION_WALK = 1;
    public const int ANIMATION_BEAMIN = 2;
    public const int ANIMATION_BEAMOUT = 3;
    public const int ANIMATION_ANGRYPOSE = 4;
    public const int ANIMATION_DIE = 5;
    public const int ANIMATION_DIYINGGROUND = 6;
    public const int ANIMATION_EUREKA = 7;
	public const int ANIMATION_FRONT_SIT_ARMS_CROSSED = 8;
	public const int ANIMATION_FRONT_SIT_RAISE_ARM = 9;
	public const int ANIMATION_FRONT_SIT_USE_CONSOLE = 10;
	public const int ANIMATION_KNEEL_AND_FIRE_PHASER = 11;
	public const int ANIMATION_SIDE_SIT_TALK = 12;
	public const int ANIMATION_SIT_AND_GERTURE = 13;
	public const int ANIMATION_STAND_ARM_CROSSED = 14;
	public const int ANIMATION_STAND_FIRE_PHASER = 15;
	public const int ANIMATION_STAND_GESTURE = 16;
	public const int ANIMATION_STAND_SCRATCH_HEAD = 17;
	public const int ANIMATION_STAND_SHAKE_FIST = 18;
	public const int ANIMATION_STAND_AND_USE_CONSOLE = 19;
	
	public const int ANIMATION_ACTIVITY_FROM_BEHIND = 20;
	public const int ANIMATION_EXTENDED_GESTURE = 21;
	public const int ANIMATION_SIDE_SIT_USE_CONSOLE = 22;
	public const int ANIMATION_SIDE_SIT = 23;
	public const int ANIMATION_SIDE_GETUP = 24;
	public const int ANIMATION_KNEEL_USE_TOOL = 25;
	public const int ANIMATION_LAUNCHGRANADE_REBOUND = 26;
	public const int ANIMATION_HURT_ELECTRIC = 27;
	public const int ANIMATION_FALL_DOWN = 28;
	public const int ANIMATION_GETUP = 29;
	public const int ANIMATION_LAUNCHGRANADE = 30;
	public const int ANIMATION_SIDE_TURN = 31;
	public const int ANIMATION_HURT_REACTION = 32;
    public const int ANIMATION_DRAG = 33;
    public const int ANIMATION_STAND_FIREPHASER_HANDDOWN = 34;
    public const int ANIMATION_STAND_TALK = 35;
    public const int ANIMATION_FALLDOWN_BOUNCE = 36;
    public const int ANIMATION_MAX_COUNT = 37;

    /// <summary>
    /// Indexed by the ANIMATION_* constants, so the order must match them: for example
    /// ANIMATION_DRAG = 33 gives "Drag", and the 37 entries match ANIMATION_MAX_COUNT.
    /// </summary>
    public string[] characterAnimations = new string[]
        {
            "Idle",
            "Walk",
            "BeamIn",
            "BeamOut",
            "AngryPose",
            "Die",
            "DiyingGroung",
            "Eureka",
			"FrontSit-Arms-Crossed",
			"Front-Sit-Raise-Arm",
			"Front-Sit-Use-Console",
			"Kneel-And-Fire-Phaser",
			"Side-Sit-Talk",
			"Sit-And-Gesture",
			"Stand-Arms-Crossed",
			"Stand-Fire-Phaser",
			"Stand-Gesture",
			"Stand-Scratch-Head",
			"Stand-Shake-Fist",
			"Stand-Use-Console",
			"ActivityFromBehind",
			"Extended-Gestures",
			"Side-Sit-Use-Console",
			"Side_Sit",
			"Side_Getup",
			"Kneel-use-tool",
			"Launch_Grenade_Rebound",
			"Hurt_Reaction",
			"Fall_Down",
			"GetUp",
			"LaunchGrenade",
			"Side_Turn",
			"Hurt_Reaction_Enemy",
			"Drag",
            "StandFirePhaserhanddown",
            "StandTalk",
            "FallDown Bounce"
        };

    private static GlobalVariable instance;

    public static int MIN_PLANET_INDEX = 0;

    /// <summary>
    /// The first access creates the single object. It is a plain class, not a component, so it is
    /// not tied to any scene.
    /// </summary>
    public static GlobalVariable Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GlobalVariable();
            }

            return instance;
        }
    }
    public AwayMissionMapStruct GetCurrentPlanetData(string _currentMap = "")
    {
        if (g_iCurrentLevel < 0)
        {
            g_iCurrentLevel = Hud.Instance().planetIndexMax;
        }
        // With the panel closed, the map is chosen from planetCodeSelected, so that field must be
        // set before this call.
        if (!SV_OfficerStorymanager.Instance().isAwayMissionPanelOpened)
        {
            string planetCode = string.Empty;
            // Cheat path: it uses the cheat map name if one is set, otherwise the planet's first
            // map. Either way it takes the part after the first '-': "a-m1" gives "m1".
            if (MainDriver.Instance().IsAwayMissionCheatEnabled())
            {
                PSectorManager.isFromCheatButton = false;
                PlanetSessionData psd = PlanetSessionSavedData.Instance().getPlanetData(planetCodeSelected);
                if (string.IsNullOrEmpty(MainDriver.AM_CHEAT_MAP_NAME))
                {
                    // Every missionMaps entry must contain a '-', or indexing [1] throws.
                    string[] mapCodeArray = GameInfoController.Instance().GetPlanetDataDict()[planetCodeSelected].missionMaps.Split(',');
                    planetCode = mapCodeArray[0].Split('-')[1];
                }
                else
                {
                    planetCode = MainDriver.AM_CHEAT_MAP_NAME.Split('-')[1];
                }
                psd.currentActiveMission = planetCode;
                PlanetSessionSavedData.Instance().UpdatePlanetData(psd);
            }
            else
            {
                PlanetSessionData psd = PlanetSessionSavedData.Instance().getPlanetData(planetCodeSelected);
                string[] mapCodes = GameInfoController.Instance().GetPlanetDataDict()[planetCodeSelected].missionMaps.Split(',');
                PSectorStateMachine psm = PSectorManager.Instance().planetsPanel.transform.Find(this.planetCodeSelected).GetComponent<PSectorStateMachine>();
                // At Bronze progress, the map follows tutorial progress or the saved mission
                // order. Other levels keep the saved mission or pick one at random.
                if (psm.currentProgressLevel == PSectorStateMachine.ProgressLevel.Bronze)
                {
                    if (string.IsNullOrEmpty(psd.currentActiveMission))
                    {
                        planetCode = mapCodes[0].Split('-')[1];
                    }
                    else if (!MainDriver.Instance().IsAwayMissionTutorialCompleted())
                    {
                        // Tutorial maps finished: a count of 0 gives the first map and 1 gives the
                        // second. Any other count leaves planetCode at its initial value.
                        switch (int.Parse(TutorialSessionSavedData.Instance().GetTutorialData("NOOFTUTMAPFINISHED").ToString()))
                        {
                            case 0:
                                planetCode = mapCodes[0].Split('-')[1];
                                break;
                            case 1:
                                planetCode = mapCodes[1].Split('-')[1];
                                break;
                        }
                    }
                    else
                    {
                        // Keeps the saved active mission only if it still belongs to this planet's
                        // map list.
                        bool isMissionPlayed = false;
                        for (int i = 0; i < mapCodes.Length; i++)
                        {
                            if (psd.currentActiveMission == mapCodes[i].Split('-')[1])
                            {
                                isMissionPlayed = true;
                            }
                        }

                        if (isMissionPlayed)
                        {
                            planetCode = psd.currentActiveMission;
                        }
                        else if (psd.missionNumber < mapCodes.Length)
                        {
                            planetCode = mapCodes[psd.missionNumber].Split('-')[1];
                        }
                        else
                        {
                            planetCode = mapCodes[mapCodes.Length - 1].Split('-')[1];
                        }
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(psd.currentActiveMission))
                    {
                        // Unity's integer Random.Range excludes its maximum, so with 5 maps this
                        // picks index 0 to 3. For "o74" it starts at 3, which gives only index 3.
                        int numRand = UnityEngine.Random.Range(psd.code == "o74" ? 3 : 0, mapCodes.Length - 1);
                        planetCode = mapCodes[numRand].Split('-')[1];
                    }
                    else
                    {
                        planetCode = psd.currentActiveMission; 
                    }
                }

                // Saving the choice lets later calls return the same map through the
                // currentActiveMission branches.
                psd.currentActiveMission = planetCode;
                PlanetSessionSavedData.Instance().UpdatePlanetData(psd);
            }
            // The Dictionary indexer throws KeyNotFoundException if the chosen code has no
            // away-mission entry.
            currentMapData = GameInfoController.Instance().GetAwayMissionDataDict()[planetCode];
             

        }
        else 
        {
            // With the panel open, the planet selection is ignored, so _currentMap must be a key
            // present in the away-mission dictionary.
            currentMapData = GameInfoController.Instance().GetAwayMissionDataDict()[_currentMap];
        }

        return currentMapData;
    }
}
