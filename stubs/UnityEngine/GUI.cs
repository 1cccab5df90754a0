// Stand-in for the Unity engine: immediate-mode GUI. Nothing is drawn and no control is ever clicked.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text) => false;
    }
}
