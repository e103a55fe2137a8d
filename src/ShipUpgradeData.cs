/*
 * Holds one ship upgrade's definition, read field by field from a parsed Hashtable.
 */
using System.Collections;
using UnityEngine;

public struct ShipUpgradeData
{
	public string code;
	public string label;
	public string description;
	public int unlockLevelNumber;
	public string upgradeability;
	public string abilityProperties;
	public int actionPoints;
	public Cost upgradeCost;
	public Cost unlockCost;
	public bool isPassiveAbility;
	public bool isAbilityButton;
	public ShipUpgradeData(Hashtable shipUpgradeData)
	{
		this.code = shipUpgradeData["code"].ToString();
		this.label = shipUpgradeData["label"].ToString();
		this.description = shipUpgradeData["description"].ToString();
		this.upgradeability = shipUpgradeData["upgradeability"].ToString();
		// Always starts at zero; nothing in the constructor reads it.
		this.actionPoints = 0;
		// Both costs come from the first entry of the "cost" list: upgradeCost from its "cost"
		// table and unlockCost from its "unlock" table.
		ArrayList temp1 = shipUpgradeData["cost"] as ArrayList;
		Hashtable temp2 = temp1[0] as Hashtable;
		this.upgradeCost = new Cost(temp2["cost"] as Hashtable);
		ArrayList temp3 = shipUpgradeData["cost"] as ArrayList;
		Hashtable temp4 = temp3[0] as Hashtable;
		this.unlockCost = new Cost(temp4["unlock"] as Hashtable);
		// int.Parse throws if level_id is not a whole number.
		this.unlockLevelNumber = int.Parse(shipUpgradeData["level_id"].ToString());
		// Only the string "1" counts as true.
		this.isPassiveAbility = (shipUpgradeData["ispassive"].ToString() == "1");
		this.isAbilityButton = (shipUpgradeData["isabilitybutton"].ToString() == "1");
		this.abilityProperties = shipUpgradeData["abilityCode"].ToString();
	}
}
