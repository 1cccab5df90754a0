// Stand-in for IOS Native's ISN_Result: success or failure of a native request.
public class ISN_Result
{
    public bool IsSucceeded { get; private set; }
}
