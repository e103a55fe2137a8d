using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The dilithium outcrops (oc21) of the away mission. IOManager.Start registers each one with
/// Add; the IDs are the registration order, which the saved outcrop states are matched by. An
/// outcrop mined successfully goes into completedDilOutList.
/// </summary>
public class DilithiumOutcropManager
{
	private static DilithiumOutcropManager _instance;

	public List<GameObject> _dilOutList;
	public List<GameObject> completedDilOutList;

	public static DilithiumOutcropManager Instance()
	{
		if (_instance == null)
		{
			_instance = new DilithiumOutcropManager();
		}
		return _instance;
	}

	public void Reset()
	{
		_dilOutList = new List<GameObject>();
		completedDilOutList = new List<GameObject>();
	}

	public void Add(DilithiumOutcropStateMachine dosm)
	{
		if (_dilOutList == null)
			_dilOutList = new List<GameObject>();

		dosm.ID = _dilOutList.Count;
		_dilOutList.Add(dosm.gameObject);
	}
}
