/// <summary>
/// Values of the shop flags isDiscount and showInStore.
/// </summary>
public enum BUTTON_DATA
{
	OFFER_DISABLE = 0,
	OFFER_ENABLE = 1
}
