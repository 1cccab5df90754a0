internal enum Weather {
	/// <summary>
	/// Pinned to 0, so default(Weather) is NO_WEATHER; CLOUDY is 7.
	/// </summary>
	NO_WEATHER = 0,
	FOG,
	RAIN,
	SNOW,
	SUNNY,
	HOT,
	STORM,
	CLOUDY
}
