using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The alien transponders (oc10) of the away mission. IOManager.Start registers each one with Add;
/// the IDs are the registration order, which the saved transponder states are matched by.
/// </summary>
public class AlienTransponderManager
{
	private static AlienTransponderManager _instance;

	public List<GameObject> _alienTransponderList;
	public int transponderTotalCount;
	public GameObject currentIntractable;

	public static AlienTransponderManager Instance()
	{
		if (_instance == null)
		{
			_instance = new AlienTransponderManager();
		}
		return _instance;
	}

	public void Reset()
	{
		_alienTransponderList = new List<GameObject>();
		transponderTotalCount = 0;
		currentIntractable = null;
	}

	public void Add(AlienTransponderStateMachine atsm)
	{
		if (_alienTransponderList == null)
			_alienTransponderList = new List<GameObject>();

		atsm.ID = _alienTransponderList.Count;
		atsm.index = atsm.ID;
		// Hidden under the fog until revealed.
		AMManager.Instance().enableSpriteRenderers(atsm.gameObject, false);
		_alienTransponderList.Add(atsm.gameObject);
		transponderTotalCount++;
	}

	/// <summary>
	/// Shows a transponder: its sprites and the fog on the tiles around it.
	/// </summary>
	public void RevealTransponder(GameObject transponder)
	{
		AlienTransponderStateMachine atsm = transponder.GetComponent<AlienTransponderStateMachine>();
		atsm.isRevealed = true;
		atsm.bIsRevealedFOW = true;
		AMManager.Instance().enableSpriteRenderers(transponder, true);
		AMManager.Instance().revealRangeInteractibles(transponder, atsm.currentTile, 1, true);
	}

	public void revealAllTransponders()
	{
		for (int i = 0; i < _alienTransponderList.Count; i++)
		{
			RevealTransponder(_alienTransponderList[i]);
		}
	}

	/// <summary>
	/// True when every transponder has been activated (an interaction on it succeeded).
	/// </summary>
	public bool isAllTransponderActivated()
	{
		if (_alienTransponderList == null || _alienTransponderList.Count == 0)
			return false;
		for (int i = 0; i < _alienTransponderList.Count; i++)
		{
			if (!_alienTransponderList[i].GetComponent<AlienTransponderStateMachine>().isActive)
				return false;
		}
		return true;
	}

	/// <summary>
	/// A random transponder that is not active yet, revealed and activated by this call (one
	/// transponder interaction reveals a second one); null when none is left.
	/// </summary>
	public AlienTransponderStateMachine GetRandomInactiveTransponder()
	{
		List<AlienTransponderStateMachine> inactive = new List<AlienTransponderStateMachine>();
		for (int i = 0; i < _alienTransponderList.Count; i++)
		{
			AlienTransponderStateMachine atsm = _alienTransponderList[i].GetComponent<AlienTransponderStateMachine>();
			if (!atsm.isActive)
				inactive.Add(atsm);
		}
		if (inactive.Count == 0)
			return null;

		AlienTransponderStateMachine picked = inactive[Random.Range(0, inactive.Count)];
		picked.isActive = true;
		RevealTransponder(picked.gameObject);
		return picked;
	}
}
