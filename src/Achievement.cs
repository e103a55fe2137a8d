/*
 * Parses one achievement definition from a Hashtable into a value type that AchievementItem reads
 * to show levels, targets and rewards. The achievementData string holds '#'-separated sections: a
 * label first, then '@'-separated level targets, then '$'-separated reward-type rules, with reward
 * amounts second to last and level descriptions last.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public struct Achievement
{
	public string code;
	public string label;
	public string title;
	public string valueCode;
	public string description;
	public string achievementData;
	public string[] countStringArray;
	public string[] descriptionAllString;
	public string[] rewardAll;
	public string[] rewardTypeString;
	public int Count;
	public int CompletedCount;
	public bool isClaimed;
	public bool isCompleted;
	public List<string> googleID;

	public Achievement (Hashtable hashData)
	{
		code = hashData["code"].ToString ();
		title = hashData["label"].ToString ();
        if(hashData["achievementSystem"] != null)
        {
            valueCode = hashData["achievementSystem"].ToString();
        }
        else
        {
            valueCode = string.Empty;
        }
		achievementData = hashData["achievementData"].ToString ();

		char[] delimiters = new char[] { '#' };
		char[] delimiter2 = new char[] { '@' };
		char[] delimiter3 = new char[] { '$' };

		// Example: "L#10@20#C@1$R@2#5@8#Find@Win" gives label L, Count 10, rules C@1 and R@2,
		// rewards 5 and 8 and descriptions Find and Win. Fewer than three sections makes the later
		// indexing throw.
		string[] stringArray = achievementData.Split (delimiters, StringSplitOptions.RemoveEmptyEntries);
		label = stringArray[0];

		googleID = new List<string>();
        
        // Google IDs are split on '#' without removing empty entries, so a trailing '#' adds an
        // empty string. A value without '#' is added whole.
        if (hashData.ContainsKey("googleplayid"))
        {
            string googleIds = hashData["googleplayid"].ToString();
			if(googleIds.Contains("#")){

				string[] idsArray = googleIds.Split(new char[] { '#' });
				if(idsArray != null && idsArray.Length >0 ){
					for(int i=0;i < idsArray.Length; i++){
						googleID.Add (idsArray[i]);
					}
				}
			}else{
				googleID.Add(googleIds);
			}
        }

		countStringArray = stringArray[1].Split (delimiter2, StringSplitOptions.RemoveEmptyEntries);
		Count = int.Parse (countStringArray[0].ToString ());
		CompletedCount = 0;

		descriptionAllString = stringArray [stringArray.Length - 1].Split (delimiter2, StringSplitOptions.RemoveEmptyEntries);
		description = descriptionAllString[0];


		rewardAll = stringArray [stringArray.Length - 2].Split (delimiter2, StringSplitOptions.RemoveEmptyEntries);

		rewardTypeString = stringArray[2].Split (delimiter3, StringSplitOptions.RemoveEmptyEntries);

		isClaimed = false;
		isCompleted = false;
	}
}
