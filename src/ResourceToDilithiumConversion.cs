/*
 * Converts between dilithium and the command, research and power resources, using a formula read
 * once from master values at construction. The formula gives a markup percentage and, for each
 * resource, how many units one dilithium is worth. Current storage totals come from the Hud.
 * Amounts taken as a percent of storage are priced at the base rate plus the markup, while
 * GetDilithiumFromResources uses the base rates alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResourceToDilithiumConversion
{
	/// <summary>
	/// Formula values by key, filled once by InitSKValues; every later read assumes all four keys
	/// exist.
	/// </summary>
	private Dictionary<ResourceToDilithiumConversion.SK_DATA_KEY, int> baseSK_Data;

	public ResourceToDilithiumConversion()
	{
		this.InitSKValues();
	}

	private void InitSKValues()
	{
		this.baseSK_Data = new Dictionary<ResourceToDilithiumConversion.SK_DATA_KEY, int>();
		// The master value must hold at least four '#'-separated fields, in the order percentage,
		// command, research, power. Fewer fields throws, and a field that fails to parse is stored
		// as 0.
		string stringMasterValueBasedOnKey = MVController.Instance().getStringMasterValueBasedOnKey("DilithiumResourceFormula");
		string[] formulaParts = stringMasterValueBasedOnKey.Split(new char[]
		{
			'#'
		});
		int percentageValue = 0;
		int commandValue = 0;
		int researchValue = 0;
		int powerValue = 0;
		int.TryParse(formulaParts[0], out percentageValue);
		int.TryParse(formulaParts[1], out commandValue);
		int.TryParse(formulaParts[2], out researchValue);
		int.TryParse(formulaParts[3], out powerValue);
		this.baseSK_Data.Add(ResourceToDilithiumConversion.SK_DATA_KEY.PERCENTAGE, percentageValue);
		this.baseSK_Data.Add(ResourceToDilithiumConversion.SK_DATA_KEY.COMMAND, commandValue);
		this.baseSK_Data.Add(ResourceToDilithiumConversion.SK_DATA_KEY.RESEARCH, researchValue);
		this.baseSK_Data.Add(ResourceToDilithiumConversion.SK_DATA_KEY.POWER, powerValue);
	}

	/// <summary>
	/// Returns the given percent of the current storage total, truncated; for example, 20 percent
	/// of 5000 is 1000.
	/// </summary>
	public int GetResourceValueByStorage(ShipView.RESOURCE resourceType, float percentage)
	{
		int eachCurrentStorageCapacity = this.GetEachCurrentStorageCapacity(resourceType);
		return this.GetValuebyPercentage(percentage, eachCurrentStorageCapacity);
	}

	/// <summary>
	/// Prices a percent-of-storage amount in dilithium by dividing it by the marked-up rate and
	/// rounding. For example, 1000 units at base 100 with a 10 percent markup gives 1000 / 110 =
	/// 9.09, so 9.
	/// </summary>
	public int GetDilithiumValueByPack(ShipView.RESOURCE resourceType, float percentage)
	{
		int result = 0;
		int eachCurrentStorageCapacity = this.GetEachCurrentStorageCapacity(resourceType);
		int dilithiumToResourceValueOnPercent = this.GetDilithiumToResourceValueOnPercent(resourceType);
		int resourceValueByStorage = this.GetResourceValueByStorage(resourceType, percentage);
		result = (int)Mathf.Round((float)resourceValueByStorage / (float)dilithiumToResourceValueOnPercent);
		return result;
	}

	/// <summary>
	/// Inverse of GetResourceValueByStorage, truncated: 1000 out of 5000 gives 20.
	/// </summary>
	public int GetPercentageBasedOnvalue(ShipView.RESOURCE resourceType, float value)
	{
		float resourcePercentage = 0f;
		int eachCurrentStorageCapacity = this.GetEachCurrentStorageCapacity(resourceType);
		resourcePercentage = value / (float)eachCurrentStorageCapacity * 100f;
		return (int)resourcePercentage;
	}

	/// <summary>
	/// Base rate plus the configured percentage of it, truncated; for example, base 100 with 10
	/// percent gives 110.
	/// </summary>
	private int GetDilithiumToResourceValueOnPercent(ShipView.RESOURCE type)
	{
		float percentage = (float)this.baseSK_Data[ResourceToDilithiumConversion.SK_DATA_KEY.PERCENTAGE];
		int baseOneDilithiumToResourceValue = this.GetBaseOneDilithiumToResourceValue(type);
		int valuebyPercentage = this.GetValuebyPercentage(percentage, baseOneDilithiumToResourceValue);
		int result = baseOneDilithiumToResourceValue + valuebyPercentage;
		return result;
	}

	/// <summary>
	/// Any type other than command, research or power gives 0.
	/// </summary>
	private int GetEachCurrentStorageCapacity(ShipView.RESOURCE type)
	{
		int result = 0;
		switch (type)
		{
		case ShipView.RESOURCE.COMMAND:
			result = Hud.Instance()._commandTotal;
			break;
		case ShipView.RESOURCE.RESEARCH:
			result = Hud.Instance()._researchTotal;
			break;
		case ShipView.RESOURCE.POWER:
			result = Hud.Instance()._powerTotal;
			break;
		}
		return result;
	}

	private int GetBaseOneDilithiumToResourceValue(ShipView.RESOURCE type)
	{
		int result = 0;
		switch (type)
		{
		case ShipView.RESOURCE.COMMAND:
			result = this.baseSK_Data[ResourceToDilithiumConversion.SK_DATA_KEY.COMMAND];
			break;
		case ShipView.RESOURCE.RESEARCH:
			result = this.baseSK_Data[ResourceToDilithiumConversion.SK_DATA_KEY.RESEARCH];
			break;
		case ShipView.RESOURCE.POWER:
			result = this.baseSK_Data[ResourceToDilithiumConversion.SK_DATA_KEY.POWER];
			break;
		}
		return result;
	}

	/// <summary>
	/// The cast truncates toward zero; for example, 15 percent of 333 is 49.95, which gives 49.
	/// </summary>
	private int GetValuebyPercentage(float percentage, int TotalValue)
	{
		int result = 0;
		try
		{
			result = (int)(percentage * (float)TotalValue / 100f);
		}
		catch (Exception)
		{
		}
		return result;
	}

	/// <summary>
	/// Sums each amount divided by its base rate, with no markup, and rounds to the nearest whole
	/// number. For example, 260 command at 100 per dilithium gives 2.6, which rounds to 3. The
	/// result is at least 1 even when every amount is zero.
	/// </summary>
	public int GetDilithiumFromResources(int command, int research, int power)
	{
		float dilithiumTotal = 0f;
		dilithiumTotal += (float)command / (float)this.baseSK_Data[ResourceToDilithiumConversion.SK_DATA_KEY.COMMAND];
		dilithiumTotal += (float)research / (float)this.baseSK_Data[ResourceToDilithiumConversion.SK_DATA_KEY.RESEARCH];
		dilithiumTotal += (float)power / (float)this.baseSK_Data[ResourceToDilithiumConversion.SK_DATA_KEY.POWER];
		int dilithium = Mathf.RoundToInt(dilithiumTotal);
		if (dilithium < 1)
		{
			dilithium = 1;
		}
		return dilithium;
	}

	/// <summary>
	/// Keys for the four formula fields, matching their order in the master value.
	/// </summary>
	private enum SK_DATA_KEY
	{
		PERCENTAGE,
		COMMAND,
		RESEARCH,
		POWER
	}
}
