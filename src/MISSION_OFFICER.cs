/// <summary>
/// Change to the list of officers assigned to the away mission.
/// </summary>
public enum MISSION_OFFICER
{
	ADD,
	REMOVE,
	CLEAR
}
