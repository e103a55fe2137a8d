using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fleet-battle twin of PlayerSightRange: a trigger on one of the two range objects ("Short_Range" /
/// "Long_Range") that FBShipStateMachine.createRange puts under every ship. It keeps the ship's
/// in-range lists up to date while other ships enter and leave its range: enemies in long range
/// (inLR_Enemies), enemies in short range (inSR_Enemies) and allied ships in long range
/// (inLR_Players). A ship is an enemy when its tag ("Player" / "Enemy") differs from the owner's.
/// While the owner is the active ship, the range type of each enemy it sees (SHORT_RANGE,
/// LONG_RANGE or NONE) is set from those lists, which the attack code reads.
/// </summary>
public class FBShipSightRange : MonoBehaviour
{
	public bool isLongRange = true;

	private FBShipStateMachine owner;

	void Start()
	{
		Owner();
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		UpdateLists(coll, true);
	}

	// Stay keeps the lists right after the owner or the other ship moved inside the range.
	void OnTriggerStay2D(Collider2D coll)
	{
		UpdateLists(coll, true);
	}

	void OnTriggerExit2D(Collider2D coll)
	{
		UpdateLists(coll, false);
	}

	private FBShipStateMachine Owner()
	{
		if (owner == null && transform.parent != null)
		{
			owner = transform.parent.GetComponent<FBShipStateMachine>();
		}
		// The short-range list is this trigger's to fill; the ship's Init only creates the other two.
		if (owner != null && !owner._isDead && owner.inSR_Enemies == null && owner.inLR_Enemies != null)
		{
			owner.inSR_Enemies = new List<GameObject>();
		}
		return owner;
	}

	private void UpdateLists(Collider2D coll, bool inside)
	{
		FBShipStateMachine self = Owner();
		// A dead ship's lists are cleared and nulled by its die state.
		if (self == null || self._isDead || self.inLR_Enemies == null || self.inSR_Enemies == null || self.inLR_Players == null)
			return;

		// Only the body of another ship counts, not its range triggers.
		FBShipStateMachine other = coll.GetComponent<FBShipStateMachine>();
		if (other == null || other == self)
			return;

		GameObject otherGO = other.gameObject;
		bool alive = inside && !other._isDead && other.GetHealthPoints() > 0 && otherGO.activeInHierarchy;
		bool isEnemy = !otherGO.CompareTag(self.gameObject.tag);

		if (isEnemy)
		{
			List<GameObject> list = isLongRange ? self.inLR_Enemies : self.inSR_Enemies;
			if (alive)
			{
				if (!list.Contains(otherGO))
					list.Add(otherGO);
			}
			else
			{
				list.Remove(otherGO);
			}

			if (self._isActiveShip)
			{
				if (self.inSR_Enemies.Contains(otherGO))
					other.UpdateRangeType(FBShipStateMachine.InRangeType.SHORT_RANGE);
				else if (self.inLR_Enemies.Contains(otherGO))
					other.UpdateRangeType(FBShipStateMachine.InRangeType.LONG_RANGE);
				else
					other.UpdateRangeType(FBShipStateMachine.InRangeType.NONE);
			}
		}
		else if (isLongRange)
		{
			if (alive)
			{
				if (!self.inLR_Players.Contains(otherGO))
					self.inLR_Players.Add(otherGO);
			}
			else
			{
				self.inLR_Players.Remove(otherGO);
			}
		}
	}
}
