/*
 * Converts stored JSON text into a LanguageData made of parallel key and value string arrays.
 */
using System.Collections;

namespace ST
{
	/// <summary>
	/// Holds serialized JSON text; an explicit conversion reads it as a language pack
	/// {"KeyList":[...],"ValueList":[...]}.
	/// </summary>
	public class JSON
	{
		public string serialized;

		public static explicit operator LanguageData(JSON json)
		{
			Hashtable hash = new Hashtable();
			PListManager.ParseJSONText(json.serialized, ref hash);
			LanguageData languageData = new LanguageData();
			// The two lists are read independently, so a missing list gives an empty array and the
			// arrays can differ in length; a null parse result gives two empty arrays.
			languageData.KeyList = ToArray(hash == null ? null : hash["KeyList"] as ArrayList);
			languageData.ValueList = ToArray(hash == null ? null : hash["ValueList"] as ArrayList);
			return languageData;
		}

		private static string[] ToArray(ArrayList list)
		{
			if (list == null)
				return new string[0];
			string[] result = new string[list.Count];
			for (int i = 0; i < list.Count; i++)
				result[i] = list[i] == null ? string.Empty : list[i].ToString();
			return result;
		}
	}
}
