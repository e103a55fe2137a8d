/*
 * Moves an enemy along a tile path during its turn. Entering the state picks a destination tile by
 * AI type and race, and Execute then steps toward each path node until the path runs out or a stop
 * condition clears it. Enter resolves the machine, map manager and map size, picks one target
 * tile, has EnemyManager fill enemyPathFinder.solvedPath, and starts the walk animation. Execute
 * moves a little each frame and switches to EnemyStateIdle once the path is empty. The neighbour
 * helpers turn a Const.DIRECTIONS value into row and column offsets, some filtering for the
 * walkable tag and some trying fallback tiles in a fixed order.
 */
using System;
using UnityEngine;
using Framework.StateMachine;

public class EnemyStateMove : State 
{
	/// <summary>
	/// Owning machine and map manager, both assigned in Enter; Execute and every helper read them,
	/// so they depend on Enter having run first.
	/// </summary>
	private EnemyStateMachine _instance;
	AMManager ammInstance;
	/// <summary>
	/// Movement speed in world units per second; at 60 frames per second one frame moves about 0.5
	/// / 60 ≈ 0.0083 units.
	/// </summary>
	private float speed = 0.5f;

	GameObject source, obj;
	/// <summary>
	/// Map size, read from the manager in Enter.
	/// </summary>
	private int MAX_ROW, MAX_COL;

	public EnemyStateMove()
	{
	}

	/// <summary>
	/// Runs each frame while the state is active and does nothing for an inactive enemy; with a
	/// null or empty path it returns the enemy to EnemyStateIdle at once.
	/// </summary>
	public override void Execute()
	{
		if (_instance.IsEnemyActive())
		{
			if(_instance.enemyPathFinder.solvedPath != null && _instance.enemyPathFinder.solvedPath.Count > 0)
			{
				// The head of solvedPath is the next tile to reach; the sprite aims at that tile's
				// position shifted by Const.AM_PLAYER_OFFSET rather than at the tile position
				// itself.
				GameObject tempTarget = _instance.enemyPathFinder.solvedPath[0].gameObject;
				Vector3 target = tempTarget.transform.position + Const.AM_PLAYER_OFFSET;

				// Face left (flipX on, animDir -1) when the target lies to the left on x,
				// otherwise face right.
				if(_instance.transform.position.x > target.x)
				{
					_instance.animDir = -1;
					_instance.gameObject.GetComponent<SpriteRenderer>().flipX = true;
				}
				else
				{
					_instance.animDir = 1;
					_instance.gameObject.GetComponent<SpriteRenderer>().flipX =false;
				}

				// MoveTowards never overshoots, so after enough frames the enemy lands on the
				// target instead of oscillating around it.
				Vector3 _position = Vector3.MoveTowards(_instance.transform.position, target, speed* Time.deltaTime);
				_instance.transform.position = _position;
				float remainingDistance = Mathf.Abs(Vector3.Distance(_instance.transform.position, target));

				// Arriving within 0.05 units counts as reaching the tile: it becomes the current
				// tile, its sprite is refreshed, one step is charged, and the reached node is
				// removed from the head of the path.
				if (remainingDistance < .05f)
				{
					_instance.enemyCurrentTile = tempTarget;
					_instance.enemyCurrentTile.GetComponent<SpriteRenderer>().sprite = ammInstance.getCurrentTileSprite(_instance.enemyCurrentTile);
					// The count is still at least one here because the reached node has not been
					// removed yet; the range display is redrawn after each step.
					if (_instance.enemyPathFinder.solvedPath.Count > 0)
					{
						_instance.UpdateStepsCount(1);
						AMManager.Instance().ShowRange(2, false, null, _instance, null, false);

					}
					_instance.enemyPathFinder.solvedPath.RemoveAt(0);

					// Seeing any player stops the walk by clearing the path. The enemy keeps going
					// when the only player in range is a revived officer, or when the enemy's
					// subtype is Nutralized.
					if (_instance.inRangePlayers.Count > 0)
					{
						if (_instance.inRangePlayers.Count == 1 && _instance.inRangePlayers[0].IsOfficerRevived())
						{
						}
						else if (_instance._subType != EnemyStateMachine.SubType.Nutralized)
						{
							_instance.enemyPathFinder.solvedPath.Clear();
						}
					}

					// Steps are compared for exact equality: with a maximum of 3 and 3 steps
					// taken, remainingSteps is 0 and the path is cleared, while a count past the
					// maximum would not match.
					int maxStepCount = _instance.GetMaxStepCount();
					int enemyStepCount = _instance.GetStepsCount(); 
					int remainingSteps = maxStepCount - enemyStepCount;
					if (remainingSteps == 0)
					{
						_instance.enemyPathFinder.solvedPath.Clear();
					}

					// Entering an unrevealed tile ends the move and uses up the turn by adding the
					// full maximum to the step count, then redraws the range.
					if(!ammInstance.IsTileRevealed(_instance.enemyCurrentTile))
					{
						_instance.enemyPathFinder.solvedPath.Clear();
						_instance.UpdateStepsCount(_instance.GetMaxStepCount());
						AMManager.Instance().ShowRange(2, false, null, _instance, null, false);
					}


				}
			
				// Any of the clearing rules above, or reaching the last node, leaves the path
				// empty, which hands control back to EnemyStateIdle in the same frame.
				if (_instance.enemyPathFinder.solvedPath.Count == 0)
				{
					_instance.ChangeState<EnemyStateIdle>();
				}
			}
			else
			{
				_instance.ChangeState<EnemyStateIdle>();
			}
		}
	}

