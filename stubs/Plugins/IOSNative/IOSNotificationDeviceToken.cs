// Stand-in for IOS Native's IOSNotificationDeviceToken: a push device token.
public class IOSNotificationDeviceToken
{
    public IOSNotificationDeviceToken(string tokenString)
    {
        this.tokenString = tokenString;
    }

    public string tokenString { get; private set; }
}
