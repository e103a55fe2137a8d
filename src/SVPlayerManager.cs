using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// SV player manager.
/// This class spawns all characters. Crews ,Officers and VIP are also spawned by this class.
/// </summary>

public class SVPlayerManager : MonoBehaviour
{
		public GameObject draggedObject;
		public enum PLAYER_TYPE {CREW,OFFICER,VIP}

		public int inputDirection;
		public GameObject charactersParent;
		public GameObject _playerPrefab0;
		private static SVPlayerManager _instance = null;
		//--------C--------
		public List<GameObject> _crewList;
		//--------H--------
		public List<GameObject> _playerSpawnPointsList;
		[HideInInspector]
		public List<Vector2> officersBeamInPos = new List<Vector2>();
		public GameObject attackedEnemyGO;
		public GameObject _missionEndPanel;
		public GameObject svpsm;
		public List<SVPlayerStateMachine> assignedOfficer_Patrolling = new List<SVPlayerStateMachine>();
		public List<SVPlayerStateMachine> unassignedOfficer_Patrolling= new List<SVPlayerStateMachine>();

		public bool isSpeechBubbleOn=false;
		public GameObject speechBubble;
		public GameObject speechBubbleGo;
		public ShipView.TrainingType trainingTypeSelected;
		public int numberOfOfficerToDoPatrolling;
		int officerCounter=0;
		private Vector3 _currentPlayerPos;
		/// <summary>
		/// Instance()
		/// Singleton instance
		/// 
		/// </summary>
		/// <returns>The instance.</returns>
		public static SVPlayerManager Instance()
		{
			if (_instance == null) {
				// The lookup is by name, so the scene must contain a "GameManager" object carrying
				// this component.
				_instance = GameObject.Find ("GameManager").GetComponent<SVPlayerManager> ();
			}
			return _instance;
		}

		// Use this for initialization
		void Start ()
		{	
			
			// Start rebuilds the crew list and the Characters root, so characters created earlier
			// are no longer tracked.
			crewNumber = 0;
			if (_crewList != null) {
				_crewList.Clear ();
				_crewList = null;
			}
			_crewList = new List<GameObject> ();

			charactersParent = new GameObject ("Characters");

			isSpeechBubbleOn = false;
			speechBubbleGo = Resources.Load ("Prefabs/ShipView/SpeechBubble") as GameObject;

			Hud.Instance().CheckAndEnablePlusImageInhudDilithium (1.0f);
		}

		/* To kill SV SpeechBubble when user leaves current SV */
		public void DestorySVSpeechBubble()
		{
			if (speechBubble != null)
				Destroy(speechBubble);
		}

		/// <summary>
		/// Counts officers in the saved officer table that no fleet ship holds. This count is the
		/// base for the patrol quota.
		/// </summary>
		int getTotalUnlockOfficersCount()
		{
			int unlockedOfficer = 0;
			foreach(var officerData in SessionOfficerSavedData.Instance().GetAllOfficersHashtable().Keys)
			{
				if (!SessionCommon.Instance().AnyFleetShipContainsThisOfficer((string)officerData))
				{
					unlockedOfficer++;
				}
			}
			return unlockedOfficer;
		}

		public void SetNumberOfOfficerToPatrolling()
		{
			int percentage = MVController.Instance().getMasterValueBasedOnKey("OfficerPatrolPercent");
			// Integer division rounds down. For example 30 percent of 7 officers gives 210 / 100 =
			// 2 patrollers, and fewer than 4 officers at 30 percent gives 0.
			numberOfOfficerToDoPatrolling = (percentage * getTotalUnlockOfficersCount()) / 100;
		}

		public void AddUnassignOfficerList(SVPlayerStateMachine psm)
		{
			if (unassignedOfficer_Patrolling == null)
			unassignedOfficer_Patrolling =new List<SVPlayerStateMachine>();
			unassignedOfficer_Patrolling.Add(psm);
		}

		public bool AddOfficerToAssignList(SVPlayerStateMachine psm)
		{
			if (assignedOfficer_Patrolling == null)
				assignedOfficer_Patrolling =new List<SVPlayerStateMachine>();
			// The quota comes from SetNumberOfOfficerToPatrolling. If that has not run yet the
			// quota is 0 and every request is refused.
			if (assignedOfficer_Patrolling.Count >= numberOfOfficerToDoPatrolling)
				return false;

			// Only officers at full health may patrol.
			if (psm.health < psm.maxHealth)
				return false;

			if (!psm.isInSickBay && !psm.isUnderTraining)
				assignedOfficer_Patrolling.Add(psm);
			else
				return false;
			return true;
		}

		/// <summary>
		/// Swaps psm out of patrol duty for a randomly chosen eligible unassigned officer. Returns
		/// the replacement, or psm itself when nobody can take over (psm stays assigned), or null
		/// when psm was not patrolling.
		/// </summary>
		public SVPlayerStateMachine RemoveAndUpdateOfficerFromAssignAndUnAssignList(SVPlayerStateMachine psm)
		{
			SVPlayerStateMachine freeOfficer = null;
			if (assignedOfficer_Patrolling != null &&  assignedOfficer_Patrolling.Count > 0
				&&  assignedOfficer_Patrolling.Contains(psm))
			{
				freeOfficer = GetFreeOfficer();
				if(freeOfficer != null)
				{
					if (assignedOfficer_Patrolling.Contains(psm))
						assignedOfficer_Patrolling.Remove(psm);

					assignedOfficer_Patrolling.Add(freeOfficer);

					if (unassignedOfficer_Patrolling.Contains(freeOfficer))
						unassignedOfficer_Patrolling.Remove(freeOfficer);

					unassignedOfficer_Patrolling.Add(psm);
				}
				else
					return psm;
					
				return freeOfficer;
			}
			return null;
		}

