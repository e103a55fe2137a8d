namespace SimpleJSON
{
	/// <summary>
	/// Parses a server answer into SimpleJSON nodes. Called as JSONResult.Parse (with
	/// "using SimpleJSON;") and as SimpleJSON.JSONResult.Parse, so it lives in that namespace.
	/// </summary>
	public static class JSONResult
	{
		public static JSONNode Parse(string text)
		{
			return JSON.Parse(text);
		}
	}
}
