// Stand-in for IOS Native's IOSNotificationController: token event (never raised: no push service) and badge number (not shown).
using System;

public class IOSNotificationController : ISN_Singleton<IOSNotificationController>
{
    public static event Action<IOSNotificationDeviceToken> OnDeviceTokenReceived = delegate { };

    public void ApplicationIconBadgeNumber(int badges)
    {
    }

    public static void TestReset()
    {
        OnDeviceTokenReceived = delegate { };
    }
}
