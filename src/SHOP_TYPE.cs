/// <summary>
/// Shop tab a store item belongs to.
/// </summary>
public enum SHOP_TYPE
{
	NONE,
	BUX,
	OFFICERS,
	RESOURCES
}
