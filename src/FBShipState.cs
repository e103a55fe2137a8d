/*
 * Runs one ship's attack, death and idle phases as states of its FBShipStateMachine. In the attack
 * state, Enter picks the target, spends the attack's action points and spawns one projectile per
 * volley. Execute moves those projectiles each frame until a hit is flagged on the shared
 * FBGameplayHandler. It then works out shield, hull and officer damage from range and officer or
 * ship abilities, applies it and hands control to the active state after a timer. The die state
 * plays the explosion, unlinks the ship from its enemies and removes it from battle. The idle
 * state sends the ship to the die or active state.
 */
using UnityEngine;
using Framework.StateMachine;
using System.Collections.Generic;
using System;

/*-----------------------------------------------------------
	State - Attack
------------------------------------------------------------*/

/// <summary>
/// F b ship state attack.
/// </summary>
public class FBShipStateAttack : State
{
    /// <summary>
    /// Owning machine, fetched in Enter and Exit; every other member reads ship data through it, so
    /// Enter must run first.
    /// </summary>
    private FBShipStateMachine _instance;
    /// <summary>
    /// Created once damage has been applied; when it completes, Execute moves the ship to
    /// FBShipStateActive.
    /// </summary>
    Timer timeToCompleteInfoTextAnim = null;
    Timer timeToChangeStateToActive = null;
    /// <summary>
    /// Target position captured once in Enter, so projectiles fly to where the enemy stood when the
    /// attack began.
    /// </summary>
    private Vector3 enemyPos;
    /// <summary>
    /// Target resolved in Enter; the range checks used while spawning projectiles compare against
    /// its _code.
    /// </summary>
    private FBShipStateMachine enemy;
    /// <summary>
    /// One projectile per volley, sized to _volleyCount; entries are set to null once destroyed,
    /// and Execute skips null entries.
    /// </summary>
    private GameObject[] bullet;
    /// <summary>
    /// Cached in CreateBullet; DestroyBullet only acts once this is set.
    /// </summary>
    private FBGameplayHandler fbgh_instance;
	/// <summary>
	/// Set when a torpedo prefab is attached to a projectile, and cleared on the next hit, which
	/// then plays the nuclear explosion instead of the particle burst.
	/// </summary>
	private bool isFiringTorpedoes; //If player is firing the torpedoes

