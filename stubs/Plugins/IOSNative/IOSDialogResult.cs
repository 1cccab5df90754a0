// Stand-in for IOS Native's IOSDialogResult enum (answers of the rate dialog).
public enum IOSDialogResult
{
    RATED,
    REMIND,
    DECLINED
}
