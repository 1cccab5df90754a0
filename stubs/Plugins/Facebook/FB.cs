// Stand-in for the Facebook SDK's FB class (Facebook.Unity): Init calls back at once, ActivateApp is recorded.
namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Test hook: how many times ActivateApp was called.</summary>
        public static int ActivateAppCount;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            ActivateAppCount++;
        }

        public static void TestReset()
        {
            IsInitialized = false;
            ActivateAppCount = 0;
        }
    }
}
