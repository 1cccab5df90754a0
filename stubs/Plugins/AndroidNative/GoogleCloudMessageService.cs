// Stand-in for Android Native's GoogleCloudMessageService (push): there is no push service, so registration fails.
using System;

public class GoogleCloudMessageService : SA_Singleton<GoogleCloudMessageService>
{
    public static event Action<GP_GCM_RegistrationResult> ActionCMDRegistrationResult = delegate { };

    /// <summary>Test hooks: calls made.</summary>
    public static int InitCount;
    public static int RegisterCount;

    public void Init()
    {
        InitCount++;
    }

    /// <summary>The plugin's own spelling. Answers at once: not registered, no device id.</summary>
    public void RgisterDevice()
    {
        RegisterCount++;
        ActionCMDRegistrationResult(new GP_GCM_RegistrationResult(false, null));
    }

    public static void TestReset()
    {
        InitCount = 0;
        RegisterCount = 0;
        ActionCMDRegistrationResult = delegate { };
    }
}
