// Stand-in for Android Native's GooglePlayManager: the connected player and achievement loading.
using System;

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public static event Action<GooglePlayResult> ActionAchievementsLoaded = delegate { };

    /// <summary>The connected player: none, as Connect never succeeds.</summary>
    public GooglePlayerTemplate player
    {
        get { return null; }
    }

    /// <summary>Answers at once: succeeds (with no achievements) only while connected.</summary>
    public void LoadAchievements()
    {
        bool connected = GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED;
        ActionAchievementsLoaded(new GooglePlayResult(connected, connected ? string.Empty : "not connected"));
    }

    public static void TestReset()
    {
        ActionAchievementsLoaded = delegate { };
    }
}
