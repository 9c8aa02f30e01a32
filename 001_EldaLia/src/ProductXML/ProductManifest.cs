/*
 * An immutable record of one product entry: its name, description, file extension and ProductType.
 * The constructor fixes all of them and get-only properties expose them.
 */
using static EldaLia.Utility.Constants;

namespace EldaLia.ProductXML
{
    public class ProductManifest
    {
        public ProductManifest(string name, string description, string extension, ProductType productType)
        {
            Name = name;
            Description = description;
            Extension = extension;
            ProductType = productType;
        }

        public string Name { get; }

        public string Description { get; }

        public string Extension { get; }

        public ProductType ProductType { get; }
    }
}
