/*
 * Picks a thumbnail or full-size capture; the default zero is Thumbnail.
 */
using UnityEngine;

public enum AN_CameraCaptureType {
	Thumbnail         = 0,
	FullSizePhoto     = 1
}
