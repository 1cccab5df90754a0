// Stand-in for Android Native's AndroidActivityResult: an Android activity's request id and result code.
public class AndroidActivityResult
{
    public AndroidActivityResult(int requestId, AdroidActivityResultCodes resultCode)
    {
        this.requestId = requestId;
        this.resultCode = resultCode;
    }

    public int requestId { get; private set; }
    public AdroidActivityResultCodes resultCode { get; private set; }
}
