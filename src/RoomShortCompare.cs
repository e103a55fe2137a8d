/*
 * Orders path nodes by their _row value, smallest first.
 */
using System.Collections;
using System.Collections.Generic;

public class RoomShortCompare : IComparer<PathNode>
{
	public int Compare(PathNode node1,PathNode node2)
	{
		// Rows 3 and 5 give -2, so node1 sorts before node2.
		return node1._row-node2._row;
	}
}