	/// <summary>
	/// Turns a direction toward another unit into a tile to move to. Afraid enemies take the
	/// neighbour from GetAdjacentNode directly. Klingons first swap the direction for one of two
	/// others chosen at random, then, like every other race, go through getPossibleMovement, which
	/// falls back to another walkable neighbour. Returns null when nothing fits.
	/// </summary>
	private GameObject GetTileToMove(Const.DIRECTIONS dir)
	{
		GameObject obj = null;
		if (_instance.getAIType() == EnemyStateMachine.AIType.Afraid)
		{
			PathNode node = GetAdjacentNode(_instance.enemyCurrentTile.GetComponent<PathNode>(), dir);
			if (node != null)
			{
				obj = node.gameObject;
			}
		}
		else if (_instance._enemyRaceType == EnemyStateMachine.RaceType.Klingon)
		{
			// Random.Range with int arguments excludes the maximum, so random_index is 0 or 1;
			// EAST becomes value 1 or 3, NORTH becomes 1 or 7, and NORTHEAST or SOUTHWEST becomes
			// 3 or 7.
			int random_index = UnityEngine.Random.Range(0, 2);
			switch (dir)
			{
			case Const.DIRECTIONS.EAST: 
				dir = (Const.DIRECTIONS)((random_index * 2) + 1);
				break;
			case Const.DIRECTIONS.WEST: 
				dir = (Const.DIRECTIONS)((random_index * 2) + 5);
				break;
			case Const.DIRECTIONS.NORTH: 
				dir = (Const.DIRECTIONS)((random_index * 6) + 1);
				break;
			case Const.DIRECTIONS.SOUTH: 
				dir = (Const.DIRECTIONS)((random_index * 2) + 3);
				break;
			case Const.DIRECTIONS.NORTHEAST: 
			case Const.DIRECTIONS.SOUTHWEST: 
				dir = (Const.DIRECTIONS)((random_index * 4) + 3);
				break;
			case Const.DIRECTIONS.SOUTHEAST:
			case Const.DIRECTIONS.NORTHWEST:
				dir = (Const.DIRECTIONS)((random_index * 4) + 1);
				break;
			}
			
			obj = getPossibleMovement(_instance.enemyCurrentTile, dir);
		}
		else if (_instance._enemyRaceType == EnemyStateMachine.RaceType.Borg || _instance._enemyRaceType == EnemyStateMachine.RaceType.Gorn)
		{
			obj = getPossibleMovement(_instance.enemyCurrentTile, dir);
		}
		else
		{
			obj = getPossibleMovement(_instance.enemyCurrentTile, dir);
		}
		return obj;
	}


