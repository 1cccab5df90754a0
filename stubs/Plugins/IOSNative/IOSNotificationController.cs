// Stand-in for IOS Native's IOSNotificationController: token event (never raised: no push service) and badge number.
using System;

public class IOSNotificationController : ISN_Singleton<IOSNotificationController>
{
    public static event Action<IOSNotificationDeviceToken> OnDeviceTokenReceived = delegate { };

    /// <summary>Test hook: the last badge number set.</summary>
    public static int BadgeNumber;

    public void ApplicationIconBadgeNumber(int badges)
    {
        BadgeNumber = badges;
    }

    public static void TestReset()
    {
        BadgeNumber = 0;
        OnDeviceTokenReceived = delegate { };
        ISN_LocalNotification.Scheduled.Clear();
    }
}
