/*
 * Drives one enemy unit in a turn-based away mission. It holds the unit's stats, its step budget
 * and the players and allies in its range, and it registers the idle, move, attack, die, beam,
 * fade and heal states with the base machine. Each turn goes through HasActionPoints. While steps
 * remain, InitialiseAI and the InIt*AI methods choose an action. Once steps run out, the unit is
 * reset and AMManager switches to the next character. Damage comes in through ReduceHealth, which
 * refreshes the health bar and may enter the die state, and DisableEnemyAfterDeath feeds defeats
 * into mission objectives. Start looks up the bar objects that the bar-update methods rely on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Framework.StateMachine;
using UnityEngine;
using UnityEngine.UI;

public class EnemyStateMachine : MachineBehaviour
{
	/// <summary>
	/// Animation clip names. They are hidden from the inspector because InitAnimationNames assigns
	/// all of them in Start, replacing any serialized value.
	/// </summary>
	[HideInInspector]
	public string ANIM_IDLE;

	[HideInInspector]
	public string ANIM_WALK;

	[HideInInspector]
	public string ANIM_DIE;

	[HideInInspector]
	public string ANIM_HIT;

	[HideInInspector]
	public string ANIM_KNEEL_SHOOT;

	[HideInInspector]
	public string ANIM_STAND_SHOOT;

	[HideInInspector]
	public string ANIM_STAND_SHOOT_HAND_DOWN;

	[HideInInspector]
	public string ANIM_INJURED;

	[HideInInspector]
	public string ANIM_INJURED_DIE;

	public AMManager ammamanagerInstance;

	public Animator tilesAnimator;

	public int enemyIndex;

	/// <summary>
	/// Steps already spent this turn. HasActionPoints keeps the turn going only while this is below
	/// _maxStepCount; for example, max 4 and spent 2 leaves 2 steps, which is enough for the AI to
	/// choose Attack.
	/// </summary>
	[SerializeField]
	private int _enemyStepCount;

	/// <summary>
	/// Step budget per turn. setPreviousEnemyData copies it into the spent count for a dead unit,
	/// so the unit can never again pass the steps-left test.
	/// </summary>
	[SerializeField]
	private int _maxStepCount;

	private int _raceIndex;

	/// <summary>
	/// Current health. ReduceHealth clamps it at 0 and AddHealth clamps it at _maxHealth, but
	/// SetHealth writes it with no clamp.
	/// </summary>
	public int _health;

	public int _maxHealth;

	public GameObject enemySelection;

	public bool isSpecialType;

	public bool isInteractedwithPlayer;

	public bool isDiplomacyOnGoing;

	public bool isScienceOnGoing;

	public bool bIsInRangeOfPlayer;

	public bool bIsRevealedFOW;

	public bool bBulletReachedDestination;

	public bool bIsInCombat;

	public bool bIsInDiplomacy;

	public bool delayForAttack;

	[SerializeField]
	private bool bIsActive;

	/// <summary>
	/// Starts true. setPreviousEnemyData resets it at each turn end according to whether the unit
	/// is alive.
	/// </summary>
	private bool bIsEnemySelectable = true;

	private bool bIsEnemyAlive = true;

	public bool bScienceFail;

	public AIAction _enemyAction;

	[SerializeField]
	public AIType _AIType = AIType.Basic;

	public RaceType _enemyRaceType;

	public string _enemyRace = string.Empty;

	public string _enemyRaceName = string.Empty;

	public SubType _subType = SubType.None;

	public ActualSubType _actualSubType = ActualSubType.None;

	public KILLEDBY _isKilledBy;

	public Animator anim;

	public int animDir = -1;

	public SpriteRenderer _healthBar;

	public SpriteRenderer _actionPtBar;

	public Timer _timer;

	public PathFinder enemyPathFinder;

	public int COST_FOR_ATTACK = 2;

	public int _diplomacyValue = 50;

	public int _scienceValue = 50;

	public GameObject _actionPtBarGO;

	public GameObject tileRangeObj;

	public GameObject sightRangeObj;

	public GameObject popupAction;

	public GameObject combatPopup;

	public GameObject enemyCurrentTile;

	public GameObject diploAnim;

	public GameObject combatAnim;

	public GameObject attackAnimObj;

	public Transform playerAttackPosition;

	public Transform enemyAttackPosition;

	public bool bShowSwordAnim = true;

	public GameObject healingRootOrange;

	public GameObject healingRootGreen;

	public Image HealingLoader;

	public float healingPoints;

	/// <summary>
	/// AddStates zeroes this together with healingPoints and the loader fill when it sets up an
	/// injured NPC.
	/// </summary>
	public float destHealingPoints;

	public float healingRate = 0.4f;

	public Timer _healingTimer;

	public const float HEALTH_NORMAL_RATE = 0.4f;

	public const float HEALTH_LOW_RATE = 0.2f;

	public const float HEALTH_HIGH_RATE = 0.8f;

	public List<Texture> crossHairSpritesheet;

	/// <summary>
	/// Rebuilt as an empty list in AddStates each time the states are registered.
	/// </summary>
	public List<EnemyStateMachine> inRangeEnemies;

	public int action1SkillPoints;

	public int action2SkillPoints;

	public int phaserPoints;

	public string categoryCode;

	public string code;

	public string label;

	public string labelShort;

	public string description;

	public ActionType action1;

	public ActionType action2;

	public string action1Description;

	public string action2Description;

	public int action1Points;

	public int action2Points;

	public GameObject _battleEffectPS;

	public int _combatNumber;

	private List<GameObject> aroundTiles = new List<GameObject>();

	public List<AIAction> _enemyActionList = new List<AIAction>();

	/// <summary>
	/// Both player lists are emptied by InIt. inRangePlayers is what GetAttackableGO and
	/// GetAttackablePlayersCount read, and StartCombat registers the unit with AMManager only if it
	/// is non-empty.
	/// </summary>
	public List<PlayerStateMachine> attackedPlayers = new List<PlayerStateMachine>();

	public List<PlayerStateMachine> inRangePlayers = new List<PlayerStateMachine>();

	/// <summary>
	/// Candidate targets among other enemies. For an allied NPC these are its only targets; other
	/// units also consider them once the visibility and range checks pass.
	/// </summary>
	public List<EnemyStateMachine> inRangeAlliedEnemies = new List<EnemyStateMachine>();

	private static Dictionary<string, int> bds;

	/// <summary>
	/// Called by the base machine to register states. Injured NPCs first resolve their healing UI
	/// under "Canvas_Heal", and they are forced to Basic AI so that InItBasicAI routes them to the
	/// Heal action. Idle is the initial state.
	/// </summary>
	public override void AddStates()
	{
		ammamanagerInstance = AMManager.Instance();
		if (_subType == SubType.InjuredNPC)
		{
			healingRootOrange = base.transform.Find("Canvas_Heal/Heal_Orange").gameObject;
			healingRootGreen = base.transform.Find("Canvas_Heal/Heal_Green").gameObject;
			if (healingRootOrange != null)
			{
				HealingLoader = base.transform.Find("Canvas_Heal/Heal_Orange/Loading_In").GetComponent<Image>();
				// The chained assignment zeroes healingPoints, destHealingPoints and the loader
				// fill in one step, so healing progress starts empty.
				HealingLoader.fillAmount = (healingPoints = (destHealingPoints = 0f));
			}
			_AIType = AIType.Basic;
		}
		else
		{
			// Units that are not injured keep no references to the healing UI.
			healingRootOrange = null;
			healingRootGreen = null;
			HealingLoader = null;
		}
		if (enemySelection != null && enemySelection.activeSelf)
		{
			enemySelection.SetActive(value: true);
		}
		inRangeEnemies = new List<EnemyStateMachine>();
		AddState<EnemyStateIdle>();
		AddState<EnemyStateMove>();
		AddState<EnemyStateAttack>();
		AddState<EnemyStateDie>();
		AddState<EnemyStateBeamIn>();
		AddState<EnemyStateBeamOut>();
		AddState<EnemyStateAttackFadeIn>();
		AddState<EnemyStateAttackFadeOut>();
		AddState<EnemyStateHeal>();
		SetInitialState<EnemyStateIdle>();
	}

	/// <summary>
	/// Waits a very short time, then enables the Animator on the main camera's parent and plays a
	/// one-shot shake clip. The Animator is enabled first so the clip can run. Nothing happens when
	/// the camera has no parent.
	/// </summary>
	public IEnumerator ShakeCameraAnim()
	{
		yield return new WaitForSeconds(0.001f);
		if (Camera.main.transform.parent != null)
		{
			Camera.main.transform.parent.gameObject.GetComponent<Animator>().enabled = true;
			Camera.main.transform.parent.gameObject.GetComponent<Animator>().Play("BattleCamShakeOnetime");
		}
	}

	/// <summary>
	/// Drops targets from an earlier pass, so GetAttackableGO and StartCombat see only what is
	/// gathered after this call.
	/// </summary>
	public void InIt()
	{
		inRangePlayers.Clear();
		attackedPlayers.Clear();
	}

	/// <summary>
	/// Base start runs first. The code then caches the health bar, hides the whole action-point bar
	/// by deactivating its parent, adds its own PathFinder component to the unit and fills in the
	/// clip names. The children "healthbarfg" and "ProgressBar/ActionPtsBar" must exist under these
	/// exact paths.
	/// </summary>
	private void Start()
	{
		base.Start();
		_healthBar = base.transform.Find("healthbarfg").GetComponent<SpriteRenderer>();
		_actionPtBarGO = base.transform.Find("ProgressBar/ActionPtsBar").gameObject;
		_actionPtBarGO.transform.parent.gameObject.SetActive(value: false);
		enemyPathFinder = base.gameObject.AddComponent<PathFinder>();
		enemyPathFinder.Init();
		InitAnimationNames();
	}

	private void InitAnimationNames()
	{
		ANIM_IDLE = "_Idle";
		ANIM_WALK = "_Walk";
		ANIM_DIE = "_Die";
		ANIM_HIT = "_Hit";
		ANIM_KNEEL_SHOOT = "_Kneel-shoot_new";
		ANIM_STAND_SHOOT = "_stand-shoot";
		ANIM_STAND_SHOOT_HAND_DOWN = "_stand-shoot_hand down";
		ANIM_INJURED = "_Injured";
		ANIM_INJURED_DIE = "_Injured_die";
	}

	/// <summary>
	/// Adds to the spent steps, one per call by default. The AI methods pass the full remaining
	/// count to use up the budget at once; for example, max 4 and spent 3 plus 1 gives 4, so the
	/// next HasActionPoints call ends the turn.
	/// </summary>
	public void UpdateStepsCount(int count = 1)
	{
		_enemyStepCount += count;
	}

	public int GetCombatNumber()
	{
		return _combatNumber;
	}

	/// <summary>
	/// Replaces the spent count outright. setPreviousEnemyData passes 0 to give a living unit a
	/// fresh budget and the maximum to block a dead one.
	/// </summary>
	public void SetStepCountDefaultOrMax(int count)
	{
		_enemyStepCount = count;
	}

	public int GetStepsCount()
	{
		return _enemyStepCount;
	}

	public void SetMaxStepCount(int maxCount)
	{
		_maxStepCount = maxCount;
	}

	public int GetMaxStepCount()
	{
		return _maxStepCount;
	}

	public void SetEnemyAction(AIAction _action)
	{
		_enemyAction = _action;
	}

	public int GetMaxHealth()
	{
		return _maxHealth;
	}

	public int GetHealth()
	{
		return _health;
	}

	public void SetHealth(int health)
	{
		_health = health;
	}

	/// <summary>
	/// Adds first, then clamps down to the maximum: health 8, max 10, add 5 gives 10. A negative
	/// amount is not clamped at zero. The bar is redrawn either way.
	/// </summary>
	public void AddHealth(int health)
	{
		_health += health;
		if (_health >= _maxHealth)
		{
			_health = _maxHealth;
		}
		UpdateHealthBar();
	}

	/// <summary>
	/// The objective is marked done as soon as the achieved count reaches the needed count, so an
	/// equal count is enough.
	/// </summary>
	public void CheckObjectiveComplete(AMObjective.OBJECTIVES objType, RaceType racetype, int countNeeded, int countAchieved)
	{
		if (countNeeded <= countAchieved)
		{
			AMObjective.Instance().SetObjectiveIsDone(objType, racetype);
		}
	}

	/// <summary>
	/// Hides the unit first, sends the tutorial event if a tutorial manager exists, and reports the
	/// defeat to EnemyManager before any per-race counts are read below.
	/// </summary>
	public void DisableEnemyAfterDeath()
	{
		base.gameObject.SetActive(value: false);
		if (MainDriver.Instance()._tutManager != null)
		{
			MainDriver.Instance()._tutManager.FireEvent("KILLEDENEMY");
		}
		EnemyManager.Instance().UpdateEnemiesDefeatCount(this);
		// Defeat progress counts only while this race's MAKEALIENFRIEND objective has not failed
		// and a DEFEATALIENS objective exists for it in the current mission.
		if (!AMObjective.Instance().IsObjectiveFailed(AMObjective.OBJECTIVES.MAKEALIENFRIEND, _enemyRaceType) && AMObjective.Instance().IsObjectiveAvailableInCurrentMission(AMObjective.OBJECTIVES.DEFEATALIENS, _enemyRaceType))
		{
			// The key joins the enum names, for example "DEFEATALIENS_Klingon". The dictionary
			// indexer requires that key to be present in the mission objectives.
			string key = AMObjective.OBJECTIVES.DEFEATALIENS + "_" + _enemyRaceType;
			Dictionary<string, ObjectiveData> missionObjectivesDict = AMObjective.Instance().GetMissionObjectivesDict();
			ObjectiveData objectiveData = missionObjectivesDict[key];
			RaceType raceType = _enemyRaceType;
			AMObjective.OBJECTIVES objectives = AMObjective.OBJECTIVES.DEFEATALIENS;
			AMObjective.Instance().UpdateObjectiveRelatedToAliens(1, raceType, objectives);
			int countAchieved = 0;
			int countNeeded = objectiveData.objectiveGoalCount;
			// Chooses the EnemyManager defeat count for the objective's race. When the goal count
			// is exactly 9999, it is replaced by that race's total count; for example, with 9999
			// and 6 Klingons in total, 6 defeats are needed. A race with no case here, such as
			// None or All, leaves the achieved count at 0.
			switch (objectiveData.raceType)
			{
			case RaceType.Andorian:
				countAchieved = EnemyManager.Instance().andorianDefeatCount;
				if (countNeeded == 9999)
				{
					countNeeded = EnemyManager.Instance().andorianTotalCount;
				}
				break;
			case RaceType.APU:
				countAchieved = EnemyManager.Instance().apuDefeatCount;
				if (countNeeded == 9999)
				{
					countNeeded = EnemyManager.Instance().apuTotalCount;
				}
				break;
			case RaceType.Bajoran:
				countAchieved = EnemyManager.Instance().bajoranDefeatCount;
				if (countNeeded == 9999)
				{
					countNeeded = EnemyManager.Instance().bajoranTotalCount;
				}
				break;
			case RaceType.Borg:
				countAchieved = EnemyManager.Instance().borgDefeatCount;
				if (countNeeded == 9999)
				{
					countNeeded = EnemyManager.Instance().borgTotalCount;
				}
				break;
			case RaceType.Ferengi:
				countAchieved = EnemyManager.Instance().ferengiDefeatCount;
				if (countNeeded == 9999)
				{
					countNeeded = EnemyManager.Instance().ferengiTotalCount;
				}
				break;
			case RaceType.Klingon:
				countAchieved = EnemyManager.Instance().klingonDefeatCount;
				if (countNeeded == 9999)
				{
					countNeeded = EnemyManager.Instance().klingonTotalCount;
				}
				break;
			case RaceType.Talosian:
				countAchieved = EnemyManager.Instance().talosianDefeatCount;
				if (countNeeded == 9999)
				{
					countNeeded = EnemyManager.Instance().talosianTotalCount;
				}
				break;
			case RaceType.Vulcan:
				countAchieved = EnemyManager.Instance().vulcanDefeatCount;
				if (countNeeded == 9999)
				{
					countNeeded = EnemyManager.Instance().vulcanTotalCount;
				}
				break;
			case RaceType.Lifeform:
				countAchieved = EnemyManager.Instance().lifeformDefeatCount;
				if (countNeeded == 9999)
				{
					countNeeded = EnemyManager.Instance().lifeformTotalCount;
				}
				break;
			case RaceType.Orion:
				countAchieved = EnemyManager.Instance().orionDefeatCount;
				if (countNeeded == 9999)
				{
					countNeeded = EnemyManager.Instance().orionTotalCount;
				}
				break;
			case RaceType.Gorn:
				countAchieved = EnemyManager.Instance().gornDefeatCount;
				if (countNeeded == 9999)
				{
					countNeeded = EnemyManager.Instance().gornTotalCount;
				}
				break;
			case RaceType.Qualari:
				countAchieved = EnemyManager.Instance().qualariDefeatCount;
				if (countNeeded == 9999)
				{
					countNeeded = EnemyManager.Instance().qualariTotalCount;
				}
				break;
			}
			CheckObjectiveComplete(objectives, raceType, countNeeded, countAchieved);
		}
	}

	/// <summary>
	/// Runs the turn check only while this race's HEALINJUREDNPC objective has not failed.
	/// Otherwise no action is chosen and no character switch is triggered from here.
	/// </summary>
	public void checkForActionPoints()
	{
		if (!AMObjective.Instance().IsObjectiveFailed(AMObjective.OBJECTIVES.HEALINJUREDNPC, _enemyRaceType))
		{
			HasActionPoints();
		}
	}

	/// <summary>
	/// Plays the hit feedback, applies the lifeform escalation, subtracts the damage, plays a hit
	/// sound, and clamps at zero, which may enter the die state. Lifeforms play the fixed clip
	/// "Hit"; other races play ANIM_HIT unless PlayerManager's allied-NPC flag is set.
	/// </summary>
	public void ReduceHealth(int damage)
	{
		if (_enemyRaceType == RaceType.Lifeform)
		{
			StartCoroutine(ShakeCameraAnim());
			anim.Play("Hit");
		}
		else
		{
			StartCoroutine(ShakeCameraAnim());
			if (!PlayerManager.Instance().isAlliedNPC)
			{
				anim.Play(ANIM_HIT);
			}
			Transform transform = base.transform.Find("hitReaction_01");
			if (transform != null)
			{
				// Mirrors the hit effect to match the sprite: flipX true gives x scale 1,
				// otherwise -1.
				transform.transform.localScale = new Vector3(anim.GetComponent<SpriteRenderer>().flipX ? 1 : (-1), 1f, 1f);
			}
		}
		// The attack counter is shared by all lifeforms through EnemyManager. The full-health test
		// runs before the damage is subtracted, so the first hit on an unhurt lifeform makes it
		// Afraid. From the second hit on, every lifeform that is not Nutralized turns Hostile with
		// Hard AI and a red base tile.
		if (_enemyRaceType == RaceType.Lifeform)
		{
			EnemyManager.Instance().lifeformAttackCount++;
			if (_health == _maxHealth && EnemyManager.Instance().lifeformAttackCount == 1)
			{
				setAIType(AIType.Afraid);
			}
			if (EnemyManager.Instance().lifeformAttackCount >= 2)
			{
				for (int i = 0; i < EnemyManager.Instance()._enemyList.Count; i++)
				{
					EnemyStateMachine component = EnemyManager.Instance()._enemyList[i].GetComponent<EnemyStateMachine>();
					if (component._enemyRaceType == RaceType.Lifeform && component._subType != SubType.Nutralized)
					{
						component.isSpecialType = false;
						component._subType = SubType.Hostile;
						component.setAIType(AIType.Hard);
						component.UpdateBaseColor();
					}
				}
			}
		}
		_health -= damage;
		if (_enemyRaceType == RaceType.Lifeform)
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ENEMY_PLANT_TAKEHIT);
		}
		else
		{
			// The upper bound of an integer Random.Range is exclusive, so 0, 1 and 2 are equally
			// likely, and the three hit sounds each play about a third of the time.
			int num = UnityEngine.Random.Range(0, 3);
			if (num == 0)
			{
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ENEMY_TAKEHIT1);
			}
			else if (num == 1)
			{
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ENEMY_TAKEHIT2);
			}
			else
			{
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_ENEMY_TAKEHIT3);
			}
		}
		// Health is floored at 0. The die state is entered here unless the unit is attacking or
		// the allied-NPC flag is set; in those cases DieAfterHit, through HitReactionWithDelay,
		// can enter it later. The analytics event fires in every case.
		if (_health <= 0)
		{
			_health = 0;
			if (!IsCurrentState<EnemyStateAttack>() && !PlayerManager.Instance().isAlliedNPC)
			{
				ChangeState<EnemyStateDie>();
			}
			ammamanagerInstance.TriggerMissionAnalyticEvent(STAnalytics.EVENT_NAME.MISSION_COMBAT_SUCCESS, _subType);
		}
		UpdateHealthBar();
	}

	/// <summary>
	/// A unit that survives calls the method named by the string after one second. A unit with no
	/// health goes to the die state at once.
	/// </summary>
	public void HitReactionWithDelay()
	{
		if (_health > 0)
		{
			Invoke("GoBackToNormalAnimationAfterHit", 1f);
		}
		else
		{
			DieAfterHit();
		}
	}

	/// <summary>
	/// The guard stops a second entry into the die state when ReduceHealth has already switched to
	/// it.
	/// </summary>
	private void DieAfterHit()
	{
		if (!IsCurrentState<EnemyStateDie>())
		{
			ChangeState<EnemyStateDie>();
		}
	}

	/// <summary>
	/// The bar's x scale is the health fraction, and the bar shifts left by (1 - x) / 4 so it
	/// shrinks toward one side. For example, 5/10 gives scale 0.5, offset -0.125 and yellow. The
	/// NaN check catches 0/0. The colours are: at least 0.75 green; 0.35 up to 0.75 yellow; 0.25 up
	/// to 0.35 orange; below 0.25 red.
	/// </summary>
	public void UpdateHealthBar()
	{
		float x = (float)_health / (float)_maxHealth;
		if (float.IsNaN(x))
		{
			x = 0f;
		}
		_healthBar.transform.localScale = new Vector3(x, _healthBar.transform.localScale.y, _healthBar.transform.localScale.z);
		_healthBar.transform.localPosition = new Vector3(-(1f - x) / 4f, _healthBar.transform.localPosition.y, _healthBar.transform.localPosition.z);
		if (x >= 0.75f)
		{
			_healthBar.color = Color.green;
		}
		else if (x <= 0.75f && x >= 0.35f)
		{
			_healthBar.color = Color.yellow;
		}
		else if (x <= 0.5f && x >= 0.25f)
		{
			_healthBar.color = new Color32(byte.MaxValue, 165, 0, byte.MaxValue);
		}
		else
		{
			_healthBar.color = Color.red;
		}
	}

	/// <summary>
	/// Pip i+1 is hidden when the spent count is at least i and shown otherwise. For example, with
	/// 4 pips and 1 step spent, pips 1 and 2 are hidden and pips 3 and 4 are shown. With 0 spent,
	/// only pip 1 is hidden.
	/// </summary>
	public void UpdateActionPointsBar()
	{
		for (int i = 0; i < _actionPtBarGO.transform.childCount; i++)
		{
			if (GetStepsCount() >= i)
			{
				_actionPtBarGO.transform.Find("ActionPtsBar" + (i + 1)).gameObject.SetActive(value: false);
			}
			else
			{
				_actionPtBarGO.transform.Find("ActionPtsBar" + (i + 1)).gameObject.SetActive(value: true);
			}
		}
	}

	public void SetEnemyActiveStatus(bool status)
	{
		bIsActive = status;
	}

	public bool IsEnemyActive()
	{
		return bIsActive;
	}

	public void SetEnemySectableStatus(bool status)
	{
		bIsEnemySelectable = status;
	}

	public bool IsEnemySelectable()
	{
		return bIsEnemySelectable;
	}

	public void SetEnemyAliveStatus(bool status)
	{
		bIsEnemyAlive = status;
	}

	public bool IsEnemyAlive()
	{
		return bIsEnemyAlive;
	}

	public void setPlayerIsInEnemyRange(bool isinRange)
	{
		bIsInRangeOfPlayer = isinRange;
	}

	public void changeSelectionCircle(bool isinRange)
	{
		if (enemySelection != null)
		{
			enemySelection.SetActive(value: true);
		}
	}

	public bool getPlayerIsInEnemyRange()
	{
		return bIsInRangeOfPlayer;
	}

	public void ShowRange(PathNode node, int range = 1)
	{
	}

	public void EnableHealthBar(bool enable)
	{
		base.transform.Find("healthbarfg").gameObject.SetActive(enable);
		base.transform.Find("healthbarbg").gameObject.SetActive(enable);
	}

	/// <summary>
	/// The icon sits at local y 0.95 when the health bar is shown with it and at 0.88 otherwise.
	/// The crosshair clip restarts on every call, even when the icon is being disabled.
	/// </summary>
	public void enableTargetIcon(bool enable, bool enableHealthBarAndTargetIcon = false)
	{
		GameObject gameObject = base.transform.Find("targetIcon").gameObject;
		gameObject.SetActive(enable);
		if (enableHealthBarAndTargetIcon)
		{
			gameObject.transform.localPosition = new Vector3(0f, 0.95f, 0f);
		}
		else
		{
			gameObject.transform.localPosition = new Vector3(0f, 0.88f, 0f);
		}
		gameObject.GetComponent<Animator>().Play("Crosshair");
	}

	public void destroyPopup()
	{
		PopUp.Instance().Destroy();
	}

	/// <summary>
	/// Turns the unit hostile, hides its target icon and repaints its base tile red. It joins
	/// AMManager's character list only if at least one player is already in range.
	/// </summary>
	public void StartCombat(GameObject collObj)
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_ENTER_COMBAT_MODE);
		GameObject activePlayer = collObj;
		_subType = SubType.Hostile;
		enableTargetIcon(enable: false);
		UpdateBaseColor();
		if (inRangePlayers.Count > 0)
		{
			ammamanagerInstance.AddCharacterToList(base.gameObject);
		}
	}

	/// <summary>
	/// Charges the player the given action points, closes both popups, then passes the player and
	/// this unit to AMManager to run the diplomacy exchange.
	/// </summary>
	public void StartDiplomacy(GameObject collObj, int actionPoint)
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_INTERACTION_BEGINS);
		destroyPopup();
		PlayerStateMachine actualPlayer = collObj.GetComponent<PlayerStateMachine>();
		actualPlayer.UpdatePlayerStepCount(actionPoint);
		getPopupActionObject().SetActive(value: false);
		ammamanagerInstance.StartDiplomacy(actualPlayer, this, true);
	}

	/// <summary>
	/// Works like StartDiplomacy, but hands over to AMManager's science flow.
	/// </summary>
	public void StartScience(GameObject collObj, int actionPoints)
	{
		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_AM_INTERACTION_BEGINS);
		destroyPopup();
		PlayerStateMachine actualPlayer = collObj.GetComponent<PlayerStateMachine>();
		actualPlayer.UpdatePlayerStepCount(actionPoints);
		getPopupActionObject().SetActive(value: false);
		ammamanagerInstance.StartScience(actualPlayer, this, true);
	}

	/// <summary>
	/// The turn driver. While steps remain, it chooses an action and asks EnemyManager to perform
	/// it if one was set. Otherwise it resets the unit, reveals the area around an injured NPC not
	/// yet revealed, and advances to the next character. An InIt*AI method may spend the remaining
	/// steps and call this again, and that nested call ends the turn. The outer call then finds the
	/// action cleared, skips EnemyActionState and still returns true.
	/// </summary>
	public bool HasActionPoints()
	{
		bool result = false;
		if (GetMaxStepCount() > GetStepsCount())
		{
			result = true;
			InitialiseAI();
			if (_enemyAction != AIAction.None)
			{
				EnemyManager.Instance().EnemyActionState();
			}
		}
		else
		{
			result = false;
			setPreviousEnemyData();
			if (_subType == SubType.InjuredNPC && !bIsRevealedFOW)
			{
				ammamanagerInstance.revealRangeInteractibles(base.gameObject, enemyCurrentTile, 0, true);
			}
			ammamanagerInstance.UpdateCharsIndex();
			ammamanagerInstance.SwitchChars();
		}
		return result;
	}

	/// <summary>
	/// Resets the unit at turn end. A living unit gets 0 spent steps and stays selectable. A dead
	/// unit gets the maximum, so the steps-left test in HasActionPoints always fails for it.
	/// </summary>
	private void setPreviousEnemyData()
	{
		bIsActive = false;
		bIsEnemySelectable = false;
		EnableHealthBar(enable: false);
		_enemyActionList.Clear();
		_enemyAction = AIAction.None;
		if (IsEnemyAlive())
		{
			SetStepCountDefaultOrMax(0);
			SetEnemySectableStatus(status: true);
		}
		else
		{
			SetEnemySectableStatus(status: false);
			SetStepCountDefaultOrMax(GetMaxStepCount());
		}
	}

	/// <summary>
	/// Loads the range prefab chosen by rangeType and places it 0.23 units below the unit. Every
	/// child sprite is tinted red with zero alpha, so the tiles start invisible. The object is kept
	/// in tileRangeObj.
	/// </summary>
	public GameObject addTileRange(GameObject enemy, int rangeType)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/AwayMission/EnemyTileRange_" + rangeType)) as GameObject;
		gameObject.name = "EnemyTileRange_" + rangeType;
		gameObject.transform.SetParent(enemy.transform);
		gameObject.transform.localPosition = new Vector3(0f, -0.23f, 0f);
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		for (int i = 0; i < gameObject.transform.childCount; i++)
		{
			gameObject.transform.GetChild(i).GetComponent<SpriteRenderer>().color = new Color32(byte.MaxValue, 0, 0, 0);
		}
		tileRangeObj = gameObject;
		return gameObject;
	}

	/// <summary>
	/// For rangeType above 1, each point of the collider outline is scaled by (r - 1) + (1 - 0.25 *
	/// (r - 1)), which is 1 + 0.75 * (r - 1). For example, r 2 gives 1.75 and r 3 gives 2.5. A
	/// rangeType of 1 or less keeps the prefab's size.
	/// </summary>
	public GameObject addSightRange(GameObject enemy, int rangeType)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PvP/PlayerTileRange_1")) as GameObject;
		gameObject.name = "EnemyTileRange_" + rangeType;
		gameObject.transform.SetParent(enemy.transform);
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		if (rangeType > 1)
		{
			float num = 0.25f;
			Vector2[] path = gameObject.GetComponent<PolygonCollider2D>().GetPath(0);
			for (int i = 0; i < path.Length; i++)
			{
				path[i] *= (float)rangeType - 1f + (1f - num * (float)(rangeType - 1));
			}
			gameObject.GetComponent<PolygonCollider2D>().SetPath(0, path);
		}
		gameObject.AddComponent<EnemySightRange>();
		sightRangeObj = gameObject;
		return gameObject;
	}

	/// <summary>
	/// Uses the same outline scaling as addSightRange. A sight range gets EnemySightRange and is
	/// kept in sightRangeObj; otherwise it gets TriggerCombat and is kept in tileRangeObj.
	/// </summary>
	public GameObject AddRange(GameObject enemy, int rangeType, bool isSightRange)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PvP/PlayerTileRange_1")) as GameObject;
		gameObject.name = (isSightRange ? "SightRange_" : "OneTileRange_") + rangeType;
		gameObject.transform.SetParent(enemy.transform);
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		if (rangeType > 1)
		{
			float num = 0.25f;
			Vector2[] path = gameObject.GetComponent<PolygonCollider2D>().GetPath(0);
			for (int i = 0; i < path.Length; i++)
			{
				path[i] *= (float)rangeType - 1f + (1f - num * (float)(rangeType - 1));
			}
			gameObject.GetComponent<PolygonCollider2D>().SetPath(0, path);
		}
		if (isSightRange)
		{
			gameObject.AddComponent<EnemySightRange>();
			sightRangeObj = gameObject;
		}
		else
		{
			gameObject.AddComponent<TriggerCombat>();
			tileRangeObj = gameObject;
		}
		return gameObject;
	}

	/// <summary>
	/// The popup is created inactive, tagged "popup", placed 0.85 above the unit and scaled to 0.8.
	/// EnablePopupActionObject shows it later.
	/// </summary>
	public GameObject addPopupActionButton(GameObject enemy)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(ResourceDatabase.Instance().GetPrefab("popupAction"));
		gameObject.name = "popupAction";
		gameObject.tag = "popup";
		gameObject.transform.SetParent(enemy.transform);
		gameObject.transform.localPosition = new Vector3(0f, 0.85f, 1f);
		gameObject.transform.localScale = Vector3.one * 0.8f;
		gameObject.SetActive(value: false);
		popupAction = gameObject;
		return gameObject;
	}

	public GameObject getTileRangeGO()
	{
		return tileRangeObj;
	}

	/// <summary>
	/// Allied NPCs never show the popup, whatever value is passed.
	/// </summary>
	public void EnablePopupActionObject(bool enable)
	{
		if (_subType == SubType.AlliedNPC)
		{
			popupAction.SetActive(value: false);
		}
		else
		{
			popupAction.SetActive(enable);
		}
	}

	public GameObject getPopupActionObject()
	{
		return popupAction;
	}

	public void EnableCombatPopUp(bool enable)
	{
		combatPopup.SetActive(enable);
	}

	public GameObject getCombatPopupObject()
	{
		return combatPopup;
	}

	public int GetAttackablePlayersCount()
	{
		return inRangePlayers.Count;
	}

	/// <summary>
	/// Builds a target list according to subtype and returns one entry chosen at random, or null if
	/// the list is empty; the index argument is replaced by the random pick. Allied NPCs may target
	/// living allied-list enemies only. Special lifeforms also require the target to be exactly one
	/// tile away. Other units take living, in-range players that are not revived, plus visible,
	/// living allied-list enemies in range.
	/// </summary>
	public GameObject GetAttackableGO(int index = 0)
	{
		GameObject gameObject = null;
		List<GameObject> list = new List<GameObject>();
		if (_subType == SubType.AlliedNPC)
		{
			for (int i = 0; i < inRangeAlliedEnemies.Count; i++)
			{
				EnemyStateMachine enemyStateMachine = inRangeAlliedEnemies[i];
				if (enemyStateMachine.IsEnemyAlive())
				{
					list.Add(enemyStateMachine.gameObject);
				}
			}
		}
		else if (_enemyRaceType == RaceType.Lifeform && isSpecialType)
		{
			for (int j = 0; j < inRangePlayers.Count; j++)
			{
				PlayerStateMachine playerStateMachine = inRangePlayers[j];
				if (STGameManager.Instance().IsOneTileRange(enemyCurrentTile.GetComponent<PathNode>(), playerStateMachine.playerCurrentTile.GetComponent<PathNode>()) && playerStateMachine.IsPlayerAlive() && playerStateMachine.GetPlayerIsInEnemyRange() && !playerStateMachine.IsOfficerRevived())
				{
					list.Add(playerStateMachine.gameObject);
				}
			}
			for (int k = 0; k < inRangeAlliedEnemies.Count; k++)
			{
				EnemyStateMachine enemyStateMachine2 = inRangeAlliedEnemies[k];
				if (STGameManager.Instance().IsOneTileRange(enemyCurrentTile.GetComponent<PathNode>(), enemyStateMachine2.enemyCurrentTile.GetComponent<PathNode>()) && enemyStateMachine2.IsEnemyAlive() && enemyStateMachine2.getPlayerIsInEnemyRange() && enemyStateMachine2.GetComponent<SpriteRenderer>().enabled)
				{
					list.Add(enemyStateMachine2.gameObject);
				}
			}
		}
		else
		{
			for (int l = 0; l < inRangePlayers.Count; l++)
			{
				PlayerStateMachine playerStateMachine2 = inRangePlayers[l];
				if (playerStateMachine2.IsPlayerAlive() && playerStateMachine2.GetPlayerIsInEnemyRange() && !playerStateMachine2.IsOfficerRevived())
				{
					list.Add(playerStateMachine2.gameObject);
				}
			}
			for (int m = 0; m < inRangeAlliedEnemies.Count; m++)
			{
				EnemyStateMachine enemyStateMachine3 = inRangeAlliedEnemies[m];
				if (enemyStateMachine3.IsEnemyAlive() && enemyStateMachine3.getPlayerIsInEnemyRange() && enemyStateMachine3.GetComponent<SpriteRenderer>().enabled)
				{
					list.Add(enemyStateMachine3.gameObject);
				}
			}
		}
		if (list.Count > 0)
		{
			index = UnityEngine.Random.Range(0, list.Count);
			gameObject = list[index];
		}
		list.Clear();
		list = null;
		return gameObject;
	}

	public void setAIType(AIType aiType = AIType.Basic)
	{
		_AIType = aiType;
	}

	public AIType getAIType()
	{
		return _AIType;
	}

	/// <summary>
	/// Default and Special have no branch here, so they choose no action this time.
	/// </summary>
	public void InitialiseAI()
	{
		if (_AIType == AIType.Basic)
		{
			InItBasicAI();
		}
		else if (_AIType == AIType.Medium)
		{
			InItMediumAI();
		}
		else if (_AIType == AIType.Hard)
		{
			InItHardAI();
		}
		else if (_AIType == AIType.Afraid)
		{
			InItAfraidAI();
		}
	}

	/// <summary>
	/// Remaining steps are the maximum minus the steps spent. Hostile units, allied units and
	/// special lifeforms attack when 2 or more steps remain; otherwise they spend the rest and end
	/// the turn. Injured NPCs always heal. Any other subtype ends its turn at once. For example,
	/// max 3 and spent 2 leaves 1, so the last step is spent and HasActionPoints ends the turn.
	/// </summary>
	public void InItBasicAI()
	{
		int num = GetMaxStepCount() - GetStepsCount();
		if (_subType == SubType.Hostile || _subType == SubType.AlliedNPC || (_enemyRaceType == RaceType.Lifeform && isSpecialType))
		{
			if (num >= 2)
			{
				SetEnemyAction(AIAction.Attack);
			}
			else
			{
				UpdateStepsCount(num);
				SetEnemyAction(AIAction.None);
				HasActionPoints();
			}
		}
		else if (_subType == SubType.InjuredNPC)
		{
			SetEnemyAction(AIAction.Heal);
		}
		else
		{
			UpdateStepsCount(num);
			SetEnemyAction(AIAction.None);
			HasActionPoints();
		}
	}

	/// <summary>
	/// Hostile units follow the same attack-or-end rule as Basic AI. Every other subtype moves.
	/// </summary>
	public void InItMediumAI()
	{
		if (_subType == SubType.Hostile)
		{
			int num = GetMaxStepCount() - GetStepsCount();
			if (num >= 2)
			{
				SetEnemyAction(AIAction.Attack);
				return;
			}
			SetEnemyAction(AIAction.None);
			UpdateStepsCount(num);
			HasActionPoints();
		}
		else
		{
			SetEnemyAction(AIAction.Move);
		}
	}

	/// <summary>
	/// A hostile unit whose sprite is hidden chooses nothing. Klingons move while their budget is
	/// untouched, attack with 2 or more steps left, and otherwise move. For example, with max 4
	/// they move at 4 remaining and attack at 3. Borg and Gorn attack with 2 or more steps left;
	/// otherwise they end the turn during the unfinished tutorial and move after it. Other hostile
	/// races set no action. Non-hostile units end the turn.
	/// </summary>
	public void InItHardAI()
	{
		int num = GetMaxStepCount() - GetStepsCount();
		if (_subType == SubType.Hostile)
		{
			if (!GetComponent<SpriteRenderer>().enabled)
			{
				return;
			}
			if (_enemyRaceType == RaceType.Klingon)
			{
				if (num == GetMaxStepCount())
				{
					SetEnemyAction(AIAction.Move);
				}
				else if (num >= 2)
				{
					SetEnemyAction(AIAction.Attack);
				}
				else
				{
					SetEnemyAction(AIAction.Move);
				}
			}
			else if (_enemyRaceType == RaceType.Borg || _enemyRaceType == RaceType.Gorn)
			{
				if (num >= 2)
				{
					SetEnemyAction(AIAction.Attack);
				}
				else if (!MainDriver.Instance().IsAwayMissionTutorialCompleted())
				{
					UpdateStepsCount(num);
					SetEnemyAction(AIAction.None);
					HasActionPoints();
				}
				else
				{
					SetEnemyAction(AIAction.Move);
				}
			}
			else if (_enemyRaceType == RaceType.Lifeform)
			{
				if (num >= 2)
				{
					int randomValue = 0;
					// A value in 0 to 499; values below 400 mean Attack, so a lifeform attacks
					// about 4 times in 5 when 2 or more steps remain.
					randomValue = UnityEngine.Random.Range(0, 500);
					if (randomValue < 400)
					{
						SetEnemyAction(AIAction.Attack);
					}
					else
					{
						SetEnemyAction(AIAction.Move);
					}
				}
				else
				{
					SetEnemyAction(AIAction.Move);
				}
			}
		}
		else
		{
			UpdateStepsCount(num);
			SetEnemyAction(AIAction.None);
			HasActionPoints();
		}
	}

	/// <summary>
	/// Afraid units move only while their sprite is visible; otherwise they choose no action.
	/// </summary>
	public void InItAfraidAI()
	{
		int num = GetMaxStepCount() - GetStepsCount();
		if (GetComponent<SpriteRenderer>().enabled)
		{
			SetEnemyAction(AIAction.Move);
		}
	}

	public void EnableBaseTileAnimator(bool enable)
	{
		tilesAnimator.GetComponent<Animator>().enabled = enable;
		tilesAnimator.GetComponent<SpriteRenderer>().enabled = enable;
	}

	public void DisableSwordAnim()
	{
	}

	public void DisableHandShakeAnim()
	{
		diploAnim.SetActive(value: false);
	}

	/// <summary>
	/// The health bar foreground is ordered 1001, one above its background at 1000, so it draws on
	/// top. Every action-point pip is ordered 1000.
	/// </summary>
	public void setHealthAndActionPtsBarLayer(string layerName)
	{
		base.transform.Find("healthbarbg").GetComponent<SpriteRenderer>().sortingLayerName = layerName;
		base.transform.Find("healthbarbg").GetComponent<SpriteRenderer>().sortingOrder = 1000;
		base.transform.Find("healthbarfg").GetComponent<SpriteRenderer>().sortingLayerName = layerName;
		base.transform.Find("healthbarfg").GetComponent<SpriteRenderer>().sortingOrder = 1001;
		base.transform.Find("ProgressBar/ActionPtsBarBg").GetComponent<SpriteRenderer>().sortingLayerName = layerName;
		for (int i = 0; i < _actionPtBarGO.transform.childCount; i++)
		{
			GameObject gameObject = _actionPtBarGO.transform.GetChild(i).gameObject;
			gameObject.GetComponent<SpriteRenderer>().sortingLayerName = layerName;
			gameObject.GetComponent<SpriteRenderer>().sortingOrder = 1000;
		}
	}

	public void StopShoot()
	{
		anim.SetBool("Shoot", value: false);
	}

	/// <summary>
	/// Vulcan, Andorian and Bajoran become allied. Borg, Klingon and Gorn become hostile, unless
	/// their actual subtype is InjuredNPC, which makes them neutral. Talosian, Ferengi, APU and
	/// Orion become neutral. Any other race keeps its current subtype.
	/// </summary>
	public void UpdateSubtypeBasedOnRace(RaceType racetype)
	{
		switch (racetype)
		{
		case RaceType.Vulcan:
		case RaceType.Andorian:
		case RaceType.Bajoran:
			_subType = SubType.AlliedNPC;
			break;
		case RaceType.Borg:
		case RaceType.Klingon:
		case RaceType.Gorn:
			if (_actualSubType == ActualSubType.InjuredNPC)
			{
				_subType = SubType.NeturalNPC;
			}
			else
			{
				_subType = SubType.Hostile;
			}
			break;
		case RaceType.Talosian:
		case RaceType.Ferengi:
		case RaceType.APU:
		case RaceType.Orion:
			_subType = SubType.NeturalNPC;
			break;
		}
	}

	/// <summary>
	/// The match is exact and case-sensitive. An unknown name leaves the race unchanged.
	/// </summary>
	public void SetRaceType(string raceName)
	{
		switch (raceName)
		{
		case "Andorian":
			_enemyRaceType = RaceType.Andorian;
			break;
		case "Vulcan":
			_enemyRaceType = RaceType.Vulcan;
			break;
		case "APU":
			_enemyRaceType = RaceType.APU;
			break;
		case "Bajoran":
			_enemyRaceType = RaceType.Bajoran;
			break;
		case "Borg":
			_enemyRaceType = RaceType.Borg;
			break;
		case "Klingon":
			_enemyRaceType = RaceType.Klingon;
			break;
		case "Ferengi":
			_enemyRaceType = RaceType.Ferengi;
			break;
		case "Talosian":
			_enemyRaceType = RaceType.Talosian;
			break;
		case "Lifeform":
			_enemyRaceType = RaceType.Lifeform;
			break;
		case "Qualari":
			_enemyRaceType = RaceType.Qualari;
			break;
		case "Orion":
			_enemyRaceType = RaceType.Orion;
			break;
		case "Gorn":
			_enemyRaceType = RaceType.Gorn;
			break;
		}
	}

	/// <summary>
	/// Does nothing without a tile animator. Injured NPCs are coloured by race: Vulcan and Andorian
	/// blue, Borg, Klingon and Gorn red, others white. The None and HostileLifeform subtypes play
	/// no clip.
	/// </summary>
	public void UpdateBaseColor()
	{
		if (!(tilesAnimator == null))
		{
			switch (_subType)
			{
			case SubType.InjuredNPC:
				switch (_enemyRaceType)
				{
				case RaceType.Vulcan:
				case RaceType.Andorian:
					tilesAnimator.Play("EnemyTile_Blue");
					break;
				case RaceType.Borg:
				case RaceType.Klingon:
				case RaceType.Gorn:
					tilesAnimator.Play("EnemyTile_Red");
					break;
				default:
					tilesAnimator.Play("EnemyTile_White");
					break;
				}
				break;
			case SubType.NeturalNPC:
				tilesAnimator.Play("EnemyTile_White");
				break;
			case SubType.AlliedNPC:
				tilesAnimator.Play("EnemyTile_Blue");
				break;
			case SubType.Hostile:
				tilesAnimator.Play("EnemyTile_Red");
				break;
			case SubType.Lifeform:
				tilesAnimator.Play("EnemyTile_White");
				break;
			case SubType.Nutralized:
				tilesAnimator.Play("EnemyTile_Blue");
				break;
			}
		}
	}

	public enum AIAction
	{
		None = 0,
		Idle = 1,
		Move = 2,
		Attack = 3,
		Heal = 4
	}

	public enum AIType
	{
		Basic = 0,
		Medium = 1,
		Hard = 2,
		Afraid = 3,
		Default = 4,
		Special = 5
	}

	/// <summary>
	/// Has the same values as SubType except HostileLifeform. UpdateSubtypeBasedOnRace reads it to
	/// keep an injured Borg, Klingon or Gorn unit neutral.
	/// </summary>
	public enum ActualSubType
	{
		None = -1,
		NeturalNPC = 0,
		Hostile = 1,
		AlliedNPC = 2,
		Lifeform = 3,
		InjuredNPC = 4,
		Nutralized = 5
	}

	public enum KILLEDBY
	{
		None = 0,
		Player = 1,
		Enemy = 2
	}

	public enum RaceType
	{
		None = 0,
		Borg = 1,
		Klingon = 2,
		Vulcan = 3,
		Andorian = 4,
		Talosian = 5,
		Ferengi = 6,
		APU = 7,
		Bajoran = 8,
		Lifeform = 9,
		Qualari = 10,
		Orion = 11,
		Gorn = 12,
		All = 13
	}

	public enum SubType
	{
		None = -1,
		NeturalNPC = 0,
		Hostile = 1,
		AlliedNPC = 2,
		Lifeform = 3,
		InjuredNPC = 4,
		Nutralized = 5,
		HostileLifeform = 6
	}
}
