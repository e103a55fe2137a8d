/*
 * Runs a ship's active turn. On entry it marks the ship's tile walkable, shows its ranges and
 * picks the tag and layer name that clicks look for; bots also decide right away whether to attack
 * or move. Each Execute call first ends the turn when action points run out, which in online mode
 * happens only on the side that owns the ship. It then handles clicks or bot state by ship type
 * and finally moves a ship with no health to FBShipStateDie, unless an early return skipped that
 * step. CanStartAttack and CanAttack gate attacks on steps, range lists and invisibility, while
 * FindRelevantTileToMove and getWalkableNeigbhour pick a walkable tile beside a bot's target for
 * the path finder.
 */
using Framework.StateMachine;
using UnityEngine;
using System.Linq;

public class FBShipStateActive : State
{
    /// <summary>
    /// The ship's own state machine, fetched in Enter. Execute and every helper read and change the
    /// ship through it, so Enter must run before any of them.
    /// </summary>
    FBShipStateMachine _instance;
    GameObject source, destinition;
    /// <summary>
    /// Ship last passed to CanStartAttack or CanAttack.
    /// </summary>
    GameObject objToAttack;

    /// <summary>
    /// Serves both as the physics layer name for click raycasts and as the tag a hit must carry to
    /// count as an enemy. Enter may switch it to "Player" for an online client.
    /// </summary>
    string tagName = "Enemy";
    /// <summary>
    /// Layer of the map tiles, raycast so a click on a tile can place mines.
    /// </summary>
    string tileLayer = "MissionBG";

