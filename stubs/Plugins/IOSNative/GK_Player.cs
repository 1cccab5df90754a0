// Stand-in for IOS Native's GK_Player: a Game Center player's id and alias.
public class GK_Player
{
    public string Id { get; private set; }
    public string Alias { get; private set; }
}
