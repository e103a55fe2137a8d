/// <summary>
/// Skill an officer uses on an interactable object of an away mission; the names are shown on
/// the action buttons. Same values and order as IOManager.ACTION_TYPE.
/// </summary>
public enum ActionType
{
	None = 0,
	Science = 1,
	Engineering = 2,
	Diplomacy = 3,
	Combat = 4
}
