/*
 * Connection states run from 0 (unconfigured) to 3 (connected); the default is STATE_UNCONFIGURED.
 */
using UnityEngine;


public enum GPConnectionState {
	
	STATE_UNCONFIGURED	=  0,
	STATE_DISCONNECTED  =  1,
	STATE_CONNECTING    =  2,
	STATE_CONNECTED     =  3
};
