using System;
using System.Collections;

/// <summary>
/// One day of the daily reward calendar (entity group oc25); the list is sorted by dayOrder.
/// </summary>
public class StructDailyRewardData
{
	public string code;
	public string label;
	public int dayOrder;
	public Cost rewards;

	public StructDailyRewardData(Hashtable data)
	{
		code = data["code"].ToString();
		label = data["label"] != null ? data["label"].ToString() : string.Empty;
		int.TryParse(data["dayOrder"].ToString(), out dayOrder);
		rewards = new Cost(data["rewards"] as Hashtable);
	}
}
