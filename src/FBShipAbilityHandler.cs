using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The fleet-battle ability rules (a plain singleton, FBShipAbilityHandler.Instance).
///
/// Ability data strings (ShipUpgradeData.upgradeability, OfficerAbilityData.abilityCode) are lists of
/// "CODE:value" entries separated by ',' or '#', with the short codes of Const (ABILITY_...): for
/// example "IHMH:20,CT:2". Entries with another code, or words without a value, carry nothing.
///
/// Ship abilities come in two kinds. A passive one (an installed ship upgrade) changes the ship's
/// stats: ApplyAbilityBasedLogic without a ship (FSShipStateMachine, when the upgrade finishes) adds
/// them to the saved ship, RemovePassiveAbility takes them off again, and in a battle only bots get
/// them applied (their ships come from the catalogue, not from the upgraded session). An active one
/// (an ability button) is used during the ship's turn: it costs its action points, starts its
/// cooldown, heals hull (IHMH) / shield (ISMH) or gives back action points (IAP), cloaks the ship
/// (191) and stays in the ship's ability list for NOTAS of the ship's turns (FBGameplayHandler counts
/// them down); the attack code (FBShipState) reads the list for the rest (181, 182, 188, 197, 198,
/// 200). Officer abilities work the same way with FBOfficerAbilityData.
/// </summary>
public class FBShipAbilityHandler
{
	private static FBShipAbilityHandler _instance;

