/// <summary>
/// Image encoding choice, with JPG as 0 and PNG as 1.
/// </summary>
public enum AndroidCameraImageFormat {
	JPG = 0,
	PNG = 1
}
