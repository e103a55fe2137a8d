/// <summary>
/// Touch state tracked by OnMouseHandler.
/// </summary>
public enum TapState
{
	NONE,
	TAP,
	IDEL
}
