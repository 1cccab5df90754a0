// Stand-in for Google Play Games' SavedGameRequestStatus enum (GooglePlayGames.BasicApi.SavedGame).
namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        AuthenticationError = -3,
        BadInputError = -4
    }
}
