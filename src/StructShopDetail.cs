/*
 * Builds a shop pack entry from one Hashtable row of shop data. Most keys are read with ToString
 * and so must be present, while "gameStore" and "orderinui" are optional, defaulting to 1 and 0.
 * Comma-separated rarity lists are split into string lists. The purchase type sets resourceType
 * and the shop category. For Command, Power and Research packs, quantity and cost come from
 * ResourceToDilithiumConversion, and RefreshValues recomputes them later.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class StructShopDetail
{
	public StructShopDetail(Hashtable hashData)
	{
		this.code = hashData["code"].ToString();
		this.title = hashData["label"].ToString();
		this.iapIdentifier = hashData["iapIdentifier"].ToString().Trim();
		this.productidIos = hashData["productidIos"].ToString().Trim();
		this.productidAndroid = hashData["productidAndroid"].ToString().Trim();
		this.description = hashData["description"].ToString();
		this.chanceOfOfficers = hashData["chanceOfRareOfficers"].ToString();
		this.packCost = hashData["packCost"].ToString();
		this.officerTypeList = new List<string>();
		this.guaranteedOfficerTypeList = new List<string>();
		string text = hashData["guaranteedofficerrarity"].ToString();
		this.isDiscount = int.Parse(hashData["isdiscount"].ToString());
		this.discountPercentage = int.Parse(hashData["discountpercentage"].ToString());
		if (hashData["gameStore"] != null)
		{
			// A value that does not parse leaves the field at 0.
			int.TryParse(hashData["gameStore"].ToString(), out this.showInStore);
		}
		else
		{
			this.showInStore = 1;
		}
		if (hashData["orderinui"] != null)
		{
			int.TryParse(hashData["orderinui"].ToString(), out this.childOrder);
		}
		else
		{
			this.childOrder = 0;
		}
		if (!string.IsNullOrEmpty(text))
		{
			if (text.Contains(","))
			{
				// "1,3" yields the entries "1" and "3"; a value without commas becomes a single
				// entry.
				for (int i = 0; i < text.Split(new char[]
				{
					','
				}).Length; i++)
				{
					this.guaranteedOfficerTypeList.Add(text.Split(new char[]
					{
						','
					})[i]);
				}
			}
			else
			{
				this.guaranteedOfficerTypeList.Add(text);
			}
		}
		if (!string.IsNullOrEmpty(this.chanceOfOfficers))
		{
			if (this.chanceOfOfficers.Contains(","))
			{
				for (int j = 0; j < this.chanceOfOfficers.Split(new char[]
				{
					','
				}).Length; j++)
				{
					this.officerTypeList.Add(this.chanceOfOfficers.Split(new char[]
					{
						','
					})[j]);
				}
			}
			else
			{
				this.officerTypeList.Add(this.chanceOfOfficers);
			}
		}
		int num = int.Parse(hashData["purchaseType"].ToString());
		this.resourceType = (ShipView.RESOURCE)num;
		this.type = SHOP_TYPE.NONE;
		// Resource and officer-plus-dilithium packs count as RESOURCES, pure officer packs as
		// OFFICERS, and every other purchase type stays NONE.
		if (this.resourceType == ShipView.RESOURCE.DILITHIUM || this.resourceType == ShipView.RESOURCE.COMMAND || this.resourceType == ShipView.RESOURCE.POWER || this.resourceType == ShipView.RESOURCE.RESEARCH || this.resourceType == ShipView.RESOURCE.OFFICER_AND_DILITHIUM)
		{
			this.type = SHOP_TYPE.RESOURCES;
		}
		else if (this.resourceType == ShipView.RESOURCE.OFFICERS)
		{
			this.type = SHOP_TYPE.OFFICERS;
		}
		string text2 = hashData["packQuantity"].ToString();
		ResourceToDilithiumConversion resourceToDilithiumConversion = new ResourceToDilithiumConversion();
		// A "code#amount" quantity marks a hybrid pack: "P1#50" gives hybridOfficerpackCode "P1"
		// and resourceValue 50.
		if (text2.Contains("#"))
		{
			string[] array = text2.Split(new char[]
			{
				'#'
			});
			this.hybridOfficerpackCode = array[0];
			int.TryParse(array[1], out this.resourceValue);
			this.beforeDiscount = 0;
		}
		else
		{
			int.TryParse(hashData["quantity"].ToString(), out this.resourceValue);
			if (this.resourceType == ShipView.RESOURCE.COMMAND || this.resourceType == ShipView.RESOURCE.POWER || this.resourceType == ShipView.RESOURCE.RESEARCH)
			{
				// For storage-based resources, packQuantity is read as a percentage offset, from
				// which value and dilithium cost are computed.
				int.TryParse(text2, out this.percentOffset);
				this.resourceValue = resourceToDilithiumConversion.GetResourceValueByStorage(this.resourceType, this.percentOffset);
				this.packCost = resourceToDilithiumConversion.GetDilithiumValueByPack(this.resourceType, this.percentOffset).ToString();
				this.beforeDiscount = this.percentOffset;
			}
			else
			{
				this.beforeDiscount = 0;
			}
			this.hybridOfficerpackCode = string.Empty;
		}
		// Adds the discount using integer division: a value of 200 at 15% gives 200 + 30 = 230,
		// which is then converted to a percentage.
		int num2 = this.resourceValue + this.resourceValue * this.discountPercentage / 100;
		this.afterDiscount = resourceToDilithiumConversion.GetPercentageBasedOnvalue(this.resourceType, num2);
	}

	public void RefreshValues()
	{
		ResourceToDilithiumConversion resourceToDilithiumConversion = new ResourceToDilithiumConversion();
		// Recomputes only the storage-based packs. afterDiscount here uses resourceValue without
		// adding discountPercentage.
		if (this.resourceType == ShipView.RESOURCE.COMMAND || this.resourceType == ShipView.RESOURCE.POWER || this.resourceType == ShipView.RESOURCE.RESEARCH)
		{
			this.resourceValue = resourceToDilithiumConversion.GetResourceValueByStorage(this.resourceType, this.percentOffset);
			this.packCost = resourceToDilithiumConversion.GetDilithiumValueByPack(this.resourceType, this.percentOffset).ToString();
			int num = this.resourceValue;
			this.afterDiscount = resourceToDilithiumConversion.GetPercentageBasedOnvalue(this.resourceType, num);
		}
	}

	public string code;

	public string title;

	public string packCost;

	private string chanceOfOfficers;

	public string description;

	public string productidIos;

	public string iapIdentifier;

	public string productidAndroid;

	public string hybridOfficerpackCode;

	public int childOrder;

	public int isDiscount;

	public int showInStore;

	public int resourceValue;

	public int discountPercentage;

	public int beforeDiscount;

	public int afterDiscount;

	public List<string> officerTypeList;

	public List<string> guaranteedOfficerTypeList;

	public SHOP_TYPE type;

	public ShipView.RESOURCE resourceType;

	/// <summary>
	/// Storage percentage read from packQuantity; it stays 0 for other pack types.
	/// </summary>
	private int percentOffset;
}
