/*
 * Builds officer and crew records from parsed JSON Hashtables. Required keys are read with
 * ToString, so a missing key throws a NullReferenceException and a non-numeric stat makes
 * int.Parse throw a FormatException. unlockLevel and cost are optional.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// structure to maintain the data of each officer. Fields in sync with JSON data
/// </summary>
public struct OfficerData
{
	public bool status;
	public string label;
	public string code;

	public string categoryCode;

	public string designation;
	public string generation;
	public string uniformColor;
	public string gender;
	public string race;

	// officer stats
	public int diplomacy;
	public int engineering;
	public int combat;
	public int science;
	public int healthPoints;
	public int actionPoints;
	public int unlockLevel;
	public int rarity;

	public Cost officerCost;
	public int officerCount;

	public OfficerData(Hashtable hashData)
	{
		// Only the exact string "1" counts as active; "true" or "2" give false.
		status = hashData["status"].ToString() == "1";
		label = hashData["label"].ToString();
		code = hashData["code"].ToString();

		categoryCode = hashData["categoryCode"].ToString ();

		designation = hashData["designation"].ToString();
		generation = hashData["generation"].ToString();
		uniformColor = hashData["uniformColor"].ToString();
		gender = hashData["gender"].ToString();
		race = hashData["race"].ToString();

		diplomacy = int.Parse(hashData["diplomacy"].ToString());   
		engineering = int.Parse(hashData["engineering"].ToString()); 
		combat = int.Parse(hashData["combat"].ToString());     
		science = int.Parse(hashData["science"].ToString());    
		healthPoints = int.Parse(hashData["healthPoints"].ToString()); 
		actionPoints = int.Parse(hashData["actionPoints"].ToString()); 
		// Officers without an unlock level default to level 1.
		unlockLevel = (hashData.Contains ("unlockLevel")) ? int.Parse (hashData ["unlockLevel"].ToString ()) : 1;

		// The nested cost table is parsed when present; otherwise the officer costs Cost.Zero().
		officerCost = (hashData.Contains ("cost")) ? new Cost (hashData ["cost"] as Hashtable) : Cost.Zero ();
		rarity = int.Parse(hashData["rarity"].ToString());

		// Each parsed record starts as a single officer.
		officerCount = 1;
	}
}
/// <summary>
/// structure to maintain the data of each crew. Fields in sync with JSON data
/// </summary>
public struct CrewData
{
	public string label;
	public string code;

	public string categoryCode;

	public string gender;

	public CrewData(Hashtable hashData)
	{
		label = hashData["label"].ToString();
		code = hashData["code"].ToString();

		categoryCode = hashData["categoryCode"].ToString ();

		gender = hashData["gender"].ToString();
	}
}
