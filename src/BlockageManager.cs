using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The blockages (barriers, oc8) of the away mission. IOManager.Start registers each one with Add;
/// the IDs are the registration order, which the saved blockage states are matched by.
/// </summary>
public class BlockageManager
{
	private static BlockageManager _instance;

	public List<GameObject> _blockageList;
	public GameObject currentIntractable;

	public static BlockageManager Instance()
	{
		if (_instance == null)
		{
			_instance = new BlockageManager();
		}
		return _instance;
	}

	public void Reset()
	{
		_blockageList = new List<GameObject>();
		currentIntractable = null;
	}

	public void Add(BlockageStateMachine bsm)
	{
		if (_blockageList == null)
			_blockageList = new List<GameObject>();

		bsm.ID = _blockageList.Count;
		bsm.index = bsm.ID;
		_blockageList.Add(bsm.gameObject);
	}

	/// <summary>
	/// Reveals the hidden interactables and injured NPCs standing within range tiles of the given
	/// tile: the fog there is cleared and their sprites are shown.
	/// </summary>
	public void revealInteractible(GameObject currentTile, int range)
	{
		List<GameObject> tiles = AMManager.Instance().GetLayer1GameObject(currentTile, range);
		List<string> tileNames = new List<string>();
		for (int i = 0; i < tiles.Count; i++)
		{
			Color col = tiles[i].GetComponent<SpriteRenderer>().color;
			if (col.a > Const.COLOR_VALUE_TRANSPARENT)
			{
				col.a = Const.COLOR_VALUE_TRANSPARENT;
				tiles[i].GetComponent<SpriteRenderer>().color = col;
			}
			// Fog tiles are named "Layer 1[row, col]", base tiles "BG[row, col]".
			tileNames.Add("BG" + tiles[i].name.Substring(tiles[i].name.IndexOf('[')));
		}

		RevealOn(_blockageList, tileNames);
		RevealOn(AlienTransponderManager.Instance()._alienTransponderList, tileNames);
		RevealOn(DilithiumOutcropManager.Instance()._dilOutList, tileNames);
		RevealOn(CloakedManager.Instance().cloakedObjects, tileNames);
	}

	private void RevealOn(List<GameObject> objects, List<string> tileNames)
	{
		if (objects == null)
			return;
		for (int i = 0; i < objects.Count; i++)
		{
			GameObject obj = objects[i];
			if (obj == null)
				continue;
			IOBase io = obj.GetComponent<IOBase>();
			GameObject tile = TileOf(obj);
			if (tile != null && tileNames.Contains(tile.name) && !(io is CloakedStateMachine))
			{
				AMManager.Instance().enableSpriteRenderers(obj, true);
			}
		}
	}

	private GameObject TileOf(GameObject obj)
	{
		if (obj.GetComponent<BlockageStateMachine>() != null) return obj.GetComponent<BlockageStateMachine>().currentTile;
		if (obj.GetComponent<AlienTransponderStateMachine>() != null) return obj.GetComponent<AlienTransponderStateMachine>().currentTile;
		if (obj.GetComponent<DilithiumOutcropStateMachine>() != null) return obj.GetComponent<DilithiumOutcropStateMachine>().currentTile;
		if (obj.GetComponent<CloakedStateMachine>() != null) return obj.GetComponent<CloakedStateMachine>().currentTile;
		return null;
	}
}
