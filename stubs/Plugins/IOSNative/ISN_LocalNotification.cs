// Stand-in for IOS Native's ISN_LocalNotification: Schedule records the notification.
using System;
using System.Collections.Generic;

public class ISN_LocalNotification
{
    /// <summary>Test hook: every notification scheduled, in order.</summary>
    public static readonly List<ISN_LocalNotification> Scheduled = new List<ISN_LocalNotification>();

    public ISN_LocalNotification(DateTime time, string message, bool useSound = true)
    {
        Date = time;
        Message = message;
        UseSound = useSound;
    }

    public DateTime Date { get; private set; }
    public string Message { get; private set; }
    public bool UseSound { get; private set; }
    public int Badges { get; private set; }

    public void SetBadgesNumber(int badges)
    {
        Badges = badges;
    }

    public void Schedule()
    {
        Scheduled.Add(this);
    }
}
