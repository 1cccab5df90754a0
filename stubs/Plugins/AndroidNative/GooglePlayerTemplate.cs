// Stand-in for Android Native's GooglePlayerTemplate: the connected Google Play player.
public class GooglePlayerTemplate
{
    public string playerId { get; private set; }
    public string name { get; private set; }
}
