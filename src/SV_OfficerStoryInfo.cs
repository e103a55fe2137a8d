using System;
using System.Collections;

/// <summary>
/// Reward of an officer story: the resources given and the text key describing them. Built
/// from an officer-story quest entry (its "reward_description" and cost "income").
/// </summary>
public class SV_OfficerStoryInfo
{
	public string code;
	public Cost rewards;
	public string rewardDescription;

	public SV_OfficerStoryInfo()
	{
		code = string.Empty;
		rewards = new Cost();
		rewardDescription = string.Empty;
	}

	public SV_OfficerStoryInfo(Hashtable storyData)
	{
		code = storyData["code"].ToString();
		rewardDescription = storyData["reward_description"] != null ? storyData["reward_description"].ToString() : string.Empty;
		Hashtable cost = storyData["cost"] as Hashtable;
		rewards = new Cost(cost != null ? cost["income"] as Hashtable : null);
	}
}
