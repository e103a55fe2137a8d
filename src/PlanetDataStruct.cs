using System;
using System.Collections;

/// <summary>
/// Catalogue entry of a planet (entity group oc4). missionMaps is a comma-separated list of
/// away-mission maps, each "n-code" (the map's code after the dash, as its readers split it); the
/// limits and rewards are '#'-separated; unlocktype 0 unlocks by level, 1 by rank points.
/// </summary>
public class PlanetDataStruct
{
	public string code;
	public string label;
	public string missionMaps;
	public string progressionLimits;
	public string bronzeRewards;
	public string silverRewards;
	public string goldRewards;
	public int unlockvalue;
	public int unlocktype;
	public bool isMapAvailable;
	public float positionX;
	public float positionY;

	public PlanetDataStruct(Hashtable data)
	{
		code = data["code"].ToString();
		label = data["label"].ToString();
		missionMaps = ReadString(data, "missionMaps");
		progressionLimits = ReadString(data, "progressionLimits");
		bronzeRewards = ReadString(data, "bronzeRewards");
		silverRewards = ReadString(data, "silverRewards");
		goldRewards = ReadString(data, "goldRewards");
		unlockvalue = ReadInt(data, "unlockvalue", 0);
		unlocktype = ReadInt(data, "unlocktype", 0);
		isMapAvailable = missionMaps != string.Empty;
		float.TryParse(ReadString(data, "positionX"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out positionX);
		float.TryParse(ReadString(data, "positionY"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out positionY);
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
