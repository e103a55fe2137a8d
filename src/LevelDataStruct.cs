using System;
using System.Collections;

/// <summary>
/// One entry of the game info "levels" list: the XP points of the level and the rewards given
/// on reaching it.
/// </summary>
public class LevelDataStruct
{
	public int points;
	public Cost rewards;

	public LevelDataStruct(Hashtable data)
	{
		points = 0;
		if (data["points"] != null)
			int.TryParse(data["points"].ToString(), out points);
		rewards = new Cost(data["rewards"] as Hashtable);
	}
}
