/*
 * Reads one combo pack offer from a parsed catalogue hash into public fields; every text key
 * except officerPackCode is required, and numeric keys default to 0.
 */
using System;
using System.Collections;

/// <summary>
/// Offer data for a combo pack (shop item of purchaseType DILITHIUM_RESOURCE_COMBO): the same
/// store keys as MultiplierPackDataClass plus the resources and officers the pack gives.
/// </summary>
public class ComboPackDataClass
{
	public string code;
	public string title;
	public string description;
	public string packCost;
	public string iapIdentifier;
	public string productidIos;
	public string productidAndroid;
	public string officerPackCode;
	public int commandValue;
	public int researchValue;
	public int powerValue;
	public int dilithiumValue;
	public int officerCount;
	public int childOrder;

	public ComboPackDataClass(Hashtable data)
	{
		code = data["code"].ToString();
		title = data["label"].ToString();
		description = data["description"].ToString();
		packCost = data["packCost"].ToString();
		// The three store identifiers are trimmed of surrounding whitespace; the other texts are
		// kept as given.
		iapIdentifier = data["iapIdentifier"].ToString().Trim();
		productidIos = data["productidIos"].ToString().Trim();
		productidAndroid = data["productidAndroid"].ToString().Trim();
		officerPackCode = data["officerPackCode"] != null ? data["officerPackCode"].ToString() : string.Empty;
		commandValue = ReadInt(data, "commandValue");
		researchValue = ReadInt(data, "researchValue");
		powerValue = ReadInt(data, "powerValue");
		dilithiumValue = ReadInt(data, "dilithiumValue");
		officerCount = ReadInt(data, "officerCount");
		// childOrder comes from the key "orderinui".
		childOrder = ReadInt(data, "orderinui");
	}

	/// <summary>
	/// A missing key gives 0; a present value that int.TryParse rejects, such as "12.5" or "", also
	/// gives 0, since TryParse writes 0 on failure.
	/// </summary>
	private static int ReadInt(Hashtable data, string key)
	{
		int value = 0;
		if (data[key] != null)
			int.TryParse(data[key].ToString(), out value);
		return value;
	}
}
