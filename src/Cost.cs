using System.Collections;

/// <summary>
/// Resource bundle read from one cost hash of the game info ("cost", "income", "unlock" ...).
/// A key that is missing, or a missing hash, counts as zero.
/// </summary>
public class Cost
{
	public int command;
	public int research;
	public int power;
	public int dilithium;
	public int time;
	public int points;
	public int rankPoints;
	public int probes;

	public Cost()
	{
	}

	public Cost(Hashtable data)
	{
		if (data == null)
			return;
		command = ReadInt(data, "command");
		research = ReadInt(data, "research");
		power = ReadInt(data, "power");
		dilithium = ReadInt(data, "dilithium");
		time = ReadInt(data, "time");
		points = ReadInt(data, "points");
		rankPoints = ReadInt(data, "rankPoints");
		probes = ReadInt(data, "probes");
	}

	public static Cost Zero()
	{
		return new Cost();
	}

	private static int ReadInt(Hashtable data, string key)
	{
		int value = 0;
		if (data.ContainsKey(key) && data[key] != null)
			int.TryParse(data[key].ToString(), out value);
		return value;
	}
}
