// Stand-in for IOS Native's IOSNotificationDeviceToken: a push device token.
public class IOSNotificationDeviceToken
{
    public string tokenString { get; private set; }
}
