using System.Collections.Generic;
using System.Linq;
using EldaLia.ProductXML;
using EldaLia.Utility;

namespace EldaLia.LocalFirmware.ViewModel
{
    /// <summary>
    /// A product family of a channel (an entry of products.xml); its children are the family's revisions.
    /// </summary>
    public class ProductFamilyViewModel : TreeViewItemViewModel
    {
        public ProductFamilyViewModel(TreeViewItemViewModel parent, ProductManifest productManifest) : base(parent, LazyLoadActive)
        {
            DataType = UpdateItemType.ProductFamily;
            ProductManifest = productManifest;
        }

        public ProductManifest ProductManifest { get; }

        public string Name => ProductManifest.Name;

        public string Description => ProductManifest.Description;

        /// <summary>
        /// The family's revisions, newest first.
        /// </summary>
        public IEnumerable<ProductViewModel> ChildView => Children.OfType<ProductViewModel>().OrderByDescending(p => p.NumericVersion).ToList();

        public override TreeViewItemViewModel DeepCopy() => CopyTree.Copy(this, MemberwiseClone());
    }
}
