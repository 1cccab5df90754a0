/// <summary>
/// Game enums with explicit values; here NO_VALUE holds 0 and stays distinct from NONE, which is 4.
/// </summary>
internal enum BorderType {
	NO_VALUE   = 0,
	LEFT       = 1,
	RIGHT      = 2,
	BOTH_SIDES = 3,
	NONE       = 4
}

/// <summary>
/// NO_DAY_TIME at 0 lets an unset DayTime differ from MORNING.
/// </summary>
internal enum DayTime {
	NO_DAY_TIME = 0,
	MORNING     = 1,
	NOON        = 2,
	AFTERNOON   = 3,
	TWILIGHT    = 4,
	NIGHT       = 5,
	SUNRISE     = 6,
	SUNSET      = 7
}

/// <summary>
/// Destroying by time is 0, and so is the default mode.
/// </summary>
public enum ElementDestroyMode {
	DestroyModeTime     = 0,
	DestroyModeDistance = 1
}

public enum EnumFont {
	MenuFont  = 0,
	KaitoFont = 1
}

/// <summary>
/// Event kinds numbered 0 to 23 in sequence, with NO_EVENT as the unset 0.
/// </summary>
internal enum EventType {
	NO_EVENT    = 0,
	END         = 1,
	STAR        = 2,
	DUST        = 3,
	OBSTACLE    = 4,
	SPEED       = 5,
	BORDER      = 6,
	NO_BORDER   = 7,
	CUSTOM      = 8,
	ANGLE       = 9,
	DAYTIME     = 10,
	WEATHER     = 11,
	SHAKE       = 12,
	TUTO        = 13,
	ELEMENT     = 14,
	KIT         = 15,
	PREKIT      = 16,
	BIG_ELEMENT = 17,
	ANIMATION   = 18,
	TILT        = 19,
	CURVE       = 20,
	FADE        = 21,
	TURN        = 22,
	PRESET      = 23
}
