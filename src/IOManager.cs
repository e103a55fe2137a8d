using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Interactable objects of the away mission (alien devices oc7, blockages oc8, alien transponders
/// oc10, cloaked strangers oc18, dilithium outcrops oc21). A plain class like PlayerManager:
/// AMManager.InIt calls Start once the map is loaded, which places one object per map entity of
/// those categories and hands it to its manager. The object in play and the one the camera
/// highlights are kept here.
/// </summary>
public class IOManager
{
	private static IOManager _instance;

	// The interactable the current officer is working on. Its name starts with the category code
	// followed by '#', which PlayerStateInteracting splits to pick the action.
	public GameObject currentIntractable;

	// The interactable revealed by the last interaction, which the camera moves to.
	public GameObject interactibleObjToHighLight;

	public static IOManager Instance()
	{
		if (_instance == null)
		{
			_instance = new IOManager();
		}
		return _instance;
	}

	/// <summary>
	/// Clears the managers of the previous mission and builds every interactable of the current
	/// map from the "Entities" layer. The prefab of an entity is "IO_" + its code, its data the
	/// interactible record of that code.
	/// </summary>
	public void Start()
	{
		currentIntractable = null;
		interactibleObjToHighLight = null;

		// Saved interactable states belong to the map they were saved on (AMStateQuit); they are
		// matched by ID, so another map's are dropped.
		SessionAwayMissionData sessionData = SessionAwayMissionData.getSessionAwayMissionData();
		if (sessionData.awayMissionCode != AMManager.Instance().mapCode)
		{
			sessionData.resetDilOutData();
			sessionData.resetAlienDeviceData();
			sessionData.resetAlienTransponderData();
			sessionData.resetBlockageData();
			sessionData.resetCollectibleData();
			sessionData.awayMissionCode = AMManager.Instance().mapCode;
		}

		AlienDeviceManager.Instance().Reset();
		AlienTransponderManager.Instance().Reset();
		BlockageManager.Instance().Reset();
		CloakedManager.Instance().Reset();
		DilithiumOutcropManager.Instance().Reset();

		// Cloaked officers already collected on this map are not placed again.
		List<SessionCloakedOfficerData> collectedOfficers = SessionAwayMissionData.getSessionAwayMissionData().GetCloakedOfficersData();

		Transform listOfEntities = AMManager.Instance().currentAMMapObject.transform.GetChild(0).Find("Entities");
		for (int i = 0; i < listOfEntities.childCount; i++)
		{
			EntityInfo info = listOfEntities.GetChild(i).GetComponent<EntityInfo>();
			if (info == null)
				continue;

			string category = info._entityCategoryCode;
			if (category != "oc7" && category != "oc8" && category != "oc10" && category != "oc18" && category != "oc21")
				continue;

			InteractibleData data = GameInfoController.Instance().GetInteractibleDataDict()[info._entityCode];
			GameObject tile = AMManager.Instance().getNode(info._row, info._col).gameObject;

			if (category == "oc18" && IsCollected(collectedOfficers, tile.name))
				continue;

			GameObject io = (GameObject)Object.Instantiate(ResourceDatabase.Instance().GetPrefab("IO_" + info._entityCode));
			io.name = category + "#" + info._entityCode + "#" + i;
			io.transform.SetParent(listOfEntities.parent, true);
			io.transform.position = tile.transform.position + Const.AM_ENEMY_OFFSET;
			// The object stands on its tile until it is cleared (a blockage, outcrop or cloak freed
			// by its interaction makes the tile walkable again).
			tile.tag = Const.NONWALKABLE;

			switch (category)
			{
			case "oc7":
				SetUpAlienDevice(io.GetComponent<AlienDeviceStateMachine>(), data, tile, info);
				break;
			case "oc8":
				SetUpBlockage(io.GetComponent<BlockageStateMachine>(), data, tile);
				break;
			case "oc10":
				SetUpTransponder(io.GetComponent<AlienTransponderStateMachine>(), data, tile, info);
				break;
			case "oc18":
				SetUpCloaked(io.GetComponent<CloakedStateMachine>(), data, tile, info);
				break;
			case "oc21":
				SetUpDilithiumOutcrop(io.GetComponent<DilithiumOutcropStateMachine>(), data, tile);
				break;
			}
		}
	}

	private bool IsCollected(List<SessionCloakedOfficerData> collectedOfficers, string tileName)
	{
		for (int i = 0; i < collectedOfficers.Count; i++)
		{
			if (collectedOfficers[i].collected && collectedOfficers[i].currentTileName == tileName)
				return true;
		}
		return false;
	}

	// The entity's group data holds the order number of an alien device or transponder.
	private int ReadOrder(EntityInfo info)
	{
		int order = 0;
		int.TryParse(info._entityGroupData, out order);
		return order;
	}

	private void SetUpAlienDevice(AlienDeviceStateMachine adsm, InteractibleData data, GameObject tile, EntityInfo info)
	{
		adsm.code = data.code;
		adsm.label = data.label;
		adsm.description = data.description;
		adsm.categoryCode = data.categoryCode;
		adsm.action1 = (ActionType)data.action1;
		adsm.action2 = (ActionType)data.action2;
		adsm.action1SkillPoints = data.action1SkillPoints;
		adsm.action2SkillPoints = data.action2SkillPoints;
		adsm.action1Description = data.action1Description;
		adsm.action2Description = data.action2Description;
		adsm.action1Points = data.action1Points;
		adsm.action2Points = data.action2Points;
		adsm.currentTile = tile;
		adsm.alienDeviceOrder = ReadOrder(info);
		AlienDeviceManager.Instance().Init(adsm);
	}

	private void SetUpBlockage(BlockageStateMachine bsm, InteractibleData data, GameObject tile)
	{
		bsm.code = data.code;
		bsm.label = data.label;
		bsm.description = data.description;
		bsm.categoryCode = data.categoryCode;
		bsm.action1 = (ActionType)data.action1;
		bsm.action2 = (ActionType)data.action2;
		bsm.action1SkillPoints = data.action1SkillPoints;
		bsm.action2SkillPoints = data.action2SkillPoints;
		bsm.action1Description = data.action1Description;
		bsm.action2Description = data.action2Description;
		bsm.action1Points = data.action1Points;
		bsm.action2Points = data.action2Points;
		bsm.phaserPoints = data.phaserPoints;
		bsm.currentTile = tile;
		BlockageManager.Instance().Add(bsm);
	}

	private void SetUpTransponder(AlienTransponderStateMachine atsm, InteractibleData data, GameObject tile, EntityInfo info)
	{
		atsm.code = data.code;
		atsm.label = data.label;
		atsm.description = data.description;
		atsm.categoryCode = data.categoryCode;
		atsm.action1 = (ActionType)data.action1;
		atsm.action2 = (ActionType)data.action2;
		atsm.action1SkillPoints = data.action1SkillPoints;
		atsm.action2SkillPoints = data.action2SkillPoints;
		atsm.action1Description = data.action1Description;
		atsm.action2Description = data.action2Description;
		atsm.action1Points = data.action1Points;
		atsm.action2Points = data.action2Points;
		atsm.currentTile = tile;
		atsm.alienTransponderOrder = ReadOrder(info);
		AlienTransponderManager.Instance().Add(atsm);
	}

	private void SetUpCloaked(CloakedStateMachine csm, InteractibleData data, GameObject tile, EntityInfo info)
	{
		csm.code = data.code;
		csm.label = data.label;
		csm.description = data.description;
		csm.categoryCode = data.categoryCode;
		csm.action1 = (ActionType)data.action1;
		csm.action1SkillPoints = data.action1SkillPoints;
		csm.action1Description = data.action1Description;
		csm.action1Points = data.action1Points;
		csm.currentTile = tile;
		// The group data names the officer hidden behind the cloak.
		CloakedManager.Instance().Add(csm, info._entityGroupData);
	}

	private void SetUpDilithiumOutcrop(DilithiumOutcropStateMachine dosm, InteractibleData data, GameObject tile)
	{
		dosm.code = data.code;
		dosm.label = data.label;
		dosm.description = data.description;
		dosm.categoryCode = data.categoryCode;
		dosm.action1 = (ActionType)data.action1;
		dosm.action2 = (ActionType)data.action2;
		dosm.action1SkillPoints = data.action1SkillPoints;
		dosm.action2SkillPoints = data.action2SkillPoints;
		dosm.action1Description = data.action1Description;
		dosm.action2Description = data.action2Description;
		dosm.action1Points = data.action1Points;
		dosm.action2Points = data.action2Points;
		dosm.currentTile = tile;
		DilithiumOutcropManager.Instance().Add(dosm);
	}

	/// <summary>
	/// Skill roll of an officer on a transponder: 1 on success, 0 on failure. action is an
	/// ActionType value; the slot (action1 before action2) that holds it gives the difficulty, and
	/// the officer's skill of that kind is rolled against it as in AMManager.calculateResult. A
	/// transponder holding neither gives 0.
	/// </summary>
	public int calculateResult(AlienTransponderStateMachine atsm, PlayerStateMachine psm, int action)
	{
		ActionType actionType = (ActionType)action;
		int skillPoints;
		if (atsm.action1 == actionType)
		{
			skillPoints = atsm.action1SkillPoints;
		}
		else if (atsm.action2 == actionType)
		{
			skillPoints = atsm.action2SkillPoints;
		}
		else
		{
			return 0;
		}

		int playerSkills = 0;
		switch (actionType)
		{
		case ActionType.Science:
			playerSkills = psm.scienceSkills;
			break;
		case ActionType.Engineering:
			playerSkills = psm.engineeringSkills;
			break;
		case ActionType.Diplomacy:
			playerSkills = psm.diplomacySkills;
			break;
		case ActionType.Combat:
			playerSkills = psm.combatSkills;
			break;
		}
		return AMManager.Instance().checkRandom(AMManager.Instance().skillCheck(playerSkills, skillPoints));
	}
}
