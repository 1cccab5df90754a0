// Stand-in for IOS Native's GameCenterManager: the signed-in Game Center player (none unless a test sets one).
public class GameCenterManager
{
    /// <summary>Null while nobody is signed in; a test may set it.</summary>
    public static GK_Player Player { get; set; }
}
