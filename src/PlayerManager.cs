/*
 * Builds the away-mission team and runs the close-up attack staging in which an attacker and a
 * target leave their tiles, meet in the middle of the screen and return. Start spawns one
 * character per assigned officer on the map's officer spawn markers and registers each with the
 * HUD. Update is polled by outside code: it turns a click on an enemy into an attack and eases the
 * two fighters toward their staging points. AttackFade and StartAttackAnim save positions, flips
 * and camera zoom into shared fields. EndAttackAnim starts the trip back, and
 * ResetCharactersDataForAttack restores everything once the attacker is home. The remaining
 * members track turn, step and direction state and show interactable prompts when an officer
 * becomes active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using X_UniTMX;
using X_UniTMX.Utils;
using UnityEngine.EventSystems;

#region PlayerState
/// <summary>
/// A plain class rather than a MonoBehaviour, so Start and Update run only when other code calls
/// them, and coroutines must be started on a component such as the HUD.
/// </summary>
public class PlayerManager
{
	/// <summary>
	/// Speed factor in the staging lerp; with the value 1 the lerp fraction equals elapsed seconds
	/// divided by the journey length.
	/// </summary>
	private float speed = 1.0f;
	public int MAX_PLAYER_COUNT = 4;
	public int _alivePlayersCount;
	public int _activePlayerIndex;
	private bool bIsPlayer;
	/// <summary>
	/// Default total step budget, returned by GetTotalStepsCount until SetTotalStepsCount replaces
	/// it.
	/// </summary>
	private int _totalSteps = 5;
	private int _stepsCount;
	private int _inputDirection;
	public int inputDirection;
	public int _totalAttackDone;
	/// <summary>
	/// Remaining steps (max minus used) must be at least this value before an attack can start or
	/// the attack button is enabled.
	/// </summary>
	public int COST_FOR_COMBAT = 2;
	public int COST_FOR_DIPLOMACY = 1;
	public int COST_FOR_SCIENCE = 2;
	public int COST_FOR_ENGINEERING = 1;
	/// <summary>
	/// Sprite flip states saved in StartAttackAnim before the fighters are turned to face each
	/// other, used by EndAttackAnim when they turn back.
	/// </summary>
	public bool pActualFlip, eActualFlip;
	/// <summary>
	/// bAttackAnimRunning marks a staging in progress; bAttackAnimEnded makes Update move both
	/// fighters back to their saved positions.
	/// </summary>
	public bool bAttackAnimEnded, bAttackAnimRunning;
	public bool isAttackOver = false;

	public string L_MIDGROUND = "Midground";
	public string L_LAYER_0 = "Layer 0";

	/// <summary>
	/// Shared singleton slot; Instance creates it lazily and Destroy clears it so the next Instance
	/// call starts fresh.
	/// </summary>
	public static PlayerManager _instance;
	/// <summary>
	/// World positions the attacker and target had before staging; the return trip lerps to them
	/// and the reset snaps both onto them.
	/// </summary>
	public Vector3 pActualPos, eActualPos;
	/// <summary>
	/// Staging targets for the attacker and target, set in StartAttackAnim.
	/// </summary>
	private Vector3 pDestPos, eDestPos;

    /// <summary>
    /// While set, Update eases the attacker (bPAnimStart) or target (bEAnimStart) toward its
    /// staging target; each clears on its own arrival.
    /// </summary>
    public bool bPAnimStart;
    public bool bEAnimStart;
    /// <summary>
    /// True when the attacker is an allied NPC carrying an EnemyStateMachine instead of an officer;
    /// cleared at the end of ResetCharactersDataForAttack.
    /// </summary>
    public bool isAlliedNPC;

	public GameObject _bulletObj;
	public GameObject screenFade;

	public GameObject playerObjToCenter;
	public GameObject currentPlayerGO;
	public GameObject attackedEnemyGO;
	/// <summary>
	/// Attacker and target currently being staged; both must be set before StartAttackAnim runs,
	/// and both are nulled when the reset finishes.
	/// </summary>
	public GameObject _attackAnimPlayerGO;
	public GameObject _attackAnimEnemyGO;
	public GameObject _phaserObj;
	private Vector3 _currentPlayerPos;
	private Vector3 _currentEnemyPos;

	/// <summary>
	/// Start times and distances for the lerps, reset at the start of staging and again at the
	/// start of the return trip.
	/// </summary>
	private float pStartTime;
	private float pJourneyLength;
	private float eStartTime;
	private float eJourneyLength;

	public List<GameObject> _playerList;
    public List<Image> buttonList;

	private Camera mainCamera;
    private ArrayList assignedPlayers;
    private List<string> assignedPlayersForOfficerStory = new List<string> ();

	#region GETTER AND SETTER PLAYERMANAGER
	/// <summary>
	/// Lazily creates the single instance; callers share all state through it, including the static
	/// _instance field.
	/// </summary>
	public static PlayerManager Instance()
	{
		if (_instance == null)
		{
			_instance = new PlayerManager();
		}

		return _instance;
	}
	#endregion

	#region INITIALIZE
	/// <summary>
	/// Picks the officer-story team when the away mission panel was opened from an officer story,
	/// otherwise the regular session team.
	/// </summary>
	public void Start()
	{

        if (SV_OfficerStorymanager.Instance().isAwayMissionPanelOpened) {
            SpwanPlayersForOfficerStory ();
        } else {
            SpwanPlayers ();
        }
		// The camera is cached only after spawning, so the spawn path must not rely on mainCamera;
		// the staging code and click raycasts do.
		mainCamera = Camera.main;

		// The spawn routine already plays the sting and music once the tutorial is completed.
		if (MainDriver.Instance ().IsAwayMissionTutorialCompleted ()) {
			return;
		}

		//Play sound effect
		int randomnumber = UnityEngine.Random.Range(0, 1);

		if(randomnumber == 0) 
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.STING_BEGIN_AWAY_MISSION_1, false, false);
		}
		else
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.STING_BEGIN_AWAY_MISSION_2, false, false);
		}

		// PlayerManager cannot host coroutines, so the delayed background music runs on the HUD
		// component.
		AwayMissionPlayerInfoHud.Instance ().StartCoroutine (
			AwayMissionPlayerInfoHud.Instance ().PlayAMBackGroundMusicAfterDelay (6.0f));
	}

	// If any player in dying state
	public bool IsAnyPlayerDying(){
		// A player counts as dying while its state machine has a pending Invoke of "revive";
		// entries without a PlayerStateMachine are skipped.
		bool isPlayerDying = false;
		for (int i = 0; i < Instance()._playerList.Count; i++) {
			PlayerStateMachine psm = Instance()._playerList[i].GetComponent<PlayerStateMachine>();
			if (psm != null) {
				if (psm.IsInvoking ("revive")) {
					isPlayerDying = true;
					break;
				}
			}
		}
		return isPlayerDying;
	}

    //Creating the team for away mission.
    public void SpwanPlayers()
    {
        // Team size comes from the officers assigned to the session; each is placed on an officer
        // spawn marker of the current map.
        GameObject originObj = null;
        //getting assigned player (officers) from the SessionCommon.
        assignedPlayers = SessionCommon.Instance().GetOfficersAssignedToAM();
        // The alive count starts at the number of assigned officers, even if the map has fewer
        // spawn markers.
        _alivePlayersCount = assignedPlayers.Count;
        _activePlayerIndex = 0;
        // The list is reset here but this method adds no entries to it itself; the HUD loop below
        // reads whatever it holds after the InIt calls.
        _playerList = new List<GameObject>();
        //storing the listOfEntities in a transform variable.
        Transform listOfEntities = AMManager.Instance().currentAMMapObject.transform.GetChild (0).Find ("Entities");
        // Counts spawned officers and indexes assignedPlayers, so the nth "oc3" marker in child
        // order receives the nth assigned officer.
        int playerInMapCountIter = 0;
        //to find the players(officers),navigationg thriugh the each child of the transform variable.(listOfEntities)
        for (int i = 0; i < listOfEntities.transform.childCount; i++)
        {
            EntityInfo tmpEntityInfo = null;

            // Children without EntityInfo are not map entities and are skipped.
            if (listOfEntities.GetChild(i).GetComponent<EntityInfo>() != null)
            {
                tmpEntityInfo = listOfEntities.GetChild(i).GetComponent<EntityInfo>();
            }
            else
            {
                continue;
            }

            //Learn : Reading Category code 
            string entityCategoryCode = tmpEntityInfo._entityCategoryCode;

            //if the entity(child) in transform(listOfEntities) is player.
            if (entityCategoryCode == "oc3")
            {
                // Stops once every officer is placed; with 3 officers and 5 markers only the first
                // 3 markers are used.
                if (playerInMapCountIter == _alivePlayersCount) break;

                Vector3 _SpawnPosition = Vector3.zero;

                //storing the position(row and column) of the player
                int row = tmpEntityInfo._row;
                int col = tmpEntityInfo._col;

                //getting the gameobject in the position(row,col)
                
                originObj = AMManager.Instance().getNode (row, col).gameObject;
                // The character stands on the node's position shifted by the shared player offset.
                _SpawnPosition = (originObj.transform.position) + Const.AM_PLAYER_OFFSET;
                
                //instantiating the gameobject(player) in the assigned player's position.
                GameObject tempPlayer = null;
                string assignedOfficerCode = assignedPlayers[playerInMapCountIter].ToString();
                // The officer code both creates the character and keys the saved session data
                // copied onto its state machine below.
                tempPlayer = STGameManager.Instance().createCharacter(assignedOfficerCode, false);
                tempPlayer.transform.position = _SpawnPosition;
                
                PlayerStateMachine psm = tempPlayer.GetComponent<PlayerStateMachine>();
                
                SessionOfficerData sessionData = SessionOfficerSavedData.Instance().getOfficerData(assignedOfficerCode);
                tempPlayer.name = sessionData.label;
                //passing all the officertype skill and teamworks data of the assigned players(officers) .
                psm.officerCode = sessionData.code;
                psm.combatSkills = sessionData.combatSkills;
                psm.engineeringSkills = sessionData.engineeringSkills;
                psm.scienceSkills = sessionData.scienceSkills;
                psm.diplomacySkills = sessionData.diplomacySkills;

                psm.name = sessionData.label;
                psm.label = sessionData.label;
                psm.labelShort = sessionData.labelShort;
                
                // Passes the spawn index and starting node so the state machine can set up its own
                // place in the team.
                psm.InIt (playerInMapCountIter, originObj, sessionData);

                // The first spawned officer becomes the current player that Update and the turn
                // methods act on.
                if (playerInMapCountIter == 0) {
                    currentPlayerGO = tempPlayer;
                }
                playerInMapCountIter++;
            }
        }
        // The fade object is looked up by tag only once and kept for later use.
        if (screenFade == null) {
            screenFade = GameObject.FindWithTag ("Fade");
        }
        for (int pIter = 0; pIter < _playerList.Count; pIter++) {
            AwayMissionPlayerInfoHud.Instance ().InitPlayerInHUD (_playerList [pIter].GetComponent<PlayerStateMachine> ());
        }
        // Refreshes the HUD once after every officer has been registered.
        AwayMissionPlayerInfoHud.Instance ().UpdatePlayerInHUD ();

        // With the tutorial completed the sting and delayed music are played here, which is why
        // Start returns early in that case.
        if (MainDriver.Instance ().IsAwayMissionTutorialCompleted ()) {
            //Play sound effect
            int randomnumber = UnityEngine.Random.Range(0, 1);

            if(randomnumber == 0) 
            {
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.STING_BEGIN_AWAY_MISSION_1, false, false);
            }
            else if(randomnumber == 1)
            {
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.STING_BEGIN_AWAY_MISSION_2, false, false);
            }

            AwayMissionPlayerInfoHud.Instance ().StartCoroutine (
                AwayMissionPlayerInfoHud.Instance ().PlayAMBackGroundMusicAfterDelay (6.0f));
        }
    }
	//Creating the team for officer stories
    public void SpwanPlayersForOfficerStory()
    {
		// Same spawn flow as SpwanPlayers, but the team comes from the officer-story manager's
		// list of officer codes.
		GameObject originObj = null;
		assignedPlayersForOfficerStory = SV_OfficerStorymanager.Instance ().assignedOfficerForAMofOfficerStory;
		// As in the regular spawn, the count comes from the assigned list, not from the number of
		// markers on the map.
		_alivePlayersCount = assignedPlayersForOfficerStory.Count;
		_activePlayerIndex = 0;
		_playerList = new List<GameObject>();
		//storing the listOfEntities in a transform variable.
		Transform listOfEntities = AMManager.Instance().currentAMMapObject.transform.GetChild (0).Find ("Entities");
		int playerInMapCountIter = 0;
		//to find the players(officers),navigationg thriugh the each child of the transform variable.(listOfEntities)
		for (int i = 0; i < listOfEntities.transform.childCount; i++)
		{
			EntityInfo tmpEntityInfo = null;

			if (listOfEntities.GetChild(i).GetComponent<EntityInfo>() != null)
			{
				tmpEntityInfo = listOfEntities.GetChild(i).GetComponent<EntityInfo>();
			}
			else
			{
				continue;
			}

			//Learn : Reading Category code 
			string entityCategoryCode = tmpEntityInfo._entityCategoryCode;

			//if the entity(child) in transform(listOfEntities) is player.
			if (entityCategoryCode == "oc3")
			{
				// Extra spawn markers beyond the officer-story team are left empty.
				if (playerInMapCountIter == _alivePlayersCount) break;

				Vector3 _SpawnPosition = Vector3.zero;

				//storing the position(row and column) of the player
				int row = tmpEntityInfo._row;
				int col = tmpEntityInfo._col;

				//getting the gameobject in the position(row,col)

				originObj = AMManager.Instance().getNode (row, col).gameObject;
				_SpawnPosition = (originObj.transform.position) + Const.AM_PLAYER_OFFSET;

				//instantiating the gameobject(player) in the assigned player's position.
				GameObject tempPlayer = null;
				string assignedOfficerCode = assignedPlayersForOfficerStory[playerInMapCountIter].ToString();
				tempPlayer = STGameManager.Instance().createCharacter(assignedOfficerCode, false);
				tempPlayer.transform.position = _SpawnPosition;

				PlayerStateMachine psm = tempPlayer.GetComponent<PlayerStateMachine>();

				SessionOfficerData sessionData = SessionOfficerSavedData.Instance().getOfficerData(assignedOfficerCode);
				tempPlayer.name = sessionData.label;
				//passing all the officertype skill and teamworks data of the assigned players(officers) .
				psm.officerCode = sessionData.code;
				psm.combatSkills = sessionData.combatSkills;
				psm.engineeringSkills = sessionData.engineeringSkills;
				psm.scienceSkills = sessionData.scienceSkills;
				psm.diplomacySkills = sessionData.diplomacySkills;

				psm.name = sessionData.label;
				psm.label = sessionData.label;
				psm.labelShort = sessionData.labelShort;

				psm.InIt (playerInMapCountIter, originObj, sessionData);

				// The first placed officer starts as the current player.
				if (playerInMapCountIter == 0) {
					currentPlayerGO = tempPlayer;
				}
				playerInMapCountIter++;
			}
		}

		if (screenFade == null) {
			screenFade = GameObject.FindWithTag ("Fade");
		}

		for (int pIter = 0; pIter < _playerList.Count; pIter++) {
			AwayMissionPlayerInfoHud.Instance ().InitPlayerInHUD (_playerList [pIter].GetComponent<PlayerStateMachine> ());
		}
		AwayMissionPlayerInfoHud.Instance ().UpdatePlayerInHUD ();

		// The sting and music are played here only when the tutorial is completed, matching the
		// regular spawn path.
		if (MainDriver.Instance ().IsAwayMissionTutorialCompleted ()) {
			//Play sound effect
			int randomnumber = UnityEngine.Random.Range(0, 1);

			if(randomnumber == 0) 
			{
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.STING_BEGIN_AWAY_MISSION_1, false, false);
			}
			else if(randomnumber == 1)
			{
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.STING_BEGIN_AWAY_MISSION_2, false, false);
			}

			AwayMissionPlayerInfoHud.Instance ().StartCoroutine (
				AwayMissionPlayerInfoHud.Instance ().PlayAMBackGroundMusicAfterDelay (6.0f));
		}
    }
	#endregion

	/// <summary>
	/// Attack is refused in three cases, checked in order: the target is an allied NPC, too few
	/// steps remain, or the target is not in the player's range list.
	/// </summary>
	private Boolean CanStartAttack(PlayerStateMachine psm, EnemyStateMachine esm) {		
		bool canAttack = true;

		// Remaining steps are max minus used; with max 5 and 4 used, 1 remains, which is below the
		// combat cost of 2, so the attack is refused.
		int stepLeft = (psm.GetMaxStepCount () - psm.GetPlayerStepCount ());

		if(esm._subType == EnemyStateMachine.SubType.AlliedNPC) {
			canAttack = false;
		} else if (stepLeft < COST_FOR_COMBAT) {
			canAttack = false;
		} else if(!psm.inRangeEnemies.Contains(esm)) {
			canAttack = false;
		}

		return canAttack;
	}

	/// <summary>
	/// Other living enemies of the attacked race that are in the attacker's range list and have the
	/// player in their own range become hostile, except a neutralized lifeform. Each is recolored,
	/// queued with AMManager when it sees any player, and added to combatEnemies once.
	/// </summary>
	private void checkForSameRaceEnemy(EnemyStateMachine.RaceType attackedEnemyRace) 
	{
		PlayerStateMachine psm;
		// Works on the attacker stored for the current staging, so it must run while
		// _attackAnimPlayerGO is set.
		psm = _attackAnimPlayerGO.GetComponent<PlayerStateMachine>();

		for(int i = 0; i < psm.inRangeEnemies.Count ; i++)
		{					
			EnemyStateMachine esmtmp = psm.inRangeEnemies[i];
			// Only living enemies of the attacked race that also have the player inside their own
			// range are turned hostile.
			if (esmtmp._enemyRaceType == attackedEnemyRace && esmtmp.IsEnemyAlive() && esmtmp.getPlayerIsInEnemyRange()) {
				if (esmtmp._enemyRaceType == EnemyStateMachine.RaceType.Lifeform) {
					if (esmtmp._subType != EnemyStateMachine.SubType.Nutralized) {
						esmtmp._subType = EnemyStateMachine.SubType.Hostile;
					}
				} else {
					esmtmp._subType = EnemyStateMachine.SubType.Hostile;
				}

				// Refreshes the enemy's colour to match its new subtype.
				esmtmp.UpdateBaseColor();

				if (esmtmp.inRangePlayers.Count > 0) {
					AMManager.Instance ().AddCharacterToList (esmtmp.gameObject);
				}

				if (!psm.GetComponent<PlayerStateMachine>().combatEnemies.Contains(esmtmp)) {
					psm.GetComponent<PlayerStateMachine>().combatEnemies.Add(esmtmp);
				}

				for (int j = 0; j < esmtmp.inRangePlayers.Count; j++) {
					psm = esmtmp.inRangePlayers [j];
				}
			}
			else if(!esmtmp.getPlayerIsInEnemyRange())
			{
				psm.inRangeEnemies.Remove(esmtmp);
				i--;
			}
		}
	}

	/// <summary>
	/// Raycasts the combat canvas at the mouse position and returns true when any UI element hit is
	/// named "moveButton".
	/// </summary>
	private bool IsAttackCancelButtonClicked(){
		bool isCancelButtonClicked = false;
		GraphicRaycaster gr = AMManager.Instance ()._combatCanvasGO.GetComponent<GraphicRaycaster> ();
		// A null event system is passed; the GraphicRaycaster only needs the pointer position for
		// this query.
		PointerEventData m_PointerEventData = new PointerEventData(null);
		m_PointerEventData.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult> ();
		gr.Raycast (m_PointerEventData, results);

		for(int i = 0; i < results.Count; ++i)
			{
				if(results[i].gameObject.name == "moveButton")
				{
					isCancelButtonClicked = true;
				}
			}
		return isCancelButtonClicked;
	}

	/// <summary>
	/// During the tutorial nothing is stopped; afterwards the attack-over flag is cleared and the
	/// reattack timer stopped through AMManager.
	/// </summary>
	private void StopReattack() {

		if (!MainDriver.Instance ().IsAwayMissionTutorialCompleted ()) {
			return;
		}

		isAttackOver = false;
		AMManager.Instance ().StopReattackTimer (false);
	}

	///
	/// Update this instance.
	/// 
	public void Update()
	{
        // Any open popup blocks all input and staging movement for the frame.
        if (PopUp.IsPopupExists()) {
			return;
		}

		if (currentPlayerGO != null)
		{
			if (Input.GetMouseButtonDown(0))
			{
				Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
				// A 2D raycast along the camera ray, up to 1000 units and limited to the "Enemy"
				// layer, finds the clicked enemy.
				RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, 1000.0f, (1 << LayerMask.NameToLayer("Enemy")));

				// Clicks turn into attacks only while the mission state machine is in the attack
				// state.
				if (AMManager.Instance().amsm.IsCurrentState<AMStateAttack>()) {
					if(Instance().currentPlayerGO != null && !Instance().isAlliedNPC) {
						PlayerStateMachine psm = Instance().currentPlayerGO.GetComponent<PlayerStateMachine>();
						// A click during the current player's attack fade-out is ignored so it
						// cannot start a second staging.
						if(psm.IsCurrentState<PlayerStateAttackFadeOut>()) {
							return;
						}
					}

					if (hit.collider != null && hit.collider.transform.tag == "Enemy")
					{
						// Clicking a different enemy than the one being staged does not start an
						// attack; it only goes to StopAttackTimer, which may cancel auto reattack.
						if(_attackAnimEnemyGO != null && hit.collider.gameObject != _attackAnimEnemyGO)
						{
							StopAttackTimer();
							return;
						}

						// A valid enemy click stops the reattack timer before the attack checks
						// run.
						AMManager.Instance().StopReattackTimer(true);

						if (MainDriver.Instance()._tutManager != null) {
							MainDriver.Instance ()._tutManager.FireEvent ("ENEMYSHOOT");
						}

						PlayerStateMachine psm = currentPlayerGO.GetComponent<PlayerStateMachine>();
						EnemyStateMachine esm = hit.transform.GetComponent<EnemyStateMachine> ();

						// Steps, range and allied status are checked only after the tutorial event
						// has fired.
						if(!CanStartAttack(psm, esm)) {
							return;
						}

						bIsPlayer = false;
						currentPlayerGO.GetComponent<PlayerStateMachine>().bIsActive = true;
						AMManager.Instance().enableDirectionalArrowObj(true);

						_currentEnemyPos = hit.collider.transform.position;
						// attackedEnemyGO keeps the clicked target so CanAttackEnemy can check it
						// later.
						attackedEnemyGO = hit.collider.gameObject;
						EnemyStateMachine tmpEsm = attackedEnemyGO.GetComponent<EnemyStateMachine>();

						// In mission where player need to heal injured npc, need to revert back the state from nautral to hostile
						// (as we used same subtype for combat and rescuing a NPC.)
						//injured npc as a hunter.
						if(AMObjective.Instance ().IsObjectiveAvailableInCurrentMission (AMObjective.OBJECTIVES.HEALINJUREDNPC, tmpEsm._enemyRaceType, AMObjective.RESOURCE_TYPE.NONE) &&
						   tmpEsm._actualSubType == EnemyStateMachine.ActualSubType.InjuredNPC) {
							PopUp.Instance().CreatePopUp(2, "ALERT_TITLE", LocalizationManager.Instance.GetText("NeutralNPC_Failed"), "ENGAGE", "CANCEL", string.Empty);
							GameObject _panel = PopUp.Instance()._popupObject;
							Button okButton = _panel.transform.Find("Panel/Button1").GetComponent<Button>();
							okButton.onClick.RemoveAllListeners();
							// ENGAGE runs the same steps as a direct attack: store the pair, turn
							// the target hostile, recolour it, then stage the fight.
							okButton.onClick.AddListener(delegate()
								{
								
									_attackAnimPlayerGO = currentPlayerGO;
									_attackAnimEnemyGO = attackedEnemyGO;
									EnemyStateMachine tmpEsm2 = _attackAnimEnemyGO.GetComponent<EnemyStateMachine>();
									tmpEsm2._subType = EnemyStateMachine.SubType.Hostile;
									EnemyManager.Instance().UpdateEnemyRaceSubType(tmpEsm2);
                               	 	tmpEsm2.UpdateBaseColor();

									AttackFade(_attackAnimPlayerGO, _attackAnimEnemyGO, true);

									SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false);
									TweenAnimationManager.Instance().ButtonFeedback(okButton.transform, Vector3.one, Vector3.one*0.8f);

									PopUp.Instance().Destroy(0f);
								});

							Button cancelButton = _panel.transform.Find("Panel/Button2").GetComponent<Button>();
							cancelButton.onClick.RemoveAllListeners();
							// Cancel starts no attack; it only re-enables the mission buttons and
							// closes the popup.
							cancelButton.onClick.AddListener(delegate()
								{
									SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false);
									TweenAnimationManager.Instance().ButtonFeedback(cancelButton.transform, Vector3.one, Vector3.one*0.8f);
									AMManager.Instance().enableButtons(true);
									PopUp.Instance().Destroy(0f);
								});
							// Registers the cancel button as the popup's negative action.
							PopUp.Instance().negativeActionButton = cancelButton;
						} else {
							// Direct attack: the pair is stored in the staging fields before
							// AttackFade, because StartAttackAnim reads those fields rather than
							// its arguments.
							_attackAnimPlayerGO = currentPlayerGO;
							_attackAnimEnemyGO = attackedEnemyGO;
							EnemyStateMachine hostileEsm = _attackAnimEnemyGO.GetComponent<EnemyStateMachine>();
							// Attacking any target makes it hostile, and EnemyManager is told of
							// the new subtype.
							hostileEsm._subType = EnemyStateMachine.SubType.Hostile;
							EnemyManager.Instance().UpdateEnemyRaceSubType(hostileEsm);
							hostileEsm.UpdateBaseColor();

							AttackFade(_attackAnimPlayerGO, _attackAnimEnemyGO, true);
						}
					}
					else
					{
						// A click that hits no enemy goes to StopAttackTimer, which may cancel
						// auto reattack.
						StopAttackTimer ();
					}
				}
			}
		}
		// Outward trip: each frame the attacker moves part of the remaining gap to its staging
		// point.
		if(bPAnimStart && _attackAnimPlayerGO != null){
			if(Vector3.Distance(_attackAnimPlayerGO.transform.position, pDestPos) >= 0.01f)      // if object is not on destination keep moving.
			{
				
				// The fraction grows with time; with speed 1 and a 3-unit journey it is 0.5/3 ≈
				// 0.17 after half a second. Because the lerp starts from the current position it
				// slows near the end, and from three seconds on the fraction reaches 1 and the
				// attacker lands on the target.
				float distCovered = (Time.time - pStartTime) * speed;
				float fracJourney = distCovered / pJourneyLength;
				_attackAnimPlayerGO.transform.position = Vector3.Lerp(_attackAnimPlayerGO.transform.position, pDestPos, fracJourney);
                
			}else{
				// Stops within 0.01 units; a zero journey length never reaches the division
				// because the distance check fails first.
				bPAnimStart = false;
			}
		}

		// The target moves the same way toward its own staging point.
		if(bEAnimStart && _attackAnimEnemyGO != null){
			if(Vector3.Distance(_attackAnimEnemyGO.transform.position, eDestPos) >= 0.01f)      // if object is not on destination keep moving.
			{
				
				float distCovered = (Time.time - eStartTime) * speed;
				float fracJourney = distCovered / eJourneyLength;
				
				_attackAnimEnemyGO.transform.position = Vector3.Lerp(_attackAnimEnemyGO.transform.position, eDestPos, fracJourney);
			}else{
				bEAnimStart = false;
			}
		}

		// Return trip after EndAttackAnim; both objects must still be set.
		if (bAttackAnimEnded && _attackAnimPlayerGO != null && _attackAnimEnemyGO != null) {
			if(Vector3.Distance(_attackAnimPlayerGO.transform.position, pActualPos) >= 0.01f)      // if object is not on destination keep moving.
			{
				
				float distCovered = (Time.time - pStartTime) * speed;
				float fracJourney = distCovered / pJourneyLength;
				
				_attackAnimPlayerGO.transform.position = Vector3.Lerp(_attackAnimPlayerGO.transform.position, pActualPos, fracJourney);
			}
			else
			{
				// When the attacker is home the reset snaps both fighters into place and nulls
				// both staging fields.
				ResetCharactersDataForAttack();
			}

			// The null check is needed because the reset just above can clear _attackAnimEnemyGO
			// in the same frame.
			if (_attackAnimEnemyGO != null && Vector3.Distance(_attackAnimEnemyGO.transform.position, eActualPos) >= 0.01f)      // if object is not on destination keep moving.
			{
				
				float distCovered = (Time.time - eStartTime) * speed;
				float fracJourney = distCovered / eJourneyLength;
				
				_attackAnimEnemyGO.transform.position = Vector3.Lerp(_attackAnimEnemyGO.transform.position, eActualPos, fracJourney);
			} 
		}
	}

	// Stop automatic attack on mouse press during attack animation
	private void StopAttackTimer(){
		// Acts only after at least one attack has finished and auto reattack is pending; otherwise
		// clicks are ignored here.
		if (isAttackOver && _totalAttackDone > 0) {
			// If battle intelligence canvas is initiated and attack button pressed.  
			if ((STGameManager.Instance ().Utility_IsUI (Hud.Instance ().gameObject, "UI") || 
				STGameManager.Instance ().Utility_IsUI (AMManager.Instance ()._combatCanvasGO, "UI")))
			{			
				// Over HUD or combat UI only a hit on the "moveButton" element stops reattack;
				// other UI clicks leave it running.
				if (IsAttackCancelButtonClicked ()) {
					StopReattack ();
				} else {
					return;
				}

			} else {
				// To prevent auto attack (by mistake) when you click next to the enemy, away from you.
				// To close auto attack, Tap on game screen near players.  
				StopReattack ();
			}
		} else
			return;		
	}

	public void FadeOutAttackScreenIfTappedOutSide() {
		// Forces the current player into the fade-out state and starts the return trip, which also
		// re-enables the mission buttons.
		currentPlayerGO.GetComponent<PlayerStateMachine>().ChangeState<PlayerStateAttackFadeOut>();
		EndAttackAnim(true);
	}

	public bool CanAttackEnemy() 
	{
		// Checks the current player against the last clicked target, so attackedEnemyGO must
		// already be set.
		PlayerStateMachine psm = this.currentPlayerGO.GetComponent<PlayerStateMachine>();
		EnemyStateMachine esm = this.attackedEnemyGO.GetComponent<EnemyStateMachine>();
		return CanStartAttack (psm, esm);
	}

	private void ResetCharactersDataForAttack()
	{
		// Clearing these flags stops all staging movement in Update.
		bAttackAnimRunning = false;
		bAttackAnimEnded = false;
		bPAnimStart = bEAnimStart = false;

		// Both fighters are snapped exactly onto their saved positions, removing the last
		// under-0.01 gap.
		_attackAnimPlayerGO.transform.position = pActualPos;
		_attackAnimEnemyGO.transform.position = eActualPos;

        EnemyStateMachine esmTmp = null;
        PlayerStateMachine psmTmp = null;

        // The attacker is restored one of three ways: allied NPC, officer, or other enemy; the
        // officer path uses its own layer and bar helpers.
        if (isAlliedNPC)
        {
            _attackAnimPlayerGO.GetComponent<SortingOrderAutoCalculator>().enabled = true;
            _attackAnimPlayerGO.GetComponent<SpriteRenderer>().sortingLayerName = L_LAYER_0;
            esmTmp = _attackAnimPlayerGO.GetComponent<EnemyStateMachine>();
            esmTmp.setHealthAndActionPtsBarLayer("Layer 1");
            if (!esmTmp.IsEnemyActive()) {
                esmTmp.EnableHealthBar(false);
            }

        }
        else if (_attackAnimPlayerGO.GetComponent<PlayerStateMachine>() != null)
        {
            psmTmp = _attackAnimPlayerGO.GetComponent<PlayerStateMachine>();
            psmTmp.setSpriteLayer(L_LAYER_0,true);
            psmTmp.setHealthAndActionPtsBarLayer("Layer 1");
            // Bars of a character that is not taking its turn are hidden again after being shown
            // for the fight.
            if (!psmTmp.IsPlayerActive()) {
                psmTmp.EnableHealthBar (false);
                psmTmp.EnableActionPtBar (false);
            }

        }
        else
        {
            _attackAnimPlayerGO.GetComponent<SortingOrderAutoCalculator>().enabled = true;
            _attackAnimPlayerGO.GetComponent<SpriteRenderer>().sortingLayerName = L_LAYER_0;
            esmTmp = _attackAnimPlayerGO.GetComponent<EnemyStateMachine>();
            esmTmp.setHealthAndActionPtsBarLayer("Layer 1");
            if (!esmTmp.IsEnemyActive()) {
                esmTmp.EnableHealthBar (false);
            }
        }

		// The target always carries an EnemyStateMachine and returns to auto sorting in Layer 0.
		_attackAnimEnemyGO.GetComponent<SortingOrderAutoCalculator>().enabled = true;
		_attackAnimEnemyGO.GetComponent<SpriteRenderer>().sortingLayerName = L_LAYER_0;
		esmTmp = _attackAnimEnemyGO.GetComponent<EnemyStateMachine>();
		esmTmp.setHealthAndActionPtsBarLayer("Layer 1");
		if (!esmTmp.IsEnemyActive()) {
			esmTmp.EnableHealthBar (false);
		}

		// Disable if enemy is dead during attack
		EnemyStateMachine tmpEnemy = _attackAnimEnemyGO.GetComponent<EnemyStateMachine>();
		// A target that died during the fight plays its death animation and is disabled after 4 s,
		// or 1 s during the tutorial.
		if(!tmpEnemy.IsEnemyAlive()) {
			if(tmpEnemy._enemyRaceType == EnemyStateMachine.RaceType.Lifeform) {
				tmpEnemy.anim.Play("die");
			}


			if (MainDriver.Instance ().IsAwayMissionTutorialCompleted ()) {
				tmpEnemy.Invoke ("DisableEnemyAfterDeath", 4.0f);
			} else {
				tmpEnemy.Invoke ("DisableEnemyAfterDeath", 1.0f);
			}
		}

        // The attacker can also have died, for example when an enemy struck back.
        if (isAlliedNPC)
        {
            tmpEnemy = _attackAnimPlayerGO.GetComponent<EnemyStateMachine>();
            if (!tmpEnemy.IsEnemyAlive())
            {
                tmpEnemy.anim.Play(tmpEnemy.ANIM_DIE);
                tmpEnemy.Invoke("DisableEnemyAfterDeath", 4.0f);
            }
        }
        else if (_attackAnimPlayerGO.GetComponent<PlayerStateMachine>() != null)
        {
            PlayerStateMachine tmpPlayer = _attackAnimPlayerGO.GetComponent<PlayerStateMachine>();
            if (!tmpPlayer.IsPlayerAlive() && !tmpPlayer.IsCurrentState<PlayerStateRevive>())
            {
                tmpPlayer.playAnimation(0, string.Empty);
                // A dead officer is disabled 3 seconds after returning; one whose revive offer runs
                // is left to the offer.
                tmpPlayer.Invoke("DisablePlayerAfterDeath", 3.0f);
            }
        }
        else
        {
            tmpEnemy = _attackAnimPlayerGO.GetComponent<EnemyStateMachine>();
            if (!tmpEnemy.IsEnemyAlive())
            {
                tmpEnemy.anim.Play(tmpEnemy.ANIM_DIE);
                if (MainDriver.Instance().IsAwayMissionTutorialCompleted())
                {
                    tmpEnemy.Invoke("DisableEnemyAfterDeath", 4.0f);
                }
                else
                {
                    tmpEnemy.Invoke("DisableEnemyAfterDeath", 1.0f);
                }
            }
        }

		// Restores the zoom saved in StartAttackAnim, so the reset must only follow a staging that
		// went through it.
		mainCamera.orthographicSize = previousOrthoSize;
		mainCamera.GetComponent<CameraFollowPlayer>().enabled = true;
		// Clearing the pair ends the return-trip branch in Update.
		_attackAnimPlayerGO = null;
		_attackAnimEnemyGO = null;

		// Enable directional arrow after attack
		if (currentPlayerGO.GetComponent<PlayerStateMachine> ().IsPlayerActive ()) {
			AMManager.Instance ().enableDirectionalArrowObj (true);
			AMManager.Instance ().updateDirectionalArrowPosition (currentPlayerGO.GetComponent<PlayerStateMachine> ());
		}
        isAlliedNPC = false;
    }

    /// <summary>
    /// Starts or repeats an attack staging; psmObj is the attacker (officer, allied NPC or enemy)
    /// and esmObj the target.
    /// </summary>
    public void AttackFade(GameObject psmObj, GameObject esmObj, bool isPlayer, bool isAlliedNPC = false) {
		if (isPlayer) {
			EnemyStateMachine targetEsm = esmObj.GetComponent<EnemyStateMachine> ();
			// The failure popup for a broken befriend objective is shown, but the attack still
			// continues.
			if(AMObjective.Instance().IsObjectiveFailed(AMObjective.OBJECTIVES.MAKEALIENFRIEND, targetEsm._enemyRaceType))
			{
				AMManager.Instance().ShowPopUpMsg("POPUP_PLAYER_ATTACK_FAILED", true);	
			}
		}	

		// If a staging is already running, a player attack only re-enters the attack state instead
		// of moving the fighters again.
		if(isAttackAnimRunning() && isPlayer)
		{
			psmObj.GetComponent<PlayerStateMachine>().ChangeState<PlayerStateAttack>();
			esmObj.GetComponent<EnemyStateMachine>().enableTargetIcon (false);
			esmObj.GetComponent<EnemyStateMachine>().EnableHealthBar (true);
			return;
		}
		// StartAttackAnim uses _attackAnimPlayerGO and _attackAnimEnemyGO, so callers set them to
		// the same objects first.
		StartAttackAnim (isPlayer, isAlliedNPC);
		PlayerStateMachine psm = null;
		EnemyStateMachine esm = null;

		// The fade-in state goes on the officer when a player attacks, on the allied NPC when it
		// attacks, and on the target when an enemy attacks.
		if (isPlayer) {
			psm = psmObj.GetComponent<PlayerStateMachine>();
			psm.ChangeState<PlayerStateAttackFadeIn>();
		}
        else if (isAlliedNPC)
        {
            esm = psmObj.GetComponent<EnemyStateMachine>();
            esm.ChangeState<EnemyStateAttackFadeIn>();
            // Clears the attack delay on the enemy that enters fade-in.
            esm.delayForAttack = false;
        }
        else
        {
            esm = esmObj.GetComponent<EnemyStateMachine>();
            esm.ChangeState<EnemyStateAttackFadeIn>();
            esm.delayForAttack = false;
        }

        // Fighters leave auto sorting for Midground order 1001, above the 1000 given to their
        // tiles by SetCurrentTileSprite.
        if (isAlliedNPC)
        {
            psmObj.GetComponent<SortingOrderAutoCalculator>().enabled = false;
            psmObj.GetComponent<SpriteRenderer>().sortingLayerName = L_MIDGROUND;
            psmObj.GetComponent<SpriteRenderer>().sortingOrder = 1001;
            esm = psmObj.GetComponent<EnemyStateMachine>();
            esm.setHealthAndActionPtsBarLayer(L_MIDGROUND);
            esm.EnableHealthBar(true);
        }
        else if (psmObj.GetComponent<EnemyStateMachine>() != null)
        {
            psmObj.GetComponent<SortingOrderAutoCalculator>().enabled = false;
            psmObj.GetComponent<SpriteRenderer>().sortingLayerName = L_MIDGROUND;
            psmObj.GetComponent<SpriteRenderer>().sortingOrder = 1001;
            esm = psmObj.GetComponent<EnemyStateMachine>();
            esm.setHealthAndActionPtsBarLayer(L_MIDGROUND);
            esm.EnableHealthBar(true);
        }
        else
        {
            psm = psmObj.GetComponent<PlayerStateMachine>();
            // An officer shows its action-point bar only when it is the active player; its health
            // bar is always shown.
            if(psm.IsPlayerActive() == true)
            {
                psm.EnableActionPtBar(true);
            }
            psm.EnableHealthBar(true);
            psm.setSpriteLayer(L_MIDGROUND, false);
            psm.setHealthAndActionPtsBarLayer(L_MIDGROUND);
        }

		esmObj.GetComponent<SortingOrderAutoCalculator>().enabled = false;
		esmObj.GetComponent<SpriteRenderer>().sortingLayerName = L_MIDGROUND;
		esmObj.GetComponent<SpriteRenderer>().sortingOrder = 1001;
		esm = esmObj.GetComponent<EnemyStateMachine>();
		esm.setHealthAndActionPtsBarLayer(L_MIDGROUND);
		esm.EnableHealthBar(true);

        // Target icons are hidden for everything in the attacker's range list, which is the allied
        // list for an enemy-type attacker.
        List<EnemyStateMachine> enemyList = null;
        if (isAlliedNPC)
        {
            enemyList = psmObj.GetComponent<EnemyStateMachine>().inRangeAlliedEnemies;
        }
        else if (psmObj.GetComponent<EnemyStateMachine>() != null)
        {
            enemyList = psmObj.GetComponent<EnemyStateMachine>().inRangeAlliedEnemies;
        }
        else
        {
            enemyList = psmObj.GetComponent<PlayerStateMachine>().inRangeEnemies;
        }

        for (int i = 0; i < enemyList.Count; i++)
        {
            EnemyStateMachine tmpEsm = enemyList[i];
            tmpEsm.enableTargetIcon(false);
        }
    }

    /// <summary>
    /// Zoom saved here and restored by ResetCharactersDataForAttack.
    /// </summary>
    private float previousOrthoSize;
	public void StartAttackAnim(bool isPlayer, bool _isAlliedNPC = false)
	{
        // Stores the allied flag for the later end and reset steps.
        isAlliedNPC = _isAlliedNPC;
        previousOrthoSize = mainCamera.orthographicSize;
		
		mainCamera.orthographicSize = AMManager.Instance().DEFAULT_ORTHO_SIZE;
		// Camera follow is turned off so it cannot pull away from the staged fight.
		mainCamera.GetComponent<CameraFollowPlayer>().enabled = false;

		bAttackAnimRunning = true;
		// Starting a staging clears the attack-over flag that StopAttackTimer checks.
		isAttackOver = false;

		bPAnimStart = true;
		bEAnimStart = true;

		// Saves the target's flip; the attacker's flip goes into pActualFlip from its body sprite
		// or its own renderer.
		eActualFlip = _attackAnimEnemyGO.GetComponent<SpriteRenderer> ().flipX;
        if (isAlliedNPC)
        {
            pActualFlip = _attackAnimPlayerGO.GetComponent<SpriteRenderer>().flipX;
            // The attacker is turned to face right toward the target.
            _attackAnimPlayerGO.GetComponent<SpriteRenderer>().flipX = false;
        }
        else if (_attackAnimPlayerGO.GetComponent<EnemyStateMachine>() != null)
        {
            pActualFlip = _attackAnimPlayerGO.GetComponent<SpriteRenderer>().flipX;
            _attackAnimPlayerGO.GetComponent<SpriteRenderer>().flipX = false;
        }
        else if (_attackAnimPlayerGO.GetComponent<PlayerStateMachine>() != null)
        {
            pActualFlip = _attackAnimPlayerGO.GetComponent<PlayerStateMachine>().anim_body.gameObject.GetComponent<SpriteRenderer>().flipX;
            _attackAnimPlayerGO.GetComponent<PlayerStateMachine>().playerFlip(false);
        }

		_attackAnimEnemyGO.GetComponent<SpriteRenderer>().enabled = true;
		// A non-lifeform target is flipped to face left toward the attacker; a lifeform target is
		// left unflipped.
		if (_attackAnimEnemyGO.GetComponent<EnemyStateMachine>()._enemyRaceType != EnemyStateMachine.RaceType.Lifeform) {
			_attackAnimEnemyGO.GetComponent<SpriteRenderer> ().flipX = true;
		} else {
			_attackAnimEnemyGO.GetComponent<SpriteRenderer> ().flipX = false;
		}

		pActualPos = _attackAnimPlayerGO.transform.position;
		eActualPos = _attackAnimEnemyGO.transform.position;

		// For a player attack both destinations come from the attacker's anchor transforms.
		if (isPlayer) {
			Vector3 playerAttackPosition = _attackAnimPlayerGO.gameObject.GetComponent<PlayerStateMachine>().playerAttackPosition.position;
			Vector3 enemyAttackPosition = _attackAnimPlayerGO.gameObject.GetComponent<PlayerStateMachine>().enemyAttackPosition.position;
			pDestPos = new Vector3 (playerAttackPosition.x, playerAttackPosition.y, playerAttackPosition.z);

			eDestPos = enemyAttackPosition;
		} else {
			// For an enemy attack both meet around the screen centre; with the centre at x = 10
			// the attacker goes to x 8.5 and the target to x 11.5, both at the z of the enemy's
			// player anchor.
			Vector3 midPoint = mainCamera.ScreenToWorldPoint ((new Vector3 (Screen.width / 2, Screen.height / 2, mainCamera.nearClipPlane)));

			Vector3 playerAttackPosition = _attackAnimEnemyGO.gameObject.GetComponent<EnemyStateMachine>().playerAttackPosition.position;
			Vector3 enemyAttackPosition = _attackAnimEnemyGO.gameObject.GetComponent<EnemyStateMachine>().enemyAttackPosition.position;
			pDestPos = new Vector3 (midPoint.x - 1.5f, midPoint.y, playerAttackPosition.z);

			eDestPos = new Vector3 (midPoint.x + 1.5f, midPoint.y, playerAttackPosition.z);
		}

        // Shows each fighter's tile under it in Midground so both appear to stand on their
        // squares.
        SetCurrentTileSprite(_attackAnimPlayerGO, L_MIDGROUND, true);
        SetCurrentTileSprite(_attackAnimEnemyGO, L_MIDGROUND, true);

        pStartTime = eStartTime = Time.time;
		// Journey lengths are taken from the positions at staging start and divide the elapsed
		// distance in Update.
		pJourneyLength = Vector3.Distance(_attackAnimPlayerGO.transform.position, pDestPos);

		eJourneyLength = Vector3.Distance(_attackAnimEnemyGO.transform.position, eDestPos);

		AMManager.Instance().enableDirectionalArrowObj (false);
		// Buttons stay disabled until EndAttackAnim re-enables them for a player attack.
		AMManager.Instance().enableButtons (false);
	}

    /// <summary>
    /// Copies the sprite of the tile a character stands on onto its "tile" child and adds a
    /// coloured platform; with enable false the child is hidden and its sprite cleared.
    /// </summary>
    private void SetCurrentTileSprite(GameObject charObj, string layerName, bool enable)
    {
        Transform tileTransform = charObj.transform.Find("tile");
        tileTransform.gameObject.SetActive(enable);
        SpriteRenderer spriteRendererCharTile = charObj.transform.Find("tile").GetComponent<SpriteRenderer>();
        spriteRendererCharTile.enabled = true;
        spriteRendererCharTile.sortingLayerName = layerName;
        // Order 1000 places the tile just below the fighters, which use 1001.
        spriteRendererCharTile.sortingOrder = 1000;
        if (charObj.GetComponent<PlayerStateMachine>() != null) {
            spriteRendererCharTile.sprite = charObj.GetComponent<PlayerStateMachine>().playerCurrentTile.gameObject.GetComponent<SpriteRenderer>().sprite;
            CreateTilePlatform(tileTransform, "Player");
        } else {
            EnemyStateMachine esmTmp = charObj.GetComponent<EnemyStateMachine>();
            spriteRendererCharTile.sprite = esmTmp.enemyCurrentTile.gameObject.GetComponent<SpriteRenderer>().sprite;
            // Allied NPCs get the blue player platform, other enemies the red one.
            if (esmTmp._subType == EnemyStateMachine.SubType.AlliedNPC) {
                CreateTilePlatform(tileTransform, "Player");
            } else {
                CreateTilePlatform(tileTransform, "Enemy");
            }
        }

        if (enable == false) {
            spriteRendererCharTile.sprite = null;
        }
    }

	/// <summary>
	/// Starts the return trip: the fighters go back to idle and their old facing, tiles are hidden,
	/// and new journey lengths are measured to the saved positions.
	/// </summary>
	public void EndAttackAnim(bool isPlayer)
	{
		bAttackAnimEnded = true;

		// Any bullet animation from the enemy side is destroyed as the fight ends.
		if(EnemyManager.Instance()._bulletAnim != null)
		{
			UnityEngine.Object.Destroy(EnemyManager.Instance()._bulletAnim);
		}

        if (isAlliedNPC)
        {
            EnemyStateMachine esmTmp = _attackAnimPlayerGO.GetComponent<EnemyStateMachine>();
            esmTmp.anim.Play(esmTmp.ANIM_IDLE);
            _attackAnimPlayerGO.GetComponent<SpriteRenderer>().flipX = eActualFlip;
        }
        else if (_attackAnimPlayerGO != null)
        {
            if(_attackAnimPlayerGO.GetComponent<PlayerStateMachine>() != null)
            {
                PlayerStateMachine psmTmp = _attackAnimPlayerGO.GetComponent<PlayerStateMachine>();
                psmTmp.playAnimation(0, string.Empty);
                // An officer's flip is restored only when the target is not a lifeform.
                if (_attackAnimEnemyGO.GetComponent<EnemyStateMachine>()._enemyRaceType != EnemyStateMachine.RaceType.Lifeform)
                {
                    psmTmp.playerFlip(pActualFlip);
                }
            }
            else
            {
                EnemyStateMachine esmTmp = _attackAnimPlayerGO.GetComponent<EnemyStateMachine>();
                esmTmp.anim.Play(esmTmp.ANIM_IDLE);
                _attackAnimPlayerGO.GetComponent<SpriteRenderer>().flipX = eActualFlip;
            }
        }

		EnemyStateMachine tmpEnemy = _attackAnimEnemyGO.GetComponent<EnemyStateMachine>();
        if(tmpEnemy._enemyRaceType == EnemyStateMachine.RaceType.Lifeform)
        {
            if (tmpEnemy.GetHealth() > 0) {
                tmpEnemy.anim.Play("idle");
            }
        }
        else
        {
            if (tmpEnemy.GetHealth() > 0) {
                tmpEnemy.anim.Play(tmpEnemy.ANIM_IDLE);
            }
        }

        // A dead target keeps its staging flip so its death animation plays in place.
        if (tmpEnemy.GetHealth() > 0) {
            _attackAnimEnemyGO.GetComponent<SpriteRenderer>().flipX = eActualFlip;
        }

        SetCurrentTileSprite(_attackAnimPlayerGO, L_LAYER_0, false);
        SetCurrentTileSprite(_attackAnimEnemyGO, L_LAYER_0, false);

		// Resets the timer so the return lerp starts from a fraction of zero.
		pStartTime = eStartTime = Time.time;
		pJourneyLength = Vector3.Distance(_attackAnimPlayerGO.transform.position, pActualPos);

		eJourneyLength = Vector3.Distance(_attackAnimEnemyGO.transform.position, eActualPos);

		// Only player attacks re-enable the mission buttons here.
		if (isPlayer) {
			AMManager.Instance().enableButtons (true);
		}
	}

	/// <summary>
	/// Adds the platform prefab once per tile: the first call makes it the only child, so later
	/// calls see childCount 1 and skip.
	/// </summary>
	public void CreateTilePlatform(Transform objParent, string type) {
		if(objParent != null && objParent.childCount == 0) {
			GameObject tileObj = Resources.Load ("Prefabs/AwayMission/tile_platform") as GameObject;
			if (tileObj) {
				tileObj = GameObject.Instantiate (tileObj, objParent)as GameObject;
			}

			switch(type) {
			case "Player":
				// Blue tint for officers and allied NPCs, red tint for enemies.
				tileObj.GetComponent<SpriteRenderer>().color = new Color32(151,189,252,255);
				break;
			case "Enemy":
				tileObj.GetComponent<SpriteRenderer>().color = new Color32(232,140,136,255);
				break;
			}
		}
	}

	public void setPlayerPath(PlayerStateMachine psm, GameObject start, GameObject destinition)
	{
		// The pathfinder rebuilds its node list before start and end are set, so the path reflects
		// current walkability.
		psm.playerPathFinder.gridCreated = false;
		psm.playerPathFinder.CreateNodesList (null);
		psm.playerPathFinder.SetStartTarget (start);
		psm.playerPathFinder.SetEndTarget (destinition,false);
	}

	/// <summary>
	/// Returns the neighbouring node in the given direction only if it is walkable or a floor
	/// hazard, otherwise null.
	/// </summary>
	public GameObject GetTileToMove(PathNode node, Const.DIRECTIONS direction)
	{
		PathNode next = AMManager.Instance().getAdjacentNode(node, direction);
		if(next != null)
		{
			if(next.tag == Const.WALKABLE || next.tag == Const.FLOOR_HAZARD)
			{
				return next.gameObject;
			}
		}
		return null;
	}

	public GameObject GetPlayerGOByIndex(int index)
	{
		// The index must be within _playerList, since the List indexer throws otherwise.
		return _playerList[index].gameObject;
	}

	public void CreatePhaser(Vector3 startPos, Vector3 endPos, PlayerStateMachine psm) 
	{
		// Only one beam exists at a time; the previous one is destroyed first.
		if(_phaserObj != null)
			UnityEngine.Object.Destroy(_phaserObj);

		_phaserObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/AwayMission/PhaserBeam") as GameObject);
		_phaserObj.GetComponent<AnimationEvent>().psm = psm;
		// The beam stays inactive; the phaser animation handler drives its line renderer.
		_phaserObj.SetActive(false);
		AMManager.Instance().amPhaserAnimHandler.FirePhaser(_phaserObj.transform.Find("LaserBeam").GetComponent<LineRenderer>(), true);

		// Random.Range with ints excludes the maximum, so 1, 2 or 3 picks one of the three phaser
		// sounds.
		int sound = UnityEngine.Random.Range(1,4);
		if(sound == 1)
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.AM_ENEMY_PHASER1, false, false);
		}
		else if(sound == 2)
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.AM_ENEMY_PHASER2, false, false);
		}
		else
		{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.AM_ENEMY_PHASER3, false, false);
		}
	}


	/// <summary>
	/// Called once per officer lost; when the third of 3 officers goes, the count reaches 0 and the
	/// mission ends.
	/// </summary>
	public void UpdateAlivePlayersCount()
	{
		_alivePlayersCount--;
		AwayMissionPlayerInfoHud.Instance ().UpdatePlayerInHUD ();
		if(_alivePlayersCount <= 0 )
		{
			// With no officers left the result depends only on whether every objective is
			// complete.
			if ( AMObjective.Instance().isAllObjectivesComplete() ) {
				AMManager.Instance().amsm.ChangeState<AMStateMissionSuccess>();
			} else {
				AMManager.Instance().amsm.ChangeState<AMStateMissionFailed>();
			}

			AchievementManager.Instance().CheckLooseAllOfficer ();
		}
	}

	public void ShowOkPopUp(string title, string description)
	{
		PopUp.Instance().CreatePopUp(1, title, description, "OK", "","");
		GameObject popupObject = PopUp.Instance()._popupObject;
		Button okBtn = popupObject.transform.Find("Panel/Button1").GetComponent<Button>();
		okBtn.onClick.RemoveAllListeners();
		// OK closes the popup, restores the common HUD and loads the "System" scene
		// asynchronously.
		okBtn.onClick.AddListener(() => 
			{
				SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false);
				PopUp.Instance().Destroy(0.0f);
				Hud.Instance().enableCommonHudCanvas(true);
				MainDriver.Instance().setLoadingHint(3);
				SceneManager.LoadSceneAsync("System");
			});
	}

	public int GetAlivePlayersCount(){
		return _alivePlayersCount;
	}

	public void SetTotalStepsCount(int totalSteps)
	{
		_totalSteps = totalSteps;
	}

	public int GetTotalStepsCount()
	{
		return _totalSteps;
	}

	public void SetStepCount(int count)
	{
		_stepsCount = count;
	}

	public int GetStepCount()
	{
		return _stepsCount;
	}

	/// <summary>
	/// Sets the index returned by GetActivePlayerIndex.
	/// </summary>
	public void SetActivePlaertindex(int index)
	{
		_activePlayerIndex = index;
	}

	public int GetActivePlayerIndex()
	{
		return _activePlayerIndex;
	}

	/// <summary>
	/// Per-direction flags kept by the setters below and cleared or set together by
	/// SetAllDirection.
	/// </summary>
	public bool bCheckColNE, bCheckColNW, bCheckColSE, bCheckColSW;

	public void SetIsPlayer(bool isplayer)
	{
		bIsPlayer = isplayer;
	}

	public bool IsPlayer()
	{
		return bIsPlayer;
	}

	/// <summary>
	/// Writes _inputDirection; MovePlayer reads the public inputDirection field instead.
	/// </summary>
	public void SetinputDirection(int direction)
	{
		_inputDirection = direction;
	}

	public int GetInputDirection()
	{
		return _inputDirection;
	}
		
	public void EndPlayerTurn()
	{ 
		// Ends the turn only of an active current player by marking all its steps as used.
		PlayerStateMachine psm = currentPlayerGO.GetComponent<PlayerStateMachine>();
		if (psm.IsPlayerActive())
		{
			if (!AMManager.Instance().amsm.IsCurrentState<AMStateIdle>())
				AMManager.Instance().amsm.ChangeState<AMStateIdle>();
			 // Used steps set to max leaves none; with max 5 the remaining count is 0, below the
			 // combat cost.
			 psm.SetPlayerStepCount(psm.GetMaxStepCount());

			AwayMissionPlayerInfoHud.Instance ().UpdatePlayerInfo (psm);
		}
	}

	public void SetNE(bool isNE)
	{
		bCheckColNE = isNE;
	}

	public bool IsNorthEast()
	{
		return bCheckColNE;
	}

	public void SetNW(bool isNW)
	{
		bCheckColNW = isNW;
	}

	public bool IsNorthWest()
	{
		return bCheckColNW;
	}

	public void SetSE(bool isSE)
	{
		bCheckColSE = isSE;
	}

	public bool IsSouthEast()
	{
		return bCheckColSE;
	}

	public void SetSW(bool isSW)
	{
		bCheckColSW = isSW;
	}

	public bool IsSouthWest()
	{
		return bCheckColSW;
	}

	public bool isAttackAnimRunning()
	{
		return bAttackAnimRunning ;
	}

	public void SetAllDirection(bool status)
	{
		bCheckColNE = status;
		bCheckColNW = status;
		bCheckColSE = status;
		bCheckColSW = status;
	}

	/// <summary>
	/// Moves a player one tile in the direction held in inputDirection, unless it is already
	/// moving.
	/// </summary>
	public void MovePlayer(PlayerStateMachine psm)
	{
		if(!psm.IsCurrentState<PlayerStateMove>())
		{
			GameObject pNextTile = GetTileToMove(psm.playerCurrentTile.GetComponent<PathNode>(), (Const.DIRECTIONS)inputDirection);
			GameObject pStartTile = psm.playerCurrentTile;

			// No walkable neighbour in that direction means no move.
			if (pNextTile == null) {
				return;
			}

			setPlayerPath(psm, pStartTile, pNextTile);

			if(psm.playerPathFinder.solvedPath != null)
			{
				// The step cost is the path length minus one; a two-node path costs 1, so max 5
				// with 4 used can still move.
				if(psm.playerPathFinder.solvedPath.Count > 0 
					&& psm.GetMaxStepCount() - psm.GetPlayerStepCount() >= (psm.playerPathFinder.solvedPath.Count-1))
				{
					psm.ChangeState<PlayerStateMove>();
				}
				else if (psm.playerPathFinder.solvedPath.Count > 0 
					&& PlayerManager.Instance().currentPlayerGO.GetComponent<PlayerStateMachine>() != psm) 
				{
					psm.letMovenonSelectedPlayer = true;
					psm.ChangeState<PlayerStateMove>();
				}
			}
		}
	}

	/// <summary>
	/// Makes a living officer the current player and refreshes its range, banner, attack button and
	/// interactable prompts; null or dead officers are ignored.
	/// </summary>
	public void ActivatePlayer(PlayerStateMachine psm) {
		if (psm == null) {
			return;
		}

		if (psm.IsPlayerAlive() == true) {

			psm.SetOfficerReviveStatus (false);
			psm.EnableHealthBar (true);
			psm.EnableActionPtBar (true);

			// The camera centre target and the current player become the same object.
			playerObjToCenter = currentPlayerGO = psm.gameObject;

			CameraFollowPlayer.getInstance().SetTarget(currentPlayerGO, "Player");

			if (MainDriver.Instance ()._tutManager != null && !MainDriver.Instance ().IsAwayMissionTutorialCompleted ()) {
				MainDriver.Instance ()._tutManager.FireEvent ("SWITCHTURN");
			}

			psm.bIsActive = true;
			AMManager.Instance().ShowRange(psm.playerSightRange, true, psm, null);

			psm.SetIsplayerSelectable (true);

            //banner details
            Sprite imgSprite = ResourceDatabase.Instance().GetSprite(psm.officerCode);
            // The banner text is the officer's localized short label followed by "'s " and the
            // localized turn text.
            AMManager.Instance().showBanner(LocalizationManager.Instance.GetText(psm.labelShort)+"'s " +LocalizationManager.Instance.GetText("UI_TURN"), imgSprite, Color.white);
            AMManager.Instance().updateDirectionalArrowPosition (psm);

            // The officer's tile is marked non-walkable and its node links updated, so paths
            // cannot pass through it.
            psm.playerCurrentTile.tag = Const.NONWALKABLE;
			AMManager.Instance().SetNodeConnectionOnStateChange(psm.playerCurrentTile, null);
			AMManager.Instance().checkForDirectionalArrows(psm);

            // The range list is pruned as it is walked; each removal steps j back so the next
            // enemy is not skipped.
            if (psm.inRangeEnemies.Count > 0) {
				for (int j = 0; j < psm.inRangeEnemies.Count; j++) {
					EnemyStateMachine esmTmp = psm.inRangeEnemies [j];
					esmTmp.EnableBaseTileAnimator(true);
					// Dead or neutralized enemies leave the range list and their tile animation
					// stops.
					if (esmTmp.IsEnemyAlive () == false || esmTmp._subType == EnemyStateMachine.SubType.Nutralized) {
						esmTmp.EnableBaseTileAnimator(false);
						psm.inRangeEnemies.Remove (esmTmp);
						j--;
						AMManager.Instance ().amsm.enableAttackButton (false,false);
					} else if (!esmTmp.getPlayerIsInEnemyRange ()) {
						esmTmp.EnableBaseTileAnimator(false);
						psm.inRangeEnemies.Remove (esmTmp);
						j--;
					} else if (esmTmp._subType == EnemyStateMachine.SubType.Hostile) {
						// Hostile enemies that see any player are queued with AMManager and added
						// to combatEnemies once.
						if (esmTmp.inRangePlayers.Count > 0) {
							AMManager.Instance ().AddCharacterToList (esmTmp.gameObject);
						}

						if (!psm.combatEnemies.Contains (esmTmp)) {
							psm.combatEnemies.Add (esmTmp);
						}

						// Each enemy sets the attack button again, so the enemy processed last
						// decides its final state.
						if (psm.GetMaxStepCount () - psm.GetPlayerStepCount () >= COST_FOR_COMBAT && AMManager.Instance().isPlayerChance()) {
							AMManager.Instance ().amsm.enableAttackButton (true,false);
						} else {
							AMManager.Instance ().amsm.enableAttackButton (false,false);
						}

						esmTmp.changeSelectionCircle(true);
					} else {
						if (psm.GetMaxStepCount () - psm.GetPlayerStepCount () >= COST_FOR_COMBAT && AMManager.Instance().isPlayerChance()) {
							// Non-hostile targets enable the attack button only when they are not
							// allied NPCs.
							if (esmTmp._subType != EnemyStateMachine.SubType.AlliedNPC) {
								AMManager.Instance ().amsm.enableAttackButton (true,false);
							}
						} else {
							AMManager.Instance ().amsm.enableAttackButton (false,false);
						}
					}
				}
			} else {
				AMManager.Instance ().amsm.enableAttackButton (false,false);
			}

            if (psm.inRangeInjuredNPC.Count > 0)
            {
                for (int kk = 0; kk < psm.inRangeInjuredNPC.Count; kk++)
                {
                    // Living injured NPCs in range are highlighted and queued with AMManager.
                    EnemyStateMachine nesm = psm.inRangeInjuredNPC[kk].GetComponent<EnemyStateMachine>();
                    if (nesm.IsEnemyAlive())
                    {
                        nesm.EnableBaseTileAnimator(true);
                        AMManager.Instance().AddCharacterToList(psm.inRangeInjuredNPC[kk]);
                    }
                }
            }
			if (psm.inRangeAlliedNPC.Count > 0)
			{
				for (int kk = 0; kk < psm.inRangeAlliedNPC.Count; kk++)
				{
					EnemyStateMachine nesm = psm.inRangeAlliedNPC[kk];
					if (nesm.IsEnemyAlive())
					{
						nesm.EnableBaseTileAnimator(true);
					}else{
						// Dead allied NPCs are dropped from the range list, with kk stepped back
						// after each removal.
						psm.inRangeAlliedNPC.Remove(nesm);
						kk--;
					}
				}
			}
				
			// Interactable prompts are refreshed last, once the range lists are up to date.
			playerInteractibleInRange (psm);
		}
	}

	public void playerInteractibleInRange(PlayerStateMachine psm)
	{
		// Prompts are not shown at all when AMManager does not allow the bulb.
		if (!AMManager.Instance ().CanShowBulb ()) {
			return;
		}
		if (psm.inRangeInteractables.Count > 0) {
			for (int k = 0; k < psm.inRangeInteractables.Count; k++) {
				GameObject acObj = psm.inRangeInteractables [k];
				if (acObj == null) {
					continue;
				}

				// The text before the first '#' in an object's name is its code and selects which
				// state machine to check.
				string[] nameSplit = acObj.name.Split ('#');

				string oCode = nameSplit [0];
				if (oCode == "oc7") {
					AlienDeviceStateMachine adsm = acObj.GetComponent<AlienDeviceStateMachine> ();
					// Devices and outcrops keep their prompt until both engineering and science
					// are done; the outcrop must also be used up.
					if (adsm.isEngineeringDone && adsm.isScienceDone) {
						adsm.EnableAlienDevicePopUp (false);
					} else {
						adsm.EnableAlienDevicePopUp (true);
					}
				} else if (oCode == "oc10") {
					AlienTransponderStateMachine atsm = acObj.GetComponent<AlienTransponderStateMachine> ();
					// A transponder that has already interacted with a player is left as it is.
					if (!atsm.IsInteractedWithPlayer) {
						if (atsm.isEngineeringDone && atsm.isScienceDone) {
							atsm.EnableAlienTransponderPopUp (false);
						} else {
							atsm.EnableAlienTransponderPopUp (true);
						}
					}
				} else if (oCode == "oc8") {
					BlockageStateMachine bsm = acObj.GetComponent<BlockageStateMachine> ();
					// A blockage hides its prompt once engineering and combat are done, or while
					// it is active.
					if (bsm.isEngineeringDone && bsm.isCombatDone) {
						bsm.EnableBlockagePopUp (false);
					} else if (bsm.isActive) {
						bsm.EnableBlockagePopUp (false);
					} else {
						bsm.EnableBlockagePopUp (true);
					}
				} else if (oCode == "oc21") {
					DilithiumOutcropStateMachine dosm = acObj.GetComponent<DilithiumOutcropStateMachine> ();
					if (dosm.isEngineeringDone && dosm.isScienceDone && dosm.dilOutState == DilithiumOutcropStateMachine.DilOutState.USED) {
						dosm.EnableDilithiumOutcropPopUp (false);
					} else {
						dosm.EnableDilithiumOutcropPopUp (true);
					}
				} else if (oCode == "oc18") {
					CloakedStateMachine csm = acObj.GetComponent<CloakedStateMachine> ();
					// A cloaked object keeps its prompt until diplomacy is done.
					if (csm.isDiplomacyDone) {
						csm.EnableCloakedPopUp (false);
					} else {
						csm.EnableCloakedPopUp (true);
					}
				}
			}
		}
	}

	public void Destroy()
	{
		// Clears the team and the singleton, so the next Instance call builds a new manager and
		// spawning must run again.
		_playerList.Clear();
		_playerList = null;
		_instance = null;
	}
}
#endregion
