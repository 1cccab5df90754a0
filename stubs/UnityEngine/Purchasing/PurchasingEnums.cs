// Stand-in for Unity IAP's enums (UnityEngine.Purchasing): product types, purchase results and failure reasons.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable = 1
    }

    public enum PurchaseFailureReason
    {
        UserCancelled = 4
    }
}
