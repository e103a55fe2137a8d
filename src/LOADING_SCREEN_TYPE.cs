/// <summary>
/// Loading-screen hint kinds passed to MainDriver.setLoadingHint, one per scene being entered.
/// </summary>
public enum LOADING_SCREEN_TYPE
{
	AWAY_MISSION = 0,
	PVP = 1,
	SHIP_VIEW = 2,
	SYSTEM = 3,
	ENTER_ROOM_FROM_SHIP_VIEW = 4
}
