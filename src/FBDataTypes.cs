/*
 * Declares plain serializable data records with public fields and no behavior: a player record
 * owns a list of ship records, each ship holds a list of ShipAbility entries and a list of
 * assigned officer records, and each officer carries one FBOfficerAbilityData object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Serializable attribute lets Unity's serializers, such as JsonUtility and the inspector, read
/// and write these public fields, including the nested lists.
/// </summary>
[System.Serializable]
public class FBPlayerData
{
    //Player Data
    public string playerName;
    public string userName;
    public int playerRank;
    public string playerProfileImgCode;
    public List<FBShipInfo> shipsList;
}

[System.Serializable]
public class FBShipInfo
{
    //Ship Data
    public string shipCode;
    public string shipName;
    public bool shipOwner; //True is yes, false is no
    public int sightRange;
    public int shortRange;
    public int longRange;
    public int actionPoints;
    public int healthPoints;
    public int maxHealthPoints;
    public int bonusHealthPoints;
    public int shieldPoints;
    public int maxShieldPoints;
    public int bonusShieldPoints;
    public int phasarPoints;
    public int bonusPhaserPoints;
    public int diplomacySkillValue;
    public int combatSkillValue;
    public int scienceSkillValue;
    public int engineeringSkillValue;
    public int _weaponType;
    public int _volleyCount;
    public int _shortRangeVolleyHullDamage;
    public int _longRangeVolleyHullDamage;
    public int _shortRangeVolleyShieldDamage;
    public int _longRangeVolleyShieldDamage;
    public int _shortRangeVolleyOfficerDamage;
    public int _longRangeVolleyOfficerDamage;
    /// <summary>
    /// Despite its name, this list stores whole ShipAbility objects rather than code strings.
    /// </summary>
    public List<ShipAbility> shipAbilityCodeList;
    public List<PvPOfficerInfo> officersAssigned;
}


/// <summary>
/// Officer records nest inside ships through officersAssigned, so they serialize as part of each
/// ship.
/// </summary>
[System.Serializable]
public class PvPOfficerInfo
{
    //Officer Data
    public string code;
    public string officerName;
    public string abilityCode;
    public string abilityDataCode;
    public int health;
    public int maxHealth;
    public int diplomacySkill;
    public int combatSkill;
    public int scienceSkill;
    public int engineeringSkill;
    public int skillIncreaseValue;
    public FBOfficerAbilityData officerAbility;
}
