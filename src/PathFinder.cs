using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shortest-path search over the PathNode graph, one component per mover (ship-view crew and
/// officers, away-mission players and enemies, fleet-battle ships, deployable weapons).
/// Callers reset gridCreated, call CreateNodesList, SetStartTarget and then SetEndTarget, which
/// searches at once; the result is in solvedPath on return: the start node first, the end node
/// last (a single node when start and end are the same), or empty when there is no way.
/// The search is breadth-first over each node's connections (every step costs one), so the path
/// has the fewest steps. A node tagged Const.NONWALKABLE is never stepped through; the start node
/// is always allowed (a mover's own tile is usually tagged NONWALKABLE), and the end node only if
/// it is walkable or SetEndTarget is told that a blocked end may be entered (a fleet-battle
/// target ship's tile).
/// </summary>
public class PathFinder : MonoBehaviour
{
	public bool gridCreated = false;
	public List<PathNode> nodesList = new List<PathNode>();
	public List<PathNode> solvedPath = new List<PathNode>();

	private PathNode startNode;
	private PathNode endNode;
	private HashSet<PathNode> gridNodes = new HashSet<PathNode>();

	public void Init()
	{
		gridCreated = false;
		nodesList = new List<PathNode>();
		gridNodes = new HashSet<PathNode>();
		solvedPath = new List<PathNode>();
		startNode = null;
		endNode = null;
	}

	/// <summary>
	/// Builds the grid the search may walk: the given nodes, or with none every PathNode on an
	/// active object of the loaded scenes. Kept until gridCreated is set back to false.
	/// </summary>
	public void CreateNodesList(List<PathNode> nodes = null)
	{
		if (gridCreated)
			return;

		nodesList = nodes != null ? new List<PathNode>(nodes) : new List<PathNode>(FindObjectsOfType<PathNode>());
		gridNodes = new HashSet<PathNode>();
		for (int i = 0; i < nodesList.Count; i++) {
			if (nodesList[i] != null)
				gridNodes.Add(nodesList[i]);
		}
		gridCreated = true;
	}

	public void SetStartTarget(GameObject start)
	{
		startNode = start != null ? start.GetComponent<PathNode>() : null;
	}

	/// <summary>
	/// Sets the end node and solves the path from the start node to it.
	/// canEnterBlockedEnd: the end node may be one tagged Const.NONWALKABLE (an occupied tile that
	/// is the goal itself); it is then reached from any node that links to it or lies next to it
	/// on the grid, since walkable tiles carry no links into a blocked one.
	/// </summary>
	public void SetEndTarget(GameObject end, bool canEnterBlockedEnd)
	{
		endNode = end != null ? end.GetComponent<PathNode>() : null;
		if (!gridCreated)
			CreateNodesList(null);
		solvedPath = FindPath(startNode, endNode, canEnterBlockedEnd);
	}

	private bool IsWalkable(PathNode node)
	{
		return node.gameObject.tag != Const.NONWALKABLE;
	}

	private bool InGrid(PathNode node)
	{
		return node != null && (gridNodes.Contains(node) || node == startNode || node == endNode);
	}

	private static bool IsGridNeighbour(PathNode a, PathNode b)
	{
		return Mathf.Abs(a._row - b._row) + Mathf.Abs(a._col - b._col) == 1;
	}

	private List<PathNode> FindPath(PathNode start, PathNode end, bool canEnterBlockedEnd)
	{
		List<PathNode> path = new List<PathNode>();
		if (start == null || end == null)
			return path;
		if (start == end) {
			path.Add(start);
			return path;
		}

		bool endEnterable = IsWalkable(end) || canEnterBlockedEnd;
		if (!endEnterable)
			return path;

		Dictionary<PathNode, PathNode> cameFrom = new Dictionary<PathNode, PathNode>();
		Queue<PathNode> open = new Queue<PathNode>();
		cameFrom[start] = null;
		open.Enqueue(start);

		bool found = false;
		while (open.Count > 0 && !found) {
			PathNode current = open.Dequeue();

			// A blocked end has no links leading into it, so with canEnterBlockedEnd a grid
			// neighbour of it steps straight in.
			if (canEnterBlockedEnd && !IsWalkable(end) && IsGridNeighbour(current, end)) {
				cameFrom[end] = current;
				found = true;
				break;
			}

			List<PathNode> links = current.connections;
			if (links == null)
				continue;
			for (int i = 0; i < links.Count; i++) {
				PathNode next = links[i];
				if (!InGrid(next) || cameFrom.ContainsKey(next))
					continue;
				if (next == end) {
					cameFrom[next] = current;
					found = true;
					break;
				}
				if (!IsWalkable(next))
					continue;
				cameFrom[next] = current;
				open.Enqueue(next);
			}
		}

		if (!found)
			return path;

		for (PathNode node = end; node != null; node = cameFrom[node])
			path.Add(node);
		path.Reverse();
		return path;
	}
}