		/// <summary>
		/// Eligible means not in a story, not in sick bay, not training and at full health. The
		/// duplicate check keeps an officer listed twice from getting twice the odds.
		/// </summary>
		SVPlayerStateMachine GetFreeOfficer()
		{
			var addedSvpsmList = new List<SVPlayerStateMachine>();

			for (int i = 0 ; i < unassignedOfficer_Patrolling.Count; i++)
			{
				if (!unassignedOfficer_Patrolling[i].isEngagedInStory && !unassignedOfficer_Patrolling[i].isInSickBay
					&& !unassignedOfficer_Patrolling[i].isUnderTraining
					&& unassignedOfficer_Patrolling[i].maxHealth <= unassignedOfficer_Patrolling[i].health
					&& !addedSvpsmList.Contains(unassignedOfficer_Patrolling[i]))
				{
					addedSvpsmList.Add (unassignedOfficer_Patrolling[i]);
				}
			}

			if(addedSvpsmList.Count > 0)
			{
				if (addedSvpsmList.Count > 1)
				{
					int index = UnityEngine.Random.Range(0, addedSvpsmList.Count);
					return addedSvpsmList [index];
				}
				else
				{
					return addedSvpsmList [0];
				}
			}
			return null;
		}

		bool CheckIfPatrollingallowed(SVPlayerStateMachine psm)
		{
			if (psm != null)
			{
				if (assignedOfficer_Patrolling != null &&  assignedOfficer_Patrolling.Count > 0 && assignedOfficer_Patrolling.Contains(psm))
				{
					return true;
				}
				return false;
			}
			return false;
		}


		/// <summary>
		/// Is the free.
		/// Returns if a character is currently performing any work.
		/// </summary>
		/// <returns><c>true</c>, if free was ised, <c>false</c> otherwise.</returns>
		///
		public bool isCrewAvailable()
		{
			bool isFree= false;
			for (int i =0;i < _crewList.Count; i++) {
				// Idle and on-the-way both count as available, so a crew member walking to a room
				// can still be taken.
				if (_crewList[i].GetComponent<SVPlayerStateMachine>().IsCurrentState<SVPlayerStateIdle>() || _crewList[i].GetComponent<SVPlayerStateMachine>().IsCurrentState<SVPlayerStateOnTheWay>()) {
					isFree= true;
				}
			}
			return isFree;
		}


		/// <summary>
		/// Gets the free crew.
		/// </summary>
		/// <returns>The free crew.</returns> Returns Crew who are not assigned to any key areas 
		public SVPlayerStateMachine GetFreeCrew ()
		{
			SVPlayerStateMachine psm = null;
			for (int i =0;i < _crewList.Count; i++) {
				psm =_crewList[i].GetComponent<SVPlayerStateMachine>();
				if (psm.IsCurrentState<SVPlayerStateIdle>() || psm.IsCurrentState<SVPlayerStateOnTheWay>()) {
					break;
				}
				psm =null;
			}
			return psm;
		}


