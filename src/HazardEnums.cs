/// <summary>
/// Kind of floor hazard of an away-mission map.
/// </summary>
public enum HazardType
{
	NONE,
	SPIKE,
	SPORE_CLOUD,
	GAS,
	FLOOR_LOUVERS,
	ELECTROPLASMA
}

/// <summary>
/// Whether a hazard tile can be crossed safely or hurts.
/// </summary>
public enum HazardState
{
	WALKABLE,
	DAMAGE
}

/// <summary>
/// Whether a floor hazard is cycling.
/// </summary>
public enum ActionState
{
	IDLE,
	ACTIVE
}
