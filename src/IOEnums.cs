/// <summary>
/// Outcome of an interaction with an away-mission object.
/// </summary>
public enum IOResults
{
	NONE,
	SUCCESS,
	FAILURE
}

/// <summary>
/// Attitude of an away-mission object towards the player.
/// </summary>
public enum IORelationship
{
	NEUTRAL,
	FRIENDLY,
	HOSTILE
}

/// <summary>
/// What an away-mission object is doing.
/// </summary>
public enum IOActivity
{
	IDLE,
	INTERACTING,
	COMPLETE
}
