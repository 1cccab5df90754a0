// Stand-in for Android Native's AndroidApp: holds the activity-result callback the game sets.
using System;

public class AndroidApp : SA_Singleton<AndroidApp>
{
    public Action<AndroidActivityResult> OnActivityResult = delegate { };
}
