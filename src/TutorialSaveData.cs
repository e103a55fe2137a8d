/// <summary>
/// Names of tutorial keys kept in TutorialSessionSavedData.
/// </summary>
public class TutorialSaveData
{
	public enum TutorialDefinitionTypes
	{
		FIRSTTIMESHOPVISIT
	}
}
