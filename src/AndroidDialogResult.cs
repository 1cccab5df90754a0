/// <summary>
/// YES is 0, so an unset dialog result reads as a positive answer.
/// </summary>
public enum  AndroidDialogResult {
	/// <summary>
	/// Positive answer.
	/// </summary>
	YES         = 0,
	/// <summary>
	/// Negative answer.
	/// </summary>
	NO          = 1,
	/// <summary>
	/// Rated.
	/// </summary>
	RATED       = 2,
	/// <summary>
	/// The Remined dialog result.
	/// </summary>
	REMIND      = 3,
	/// <summary>
	/// The declined dialog result.
	/// </summary>
	DECLINED    = 4,
	/// <summary>
	/// The closed dialog result.
	/// </summary>
	CLOSED      = 5
}
