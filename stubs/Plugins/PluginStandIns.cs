// Test helper for all the plugin stand-ins in stubs/Plugins and the store stand-in: puts every one back to its start state.
public static class PluginStandIns
{
    /// <summary>Clears every recording, test hook and static event subscription of the plugin stand-ins.</summary>
    public static void ResetAll()
    {
        UnityEngine.Purchasing.StoreStandIn.Reset();
        GooglePlayGames.PlayGamesPlatform.TestReset();
        Facebook.Unity.FB.TestReset();
        Analytics_Flurry.Flurry.TestReset();
        AN_LicenseManager.TestReset();
        AndroidNativeUtility.TestReset();
        GoogleCloudMessageService.TestReset();
        GooglePlayConnection.TestReset();
        GooglePlayManager.TestReset();
        IOSNotificationController.TestReset();
        Everyplay.TestReset();
        MusicLibraryNative.TestReset();
        AndroidRateUsPopUp.Created.Clear();
        AN_PoupsProxy.OpenedRatePages.Clear();
        AndroidMessage.Shown.Clear();
        AN_SocialSharingProxy.FileIntents.Clear();
        IOSMessage.Shown.Clear();
        GameCenterManager.Player = null;
        UM_ShareUtility.Shares.Clear();
        I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
        I2.Loc.LocalizationManager.IsRight2Left = false;
    }
}
