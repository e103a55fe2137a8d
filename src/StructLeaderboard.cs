/*
 * Builds a leaderboard entry from a Hashtable; a missing key or non-numeric points throws.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public struct StructLeaderboard
{
	public string id;
	public string username;
	public int points;
	public StructLeaderboard(Hashtable hashdata)
	{
		id = hashdata["username"].ToString();
		username = hashdata["name"].ToString();
		points = int.Parse(hashdata["points"].ToString());
	}
}
