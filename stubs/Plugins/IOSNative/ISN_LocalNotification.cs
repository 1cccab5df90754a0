// Stand-in for IOS Native's ISN_LocalNotification: nothing is scheduled headless.
using System;

public class ISN_LocalNotification
{
    public ISN_LocalNotification(DateTime time, string message, bool useSound = true)
    {
    }

    public void SetBadgesNumber(int badges)
    {
    }

    public void Schedule()
    {
    }
}
