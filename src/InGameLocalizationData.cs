/// <summary>
/// Localization keys used by code that runs before or outside the UI texts (alerts of the boot).
/// </summary>
public class InGameLocalizationData
{
	public enum LOCALIZATION_KEY
	{
		ALERT_TITLE,
		NO_INTERNET
	}
}
