// Stand-in for Google Play Games' SavedGameMetadataUpdate and its Builder (GooglePlayGames.BasicApi.SavedGame).
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public struct SavedGameMetadataUpdate
    {
        private SavedGameMetadataUpdate(Builder builder)
        {
            UpdatedDescription = builder.description;
            UpdatedPngCoverImage = builder.coverImage;
            UpdatedPlayedTime = builder.playedTime;
        }

        public string UpdatedDescription { get; private set; }
        public byte[] UpdatedPngCoverImage { get; private set; }
        public TimeSpan? UpdatedPlayedTime { get; private set; }

        public bool IsDescriptionUpdated
        {
            get { return UpdatedDescription != null; }
        }

        public bool IsCoverImageUpdated
        {
            get { return UpdatedPngCoverImage != null; }
        }

        public bool IsPlayedTimeUpdated
        {
            get { return UpdatedPlayedTime.HasValue; }
        }

        public struct Builder
        {
            internal string description;
            internal byte[] coverImage;
            internal TimeSpan? playedTime;

            public Builder WithUpdatedDescription(string description)
            {
                this.description = description;
                return this;
            }

            public Builder WithUpdatedPngCoverImage(byte[] newPngCoverImage)
            {
                coverImage = newPngCoverImage;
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
