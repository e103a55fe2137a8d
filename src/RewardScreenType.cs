/// <summary>
/// Screen that asked for a rewarded video, so the reward goes to the right place.
/// </summary>
public enum RewardScreenType
{
	NONE,
	SPIN_WHEEL,
	AM_REVIVE,
	AM_RESOURCE_DOUBLE,
	LEVEL_UP
}
