// Stand-in for Android Native's GooglePlayResult: success or failure of a Play Games request.
public class GooglePlayResult
{
    public GooglePlayResult(bool succeeded, string message)
    {
        IsSucceeded = succeeded;
        this.message = message;
    }

    public bool IsSucceeded { get; private set; }

    public bool IsFailed
    {
        get { return !IsSucceeded; }
    }

    public string message { get; private set; }
}
