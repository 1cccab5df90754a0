// Stand-in for Google Play Games' saved-game service: keeps each save's bytes in memory (PlayGamesPlatform.TestSavedGames).
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public sealed class StandInSavedGameMetadata : ISavedGameMetadata
    {
        internal StandInSavedGameMetadata(string filename, string description, TimeSpan played)
        {
            Filename = filename;
            Description = description;
            TotalTimePlayed = played;
        }

        public string Filename { get; private set; }
        public string Description { get; private set; }
        public TimeSpan TotalTimePlayed { get; private set; }
    }

    /// <summary>
    /// Answers Success while a player is signed in (PlayGamesPlatform.TestSignIn then Authenticate), and
    /// AuthenticationError otherwise. A save never written reads as an empty byte array.
    /// </summary>
    internal sealed class SavedGameClientStandIn : ISavedGameClient
    {
        /// <summary>
        /// Every callback here runs at once on the caller's thread, whereas the plugin calls back
        /// when the request completes; an opened save has an empty description and zero played
        /// time.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!PlayGamesPlatform.IsSignedIn)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            if (string.IsNullOrEmpty(filename))
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            callback(SavedGameRequestStatus.Success, new StandInSavedGameMetadata(filename, string.Empty, TimeSpan.Zero));
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!PlayGamesPlatform.IsSignedIn)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            if (metadata == null || updatedBinaryData == null)
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            // A commit replaces the whole stored save with a copy of the bytes.
            PlayGamesPlatform.TestSavedGames[metadata.Filename] = (byte[])updatedBinaryData.Clone();
            var committed = new StandInSavedGameMetadata(metadata.Filename,
                updateForMetadata.UpdatedDescription ?? metadata.Description,
                updateForMetadata.UpdatedPlayedTime ?? metadata.TotalTimePlayed);
            callback(SavedGameRequestStatus.Success, committed);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (!PlayGamesPlatform.IsSignedIn)
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            if (metadata == null)
            {
                completedCallback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            byte[] data;
            if (!PlayGamesPlatform.TestSavedGames.TryGetValue(metadata.Filename, out data))
            {
                data = new byte[0];
            }
            // Hands back a copy, so changing the array leaves TestSavedGames as it was.
            completedCallback(SavedGameRequestStatus.Success, (byte[])data.Clone());
        }
    }
}
