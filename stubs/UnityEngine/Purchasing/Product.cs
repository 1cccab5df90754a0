// Stand-in for Unity IAP's Product with its ProductDefinition, ProductMetadata and ProductCollection.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        /// <summary>
        /// The type argument is dropped in this stub, unlike Unity IAP, whose ProductDefinition
        /// keeps it in its type property.
        /// </summary>
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }

        public string localizedPriceString { get; private set; }
    }

    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public bool hasReceipt { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> products;

        public ProductCollection(IEnumerable<Product> products)
        {
            this.products = new List<Product>(products);
        }

        /// <summary>The product with this id (or store-specific id), or null.</summary>
        public Product WithID(string id)
        {
            Product found = products.Find(p => p.definition.id == id);
            return found ?? products.Find(p => p.definition.storeSpecificId == id);
        }
    }
}
