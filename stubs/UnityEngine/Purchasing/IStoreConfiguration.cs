// Stand-in for Unity IAP's store configurations: IStoreConfiguration and IGooglePlayConfiguration.
namespace UnityEngine.Purchasing
{
    public interface IStoreConfiguration
    {
    }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }
}