	/// <summary>
	/// Called once when the state starts: caches the machine and map data, picks a destination tile
	/// by AI type, has EnemyManager build the path to it, and starts the walk animation; Execute
	/// then follows that path.
	/// </summary>
	public override void Enter()
	{
		base.Enter();
		_instance = GetMachine<EnemyStateMachine>();
		ammInstance = _instance.ammamanagerInstance;
		MAX_ROW = ammInstance.GetMapMaxRow();
		MAX_COL = ammInstance.GetMapMaxCol();
		
		// Inactive enemies skip all of this, so no path is built and no animation starts.
		if (_instance.IsEnemyActive())
		{
			GameObject obj = null;
			if (_instance.getAIType() == EnemyStateMachine.AIType.Medium)
			{
				// Medium AI picks one of the values 0, 2, 4 or 6 at random as a direction and
				// takes the tile getPossibleMovement gives for it.
				int random_index = UnityEngine.Random.Range(0, 4);
				Const.DIRECTIONS dir = (Const.DIRECTIONS)(random_index * 2);
				obj = getPossibleMovement(_instance.enemyCurrentTile, dir);
			}
			else if (_instance.getAIType() == EnemyStateMachine.AIType.Hard)
			{
				//visible player
				if (_instance.inRangePlayers.Count > 0)
				{
					// Hard AI tries its lists in priority order: players in range, then allied
					// enemies in range, then attacked players. Only the first non-empty list is
					// used, and within it the first unit that yields a tile wins.
					for (int i = 0; i < _instance.inRangePlayers.Count; i++)
					{
						PlayerStateMachine player = _instance.inRangePlayers[i];
						
						PathNode playerTile = player.playerCurrentTile.GetComponent<PathNode>();
						Const.DIRECTIONS dir = getDirection(playerTile);
						obj = GetTileToMove(dir);
						if (obj != null)
						{
							break;
						}
					}
				}
				else if (_instance.inRangeAlliedEnemies.Count > 0)
				{
					for (int i = 0; i < _instance.inRangeAlliedEnemies.Count; i++)
					{
						EnemyStateMachine engineerEnemy = _instance.inRangeAlliedEnemies[i];
						PathNode engineerTile = engineerEnemy.enemyCurrentTile.GetComponent<PathNode>();
						Const.DIRECTIONS dir = getDirection(engineerTile);
						obj = GetTileToMove(dir);
						if (obj != null)
						{
							break;
						}
					}
				}
				else if (_instance.attackedPlayers.Count > 0)
				{
					for (int i = 0; i < _instance.attackedPlayers.Count; i++)
					{
						PlayerStateMachine player = _instance.attackedPlayers[i];
						
						// Here the enemy tile is passed first and the player tile second, the
						// reverse of the in-range search. The chosen tile is a neighbour of the
						// player's tile, not of the enemy's.
						Const.DIRECTIONS dir = getDirection(_instance.enemyCurrentTile.GetComponent<PathNode>(), player.playerCurrentTile.GetComponent<PathNode>());
						PathNode node = GetAdjacentNode(player.playerCurrentTile.GetComponent<PathNode>(), dir);
						if (node != null)
						{
							obj = node.gameObject;
						}
						if (obj != null)
						{
							break;
						}
					}
				}
			}
			else if (_instance.getAIType() == EnemyStateMachine.AIType.Afraid)
			{
				// Afraid AI looks at in-range players first, otherwise at attacked players. It
				// takes a diagonal neighbour of the player's tile in the first case and a straight
				// neighbour in the second, and the first player that yields a tile ends the
				// search.
				if (_instance.inRangePlayers.Count > 0)
				{
					for (int i = 0; i < _instance.inRangePlayers.Count; i++)
					{
						PlayerStateMachine player = _instance.inRangePlayers[i];
						Const.DIRECTIONS dir = getDirection(_instance.enemyCurrentTile.GetComponent<PathNode>(), player.playerCurrentTile.GetComponent<PathNode>());
						PathNode node = GetAdjacentDiagonalNodeTile(player.playerCurrentTile.GetComponent<PathNode>(), dir);
						if (node != null)
						{
							obj = node.gameObject;
							break;
						}
					}
				}
				else if (_instance.attackedPlayers.Count > 0)
				{
					for (int i = 0; i < _instance.attackedPlayers.Count; i++)
					{
						PlayerStateMachine player = _instance.attackedPlayers[i];
						Const.DIRECTIONS dir = getDirection(_instance.enemyCurrentTile.GetComponent<PathNode>(), player.playerCurrentTile.GetComponent<PathNode>());
						PathNode node = GetAdjacentNode(player.playerCurrentTile.GetComponent<PathNode>(), dir);
						if (node != null)
						{
							obj = node.gameObject;
							break;
						}
					}
				}
			} 
			else if (_instance.getAIType() == EnemyStateMachine.AIType.Default)
			{
				// Default AI always heads WEST, falling back through getPossibleMovement if that
				// tile is not walkable.
				obj = getPossibleMovement(_instance.enemyCurrentTile, Const.DIRECTIONS.WEST);	
			}
			
			// obj stays null when no branch found a tile, including AI types not handled above,
			// and is passed on as null.
			EnemyManager.Instance().setEnemyPath(_instance, _instance.enemyCurrentTile, obj);
			
			GameObject target = null;
			// With two or more nodes, the last node becomes the facing target and the first node
			// is dropped, so Execute starts from the second. With one node or none, the path is
			// left as is and steps are charged here instead: one for Klingons, the full maximum
			// for every other race.
			if (_instance.enemyPathFinder.solvedPath != null &&  _instance.enemyPathFinder.solvedPath.Count > 1)
			{
				source = _instance.enemyPathFinder.solvedPath[0].gameObject;
				target = _instance.enemyPathFinder.solvedPath[_instance.enemyPathFinder.solvedPath.Count - 1].gameObject;
				_instance.enemyPathFinder.solvedPath.RemoveAt(0);
			}
			else
			{
				if(_instance._enemyRaceType == EnemyStateMachine.RaceType.Klingon)  // Klingons Movement is 1 step
				{
					_instance.UpdateStepsCount(1);
				}
				else
				{
					_instance.UpdateStepsCount(_instance.GetMaxStepCount());
				}
			}

			// Facing uses the final target rather than the next node; with no target the enemy
			// faces right.
			if (target != null)
			{
				if (_instance.transform.position.x < target.transform.position.x)
				{
					_instance.animDir = -1;
					_instance.gameObject.GetComponent<SpriteRenderer>().flipX = true;
				}
				else
				{
					_instance.animDir = 1;
					_instance.gameObject.GetComponent<SpriteRenderer>().flipX = false;
				}
			}
			else
			{
				_instance.animDir = 1;
				_instance.gameObject.GetComponent<SpriteRenderer>().flipX = false;
			}
			// Lifeform enemies play the "walk" state by name; all others use the machine's
			// ANIM_WALK name.
			if (_instance._enemyRaceType == EnemyStateMachine.RaceType.Lifeform)
			{
				_instance.anim.Play ("walk");
			}
			else
			{
				_instance.anim.Play (_instance.ANIM_WALK);
			}
		}
	}
	
