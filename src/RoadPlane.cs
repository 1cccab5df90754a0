/// <summary>
/// The center of a road and its two sides; Center is the default value.
/// </summary>
public enum RoadPlane
{
    Center, Left, Right
}
