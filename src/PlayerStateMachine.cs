/*
 * Drives one away-mission officer on the tile grid. It is a MachineBehaviour that registers ten
 * player states and starts in PlayerStateBeamIn, and it holds the data and visuals that those
 * states and the global managers (AMManager, PlayerManager, EnemyManager) work on. InIt must run
 * once after placement: it loads master values into shared Const fields, sets action points,
 * health and phaser damage, builds the action-point bar and sight-range object, and makes index 0
 * the active officer. Spent steps count upward against a maximum, and HasActionPoints ends the
 * turn through SetPreviousCharacterData and AMManager.SwitchChars once they run out. An attack
 * runs AttackAnim, then PhaserReachedAtEnemy applies damage and EndPlayerAttack chooses between
 * another attack and fading out, while lethal damage in reduceHealth plays the death, drops the
 * officer from mission and ship data and schedules a revive.
 */
using Framework.StateMachine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using X_UniTMX.Utils;

public class PlayerStateMachine : MachineBehaviour
{
    /// <summary>
    /// Waits 0.001 seconds, then acts only if the main camera has a parent: it optionally vibrates
    /// the device and plays the one-shot shake state on that parent's Animator. The parent must
    /// carry an Animator, or GetComponent returns null and the next line throws. The Animator is
    /// enabled first because a disabled Animator does not update.
    /// </summary>
    public System.Collections.IEnumerator ShakeCameraAnim()
    {
        yield return new WaitForSeconds(0.001f);
        if (Camera.main.transform.parent != null)
        { 
            if (MainDriver.Instance().isVibrationEnable){
                Handheld.Vibrate();
            }
            Camera.main.transform.parent.gameObject.GetComponent<Animator>().enabled = true;
            Camera.main.transform.parent.gameObject.GetComponent<Animator>().Play("BattleCamShakeOnetime");
        }
    }
    /// <summary>
    /// Registers the ten states this machine can switch between, and makes PlayerStateBeamIn the
    /// initial state, so a newly spawned officer starts by beaming in.
    /// </summary>
    public override void AddStates()
    {
        AddState<PlayerStateIdle>();
        AddState<PlayerStateMove>();
        AddState<PlayerStateAttack>();
        AddState<PlayerStateDie>();
        AddState<PlayerStateInteracting>();
        AddState<PlayerStateBeamIn>();
        AddState<PlayerStateBeamOut>();
        AddState<PlayerStateAttackFadeIn>();
        AddState<PlayerStateAttackFadeOut>();
        AddState<PlayerStateRevive>();
        SetInitialState<PlayerStateBeamIn>();
    }

    /// <summary>
    /// Mirrors the body and head sprites together, so both halves of the officer always face the
    /// same way.
    /// </summary>
    public void playerFlip(bool flipX)
    {
        if (flipX)
        {
            animDir = -1;
            anim_body.gameObject.GetComponent<SpriteRenderer>().flipX = true;
            anim_head.gameObject.GetComponent<SpriteRenderer>().flipX = true;
        }
       else
        {
            animDir = -1;
            anim_body.gameObject.GetComponent<SpriteRenderer>().flipX = false;
            anim_head.gameObject.GetComponent<SpriteRenderer>().flipX = false;
        }

    }

    /// <summary>
    /// Moves body and head into the given sorting layer with fixed orders 1001 and 1002, so the
    /// head draws over the body. enableSortingScript switches the SortingOrderAutoCalculator on
    /// both halves at once.
    /// </summary>
    public void setSpriteLayer(string layerName, bool enableSortingScript = true)
    {
        anim_body.GetComponent<SortingOrderAutoCalculator>().enabled = enableSortingScript;
        anim_body.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = layerName;
        anim_body.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 1001;

        anim_head.GetComponent<SortingOrderAutoCalculator>().enabled = enableSortingScript;
        anim_head.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = layerName;
        anim_head.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 1002;
    }

    /// <summary>
    /// Shows or hides both halves at once; their Animators keep running either way.
    /// </summary>
    public void enableSpriteRenderers(bool flag)
    {
        anim_body.gameObject.GetComponent<SpriteRenderer>().enabled = flag;
        anim_head.gameObject.GetComponent<SpriteRenderer>().enabled = flag;
    }

    /// <summary>
    /// Plays the state named by putting "Body_" and "Head_" in front of the entry at animationID in
    /// GlobalVariable.Instance.characterAnimations, so both controllers need matching state names.
    /// It then updates effect sorting and outline colour for the same ID. Only ID 0 sets animator
    /// speed, so a speed chosen there stays in force for later animations until ID 0 plays again.
    /// </summary>
    public void playAnimation(int animationID,string overloadName="")
    {
        anim_body.Play("Body_" + GlobalVariable.Instance.characterAnimations[animationID]);
        anim_head.Play("Head_" + GlobalVariable.Instance.characterAnimations[animationID]);
        CustomizePlayerEffectAnimation(animationID, overloadName);
        if (animationID == 0)
        {
            // With a game speed above 1 the idle is slowed to 0.333. Example: at timeScale 3 that
            // gives 3 × 0.333 ≈ 1, close to normal rate.
            if (Time.timeScale > 1f)
            {
                anim_body.speed = 0.333f;
                anim_head.speed = 0.333f;
            }
            else
            {
                anim_body.speed = 1f;
                anim_head.speed = 1f;
            }
        }
        if (animationID == 3)
        {
            // ID 3 also starts the beam-out body fade. The coroutine runs on MainDriver rather
            // than on this component, so deactivating this officer does not stop it.
            MainDriver.Instance().StartCoroutine( MainDriver.Instance().BeamOutBodyAnimation(anim_body.GetComponent<SpriteRenderer>(), anim_head.GetComponent<SpriteRenderer>()));
        }
    }

