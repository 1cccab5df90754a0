// Stand-in for Android Native's AN_LicenseManager (Google licence check): always answers RESULT_NOT_LICENSED.
using System;

public class AN_LicenseManager : SA_Singleton<AN_LicenseManager>
{
    public static event Action<AN_LicenseRequestResult> OnLicenseRequestResult = delegate { };

    /// <summary>Test hook: how many licence requests were made.</summary>
    public static int RequestCount;

    /// <summary>There is no licence service here: the copy is never licensed, whatever is set.</summary>
    public void StartLicenseRequest()
    {
        RequestCount++;
        OnLicenseRequestResult(AN_LicenseRequestResult.RESULT_NOT_LICENSED);
    }

    public static void TestReset()
    {
        RequestCount = 0;
        OnLicenseRequestResult = delegate { };
    }
}