	/// <summary>
	/// Returns the direction of p as seen from e, which defaults to the enemy's own tile. In the
	/// same row, a larger column in p gives NORTH, otherwise SOUTH. In the same column, a larger
	/// row in p gives WEST, otherwise EAST; otherwise the two comparisons pick a diagonal. For
	/// example, e at row 2 col 3 and p at row 2 col 5 gives NORTH, and e at row 4 col 4 with p at
	/// row 2 col 1 gives SOUTHEAST.
	/// </summary>
	public Const.DIRECTIONS getDirection(PathNode p, PathNode e = null)
	{
		if (e == null)
		{
			e = _instance.enemyCurrentTile.GetComponent<PathNode>();
		}
		
		int playerRow = p._row;
		int playerCol = p._col;
		int enemyRow = e._row;
		int enemyCol = e._col;
		
		Const.DIRECTIONS dir = Const.DIRECTIONS.EAST;
		//same row, different col
		if (enemyRow == playerRow)
		{
			if (enemyCol < playerCol)
			{
				dir = Const.DIRECTIONS.NORTH;
			}
			else
			{
				dir = Const.DIRECTIONS.SOUTH;
			}
		}
		//same col, different row
		else if (enemyCol == playerCol)
		{
			if (enemyRow < playerRow)
			{
				dir = Const.DIRECTIONS.WEST;
			}
			else
			{
				dir = Const.DIRECTIONS.EAST;
			}
		}
		//different col and row
		else if(enemyRow > playerRow)
		{
			if (enemyCol > playerCol)
			{
				dir = Const.DIRECTIONS.SOUTHEAST;
			}
			else
			{
				dir = Const.DIRECTIONS.NORTHEAST;
			}
		}
		else if(enemyRow < playerRow)
		{
			if (enemyCol < playerCol)
			{
				dir = Const.DIRECTIONS.NORTHWEST;
			}
			else
			{
				dir = Const.DIRECTIONS.SOUTHWEST;
			}
		}
		return dir;
	}


