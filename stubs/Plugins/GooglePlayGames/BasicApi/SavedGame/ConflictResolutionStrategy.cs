// Stand-in for Google Play Games' ConflictResolutionStrategy enum (GooglePlayGames.BasicApi.SavedGame).
namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy
    {
        UseOriginal = 1,
    }
}
