using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The cloaked strangers (oc18) of the away mission and the officer found behind one of them.
/// IOManager.Start registers each stranger with the officer code it hides; a successful talk
/// (CloakedStateInteractComplete) reveals it through getCloakedOfficer, the reveal animation opens
/// the officer popup and closing that popup counts the objective and saves the find. The officer
/// joins the crew when the result screen shows it (UnlockCloakedOfficer).
/// </summary>
public class CloakedManager
{
	private static CloakedManager _instance;

	public List<GameObject> cloakedObjects;
	public int cloakedOfficerTotalCount;
	public string officerCloaked;
	public bool isOfficerCloaked;

	// Officer code hidden by each stranger, and the strangers revealed so far.
	private Dictionary<GameObject, string> hiddenOfficers = new Dictionary<GameObject, string>();
	private List<CloakedStateMachine> foundOfficers = new List<CloakedStateMachine>();
	private CloakedStateMachine currentCloaked;

	public static CloakedManager Instance()
	{
		if (_instance == null)
		{
			_instance = new CloakedManager();
		}
		return _instance;
	}

	public void Reset()
	{
		cloakedObjects = new List<GameObject>();
		cloakedOfficerTotalCount = 0;
		officerCloaked = string.Empty;
		isOfficerCloaked = false;
		hiddenOfficers.Clear();
		foundOfficers.Clear();
		currentCloaked = null;
	}

	public void Add(CloakedStateMachine csm, string officerCode)
	{
		if (cloakedObjects == null)
			cloakedObjects = new List<GameObject>();

		csm.ID = cloakedObjects.Count;
		cloakedObjects.Add(csm.gameObject);
		hiddenOfficers[csm.gameObject] = officerCode;
		cloakedOfficerTotalCount++;
	}

	/// <summary>
	/// The stranger turns out to be an officer: the officer's code becomes officerCloaked, the
	/// stranger is shown and plays its reveal animation, whose end event
	/// (AnimationEvent.CloakedOfficerActiveAnimationEnded) opens the officer popup.
	/// </summary>
	public void getCloakedOfficer(CloakedStateMachine csm)
	{
		currentCloaked = csm;
		officerCloaked = hiddenOfficers[csm.gameObject];
		isOfficerCloaked = true;
		csm.isDiplomacyDone = true;
		csm.ChangeState<CloakedStateActive>();

		AMManager.Instance().enableSpriteRenderers(csm.gameObject, true);
		csm.EnableCloakedPopUp(false);
		AnimationEvent animationEvent = csm.GetComponentInChildren<AnimationEvent>();
		if (animationEvent != null)
		{
			animationEvent.csm = csm;
		}
		if (csm.anim != null)
		{
			csm.anim.Play("Active");
		}
	}

	/// <summary>
	/// True when the player does not own the officer found yet.
	/// </summary>
	public bool isOfficerNew()
	{
		return !SessionOfficerSavedData.Instance().IsPurchased(officerCloaked);
	}

	/// <summary>
	/// After the officer popup: the find counts toward the cloaked-officer objective (done once
	/// every stranger of the map is found) and is saved for this map.
	/// </summary>
	public void OfficerFoundPopUpClosed()
	{
		if (currentCloaked == null)
			return;

		CloakedStateMachine csm = currentCloaked;
		currentCloaked = null;
		if (!foundOfficers.Contains(csm))
		{
			foundOfficers.Add(csm);
			AMObjective.Instance().UpdateCloakOfficerObjective(1);
			if (foundOfficers.Count >= cloakedOfficerTotalCount)
			{
				AMObjective.Instance().SetObjectiveIsDone(AMObjective.OBJECTIVES.CLOAKOFFICER, EnemyStateMachine.RaceType.All);
			}
			SessionAwayMissionData.getSessionAwayMissionData().SaveCloakedOfficerData(csm);
		}
	}

	/// <summary>
	/// The officers found leave the map with the team.
	/// </summary>
	public void BeamOutAllCloakedOfficers()
	{
		for (int i = 0; i < foundOfficers.Count; i++)
		{
			if (foundOfficers[i] != null)
			{
				foundOfficers[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The officer found joins the player's officers.
	/// </summary>
	public void UnlockCloakedOfficer()
	{
		if (isOfficerNew())
		{
			SessionOfficerSavedData.Instance().SaveOfficerPurchased(officerCloaked);
		}
		isOfficerCloaked = false;
	}
}
