// Stand-in for Google Play Games' DataSource enum (GooglePlayGames.BasicApi).
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }
}
