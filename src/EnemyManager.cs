using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The computer-run characters of the away mission: aliens (oc6), lifeforms (oc9) and injured
/// NPCs (oc17) of the map's "Entities" layer, the code naming the interactible record and the
/// prefab. A plain class like PlayerManager: AMManager.InIt calls Start, AMManager.Update calls
/// Update every frame and AMManager.Destroy calls Destroy. It runs the turn of the active enemy
/// (EnemyActionState) and keeps the per-race counts that the objectives read: totals at spawn,
/// injured totals, healed, befriended and defeated counts.
/// </summary>
public class EnemyManager
{
	private static EnemyManager _instance;

	public List<GameObject> _enemyList;
	public List<GameObject> _alliedEnemyList;
	public EnemyStateMachine _currentEnemy;
	public GameObject _currentEnemyObj;
	public GameObject enemyObjToCenter;
	public GameObject _bulletAnim;

	public int MAX_ENEMY_STEPS = 5;

	#region per-race counters
	public int andorianTotalCount, apuTotalCount, bajoranTotalCount, borgTotalCount, ferengiTotalCount, klingonTotalCount;
	public int talosianTotalCount, vulcanTotalCount, orionTotalCount, gornTotalCount, qualariTotalCount, lifeformTotalCount;

	public int injuredAndorianTotalCount, injuredAPUTotalCount, injuredBajoranTotalCount, injuredBorgTotalCount, injuredFerengiTotalCount, injuredKlingonTotalCount;
	public int injuredTalosianTotalCount, injuredVulcanTotalCount, injuredOrionTotalCount, injuredGornTotalCount, injuredQualariTotalCount;

	public int healedAndorianCount, healedAPUCount, healedBajoranCount, healedBorgCount, healedFerengiCount, healedKlingonCount;
	public int healedTalosianCount, healedVulcanCount, healedOrionCount, healedGornCount, healedQualariCount;

	public int andorianFriendCount, apuFriendCount, bajoranFriendCount, borgFriendCount, ferengiFriendCount, klingonFriendCount;
	public int talosianFriendCount, vulcanFriendCount, orionFriendCount, gornFriendCount, qualariFriendCount;

	public int andorianDefeatCount, apuDefeatCount, bajoranDefeatCount, borgDefeatCount, ferengiDefeatCount, klingonDefeatCount;
	public int talosianDefeatCount, vulcanDefeatCount, orionDefeatCount, gornDefeatCount, qualariDefeatCount, lifeformDefeatCount;

	// Lifeforms hit so far (two hits turn every lifeform hostile), neutralised by science, and
	// understood by diplomacy.
	public int lifeformAttackCount;
	public int lifeformNeutraliseCount;
	public int lifeformUnderstandCount;
	#endregion

	public static EnemyManager Instance()
	{
		if (_instance == null)
		{
			_instance = new EnemyManager();
		}
		return _instance;
	}

	/// <summary>
	/// Places every enemy of the map on its tile, hidden under the fog until an officer sees it.
	/// The list order is the map order, which the saved enemy states are matched by.
	/// </summary>
	public void Start()
	{
		_enemyList = new List<GameObject>();
		_alliedEnemyList = new List<GameObject>();
		_currentEnemy = null;
		_currentEnemyObj = null;
		enemyObjToCenter = null;

		Transform listOfEntities = AMManager.Instance().currentAMMapObject.transform.GetChild(0).Find("Entities");
		for (int i = 0; i < listOfEntities.childCount; i++)
		{
			EntityInfo info = listOfEntities.GetChild(i).GetComponent<EntityInfo>();
			if (info == null)
				continue;
			string category = info._entityCategoryCode;
			if (category != "oc6" && category != "oc9" && category != "oc17")
				continue;

			SpawnEnemy(info, GameInfoController.Instance().GetInteractibleDataDict()[info._entityCode]);
		}
	}

