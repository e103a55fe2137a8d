/*
 * Declares the notification kinds as an enum; NONE comes first, so it is the zero value that an
 * unset field of this type holds.
 */
using UnityEngine;

#region Enums
public enum NOTIFICATION_TYPE
{
	NONE,
    ROOM_REPAIR,
    ROOM_UPGRADE,
    ROOM_CONSTRUCTION,
    PROBE_GENERATED,
    PROBE_COUNT_FULL,
    SHIP_REPAIRED,
    SHIP_UPGRADE,
    SHIP_CONSTRUCTION,
    SYSTEM_PROBING_COMPLETED,
    OFFICER_TRAINING_COMPLETED,
    DAILY_BONUS,
    DAY_3,
    DAY_5,
    DAY_7,
    DAY_10,
};
#endregion