		/// <summary>
		/// Gets the name of the player by.
		/// </summary>
		/// <returns>The player by name.</returns>
		/// <param name="code">Code.</param>
		public SVPlayerStateMachine getPlayer(string code)
		{
			SVPlayerStateMachine[] charactersArray = charactersParent.transform.GetComponentsInChildren<SVPlayerStateMachine>();

			for (int i =0; i < charactersArray.Length; i++) {
				if (charactersArray[i].code == code) {
					return charactersArray[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the name of the player by OfficerName.
		/// </summary>
		/// <returns>The player by name.</returns>
		/// <param name="code">Code.</param>
		public SVPlayerStateMachine getPlayerByName(string name)
		{
			SVPlayerStateMachine[] charactersArray = charactersParent.transform.GetComponentsInChildren<SVPlayerStateMachine>();

			for (int i =0; i < charactersArray.Length; i++) {
				if (charactersArray[i].name == name)
				{
					return charactersArray[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the player when loading is called from session room save data. 
		/// This is also used to fetch all charaters in side a room before closing. 
		/// </summary>
		/// <returns>The player when loading.</returns>
		/// <param name="code">Code.</param>
		/// <param name="room">Room.</param>
		public SVPlayerStateMachine getPlayerWhenLoading(string code, RoomStateMachine room = null)
		{
			// Keeps the last matching officer rather than the first. If no officer has this code,
			// a free crew member is claimed instead, which marks it as not free and updates the
			// HUD count.
			SVPlayerStateMachine player = null;
			SVPlayerStateMachine[] charactersArray = charactersParent.transform.GetComponentsInChildren<SVPlayerStateMachine>();
			for (int i =0; i < charactersArray.Length; i++) 
			{
				if (charactersArray[i].code == code && charactersArray[i]._playerType == SVPlayerManager.PLAYER_TYPE.OFFICER)
				{
					player = charactersArray[i];
				}

			}
			if (player == null)
			{
				player = GetRandomFreeCrew(room);
			}
			return player;
		}


		/// <summary>
		/// Assigns the officer to sick bay room.
		/// </summary>
		/// <returns>The officer to sick bay room.</returns>
		/// <param name="officerCode">Officer code.</param>
		public void AssignOfficerToSickBayRoom(string officerCode)
		{
			var room = ShipView.Instance().GetStaticRoomWithType(ShipView.RoomType.SickBayRoom);
			var medicalRoom = room.GetComponent <RoomStateMachine>();
			getPlayer(officerCode).AssignCharacterToRoom(medicalRoom, ShipView.RoomState.Idle, false);
		}

		/// <summary>
		/// Assigns the officer to training room.
		/// Called from where ever Traing button is clicked from fleet lab, officer detailscreen, etc
		/// </summary>
		/// <returns>The officer to training room.</returns>
		/// <param name="officerCode">Officer code.</param>
		public void AssignOfficerToTrainingRoom(string officerCode)
		{
			if (ShipView.Instance()._tileToZoom != null)
			{
				var roomDataStruct = ShipView.Instance()._tileToZoom;
				var  rsm = roomDataStruct.GetComponent<RoomStateMachine>();

				if (rsm.IsEmptyRoom())
				{
					//Assign Training Room
					Hud.Instance().ShowOfficerTrainingWindoow(officerCode);
				}
				else if(rsm.IsTrainingRoom())
				{
					//Training Room for this training is assigned. This will assign current officer automatically
					ShipView.Instance().CheckTrainingRoomStatusAndProceed(getPlayer(officerCode),rsm);
				}
			}
			else
			{
				Hud.Instance().ShowOfficerTrainingWindoow(officerCode);
			}

		}

		/// <summary>
		/// Gets the hot spots.
		/// </summary>
		/// <returns>The hot spots.</returns>
		/// <param name="roomObj">Room object.</param>
		/// <param name="playerObj">Player object.</param>
		/// here roomObj is the parent room which contains all room transforms to be stored in list ex_hotspotLIst of appropriate roomStateMachine
		public List<object> getHotSpots(GameObject roomObj, GameObject playerObj)
		{
			List<object> hotspots=new List<object>();
			try
			{
				Vector3 playerPos = playerObj.transform.position;
				RoomStateMachine rsm = roomObj.GetComponent<RoomStateMachine>();
				// The list alternates a position and an int: right offset with 19, left offset
				// with 17, and the centre with 0. Readers must take the entries in pairs.
				hotspots.Add(new Vector3(playerPos.x + .3f, playerPos.y, playerPos.z));
				hotspots.Add(19);
				hotspots.Add(new Vector3(playerPos.x - .3f, playerPos.y, playerPos.z));
				hotspots.Add(17);
				hotspots.Add(new Vector3(playerPos.x, playerPos.y, playerPos.z));
				hotspots.Add(0);
			}
			catch(Exception)
			{
			}
			return hotspots;
		}
		public int crewIndexes=0;
		public int crewNumber=0;

		/// <summary>
		/// Reassigns all characters. This is called when room is enlarged. In that case we need to assign all room in later location
		/// </summary>
		/// <param name="sourceRSM">Source RS.</param>
		public void ReassignAllCCharacters(RoomStateMachine sourceRSM)
		{
			for (int i = 0; i < sourceRSM.assignedCharacters.Count; i++) {
				var crew = sourceRSM.assignedCharacters [i];

				// The room's own parent crew does not get the animation because Reassign leaves it
				// in place.
				if (sourceRSM.parentCrew == crew.code) {
					continue;
				}
				crew.playAnimation (3);

			}

			StartCoroutine (Reassign (sourceRSM));
		}

		/// <summary>
		/// Reassign the specified sourceRSM.
		/// This also saves the room data.
		/// </summary>
		/// <param name="sourceRSM">Source RS.</param>
		public IEnumerator Reassign(RoomStateMachine sourceRSM)
		{
			
			// The half-second wait lets the animation started in ReassignAllCCharacters play
			// before characters are moved.
			yield return new WaitForSeconds (.5f);
			SVPlayerStateMachine crew = null;
			int keptCount = 0;

			var assignedCount = sourceRSM.assignedCharacters.Count;
			for (int i=0; i< assignedCount; i++) {
				// Reads the first character not kept in place, because each handled character is
				// removed from the list, so the next one shifts forward. The loop count is taken
				// once beforehand, since the list shrinks as it runs.
				crew = sourceRSM.assignedCharacters [keptCount];
				// The room's own parent crew, standing in its home room, stays put. It is not
				// removed, so later passes read past it.
				if (sourceRSM.parentCrew == crew.code && crew._crewRoomParent == sourceRSM.gameObject) {
					keptCount++;
					continue;
				}

				crew.associatedRoom.GetComponent <RoomStateMachine> ().workingCrewCode = string.Empty;
				if (sourceRSM.assignedCharacters.Contains (crew))
					sourceRSM.assignedCharacters.Remove (crew);
				var room = crew._crewRoomParent.GetComponent <RoomStateMachine> ();
				// The builder's change to work after its spawn (updateCharacter) is cancelled, or it would work at home.
				crew.CancelInvoke ("ChangeStateWhileSpawning");
				MovePlayerDirectlyToRoom (room, crew);
				if (!room.assignedCharacters.Contains (crew))
					room.assignedCharacters.Add (crew);
				room.workingCrewCode = crew.code;
				crew.UpdateAvailableStatus (true, true);
				crew.ChangeState<SVPlayerStateIdle> ();
			}
			// Clear is a no-op on an empty list. The room data is saved whatever the count.
			if (sourceRSM.assignedCharacters.Count <= 0)
				sourceRSM.assignedCharacters.Clear ();
			SessionRoomSavedData.Instance ().SaveRoomData (sourceRSM);
		}


		/// <summary>
		/// Determines whether this instance is officer free the specified officerData psm.
		/// </summary>
		/// <returns><c>true</c> if this instance is officer free the specified officerData psm; otherwise, <c>false</c>.</returns>
		/// <param name="officerData">Officer data.</param>
		/// <param name="psm">Psm.</param>
		public bool isOfficerFree(SessionOfficerData officerData, SVPlayerStateMachine psm)
		{
			if (officerData != null)
			{
				// Saved officer data takes priority. The state machine flags are checked only when
				// no data is passed, and with both null the officer counts as free.
				if (officerData.isUnderTraining || officerData.isHealing || officerData.isInFleet || officerData.isInSickBay)
				{
					return false;
				}
			}
			else if (psm != null)
			{
				if (psm.isUnderTraining || psm.isHealing || psm.isInFleet || psm.isInSickBay)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Reassigns the crew. This is called when assigning crew to any key area
		/// </summary>
		/// <param name="playerAssigned">Player assigned.</param>
		/// <param name="sourceRoom">Source room.</param>
		public void reAssignCrew(SVPlayerStateMachine playerAssigned , RoomStateMachine sourceRoom)
		{
			
			// When a path is already being walked, the new path starts from its first node rather
			// than from the source room. Room ownership is written only when there is no current
			// path.
			if (playerAssigned._pathFinder.solvedPath.Count> 0) {
				SetPlayerPath(playerAssigned, playerAssigned._pathFinder.solvedPath[0].gameObject , playerAssigned._crewRoomParent);
			} else {
				SetPlayerPath (playerAssigned, sourceRoom.gameObject, playerAssigned._crewRoomParent);
				playerAssigned._crewRoomParent.GetComponent<RoomStateMachine>().playerAssigned = playerAssigned;
				playerAssigned._crewRoomParent.GetComponent<RoomStateMachine>().assignedCrew =  playerAssigned.code; 
			}

			if (draggedObject != null)
			{
				var curRsm = draggedObject.GetComponent<SVPlayerStateMachine>()._crewRoomParent.GetComponent<RoomStateMachine>();
				// When dragging, the walk state is entered only if the dragged character's home
				// room differs from sourceRoom.
				if (curRsm.gameObject != sourceRoom.gameObject)
				{
					playerAssigned.ChangeState<SVPlayerStateOnTheWay> ();
				}
			}
			else
			{
				playerAssigned.ChangeState<SVPlayerStateOnTheWay> ();
			}
		}

		/// <summary>
		/// Reassigns the officer.
		/// This methode is called when moving an officer to new Room
		/// </summary>
		/// <param name="playerAssigned">Player assigned.</param>
		/// <param name="instance">Instance.</param>
		/// <param name="destinitionRoom">Destinition room.</param>
		public void reAssignOfficer(SVPlayerStateMachine playerAssigned , RoomStateMachine instance , GameObject destinitionRoom)
		{
			if (playerAssigned._pathFinder.solvedPath.Count> 0) {
				SetPlayerPath(playerAssigned, playerAssigned._pathFinder.solvedPath[0].gameObject , destinitionRoom);
			} else {
				SetPlayerPath (playerAssigned, instance.gameObject, destinitionRoom);
				destinitionRoom.GetComponent<RoomStateMachine>().playerAssigned = playerAssigned;
				destinitionRoom.GetComponent<RoomStateMachine>().assignedCrew =  playerAssigned.code; 
			}

			// solvedPath is already read above, so this null check is true whenever the line is
			// reached.
			if (playerAssigned._pathFinder.solvedPath != null) {
				playerAssigned.ChangeState<SVPlayerStateOnTheWay> ();
			}

		}

		/// <summary>
		/// Updates the training skills.
		/// This methode is called as soon as training is complete.
		/// </summary>
		/// <param name="psm">Psm.</param>
		public void UpdateTrainingSkills(SVPlayerStateMachine psm)
		{
			
			var trainingCostObj =GameInfoController.Instance().GetTrainingCost((ShipView.TrainingType)psm.trainingType);
			var officerMaster = GameInfoController.Instance().GetOfficerDataDict()[psm.code];
			var officerData = SessionOfficerSavedData.Instance().getOfficerData(officerMaster.code);
			int combatSkills = officerMaster.baseCombatSkills;
			int engineeringskill = officerMaster.baseEngineeringSkill;
			int diplomacySkill = officerMaster.baseDiplomacySkill;
			int sciSkill = officerMaster.baseScienceSkill;

			int CombatSkillsToHealth = MVController.Instance().getMasterValueBasedOnKey("CombatSkillsToHealth");
			int CombatSkillsToDamage = MVController.Instance().getMasterValueBasedOnKey("CombatSkillsToDamage");
			string num = MVController.Instance().getStringMasterValueBasedOnKey("AMpercentageHD");
			string[] split = num.Split(',');
			// The health gain is combatPoints times the CombatSkillsToHealth master value, then
			// scaled by the first percentage in "AMpercentageHD". For example 5 points x 4 x
			// 50/100 gives 10.
			int combatSkillsToHealth = trainingCostObj.combatPoints * CombatSkillsToHealth;
			//max Health
			combatSkillsToHealth =(int) ((int.Parse(split[0]) / 100f) * combatSkillsToHealth);
			int combatSkillToDamage = trainingCostObj.combatPoints * CombatSkillsToDamage; // Phaser

			switch((ShipView.TrainingType)psm.trainingType)
			{
			case ShipView.TrainingType.Combat:
				// The skill gain is the officer's base skill from master data, not an amount from
				// the training cost.
				ShowOfficerTrainingCompletePopUp(officerData.code,"COMBAT", combatSkills);
				officerData.combatSkills  += combatSkills;
				// The second percentage scales only this training's phaser gain. For example
				// 20 + 10 x 80/100 gives 28.
				officerData.phaserPoints += (int) ((int.Parse(split[1]) / 100f) * combatSkillToDamage);
				officerData.health += combatSkillsToHealth;
				officerData.maxHealth += combatSkillsToHealth;
				SessionOfficerSavedData.Instance().UpdateOfficerData(officerData);
				SessionOfficerSavedData.Instance().setPlayerDataToPlayerStateMachine(psm);
				break;
			case ShipView.TrainingType.Diplomacy:
				ShowOfficerTrainingCompletePopUp(officerData.code,"DIPLOMACY", diplomacySkill);
				officerData.diplomacySkills = officerData.diplomacySkills + diplomacySkill;
				SessionOfficerSavedData.Instance().UpdateOfficerData(officerData);
				SessionOfficerSavedData.Instance().setPlayerDataToPlayerStateMachine(psm);
				break;
			case ShipView.TrainingType.Engineering:
				ShowOfficerTrainingCompletePopUp(officerData.code,"ENGINEERING", engineeringskill);
				officerData.engineeringSkills = officerData.engineeringSkills + engineeringskill;
				SessionOfficerSavedData.Instance().UpdateOfficerData(officerData);
				SessionOfficerSavedData.Instance().setPlayerDataToPlayerStateMachine(psm);
				break;
			case ShipView.TrainingType.Science:
				ShowOfficerTrainingCompletePopUp(officerData.code,"SCIENCE", sciSkill);
				officerData.scienceSkills = officerData.scienceSkills + sciSkill;
				SessionOfficerSavedData.Instance().UpdateOfficerData(officerData);
				SessionOfficerSavedData.Instance().setPlayerDataToPlayerStateMachine(psm);
				break;
			// Special training applies every gain but shows no completion popup.
			case ShipView.TrainingType.Special:
				officerData.combatSkills = officerData.combatSkills + combatSkills;
				officerData.diplomacySkills = officerData.diplomacySkills + diplomacySkill;
				officerData.engineeringSkills = officerData.engineeringSkills + engineeringskill;
				officerData.scienceSkills = officerData.scienceSkills + sciSkill;
				officerData.phaserPoints = officerData.phaserPoints + (int) ((int.Parse(split[1]) / 100f) * combatSkillToDamage);
				officerData.health += combatSkillsToHealth;
				officerData.maxHealth += combatSkillsToHealth;
				SessionOfficerSavedData.Instance().UpdateOfficerData(officerData);
				SessionOfficerSavedData.Instance().setPlayerDataToPlayerStateMachine(psm);
				break;
			default: break;

			}
		}


		/// <summary>
		/// Shows the officer training complete pop up.
		/// Once officer training is complete this method is called to show Officer details
		/// </summary>
		/// <param name="code">Code.</param>
		/// <param name="trainingType">Training type.</param>
		/// <param name="amount">Amount.</param>
		void ShowOfficerTrainingCompletePopUp(string code,string trainingType,int amount)
		{
			if (Hud.Instance().IsQuarkOpen() || Hud.Instance().IsLevelUpOpen())
			{
				// If another popup is open, showing this one is deferred until that popup closes,
				// by re-entering this method.
				Hud.Instance().StartCoroutine(Hud.Instance().ShowTrainingCompletePopUpOnOtherPopUpClose(ShowOfficerTrainingCompletePopUp,code,trainingType,amount));
			}
			else
			{

				PopUp.Instance().ShowTrainedOfficerPopUp(code,trainingType,amount);
				var _okButton = PopUp.Instance()._popupTraining.GetComponent<OfficerPopUp>().okButton;
				var _closeButton = PopUp.Instance()._popupTraining.GetComponent<OfficerPopUp>().closeButton;
				// Old listeners are removed because the popup object may be reused, and stacked
				// handlers would run more than once.
				_okButton.onClick.RemoveAllListeners();
				_okButton.onClick.AddListener(() =>{

					SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
					SoundManager.Instance().playSound(SoundManager.SOUND_ID.AM_STING_CONGRATULATION);
					if (TweenAnimationManager.Instance() != null)
					{
						TweenAnimationManager.Instance().PopUpOutgoing(PopUp.Instance()._popupTraining.transform.GetChild(1).transform, .15f, () =>
							{
								PopUp.Instance()._popupTraining.SetActive (false);
								PopUp.Instance().isOfficerTrainingPopUpShowing = false;
								Destroy(PopUp.Instance()._popupTraining);
								ShipView.Instance()._tileToZoom = null;
							});
					}

				});

				_closeButton.onClick.RemoveAllListeners();
				_closeButton.onClick.AddListener(() =>
					{
						SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
						if (TweenAnimationManager.Instance() != null)
						{
							TweenAnimationManager.Instance().PopUpOutgoing(PopUp.Instance()._popupTraining.transform.GetChild(1).transform, .15f, () =>
								{
									PopUp.Instance()._popupTraining.SetActive (false);
									PopUp.Instance().isOfficerTrainingPopUpShowing = false;
									Destroy(PopUp.Instance()._popupTraining);
									ShipView.Instance()._tileToZoom = null;
								});
						}
					});
				PopUp.Instance().negativeActionButton = _closeButton;
			}
		}

		/// <summary>
		/// Moves the player directly to room without animations
		/// </summary>
		/// <param name="instance">Instance.</param>
		/// <param name="crew">Crew.</param>
		public void MovePlayerDirectlyToRoom(RoomStateMachine instance, SVPlayerStateMachine crew)
		{
			crew.gameObject.transform.position = instance.gameObject.transform.position + Const.SV_PLAYER_OFFSET;
			crew.UpdateAssociatedRoom (instance.gameObject,false);

			if (crew._pathFinder != null)
			{
				crew._pathFinder.solvedPath.Clear();
			}
		}

		public void MovePlayerDirectlyToRoom(FriendRoomStateMachine instance, SVPlayerStateMachine crew)
		{
			crew.gameObject.transform.position = instance.gameObject.transform.position + Const.SV_PLAYER_OFFSET;
			crew.UpdateAssociatedRoom (instance.gameObject,true);

			if (crew._pathFinder != null)
			{
				crew._pathFinder.solvedPath.Clear();
			}
		}


		/// <summary>
		/// Moves the player directly to room.
		/// </summary>
		/// <returns>The player directly to room.</returns>
		/// <param name="instance">Instance.</param>
		/// <param name="code">Code.</param>
		/// <param name="work">If set to <c>true</c> work.</param>
		/// <param name="findPlayerByName">If set to <c>true</c> find player by name.</param>
		public SVPlayerStateMachine MovePlayerDirectlyToRoom(RoomStateMachine instance, string code,bool work = true ,  bool findPlayerByName = false)
		{
			var crew = findPlayerByName ? getPlayerByName(code) : getPlayer (code) ;
			if (crew != null)
			{
				crew.gameObject.transform.position = instance.gameObject.transform.position + Const.SV_PLAYER_OFFSET;
				crew._pathFinder.solvedPath.Clear();
				crew.UpdateAssociatedRoom ( instance.gameObject , false );
			}
			return crew;
		}

		/// <summary>
		/// Spawns the officer.
		/// This is called when Officer is Assigned to new room from Sick bay or other rooms 
		/// </summary>
		/// <param name="rsm">Rsm.</param>
		/// <param name="psm">Psm.</param>
		public void SpawnOfficer (RoomStateMachine rsm, SVPlayerStateMachine psm)
		{
			updateCharacter (psm, rsm, true);
		}

		/// <summary>
		/// Updates the character.
		/// Essentially this methode is called when a character (Officer/CRew) is assigned to a roomm for the first time which is spawned
		/// </summary>
		/// <param name="psm">Psm.</param>
		/// <param name="rsm">Rsm.</param>
		/// <param name="changeStateToWork">If set to <c>true</c> change state to work.</param>
		public void updateCharacter(SVPlayerStateMachine psm, RoomStateMachine rsm, bool changeStateToWork = true)
		{
			// The character is detached from its old room and parent room before it is placed, so
			// it is never listed in two rooms.
			var prsm = psm.associatedRoom.GetComponent <RoomStateMachine>();
			prsm.workingCrewCode = string.Empty;
			var playerparent=ShipView.Instance().getParentRoom(psm.associatedRoom).GetComponent <RoomStateMachine>();
			playerparent.assignedCharacters.Remove(psm);
			var destinationRoom=ShipView.Instance().getParentRoom(rsm.gameObject).GetComponent <RoomStateMachine>();
			// Sick bay places the officer itself and clears hotspots. Other rooms put the
			// character at the fixed offset from the room.
			if (destinationRoom.IsSickbayRoom() == false)
			{
				psm.transform.position = rsm.transform.position + Const.SV_PLAYER_OFFSET;
				psm._pathFinder.solvedPath.Clear();
				psm.UpdateAssociatedRoom (rsm.gameObject, false);
			}else{
				destinationRoom.PlaceSickOfficerInSickBay (psm);
				psm.hotspots = null;
				psm._pathFinder.solvedPath.Clear();
				psm.UpdateAssociatedRoom (rsm.gameObject, false);
			}

			rsm.workingCrewCode = psm.code;
			if (!destinationRoom.assignedCharacters.Contains (psm))
				destinationRoom.assignedCharacters.Add (psm);
			// Only crew have their availability flag changed here; officers keep theirs.
			if (psm._playerType == SVPlayerManager.PLAYER_TYPE .CREW)
				psm.UpdateAvailableStatus (false, false);
			psm.playAnimation (2);
			if (changeStateToWork) {
				// The work state is entered one second later through Invoke, after the spawn
				// animation, so the method name string must match.
				psm.Invoke ("ChangeStateWhileSpawning", 1f);
			} else {
				psm.ChangeState<SVPlayerStateIdle> ();
			}
		}

		
		public void updateCharacter(SVPlayerStateMachine psm, FriendRoomStateMachine rsm, bool changeStateToWork = true)
		{
			var prsm = psm.associatedRoom.GetComponent <FriendRoomStateMachine>();
			prsm.workingCrewCode = string.Empty;
			var playerparent=FriendShipView.Instance().getParentRoom(psm.associatedRoom).GetComponent <FriendRoomStateMachine>();
			playerparent.assignedCharacters.Remove(psm);
			var destinationRoom=FriendShipView .Instance().getParentRoom(rsm.gameObject).GetComponent <FriendRoomStateMachine>();
			if (destinationRoom.roomType != FriendShipView.RoomType.SickBayRoom)
			{
				psm.transform.position = rsm.transform.position + Const.SV_PLAYER_OFFSET;
				psm._pathFinder.solvedPath.Clear();
				psm.UpdateAssociatedRoom (rsm.gameObject, false);
			}else{
				// Unlike the ship version, sick bay placement is called on the target room rather
				// than on its parent.
				rsm.PlaceSickOfficerInSickBay (psm);
				psm.hotspots = null;
				psm._pathFinder.solvedPath.Clear();
				psm.UpdateAssociatedRoom (rsm.gameObject, false);
			}

			rsm.workingCrewCode = psm.code;
			if (!destinationRoom.assignedCharacters.Contains (psm))
				destinationRoom.assignedCharacters.Add (psm);
			if (psm._playerType == SVPlayerManager.PLAYER_TYPE .CREW)
				psm.UpdateAvailableStatus (false, false);
			psm.playAnimation (2);
			if (changeStateToWork) {
				psm.Invoke ("ChangeStateWhileSpawning", 1f);
			} else {
				psm.ChangeState<SVPlayerStateIdle> ();
			}
		}


		/// <summary>
		/// Spawns the crew.
		/// This is called when all rooms were built and crew needs to be spawned in Order
		/// </summary>
		/// <param name="rsm">Rsm.</param>
		public SVPlayerStateMachine SpawnCrew (RoomStateMachine rsm)
		{
			SVPlayerStateMachine psm = null;
			for (int i = 0; i < _crewList.Count; i++) {
				psm = _crewList [i].GetComponent<SVPlayerStateMachine> ();
				if(psm.IsFree()){
					updateCharacter(psm, rsm, true);
					break;
				}
				psm = null;
			}
			return psm;
		}

		/// <summary>
		/// Gets the random free crew.
		/// </summary>
		/// <returns>The random free crew.</returns>
		/// <param name="rsm">Rsm.</param> Used for loading assigned Crew to rooms.
		public SVPlayerStateMachine GetRandomFreeCrew (RoomStateMachine rsm)
		{
			SVPlayerStateMachine psm = null;
			for (int i = 0; i < _crewList.Count; i++) {
				psm = _crewList [i].GetComponent<SVPlayerStateMachine> ();
				if(psm.IsFree()){
					// Takes the first free crew, not a random one, despite the name. The rsm
					// parameter is not used.
					psm._freePool = false;
					Hud.Instance().UpdateFreeCrewCount(1);
					return psm;
				}
			}
			return null;

		}

		/// <summary>
		/// Spawns the Character for friend ship.
		/// </summary>
		/// <returns>The crew.</returns>
		/// <param name="frsm">Frsm.</param>
		public SVPlayerStateMachine SpawnCrew (FriendRoomStateMachine rsm)
		{
			SVPlayerStateMachine psm = null;
			for (int i = 0; i < _crewList.Count; i++) {
				psm = _crewList [i].GetComponent<SVPlayerStateMachine> ();
				if(psm.IsFree()){
					updateCharacter(psm, rsm, true);
					break;
				}
				psm = null;
			} 
			return psm;
		}

		/// <summary>
		/// Sets the player path. This is called when first time SpawnAll method is called in SVController to create Paths to Room Spawn points
		/// </summary>
		/// <param name="psm">Psm.</param>
		/// <param name="start">Start.</param>
		/// <param name="destinition">Destinition.</param>
		public void SetPlayerPath(SVPlayerStateMachine psm, GameObject start, GameObject destinition)
		{
			// Resetting gridCreated forces the node list to be rebuilt before targets are set.
			psm._pathFinder.gridCreated = false;
			psm._pathFinder.CreateNodesList ();

			if(start)
				psm._pathFinder.SetStartTarget (start);

			if(destinition)
				psm._pathFinder.SetEndTarget (destinition, false);

		}

		/// <summary>
		/// Creates the crew.
		/// Create Character Crew/Officer and assign it to the built room
		/// </summary>
		/// <returns>The crew.</returns>
		/// <param name="crewRoomParent">Crew room parent.</param>
		/// <param name="addToCrewList">If set to <c>true</c> add to crew list.</param>
		/// <param name="indexCrewCode">Index crew code.</param>
		/// <param name="isCrew">If set to <c>true</c> is crew.</param>
		public SVPlayerStateMachine CreateCrew(GameObject crewRoomParent , bool addToCrewList = true , string indexCrewCode = "", bool isCrew = true)
		{	
			var parentRoom = ShipView.Instance().getParentRoom(crewRoomParent);
			var rsm = parentRoom.GetComponent<RoomStateMachine>();
			if (charactersParent == null)
			{
				charactersParent = new GameObject("Characters");
			}
			GameObject charInstObj;
			if (isCrew) {
				if (string.IsNullOrEmpty(indexCrewCode))
				{
					var crewDataStructList = GameInfoController.Instance().GetCrewDataDict().Values.ToList();
					// Crew codes cycle through the crew data in dictionary order and wrap back to
					// 0 at the end.
					if (crewIndexes > (crewDataStructList.Count - 1)) {
						crewIndexes = 0;
					}
					indexCrewCode = crewDataStructList[crewIndexes].code;
				}
				// The index advances even when a code is passed in, which shifts later automatic
				// picks.
				crewIndexes++;
				crewNumber++;
			}

			charInstObj = STGameManager.Instance().createCharacter(indexCrewCode, isCrew);
			charInstObj.transform.SetParent (charactersParent.transform);

			var psm = charInstObj.GetComponent<SVPlayerStateMachine>();

			officerCounter++;
			if (isCrew)
			{
				psm._playerType = SVPlayerManager.PLAYER_TYPE.CREW;
				psm.health = 100;
			}
			else
			{
				psm._playerType = SVPlayerManager.PLAYER_TYPE.OFFICER;
			}

			psm.code = indexCrewCode;
			psm._crewRoomParent = crewRoomParent;
			if (!rsm.assignedCharacters.Contains (psm))
				rsm.assignedCharacters.Add (psm);
			charInstObj.transform.position = crewRoomParent.transform.position + Const.SV_PLAYER_OFFSET;
			psm.UpdateAssociatedRoom(crewRoomParent,false);
			for (int i = 0; i < charInstObj.transform.childCount; i++)
			{
				charInstObj.transform.GetChild(i).transform.localScale = Vector3.one / 2f;
			}

			if (isCrew)
			{
				_crewList.Add (charInstObj);
				charInstObj.name = "Crew_" + indexCrewCode + "_" + crewNumber;
				psm.UpdateAvailableStatus(true, false);
				Hud.Instance().UpdateCrewCountTotal(1);
			}
			else
			{
				// Officers then take their stats from saved session data keyed by this code.
				psm.code = indexCrewCode;//officer code

				SessionOfficerSavedData.Instance().setPlayerDataToPlayerStateMachine (psm);
			}

			return psm;

		}

		/// <summary>
		/// Creates the crew for friend ship.
		/// </summary>
		/// <returns>The crew for friend ship.</returns>
		/// <param name="frsm">Frsm.</param>
		/// <param name="addToCrewList">If set to <c>true</c> add to crew list.</param>
		/// <param name="indexCrewCode">Index crew code.</param>
		/// <param name="isCrew">If set to <c>true</c> is crew.</param>
		public SVPlayerStateMachine CreateCrewForFriendShip(GameObject crewRoomParent , bool addToCrewList = true , string indexCrewCode = "", bool isCrew = true)
		{
			var parentRoom = FriendShipView.Instance().getParentRoom(crewRoomParent);
			var rsm = parentRoom.GetComponent<FriendRoomStateMachine>();
			if (charactersParent == null)
			{
				charactersParent = new GameObject("Characters");
			}
			GameObject charInstObj;
			if (isCrew) {

				// Friend-ship crew always take the next cycled code, ignoring any indexCrewCode
				// passed in.
				var crewDataStructList = GameInfoController.Instance().GetCrewDataDict().Values.ToList();
				if (crewIndexes > (crewDataStructList.Count - 1))
				{
					crewIndexes = 0;
				}
				indexCrewCode = crewDataStructList[crewIndexes].code;
				crewIndexes++;
			}

			charInstObj = STGameManager.Instance().createCharacter(indexCrewCode, isCrew);
			charInstObj.name = "Crew_" + indexCrewCode ;
			charInstObj.transform.SetParent (charactersParent.transform);

			var psm = charInstObj.GetComponent<SVPlayerStateMachine>();

			officerCounter++;
			if (isCrew)
			{
				psm._playerType = SVPlayerManager.PLAYER_TYPE.CREW;
				psm.health = 100;
			}
			else
			{
				psm._playerType = SVPlayerManager.PLAYER_TYPE.OFFICER;
			}
			psm.UpdateAssociatedRoom(crewRoomParent,true);
			psm.code = indexCrewCode;
			psm._crewRoomParent = crewRoomParent;
			if (!rsm.assignedCharacters.Contains (psm))
				rsm.assignedCharacters.Add (psm);
			charInstObj.transform.position = crewRoomParent.transform.position + Const.SV_PLAYER_OFFSET;
			
			for (int i = 0; i < charInstObj.transform.childCount; i++)
			{
				charInstObj.transform.GetChild(i).transform.localScale = Vector3.one / 2f;
			}

			if (isCrew)
			{
				_crewList.Add (charInstObj);
				psm.UpdateAvailableStatus(true, false);
				Hud.Instance().UpdateCrewCountTotal(1);
			}
			else
			{
				psm.code = indexCrewCode;//officer code

				SessionOfficerSavedData.Instance().setPlayerDataToPlayerStateMachine (psm);
			}

			return psm;
		}


		/// <summary>
		/// Gets the player data which is used to initialize data for each character.
		/// </summary>
		/// <param name="psm">Psm.</param>
		/// <param name="officerData">Officer data.</param>
		public void getPlayerData(SVPlayerStateMachine psm, SessionOfficerData officerData)
		{
			// The code is looked up in the master dictionary before being overwritten, so psm.code
			// must already be a valid officer key or this throws.
			var officerMaster = GameInfoController.Instance().GetOfficerDataDict()[psm.code];
			psm.code = officerData.code;
			psm.categoryCode = officerData.categoryCode;
			psm.label = officerData.label;
			psm.labelShort = officerData.labelShort;
			psm.officerType = officerData.officerType;
			psm.health = officerData.health;
			psm.maxHealth = officerData.maxHealth;
			psm.combatSkills = officerData.combatSkills;
			psm.scienceSkills = officerData.scienceSkills;
			psm.diplomacySkills = officerData.diplomacySkills;
			psm.engineeringSkills = officerData.engineeringSkills;
			psm._freePool = officerData.isFree;
			psm.isInSickBay = officerData.isInSickBay;
			psm.isHealing = officerData.isHealing;
			psm.isUnderTraining = officerData.isUnderTraining;
			psm.parentRoomRowCol = officerData.parentRoomRowCol;
			psm.currentRoomRowCol = officerData.currentRoomRowCol;
			psm.finishHealTime = officerData.finishHealTime;
			psm.finishTrainTime = officerData.finishTrainTime;
			// The state is converted through its name, so the saved and runtime enums must share
			// member names.
			psm.playerState = (Const.CHARACTER_STATE) Enum.Parse (typeof(Const.CHARACTER_STATE), officerData.playerState.ToString());
			psm.actionPoints = officerMaster.actionPoints;
			psm._default = officerMaster.isdefault ;
			psm.range = officerMaster.sightRange;
			psm.race = officerMaster.race;
			psm.gender = officerMaster.gender;
			psm.designation = officerMaster.designation;
			psm.generation = officerMaster.generation;
			psm.unlockedLevel = officerMaster.unlockLevel;
			psm.uniformcolor = officerMaster.uniformColor;
			psm.phaserPoints = officerMaster.phaserPoints;
		}

		/// <summary>
		/// Spawns the crew inside room. This methode is called at initial load in SVController. 
		/// </summary>
		/// <returns>The crew inside room.</returns>
		public SVPlayerStateMachine SpawnCrewInsideRoom()
		{
			var freePool = new List<GameObject>();
			for (int i = 0; i < _crewList.Count; i++) {
				if(_crewList[i].GetComponent<SVPlayerStateMachine>().IsFree())
				{
					freePool.Add(_crewList[i]);
				}
			}

			// Random.Range with int arguments excludes the upper bound, so index lies in
			// 0..Count-1. With an empty free pool this is 0 and the indexing below throws.
			int index = UnityEngine.Random.Range(0, freePool.Count);
			return freePool [index].GetComponent<SVPlayerStateMachine>();
		}

		/// <summary>
		/// Sets the state of the player.
		/// </summary>
		/// <param name="psm">Psm.</param>
		/// <param name="playerState">Player state.</param>
		public void setPlayerState(SVPlayerStateMachine psm, Const.CHARACTER_STATE playerState)
		{
			
			switch (playerState) 
			{
			case Const.CHARACTER_STATE.WORK:
				if (!psm.IsCurrentState<SVPlayerStateWork>())
				{
					psm.ChangeState<SVPlayerStateWork> ();
				}
				break;
			case Const.CHARACTER_STATE.TRAINING:
				if (!psm.IsCurrentState<SVPlayerStateTraining>())
				{
					psm.ChangeState<SVPlayerStateTraining> ();
				}
				break;
			case Const.CHARACTER_STATE.IDLE:
				// Patrolling officers beam in, but wait idle until the ship view tutorial is done.
				if (psm._playerType == SVPlayerManager.PLAYER_TYPE .OFFICER && CheckIfPatrollingallowed(psm))
				{
					if (!MainDriver.Instance().IsShipViewTutorialCompleted())
					{
						psm.isWaitingTillTutorialComplete = true;
						if (!psm.IsCurrentState<SVPlayerStateIdle>())
						{
							psm.ChangeState<SVPlayerStateIdle> ();
						}
					}
					else if (!psm.IsCurrentState<SVPlayerStateBeamIn>())
					{
						psm.ChangeState<SVPlayerStateBeamIn> ();
					}
				}
				else if (!psm.IsCurrentState<SVPlayerStateIdle>())
				{
					psm.ChangeState<SVPlayerStateIdle> ();
				}
				break;
			default:
				if (psm._playerType == SVPlayerManager.PLAYER_TYPE .OFFICER && CheckIfPatrollingallowed(psm))
				{
					if (!MainDriver.Instance().IsShipViewTutorialCompleted())
					{
						psm.isWaitingTillTutorialComplete = true;
						if (!psm.IsCurrentState<SVPlayerStateIdle>())
						{
							psm.ChangeState<SVPlayerStateIdle> ();
						}
					}
					else if (!psm.IsCurrentState<SVPlayerStateBeamIn>())
					{
						psm.ChangeState<SVPlayerStateBeamIn> ();
					}
				}
				else if (!psm.IsCurrentState<SVPlayerStateIdle>())
				{
					psm.ChangeState<SVPlayerStateIdle> ();	
				}
				break;
			}
		}


		/// <summary>
		/// Creates the player ghost which plays the animation when dragged to a room from OfficerDetailScreen
		/// </summary>
		/// <param name="code">Code.</param>
		/// <param name="isCrew">If set to <c>true</c> is crew.</param>
		/// <param name="isGhost">If set to <c>true</c> is ghost.</param>
		public  GameObject CreatePlayerGhost(string code, bool isCrew, bool isGhost=true)
		{
			// The code, isCrew and isGhost parameters are not used; the same drag animation is
			// always spawned at the pointer.
			var instance = Instantiate(Resources.Load("Prefabs/ShipView/DragAnimation"), Camera.main.ScreenToWorldPoint(Input.mousePosition),
				Quaternion.identity) as GameObject;
			return instance;
		}

		/// <summary>
		///Destroys the crew. When Crew is destroyed or decreased this is called in ApiManager base Methode. 
		/// </summary>
		/// <param name="crewRoomParent">Crew room parent.</param>
		public void DestroyCrew(GameObject crewRoomParent)
		{

			for (int i = 0; i < _crewList.Count; i++)
			{
				if (crewRoomParent == _crewList[i])
				{
					Hud.Instance().UpdateCrewCountTotal(-1);
					// Removing at index i while the loop keeps counting up skips the element that
					// slides into slot i; only one entry is expected to match.
					_crewList.Remove(_crewList[i]);
					Destroy(crewRoomParent);
				}
			}
		}

		/// <summary>
		/// Deactivates all.
		/// </summary>
		public void DeactivateAll()
		{
			if (_crewList != null)
			{
				foreach (var crew in _crewList)
				{
					var psm = crew.GetComponent<SVPlayerStateMachine>();	
					psm._isActive = false;
				}
			}
		}

		/// <summary>
		/// Gets the player GO By index.
		/// </summary>
		/// <returns>The player GO by index.</returns>
		/// <param name="index">Index.</param>
		public GameObject GetPlayerGOByIndex (int index)
		{
			// This indexes only the crew list, so officers are not reachable this way.
			return _crewList [index].gameObject;
		}

		/// <summary>
		/// Pops up create methode used for testing .Not used in real life
		/// </summary>
		public void popUpCreate()
		{
			PopUp.Instance().CreatePopUp(2,"SEND_SICKBAY","Health: ","Yes", "No",string.Empty,null);
			var _popupobject = PopUp.Instance()._popupObject;
			var confirmbutton = _popupobject.transform.Find("Panel/Button1").GetComponent<Button>();
			var cancelbutton = _popupobject.transform.Find("Panel/Button2").GetComponent<Button>();
			cancelbutton.onClick.AddListener(delegate() 
				{
					SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE);
					destroyP();
				});
			confirmbutton.onClick.AddListener(delegate() 
				{
					SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
					destroyP();
				});
			PopUp.Instance().negativeActionButton = cancelbutton;
		}

		/// <summary>
		/// Destroyp the popup. 
		/// USed for testing purpose
		/// </summary>
		public void destroyP()
		{
			PopUp.Instance().Destroy(0, null);
		}
}
