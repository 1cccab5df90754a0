// Stand-in for Android Native's GP_ConnectionResultCode enum (Google Play services connection result codes).
public enum GP_ConnectionResultCode
{
    SUCCESS = 0,
    SERVICE_MISSING = 1,
    SERVICE_VERSION_UPDATE_REQUIRED = 2,
    SERVICE_DISABLED = 3,
    SIGN_IN_REQUIRED = 4,
    INVALID_ACCOUNT = 5,
    RESOLUTION_REQUIRED = 6,
    NETWORK_ERROR = 7,
    INTERNAL_ERROR = 8,
    SERVICE_INVALID = 9,
    DEVELOPER_ERROR = 10,
    LICENSE_CHECK_FAILED = 11,
    CANCELED = 13,
    TIMEOUT = 14,
    INTERRUPTED = 15
}