	/// <summary>
	/// Returns the neighbour in the given direction when it exists and carries the Const.WALKABLE
	/// tag; otherwise it falls back to GetDestinationObject, which may also return null.
	/// </summary>
	public GameObject getPossibleMovement(GameObject referenceTile, Const.DIRECTIONS direction)
	{
		PathNode node = null;
		GameObject obj = null;
		GameObject refTile = referenceTile;
		node = GetAdjacentNodeTile(refTile.GetComponent<PathNode>(), direction);
		if (node != null && node.tag == Const.WALKABLE)
		{
			obj = node.gameObject;
			return obj;
		}
		else
		{
			obj = GetDestinationObject((int)direction, refTile.GetComponent<PathNode>());
			return obj;
		}
	}

	/// <summary>
	/// Scans the values 0, 2, 4 and 6 in that order as directions, skipping the one equal to
	/// direction, and returns the first neighbour from GetAdjacentNode tagged walkable. An odd
	/// direction value skips nothing, and the result is null when none qualify.
	/// </summary>
	public GameObject GetDestinationObject (int direction, PathNode refNode)
	{
		GameObject tile = null;
		
		for (int i = 0; i < 4; i++)
		{
			if (i*2 == direction)
			{
				continue;
			}
			
			PathNode node = GetAdjacentNode(refNode, (Const.DIRECTIONS)(i*2));
			if (node != null)
			{
				if (node.tag == Const.WALKABLE)
				{
					tile = node.gameObject;
					break;
				}
			}
		}

		return tile;
	}

	/// <summary>
	/// Maps each diagonal to one single-axis offset through ammInstance.getNode, with no walkable
	/// check; CENTER returns the reference node and any other direction gives null.
	/// </summary>
	private PathNode getAdjacentNode(PathNode referenceNode, Const.DIRECTIONS direction)
	{
		
		PathNode adjacentNode = null;
		switch ( direction )
		{
		case Const.DIRECTIONS.CENTER: adjacentNode = referenceNode; break;
		case Const.DIRECTIONS.SOUTHEAST: adjacentNode = ammInstance.getNode( referenceNode._row+1 , referenceNode._col); break;
		case Const.DIRECTIONS.NORTHEAST: adjacentNode = ammInstance.getNode( referenceNode._row , referenceNode._col-1); break;
		case Const.DIRECTIONS.SOUTHWEST: adjacentNode = ammInstance.getNode( referenceNode._row , referenceNode._col+1); break;
		case Const.DIRECTIONS.NORTHWEST: adjacentNode = ammInstance.getNode( referenceNode._row-1 , referenceNode._col); break;
		}
		
		return adjacentNode;
	}
	
