using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The floor hazards of the away mission (map entities of category oc29, the code naming the
/// hazard record and its prefab). AMManager.InIt calls Start once the map is loaded. The hazards
/// share a few flags kept here: isAttackStarted pauses their cycle while an attack close-up runs,
/// damageAnimFlow lets one damage animation play at a time, and lastDirection is the direction an
/// officer stepping on a hazard is pushed back in (the opposite of the move the HUD made).
/// </summary>
public class FloorHazardManager
{
	private static FloorHazardManager _instance;

	public bool isAttackStarted;
	public float damageAnimFlow;
	public Const.DIRECTIONS lastDirection = Const.DIRECTIONS.CENTER;
	// Extra seconds a hazard waits after an attack ended before it turns to damage.
	public int pauseTime = 2;

	public List<FloorHazardStateMachine> floorHazardList = new List<FloorHazardStateMachine>();

	public static FloorHazardManager Instance()
	{
		if (_instance == null)
		{
			_instance = new FloorHazardManager();
		}
		return _instance;
	}

	public void Start()
	{
		isAttackStarted = false;
		damageAnimFlow = 0f;
		lastDirection = Const.DIRECTIONS.CENTER;
		floorHazardList = new List<FloorHazardStateMachine>();

		List<FloorHazardData> hazardData = GameInfoController.Instance().GetFloorHazardDataList();

		Transform listOfEntities = AMManager.Instance().currentAMMapObject.transform.GetChild(0).Find("Entities");
		for (int i = 0; i < listOfEntities.childCount; i++)
		{
			EntityInfo info = listOfEntities.GetChild(i).GetComponent<EntityInfo>();
			if (info == null || info._entityCategoryCode != "oc29")
				continue;

			FloorHazardData data = hazardData.Find(d => d.subCategoryCode == info._entityCode);
			GameObject tile = AMManager.Instance().getNode(info._row, info._col).gameObject;

			GameObject hazard = (GameObject)Object.Instantiate(ResourceDatabase.Instance().GetPrefab(info._entityCode));
			hazard.name = info._entityCategoryCode + "#" + info._entityCode + "#" + floorHazardList.Count;
			hazard.transform.SetParent(listOfEntities.parent, true);
			hazard.transform.position = tile.transform.position + Const.AM_FLOOR_HAZARD_OFFSET;

			FloorHazardStateMachine fhsm = hazard.GetComponent<FloorHazardStateMachine>();
			fhsm.data = data;
			fhsm.index = floorHazardList.Count;
			fhsm.row = info._row;
			fhsm.col = info._col;
			fhsm.categoryCode = info._entityCategoryCode;
			fhsm.code = info._entityCode;
			fhsm.currentTile = tile;
			// The group data is the hazard's delay in its group sequence, in seconds.
			fhsm.SetSEquenceDelay(info._entityGroupData);
			fhsm.StartMotionSequence();

			// The first turn is an officer's, on which hazards are walkable (SetAllFloorHazardTileTag).
			tile.tag = Const.WALKABLE;
			floorHazardList.Add(fhsm);
		}
	}

	/// <summary>
	/// Officers may walk onto hazards on their turn (WALKABLE), enemies avoid them on theirs
	/// (NONWALKABLE). A tile somebody stands on keeps its tag.
	/// </summary>
	public void SetAllFloorHazardTileTag(string tag)
	{
		if (floorHazardList.Count == 0)
			return;
		for (int i = 0; i < floorHazardList.Count; i++)
		{
			FloorHazardStateMachine fhsm = floorHazardList[i];
			if (fhsm == null || fhsm.currentPsm != null || fhsm.currentEsm != null)
				continue;
			fhsm.currentTile.tag = tag;
		}
		AMManager.Instance().setNodeConnection();
	}

	public bool checkIfCurrentSelectedPlayer(PlayerStateMachine psm)
	{
		return PlayerManager.Instance().currentPlayerGO == psm.gameObject;
	}

	/// <summary>
	/// Pushes the officer one tile in the given direction without costing a step.
	/// </summary>
	public void MovePlayer(PlayerStateMachine psm, Const.DIRECTIONS direction)
	{
		if (psm == null || direction == Const.DIRECTIONS.CENTER)
			return;
		psm.isDeductingStep = false;
		PlayerManager.Instance().inputDirection = (int)direction;
		PlayerManager.Instance().MovePlayer(psm);
	}

	/// <summary>
	/// Seconds a hazard stays walkable before it turns to damage: a random value between the
	/// record's minimum and maximum delay, shortened by one second per five mission levels, never
	/// below the minimum.
	/// </summary>
	public int GetUpdatedTimeDelayBasedOnLevel(FloorHazardData data)
	{
		int delay = Random.Range(data.minDelay, data.maxDelay + 1);
		delay -= AMManager.Instance().missionLevelData / 5;
		if (delay < data.minDelay)
			delay = data.minDelay;
		return delay;
	}
}
