/// <summary>
/// Fleet-battle officer abilities; each value is the numeric part of the ability code
/// ("o201" gives 201).
/// </summary>
public enum OfficerAbility
{
	NONE = 0,
	ABILITY_201 = 201,
	ABILITY_202 = 202,
	ABILITY_205 = 205,
	ABILITY_211 = 211,
	ABILITY_212 = 212,
	ABILITY_213 = 213,
	ABILITY_215 = 215,
	ABILITY_217 = 217,
	ABILITY_218 = 218
}