    /// <summary>
    /// Called while this state is the current state of the machine
    /// every frame
    /// </summary>
    public override void Execute()
    {
        // Each volley slot either keeps flying toward the target or, once the shared hit flag is
        // up, resolves the attack's damage.
        for (int index = 0; index < _instance._volleyCount; index++)
        {
            // The hit flag lives on the FBGameplayHandler singleton, so it is shared by every
            // ship; while it is false, the projectile keeps moving.
            if (FBGameplayHandler.Instance()._bulletHit == false && bullet[index] != null)
            {
                float distance = Vector3.Distance(bullet[index].transform.position, enemyPos);
                // Within 0.01 units the projectile stops moving and waits for the hit flag.
                if (distance > 0.01f)
                {
                    if (FBGameplayHandler.Instance().beam != null)
                    {
                        // Stretches the beam texture to the remaining gap: with textureLengthScale
                        // 2 and a distance of 6, the texture repeats 3 times. Because
                        // sharedMaterial is used, every renderer using that material changes too.
                        FBGameplayHandler.Instance().line.sharedMaterial.mainTextureScale = new Vector2(distance / FBGameplayHandler.Instance().textureLengthScale, 1.0f);
                        // Subtracting a growing offset each frame scrolls the beam texture along
                        // the line at textureScrollSpeed units per second.
                        FBGameplayHandler.Instance().line.sharedMaterial.mainTextureOffset -= new Vector2(Time.deltaTime * FBGameplayHandler.Instance().textureScrollSpeed, 0);
                    }
                    // Later volley slots fly slightly faster: with _speed 4, slot 0 uses 2.0 and
                    // slot 1 uses (4 + 0.4) / 2 = 2.2.
                    float speed = (_instance._speed + (index * 0.4f)) / 2f;
                    float distCovered = (Time.time - _instance._startTime) * speed;
                    // The fraction grows with elapsed time since Enter: after 1 s at speed 2.2
                    // over a journey of 11 units it is 0.2.
                    float distFract = distCovered / _instance._journeyLength;

                    // Lerp starts from the current position each frame, so the projectile eases in
                    // and snaps onto the target once distFract reaches 1, since Lerp clamps the
                    // fraction.
                    bullet[index].transform.position = Vector3.Lerp(bullet[index].transform.position, enemyPos, distFract);
                    bullet[index].GetComponent<FBBullet>().LookAtTarget(enemyPos);
                }
            }
            else
            {
                if (bullet[index] == null)
                    continue;

                // The target is looked up again here, falling back to the selected enemy when the
                // attacked one is invisible, the same rule Enter uses.
                FBShipStateMachine enemy = FBShipManager.Instance().attackedEnemyGO.GetComponent<FBShipStateMachine>();
                if (enemy.isInvisible) {
                    enemy = FBShipManager.Instance().selectedEnemyToAttack.GetComponent<FBShipStateMachine>();
                }

                // Clears the shared hit flag and the beam effects before damage is worked out.
                DestroyBullet(index);

                // Destroys every remaining projectile at once, so all later slots are null and
                // skipped: one hit applies damage once, whatever the volley count.
                CheckIfBulletRemaining();

                int shieldPoints = 0;
                int hullPoints = 0;
                int officerHealth = 0;
                // Long-range values are the default, used when the target is in neither range
                // list.
                shieldPoints = _instance._shieldDamageLongRange;
                hullPoints = _instance._hullDamageLongRange;
                officerHealth = _instance._officerDamagerLongRange;
				// The short-range list is checked first, so a target in both lists takes
				// short-range damage.
				if (_instance.inSR_Enemies.Contains(enemy.gameObject))
                {
					shieldPoints = _instance._shieldDamageShortRange;
					hullPoints = _instance._hullDamageShortRange;
					officerHealth = _instance._officerDamagerShortRange;

					// Officer ability 217 raises all three short-range damage values by its
					// configured percentages, looked up under the key "o217".
					if (_instance._officerAbilityList.Contains(OfficerAbility.ABILITY_217))
                    {
						OfficerAbilityData officerAbilityData = GameInfoController.Instance().GetofficerAbilityDataDict()["o" + 217];
                        FBOfficerAbilityData _fbOfficerAbilityData = FBShipAbilityHandler.Instance.GetOfficerAbilityData(officerAbilityData.abilityCode);
						int shieldExtraDamage = (int)STGameManager.Instance().getXPercentOfY(_fbOfficerAbilityData._shieldPercentage, shieldPoints);
                        shieldPoints += shieldExtraDamage;

                        int hullExtraDamage = (int)STGameManager.Instance().getXPercentOfY(_fbOfficerAbilityData._hullPercentage, hullPoints);
                        hullPoints += hullExtraDamage;

						int officerExtraHealth = (int)STGameManager.Instance().getXPercentOfY(_fbOfficerAbilityData._officerHealthPercentage, officerHealth);
						officerHealth += officerExtraHealth;
					}
                }
                else if (_instance.inLR_Enemies.Contains(enemy.gameObject))
                {

                    // Ship ability 181 counts a hit on the enemy's record only when the enemy is
                    // long-range typed and its shield is already down; the count starts at 1 on
                    // first use.
                    if (_instance._shipAbilityList.Contains(ShipAbility.ABILITY_181) && enemy._rangeType == FBShipStateMachine.InRangeType.LONG_RANGE && enemy.GetShieldPoints() <= 0)
                    {
                        string ability = ((int)ShipAbility.ABILITY_181).ToString();
                        if (enemy._opponentShipAbilityDict.ContainsKey(ability))
                        {
                            int count = enemy._opponentShipAbilityDict[ability];
                            count += 1;
                            enemy._opponentShipAbilityDict[ability] = count;
                        }
                        else
                        {
                            enemy._opponentShipAbilityDict.Add(ability, 1);
                        }
                    }

                    // Same long-range values as the defaults above; they are set again before
                    // ability 213 scales them.
                    shieldPoints = _instance._shieldDamageLongRange;
                    hullPoints = _instance._hullDamageLongRange;
                    officerHealth = _instance._officerDamagerLongRange;

                    // Officer ability 213 is the long-range counterpart of 217 and adds percentage
                    // bonuses to all three values.
                    if (_instance._officerAbilityList.Contains(OfficerAbility.ABILITY_213))
                    {
                        OfficerAbilityData officerAbilityData = GameInfoController.Instance().GetofficerAbilityDataDict()["o" + 213];
                        FBOfficerAbilityData _fbOfficerAbilityData = FBShipAbilityHandler.Instance.GetOfficerAbilityData(officerAbilityData.abilityCode);
                        int shieldExtraDamage = (int)STGameManager.Instance().getXPercentOfY(_fbOfficerAbilityData._shieldPercentage, shieldPoints);
                        shieldPoints += shieldExtraDamage;

                        int hullExtraDamage = (int)STGameManager.Instance().getXPercentOfY(_fbOfficerAbilityData._hullPercentage, hullPoints);
                        hullPoints += hullExtraDamage;

						int officerExtraHealth = (int)STGameManager.Instance().getXPercentOfY(_fbOfficerAbilityData._officerHealthPercentage, officerHealth);
                        officerHealth += officerExtraHealth;

                    }
                }

                // Ability 218 applies in either range and after the range bonuses, so its
                // percentage is taken from the already raised values.
                if (_instance._officerAbilityList.Contains(OfficerAbility.ABILITY_218))
                {
                    OfficerAbilityData officerAbilityData = GameInfoController.Instance().GetofficerAbilityDataDict()["o" + 218];
                    FBOfficerAbilityData _fbOfficerAbilityData = FBShipAbilityHandler.Instance.GetOfficerAbilityData(officerAbilityData.abilityCode);
                    int shieldExtraDamage = (int)STGameManager.Instance().getXPercentOfY(_fbOfficerAbilityData._shieldPercentage, shieldPoints);
                    shieldPoints += shieldExtraDamage;

                    int hullExtraDamage = (int)STGameManager.Instance().getXPercentOfY(_fbOfficerAbilityData._hullPercentage, hullPoints);
                    hullPoints += hullExtraDamage;

                    int officerExtraHealth = (int)STGameManager.Instance().getXPercentOfY(_fbOfficerAbilityData._officerHealthPercentage, officerHealth);
                    officerHealth += officerExtraHealth;
                }

                // The enemy's ability 188 subtracts percentages from the incoming damage, reusing
                // the data's increase fields as the amounts removed.
                if (enemy._shipAbilityList.Contains(ShipAbility.ABILITY_188))
                { 
                    FBShipAbilityData data = enemy._shipAbilityDict[((int)ShipAbility.ABILITY_188).ToString()];
                    int shieldExtraDamage = (int)STGameManager.Instance().getXPercentOfY(data._increaseShieldDamagePercentage, shieldPoints);
                    shieldPoints -= shieldExtraDamage;

                    int hullExtraDamage = (int)STGameManager.Instance().getXPercentOfY(data._increaseHullDamagePercentage, hullPoints);
                    hullPoints -= hullExtraDamage;

                    int officerExtraDamage = (int)STGameManager.Instance().getXPercentOfY(data._increaseOfficerDamagePercentage, officerHealth);
                    officerHealth -= officerExtraDamage;
                }

                // Ability 198 bumps a per-enemy counter on every hit, the same counting pattern as
                // ability 181 but with no range or shield condition.
                if (_instance._shipAbilityList.Contains(ShipAbility.ABILITY_198))
                {
                    string ability = ((int)ShipAbility.ABILITY_198).ToString();
                    if (enemy._opponentShipAbilityDict.ContainsKey(ability))
                    {
                        int count = enemy._opponentShipAbilityDict[ability];
                        count += 1;
                        enemy._opponentShipAbilityDict[ability] = count;
                    }
                    else
                    {
                        enemy._opponentShipAbilityDict.Add(ability, 1);
                    }
                }

                // Ability 200 replaces shield damage with a percentage of the enemy's current
                // shield and is then removed, so it affects only one hit.
                if (_instance._shipAbilityList.Contains(ShipAbility.ABILITY_200))
                {
                    FBShipAbilityData data = _instance._shipAbilityDict[((int)ShipAbility.ABILITY_200).ToString()];
                    shieldPoints = (int)STGameManager.Instance().getXPercentOfY(data._increaseShieldDamagePercentage, enemy.GetShieldPoints());
                    _instance.RemoveAbility(ShipAbility.ABILITY_200);
                }

                // The enemy's officer ability 212 lowers officer damage; its animation only plays
                // when the shield is down, since only then does officer damage land.
                if (enemy._officerAbilityList.Contains(OfficerAbility.ABILITY_212))
                {
                    OfficerAbilityData officerAbilityData = GameInfoController.Instance().GetofficerAbilityDataDict()["o" + 212];
                    FBOfficerAbilityData _fbOfficerAbilityData = FBShipAbilityHandler.Instance.GetOfficerAbilityData(officerAbilityData.abilityCode);
                    int officerHealthToReduce = (int)STGameManager.Instance().getXPercentOfY(_fbOfficerAbilityData._officerHealthPercentage, officerHealth);
                    officerHealth -= officerHealthToReduce;

                    if (enemy.GetShieldPoints() <= 0)
                    {
                        enemy.PlayTakeLessDamageAnimation();
                    }
                }

                if (_instance._officerAbilityList.Contains(OfficerAbility.ABILITY_215))
                {
                    OfficerAbilityData officerAbilityData = GameInfoController.Instance().GetofficerAbilityDataDict()["o" + 215];
                    FBOfficerAbilityData _fbOfficerAbilityData = FBShipAbilityHandler.Instance.GetOfficerAbilityData(officerAbilityData.abilityCode);
                    int officerBonusHealth = (int)STGameManager.Instance().getXPercentOfY(_fbOfficerAbilityData._officerHealthPercentage, officerHealth);
                    officerHealth += officerBonusHealth;
                }

				// With ability 205 the final officer damage is always zero, whatever the earlier
				// steps produced.
				if (_instance._officerAbilityList.Contains(OfficerAbility.ABILITY_205))
				{
                    OfficerAbilityData officerAbilityData = GameInfoController.Instance().GetofficerAbilityDataDict()["o" + 205];
                    FBOfficerAbilityData _fbOfficerAbilityData = FBShipAbilityHandler.Instance.GetOfficerAbilityData(officerAbilityData.abilityCode);
					int officerBonusHealth = (int)STGameManager.Instance().getXPercentOfY(_fbOfficerAbilityData._officerHealthPercentage, officerHealth);
					officerHealth += officerBonusHealth;
					officerHealth = 0;
				}

			
                // A standing shield takes the whole hit: shield damage does not spill into hull,
                // and hull and officer damage apply only once the shield is at 0 or below.
                if(enemy.GetShieldPoints() > 0)
                {
                    enemy.reduceShield(shieldPoints);
                }
                else
                {
                    enemy.reduceHealth(hullPoints);
                    enemy.ReduceOfficersHealth(officerHealth);
                }

				// Only the hit after a torpedo launch uses the nuclear animation; the flag is
				// reset so later hits show the normal explosion.
				if(isFiringTorpedoes)
				{
					isFiringTorpedoes = false;
					enemy.PlayNuclearExplosionAnimation();
				}
                else
                {
                    ParticleSystem explosion = enemy.transform.Find("Explosion Multiple").GetComponent<ParticleSystem>();
                    explosion.GetComponent<ParticleSystemRenderer>().sharedMaterial.shader = Shader.Find("Mobile/Particles/Additive");
                    explosion.Play();
                }

                SoundManager.Instance().playSound(SoundManager.SOUND_ID.PVP_SHIP_EXPLODE, false, false, 1f, false);

                // A destroyed enemy leaves this ship's long-range list so it is no longer offered
                // as a target.
                if (enemy.GetHealthPoints() <= 0)
                {
                    if (_instance.inLR_Enemies.Contains(enemy.gameObject))
                    {
                        _instance.inLR_Enemies.Remove(enemy.gameObject);
                    }

                    // Ability 211 is removed from the list before paying out, so its dilithium
                    // reward is granted once per battle kill; int.Parse throws if _rewards is not
                    // a whole number.
                    if (_instance._officerAbilityList.Contains(OfficerAbility.ABILITY_211))
                    {
                        _instance._officerAbilityList.Remove(OfficerAbility.ABILITY_211);
                        OfficerAbilityData officerAbilityData = GameInfoController.Instance().GetofficerAbilityDataDict()["o" + 211];
                        FBOfficerAbilityData _fbOfficerAbilityData = FBShipAbilityHandler.Instance.GetOfficerAbilityData(officerAbilityData.abilityCode);

						Hud.Instance().UpdateResources(0, 0, 0, int.Parse(_fbOfficerAbilityData._rewards), false, true, false, true, true);
                        Hud.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("UI_FOUND") + _fbOfficerAbilityData._rewards + " " + LocalizationManager.Instance.GetText("UI_DILITHIUM"), Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_NORMAL);
                    }
                }

                // Starts the delay before leaving the attack state; control changes only in the
                // check below.
                timeToCompleteInfoTextAnim = new Timer(2, 1, 0, 0);
            }
        }