	public static FBShipAbilityHandler Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FBShipAbilityHandler();
			}
			return _instance;
		}
	}

	/// <summary>
	/// A new record for one ship ability, read from its data string. Its cooldown starts at 0 (ready).
	/// </summary>
	public FBShipAbilityData GetAbilityData(string abilityData)
	{
		FBShipAbilityData data = new FBShipAbilityData();
		foreach (KeyValuePair<string, string> entry in ReadEntries(abilityData))
		{
			int value = ReadInt(entry.Value);
			switch (entry.Key)
			{
				case Const.ABILITY_WEAPON_TYPE: data._weaponType = value; break;
				case Const.ABILITY_IS_PASSIVE_ABILITY: data._isAbilityPassive = value == 1; break;
				case Const.ABILITY_INCREASE_SHORTRANGE_VOLLEYHULLDAMAGE: data._increaseShortRangeVolleyHullDamage = value; break;
				case Const.ABILITY_INCREASE_LONGRANGE_VOLLEYHULLDAMAGE: data._increaseLongRangeVolleyHullDamage = value; break;
				case Const.ABILITY_INCREASE_SHORTRANGE_VOLLEYSHIELDAMAGE: data._increaseShortRangeVolleyShieldDamage = value; break;
				case Const.ABILITY_INCREASE_LONGRANGE_VOLLEYSHIELDDAMAGE: data._increaseLongRangeVolleyShieldDamage = value; break;
				case Const.ABILITY_INCREASE_SHORTRANGE_VOLLEYOFFICERDAMAGE: data._increaseShortRangeVolleyOfficerDamage = value; break;
				case Const.ABILITY_INCREASE_LONGRANGE_VOLLEYOFFICERDAMAGE: data._increaseLongRangeVolleyOfficerDamage = value; break;
				case Const.ABILITY__INCREASE_HULLDAMAGE_PERCENTAGE: data._increaseHullDamagePercentage = value; break;
				case Const.ABILITY__INCREASE_SHIELDAMAGE_PERCENTAGE: data._increaseShieldDamagePercentage = value; break;
				case Const.ABILITY__INCREASE_OFFICERDAMAGE_PERCENTAGE: data._increaseOfficerDamagePercentage = value; break;
				case Const.ABILITY__INCREASE_HULLMAXHEALTH: data._increaseHullMaxHealth = value; break;
				case Const.ABILITY__INCREASE_SHIELDMAXHEALTH: data._increaseSheildMaxHealth = value; break;
				case Const.ABILITY_INCREASE_OFFICERSLOT: data._increaseOfficerSlot = value; break;
				case Const.ABILITY_INCREASE_ACTIONPOINT: data._increaseActionPoints = value; break;
				case Const.ABILITY_REDUCE_ENEMY_AP_PERVOLLEY: data._reduceEnemyAPPerVolley = value; break;
				case Const.ABILITY_SHIELD_FIRST: data._shieldFirst = value; break;
				case Const.ABILITY_HULL_FIRST: data._hullFirst = value; break;
				case Const.ABILITY_OFFICER_FIRST: data._officerFirst = value; break;
				case Const.ABILITY_IS_SHIELD_DOWN: data._ifShieldsDown = value; break;
				case Const.ABILITY_IS_OFFICER_DOWN: data._ifOfficersDown = value; break;
				case Const.ABILITY_COOLDOWN_TURNS: data._cooldownTurnsMax = value; break;
				case Const.ABILITY__INCREASE_VOLLEYCOUNT: data._increaseVolleyCount = value; break;
				case Const.ABILITY_REDUCE_AP: data._reduceAP = value; break;
				case Const.ABILITY_REDUCE_MISSILE_DAMAGE: data._reduceMissileDamage = value; break;
				case Const.ABILITY_DIVIDE_DAMAGE_BETWEEN_TARGETSHIPS: data._divideDamageBetweenTargetShips = value; break;
				case Const.ABILITY_AFTER_LONG_RANGE_ATTACK: data._afterLongRangeAttack = value; break;
				case Const.ABILITY_ABILITYTURNCOUNT:
				case Const.ABILITY__NO_OF_TURN_ABILITYSTAYS: data._noOfTurnsAbilityStays = value; break;
				case Const.ABILITY_MINE_RANGE: data._mineRange = value; break;
				case Const.ABILITY_FIGHTER_RANGE: data._fighterRange = value; break;
			}
		}
		return data;
	}

	/// <summary>
	/// A new record for one officer ability. The officer's skill increase raises each of the ability's
	/// percentages that is set (for example 10 % with an increase of 5 gives 15 %).
	/// </summary>
	public FBOfficerAbilityData GetOfficerAbilityData(string abilityData, int skillIncreaseValue = 0)
	{
		FBOfficerAbilityData data = new FBOfficerAbilityData();
		data._rewards = "0";
		foreach (KeyValuePair<string, string> entry in ReadEntries(abilityData))
		{
			int value = ReadInt(entry.Value);
			switch (entry.Key)
			{
				case Const.ABILITY__INCREASE_HULLDAMAGE_PERCENTAGE: data._hullPercentage = value; break;
				case Const.ABILITY__INCREASE_SHIELDAMAGE_PERCENTAGE: data._shieldPercentage = value; break;
				case Const.ABILITY__INCREASE_OFFICERDAMAGE_PERCENTAGE: data._officerHealthPercentage = value; break;
				case Const.ABILITY_ABILITYTURNCOUNT:
				case Const.ABILITY__NO_OF_TURN_ABILITYSTAYS: data._noOfTurns = value; break;
				case Const.ABILITY_COOLDOWN_TURNS: data._coolDownTurnsMax = value; break;
				case Const.ABILITY_DIPLOMACY_VALUE: data._diplomacyPoints = value; break;
				case Const.ABILITY_INCREASE_ACTIONPOINT: data._actionPoints = value; break;
				case Const.ABILITY_REWARD: data._rewards = value.ToString(); break;
			}
		}
		if (skillIncreaseValue != 0)
		{
			if (data._hullPercentage != 0) data._hullPercentage += skillIncreaseValue;
			if (data._shieldPercentage != 0) data._shieldPercentage += skillIncreaseValue;
			if (data._officerHealthPercentage != 0) data._officerHealthPercentage += skillIncreaseValue;
		}
		return data;
	}

	/// <summary>
	/// Without a ship (fbsm null): the passive upgrade described by abilityData is added to the saved
	/// ship shipCode. With a ship: the ability is used in the battle (see the class comment); isBot
	/// marks a bot ship, which also takes the stats of its passive abilities.
	/// </summary>
	public void ApplyAbilityBasedLogic(ShipAbility ability, FBShipStateMachine fbsm, string abilityData, string shipCode, bool isBot)
	{
		if (fbsm == null)
		{
			ShipSessionData ship = SessionShipSavedData.Instance().getShipData(shipCode);
			if (ship == null)
				return;
			ChangeShipStats(ship, GetAbilityData(abilityData), 1);
			SessionShipSavedData.Instance().UpdateShipData(ship.code, ship, true);
			return;
		}

		string key = ((int)ability).ToString();
		ShipUpgradeData upgradeData;
		bool hasUpgradeData = GameInfoController.Instance().GetShipUpgradeDataDict().TryGetValue("o" + key, out upgradeData);
		if (string.IsNullOrEmpty(abilityData) && hasUpgradeData)
		{
			abilityData = upgradeData.upgradeability;
		}

		// A fresh record restarts the ability's turn count; the flags stay as the ship's list set them.
		FBShipAbilityData data = GetAbilityData(abilityData);
		FBShipAbilityData previous;
		if (fbsm._shipAbilityDict != null && fbsm._shipAbilityDict.TryGetValue(key, out previous))
		{
			data._isAbilityButton = previous._isAbilityButton;
			data._isAbilityPassive = previous._isAbilityPassive;
		}
		else if (hasUpgradeData)
		{
			data._isAbilityButton = upgradeData.isAbilityButton;
			data._isAbilityPassive = upgradeData.isPassiveAbility;
		}
		if (fbsm._shipAbilityDict != null)
		{
			fbsm._shipAbilityDict[key] = data;
		}

		if (!fbsm._appliedShipAbilityList.Contains(ability))
		{
			fbsm._appliedShipAbilityList.Add(ability);
		}

		if (data._isAbilityPassive)
		{
			if (isBot)
			{
				ChangeBattleShipStats(fbsm, data);
			}
			return;
		}

		// An ability button: its cost, its cooldown and its one-off effects.
		if (hasUpgradeData && upgradeData.actionPoints > 0)
		{
			fbsm.UpdatePlayerStepCount(upgradeData.actionPoints);
		}
		data._cooldownTurns = data._cooldownTurnsMax;

		if (data._increaseHullMaxHealth > 0)
		{
			fbsm.AddHealth(data._increaseHullMaxHealth);
		}
		if (data._increaseSheildMaxHealth > 0)
		{
			fbsm.AddShield(data._increaseSheildMaxHealth);
		}
		if (data._increaseActionPoints > 0)
		{
			GiveBackActionPoints(fbsm, data._increaseActionPoints);
		}

		if (ability == ShipAbility.ABILITY_191)
		{
			// Cloaked for the given number of the ship's turns (at least the next one), or until it
			// attacks (FBShipStateMachine.StartAttack).
			fbsm.invisiblePerTurn = data._noOfTurnsAbilityStays > 0 ? data._noOfTurnsAbilityStays : 1;
			fbsm.CloakOrDeCloakShip(true);
		}
	}

	/// <summary>
	/// An officer ability used in the battle: its cost, its cooldown and its turn count are started
	/// and its one-off effects applied; the attack and move code read the ship's officer ability list
	/// for the rest (201, 205, 211, 212, 213, 215, 217, 218). 202 starts the nanite swarm behind the
	/// moving ship.
	/// </summary>
	public void ApplyOfficerAbilityBasedLogic(OfficerAbility ability, FBShipStateMachine fbsm, bool isBot)
	{
		if (fbsm == null)
			return;

		PvPOfficerInfo officerInfo = null;
		string abilityKey = string.Empty;
		foreach (KeyValuePair<string, PvPOfficerInfo> pair in fbsm._officersAssignedDict)
		{
			if (pair.Key.Length > 1 && pair.Key.Substring(1) == ((int)ability).ToString())
			{
				officerInfo = pair.Value;
				abilityKey = pair.Key;
				break;
			}
		}

		FBOfficerAbilityData data;
		if (officerInfo != null)
		{
			data = GetOfficerAbilityData(officerInfo.abilityDataCode, officerInfo.skillIncreaseValue);
			officerInfo.officerAbility = data;
		}
		else
		{
			data = GetOfficerAbilityData(string.Empty);
		}

		if (!fbsm._officerAbilityList.Contains(ability))
		{
			fbsm._officerAbilityList.Add(ability);
		}
		if (!fbsm._appliedOfficerAbilityList.Contains(ability))
		{
			fbsm._appliedOfficerAbilityList.Add(ability);
		}

		OfficerAbilityData officerAbilityData;
		if (!isBot && GameInfoController.Instance().GetofficerAbilityDataDict().TryGetValue(abilityKey, out officerAbilityData) && officerAbilityData.actionPoints > 0)
		{
			fbsm.UpdatePlayerStepCount(officerAbilityData.actionPoints);
		}
		data._coolDownTurns = data._coolDownTurnsMax;

		if (data._actionPoints > 0)
		{
			GiveBackActionPoints(fbsm, data._actionPoints);
		}

		if (ability == OfficerAbility.ABILITY_202)
		{
			fbsm.shouldEmitNaniteSwarm = true;
		}
	}

	/// <summary>
	/// Takes the stats of a passive upgrade off a saved ship (the reverse of ApplyAbilityBasedLogic
	/// without a ship). The caller saves the ship.
	/// </summary>
	public void RemovePassiveAbility(ShipAbility ability, string abilityData, ShipSessionData ship)
	{
		if (ship == null)
			return;
		ChangeShipStats(ship, GetAbilityData(abilityData), -1);
	}

	/// <summary>
	/// The living ship of the list that is nearest to the ship whose turn it is (or the first living
	/// one when no ship is active). Null when none is alive.
	/// </summary>
	public FBShipStateMachine GetNearestEnemy(List<FBShipStateMachine> enemies)
	{
		if (enemies == null)
			return null;

		Vector3 from = Vector3.zero;
		bool hasOrigin = false;
		FBGameplayHandler handler = FBGameplayHandler.Instance();
		if (handler != null && handler._currentPlayerGo != null)
		{
			from = handler._currentPlayerGo.transform.position;
			hasOrigin = true;
		}

		FBShipStateMachine nearest = null;
		float best = float.MaxValue;
		for (int i = 0; i < enemies.Count; i++)
		{
			FBShipStateMachine enemy = enemies[i];
			if (enemy == null || enemy._isDead || enemy.GetHealthPoints() <= 0 || !enemy.gameObject.activeInHierarchy)
				continue;
			if (!hasOrigin)
				return enemy;
			float distance = Vector3.Distance(from, enemy.transform.position);
			if (distance < best)
			{
				best = distance;
				nearest = enemy;
			}
		}
		return nearest;
	}

	// Adds (sign 1) or removes (sign -1) the stats of a passive upgrade on a saved ship.
	private void ChangeShipStats(ShipSessionData ship, FBShipAbilityData data, int sign)
	{
		ship.maxHullValue += sign * data._increaseHullMaxHealth;
		ship.hullValue = Mathf.Clamp(ship.hullValue + sign * data._increaseHullMaxHealth, 0, ship.maxHullValue);
		ship.maxShieldValue += sign * data._increaseSheildMaxHealth;
		ship.shieldValue = Mathf.Clamp(ship.shieldValue + sign * data._increaseSheildMaxHealth, 0, ship.maxShieldValue);
		ship.officerSlots += sign * data._increaseOfficerSlot;
		ship.actionPoints += sign * data._increaseActionPoints;
		ship.hullDamageForShortRangeVolley += sign * data._increaseShortRangeVolleyHullDamage;
		ship.hullDamageForLongRangeVolley += sign * data._increaseLongRangeVolleyHullDamage;
		ship.shieldDamageForShortRangeVolley += sign * data._increaseShortRangeVolleyShieldDamage;
		ship.shieldDamageForLongRangeVolley += sign * data._increaseLongRangeVolleyShieldDamage;
		ship.officerDamageForShortRangeVolley += sign * data._increaseShortRangeVolleyOfficerDamage;
		ship.officerDamageForLongRangeVolley += sign * data._increaseLongRangeVolleyOfficerDamage;
		ship._volleyCount += sign * data._increaseVolleyCount;
	}

	// The stats of a passive upgrade on a ship in the battle (bots).
	private void ChangeBattleShipStats(FBShipStateMachine fbsm, FBShipAbilityData data)
	{
		fbsm._maxHealthPoints += data._increaseHullMaxHealth;
		fbsm._healthPoints += data._increaseHullMaxHealth;
		fbsm._maxShieldPoints += data._increaseSheildMaxHealth;
		fbsm._shieldPoints += data._increaseSheildMaxHealth;
		if (data._increaseActionPoints != 0)
		{
			fbsm.SetPlayerMaxStepCount(fbsm.GetMaxStepCount() + data._increaseActionPoints);
		}
		fbsm._hullDamageShortRange += data._increaseShortRangeVolleyHullDamage;
		fbsm._hullDamageLongRange += data._increaseLongRangeVolleyHullDamage;
		fbsm._shieldDamageShortRange += data._increaseShortRangeVolleyShieldDamage;
		fbsm._shieldDamageLongRange += data._increaseLongRangeVolleyShieldDamage;
		fbsm._officerDamagerShortRange += data._increaseShortRangeVolleyOfficerDamage;
		fbsm._officerDamagerLongRange += data._increaseLongRangeVolleyOfficerDamage;
		fbsm._volleyCount += data._increaseVolleyCount;
		if (fbsm._healthBar != null && fbsm._maxHealthPoints > 0)
		{
			fbsm.UpdateHealthBar();
		}
		if (fbsm._shieldBar != null && fbsm._maxShieldPoints > 0)
		{
			fbsm.UpdateShieldBar();
		}
	}

	// Points already spent this turn are given back, down to none spent.
	private void GiveBackActionPoints(FBShipStateMachine fbsm, int points)
	{
		int spent = fbsm.GetPlayerStepCount() - points;
		if (spent < 0)
			spent = 0;
		fbsm.SetPlayerStepCount(spent);
		fbsm.enableActionPoints();
		fbsm.UpdateActionPointsBar();
	}

	private static List<KeyValuePair<string, string>> ReadEntries(string abilityData)
	{
		List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();
		if (string.IsNullOrEmpty(abilityData))
			return entries;
		string[] parts = abilityData.Split(new char[] { ',', '#' });
		for (int i = 0; i < parts.Length; i++)
		{
			int colon = parts[i].IndexOf(':');
			if (colon <= 0)
				continue;
			entries.Add(new KeyValuePair<string, string>(parts[i].Substring(0, colon).Trim(), parts[i].Substring(colon + 1).Trim()));
		}
		return entries;
	}

	private static int ReadInt(string text)
	{
		int value;
		int.TryParse(text, out value);
		return value;
	}
}
