/*
 * Reads a fleet-battle bot profile from a parsed catalogue hash; only code is required.
 */
using System;
using System.Collections;

/// <summary>
/// Fleet-battle bot profile (entity group oc14).
/// </summary>
public class FBBotDataStruct
{
	public string code;
	public int baseValuePercentage;
	public int behaviorType;
	public int officerAbilitySet;
	public int shipAbilitySet;

	public FBBotDataStruct(Hashtable data)
	{
		code = data["code"].ToString();
		// With the key missing the percentage is 100; a present but non-numeric value gives 0,
		// because int.TryParse overwrites the default.
		baseValuePercentage = ReadInt(data, "baseValuePercentage", 100);
		behaviorType = ReadInt(data, "behaviorType", 0);
		officerAbilitySet = ReadInt(data, "officerAbilitySet", 0);
		shipAbilitySet = ReadInt(data, "shipAbilitySet", 0);
	}

	private static int ReadInt(Hashtable data, string key, int defaultValue)
	{
		int value = defaultValue;
		if (data[key] != null)
			int.TryParse(data[key].ToString(), out value);
		return value;
	}
}
