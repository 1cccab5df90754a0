// Stand-in for Google Play Games' ISavedGameMetadata (GooglePlayGames.BasicApi.SavedGame).
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public interface ISavedGameMetadata
    {
        string Filename { get; }
        string Description { get; }
        TimeSpan TotalTimePlayed { get; }
    }
}