	/// <summary>
	/// A diagonal is replaced by two directions tried in turn, keeping the first non-null result:
	/// NORTHEAST tries 0 then 2, SOUTHEAST 2 then 4, NORTHWEST 0 then 6, SOUTHWEST 4 then 6. Other
	/// directions are looked up as given, on both passes. The straight lookups come from the
	/// GetNodeFor helpers, which return only walkable tiles.
	/// </summary>
	private PathNode GetAdjacentNode(PathNode referenceNode, Const.DIRECTIONS direction)
	{
		PathNode adjacentNode = null;
		
		int r = referenceNode._row;
		int c = referenceNode._col;
		
		Const.DIRECTIONS dir = direction;
		for (int i = 0; i < 2; i++)
		{
			switch (direction)
			{
			case Const.DIRECTIONS.NORTHEAST: dir = (Const.DIRECTIONS)(i * 2); break;
			case Const.DIRECTIONS.SOUTHEAST: dir = (Const.DIRECTIONS)((i * 2) + 2); break;
			case Const.DIRECTIONS.NORTHWEST: dir = (Const.DIRECTIONS)(i * 6); break;
			case Const.DIRECTIONS.SOUTHWEST: dir = (Const.DIRECTIONS)((i * 2) + 4); break;
			}
			
			switch (dir)
			{
			case Const.DIRECTIONS.CENTER: adjacentNode = referenceNode; break;
				
			case Const.DIRECTIONS.EAST: adjacentNode = GetNodeForEastDirection(r, c); break;
			case Const.DIRECTIONS.WEST: adjacentNode = GetNodeForWestDirection(r, c); break;
			case Const.DIRECTIONS.NORTH: adjacentNode = GetNodeForNorthDirection(r, c); break;
			case Const.DIRECTIONS.SOUTH: adjacentNode = GetNodeForSouthDirection(r, c); break;
			}
			
			if (adjacentNode != null)
			{
				break;
			}
		}
		
		return adjacentNode;
	}

	/// <summary>
	/// Same diagonal fallback as GetAdjacentNode, but each straight direction is a single offset
	/// (EAST r-1, WEST r+1, NORTH c+1, SOUTH c-1) with no walkable filter, so the caller checks the
	/// tag itself.
	/// </summary>
	private PathNode GetAdjacentNodeTile(PathNode referenceNode, Const.DIRECTIONS direction)
	{
		PathNode adjacentNode = null;
		
		int r = referenceNode._row;
		int c = referenceNode._col;
		
		Const.DIRECTIONS dir = direction;
		for (int i = 0; i < 2; i++)
		{
			switch (direction)
			{
			case Const.DIRECTIONS.NORTHEAST: dir = (Const.DIRECTIONS)(i * 2); break;
			case Const.DIRECTIONS.SOUTHEAST: dir = (Const.DIRECTIONS)((i * 2) + 2); break;
			case Const.DIRECTIONS.NORTHWEST: dir = (Const.DIRECTIONS)(i * 6); break;
			case Const.DIRECTIONS.SOUTHWEST: dir = (Const.DIRECTIONS)((i * 2) + 4); break;
			}
			
			switch (dir)
			{
			case Const.DIRECTIONS.CENTER: adjacentNode = referenceNode; break;
				
			case Const.DIRECTIONS.EAST: adjacentNode = ammInstance.getNode( r-1, c ); break;
			case Const.DIRECTIONS.WEST: adjacentNode = ammInstance.getNode( r+1, c ); break;
			case Const.DIRECTIONS.NORTH: adjacentNode = ammInstance.getNode( r, c+1 ); break;
			case Const.DIRECTIONS.SOUTH: adjacentNode = ammInstance.getNode( r, c-1 ); break;
			}
			
			if (adjacentNode != null)
			{
				break;
			}
		}
		
		return adjacentNode;
	}

	/// <summary>
	/// The mirror of GetAdjacentNodeTile: each straight direction tries two diagonals, EAST 1 then
	/// 3 and NORTH 1 then 7. Each diagonal is one offset on both row and column, again without a
	/// walkable check.
	/// </summary>
	private PathNode GetAdjacentDiagonalNodeTile(PathNode referenceNode, Const.DIRECTIONS direction)
	{
		PathNode adjacentNode = null;
		int r = referenceNode._row;
		int c = referenceNode._col;
		
		Const.DIRECTIONS dir = direction;
		for (int i = 0; i < 2; i++)
		{
			switch (direction)
			{
			case Const.DIRECTIONS.EAST: dir = (Const.DIRECTIONS)((i * 2) + 1); break;
			case Const.DIRECTIONS.WEST: dir = (Const.DIRECTIONS)((i * 2) + 5); break;
			case Const.DIRECTIONS.NORTH: dir = (Const.DIRECTIONS)((i * 6) + 1); break;
			case Const.DIRECTIONS.SOUTH: dir = (Const.DIRECTIONS)((i * 2) + 3); break;
			}
			
			switch (dir)
			{
			case Const.DIRECTIONS.CENTER: adjacentNode = referenceNode; break;
				
			case Const.DIRECTIONS.NORTHEAST: adjacentNode = ammInstance.getNode( r+1, c+1 ); break;
			case Const.DIRECTIONS.SOUTHEAST: adjacentNode = ammInstance.getNode( r+1, c-1 ); break;
			case Const.DIRECTIONS.NORTHWEST: adjacentNode = ammInstance.getNode( r-1, c+1 ); break;
			case Const.DIRECTIONS.SOUTHWEST: adjacentNode = ammInstance.getNode( r-1, c-1 ); break;
			}
			
			if (adjacentNode != null)
			{
				break;
			}
		}
		
		return adjacentNode;
	}

