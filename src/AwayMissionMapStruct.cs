/*
 * Builds an away-mission map entry from a parsed catalogue hash, or an empty one with the
 * parameterless constructor, and keeps each objective as its raw text for later splitting.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Catalogue entry of an away-mission map (entity group oc12). Each objective is
/// "type#descriptionKey#count[#race or resource]" (see ObjectiveData).
/// </summary>
public class AwayMissionMapStruct
{
	public string code;
	public string label;
	public string missionDescription;
	public string missionEndDescription;
	public List<string> objectivesList;

	public AwayMissionMapStruct()
	{
		code = label = missionDescription = missionEndDescription = string.Empty;
		objectivesList = new List<string>();
	}

	public AwayMissionMapStruct(Hashtable data)
	{
		// code and label are required: a missing key makes ToString throw on null.
		code = data["code"].ToString();
		label = data["label"].ToString();
		missionDescription = ReadString(data, "missionDescription");
		missionEndDescription = ReadString(data, "missionEndDescription");
		objectivesList = new List<string>();
		// A missing or non-list objectives value leaves the list empty; each item is kept as its
		// ToString text.
		ArrayList objectives = data["objectives"] as ArrayList;
		if (objectives != null) {
			foreach (object objective in objectives)
				objectivesList.Add(objective.ToString());
		}
	}

	private static string ReadString(Hashtable data, string key)
	{
		return data[key] != null ? data[key].ToString() : string.Empty;
	}
}
