using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Friend-ship twin of OfficerInShipManager: places the visited friend's officers (read from the
/// friend's session, which the save stores load while in the friend ship view) into the static
/// rooms of FriendShip, the profile officer on the bridge and the others at random among bridge,
/// transporter room and engineering. Officers in a fleet ship stay out; sick officers go to the
/// sick bay.
/// </summary>
public class OfficerInFriendShipManager : MonoBehaviour {

	public List<SVPlayerStateMachine> shipOfficerRoaming;
	public Hashtable officerAssignedToStaticRoom = new Hashtable();
	public bool isInitialized = false;
	int officerCount = 0;
	GameObject staticRoomObj = null;

	public void resetOfficersInShip()
	{
		if(shipOfficerRoaming != null)
		{
			shipOfficerRoaming.Clear();
			shipOfficerRoaming = null;
		}
		isInitialized = false;
		officerCount = 0;
		staticRoomObj = null;
	}

	public void initOfficers(bool isFirstTime = true)
	{
		if(!isFirstTime)
		{
			return;
		}

		shipOfficerRoaming = new List<SVPlayerStateMachine>();

		SessionOfficerSavedData sosd = SessionOfficerSavedData.Instance();

		Dictionary<string,OfficerDataStruct> odsDict = GameInfoController.Instance().GetOfficerDataDict();
		foreach (string tempCode in odsDict.Keys) {
			OfficerDataStruct tempOds = odsDict[tempCode];
			if (!sosd.IsPurchased (tempCode)) {
				continue;
			}
			FriendShipView.RoomType type = FriendShipView.RoomType.BridgeRoom;
			if(Hud.Instance()._playerProfileImgCode == tempCode || (tempOds.isdefault && officerCount < 1))
			{
				type = FriendShipView.RoomType.BridgeRoom;
			}
			else
			{
				// 19-21: bridge, transporter room, engineering (same values as ShipView.RoomType).
				type = (FriendShipView.RoomType)UnityEngine.Random.Range(19,22);
			}

			if(!SessionCommon.Instance().AnyFleetShipContainsThisOfficer(tempCode))
				setOfficerToShip (tempCode, type);
		}

		isInitialized = true;
	}

	public void setOfficerToShip(string officerCode, FriendShipView.RoomType roomType)
	{
		staticRoomObj = FriendShipView.Instance().GetStaticRoomWithType(roomType);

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

		FriendRoomStateMachine rsm = staticRoomObj.GetComponent<FriendRoomStateMachine>();
		tempSSMa.UpdateAssociatedRoom(staticRoomObj, true);
		tempSSMa._crewRoomParent = staticRoomObj;

		if(rsm.assignedCharacters == null)
		{
			rsm.assignedCharacters = new List<SVPlayerStateMachine>();
		}
		if(!rsm.assignedCharacters.Contains(tempSSMa))
		{
			rsm.assignedCharacters.Add(tempSSMa);
		}
		if(rsm.officersList == null)
		{
			rsm.officersList = new List<SVPlayerStateMachine>();
		}
		rsm.officersList.Add(tempSSMa);

		// As in the own ship, the first six officers keep their room and the rest roam.
		if(officerCount > 5)
		{
			shipOfficerRoaming.Add(tempSSMa);
		}
		else if(!officerAssignedToStaticRoom.Contains(officerCode))
		{
			officerAssignedToStaticRoom.Add(officerCode, (int)rsm.roomType);
		}

		if(ds2 != null && (ds2.isInSickBay || ds2.isHealing))
		{
			GameObject sickBay = FriendShipView.Instance().GetStaticRoomWithType(FriendShipView.RoomType.SickBayRoom);
			if(sickBay != null)
			{
				staticRoomObj = sickBay;
				tempSSMa.UpdateAssociatedRoom(staticRoomObj, true);
				FriendRoomStateMachine sickRsm = staticRoomObj.GetComponent<FriendRoomStateMachine>();
				if(sickRsm.assignedCharacters == null)
				{
					sickRsm.assignedCharacters = new List<SVPlayerStateMachine>();
				}
				if(!sickRsm.assignedCharacters.Contains(tempSSMa))
				{
					sickRsm.assignedCharacters.Add(tempSSMa);
				}
			}
		}

		tempSilohate.transform.position = staticRoomObj.transform.position + Const.SV_PLAYER_OFFSET;

		for (int i=0; i<tempSilohate.transform.childCount; i++)
		{
			tempSilohate.transform.GetChild(i).transform.localScale = Vector3.one/2.0f;
		}

		officerCount ++;
	}
}
