// Stand-in for Android Native's GooglePlayConnectionResult: a connection attempt's code.
public class GooglePlayConnectionResult
{
    public GooglePlayConnectionResult(GP_ConnectionResultCode code)
    {
        this.code = code;
    }

    public GP_ConnectionResultCode code { get; private set; }

    public bool IsSuccess
    {
        get { return code == GP_ConnectionResultCode.SUCCESS; }
    }
}
