// Stand-in for Google Play Games' PlayGamesLocalUser (namespace GooglePlayGames): Social.localUser once the platform is active.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        internal PlayGamesLocalUser()
        {
        }

        /// <summary>Succeeds only for an account armed by PlayGamesPlatform.TestSignIn; answers at once.</summary>
        public void Authenticate(Action<bool> callback)
        {
            bool ok = PlayGamesPlatform.TryAuthenticate();
            if (callback != null)
            {
                callback(ok);
            }
        }

        public bool authenticated
        {
            get { return PlayGamesPlatform.IsSignedIn; }
        }

        public string id
        {
            get { return authenticated ? PlayGamesPlatform.AccountId : string.Empty; }
        }

        public string userName
        {
            get { return authenticated ? PlayGamesPlatform.AccountName : string.Empty; }
        }
    }
}
