/// <summary>
/// Rarity of an officer pack being opened.
/// </summary>
public enum OfficerPacktype
{
	NONE,
	COMMON,
	RARE,
	SUPER_RARE
}

/// <summary>
/// Steps of the officer card animation when a pack is opened.
/// </summary>
public enum OfficerAnimationState
{
	NONE,
	IDEAL,
	IDEAL_WITH_GLOW,
	FLOAT_IN_AIR,
	MOVE_TO_RIGHT,
	MOVE_DUPLICATE_TO_RIGHT
}

/// <summary>
/// What a ship-view officer was doing before beaming out, so beaming in resumes it.
/// </summary>
public enum OfficerLastStep
{
	NONE,
	PATROL,
	IN_STORY,
	BEAM_IN_ASSOCIATEROOM
}

/// <summary>
/// Phases of an officer's patrol walk.
/// </summary>
public enum OfficerPatrolSteps
{
	WALK,
	WAIT,
	ACTION
}
