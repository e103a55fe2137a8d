/*
 * Holds one officer ability parsed from a Hashtable. Each of the six keys read must be present,
 * since ToString on a missing entry throws, and actionPoints always starts at 0.
 */
using System.Collections;
using UnityEngine;

public struct OfficerAbilityData
{
    public OfficerAbilityData(Hashtable officerAbilityData)
    {
        code = officerAbilityData["code"].ToString();
        label = officerAbilityData["label"].ToString();
        description = officerAbilityData["description"].ToString();
        abilityCode = officerAbilityData["abilityCode"].ToString();
        actionPoints = 0;
        // The ispassive value must parse as an integer: "1" gives true, "0" or "2" give false, and
        // a non-numeric value throws FormatException.
        isPassiveAbility = int.Parse(officerAbilityData["ispassive"].ToString()) == 1;
        abilityProperties = officerAbilityData["ability"].ToString();
    }
    public string code;
    public string label;
    public string description;
    public string abilityCode;
    public string abilityProperties;
    public int actionPoints;
    public bool isPassiveAbility;
}
