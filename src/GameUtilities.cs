/// <summary>
/// Shared gameplay state.
/// </summary>
public static class GameUtilities
{
    /// <summary>
    /// Audio/visual offset in seconds, set by the MusicSync calibration.
    /// </summary>
    public static float globalSyncOffset = 0;

    // Shape of the centre road: its ten slopes, the heights built from them, and the component that bends it.
    public static float[] trackShapeDerivative = new float[10];
    public static float[] trackShapeValues = new float[11];
    public static PlaneTransform planeTransform;

    /// <summary>
    /// Eleven heights to the ten slopes between them.
    /// </summary>
    public static float[] HeightToDerivative(float[] heights)
    {
        float[] d = new float[heights.Length - 1];
        for (int i = 0; i < d.Length; i++)
            d[i] = heights[i + 1] - heights[i];
        return d;
    }
}
