/*
 * Holds an officer ability's values as plain public fields with no logic; Unity can serialize
 * them.
 */
using UnityEngine;

[System.Serializable]
public class FBOfficerAbilityData
{
    public int _hullPercentage;
    public int _shieldPercentage;
    public int _officerHealthPercentage;
    public int _noOfTurns;
    public int _coolDownTurns;
    public int _coolDownTurnsMax;
    public int _diplomacyPoints;
    public int _actionPoints;
    public string _rewards;
}