    /// <summary>
    /// Picks which effect sprite to line up with the officer for the given animation ID: 2 and 3
    /// use beamOutEffect, 27 and 32 use hitEffect, 35 uses speechBubbleEffect, and any other ID
    /// changes nothing. The "MaleOfficer_Head" child and both outline SpriteRenderers are looked up
    /// before the switch, so every ID needs them.
    /// </summary>
    public void CustomizePlayerEffectAnimation(int animationID,string overloadName="")
    {
        SpriteRenderer effect = null;
        // Stays white unless the current enemy's race maps to an effect below; it is applied to
        // both outlines.
        Color outlineColor = Color.white;
        SpriteRenderer officerSprite = transform.Find("MaleOfficer_Head").GetComponent<SpriteRenderer>();
        SpriteRenderer bodyOutlineSprite = bodyOutline.GetComponent<SpriteRenderer>();
        SpriteRenderer headOutlineSprite = headOutline.GetComponent<SpriteRenderer>();
        //______Name of all Power Full hit effect Array_____
        string target_movingEffect = "HURT_REACTION";
        // These names serve both as Animator state names on hitEffect and as master-value keys for
        // the outline colour.
        string lightning = "electriceffect";
        string slash = "greenblast";
        string poison = "poisoneffect";
        string talosianEffect = "talosianeffect";
        //____________________________________________
        switch (animationID)
        {
            case 2:
            case 3:
                effect = beamOutEffect.GetComponent<SpriteRenderer>();
                break;
            case 32:
            case 27:
                // Falls back to the caller's overloadName when there is no current enemy or its
                // race has no case below; the outline then stays white.
                string powerFullHitArray = overloadName;                            
                if (EnemyManager.Instance()._currentEnemy)
                {                            
                    // Example: a Bajoran enemy selects "greenblast" as the animation and reads its
                    // outline colour from the "greenblast" master value.
                    switch (EnemyManager.Instance()._currentEnemy._enemyRaceType)
                    {
                        case EnemyStateMachine.RaceType.Borg:
                        case EnemyStateMachine.RaceType.APU:
                            powerFullHitArray = lightning;
                            outlineColor = GetHitEffectOutlineColor(lightning);
                            break;
                        case EnemyStateMachine.RaceType.Klingon:
	                    case EnemyStateMachine.RaceType.Ferengi:
	                    case EnemyStateMachine.RaceType.Qualari:
	                    case EnemyStateMachine.RaceType.Orion:
	                    case EnemyStateMachine.RaceType.Gorn:                            
                            powerFullHitArray = target_movingEffect;
                            outlineColor = GetHitEffectOutlineColor(target_movingEffect);
                            break;
                        case EnemyStateMachine.RaceType.Bajoran:
                            powerFullHitArray = slash;
                            outlineColor = GetHitEffectOutlineColor(slash);
                            break;
                        case EnemyStateMachine.RaceType.Lifeform:
                            powerFullHitArray = poison;
                            outlineColor = GetHitEffectOutlineColor(poison);
                            break;
                        case EnemyStateMachine.RaceType.Talosian:
                            powerFullHitArray = talosianEffect;
                            outlineColor = GetHitEffectOutlineColor(talosianEffect);
                            break;
                    }
                }                              
                
                // The effect animation is only queued while hitEffect is inactive, and the
                // coroutine waits for something else to activate it. If hitEffect is already
                // active, no new Play is issued here; only the sorting and outline below are
                // updated.
                if (!hitEffect.activeInHierarchy)
                {
                    StartCoroutine(PlayHitEffectAnimationAfterInterval(powerFullHitArray));
                }
                effect = hitEffect.GetComponent<SpriteRenderer>();
                break;
            case 35:
                effect = speechBubbleEffect.GetComponent<SpriteRenderer>(); ;
                break;
        }
        // Puts the effect one order above the head and both outlines one order below it, all in
        // the head's layer. Example: a head at order 1002 puts the effect at 1003 and the outlines
        // at 1001. The outlines always take outlineColor, which is white for IDs 2, 3 and 35.
        if (effect != null)
        {
            effect.sortingLayerName = officerSprite.sortingLayerName;
            bodyOutlineSprite.sortingLayerName = officerSprite.sortingLayerName;
            headOutlineSprite.sortingLayerName = officerSprite.sortingLayerName;
            effect.sortingOrder = officerSprite.sortingOrder + 1;
            bodyOutlineSprite.sortingOrder = officerSprite.sortingOrder - 1;
            headOutlineSprite.sortingOrder = officerSprite.sortingOrder - 1;
            bodyOutlineSprite.color = outlineColor;
            headOutlineSprite.color = outlineColor;
        }
    }

    /// <summary>
    /// Get string r,g,b value convert it into Color. 
    /// </summary>
    /// <param name="effectName">string value</param>
    /// <returns></returns>
    private Color GetHitEffectOutlineColor(string effectName)
    {
        // Reads a comma-separated "r,g,b" master value for effectName and parses its first three
        // parts; any further parts are ignored. The three-argument Color constructor sets alpha to
        // 1. Fewer than three parts throws IndexOutOfRangeException. float.Parse uses the current
        // culture, and a part it cannot parse throws FormatException.
        string[] outLineColors = MVController.Instance().getStringMasterValueBasedOnKey(effectName).Split(',');
        Color outLineColor = new Color(float.Parse(outLineColors[0]), float.Parse(outLineColors[1]), float.Parse(outLineColors[2]));
        return outLineColor;
    }

    /// <summary>
    /// Will check every frame if hit Effect object on PlayerGO is enabled, after that it will Play animation.
    /// </summary>
    /// <param name="animationName"></param>
    /// <returns></returns>
    private IEnumerator PlayHitEffectAnimationAfterInterval(string animationName)
    {
            // Polls once per frame until hitEffect becomes active. The coroutine belongs to this
            // component, so it ends without playing anything if this officer's GameObject is
            // deactivated first.
            while(!hitEffect.activeInHierarchy)
            {
                yield return null;
            }
        
                if (hitEffect.activeInHierarchy)
                {
                    // The check repeats the loop's exit condition, so reaching this line means
                    // hitEffect is active in the same frame.
                    hitEffect.GetComponent<Animator>().Play(animationName);
                }
    }

    /// <summary>
    /// After time seconds, returns the officer to animation 0 and restores sound volume through
    /// HandleVolume(1f, 0).
    /// </summary>
    public IEnumerator playIdleAnimationAfterInterval(float time)
    {
        yield return new WaitForSeconds(time);
        playAnimation(0);
        SoundManager.Instance().HandleVolume(1f, 0);
    }

    /// <summary>
    /// Puts the health bar background, its fill and every action-point pip into layerName with
    /// orders 1000, 1001 and 1002, so they stack back to front. A later EnableHealthBar call resets
    /// the health bar to "Layer 1" and its own orders.
    /// </summary>
    public void setHealthAndActionPtsBarLayer(string layerName)
    {
        transform.Find("healthbarbg").GetComponent<SpriteRenderer>().sortingLayerName = layerName;
        transform.Find("healthbarbg").GetComponent<SpriteRenderer>().sortingOrder = 1000;
        transform.Find("healthbarbg/healthbarfg").GetComponent<SpriteRenderer>().sortingLayerName = layerName;
        transform.Find("healthbarbg/healthbarfg").GetComponent<SpriteRenderer>().sortingOrder = 1001;
        // Needs _actionPtBarGO, which InIt creates; before InIt it is null.
        for (int i = 0; i < _actionPtBarGO.transform.childCount; i++)
        {
            GameObject childObj = _actionPtBarGO.transform.GetChild(i).gameObject;
            childObj.GetComponent<SpriteRenderer>().sortingLayerName = layerName;
            childObj.GetComponent<SpriteRenderer>().sortingOrder = 1002;
        }
    }

    /// <summary>
    /// Adds a child named "tile" with an empty SpriteRenderer, offset (-0.5, -0.25) from the
    /// officer; nothing here assigns its sprite.
    /// </summary>
    private void AddTileForAnim()
    {
        GameObject tileGO = new GameObject();
        tileGO.name = "tile";
        tileGO.transform.SetParent(this.transform);
        tileGO.transform.localScale = Vector3.one;
        tileGO.transform.localPosition = new Vector3(-0.5f,-0.25f,0);
        tileGO.AddComponent<SpriteRenderer>();
    }

    void SpeechBubbleInit()
    {
        // Looks the officer up by the serialized officerCode field, not by the code InIt receives,
        // so that field must match a key in the officer dictionary. OfType<string> drops entries
        // that are not strings, nulls included, and copies the rest into new lists.
        OfficerDataStruct data = GameInfoController.Instance().GetOfficerDataDict()[officerCode];
        _speechBubbleInitTextList = data.strSBInit.OfType<string>().ToList();
        _speechBubbleSuccessTextList = data.strSBSuccess.OfType<string>().ToList();
        _speechBubbleFailureTextList = data.strSBFailure.OfType<string>().ToList();
        // The bubble starts hidden, with a greeting already chosen.
        EnableDisableSpeechBubble(false);
        SetUpNewSpeechBubbleText();
    }

