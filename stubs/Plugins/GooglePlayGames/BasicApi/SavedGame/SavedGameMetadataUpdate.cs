// Stand-in for Google Play Games' SavedGameMetadataUpdate and its Builder (GooglePlayGames.BasicApi.SavedGame).
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public struct SavedGameMetadataUpdate
    {
        private SavedGameMetadataUpdate(Builder builder)
        {
            UpdatedDescription = builder.description;
            UpdatedPlayedTime = builder.playedTime;
        }

        public string UpdatedDescription { get; private set; }
        public TimeSpan? UpdatedPlayedTime { get; private set; }

        public struct Builder
        {
            internal string description;
            internal TimeSpan? playedTime;

            public Builder WithUpdatedDescription(string description)
            {
                this.description = description;
                return this;
            }

            /// <summary>
            /// The image is dropped here, whereas the plugin's builder keeps it for the commit.
            /// </summary>
            public Builder WithUpdatedPngCoverImage(byte[] newPngCoverImage)
            {
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                playedTime = newPlayedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate(this);
            }
        }
    }
}
