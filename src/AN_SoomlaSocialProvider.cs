/*
 * Providers are numbered from 1, so a default 0 names none of them.
 */
using UnityEngine;



public enum AN_SoomlaSocialProvider {
	FACEBOOK = 1,
	TWITTER = 2,
	GOOGLE = 3,
	INSTAGRAM = 4
}
