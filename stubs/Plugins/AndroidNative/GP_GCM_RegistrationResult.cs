// Stand-in for Android Native's GP_GCM_RegistrationResult: the outcome of a push registration.
public class GP_GCM_RegistrationResult
{
    public GP_GCM_RegistrationResult(bool succeeded, string registrationDeviceId)
    {
        IsSucceeded = succeeded;
        RegistrationDeviceId = registrationDeviceId;
    }

    public bool IsSucceeded { get; private set; }

    public string RegistrationDeviceId { get; private set; }
}
