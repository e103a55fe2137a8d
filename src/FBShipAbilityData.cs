/*
 * Holds one ship ability's settings as public fields with no methods, so every effect comes from
 * whatever code reads them; Serializable lets Unity serialize these fields inside a serialized
 * object.
 */
using UnityEngine;

[System.Serializable]
public class FBShipAbilityData
{
    public bool _isAbilityButton;
    public int _weaponType;

    /// <summary>
    /// The passive flag is independent of the button flag above; this class does not tie them
    /// together.
    /// </summary>
    public bool _isAbilityPassive;
    public int _increaseShortRangeVolleyHullDamage;
    public int _increaseLongRangeVolleyHullDamage;
    public int _increaseShortRangeVolleyShieldDamage;
    public int _increaseLongRangeVolleyShieldDamage;

    public int _increaseShortRangeVolleyOfficerDamage;
    public int _increaseLongRangeVolleyOfficerDamage;

    public int _increaseHullDamagePercentage;
    public int _increaseShieldDamagePercentage;
    public int _increaseOfficerDamagePercentage;
    public int _increaseHullMaxHealth;
    public int _increaseSheildMaxHealth;

    public int _increaseOfficerSlot;
    public int _increaseActionPoints;
    public int _reduceEnemyAPPerVolley;
    public int _shieldFirst;
    public int _hullFirst;
    public int _officerFirst;

    public int _ifShieldsDown;
    public int _ifOfficersDown;

    /// <summary>
    /// Nothing here keeps the current cooldown within the max; both start at zero until set.
    /// </summary>
    public int _cooldownTurns;
    public int _cooldownTurnsMax;
    public int _increaseVolleyCount;
    public int _reduceAP;
    public int _reduceMissileDamage;
    public int _divideDamageBetweenTargetShips;

    public int _afterLongRangeAttack;
    public int _noOfTurnsAbilityStays;

    public int _mineRange;
    public int _fighterRange;
}
