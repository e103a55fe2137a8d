/// <summary>
/// Events of the third away-mission tutorial map; the names are the UI element keys.
/// </summary>
public static class AMUITutEvents
{
	public const string TUT_MAP3_START = "TUT_MAP3_START";
	public const string TUT_MAP3_START1 = "TUT_MAP3_START1";
	public const string TUT_MAP3_END = "TUT_MAP3_END";
}
