using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The resource pick-ups of the away mission: map entities of category "collectible" whose code
/// names the prefab (its TriggerCollectible says which resource it gives). AMManager.InIt calls
/// Start once the map is loaded; pick-ups already taken in this mission (saved by
/// TriggerCollectible) are not placed again. Each pick-up is a root object, as TriggerCollectible
/// destroys transform.root when it is taken.
/// </summary>
public class CollectibleManager
{
	private static CollectibleManager _instance;

	public List<GameObject> collectibleList;

	public static CollectibleManager Instance()
	{
		if (_instance == null)
		{
			_instance = new CollectibleManager();
		}
		return _instance;
	}

	public void Start()
	{
		collectibleList = new List<GameObject>();

		List<SessionAMCollectibleData> collected = SessionAwayMissionData.getSessionAwayMissionData().sessionCollectibleList;

		Transform listOfEntities = AMManager.Instance().currentAMMapObject.transform.GetChild(0).Find("Entities");
		int index = 0;
		for (int i = 0; i < listOfEntities.childCount; i++)
		{
			EntityInfo info = listOfEntities.GetChild(i).GetComponent<EntityInfo>();
			if (info == null || info._entityCategoryCode != "collectible")
				continue;

			int collectibleIndex = index;
			index++;
			if (IsCollected(collected, collectibleIndex))
				continue;

			GameObject tile = AMManager.Instance().getNode(info._row, info._col).gameObject;
			GameObject obj = (GameObject)Object.Instantiate(ResourceDatabase.Instance().GetPrefab(info._entityCode));
			obj.name = info._entityCategoryCode + "#" + info._entityCode + "#" + collectibleIndex;
			obj.transform.position = tile.transform.position + Const.AM_COLLECTIBLE_OFFSET;

			CollectibleStateMachine csm = obj.GetComponent<CollectibleStateMachine>();
			csm.index = collectibleIndex;
			csm.row = info._row;
			csm.col = info._col;
			csm.categoryCode = info._entityCategoryCode;
			csm.code = info._entityCode;
			csm.currentTile = tile;
			TriggerCollectible trigger = obj.GetComponentInChildren<TriggerCollectible>();
			if (trigger != null)
			{
				csm.type = trigger.type.ToString();
			}
			csm.addPopupActionButton(obj);
			collectibleList.Add(obj);
		}
	}

	private bool IsCollected(List<SessionAMCollectibleData> collected, int index)
	{
		if (collected == null)
			return false;
		for (int i = 0; i < collected.Count; i++)
		{
			if (collected[i].collected && collected[i].index == index)
				return true;
		}
		return false;
	}
}