    private void EnableDisableSpeechBubble(bool enable)
    {
        _speechBubbleRoot.SetActive(enable);
    }

    private void DisableSpeechBubble()
    {
        // A wrapper with no parameters, so Invoke can call it by name from ShowSpeechBubbleText;
        // renaming it breaks that string.
        EnableDisableSpeechBubble(false);
    }

    private void SetUpNewSpeechBubbleText()
    {
        // Random.Range with int bounds excludes the maximum, so any index from 0 to Count - 1 can
        // be picked. An empty list gives index 0 and the indexer throws.
        _speechBubbleText.text = _speechBubbleInitTextList[UnityEngine.Random.Range(0, _speechBubbleInitTextList.Count)].ToString();
    }

    /// <summary>
    /// percentage is a chance out of 100, tested against a draw from 0 to 9999. Example: 30 shows
    /// the bubble when the draw is below 3000, about 30% of calls; 0 or less never shows it and 100
    /// or more always does. New text is chosen even when the bubble stays hidden, and a shown
    /// bubble hides itself after time seconds.
    /// </summary>
    public void ShowSpeechBubbleText(int percentage, float time)
    {
        SetUpNewSpeechBubbleText();
        int random = UnityEngine.Random.Range(0, 10000);
        if (random < percentage * 100)
        {
            EnableDisableSpeechBubble(true);
            Invoke("DisableSpeechBubble", time);
        }
    }
    public void ShowSpeechBubbleAfterDelay()
    {
        // Uses the turn-start chance and visibility time that InIt loads into Const.
        ShowSpeechBubbleText(Const.SB_PERCENTAGE_OFFICER_BEGINS_THEIR_TURN, Const.SPEECH_BUBBLE_VISIBILTY_TIME);
    }

    /// <summary>
    /// Sets up a placed officer. index is its position among those placed, and only index 0 starts
    /// active. currentTileObj needs a SpriteRenderer, and officerData.code must be a key in the
    /// officer dictionary. Each call appends this object to PlayerManager._playerList, so a second
    /// call lists it twice.
    /// </summary>
    public void InIt(int index, GameObject currentTileObj, SessionOfficerData officerData)
    {
        officerDataStruct = GameInfoController.Instance().GetOfficerDataDict()[officerData.code];
        // These Const fields are static, so every officer's InIt overwrites them with the same
        // master values, and all officers share them.
        Const.SPEECH_BUBBLE_VISIBILTY_TIME = MVController.Instance().getMasterValueBasedOnKey("speechBubbleVisibilityTime");
        Const.SB_PERCENTAGE_OFFICER_BEGINS_THEIR_TURN = MVController.Instance().getMasterValueBasedOnKey("sbPercentageForOfficerBeginsTurn");
        Const.SB_PERCENTAGE_OFFICER_SUCCESSFUL_INTERACTING = MVController.Instance().getMasterValueBasedOnKey("sbPercentageForInteractSuccess");
        Const.SB_PERCENTAGE_OFFICER_FAILS_INTERACTING = MVController.Instance().getMasterValueBasedOnKey("sbPercentageForInteractFailed");
        SpeechBubbleInit();
        // Until the away-mission tutorial is completed, every officer gets 5 action points instead
        // of the officer data value.
        if (!MainDriver.Instance().IsAwayMissionTutorialCompleted())
        {
            SetPlayerMaxStepCount(5);
        }
        else
        {
            SetPlayerMaxStepCount(officerDataStruct.actionPoints);
        }
        _playersightRange = officerDataStruct.sightRange;
        int combatSkillsToDamage = MVController.Instance().getMasterValueBasedOnKey("CombatSkillsToDamage");
        string percentageHD = MVController.Instance().getStringMasterValueBasedOnKey("AMpercentageHD");
        string[] percentages = percentageHD.Split(',');
        // Phaser damage is built from two master values. Example: combatSkills 10 with
        // CombatSkillsToDamage 2 adds 20 to a base of 30, giving 50; a second AMpercentageHD entry
        // of "80" then gives (int)(80 / 100f × 50) = 40. The string needs a comma and a numeric
        // second entry, or the indexing or int.Parse throws.
        int skillDamage = officerData.combatSkills * combatSkillsToDamage;
        // Health and maximum come from the session data, not from the officer template.
        SetHealthPoints(officerData.health);
        SetMaxHealthPoints(officerData.maxHealth);
        phaserPoints = officerDataStruct.phaserPoints + skillDamage;
        phaserPoints = (int)(int.Parse(percentages[1]) / 100f * phaserPoints);
        SetIsplayerSelectable(true);
        playerIndex = index;
        playerCurrentTile = currentTileObj;
        // Replaces the tile's sprite with whatever AMManager returns for it.
        playerCurrentTile.GetComponent<SpriteRenderer>().sprite = AMManager.Instance().getCurrentTileSprite(currentTileObj);
        PlayerManager.Instance()._playerList.Add(gameObject);
        healthBarGO = transform.Find("healthbarbg").gameObject;
        healthBarGO.transform.localPosition = new Vector3(0, 0.85f, 0);
        EnableHealthBar(false);
        // Each officer's own tile is blocked for pathing; for the active officer, index 0, it is
        // reopened below.
        GetComponent<PlayerStateMachine>().playerCurrentTile.tag = Const.NONWALKABLE;
        AddTileForAnim();
        // The bar is sized from the maximum just set, one pip per action point, and starts hidden.
        _actionPtBarGO = CreateActionPointBar(GetMaxStepCount(), transform);
        EnableActionPtBar(false);
        // Only the first officer becomes active: it is made the current officer and the camera
        // target, gets the direction arrow and shows its bars.
        if (playerIndex == 0)
        {
            bIsActive = true;
            PlayerManager.Instance().playerObjToCenter = PlayerManager.Instance().currentPlayerGO = gameObject;
            CameraFollowPlayer.getInstance().SetTarget(PlayerManager.Instance().currentPlayerGO, "Player");
            playerCurrentTile.tag = Const.WALKABLE;
            AMManager.Instance().updateDirectionalArrowPosition(this);
            EnableHealthBar(true);
            EnableActionPtBar(true);
        }
        // The enemy list is cleared before the hidden sight-range object is built from the sight
        // range loaded above.
        inRangeEnemies.Clear();
        addTileRange(gameObject, _playersightRange, new Color32(0, 255, 0, 70));
        AMManager.Instance().ShowRange(playerSightRange, true, this, null, null, false);
        AMManager.Instance().AddSpeechBubble(transform);
        AMManager.Instance().AddTargetIcon(transform);
    }

    /// <summary>
    /// Read and cleared by DisablePlayerAfterDeath; nothing in this class sets it to true.
    /// </summary>
    public bool isHitByFH = false;
    /// <summary>
    /// Written through SetOfficerReviveStatus and read through IsOfficerRevived; nothing else here
    /// touches it.
    /// </summary>
    private bool isRevived;
    public bool bIsInEnemyRange = false;

