/// <summary>
/// Values of the store panel animator's "storeAnimState" integer.
/// </summary>
public enum STORE_ANIM_CONSTANTS
{
	STORE_INACTIVE_INT = 0
}