        // Checked every frame, even after all projectiles are gone, so the state ends when this
        // timer finishes.
        if (timeToCompleteInfoTextAnim != null && timeToCompleteInfoTextAnim.isTimerCompleted)
        {
            timeToCompleteInfoTextAnim.Destroy();
            timeToCompleteInfoTextAnim = null;
            _instance.ChangeState<FBShipStateActive>();
        }
    }

    /// <summary>
    /// Uses DestroyImmediate so the objects are gone within the same frame, then nulls each slot so
    /// Execute and Exit skip them.
    /// </summary>
    private void CheckIfBulletRemaining()
    {
        if (bullet != null && bullet.Length > 0)
        {
            for (int index = 0; index < bullet.Length; index++)
            {
                if (bullet[index] != null)
                {
                    UnityEngine.Object.DestroyImmediate(bullet[index]);
                    bullet[index] = null;
                }
            }
        }
    }

    /// <summary>
    /// Returns the C# integer remainder, with 0 when b is 0 instead of dividing by zero: nfmod(7,
    /// 3) = 7 - 3 * 2 = 1, and nfmod(-7, 3) = -1 because the sign follows a.
    /// </summary>
    private int nfmod (int a,int b)
    {
        if (b == 0)
        {
            return 0;
        }
        else
        {
            return a - b * (a / b);
        }
    }
    
    /// <summary>
    /// Called as soon as entering this state
    /// </summary>
    public override void Enter()
    {
        base.Enter();

        // Must come first: every later step reads ship data through _instance.
        _instance = this.GetMachine<FBShipStateMachine>();

        // Wraps the ship's index onto the available beam prefabs: index 5 with 3 prefabs gives
        // beam 2. CreateBullet indexes all beam prefab arrays with this value.
        int temp = nfmod(_instance.index, FBGameplayHandler.Instance().beamLineRendererPrefab.Length);
        FBGameplayHandler.Instance().currentBeam = temp;

        // The automatic sorting calculator is turned off so the fixed order 1005 on the Foreground
        // layer is not overwritten; Exit turns it back on.
        _instance._sprite.GetComponent<X_UniTMX.Utils.SortingOrderAutoCalculator>().enabled = false;
        _instance._sprite.sortingLayerName = "Foreground";
        _instance._sprite.sortingOrder = 1005;
        // Range tiles are shown for any visible attacker, and for an invisible one only if it
        // belongs to the player.
        if (!_instance.isInvisible)
        {
            _instance.showRange(_instance._currentTile.GetComponent<PathNode>(), _instance._longRange, _instance._shortRange, true);
        }
        else if (_instance.isInvisible && _instance._type == FBShipStateMachine.PlayerType.PLAYER)
        {
            _instance.showRange(_instance._currentTile.GetComponent<PathNode>(), _instance._longRange, _instance._shortRange, true);
        }
        // Spends the action points for one attack as soon as the state starts.
        _instance.UpdatePlayerStepCount(_instance.ATTACK_ACTION_POINTS);

        enemy = FBShipManager.Instance().attackedEnemyGO.transform.GetComponent<FBShipStateMachine>();
        enemyPos = FBShipManager.Instance().attackedEnemyGO.transform.position;
        // Attacking an invisible ship redirects both the target and its position to the selected
        // enemy.
        if (enemy.isInvisible)
        {
            enemy = FBShipManager.Instance().selectedEnemyToAttack.transform.GetComponent<FBShipStateMachine>();
            enemyPos = FBShipManager.Instance().selectedEnemyToAttack.transform.position;
        }

        //Launch the projectile
        _instance._startTime = Time.time;

        Vector3 target = enemyPos - _instance.transform.position;
        // Flattening z keeps the flight in the map plane: from (0,0,0) toward (3,4,0) the
        // direction is (0.6,0.8,0), the destination is (3,4,0) and the journey is 5.
        target.z = 0;
        _instance.distance = Vector3.Distance(_instance.transform.position, enemyPos);
        _instance._destinationPos = _instance.transform.position + target.normalized * _instance.distance;
        _instance._journeyLength = Vector3.Distance(_instance.transform.position, _instance._destinationPos);

        // Runs after enemy is set, because projectile type depends on whether that enemy is in the
        // short-range or long-range list.
        CreateBullet(_instance.transform.position, _instance._destinationPos);

        // The player cannot skip while their own attack is playing; Exit enables the button again.
        if (_instance._type == FBShipStateMachine.PlayerType.PLAYER)
        {
            FBMapManager.Instance().enableSkipButton(false);
        }

    }

    /// <summary>
    /// Called when exiting the currently active state machine
    /// </summary>
    public override void Exit()
    {
        base.Exit();

        _instance = this.GetMachine<FBShipStateMachine>();

        // Puts the sprite back on its normal layer and lets the calculator manage its order again,
        // undoing Enter.
        _instance._sprite.sortingLayerName = "Layer 0";
        _instance._sprite.GetComponent<X_UniTMX.Utils.SortingOrderAutoCalculator>().enabled = true;
        // Clears any projectiles still in flight if the state is left before a hit.
        CheckIfBulletRemaining();

        if (_instance._type == FBShipStateMachine.PlayerType.PLAYER)
        {
            FBMapManager.Instance().enableSkipButton(true);
        }
    }

    /// <summary>
    /// Matches by ship _code, not by object reference, against the machine's short-range list.
    /// </summary>
    bool IsShortRangeEnemy()
    {
        bool isSREnemy = false;
        foreach (GameObject enemyGO in _instance.inSR_Enemies)
        {
            if (enemyGO.GetComponent<FBShipStateMachine>()._code == enemy._code)
            {
                isSREnemy = true;
                break;
            }
        }
        return isSREnemy;
    }

    /// <summary>
    /// Same _code match as the short-range check, but against the long-range list.
    /// </summary>
    bool IsLongRangeEnemy()
    {
        bool isLREnemy = false;
        foreach (GameObject enemyGO in _instance.inLR_Enemies)
        {
            if (enemyGO.GetComponent<FBShipStateMachine>()._code == enemy._code)
            {
                isLREnemy = true;
                break;
            }
        }

        return isLREnemy;
    }

    /// <summary>
    /// Spawns _volleyCount projectiles at the source. Short-range targets get the current beam's
    /// short-range prefab. Long-range targets get the FBBullet prefab plus a single beam shared by
    /// the volley.
    /// </summary>
    public void CreateBullet(Vector3 _source, Vector3 _dest)
    {

        // Previous projectiles are destroyed first; GameObject.Destroy takes effect at the end of
        // the frame.
        if (bullet != null)
        {
            for (int index = 0; index < _instance._volleyCount; index++)
            {
                GameObject.Destroy(bullet[index]);
            }
            bullet = null;
        }

        bullet = new GameObject[_instance._volleyCount];

        fbgh_instance = FBGameplayHandler.Instance();

        for (int index = 0; index < _instance._volleyCount; index++)
        {
            if (IsShortRangeEnemy())
            {
                // Short-range is checked first, so a target in both lists gets short-range
                // projectiles.
                bullet[index] = GameObject.Instantiate(fbgh_instance.shortRangePrefab[fbgh_instance.currentBeam], _source, Quaternion.identity);
            }
            else if (IsLongRangeEnemy())
            {
                bullet[index] = GameObject.Instantiate(ResourceDatabase.Instance().GetPrefab("FBBullet"), _source, Quaternion.identity);

                // Only the first volley slot creates the beam start, end and line objects, and
                // stores the LineRenderer that Execute scrolls.
                if (index == 0)
                {
                    fbgh_instance.beamStart = GameObject.Instantiate(fbgh_instance.beamStartPrefab[fbgh_instance.currentBeam], new Vector3(0, 0, 0), Quaternion.identity);
                    fbgh_instance.beamEnd = GameObject.Instantiate(fbgh_instance.beamEndPrefab[fbgh_instance.currentBeam], new Vector3(0, 0, 0), Quaternion.identity);
                    fbgh_instance.beam = GameObject.Instantiate(fbgh_instance.beamLineRendererPrefab[fbgh_instance.currentBeam], new Vector3(0, 0, 0), Quaternion.identity);
                    fbgh_instance.line = fbgh_instance.beam.GetComponent<LineRenderer>();
                }
            }
            bullet[index].name = "playerbullet_volley_" + index;
            bullet[index].transform.position = new Vector3(_source.x, _source.y, _source.z);
            // Adds the trigger component only if the prefab does not already carry one.
            if (bullet[index].GetComponent<FBBulletTrigger>() == null)
            {
                bullet[index].AddComponent<FBBulletTrigger>();
            }

			// Runs once per projectile, so officer ability 205 hides each new projectile and
			// replays the boarding animation for each volley slot.
			CreateWeaponAsPerOfficerAbility();
            CreateWeaponsAsPerShipAbility(bullet[index].transform, _dest);
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.PVP_SHIP_FIRE_0, false, false, 1f, false);

            // The beam is fired once per volley, from the first slot.
            if (IsLongRangeEnemy() && index == 0)
            {
                fbgh_instance.ShootBeamBetweenPoints(_source, _dest);
            }
        }
    }

    /// <summary>
    /// The index is not used: the call clears the handler's shared effects and hit flag for the
    /// whole attack.
    /// </summary>
    private void DestroyBullet(int index)
    {
        if (fbgh_instance != null)
        {
            fbgh_instance.DestroyVfx();
            FBGameplayHandler.Instance()._bulletHit = false;
        }
    }
    
	private void CreateWeaponAsPerOfficerAbility()
	{
		// Ability 205 replaces the shot with a boarding action, hiding the projectile or beam. The
		// animation plays on the attacked enemy even when that enemy is invisible.
		if (_instance._officerAbilityList.Contains(OfficerAbility.ABILITY_205)) {
			HideBulletOrLaserBeam();
            FBShipStateMachine enemy = FBShipManager.Instance().attackedEnemyGO.GetComponent<FBShipStateMachine>();
            enemy.PlayBoardingPlanCAnimation();
		}
	}

	private void CreateWeaponsAsPerShipAbility(Transform parent, Vector3 destination)
    {
		// Boarding takes priority: no torpedoes are attached when ability 205 is present.
		if (_instance._officerAbilityList.Contains(OfficerAbility.ABILITY_205))
			return;
		
        GameObject prefab = GetPrefabBasedOnPassiveAbility();
        if (prefab != null)
        {
            // The normal projectile or beam is hidden so only the torpedo model is seen.
            HideBulletOrLaserBeam();
            // Parenting to the projectile makes the torpedo follow it as Execute moves it.
            prefab.transform.SetParent(parent.transform);
            prefab.transform.localPosition = Vector2.zero;
            Vector3 dir = destination - prefab.transform.position;
            dir.Normalize();
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg; //Convert to degress
            // Subtracting 90 points the object's local up axis along the flight path: a direction
            // of (1,0) gives angle 0, so a rotation of -90 points up toward +x.
            prefab.transform.rotation = Quaternion.Euler(0, 0, angle - 90);

			isFiringTorpedoes = true;
        }
    }

    /// <summary>
    /// Works projectile by projectile during spawning: later slots are still null, and the
    /// truthiness check skips them until their own pass.
    /// </summary>
    private void HideBulletOrLaserBeam()
    {
        if (IsShortRangeEnemy())
        {
            for (int index = 0; index < _instance._volleyCount; index++)
            {
                if (bullet[index])
                {
                    bullet[index].transform.Find("RocketBlue").gameObject.SetActive(false);
                }
            }
        }
        else if (IsLongRangeEnemy())
        {
            // Long-range shots hide the shared beam objects instead of individual projectiles.
            fbgh_instance.beamStart.SetActive(false);
            fbgh_instance.beamEnd.SetActive(false);
            fbgh_instance.beam.SetActive(false);
            fbgh_instance.line.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hands the object to the tween manager for a curved move; nothing happens when obj is null.
    /// </summary>
    private void MoveObjectInCurvePath(GameObject obj, Vector2 sourcePos, Vector3 desPos)
    {
        if (obj != null)
        {
            TweenAnimationManager.Instance().MoveObjectInCurve(obj.transform, sourcePos, desPos);
        }
    }

    private GameObject GetPrefabBasedOnPassiveAbility()
    {
        GameObject torpedoes = null;
		// Only the most recent passive ability counts; ABILITY_182 gives torpedoes, anything else
		// returns null and the normal projectile stays visible.
		ShipAbility passiveAbility = _instance.GetLastPassiveAbility();
		switch (passiveAbility)
		{
			case ShipAbility.ABILITY_182:
			torpedoes = ResourceDatabase.Instance().GetPrefab("Torpedoes");
			break;

			default:
			break;
		}

        if(torpedoes)
        {
            // A fresh instance is returned so the loaded prefab itself is never reparented or
            // rotated.
            torpedoes = GameObject.Instantiate(torpedoes);
        }

        return torpedoes;
    }

    /// <summary>
    /// Like the passive-ability lookup but with no ability check: it returns a new torpedo instance
    /// whenever the prefab is found.
    /// </summary>
    private GameObject GetTorpedoes()
    {
        GameObject torpedoes = null;
        torpedoes = ResourceDatabase.Instance().GetPrefab("Torpedoes");

        if (torpedoes)
        {
            torpedoes = GameObject.Instantiate(torpedoes);
        }

        return torpedoes;
    }
}


/*-----------------------------------------------------------
	State - Die
------------------------------------------------------------*/

/// <summary>
/// F b ship state die.
/// </summary>
public class FBShipStateDie : State
{
    /// <summary>
    /// Owning machine, set in Enter before anything else reads it.
    /// </summary>
    private FBShipStateMachine _instance;
    /// <summary>
    /// Runs from Enter until it completes in Execute, then is destroyed and nulled so the cleanup
    /// happens once.
    /// </summary>
    private Timer dieTimer = null;

    /// <summary>
    /// Called while this state is the current state of the machine
    /// every frame
    /// </summary>
    public override void Execute()
    {
        if (dieTimer != null)
        {
            // Reasserted every frame until removal, so the dying ship stays out of active play.
            _instance._isActiveShip = false;
            if (dieTimer.isTimerCompleted)
            {
                dieTimer.Destroy();
                dieTimer = null;

                // Unlinks this ship from every enemy that had it in range; this must happen before
                // this ship's own lists are cleared below.
                for (int index = 0; index < _instance.inLR_Enemies.Count; index++)
                {
                    FBShipStateMachine ShpStateMachine = _instance.inLR_Enemies[index].GetComponent<FBShipStateMachine>();

                    if (ShpStateMachine.inLR_Enemies != null)
                    {
                        for (int i = 0; i < ShpStateMachine.inLR_Enemies.Count; i++)
                        {
                            if (ShpStateMachine.inLR_Enemies.Contains(_instance.gameObject))
                            {
                                ShpStateMachine.inLR_Enemies.Remove(_instance.gameObject);
                            }
                        }
                    }
                }

                // The lists are nulled after being cleared, so any later code reading them on this
                // machine gets null.
                _instance.inLR_Enemies.Clear();
                _instance.inLR_Enemies = null;
                _instance.inSR_Enemies.Clear();
                _instance.inSR_Enemies = null;
                _instance.inLR_Players.Clear();
                _instance.inLR_Players = null;
                // Removal from battle is the last step, after all range links are dropped.
                FBGameplayHandler.Instance().DestroyShipFromBattel(_instance.gameObject);
            }
        }
    }

    /// <summary>
    /// Called as soon as entering this state
    /// </summary>
    public override void Enter()
    {
        base.Enter();

        // The 4 passed here controls how long Execute waits before cleanup.
        dieTimer = new Timer(4, 0, 0, 0);
        _instance = this.GetMachine<FBShipStateMachine>();
        // Marks the ship dead immediately, before the explosion plays out.
        _instance._isDead = true;
        // Passing false hides the ship's range tiles.
        _instance.showRange(_instance._currentTile.GetComponent<PathNode>(), _instance._longRange, _instance._shortRange, false);

        GameObject FBExplosionDie = _instance.transform.Find("Explosion Die").gameObject;
        // Forces the additive mobile particle shader on the shared material before the death
        // explosion starts.
        FBExplosionDie.GetComponent<ParticleSystemRenderer>().sharedMaterial.shader = Shader.Find("Mobile/Particles/Additive");
        FBExplosionDie.GetComponent<DestroyByTime>().StartExplosionDieTimer();

        ParticleSystem ps = FBExplosionDie.GetComponent<ParticleSystem>();
        ps.Play();

        SoundManager.Instance().playSound(SoundManager.SOUND_ID.PVP_SHIP_EXPLODE, false, false, 1f, false);

        // Re-enables the tile's sprite under the ship.
        _instance._currentTile.GetComponent<SpriteRenderer>().enabled = true;

        // Removed from the turn order at once, so the ship gets no further turns while the
        // explosion plays.
        FBGameplayHandler.Instance().RemoveShipFromBattleTurnOrderList(_instance.gameObject);
    }

    /// <summary>
    /// Called when exiting the currently active state machine
    /// </summary>
    public override void Exit()
    {
        base.Exit();
    }
}

/*-----------------------------------------------------------
	State - Idle
------------------------------------------------------------*/

/// <summary>
/// F b ship state idle.
/// </summary>
public class FBShipStateIdle : State
{
    /// <summary>
    /// Owning machine, set in Enter.
    /// </summary>
    FBShipStateMachine _instance;

    Vector2 startPos;
    Vector2 endPos;

    /// <summary>
    /// Called while this state is the current state of the machine
    /// every frame
    /// </summary>
    public override void Execute()
    {
        // Death wins over a pending activation; the state guard prevents re-entering the die
        // state.
        if (_instance.GetHealthPoints() <= 0)
        {
            if (!_instance.IsCurrentState<FBShipStateDie>())
            {
                _instance.ChangeState<FBShipStateDie>();
            }
        }
        else if (_instance._markForActive)
        {
            // The request flag is cleared before switching, so one request gives one activation.
            _instance._markForActive = false;
            _instance.ChangeState<FBShipStateActive>();
        }
    }

    /// <summary>
    /// Called as soon as entering this state
    /// </summary>
    public override void Enter()
    {
        base.Enter();
        _instance = this.GetMachine<FBShipStateMachine>();
        // Marks the occupied tile as not walkable and rebuilds node links so path searches route
        // around this ship.
        _instance._currentTile.tag = Const.NONWALKABLE;
        FBMapManager.Instance().setNodeConnection();
        // Hides the range tiles while idle.
        _instance.showRange(_instance._currentTile.GetComponent<PathNode>(), _instance._longRange, _instance._shortRange, false);

        // Player ships are turned to face north, all others south.
        if (_instance._type == FBShipStateMachine.PlayerType.PLAYER)
        {
            _instance.direction = Const.DIRECTIONS.NORTH;
        }
        else
        {
            _instance.direction = Const.DIRECTIONS.SOUTH;
        }

        // Maps the facing to the renderer's flip and orientation arguments.
        if (_instance.direction == Const.DIRECTIONS.SOUTH)
        {
            _instance.FlipRender(false, false, 1);
        }
        else if (_instance.direction == Const.DIRECTIONS.NORTH)
        {
            _instance.FlipRender(false, false, 0);
        }
        else if (_instance.direction == Const.DIRECTIONS.WEST)
        {
            _instance.FlipRender(true, false, 0);
        }
        else if (_instance.direction == Const.DIRECTIONS.EAST)
        {
            _instance.FlipRender(true, false, 1);
        }
    }


    /// <summary>
    /// Called when exiting the currently active state machine
    /// </summary>
    public override void Exit()
    {
        base.Exit();
    }
}
