// Stand-in for Google Play Games' PlayGamesClientConfiguration and its Builder (GooglePlayGames.BasicApi).
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        private PlayGamesClientConfiguration(Builder builder)
        {
            EnableSavedGames = builder.SavedGamesEnabled;
        }

        public bool EnableSavedGames { get; private set; }

        public class Builder
        {
            internal bool SavedGamesEnabled;

            public Builder EnableSavedGames()
            {
                SavedGamesEnabled = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(this);
            }
        }
    }
}
