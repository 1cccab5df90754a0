// Stand-in for IOS Native's ISN_Result: success or failure of a native request.
public class ISN_Result
{
    public ISN_Result(bool succeeded)
    {
        IsSucceeded = succeeded;
    }

    public bool IsSucceeded { get; private set; }

    public bool IsFailed
    {
        get { return !IsSucceeded; }
    }
}
