// Stand-in for Android Native's AndroidActivityResult: the result of an Android activity.
public class AndroidActivityResult
{
}
