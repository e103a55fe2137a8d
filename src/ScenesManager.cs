/// <summary>
/// Scenes in build-index order (same slots as Const.SCENE; PRINT is the ship view slot).
/// </summary>
public class ScenesManager
{
	public enum SCENES
	{
		PermissionCheck = 0,
		Loader = 1,
		PRINT = 2,
		FleetSetup = 3,
		System = 4,
		AwayMission = 5,
		PvP = 6,
		FriendShipView = 7
	}
}