	private void SpawnEnemy(EntityInfo info, InteractibleData data)
	{
		GameObject tile = AMManager.Instance().getNode(info._row, info._col).gameObject;
		GameObject enemy = (GameObject)Object.Instantiate(ResourceDatabase.Instance().GetPrefab(info._entityCode));
		enemy.name = info._entityCategoryCode + "#" + info._entityCode + "#" + _enemyList.Count;
		enemy.transform.SetParent(AMManager.Instance().currentAMMapObject.transform.GetChild(0), true);
		enemy.transform.position = tile.transform.position + Const.AM_ENEMY_OFFSET;

		EnemyStateMachine esm = enemy.GetComponent<EnemyStateMachine>();
		esm.enemyIndex = _enemyList.Count;
		esm.code = data.code;
		esm.label = data.label;
		esm.labelShort = data.labelShort;
		esm.description = data.description;
		esm.categoryCode = data.categoryCode;
		esm.action1 = (ActionType)data.action1;
		esm.action2 = (ActionType)data.action2;
		esm.action1SkillPoints = data.action1SkillPoints;
		esm.action2SkillPoints = data.action2SkillPoints;
		esm.action1Description = data.action1Description;
		esm.action2Description = data.action2Description;
		esm.action1Points = data.action1Points;
		esm.action2Points = data.action2Points;
		esm.phaserPoints = data.phaserPoints;
		esm._enemyRace = data.race;
		esm._enemyRaceName = data.labelShort;
		esm.SetRaceType(data.race);
		esm._maxHealth = data.healthPoints;
		esm.SetHealth(data.healthPoints);
		esm.SetMaxStepCount(MAX_ENEMY_STEPS);
		esm.setAIType((EnemyStateMachine.AIType)Mathf.Clamp(data.difficulty, 0, (int)EnemyStateMachine.AIType.Hard));
		esm.enemyCurrentTile = tile;

		// The subtype must be known before the machine's Start registers its states.
		if (info._entityCategoryCode == "oc17")
		{
			esm._subType = EnemyStateMachine.SubType.InjuredNPC;
			esm._actualSubType = EnemyStateMachine.ActualSubType.InjuredNPC;
		}
		else if (esm._enemyRaceType == EnemyStateMachine.RaceType.Lifeform)
		{
			esm._subType = EnemyStateMachine.SubType.Lifeform;
			esm._actualSubType = EnemyStateMachine.ActualSubType.Lifeform;
		}
		else if (data.isHostile == 1)
		{
			esm._subType = EnemyStateMachine.SubType.Hostile;
			esm._actualSubType = EnemyStateMachine.ActualSubType.Hostile;
		}
		else
		{
			esm._subType = EnemyStateMachine.SubType.NeturalNPC;
			esm._actualSubType = EnemyStateMachine.ActualSubType.NeturalNPC;
		}

		esm.AddRange(enemy, data.sightRange, true);
		esm.AddRange(enemy, 1, false);
		esm.addPopupActionButton(enemy);
		AMManager.Instance().AddSpeechBubble(enemy.transform);
		AMManager.Instance().AddTargetIcon(enemy.transform);

		// Hidden under the fog until PlayerSightRange reveals it.
		AMManager.Instance().enableSpriteRenderers(enemy, false);
		UnityEngine.UI.Image[] images = enemy.GetComponentsInChildren<UnityEngine.UI.Image>();
		for (int i = 0; i < images.Length; i++)
		{
			images[i].enabled = false;
		}

		tile.tag = Const.NONWALKABLE;
		_enemyList.Add(enemy);
		if (esm._subType == EnemyStateMachine.SubType.AlliedNPC)
		{
			_alliedEnemyList.Add(enemy);
		}
		CountEnemy(esm);
	}

