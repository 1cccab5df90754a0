///  Result code returned by onActivityResult().
public enum AdroidActivityResultCodes {
	/// <summary>
	/// RESULT_OK is -1, not 0. Zero means the activity was cancelled.
	/// </summary>
	RESULT_OK =  -1,
	RESULT_CANCELED = 0,
	RESULT_FIRST_USER = 1
}
