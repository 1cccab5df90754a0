/// <summary>
/// Counts of a sequence, from SequenceParser.GetInfo: normal and hard-only obstacles and power-ups, dust and stars.
/// </summary>
public class SequenceInfo
{
    public int powerUp, obstacleBack, obstacleSide, obstacleFront;
    public int powerUpHard, obstacleBackHard, obstacleSideHard, obstacleFrontHard;
    public int totalDust, totalStar, totalStarHold;
}