	private void CountEnemy(EnemyStateMachine esm)
	{
		bool injured = esm._subType == EnemyStateMachine.SubType.InjuredNPC;
		switch (esm._enemyRaceType)
		{
		case EnemyStateMachine.RaceType.Andorian: andorianTotalCount++; if (injured) injuredAndorianTotalCount++; break;
		case EnemyStateMachine.RaceType.APU: apuTotalCount++; if (injured) injuredAPUTotalCount++; break;
		case EnemyStateMachine.RaceType.Bajoran: bajoranTotalCount++; if (injured) injuredBajoranTotalCount++; break;
		case EnemyStateMachine.RaceType.Borg: borgTotalCount++; if (injured) injuredBorgTotalCount++; break;
		case EnemyStateMachine.RaceType.Ferengi: ferengiTotalCount++; if (injured) injuredFerengiTotalCount++; break;
		case EnemyStateMachine.RaceType.Klingon: klingonTotalCount++; if (injured) injuredKlingonTotalCount++; break;
		case EnemyStateMachine.RaceType.Talosian: talosianTotalCount++; if (injured) injuredTalosianTotalCount++; break;
		case EnemyStateMachine.RaceType.Vulcan: vulcanTotalCount++; if (injured) injuredVulcanTotalCount++; break;
		case EnemyStateMachine.RaceType.Orion: orionTotalCount++; if (injured) injuredOrionTotalCount++; break;
		case EnemyStateMachine.RaceType.Gorn: gornTotalCount++; if (injured) injuredGornTotalCount++; break;
		case EnemyStateMachine.RaceType.Qualari: qualariTotalCount++; if (injured) injuredQualariTotalCount++; break;
		case EnemyStateMachine.RaceType.Lifeform: lifeformTotalCount++; break;
		}
	}

	/// <summary>
	/// Runs every frame from AMManager.Update. Nothing is polled here: an enemy's turn runs in its
	/// own state machine, and a current enemy that was destroyed is dropped.
	/// </summary>
	public void Update()
	{
		if (_currentEnemyObj == null)
		{
			_currentEnemy = null;
		}
	}

	/// <summary>
	/// Starts an enemy's turn: it becomes the current enemy, the camera follows it and its idle
	/// state asks for actions until its steps are spent (EnemyStateMachine.HasActionPoints).
	/// </summary>
	public void ActivateEnemy(EnemyStateMachine esm)
	{
		if (esm == null)
			return;
		_currentEnemy = esm;
		enemyObjToCenter = _currentEnemyObj = esm.gameObject;
		CameraFollowPlayer.getInstance().SetTarget(_currentEnemyObj, "Enemy");

		esm.SetEnemyActiveStatus(true);
		esm.SetStepCountDefaultOrMax(0);
		esm.EnableHealthBar(true);
		esm.changeSelectionCircle(true);
		esm._enemyAction = EnemyStateMachine.AIAction.None;
		if (!esm.IsCurrentState<EnemyStateIdle>())
		{
			esm.ChangeState<EnemyStateIdle>();
		}
	}

	/// <summary>
	/// Carries out the action the active enemy's AI chose (HasActionPoints): move, attack the
	/// target in range through the attack close-up, heal, or idle away the rest of the turn.
	/// </summary>
	public void EnemyActionState()
	{
		EnemyStateMachine esm = _currentEnemy;
		if (esm == null)
			return;

		switch (esm._enemyAction)
		{
		case EnemyStateMachine.AIAction.Move:
			esm.ChangeState<EnemyStateMove>();
			break;
		case EnemyStateMachine.AIAction.Attack:
			StartAttack(esm);
			break;
		case EnemyStateMachine.AIAction.Heal:
			esm.ChangeState<EnemyStateHeal>();
			break;
		case EnemyStateMachine.AIAction.Idle:
			esm.UpdateStepsCount(esm.GetMaxStepCount() - esm.GetStepsCount());
			if (!esm.IsCurrentState<EnemyStateIdle>())
			{
				esm.ChangeState<EnemyStateIdle>();
			}
			break;
		}
	}

