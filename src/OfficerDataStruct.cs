/*
 * Turns a parsed officer catalogue hash into typed fields: a required code and label, optional
 * strings that default to empty, integers with defaults, the repair cost hash as a Cost, and
 * delimited texts split into lists and colour vectors. Only a missing code or label, or a
 * malformed colour text, makes construction throw.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Catalogue entry of an officer (entity group oc3); "cost"/"repaircost" are hashes and
/// "unlockLevel" is added by GameInfoController. Speech bubbles are '#'-separated text keys,
/// special abilities comma-separated ability codes, colours "r,g,b" triples separated by '#'.
/// </summary>
public class OfficerDataStruct
{
	public string code;
	public string label;
	public string officerShortName;
	public string categoryCode;
	public string gender;
	public string generation;
	public string uniformColor;
	public string race;
	public string designation;
	public string assetbundlename;
	public int rarity;
	public int baseCombatSkills;
	public int baseScienceSkill;
	public int baseDiplomacySkill;
	public int baseEngineeringSkill;
	public int sightRange;
	public int actionPoints;
	public int phaserPoints;
	public int unlockLevel;
	public int healthPoints;
	public int reviveCost;
	public bool isdefault;
	public Cost healingCost;
	public Vector3[] oldColors;
	public Vector3[] newColors;
	public ArrayList specialAbility;
	public ArrayList strSBInit;
	public ArrayList strSBSuccess;
	public ArrayList strSBFailure;

	public OfficerDataStruct(Hashtable data)
	{
		code = data["code"].ToString();
		label = data["label"].ToString();
		// Without officerShortName the first space-separated word of label is used, e.g. "Chief
		// Medical Officer" gives "Chief"; a label with no space is used whole.
		officerShortName = data["officerShortName"] != null ? data["officerShortName"].ToString() : label.Split(' ')[0];
		categoryCode = ReadString(data, "categoryCode");
		gender = ReadString(data, "gender");
		generation = ReadString(data, "generation");
		uniformColor = ReadString(data, "uniformColor");
		race = ReadString(data, "race");
		designation = ReadString(data, "designation");
		assetbundlename = ReadString(data, "assetbundlename");
		rarity = ReadInt(data, "rarity", 0);
		baseCombatSkills = ReadInt(data, "combatSkill", 0);
		baseScienceSkill = ReadInt(data, "scienceSkill", 0);
		baseDiplomacySkill = ReadInt(data, "diplomacySkill", 0);
		baseEngineeringSkill = ReadInt(data, "engineeringSkill", 0);
		// sightRange defaults to 1 and the other integers to 0; a present but non-numeric value
		// gives 0, because int.TryParse overwrites the default.
		sightRange = ReadInt(data, "sightRange", 1);
		actionPoints = ReadInt(data, "actionPoints", 0);
		phaserPoints = ReadInt(data, "phaserPoints", 0);
		unlockLevel = ReadInt(data, "unlockLevel", 0);
		healthPoints = ReadInt(data, "healthPoints", 0);
		reviveCost = ReadInt(data, "reviveCost", 0);
		// isdefault is true for "1" or for "true" in any letter case, e.g. "True"; any other text,
		// or a missing key, gives false.
		isdefault = ReadString(data, "isdefault") == "1" || ReadString(data, "isdefault").ToLower() == "true";
		// The healing cost is read from the "repaircost" hash.
		healingCost = new Cost(data["repaircost"] as Hashtable);
		oldColors = ReadColors(ReadString(data, "oldColors"));
		newColors = ReadColors(ReadString(data, "newColors"));
		specialAbility = ReadList(ReadString(data, "specialAbility"), ',');
		strSBInit = ReadList(ReadString(data, "strSBInit"), '#');
		strSBSuccess = ReadList(ReadString(data, "strSBSuccess"), '#');
		strSBFailure = ReadList(ReadString(data, "strSBFailure"), '#');
	}

	private static ArrayList ReadList(string text, char separator)
	{
		// Empty text gives an empty list; otherwise every piece is kept, so "a,,b" yields three
		// entries with an empty middle one.
		return text == string.Empty ? new ArrayList() : new ArrayList(text.Split(separator));
	}

	/// <summary>
	/// "r,g,b#r,g,b" to one Vector3 per colour; empty text gives null (no colour swap).
	/// </summary>
	private static Vector3[] ReadColors(string text)
	{
		if (text == string.Empty)
			return null;
		string[] colors = text.Split('#');
		Vector3[] result = new Vector3[colors.Length];
		for (int i = 0; i < colors.Length; i++) {
			string[] rgb = colors[i].Split(',');
			// Each colour needs at least three comma-separated numbers: fewer throws
			// IndexOutOfRangeException and extra ones are ignored. For example,
			// "255,0,0#0,128,255" gives (255,0,0) and (0,128,255).
			result[i] = new Vector3(ParseFloat(rgb[0]), ParseFloat(rgb[1]), ParseFloat(rgb[2]));
		}
		return result;
	}

	private static float ParseFloat(string text)
	{
		// InvariantCulture makes "0.5" parse the same under every device locale; non-numeric text
		// throws FormatException.
		return float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
	}

	private static string ReadString(Hashtable data, string key)
	{
		return data[key] != null ? data[key].ToString() : string.Empty;
	}

	private static int ReadInt(Hashtable data, string key, int defaultValue)
	{
		int value = defaultValue;
		if (data[key] != null)
			int.TryParse(data[key].ToString(), out value);
		return value;
	}
}