    #region PlayerData
    private bool bIsPlayerSelectable = true;
    public int animDir = 1;
    private bool bIsPlayerAlive = true;
    public int playerIndex = -1;
    public int engineeringSkills = 100;
    public int scienceSkills = 100;
    public int diplomacySkills = 100;
    public int combatSkills = 100;
    /// <summary>
    /// Action points already spent this turn, counted upward from 0. The remaining points are
    /// _playerMaxStepsCount minus this.
    /// </summary>
    private int _playerStepsCount;
    private GameObject firePoint;
    /// <summary>
    /// The maximum action points per turn, set by InIt; the bar is built with this many pips.
    /// </summary>
    [SerializeField]
    private int _playerMaxStepsCount;
    [SerializeField]
    private int _healthPoints = 0;
    [SerializeField]
    private int _maxHealthPoints;
    /// <summary>
    /// Per-officer lists of what is in range. resetPlayer clears every one except inRangeAlliedNPC,
    /// and InIt clears only inRangeEnemies.
    /// </summary>
    public List<EnemyStateMachine> combatEnemies = new List<EnemyStateMachine>();
    public List<EnemyStateMachine> inRangeEnemies = new List<EnemyStateMachine>();
    public List<EnemyStateMachine> inRangeAlliedNPC = new List<EnemyStateMachine>();
    public List<GameObject> inRangeInjuredNPC = new List<GameObject>();
    public List<GameObject> inRangeInteractables = new List<GameObject>();
    public List<GameObject> inRangeInteractablesFOW = new List<GameObject>();
    public bool isDeductingStep = true;
    private GameObject _actionPtBarGO;
    public bool bCanShowPopUp = false;

    private GameObject tileRangeGO;
    public int apForCombat = 2;
    public int apForDiplomacy = 1;
    public int apForScience = 2;
    public int apForEngineering = 1;
    public int playerSightRange = 2;
    /// <summary>
    /// A default only: InIt replaces it with the computed damage, which PhaserReachedAtEnemy uses
    /// as the base of each hit.
    /// </summary>
    public int phaserPoints = 5;
    #endregion


    #region player Info
    public bool bIsInCombat = false;
    public bool bIsInDiplomacy = false;

    [HideInInspector]
    public PathFinder playerPathFinder;
    public GameObject playerCurrentTile;
    public Const.CHARACTER_STATE _playerState = Const.CHARACTER_STATE.IDLE;

    [HideInInspector]
    public SpriteRenderer _healthBar;
    [HideInInspector]
    public GameObject healthBarGO;
    public Transform playerAttackPosition;
    public Transform enemyAttackPosition;
    public float _speed = 0.5f;
    public string label;
    public string labelShort;
    public string officerCode;

    public int randomTypeOfPlayer = 0;//For introducing variety in hit and die sounds

    public GameObject _speechBubbleRoot;
    public Text _speechBubbleText;
    public List<string> _speechBubbleInitTextList;
    public List<string> _speechBubbleSuccessTextList;
    public List<string> _speechBubbleFailureTextList;

    public GameObject hitEffect;
    public GameObject beamOutEffect;
    public GameObject speechBubbleEffect;
    public GameObject bodyOutline;
    public GameObject headOutline;
    [HideInInspector]
    public GameObject _battleEffectPS;

    public OfficerDataStruct officerDataStruct;

    [HideInInspector]
    public AMManager _amManagerInstance;
    public bool bIsActive = false;//Player

    public bool letMovenonSelectedPlayer = false;

    public Animator anim_body;
    public Animator anim_head;
    public Sprite actionPointGlowSprite;
    public Sprite actionPointNormalSprite;

    #region attackValue
    public int _combatNumber = 0;
    private GameObject phaser;
    public float distance;
    public float _startTime;
    public float _journeyLength;
    public Vector3 _bulletPos;
    public Vector3 _playerPos;
    public Vector3 _enemyPos;
    public Vector3 _destinationPos;

    public bool waitForAttack;
    #endregion


    /// <summary>
    /// Both properties are plain aliases for the public fields playerSightRange and phaserPoints,
    /// so writing either name changes the same value.
    /// </summary>
    public int _playersightRange
    {
        get { return playerSightRange; }
        set { playerSightRange = value; }
    }
    public int _phaserPoints
    {
        get { return phaserPoints; }
        set { phaserPoints = value; }
    }

    //player status
    public void SetPlayerStepCount(int stepCount)
    {
        // Replaces the spent count outright, where UpdatePlayerStepCount adds to it, and redraws
        // the pips; the HUD is not updated here.
        _playerStepsCount = stepCount;
        UpdateActionPointsBar();
    }
    public int GetPlayerStepCount()
    {
        return _playerStepsCount;
    }
    public void SetPlayerMaxStepCount(int maxCount)
    {
        _playerMaxStepsCount = maxCount;
            // Logs the new maximum through Utility.DebugLogError on every call.
            Utility.DebugLogError("Officer: " + label+"_playerMaxStepsCount: " + _playerMaxStepsCount);      
    }
    public int GetMaxHealthPoints()
    {
        return _maxHealthPoints;
    }
    public void SetMaxHealthPoints(int healthPoints)
    {
        _maxHealthPoints = healthPoints;   
    }
    public void SetHealthPoints(int healthCount)
    {
        _healthPoints = healthCount;
    }
    public int GetMaxStepCount()
    {
        return _playerMaxStepsCount;
    }
    public int GetRemainingSteps()
    {
        // Example: a maximum of 6 with 4 spent gives 2. UpdatePlayerStepCount can push the spent
        // count past the maximum, and then this is negative.
        return GetMaxStepCount() - GetPlayerStepCount();
    }
    public void SetPlayerAliveStatus(bool alive)
    {
        bIsPlayerAlive = alive;
    }
    public bool IsPlayerAlive()
    {
        return bIsPlayerAlive;
    }
    public void SetIsplayerSelectable(bool selectable)
    {
        bIsPlayerSelectable = selectable;
    }
    public bool IsPlayerSelectable()
    {
        return bIsPlayerSelectable;
    }
    public int GetHealthPoints()
    {
        return _healthPoints;
    }
    public void SetPlayerActiveStatus(bool status)
    {
        bIsActive = status;
    }
    public bool IsPlayerActive()
    {
        return bIsActive;
    }
    public void SetPlayerEnteredInEnemyRange(bool range)
    {
        bIsInEnemyRange = range;
    }
    public bool GetPlayerIsInEnemyRange()
    {
        return bIsInEnemyRange;
    }
    #endregion


    List<GameObject> aroundTiles = new List<GameObject>();

    public Transform[] neighbours = new Transform[4];
    
    /// <summary>
    /// Tints green the square of tiles within range rows and columns of node, after whitening every
    /// tile recorded by earlier calls. A null node uses row 0, column 0. Example: range 1 gives
    /// actualRange 3 and offsets +1, 0 and -1 on each axis, a 3×3 block; range 2 gives a 5×5 block
    /// from +2 down to -2. Positions where getNode returns null are skipped.
    /// </summary>
    public void ShowRange(PathNode node, int range = 1)
    {
        int actualRange = range * 2 + 1;
        int row = 0;
        int col = 0;
        int startRow;
        int startCol;
        if (node != null)
        {
            row = node._row;
            col = node._col;
        }


        // aroundTiles is never emptied, so this reset visits every tile added by all earlier
        // calls, repeats included.
        for (int j = 0; j < aroundTiles.Count; j++)
        {
            aroundTiles[j].GetComponent<SpriteRenderer>().color = Color.white;
        }

        Color32 greenColor = new Color32(0, 255, 0, 255);
        for (int i = 0; i < actualRange; i++)
        {
            for (int j = 0; j < actualRange; j++)
            {
                startRow = row + (actualRange - i - (range + 1));
                startCol = col + (actualRange - j - (range + 1));
                PathNode node1 = AMManager.Instance().getNode(startRow, startCol);
                if (node1 != null)
                {
                    GameObject tile = node1.gameObject;
                    tile.GetComponent<SpriteRenderer>().color = greenColor;
                    aroundTiles.Add(tile);
                }
            }
        }
    }

