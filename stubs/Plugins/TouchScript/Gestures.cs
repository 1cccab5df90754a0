// Stand-in for the TouchScript plugin's TouchScript.Gestures namespace (only imported by the game).
namespace TouchScript.Gestures
{
}
