// Stand-in for Android Native's GooglePlayConnection: Connect fails (sign-in required) unless a test signs in.
using System;

/// <summary>
/// Test hooks: <c>GooglePlayConnection.TestSignIn(playerId, name)</c> makes later Connect calls succeed as that
/// player; <c>TestFailureCode</c> is the code a failed Connect reports; <c>TestReset()</c> clears all.
/// </summary>
public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };
    public static event Action<GPConnectionState> ActionConnectionStateChanged = delegate { };

    private static GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;

    public static GooglePlayerTemplate TestPlayer;
    public static GP_ConnectionResultCode TestFailureCode = GP_ConnectionResultCode.SIGN_IN_REQUIRED;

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
        SetState(GPConnectionState.STATE_CONNECTING);
        if (TestPlayer != null)
        {
            SetState(GPConnectionState.STATE_CONNECTED);
            ActionConnectionResultReceived(new GooglePlayConnectionResult(GP_ConnectionResultCode.SUCCESS));
        }
        else
        {
            SetState(GPConnectionState.STATE_DISCONNECTED);
            ActionConnectionResultReceived(new GooglePlayConnectionResult(TestFailureCode));
        }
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

    public static void TestSignIn(string playerId, string name)
    {
        TestPlayer = new GooglePlayerTemplate(playerId, name);
    }

    public static void TestReset()
    {
        state = GPConnectionState.STATE_DISCONNECTED;
        TestPlayer = null;
        TestFailureCode = GP_ConnectionResultCode.SIGN_IN_REQUIRED;
        ActionConnectionResultReceived = delegate { };
        ActionConnectionStateChanged = delegate { };
    }
}