    public void EnableHealthBar(bool enable)
    {
        // Whatever layer setHealthAndActionPtsBarLayer chose, this sets the background and fill
        // back to "Layer 1" with orders 1001 and 1002, on both enable and disable.
        healthBarGO.SetActive(enable);
        ((SpriteRenderer)healthBarGO.GetComponent<SpriteRenderer>()).sortingLayerName = "Layer 1";
        ((SpriteRenderer)healthBarGO.GetComponent<SpriteRenderer>()).sortingOrder = 1001;

        ((SpriteRenderer)healthBarGO.transform.Find("healthbarfg").GetComponent<SpriteRenderer>()).sortingLayerName = "Layer 1";
        ((SpriteRenderer)healthBarGO.transform.Find("healthbarfg").GetComponent<SpriteRenderer>()).sortingOrder = 1002;
    }
    public void EnableActionPtBar(bool enable)
    {
        _actionPtBarGO.SetActive(enable);
    }

    /// <summary>
    /// Not a pure query. Once the spent count reaches the maximum, it also ends this officer's turn
    /// by clearing its UI and calling AMManager.SwitchChars. Example: maximum 6 with 6 spent
    /// returns false and switches characters; with 5 spent it returns true with no side effects.
    /// </summary>
    public bool HasActionPoints()
    {
        bool hasAcPoints = false;
        if (_playerStepsCount < _playerMaxStepsCount)
        {
            hasAcPoints = true;
        }
        else
        {
            hasAcPoints = false;
            SetPreviousCharacterData();
            AMManager.Instance().SwitchChars();
        }
        return hasAcPoints;
    }

    /// <summary>
    /// Clears everything tied to the outgoing officer: bars, selectability, direction arrow, sight
    /// range, enemy popups and selection circles, base-tile animators of in-range injured NPCs and
    /// interactable popups. AMManager and the HUD are refreshed last.
    /// </summary>
    private void SetPreviousCharacterData()
    {
        EnableHealthBar(false);
        EnableActionPtBar(false);
        // Shows every pip again inside the now hidden bar, so it is full when the officer is next
        // activated.
        enableActionPoints();

        bIsActive = false;
        bIsPlayerSelectable = false;

        AMManager.Instance().enableDirectionalArrowObj(false);
        getTileRangeObject().SetActive(false);
        tileRangeGO.SetActive(false);

        // Each enemy entry is used without a null check, so every entry must be a live object with
        // an EnemyStateMachine.
        for (int i = 0; i < (int)EnemyManager.Instance()._enemyList.Count; i++)
        {
            GameObject enemyObj = EnemyManager.Instance()._enemyList[i];
            EnemyStateMachine e = enemyObj.GetComponent<EnemyStateMachine>();
            e.getPopupActionObject().SetActive(false);
            e.getCombatPopupObject().SetActive(false);
            e.changeSelectionCircle(false);
            e.EnableBaseTileAnimator(false);
        }
        for (int i = 0; i < inRangeInjuredNPC.Count; i++)
        {
            EnemyStateMachine e = inRangeInjuredNPC[i].GetComponent<EnemyStateMachine>();
            e.EnableBaseTileAnimator(false);
        }
        disableIntractablePopup();
        AMManager.Instance().UpdateCharsIndex();
        AwayMissionPlayerInfoHud.Instance().UpdatePlayerInfo(this);
    }

    /// <summary>
    /// Closes the interaction popups on every blockage, alien device, alien transponder, dilithium
    /// outcrop and cloaked object the managers list. A null list is skipped, but null entries are
    /// skipped only in the dilithium and cloaked lists. A cloaked popup is closed only when it
    /// reports itself open.
    /// </summary>
    public void disableIntractablePopup()
    {
        if (BlockageManager.Instance()._blockageList != null)
        {
            for (int i = 0; i < (int)BlockageManager.Instance()._blockageList.Count; i++)
            {
                GameObject blockageObj = BlockageManager.Instance()._blockageList[i];
                BlockageStateMachine blockage = blockageObj.GetComponent<BlockageStateMachine>();
                blockage.EnableBlockagePopUp(false);
            }
        }
        if (AlienDeviceManager.Instance()._alienDeviceList != null)
        {
            for (int i = 0; i < (int)AlienDeviceManager.Instance()._alienDeviceList.Count; i++)
            {
                GameObject alienDeviceObj = AlienDeviceManager.Instance()._alienDeviceList[i];
                AlienDeviceStateMachine alienDevice = alienDeviceObj.GetComponent<AlienDeviceStateMachine>();
                alienDevice.EnableAlienDevicePopUp(false);
            }
        }

        if (AlienTransponderManager.Instance()._alienTransponderList != null)
        {
            for (int i = 0; i < (int)AlienTransponderManager.Instance()._alienTransponderList.Count; i++)
            {
                GameObject alienTransponderObj = AlienTransponderManager.Instance()._alienTransponderList[i];
                AlienTransponderStateMachine alienTransponder = alienTransponderObj.GetComponent<AlienTransponderStateMachine>();
                alienTransponder.EnableAlienTransponderPopUp(false);
            }
        }
        if (DilithiumOutcropManager.Instance()._dilOutList != null)
        {
            List<GameObject> dilOutList = DilithiumOutcropManager.Instance()._dilOutList;
            for (int i = 0; i < dilOutList.Count; i++)
            {
                if (dilOutList[i] != null)
                {
                    DilithiumOutcropStateMachine dilOut = dilOutList[i].GetComponent<DilithiumOutcropStateMachine>();
                    dilOut.EnableDilithiumOutcropPopUp(false);
                }
            }
        }
        if (CloakedManager.Instance().cloakedObjects != null)
        {
            List<GameObject> cloakedObjects = CloakedManager.Instance().cloakedObjects;
            if (cloakedObjects != null)
            {
                for (int i = 0; i < cloakedObjects.Count; i++)
                {
                    if (cloakedObjects[i] != null)
                    {
                        CloakedStateMachine cloakedObject = cloakedObjects[i].GetComponent<CloakedStateMachine>();
                        if (cloakedObject != null && cloakedObject.isPopupEnabled())
                        {
                            cloakedObject.EnableCloakedPopUp(false);                        
                        }
                    }
                }
            }      
        }
    }

