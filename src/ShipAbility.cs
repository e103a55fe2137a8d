/// <summary>
/// Fleet-battle ship abilities; each value is the numeric ability code (ship upgrade code), so
/// (ShipAbility)int.Parse(code) and ((int)ability).ToString() convert both ways.
/// </summary>
public enum ShipAbility
{
	NONE = 0,
	ABILITY_168 = 168,
	ABILITY_174 = 174,
	ABILITY_175 = 175,
	ABILITY_176 = 176,
	ABILITY_177 = 177,
	ABILITY_181 = 181,
	ABILITY_182 = 182,
	ABILITY_183 = 183,
	ABILITY_184 = 184,
	ABILITY_186 = 186,
	ABILITY_187 = 187,
	ABILITY_188 = 188,
	ABILITY_191 = 191,
	ABILITY_197 = 197,
	ABILITY_198 = 198,
	ABILITY_200 = 200
}