	private void StartAttack(EnemyStateMachine esm)
	{
		GameObject target = esm.GetAttackableGO();
		if (target == null)
		{
			// Nobody to shoot: a hostile enemy closes in, anything else ends its turn.
			if (esm._subType == EnemyStateMachine.SubType.Hostile)
			{
				esm.SetEnemyAction(EnemyStateMachine.AIAction.Move);
				esm.ChangeState<EnemyStateMove>();
			}
			else
			{
				esm.UpdateStepsCount(esm.GetMaxStepCount());
				esm.SetEnemyAction(EnemyStateMachine.AIAction.None);
				esm.HasActionPoints();
			}
			return;
		}

		// Attack mode holds the range triggers still until the attack has faded out
		// (EnemyStateAttackFadeOut returns to idle).
		AMManager.Instance().amsm.ChangeState<AMStateAttack>();

		PlayerManager pm = PlayerManager.Instance();
		if (esm._subType == EnemyStateMachine.SubType.AlliedNPC)
		{
			// An ally shoots from the officer's side of the close-up at an enemy.
			pm._attackAnimPlayerGO = esm.gameObject;
			pm._attackAnimEnemyGO = target;
			pm.AttackFade(esm.gameObject, target, false, true);
		}
		else
		{
			// The target (an officer or an ally) takes the officer's side of the close-up.
			pm._attackAnimPlayerGO = target;
			pm._attackAnimEnemyGO = esm.gameObject;
			pm.AttackFade(target, esm.gameObject, false, false);
		}
	}

	/// <summary>
	/// Finds the path of an enemy from start to destination on the current tile tags.
	/// </summary>
	public void setEnemyPath(EnemyStateMachine esm, GameObject start, GameObject destination)
	{
		esm.enemyPathFinder.gridCreated = false;
		esm.enemyPathFinder.CreateNodesList(null);
		esm.enemyPathFinder.SetStartTarget(start);
		esm.enemyPathFinder.SetEndTarget(destination, false);
	}

	/// <summary>
	/// Fires an enemy shot: the projectile prefab named animationName starts at position and
	/// plays; its animation event (EnemyPhaserAttackAnim) tells the attacker that it landed.
	/// </summary>
	public void playAnimation(string animationName, EnemyStateMachine.RaceType raceType, EnemyStateMachine.SubType subType, Vector3 position)
	{
		if (_bulletAnim != null)
		{
			Object.Destroy(_bulletAnim);
		}
		_bulletAnim = (GameObject)Object.Instantiate(ResourceDatabase.Instance().GetPrefab(animationName));
		_bulletAnim.name = animationName + "_" + raceType + "_" + subType;
		_bulletAnim.transform.position = position;
	}

	/// <summary>
	/// An enemy changed sides (diplomacy, an officer's attack): the allied list follows.
	/// </summary>
	public void UpdateEnemyRaceSubType(EnemyStateMachine esm)
	{
		if (esm == null)
			return;
		if (esm._subType == EnemyStateMachine.SubType.AlliedNPC)
		{
			if (!_alliedEnemyList.Contains(esm.gameObject))
				_alliedEnemyList.Add(esm.gameObject);
		}
		else
		{
			_alliedEnemyList.Remove(esm.gameObject);
		}
		AMManager.Instance()._enemyraceList[esm._enemyRaceType.ToString()] = esm._subType == EnemyStateMachine.SubType.Hostile;
	}

	/// <summary>
	/// One more friend of the enemy's race (a neutralised one for lifeforms); the make-friend
	/// objective is checked against the new count.
	/// </summary>
	public void UpdateAlienFriendCount(EnemyStateMachine esm)
	{
		switch (esm._enemyRaceType)
		{
		case EnemyStateMachine.RaceType.Andorian: andorianFriendCount++; break;
		case EnemyStateMachine.RaceType.APU: apuFriendCount++; break;
		case EnemyStateMachine.RaceType.Bajoran: bajoranFriendCount++; break;
		case EnemyStateMachine.RaceType.Borg: borgFriendCount++; break;
		case EnemyStateMachine.RaceType.Ferengi: ferengiFriendCount++; break;
		case EnemyStateMachine.RaceType.Klingon: klingonFriendCount++; break;
		case EnemyStateMachine.RaceType.Talosian: talosianFriendCount++; break;
		case EnemyStateMachine.RaceType.Vulcan: vulcanFriendCount++; break;
		case EnemyStateMachine.RaceType.Orion: orionFriendCount++; break;
		case EnemyStateMachine.RaceType.Gorn: gornFriendCount++; break;
		case EnemyStateMachine.RaceType.Qualari: qualariFriendCount++; break;
		case EnemyStateMachine.RaceType.Lifeform: lifeformNeutraliseCount++; break;
		}
		if (esm._subType == EnemyStateMachine.SubType.AlliedNPC && !_alliedEnemyList.Contains(esm.gameObject))
		{
			_alliedEnemyList.Add(esm.gameObject);
		}
		AMManager.Instance().UpdateMakeAlienFriendObjective(esm._enemyRaceType);
	}

