// Stand-in for Google Play Games' PlayGamesUserProfile (namespace GooglePlayGames): a player's profile.
namespace GooglePlayGames
{
    public class PlayGamesUserProfile
    {
        internal PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
        }
    }
}
