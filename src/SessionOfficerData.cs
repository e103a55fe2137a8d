/*
 * Holds one officer's session state as plain public fields, with no behaviour beyond setting
 * starting values. SessionOfficerSavedData fills it from the saved per-officer table or from
 * catalogue defaults. It copies it onto an SVPlayerStateMachine and writes it back field by field,
 * so most fields mirror a key in that table.
 */
using UnityEngine;

public class SessionOfficerData
{
	public string code;
	public string categoryCode;
	public string label;
	public string labelShort;
	public int officerType;
    public int health;
    public int maxHealth;
    public int combatSkills;
    public int scienceSkills;
    public int diplomacySkills;
    public int engineeringSkills;
    public int actionPoints;
    public bool isFree;
    public bool isInSickBay;
    public bool isHealing;
    public bool isUnderTraining;
    public bool isEngagedInStory;
    public string parentRoomRowCol;
    public string currentRoomRowCol;
    public string gender;
    public string race;
    public string designation;
    public string generation;
    public int phaserPoints;
	public int finishHealTime;
	public int finishTrainTime;
	public int trainingType;
	public int officerCount;
	public int playerState;
	public bool isInFleet;
	public string shipAssigned;
	public string jobAssigned;
	public string job;
	
        
	/// <summary>
	/// Sets neutral starting values: empty strings, zeros and false flags, rooms at "0,0", gender
	/// "Male", race "Human" and officerCount 1. isEngagedInStory is not assigned and stays at the
	/// C# default of false.
	/// </summary>
	public SessionOfficerData(){
		code = categoryCode = label = labelShort = string.Empty;
		officerType = 0;
		health = 0; 
		maxHealth = 0; 
		combatSkills = 0; 
		scienceSkills = 0; 
		diplomacySkills = 0; 
		engineeringSkills = 0; 
		actionPoints = 0;
		isFree = false; 
		isInSickBay = false; 
		isHealing = false; 
		isUnderTraining = false; 
		parentRoomRowCol = currentRoomRowCol = "0,0";
		phaserPoints = 0;
		gender = "Male";
		race = "Human";
		designation = generation = string.Empty;
		finishHealTime = 0;
		finishTrainTime = 0;
		trainingType = 0;
		isInFleet = false;
		playerState = 0;
		shipAssigned = string.Empty;
		jobAssigned = string.Empty;
		job = string.Empty;
		officerCount = 1;
	}
}
