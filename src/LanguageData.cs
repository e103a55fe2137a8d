/// <summary>
/// One language pack: text keys and their translations at the same index.
/// </summary>
public class LanguageData
{
	public string[] KeyList;
	public string[] ValueList;
}
