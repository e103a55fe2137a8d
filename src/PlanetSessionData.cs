/*
 * Holds one planet's session state as public fields: its progress, mission numbering, timers and
 * assigned officers. The constructor gives each field its starting value.
 */
using UnityEngine;
using System.Collections;

public class PlanetSessionData  {

		public string code;
		public string categoryCode;
		public string label;
		public int currentProgressStage;
		public int currentProgressLevel;
		public int statusOfProgressReward;
		public int planetState;
		public bool isMissionWon;
		public int missionLevel;
		public int pvpLevel;
		public int timeRemaining;
		public int finishTime;
		public int prevMissionNumber;
		public int missionNumber;
		public int missionNumberAnalytics;
		public bool areAllMissionCompleted;
		public string currentActiveMission;
		
		//officers
		public ArrayList officersAssignedArrayList;
		
		public PlanetSessionData()
		{
			this.code = string.Empty;
			this.categoryCode = string.Empty;
			this.label = string.Empty;
			this.currentProgressStage = 0;
			this.currentProgressLevel = 0;
		    // Starts at -1 rather than 0, as prevMissionNumber does below.
		    this.statusOfProgressReward = -1;
			this.isMissionWon = false;

			this.planetState = 0;

			this.missionLevel = 0;
			this.pvpLevel = 0;

			this.timeRemaining = 0;
			this.finishTime = 0;

			this.prevMissionNumber = -1;
			this.missionNumber = 0;
			this.missionNumberAnalytics = 0;

			this.areAllMissionCompleted = false;

			this.currentActiveMission = string.Empty;
			
			//officers
			this.officersAssignedArrayList = new ArrayList();
			
		}
}
