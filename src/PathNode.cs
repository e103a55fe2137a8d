using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One node of the path-search grid. Every away-mission and fleet-battle tile and every ship room
/// carries one. _row and _col place it on its map, _index = row * MAX_COL + col identifies it,
/// and connections lists the nodes a mover may step to from here (filled by the map managers'
/// setNodeConnection, which leaves out tiles tagged Const.NONWALKABLE).
/// </summary>
public class PathNode : MonoBehaviour
{
	public int _row;
	public int _col;
	public int _index;
	public List<PathNode> connections = new List<PathNode>();
}
