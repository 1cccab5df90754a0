// Stand-in for Android Native's GP_ConnectionResultCode enum (Google Play services connection result codes).
public enum GP_ConnectionResultCode
{
    SUCCESS = 0,
    SIGN_IN_REQUIRED = 4,
    LICENSE_CHECK_FAILED = 11
}
