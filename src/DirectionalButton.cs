/// <summary>
/// Codes of the four directional buttons of the away-mission tutorial.
/// </summary>
public static class DirectionalButton
{
	public const string NE = "NE";
	public const string NW = "NW";
	public const string SE = "SE";
	public const string SW = "SW";
}
