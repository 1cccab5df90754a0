/*
 * Collection and board time-span choices; GLOBAL is 0 and FRIENDS is 1 here.
 */
using UnityEngine;



public enum GPCollectionType {
	GLOBAL  =  0,
	FRIENDS = 1,
}


public enum GPBoardTimeSpan {
	TODAY = 0,
	WEEK = 1,
	ALL_TIME = 2
}
