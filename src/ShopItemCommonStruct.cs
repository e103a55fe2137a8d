using System;

/// <summary>
/// What the purchase flow needs to know about one shop item (store ids, price text, resources
/// given and the action to run after payment).
/// </summary>
public struct ShopItemCommonStruct
{
	public string code;
	public string categoryCode;
	public string cost;
	public string title;
	public string description;
	public string iapIdentifier;
	public string productidIos;
	public string productidAndroid;
	public ShipView.RESOURCE resourceType;
	public int discountPercentage;
	public int dilithiumValue;
	public int commandValue;
	public int researchValue;
	public int powerValue;
	public Action callback;
}