	public override void Exit()
	{
		base.Exit();
	}
	
	/// <summary>
	/// Tries row r-1 at column c, then at c+1 and c-1, then the two sideways tiles in row r; the
	/// first walkable one wins, and null means none of the five was found walkable.
	/// </summary>
	private PathNode GetNodeForEastDirection(int r, int c)
	{
		PathNode node = GetNode(r-1, c);
		if (node != null)
		{
			return node;
		}
		
		node = GetNode(r-1, c+1);
		if (node != null)
		{
			return node;
		}
		
		node = GetNode(r-1, c-1);
		if (node != null)
		{
			return node;
		}
		
		node = GetNode(r, c+1);
		if (node != null)
		{
			return node;
		}
		
		node = GetNode(r, c-1);
		if (node != null)
		{
			return node;
		}

		return null;
	}
	
	
	/// <summary>
	/// Same order as the east case, but on row r+1.
	/// </summary>
	private PathNode GetNodeForWestDirection(int r, int c)
	{
		PathNode node = GetNode(r+1, c);
		if (node != null)
		{
			return node;
		}
		
		node = GetNode(r+1, c+1);
		if (node != null)
		{
			return node;
		}
		
		node = GetNode(r+1, c-1);
		if (node != null)
		{
			return node;
		}
		
		node = GetNode(r, c+1);
		if (node != null)
		{
			return node;
		}
		
		node = GetNode(r, c-1);
		if (node != null)
		{
			return node;
		}
		
		return null;
	}
	
	/// <summary>
	/// Column counterpart: tries column c+1 at row r, then at r+1 and r-1, then the two tiles in
	/// column c.
	/// </summary>
	private PathNode GetNodeForNorthDirection(int r, int c)
	{
		PathNode node = GetNode(r, c+1);
		if (node != null)
		{
			return node;
		}
		
		node = GetNode(r+1, c+1);
		if (node != null)
		{
			return node;
		}
		
		node = GetNode(r-1, c+1);
		if (node != null)
		{
			return node;
		}
		
		node = GetNode(r+1, c);
		if (node != null)
		{
			return node;
		}
		
		node = GetNode(r-1, c);
		if (node != null)
		{
			return node;
		}
		
		return null;
	}
	
	/// <summary>
	/// Same pattern as the north case on column c-1, with row r-1 tried before r+1.
	/// </summary>
	private PathNode GetNodeForSouthDirection(int r, int c)
	{
		PathNode node = GetNode(r, c-1);
		if (node != null)
		{
			return node;
		}
		
		node = GetNode(r-1, c-1);
		if (node != null)
		{
			return node;
		}
		
		node = GetNode(r+1, c-1);
		if (node != null)
		{
			return node;
		}
		
		node = GetNode(r-1, c);
		if (node != null)
		{
			return node;
		}
		
		node = GetNode(r+1, c);
		if (node != null)
		{
			return node;
		}
		
		return null;
	}
	
	/// <summary>
	/// Null when the map has no node at (r, c) or the node is not tagged Const.WALKABLE; every
	/// GetNodeFor helper relies on this filter.
	/// </summary>
	private PathNode GetNode(int r, int c)
	{
		PathNode node = ammInstance.getNode(r, c);
		if (node != null)
		{
			if (node.tag == Const.WALKABLE)
			{
				return node;
			}
		}
		
		return null;
	}
}
