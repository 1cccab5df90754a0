/*
 * Achievement state and type enums, numbered implicitly from 0 in declared order.
 */
using UnityEngine;


public enum GPAchievementState {
	STATE_UNLOCKED,
	STATE_REVEALED,
	STATE_HIDDEN
}

public enum  GPAchievementType {
	TYPE_STANDARD,
	TYPE_INCREMENTAL
}
