// Stand-in for Android Native's GoogleCloudMessageService (push): there is no push service, so registration fails.
using System;

public class GoogleCloudMessageService : SA_Singleton<GoogleCloudMessageService>
{
    public static event Action<GP_GCM_RegistrationResult> ActionCMDRegistrationResult = delegate { };

    public void Init()
    {
    }

    /// <summary>The plugin's own spelling. Answers at once: not registered, no device id.</summary>
    public void RgisterDevice()
    {
        ActionCMDRegistrationResult(new GP_GCM_RegistrationResult(false, null));
    }

    public static void TestReset()
    {
        ActionCMDRegistrationResult = delegate { };
    }
}
