// Stand-in for Google Play Games' PlayGamesUserProfile (namespace GooglePlayGames): a player's name, id and avatar.
namespace GooglePlayGames
{
    public class PlayGamesUserProfile
    {
        internal PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
            userName = displayName;
            id = playerId;
            AvatarURL = avatarUrl;
        }

        public string userName { get; private set; }
        public string id { get; private set; }
        public string AvatarURL { get; private set; }
    }
}
