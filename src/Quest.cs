/*
 * Builds a quest record from a parsed hash table. Top-level texts and the level range are read
 * directly, and rewards come from the cost block. The action type, target count and sub-texts come
 * from the first entry of the entities list. Every key is read with ToString or int.Parse, so a
 * missing key or a non-numeric level or count throws during construction.
 */
using System.Collections;
public struct Quest
{
	public string               code;
	public string               label;
	public string               description;
	public string               rewardDescription;
	public string               subLabel;
	public string               subDescription;

	public Cost                 rewards;

    public int                  startLevel;
	public int                  maxLevel;

	public string               type;
	public string               subType;
	public int                  value;
	public string               valueCode;
	public ArrayList            subQuestsList;

	/// <summary>
	/// Needs code, label, description, reward_description, level_id, max_level, a cost table with
	/// income (and penalty for users other than A), and a non-empty entities list.
	/// </summary>
	public Quest( Hashtable hashData )
	{
		code		     =  hashData["code"].ToString();
		label		     =  hashData["label"].ToString();
		description      =  hashData["description"].ToString();
        rewardDescription = hashData["reward_description"].ToString();
        {
            startLevel   =  int.Parse(hashData["level_id"].ToString());
        }
        {
            maxLevel =  int.Parse(hashData["max_level"].ToString());
        }

        if (MainDriver.Instance().IsUserA)
        {
            rewards = new Cost((hashData["cost"] as Hashtable)["income"] as Hashtable);
        }
        else
        {
            rewards = new Cost((hashData["cost"] as Hashtable)["income"] as Hashtable);

            // For users other than A, a positive penalty points value replaces the income points.
            // For example, income 50 with penalty 20 gives rewards.points 20, while penalty 0
            // keeps 50.
            Cost penalty = new Cost((hashData["cost"] as Hashtable)["penalty"] as Hashtable);
            if (penalty.points > 0)
            {
                rewards.points = penalty.points;
            }
        }

        subQuestsList = hashData["entities"] as ArrayList;
        // Only the first entity sets type, subtype, count and sub-texts, and an empty entities
        // list throws here. Later entries are reachable only through subQuestsList.
        Hashtable subQuestData = subQuestsList[0] as Hashtable;
        // Type and subtype are stored upper-cased whatever the source casing.
        type = subQuestData["actionType"].ToString().ToUpper();
        subType = subQuestData["actionsubtype"].ToString().ToUpper();

        value = int.Parse(subQuestData["count"].ToString());
        valueCode = subQuestData["code"].ToString();
        
        //added for format string in quest and challenge tutorial
        subLabel = subQuestData["label"].ToString();
        subDescription = subQuestData["description"].ToString();
    }
}
