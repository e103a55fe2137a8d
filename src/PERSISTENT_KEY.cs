/// <summary>
/// Keys of the small values kept in PlayerPrefs through Utility.getPersistentIntData and
/// Utility.savePersistentData.
/// </summary>
public enum PERSISTENT_KEY
{
	sessionNumberInt
}
