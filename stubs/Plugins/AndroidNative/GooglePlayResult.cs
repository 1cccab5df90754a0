// Stand-in for Android Native's GooglePlayResult: success or failure of a Play Games request.
public class GooglePlayResult
{
    public GooglePlayResult(bool succeeded, string message)
    {
    }
}
