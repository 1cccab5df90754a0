// Stand-in for Android Native's GooglePlayConnection: Connect fails (sign-in required).
using System;

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };
    public static event Action<GPConnectionState> ActionConnectionStateChanged = delegate { };

    private static GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;

    public static GPConnectionState State
    {
        get { return state; }
    }

    public bool IsConnected
    {
        get { return state == GPConnectionState.STATE_CONNECTED; }
    }

    public void Connect()
    {
        if (IsConnected)
        {
            return;
        }
        // Unlike the plugin, which connects through Google Play services and reports later, this
        // stub goes straight back to disconnected and reports SIGN_IN_REQUIRED at once.
        SetState(GPConnectionState.STATE_CONNECTING);
        SetState(GPConnectionState.STATE_DISCONNECTED);
        ActionConnectionResultReceived(new GooglePlayConnectionResult(GP_ConnectionResultCode.SIGN_IN_REQUIRED));
    }

    public void Disconnect()
    {
        SetState(GPConnectionState.STATE_DISCONNECTED);
    }

    private static void SetState(GPConnectionState newState)
    {
        state = newState;
        ActionConnectionStateChanged(newState);
    }

    public static void TestReset()
    {
        state = GPConnectionState.STATE_DISCONNECTED;
        ActionConnectionResultReceived = delegate { };
        ActionConnectionStateChanged = delegate { };
    }
}
