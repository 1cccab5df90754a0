/// <summary>
/// Shared gameplay state.
/// </summary>
public static class GameUtilities
{
    /// <summary>
    /// Audio/visual offset in seconds, set by the MusicSync calibration.
    /// </summary>
    public static float globalSyncOffset = 0;
}
