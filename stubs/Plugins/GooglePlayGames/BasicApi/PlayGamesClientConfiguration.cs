// Stand-in for Google Play Games' PlayGamesClientConfiguration and its Builder (GooglePlayGames.BasicApi).
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        public class Builder
        {
            /// <summary>
            /// Sets nothing here, and Build returns an empty configuration, unlike the plugin's
            /// builder, which turns saved games on.
            /// </summary>
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