    public override void Execute()
    {
        // Online, the server checks action points for PLAYER1 when its net player is not local,
        // and the client checks them for PLAYER2 when its net player is local. In those two
        // branches a ship of the other online type returns before any input is read. A local net
        // player on the server, or a non-local one on the client, skips both the check and the
        // return.
        if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE)
        {
            // With no net player yet there is nothing to act on, so this call does nothing.
            if (FBNetworkManager.Instance.m_NetPlayer == null)
                return;

            if (FBNetworkManager.Instance.m_NetPlayer.isServer)//Server
            {
                if (!FBNetworkManager.Instance.m_NetPlayer.isLocalPlayer)//Opponent
                {
                    if (_instance._onlinetype == FBShipStateMachine.OnlinePlayerType.PLAYER1)
                    {
                        if (!_instance.HasActionPointsSecond())
                        {
                            // EndTurn does not stop this call; input handling and the health check
                            // below still run.
                            FBGameplayHandler.Instance().EndTurn();
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else//Client
            {
                if (FBNetworkManager.Instance.m_NetPlayer.isLocalPlayer)//Player itself
                {
                    if (_instance._onlinetype == FBShipStateMachine.OnlinePlayerType.PLAYER2)
                    {
                        if (!_instance.HasActionPointsSecond())
                        {
                            FBGameplayHandler.Instance().EndTurn();
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }
        else
        {
            // Offline, every ship checks its own action points.
            if (!_instance.HasActionPointsSecond())
            {
                FBGameplayHandler.Instance().EndTurn();
            }
        }

        switch (_instance._type)
        {
            case FBShipStateMachine.PlayerType.PLAYER:
                {
                    // Two separate raycasts let the tile check take priority over the enemy check
                    // when a click covers both.
                    if (Input.GetMouseButtonDown(0))
                    {
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                        RaycastHit2D _enemyHit = Physics2D.Raycast(ray.origin, ray.direction, Mathf.Infinity, 1 << LayerMask.NameToLayer(tagName));
                        RaycastHit2D _enemyTile = Physics2D.Raycast(ray.origin, ray.direction, Mathf.Infinity, 1 << LayerMask.NameToLayer(tileLayer));

                        // Mines are placed only on a tile tagged walkable, by a ship with
                        // ABILITY_197, and never on the ship's own tile. Clicking the own tile
                        // still satisfies this outer test, so the enemy branch is skipped and the
                        // click does nothing.
                        if (_enemyTile != null && _enemyTile.collider != null && _enemyTile.transform.tag == Const.WALKABLE
                            && _instance._shipAbilityList.Contains(ShipAbility.ABILITY_197))
                        {
                            if (_instance._currentTile != _enemyTile.collider.gameObject)
                            {
                                // Ability data is keyed by the enum's integer value written as a
                                // string.
                                FBShipAbilityData data = _instance._shipAbilityDict[((int)ShipAbility.ABILITY_197).ToString()];
                                _instance.DeployWeapon(Const.DEPLOYABLE_WEAPON_TYPE.Mines, _enemyTile.transform, data._mineRange, data._increaseShortRangeVolleyShieldDamage);
                            }
                        }
                        else if (_enemyHit != null && _enemyHit.collider != null && _enemyHit.transform.tag == tagName)//hit enemy
                        {
                            // While the tutorial attack flag is set, enemy clicks are ignored.
                            if (TutorialStateMachine.tutorialAttackAgent)
                                return;

                            if (CanStartAttack(_enemyHit.transform.GetComponent<FBShipStateMachine>()))
                            {
                                // getTargetToAttack can return a ship other than the one clicked,
                                // and both are passed on. A null result cancels the attack.
                                GameObject t = _instance.getTargetToAttack(_enemyHit.collider.gameObject);
                                if (t == null)
                                    return;
                                if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE)
                                {
                                    // Only a server whose net player is not local sends the RPC.
                                    // It carries the attacker's and target's online type and index
                                    // plus the clicked ship's index, and is sent before the attack
                                    // runs locally.
                                    if (FBNetworkManager.Instance.m_NetPlayer.isServer && !FBNetworkManager.Instance.m_NetPlayer.isLocalPlayer)
                                    {
                                        FBShipStateMachine target = t.GetComponent<FBShipStateMachine>();
                                        FBNetworkManager.Instance.m_NetPlayer.CallRpcAttack(_instance._onlinetype, _instance.index, target._onlinetype, target.index, _enemyHit.collider.gameObject.GetComponent<FBShipStateMachine>().index);
                                    }
                                }
                                _instance.StartAttack(_enemyHit.collider.gameObject, t);
                                // The PvP tutorial waits for a shot at a short-range enemy as well as a long-range one.
                                FBShipStateMachine.InRangeType range = _enemyHit.collider.gameObject.GetComponent<FBShipStateMachine>()._rangeType;
                                if (range == FBShipStateMachine.InRangeType.LONG_RANGE || range == FBShipStateMachine.InRangeType.SHORT_RANGE)
                                {
                                    if ((MainDriver.Instance().IsInPvP() && (!MainDriver.Instance().IsPvPTutorialCompleted())))
                                        MainDriver.Instance()._tutManager.FireEvent("ENEMYSHOOT_PVP");
                                }
                            }
                        }
                    }
                }
                break;
            case FBShipStateMachine.PlayerType.OPPONENT:
                {
                    if ((Input.GetMouseButtonDown(0)))
                    {
                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                        // One raycast covers both layers, but only a hit tagged with tagName
                        // starts an attack, so tile hits do nothing here.
                        RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, Mathf.Infinity, 1 << LayerMask.NameToLayer(tagName) | 1 << LayerMask.NameToLayer(tileLayer));

                        if (hit != null && hit.collider != null && hit.transform.tag == tagName)//hit enemy
                        {
                            if (CanStartAttack(hit.transform.GetComponent<FBShipStateMachine>()))
                            {
                                GameObject t = _instance.getTargetToAttack(hit.collider.gameObject);
                                if (t == null)
                                    return;
                                if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE)
                                {
                                    // Mirrors the server path: a client's local player sends a
                                    // command carrying the same five values.
                                    if (!FBNetworkManager.Instance.m_NetPlayer.isServer && FBNetworkManager.Instance.m_NetPlayer.isLocalPlayer)
                                    {
                                        FBShipStateMachine target = t.GetComponent<FBShipStateMachine>();
                                        FBNetworkManager.Instance.m_NetPlayer.CallCmdAttack(_instance._onlinetype, _instance.index, target._onlinetype, target.index, hit.collider.gameObject.GetComponent<FBShipStateMachine>().index);
                                    }
                                }
                                _instance.StartAttack(hit.collider.gameObject, t);
                            }
                        }
                    }
                }
                break;
            case FBShipStateMachine.PlayerType.BOTS:
                {
                    // Bots choose their action in OnStateEnterForBots. Here they only end the turn
                    // once their action type is NONE.
                    if (_instance._actionType == FBShipStateMachine.PlayerActionType.NONE)
                    {
                        FBGameplayHandler.Instance().EndTurn();
                    }
                }
                break;
        }

        // Set all single ship combats to verify death (the FB bots handle this already)
        if (_instance.GetHealthPoints() <= 0)
        {
            _instance.ChangeState<FBShipStateDie>();
        }
    }

    //Assignning initial references
    public override void Enter()
    {
        base.Enter();
        _instance = GetMachine<FBShipStateMachine>();
        _instance._markForActive = false;
        // The ship's tile is tagged walkable before setNodeConnection is called.
        _instance._currentTile.tag = Const.WALKABLE;
        FBMapManager.Instance().setNodeConnection();
        // Range is shown for visible ships and for invisible ships of the PLAYER type, so only
        // invisible OPPONENT and BOTS ships skip it.
        if (!_instance.isInvisible)
        {
            _instance.showRange(_instance._currentTile.GetComponent<PathNode>(), _instance._longRange, _instance._shortRange, true);
        }
        else if (_instance.isInvisible && _instance._type == FBShipStateMachine.PlayerType.PLAYER)
        {
            _instance.showRange(_instance._currentTile.GetComponent<PathNode>(), _instance._longRange, _instance._shortRange, true);
        }


        // Server PLAYER1 clicks look for "Enemy" and client PLAYER2 clicks for "Player". In any
        // other case tagName keeps the value it already holds.
        if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE)
        {
            if (FBNetworkManager.Instance.m_NetPlayer.isServer)//Server
            {
                if (_instance._onlinetype == FBShipStateMachine.OnlinePlayerType.PLAYER1)
                {
                    tagName = "Enemy";
                }
            }
            else//Client
            {
                if (_instance._onlinetype == FBShipStateMachine.OnlinePlayerType.PLAYER2)
                {
                    tagName = "Player";
                }
            }
        }



        switch (_instance._type)
        {
            case FBShipStateMachine.PlayerType.PLAYER:
                {
                    _instance.ShowShipPassiveAbilityMessagePopUp();
                }
                break;
            case FBShipStateMachine.PlayerType.OPPONENT:
                {

                }
                break;
            case FBShipStateMachine.PlayerType.BOTS:
                {
                    // Bots settle attack or move once, on entry.
                    OnStateEnterForBots();
                }
                break;
        }

    }

    /// <summary>
    /// Returns the first walkable orthogonal neighbour of the target ship's tile, trying north,
    /// south, east and west in that order, or null if none qualifies. leader is passed on to
    /// getWalkableNeigbhour, which does not read it.
    /// </summary>
    public GameObject FindRelevantTileToMove(GameObject target, bool leader = false)
    {
        FBShipStateMachine sm = target.GetComponent<FBShipStateMachine>();
        GameObject currentPos = sm._currentTile;

        GameObject newTile = getWalkableNeigbhour(currentPos, Const.DIRECTIONS.NORTH, leader);
        if (newTile == null)
        {
            newTile = getWalkableNeigbhour(currentPos, Const.DIRECTIONS.SOUTH, leader);
        }
        if (newTile == null)
        {
            newTile = getWalkableNeigbhour(currentPos, Const.DIRECTIONS.EAST, leader);
        }
        if (newTile == null)
        {
            newTile = getWalkableNeigbhour(currentPos, Const.DIRECTIONS.WEST, leader);
        }

        if (newTile != null)
        {
            currentPos = newTile; 
        }
        return newTile;
    }

    /// <summary>
    /// Diagonal counterpart of FindRelevantTileToMove, trying northeast, northwest, southeast and
    /// southwest in that order.
    /// </summary>
    public GameObject FindRelevantDiagonalTileToMove(GameObject target, bool leader = false)
    {
        FBShipStateMachine sm = target.GetComponent<FBShipStateMachine>();
        GameObject currentPos = sm._currentTile;

        GameObject newTile = getWalkableNeigbhour(currentPos, Const.DIRECTIONS.NORTHEAST, leader, false, true);
        if (newTile == null)
        {
            newTile = getWalkableNeigbhour(currentPos, Const.DIRECTIONS.NORTHWEST, leader, false, true);
        }
        if (newTile == null)
        {
            newTile = getWalkableNeigbhour(currentPos, Const.DIRECTIONS.SOUTHEAST, leader, false, true);
        }
        if (newTile == null)
        {
            newTile = getWalkableNeigbhour(currentPos, Const.DIRECTIONS.SOUTHWEST, leader, false, true);
        }

        if (newTile != null)
        {
            currentPos = newTile; 
        }
        return newTile;
    }

    public override void Exit()
    {
        base.Exit();
    }

    /// <summary>
    /// First, the remaining steps (maximum minus used) must reach COST_FOR_COMBAT. Next, a ship
    /// missing from the long-range list is allowed only if it is in the short-range list. Finally,
    /// a ship in the long-range list is refused when invisible. Example: maximum 10, used 8 and
    /// cost 3 leave 2 steps, so the result is false before any range check.
    /// </summary>
    bool CanStartAttack(FBShipStateMachine fbesm)
    {
        objToAttack = fbesm.gameObject;
        bool canStart = true;
        int _remainingStepCount = _instance.GetMaxStepCount() - _instance.GetPlayerStepCount();
        if (_remainingStepCount < FBShipManager.Instance().COST_FOR_COMBAT)
        {
            canStart = false;
        }
        else if (!_instance.inLR_Enemies.Contains(fbesm.gameObject))
        {
            canStart = false;
            if (_instance.inSR_Enemies.Contains(fbesm.gameObject))
            {
                canStart = true;
            }
        }
        else if (fbesm.isInvisible)
        {
            canStart = false;
        }
        return canStart;
    }

    /// <summary>
    /// Bot check on steps and invisibility only; the caller already takes its candidate from the
    /// range lists.
    /// </summary>
    bool CanAttack(FBShipStateMachine fbosm)
    {
        bool canStart = true;
        objToAttack = fbosm.gameObject;

        int _remainingStepCount = _instance.GetMaxStepCount() - _instance.GetPlayerStepCount();
        if (_remainingStepCount < FBShipManager.Instance().COST_FOR_COMBAT)
        {
            canStart = false;
        }
        else if (fbosm.isInvisible)
        {
            canStart = false;
        }
        else
        {
            canStart = true;
        }

        return canStart;
    }

    void OnStateEnterForBots()
    {
        // Nothing happens once the bot has no action points left.
        if (_instance.HasActionPointsSecond())
        {
            GameObject t = null;

            if (_instance.inLR_Enemies.Count > 0 || _instance.inSR_Enemies.Count > 0)
            {
                GameObject dtarget = null;
                // The long-range list wins over the short-range one. Its first enemy is taken, or
                // the second if the first is inactive and a second exists. An inactive first enemy
                // with no second is still used.
                if (_instance.inLR_Enemies.Count > 0)
                {
                    dtarget = _instance.inLR_Enemies[0];
                    if (!dtarget.activeInHierarchy)
                    {
                        if (_instance.inLR_Enemies.Count > 1)
                        {
                            dtarget = _instance.inLR_Enemies[1];
                        }
                    }
                }
                else
                {
                    dtarget = _instance.inSR_Enemies[0];
                    if (!dtarget.activeInHierarchy)
                    {
                        if (_instance.inSR_Enemies.Count > 1)
                        {
                            dtarget = _instance.inSR_Enemies[1];
                        }
                    }
                }

                FBShipStateMachine fbesm = dtarget.GetComponent<FBShipStateMachine>();
                if (CanAttack(fbesm))
                {
                    t = _instance.getTargetToAttack(dtarget);
                    if (t == null)
                    {
                        // getTargetToAttack found nothing, so the bot moves instead.
                        _instance._actionType = FBShipStateMachine.PlayerActionType.MOVE;
                    }
                    else
                    {
                        _instance._actionType = FBShipStateMachine.PlayerActionType.ATTACK;
                        // The chosen enemy, the returned target and this ship are stored on
                        // FBShipManager before the switch to FBShipStateAttack, and the method
                        // returns there.
                        FBShipManager.Instance().selectedEnemyToAttack = dtarget;
                        FBShipManager.Instance().attackedEnemyGO = t;
                        FBShipManager.Instance()._attackAnimPlayerGO = t;
                        FBShipManager.Instance()._attackAnimEnemyGO = _instance.gameObject;

                        _instance.ChangeState<FBShipStateAttack>();
                        return;
                    }
                }
                else
                {
                    // The bot cannot attack: it moves while steps remain, otherwise NONE lets
                    // Execute end the turn.
                    if (_instance.GetPlayerStepCount() < _instance.GetMaxStepCount())
                    {
                        _instance._actionType = FBShipStateMachine.PlayerActionType.MOVE;
                    }
                    else
                    {
                        _instance._actionType = FBShipStateMachine.PlayerActionType.NONE;
                    }
                }

            }

            // A move heads for _targetForBotsList[0], or for [1] when [0] is invisible. An
            // invisible sole target instead schedules CheatUpdateActionType after 3 or 4 seconds,
            // since the integer Random.Range excludes 5.
            if (_instance._actionType == FBShipStateMachine.PlayerActionType.MOVE || _instance._actionType == FBShipStateMachine.PlayerActionType.MOVEPENDING)
            {
                int targerShipIndex = 0;
                
                FBShipStateMachine fbst = FBGameplayHandler.Instance()._targetForBotsList[targerShipIndex];

                if (fbst.isInvisible)
                {
                    if (FBGameplayHandler.Instance()._targetForBotsList.Count > 1)
                    {
                        SetPathAndMakeBotShipMove(1);
                    }
                    else
                    {
                        _instance.Invoke("CheatUpdateActionType", UnityEngine.Random.Range(3, 5));
                    }
                }
                else
                {
                    SetPathAndMakeBotShipMove();
                }
            }
            // ATTACK can only be left over from an earlier action type, because the attack branch
            // above returns. In that case UpdatePlayerStepCount is given the maximum step count.
            if (_instance._actionType == FBShipStateMachine.PlayerActionType.ATTACK)
            {
                _instance.UpdatePlayerStepCount(_instance.GetMaxStepCount());
            }
        }
    }

    /// <summary>
    /// Stores the connection count of the target's tile as that target's empty-neighbour count. A
    /// target with one or no connections is moved to the end of the list, and the ship now at the
    /// same index is used without its own count being checked. Example with [A,B,C] and index 0:
    /// Add gives [A,B,C,A], RemoveAt(0) gives [B,C,A], and B is used. A one-entry list ends
    /// unchanged.
    /// </summary>
    void SetPathAndMakeBotShipMove(int targerShipIndex = 0)
    {
        GameObject newTile = null;
        int displacer = targerShipIndex;

        FBGameplayHandler.Instance()._targetForBotsList[displacer]._targetEmptyNeighbourCount = FBGameplayHandler.Instance()._targetForBotsList[displacer]._currentTile.GetComponent<PathNode>().connections.Count;
        
        if (FBGameplayHandler.Instance()._targetForBotsList[displacer]._targetEmptyNeighbourCount > 1)
        {
            newTile = FindRelevantTileToMove(FBGameplayHandler.Instance()._targetForBotsList[displacer].gameObject);
        }
        else
        {
            var ttemp = FBGameplayHandler.Instance()._targetForBotsList[displacer];
            FBGameplayHandler.Instance()._targetForBotsList.Add(ttemp);
            FBGameplayHandler.Instance()._targetForBotsList.RemoveAt(displacer);
            newTile = FindRelevantTileToMove(FBGameplayHandler.Instance()._targetForBotsList[displacer].gameObject);
        }

        GameObject cTile = _instance.gameObject.GetComponent<FBShipStateMachine>()._currentTile;
        _instance.setPlayerPath(cTile, newTile);
        // A solved path with more than one node means there is a step to take, so WaitAndDoAction
        // is invoked after a random delay of 0.5 to 2 seconds. Otherwise UpdatePlayerStepCount is
        // given the maximum step count.
        if (_instance._playerPathFinder.solvedPath != null && _instance._playerPathFinder.solvedPath.Count > 1)
        {
            float maxTime = 2f;
            if (maxTime < 1.0f)
            {
                maxTime = 1.0f;
            }
            float delay = Random.Range(0.5f, maxTime);
            _instance.Invoke("WaitAndDoAction", delay);
        }
        else
        {
            _instance.UpdatePlayerStepCount(_instance.GetMaxStepCount());
        }
    }

    /// <summary>
    /// Looks up the adjacent node in the given direction, diagonal or orthogonal, and returns its
    /// GameObject only when the node is tagged walkable. With boundary set it returns null, and
    /// leader is not read.
    /// </summary>
    public GameObject getWalkableNeigbhour(GameObject referenceTile, Const.DIRECTIONS direction, bool leader = false, bool boundary = false, bool isDiagonal = false)
    {
        PathNode node = null;
        GameObject currentPos = referenceTile;

        if (isDiagonal)
        {
            node = FBMapManager.Instance().getAdjacentNodeDiagonal(currentPos.GetComponent<PathNode>(), direction);
        }
        else
        {
            node = FBMapManager.Instance().getAdjacentNode(currentPos.GetComponent<PathNode>(), direction);
        }


        if (boundary)
        {
        }
        else if (node != null && node.tag == Const.WALKABLE)
        {
            GameObject walkableTIle = node.gameObject;

            return walkableTIle;
        }

        return null;
    }
}
