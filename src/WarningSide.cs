/// <summary>
/// Values follow declaration order: Back 0, Left 1, Right 2, Front 3.
/// </summary>
public enum WarningSide { Back, Left, Right, Front }
