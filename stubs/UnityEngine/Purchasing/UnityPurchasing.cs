// Stand-in for Unity IAP's UnityPurchasing.Initialize: answers the listener at once through the stand-in store.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreStandIn.Initialize(listener, builder);
        }
    }
}
