/*
 * Spawns a character for each purchased officer that no fleet ship holds, places it in a ship
 * room, and from time to time moves one roaming officer to another room. initOfficers runs the
 * spawn loop and sets isInitialized last. setOfficerToShip builds each character, registers it
 * with the room and SVPlayerManager, and starts a coroutine that waits for isInitialized before
 * sending sick or healing officers to sick bay. Update polls the Timer and, when it completes, may
 * move a random roaming officer to the next static room in Ship's list. resetOfficersInShip clears
 * the counters so initOfficers can run again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OfficerInShipManager : MonoBehaviour {

	/// <summary>
	/// Replaced each time it is restarted. Update polls isTimerCompleted.
	/// </summary>
	Timer timer ;
	/// <summary>
	/// Holds only officers from the seventh spawned onward.
	/// </summary>
	public List<SVPlayerStateMachine> shipOfficerRoaming;
	/// <summary>
	/// Maps officer code to room type as an int for the first six officers. resetOfficersInShip
	/// leaves it as is, and the Contains check prevents a duplicate-key Add on a later run.
	/// </summary>
	public Hashtable officerAssignedToStaticRoom = new Hashtable();
	public List<RoomStateMachine> roomsAvailableForRoaming;
	public bool isInitialized = false;
	/// <summary>
	/// Index into Ship.Instance()._staticRoomParentList, which wraps back to 0 after the last
	/// entry.
	/// </summary>
	int NextRoomCounter = 0;
	/// <summary>
	/// Counts officers actually spawned. A missing room makes setOfficerToShip return before the
	/// increment.
	/// </summary>
	int officerCount = 0;
	/// <summary>
	/// Shared between calls and holds the last room used.
	/// </summary>
	GameObject staticRoomObj = null;
	private void Start()
	{
		
	}

	public void setHotSpots()
	{
	}

	public void resetOfficersInShip()
	{
		if(shipOfficerRoaming != null)
		{
			shipOfficerRoaming.Clear();
			shipOfficerRoaming= null;
		}
		isInitialized = false;
		NextRoomCounter = 0;
		officerCount = 0;
		staticRoomObj = null;

	}
	public void initOfficers(bool isFirstTime = true)
	{
		if(!isFirstTime)
		{
			// With false, nothing is spawned or reset.
			return;
		}
		
		shipOfficerRoaming = new List<SVPlayerStateMachine>();
		timer = new Timer(30,11,0,0);
		
		SVPlayerManager.Instance().SetNumberOfOfficerToPatrolling();

		SessionOfficerSavedData sosd = SessionOfficerSavedData.Instance();

		Dictionary<string,OfficerDataStruct> odsDict = GameInfoController.Instance().GetOfficerDataDict();
		foreach (string tempCode in odsDict.Keys) {
			OfficerDataStruct tempOds = odsDict[tempCode];
			if (!sosd.IsPurchased (tempCode)) {
				continue;
			}
			ShipView.RoomType  type = ShipView.RoomType.BridgeRoom;
				// The profile officer goes to the bridge. So does a default officer, but only
				// while no officer has been spawned yet.
				if(Hud.Instance()._playerProfileImgCode == tempCode || (tempOds.isdefault && officerCount < 1))
				{
					//This is profile officer rendered in bridge.
					type = ShipView.RoomType.BridgeRoom;
				
				}
				else
				{
					// The integer Random.Range excludes its maximum, so the cast receives 19, 20
					// or 21.
					int randomNum = UnityEngine.Random.Range(19,22);//This will be between 19-21
					type = (ShipView.RoomType)randomNum;
				}
				
				if(!SessionCommon.Instance().AnyFleetShipContainsThisOfficer(tempCode)) //Men in use of others fleet shps are not to be displayed
					setOfficerToShip (tempCode, type);
		}

		isInitialized = true;

	}


	public void setOfficerToShip(string officerCode, ShipView.RoomType roomType)
	{

		staticRoomObj = ShipView.Instance().GetStaticRoomWithType(roomType);
		
		// Returning here creates no character and leaves officerCount unchanged.
		if (staticRoomObj == null) 
		{
			return; //No static room, no officers
		}
		
		SessionOfficerData ds2 = SessionOfficerSavedData.Instance().getOfficerData(officerCode);
		
		GameObject tempSilohate = STGameManager.Instance().createCharacter(officerCode, false, false);
		tempSilohate.name = "officer_" + officerCode;
		tempSilohate.transform.parent = SVPlayerManager.Instance().charactersParent.transform;
		
		SVPlayerStateMachine tempSSMa = tempSilohate.GetComponent<SVPlayerStateMachine>();
		
		tempSSMa.code = officerCode;
		
		SessionOfficerSavedData.Instance().setPlayerDataToPlayerStateMachine(tempSSMa);
		
		tempSSMa._playerType = SVPlayerManager.PLAYER_TYPE.OFFICER;
		// assign the officer to this Room
		tempSSMa.UpdateAssociatedRoom(staticRoomObj.GetComponent<RoomStateMachine>().gameObject);
		tempSSMa._crewRoomParent = staticRoomObj;
		
		// assignedCharacters is created on first use and kept free of duplicates.
		if(staticRoomObj.GetComponent<RoomStateMachine>().assignedCharacters == null)
		{
			staticRoomObj.GetComponent<RoomStateMachine>().assignedCharacters = new List<SVPlayerStateMachine>();
			staticRoomObj.GetComponent<RoomStateMachine>().assignedCharacters.Add(tempSSMa);
		}
		else if(!staticRoomObj.GetComponent<RoomStateMachine>().assignedCharacters.Contains(tempSSMa))
		{
			staticRoomObj.GetComponent<RoomStateMachine>().assignedCharacters.Add(tempSSMa);
		}
		
		if(staticRoomObj.GetComponent<RoomStateMachine>().officersList == null)
		{
			staticRoomObj.GetComponent<RoomStateMachine>().officersList = new List<SVPlayerStateMachine>();
			staticRoomObj.GetComponent<RoomStateMachine>().officersList.Add(tempSSMa);
		}
		else
		{
			staticRoomObj.GetComponent<RoomStateMachine>().officersList.Add(tempSSMa);
		}

		// With officerCount 0 to 5 (the first six officers), the room is recorded in
		// officerAssignedToStaticRoom. From the seventh officer on, the timer restarts with
		// (5,50,0,0) and the officer joins the roaming list.
		if(officerCount > 5)
		{
			if(timer!= null)
			{
				timer.Destroy();
				timer = null;
			}
			timer = new Timer(5,50,0,0);
			shipOfficerRoaming.Add(tempSSMa);
		}
		else
		{
			if(! officerAssignedToStaticRoom.Contains(officerCode))
			{	officerAssignedToStaticRoom.Add (officerCode,(int)staticRoomObj.GetComponent<RoomStateMachine>().roomType);
			}
		}

		if(ds2.isInSickBay || ds2.isHealing)
		{
			// The sick bay room must exist and already have an assignedCharacters list, since
			// neither is checked here. Reassigning the field also makes the position below use the
			// sick bay.
			staticRoomObj = ShipView.Instance().GetStaticRoomWithType(ShipView.RoomType.SickBayRoom);
			tempSSMa.UpdateAssociatedRoom(staticRoomObj);
			if(!staticRoomObj.GetComponent<RoomStateMachine>().assignedCharacters.Contains(tempSSMa))
			{
				staticRoomObj.GetComponent<RoomStateMachine>().assignedCharacters.Add(tempSSMa);
			}
		}

		tempSilohate.transform.position = staticRoomObj.transform.position + Const.SV_PLAYER_OFFSET;
		
		for (int i=0; i<tempSilohate.transform.childCount; i++)
		{
			// Halves the local scale of each direct child, not of the root.
			tempSilohate.transform.GetChild(i).transform.localScale = Vector3.one/2.0f;
		}
		
		SVPlayerManager.Instance().SetNumberOfOfficerToPatrolling();
		// An officer that AddOfficerToAssignList rejects goes to the unassigned list instead.
		if(!SVPlayerManager.Instance().AddOfficerToAssignList(tempSSMa))
		{
			SVPlayerManager.Instance().AddUnassignOfficerList(tempSSMa);    
		}

		StartCoroutine (CheckIfAnyOfficerWasAlreadyInSickbay (tempSSMa,ds2.finishHealTime));
		officerCount ++;

		return;
	}

	IEnumerator CheckIfAnyOfficerWasAlreadyInSickbay(SVPlayerStateMachine psm,int finishHealTime)
	{
		// Yields one frame at a time until initOfficers has finished its loop.
		while(!isInitialized)
		{
			yield return null;
		}
		//If any officers were already in SickBay OR Is in Heal Process then reassign them 
		if(psm.isInSickBay || psm.isHealing)
		{
			// Copies the saved heal end time, re-registers the officer with the sick bay room
			// (passing true), labels its job and marks it unavailable.
			psm.finishHealTime = finishHealTime;
			GameObject sickBayRoom = ShipView.Instance().GetStaticRoomWithType(ShipView.RoomType.SickBayRoom);
			RoomStateMachine rsm  = sickBayRoom.GetComponent<RoomStateMachine>();
			SVPlayerManager.Instance().updateCharacter(psm,rsm,true);
			psm.jobAssigned = rsm.label;
			psm.UpdateAvailableStatus(false,false);
		}
	}
	
	public void assigneOfficerToStaticRoom(ShipView.RoomType type, SVPlayerStateMachine playerSelectedToroam)
	{
		// The room of this type must exist, because a null room would throw on GetComponent.
		GameObject staticRoomObj = ShipView.Instance().GetStaticRoomWithType(type);
		RoomStateMachine rsm  = staticRoomObj.GetComponent<RoomStateMachine>();
		SVPlayerManager.Instance().updateCharacter(playerSelectedToroam,rsm,false);
	}
	public ShipView.RoomType getRandomStaticRoom(bool includeSickBay)
	{
		// The result is 0 to 9. 0 gives ConferenceRoom, 1–2 ShuttleBay, 3–4 EngineeringRoom, 5–6
		// TransporterRoom and 7–8 BridgeRoom. 9 gives SickBayRoom, or EngineeringRoom when
		// includeSickBay is false, which lifts EngineeringRoom to a 30% chance.
		int random = UnityEngine.Random.Range(0,10);

		if(random == 0)	//10% probablity
		{
			return ShipView.RoomType.ConferenceRoom;
		}
		if( random > 0 && random <=2 )
		{
			return ShipView.RoomType.ShuttleBay;
		}
		if( random > 2 && random <=4 )
		{
			return ShipView.RoomType.EngineeringRoom;
		}
		if( random > 4 && random <=6 )
		{
			return ShipView.RoomType.TransporterRoom;
		}
		if( random > 6 && random <=8 )
		{
			return ShipView.RoomType.BridgeRoom;
		}
		if( random > 8 && random <=10 )
		{
			if(includeSickBay)
				return ShipView.RoomType.SickBayRoom;
			else
				return ShipView.RoomType.EngineeringRoom;
		}
		return ShipView.RoomType.ShuttleBay;
	}

	// Update is called once per frame
	void Update () {
		// Nothing happens until initialization has finished and the current timer has completed.
		if(isInitialized)
		if(timer != null && timer.isTimerCompleted)
		{
			timer.Destroy();
			timer = null;
			if(shipOfficerRoaming.Count>0)
			{
				// The integer Random.Range excludes Count, so any index can be picked.
				SVPlayerStateMachine random = shipOfficerRoaming[UnityEngine.Random.Range(0, shipOfficerRoaming.Count)];
				
				SessionOfficerData ds2 = SessionOfficerSavedData.Instance().getOfficerData(random.code);
				// This passes only when health is not 0 and the officer is neither in sick bay nor
				// healing.
				if(ds2.health != 0 && !ds2.isInSickBay && !ds2.isHealing)
				{
					RoomStateMachine crRoomToBeAssigned = random.associatedRoom.GetComponent<RoomStateMachine>();
					GameObject toGoObj = Ship.Instance()._staticRoomParentList[NextRoomCounter];
					RoomStateMachine toRsm = toGoObj.GetComponent<RoomStateMachine>();
					// The move happens only when the two rooms have different multi-room parents
					// and share a row. If it fails, NextRoomCounter stays put, so the same target
					// is tried next time.
					if(crRoomToBeAssigned.getMultiRoomParentRowCol() != toRsm.getMultiRoomParentRowCol() && crRoomToBeAssigned._row == toRsm._row)
					{
						SVPlayerManager.Instance ().reAssignOfficer (random,random.associatedRoom.GetComponent<RoomStateMachine>(),toGoObj );
						random.UpdateAssociatedRoom(toGoObj);
						// With 4 rooms in the list, an index of 3 wraps to 0.
						if(NextRoomCounter < Ship.Instance()._staticRoomParentList.Count-1)
						{
							NextRoomCounter++;
						}
						else
						{
							NextRoomCounter = 0;
						}
					}
				}
				
			}
			// Restarts with (20,33,0,0) whether or not an officer moved.
			timer = new Timer(20,33,0,0);
		}
	}

	
}