    // tile range calls from other scrips
    public GameObject addTileRange(GameObject player,int rangeType,Color32 color)
    {
        //tile range indicates amount of steps character moves
        GameObject go = Instantiate(Resources.Load("Prefabs/PvP/PlayerTileRange_1")) as GameObject;
        // The range object is named after rangeType, placed at player's origin and shrunk to 0.94
        // scale; tileRangeGO keeps only the most recently created one.
        go.name = "PTRange_"+rangeType;
        go.transform.SetParent(player.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one * 0.94f;

        go.GetComponent<PolygonCollider2D>().enabled = false;
        // For ranges above 1, the collider outline is scaled by (rangeType - 1) + (1 - 0.25 ×
        // (rangeType - 1)), which equals 1 + 0.75 × (rangeType - 1). Example: range 2 gives 1.75,
        // range 3 gives 2.5 and range 4 gives 3.25. Range 1 or less keeps the prefab outline. Only
        // path 0 changes, and the collider stays disabled.
        if (rangeType > 1)
        {
            float tileASequencer = 0.25f;
            Vector2[] polygonVectors = go.GetComponent<PolygonCollider2D>().GetPath(0);
            for (int j = 0; j < polygonVectors.Length; j++)
            {
                polygonVectors[j] = polygonVectors[j] * ((rangeType - 1) + (1 - (tileASequencer * (rangeType - 1))));
            }
            go.GetComponent<PolygonCollider2D>().SetPath(0, polygonVectors);
        }
        // Returned inactive; callers activate it when the range should show.
        go.SetActive(false);
        tileRangeGO = go;
        return go;
    }
    
    public GameObject getTileRangeObject()
    {
        return tileRangeGO;
    }

    /// <summary>
    /// Calls the base Start first. It then caches the health fill, adds and initialises a
    /// PathFinder, and picks randomTypeOfPlayer from 1 to 5, because the int Random.Range excludes
    /// 6.
    /// </summary>
    void Start()
    {
        base.Start();
        _healthBar = transform.Find("healthbarbg/healthbarfg").GetComponent<SpriteRenderer>();
        playerPathFinder = gameObject.AddComponent<PathFinder>();
        playerPathFinder.Init();
        _amManagerInstance = AMManager.Instance();
        randomTypeOfPlayer = UnityEngine.Random.Range(1, 6);
    }

    /// <summary>
    /// Replaces any "ActionPtsBar" under parent with a new one holding one "ActionPoint" prefab per
    /// point, 0.08 apart, with their animators off. The bar shifts left by noOfActionPts / 38.45.
    /// Example: five points put it at x ≈ -0.13, with pips from about -0.13 to 0.19 in parent
    /// space. Destroy takes effect at the end of the frame, so the old bar still exists under the
    /// same name until then.
    /// </summary>
    public GameObject CreateActionPointBar(int noOfActionPts, Transform parent)
    {
        if (parent.transform.Find("ActionPtsBar") != null)
        {
            Destroy(parent.transform.Find("ActionPtsBar").gameObject);
        }


        GameObject actionBarGO = new GameObject();
        actionBarGO.name = "ActionPtsBar";
        actionBarGO.transform.SetParent(parent);
        actionBarGO.transform.localPosition = new Vector3(-(noOfActionPts / 38.45f), 0.73f, 0);       
        actionBarGO.transform.localScale = Vector3.one;

        for (int i = 0; i < noOfActionPts; i++)
        {
            GameObject actionPoint = Instantiate(ResourceDatabase.Instance().GetPrefab("ActionPoint")) as GameObject;
            actionPoint.name = "ActionPoint";
            actionPoint.transform.SetParent(actionBarGO.transform);
            actionPoint.transform.localPosition = new Vector3(i * 0.08f, 0, 0);           
            actionPoint.transform.localScale = Vector3.one;
            actionPoint.GetComponent<Animator>().enabled = false;
        }
        return actionBarGO;
    }
   
    /// <summary>
    /// Adds to the spent count without clamping, so it can exceed the maximum, then refreshes the
    /// pips and the HUD. The default is 1 step; AttackAnim passes COST_FOR_COMBAT.
    /// </summary>
    public void UpdatePlayerStepCount(int count = 1)
    {
        _playerStepsCount += count;
        UpdateActionPointsBar(); 
        AwayMissionPlayerInfoHud.Instance().UpdatePlayerInfo(this);// updating steps remaining on HUD side
    }

    public void SetOfficerReviveStatus(bool revived)
    {
        isRevived = revived;        
    }

    public bool IsOfficerRevived()
    {
        return isRevived;
    }

    public void setHealth(int health)
    {
        _healthPoints = health;
    }

    /// <summary>
    /// Adds without capping at _maxHealthPoints and saves the result for officerCode; the health
    /// bar is not refreshed here.
    /// </summary>
    public void AddHealth(int health)
    {
        _healthPoints += health;
        SessionOfficerSavedData.Instance().saveOfficerHealth(officerCode, _healthPoints);
    }
   
    /// <summary>
    /// Marks the NO_DAMAGE objective failed on every call, before the damage is applied, even for
    /// zero damage. A result of 0 or below is clamped to 0 and starts the death sequence; a
    /// positive result plays a hurt sound. In both cases the final health is saved and the bar
    /// refreshed.
    /// </summary>
    public void reduceHealth(int damage)
    {
        AMObjective.Instance().IsObjectiveFailed(AMObjective.OBJECTIVES.NO_DAMAGE, EnemyStateMachine.RaceType.All);
        _healthPoints = (_healthPoints - damage);
        if (_healthPoints <= 0)
        {
            playerHitAndDeadSound(false);
            _healthPoints = 0;
            StartCoroutine(PlayDieAnimation());
            SessionCommon.Instance().UpdateAMAssignedOfficer(officerCode, MISSION_OFFICER.REMOVE);
            SessionShipSavedData.Instance().RemoveOfficerFromShip(officerCode);
            SessionOfficerSavedData.Instance().ClearOfficerAssignedShipData(officerCode);
            AMManager.Instance().isPlayerRevive = true;       
            AMManager.Instance().enableButtons(false);
            Hud.Instance().go_SideButtonPanel.SetSideButtonsInteractivity(false);
            Invoke("revive", 5.0f);           
        }
        //play hurt sound
        if (_healthPoints > 0)
        {
            playerHitAndDeadSound(true);
        }

        SessionOfficerSavedData.Instance().saveOfficerHealth(officerCode, _healthPoints);// save Health
        UpdateHealthBar();
    }

    /// <summary>
    /// True while health is above 0; health of 0 or below gives false.
    /// </summary>
    public bool CheckIfhealthRemaining()
    {
        bool health = true;
        if (_healthPoints <= 0)
        {
            health = false;
        }
        return health;
    }

    /// <summary>
    /// Picks one of five hurt or death sounds by randomTypeOfPlayer. Any other value, such as the
    /// default 0 before Start, falls to the default case and plays PLAYER_HURT1 even for a death.
    /// </summary>
    private void playerHitAndDeadSound(bool isHurtOrDead)
    {
        switch (randomTypeOfPlayer)
        {
            case 1:
                if (isHurtOrDead)
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.PLAYER_HURT1);
                }
                else
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.PLAYER_DEAD1);
                }
                break;
            case 2:
                if (isHurtOrDead)
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.PLAYER_HURT2);
                }
                else
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.PLAYER_DEAD2);
                }
                break;
            case 3:
                if (isHurtOrDead)
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.PLAYER_HURT3);
                }
                else
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.PLAYER_DEAD3);
                }
                break;
            case 4:
                if (isHurtOrDead)
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.PLAYER_HURT4);
                }
                else
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.PLAYER_DEAD4);
                }
                break;
            case 5:
                if (isHurtOrDead)
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.PLAYER_HURT5);
                }
                else
                {
                    SoundManager.Instance().playSound(SoundManager.SOUND_ID.PLAYER_DEAD5);
                }
                break;
            default:
                SoundManager.Instance().playSound(SoundManager.SOUND_ID.PLAYER_HURT1);
                break;
        }
    }

    void GoBackToNormalAnimationAfterHit()
    {
        playAnimation(0);
    }

    /// <summary>
    /// Waits 2 seconds, then plays animation 28. It runs on this component, so deactivating the
    /// officer first stops it.
    /// </summary>
    IEnumerator PlayDieAnimation()
    {
        yield return new WaitForSeconds(2.0f);             
        playAnimation(28);
        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// Called by name through Invoke from reduceHealth; renaming it breaks that call.
    /// </summary>
    public void revive()
    {
        this.ChangeState<PlayerStateRevive>();
    }

    /// <summary>
    /// Plays animation 29, then returns the machine to PlayerStateIdle 2 seconds later.
    /// </summary>
    public IEnumerator GetUpAfterReviveSuccessful()
    {
        playAnimation(29);
        yield return new WaitForSeconds(2.0f);
        this.ChangeState<PlayerStateIdle>();
    }

    public void DisablePlayerAfterDeath()
    {
        // Deactivating the GameObject also stops any coroutines still running on this component.
        gameObject.SetActive(false);
        AMManager.Instance().isPlayerRevive = false;
        // isHitByFH is cleared after use so that the next death does not switch characters a
        // second time. A death on the hazard in another's turn (the spikes strike while an enemy
        // acts) leaves that turn to end itself.
        if (isHitByFH)
        {
            if (AMManager.Instance().previousSelectedObject == gameObject)
                AMManager.Instance().SwitchChars();
            AMManager.Instance().SetDirectionalButtonInteractivity(true);
            isHitByFH = false;
        }
    }

    /// <summary>
    /// Marks the officer dead and fully spent: steps are set to the maximum, so GetRemainingSteps
    /// returns 0. It hides the bars, disables colliders, and removes the officer from AMManager's
    /// lists and from every in-range enemy's inRangePlayers. DisablePlayerAfterDeath deactivates
    /// the object 2 seconds later.
    /// </summary>
    public void resetPlayer()
    {
        bIsPlayerSelectable = false;
        _healthPoints = 0;
        bIsPlayerAlive = false;
        bIsPlayerSelectable = false;
        bIsActive = false;
        _playerStepsCount = _playerMaxStepsCount;
        transform.Find("healthbarbg").gameObject.SetActive(false);
        EnableActionPtBar(false);
        GetComponent<CircleCollider2D>().enabled = false;

        // Needs a child named "PlayerTileRange_2" that has a PolygonCollider2D.
        transform.Find("PlayerTileRange_2").GetComponent<PolygonCollider2D>().enabled = false;
        AMManager.Instance().RemovePlayerFromList(gameObject,PlayerManager.Instance()._attackAnimEnemyGO);
        /*Used for removing this player within range of enemies*/
        PlayerManager.Instance().UpdateAlivePlayersCount();
        // For each enemy in range, AMManager removes it from its list and updates the
        // interactables revealed around that enemy's tile, then the enemy drops this officer. This
        // has to run before the lists are cleared below.
        for (int i = 0; i < inRangeEnemies.Count; i++)
        {
            EnemyStateMachine e = inRangeEnemies[i];
            AMManager.Instance().RemovePlayerFromList(e.gameObject);
            AMManager.Instance().revealRangeInteractibles(e.gameObject, e.enemyCurrentTile, 0, false);
            if (e.inRangePlayers.Contains(this))
            {
                e.inRangePlayers.Remove(this);
            }
        }
        combatEnemies.Clear();
        inRangeEnemies.Clear();
        inRangeInteractables.Clear();
        inRangeInjuredNPC.Clear();
        inRangeInteractablesFOW.Clear();
        Invoke("DisablePlayerAfterDeath", 2f);
    }

    /// <summary>
    /// Scales the fill's x by the health fraction and shifts it left by a quarter of the lost
    /// fraction. Example: 30 of 40 gives 0.75, an x position of -0.0625 and green. Exactly 0.5 is
    /// yellow and exactly 0.25 is orange, because earlier branches win at shared bounds; below 0.25
    /// is red. A maximum of 0 makes the float division give NaN or infinity rather than throw.
    /// </summary>
    public void UpdateHealthBar()
    {
        float healthBarScale = (float)_healthPoints / (float)_maxHealthPoints;
        _healthBar.transform.localScale = new Vector3(healthBarScale, _healthBar.transform.localScale.y, _healthBar.transform.localScale.z); //Set the scale.
        _healthBar.transform.localPosition = new Vector3(-(1 - healthBarScale) / 4, _healthBar.transform.localPosition.y, _healthBar.transform.localPosition.z);

        //Set the color depending on the hp percentage
        if (healthBarScale >= 0.75f)
        {
            _healthBar.color = Color.green;
        }
        else if (healthBarScale <= 0.75f && healthBarScale >= 0.5f)
        {
            _healthBar.color = Color.yellow;
        }
        else if (healthBarScale <= 0.5f && healthBarScale >= 0.25f)
        {
            _healthBar.color = new Color32(255, 165, 0, 255);
        }
        else
        {
            _healthBar.color = Color.red;
        }
    }

    /// <summary>
    /// Hides pips from the right end. Example: with 5 pips and 2 steps spent, children 4 and 3 are
    /// hidden and 0 to 2 stay. It never re-enables a pip; only enableActionPoints does. It returns
    /// early while the bar has not been built.
    /// </summary>
    public void UpdateActionPointsBar()
    {
        if (_actionPtBarGO == null) { return; }
        int childCount = _actionPtBarGO.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            if (GetPlayerStepCount() > i)
            {
                var child = _actionPtBarGO.transform.GetChild(childCount - 1 - i);
                if (child.GetComponent<SpriteRenderer>().enabled)
                    child.GetComponent<SpriteRenderer>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Swaps the sprite only on pips that are still visible, so spent pips keep whichever sprite
    /// they had.
    /// </summary>
    public void HighlightPlayerAPBarForTutorial(bool highlight)
    {
        if (_actionPtBarGO == null) { return; }
        int childCount = _actionPtBarGO.transform.childCount;
        if (highlight)
        {
            for (int i = 0; i < childCount; i++)
            {
                if (_actionPtBarGO.transform.GetChild(childCount - 1 - i).GetComponent<SpriteRenderer>().enabled)
                    _actionPtBarGO.transform.GetChild(childCount - 1 - i).GetComponent<SpriteRenderer>().sprite = actionPointGlowSprite;
            }
        }
        else
        {

            for (int i = 0; i < childCount; i++)
            {
                if (_actionPtBarGO.transform.GetChild(childCount - 1 - i).GetComponent<SpriteRenderer>().enabled)
                    _actionPtBarGO.transform.GetChild(childCount - 1 - i).GetComponent<SpriteRenderer>().sprite = actionPointNormalSprite;
            }
        }
    }

    /// <summary>
    /// Shows every pip and resets it to the normal sprite, undoing both spent-pip hiding and the
    /// tutorial glow.
    /// </summary>
    public void enableActionPoints()
    {
        if (_actionPtBarGO == null) { return; }
        int childCount = _actionPtBarGO.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            _actionPtBarGO.transform.GetChild(childCount - 1 - i).GetComponent<SpriteRenderer>().enabled = true;
            _actionPtBarGO.transform.GetChild(childCount - 1 - i).GetComponent<SpriteRenderer>().sprite = actionPointNormalSprite;
        }
    }

    /// <summary>
    /// Starts the shot at PlayerManager.attackedEnemyGO, which must already be set. The fire point
    /// is found once from "MaleOfficer_Body/firePoint" and cached. The destination follows the
    /// enemy direction flattened to z 0, at the full source-to-enemy distance, raised 0.35 in y.
    /// The phaser PlayerManager creates is parented to this officer at local (0.443, 0.329, 0) and
    /// shown, then the combat cost is deducted from action points.
    /// </summary>
    public void AttackAnim()
    { 
        if (firePoint == null)
        {
            firePoint = transform.Find("MaleOfficer_Body/firePoint").gameObject;
        }
        _playerPos = this.transform.position;
        _enemyPos = PlayerManager.Instance().attackedEnemyGO.transform.position;        
        _startTime = Time.time;
        Vector3 sourcePos = firePoint.transform.position;        
        Vector3 dir = (_enemyPos - sourcePos);
        dir.z = 0;
        distance = Vector3.Distance(sourcePos, _enemyPos);
        _destinationPos = (sourcePos + dir.normalized * distance);
        _destinationPos.y = _destinationPos.y + 0.35f;
        _destinationPos.z = 0;
        _journeyLength = Vector3.Distance(sourcePos, _destinationPos);       
        PlayerManager.Instance().CreatePhaser(sourcePos, _enemyPos, this);//instantiate Bullet
        phaser = PlayerManager.Instance()._phaserObj;        
        phaser.transform.SetParent(this.transform);
        phaser.transform.position = Vector3.zero;
        phaser.transform.localPosition = new Vector3(0.443f,0.329f,0);
        phaser.SetActive(true);           
        UpdatePlayerStepCount(PlayerManager.Instance().COST_FOR_COMBAT);
        waitForAttack = false;
    }

    public void PlayerKneelUseToolAnimationEnded()
    {
       playAnimation(0);
    }

    /// <summary>
    /// Damage is phaserPoints plus whatever percentage bonus AMManager adds. Example: 40 plus a
    /// bonus of 4 gives 44. This officer is added to the enemy's attackedPlayers only once. During
    /// the tutorial only the DAMAGEENEMY event fires and health is not reduced, yet the flying text
    /// still shows the damage.
    /// </summary>
    public void PhaserReachedAtEnemy()
    {
        int damage = phaserPoints + _amManagerInstance.calculatePercentOnDamage(phaserPoints);

        EnemyStateMachine enemy = PlayerManager.Instance().attackedEnemyGO.GetComponent<EnemyStateMachine>();
        if (!enemy.attackedPlayers.Contains(this)) {
            enemy.attackedPlayers.Add(this);
        }

        if (!MainDriver.Instance().IsAwayMissionTutorialCompleted())
        {
            if (MainDriver.Instance()._tutManager != null)
            {
                MainDriver.Instance()._tutManager.FireEvent("DAMAGEENEMY");
            }
        }
        else
        {
            enemy.ReduceHealth(damage);
        }

        // A dead enemy is credited to the player and its tile reopened; killing an injured NPC in
        // a mission that has a HEALINJUREDNPC objective for its race fails the mission. Node
        // connections are then updated around this officer's tile.
        if (enemy.GetHealth() <= 0)
        {
            enemy._isKilledBy = EnemyStateMachine.KILLEDBY.Player;
            if ((enemy._actualSubType == EnemyStateMachine.ActualSubType.InjuredNPC) && (AMObjective.Instance().IsObjectiveAvailableInCurrentMission(AMObjective.OBJECTIVES.HEALINJUREDNPC, enemy._enemyRaceType, AMObjective.RESOURCE_TYPE.NONE)))
            {
                AMManager.Instance().isMissionFailed = true;
            }
            enemy.enemyCurrentTile.tag = Const.WALKABLE;            
            AMManager.Instance().SetNodeConnectionOnStateChange(playerCurrentTile , null);
        }
        Utility.CreateFlyingText(PlayerManager.Instance().attackedEnemyGO.transform, "-" + damage + " " + LocalizationManager.Instance.GetText("HEALTH_POINTS"), Color.red, new Vector3(Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP, Const.FLOAT_TEXTSCALE_PVP), new Vector3(0f, 0.5f, 0f), 0.75f);       
        StartCoroutine(EndPlayerAttack());
    }

    /// <summary>
    /// After 3 seconds, removes the phaser and plays animation 34. A dead enemy then plays its die
    /// animation ("die" for Lifeform, ANIM_DIE otherwise) and the attack screen fades 3 seconds
    /// later. A live enemy that can still be attacked returns to idle with its target icon and
    /// health bar, sets isAttackOver and starts the reattack timer; otherwise the screen fades at
    /// once. attackedEnemyGO is read after the waits, so it must stay set until the last line
    /// clears it.
    /// </summary>
    IEnumerator EndPlayerAttack()
    {   
        yield return new WaitForSeconds(3.0f);
        if (phaser != null) {
            Destroy(phaser);
        }
        playAnimation(34); //play kneel use tool                               
        EnemyStateMachine enemy = PlayerManager.Instance().attackedEnemyGO.GetComponent<EnemyStateMachine>();
        if (enemy.GetHealth() <= 0)
        {
            if (enemy._enemyRaceType == EnemyStateMachine.RaceType.Lifeform)
            {
                enemy.anim.Play("die");
            }
            else
            {
                enemy.anim.Play(enemy.ANIM_DIE);
            }
            yield return new WaitForSeconds(3f);
            FadeOutAttackScreen();
        }
        else if (PlayerManager.Instance().CanAttackEnemy())
        {
            enemy.anim.Play(enemy._enemyRaceType == EnemyStateMachine.RaceType.Lifeform ? "idle" : enemy.ANIM_IDLE);
            enemy.enableTargetIcon(true,true);
            enemy.EnableHealthBar(true);
            PlayerManager.Instance().isAttackOver = true;
            AMManager.Instance().StartReattackTimer();
        }
        else
        {
            FadeOutAttackScreen();
        }
        PlayerManager.Instance().attackedEnemyGO = null;        
    }

    /// <summary>
    /// Switches this machine to PlayerStateAttackFadeOut before PlayerManager ends the attack
    /// animation.
    /// </summary>
    void FadeOutAttackScreen()
    {
        ChangeState<PlayerStateAttackFadeOut>();
        PlayerManager.Instance().EndAttackAnim(true);
    }

    /// <summary>
    /// Delays the tile update by 0.1 seconds through WaitAndUpdatePathNode.
    /// </summary>
    public void UpdatePathNodeForPlayer(GameObject currentTile, GameObject prevTile) {
        StartCoroutine(WaitAndUpdatePathNode(currentTile, prevTile)); 
    }

    public void UpdateFogOfWar() {
        StartCoroutine(WaitAndUpdateFogOfWar());
    }

    /// <summary>
    /// Blocks playerCurrentTile, not the currentTile argument, and reopens prevTile, so
    /// playerCurrentTile must already point at the new tile. Both tags change before
    /// SetNodeConnectionOnStateChange is called, and the machine then returns to idle.
    /// </summary>
    IEnumerator WaitAndUpdatePathNode(GameObject currentTile , GameObject prevTile) {
        yield return new WaitForSeconds(0.1f);
        playerCurrentTile.tag = Const.NONWALKABLE;
        prevTile.tag = Const.WALKABLE;
        _amManagerInstance.SetNodeConnectionOnStateChange(currentTile , prevTile); 
        ChangeState<PlayerStateIdle>();
    }

    /// <summary>
    /// Half a second later, updates the fog of war around playerCurrentTile out to
    /// playerSightRange.
    /// </summary>
    IEnumerator WaitAndUpdateFogOfWar() {
        yield return new WaitForSeconds(0.5f);
        _amManagerInstance.updateFogOfWar(playerCurrentTile, playerSightRange);
    }

}
