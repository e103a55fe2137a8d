using System.Collections;

public struct StructBundle
{
	public string bundleName;

	public uint ts;

	public string asetType;

	public string filePath;

	public int id;

	/// <summary>
	/// Throws if any key is missing or if ts or id fail to parse. The type is trimmed and
	/// lower-cased.
	/// </summary>
	public StructBundle(Hashtable hashData)
	{
		bundleName = hashData["type"].ToString().Trim().ToLower();
		ts = uint.Parse(hashData["ts"].ToString());
		asetType = hashData["unity_asset_type"].ToString();
		filePath = hashData["file_path"].ToString();
		id = int.Parse(hashData["id"].ToString());
	}
}