	/// <summary>
	/// One more defeated enemy of its race; read right after by EnemyStateMachine's defeat
	/// objective check.
	/// </summary>
	public void UpdateEnemiesDefeatCount(EnemyStateMachine esm)
	{
		if (esm == null)
			return;
		switch (esm._enemyRaceType)
		{
		case EnemyStateMachine.RaceType.Andorian: andorianDefeatCount++; break;
		case EnemyStateMachine.RaceType.APU: apuDefeatCount++; break;
		case EnemyStateMachine.RaceType.Bajoran: bajoranDefeatCount++; break;
		case EnemyStateMachine.RaceType.Borg: borgDefeatCount++; break;
		case EnemyStateMachine.RaceType.Ferengi: ferengiDefeatCount++; break;
		case EnemyStateMachine.RaceType.Klingon: klingonDefeatCount++; break;
		case EnemyStateMachine.RaceType.Talosian: talosianDefeatCount++; break;
		case EnemyStateMachine.RaceType.Vulcan: vulcanDefeatCount++; break;
		case EnemyStateMachine.RaceType.Orion: orionDefeatCount++; break;
		case EnemyStateMachine.RaceType.Gorn: gornDefeatCount++; break;
		case EnemyStateMachine.RaceType.Qualari: qualariDefeatCount++; break;
		case EnemyStateMachine.RaceType.Lifeform: lifeformDefeatCount++; break;
		}
		_alliedEnemyList.Remove(esm.gameObject);
	}

	/// <summary>
	/// One more healed injured NPC of the race; read by the heal objective a second later.
	/// </summary>
	public void UpdateInjuredNPC_HealedCount(EnemyStateMachine.RaceType raceType)
	{
		switch (raceType)
		{
		case EnemyStateMachine.RaceType.Andorian: healedAndorianCount++; break;
		case EnemyStateMachine.RaceType.APU: healedAPUCount++; break;
		case EnemyStateMachine.RaceType.Bajoran: healedBajoranCount++; break;
		case EnemyStateMachine.RaceType.Borg: healedBorgCount++; break;
		case EnemyStateMachine.RaceType.Ferengi: healedFerengiCount++; break;
		case EnemyStateMachine.RaceType.Klingon: healedKlingonCount++; break;
		case EnemyStateMachine.RaceType.Talosian: healedTalosianCount++; break;
		case EnemyStateMachine.RaceType.Vulcan: healedVulcanCount++; break;
		case EnemyStateMachine.RaceType.Orion: healedOrionCount++; break;
		case EnemyStateMachine.RaceType.Gorn: healedGornCount++; break;
		case EnemyStateMachine.RaceType.Qualari: healedQualariCount++; break;
		}
	}

	/// <summary>
	/// A lifeform understood through diplomacy.
	/// </summary>
	public void UpdateUnderstandingLifeform()
	{
		lifeformUnderstandCount++;
		AMObjective.Instance().UpdateObjectiveUnderStandAllPlants(1);
	}

	/// <summary>
	/// End of the mission: the next Instance() starts over with empty lists and counts.
	/// </summary>
	public void Destroy()
	{
		if (_bulletAnim != null)
		{
			Object.Destroy(_bulletAnim);
		}
		if (_enemyList != null)
		{
			_enemyList.Clear();
			_enemyList = null;
		}
		if (_alliedEnemyList != null)
		{
			_alliedEnemyList.Clear();
			_alliedEnemyList = null;
		}
		_instance = null;
	}
}
