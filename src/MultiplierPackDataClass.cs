/*
 * Parses one multiplier pack from a Hashtable. Required keys are read with ToString, so a missing
 * key throws. gameStore and orderinui are optional and default to 1 and 0.
 */
using NorvaDor2;
using System;
using System.Collections;

public class MultiplierPackDataClass
{
	public string code;

	public string title;

	public string packCost;

	public string description;

	public string productidIos;

	public string iapIdentifier;

	public string productidAndroid;

	public int childOrder;

	public int isDiscount;

	public int showInStore;

	public int resourceMultiplierIndex;

	public int multiplierDuration;

	public string packLifeTimeStartDate;

	public string packLifeTimeEndDate;

	public MultiplierPackDataClass(Hashtable data)
	{
		code = data["code"].ToString();
		title = data["label"].ToString();
		iapIdentifier = data["iapIdentifier"].ToString().Trim();
		productidIos = data["productidIos"].ToString().Trim();
		productidAndroid = data["productidAndroid"].ToString().Trim();
		description = data["description"].ToString();
		packCost = data["packCost"].ToString();
		string text = data["guaranteedofficerrarity"].ToString();
		isDiscount = int.Parse(data["isdiscount"].ToString());
		if (data["gameStore"] != null)
		{
			// A failed TryParse sets showInStore to 0 rather than the default 1.
			int.TryParse(data["gameStore"].ToString(), out showInStore);
		}
		else
		{
			showInStore = 1;
		}
		if (data["orderinui"] != null)
		{
			int.TryParse(data["orderinui"].ToString(), out childOrder);
		}
		else
		{
			childOrder = 0;
		}
		int num = int.Parse(data["purchaseType"].ToString());
		string text2 = data["packQuantity"].ToString();
		new ResourceToDilithiumConversion();
		// Split into multiplier index, duration, start and end, so at least four '#' parts are
		// needed or the indexing throws. Example: "2#60#s#e" gives index 2 and duration 60. Failed
		// number parses leave 0.
		if (text2.Contains("#"))
		{
			string[] array = text2.Split('#');
			int.TryParse(array[0], out resourceMultiplierIndex);
			int.TryParse(array[1], out multiplierDuration);
			packLifeTimeStartDate = array[2];
			packLifeTimeEndDate = array[3];
		}
	}
}
