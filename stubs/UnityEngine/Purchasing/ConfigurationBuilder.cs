// Stand-in for Unity IAP's ConfigurationBuilder: collects the products and the store configuration.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        private readonly StoreStandIn.Configuration configuration = new StoreStandIn.Configuration();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// The modules passed in are ignored in this stub, unlike Unity IAP, where they supply the
        /// store and its configurations.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public IReadOnlyList<ProductDefinition> products
        {
            get { return definitions; }
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            if (configuration is T)
            {
                return (T)(object)configuration;
            }
            throw new NotSupportedException("The store stand-in has no configuration " + typeof(T).Name);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The Google Play id is the one the stand-in store sells under (the game's users run Android).
            string storeId = null;
            if (storeIDs != null)
            {
                storeId = storeIDs.ForStore(GooglePlay.Name) ?? storeIDs.ForStore(AppleAppStore.Name);
            }
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, storeId ?? id, type));
            return this;
        }
    }
}
