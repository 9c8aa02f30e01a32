/*
 * Models one update channel at the root of the local firmware tree, with lookups of its
 * product-family children by name or by product type, and a deep copy that CopyTree builds by
 * cloning each node and re-parenting copies of its children.
 */
using System;
using System.Linq;
using EldaLia.ProductXML.ViewModel;
using EldaLia.Utility;

namespace EldaLia.LocalFirmware.ViewModel
{
    /// <summary>
    /// Root of the local firmware tree: one update channel, whose children are its product families.
    /// </summary>
    public class ChannelViewModel : TreeViewItemViewModel
    {
        private string name;
        private ProductManifests productManifests;

        public ChannelViewModel(TreeViewItemViewModel parent) : base(parent, LazyLoadActive)
        {
            DataType = UpdateItemType.Channel;
        }

        public string Name
        {
            get => name;
            set { name = value; RaisePropertyChanged(nameof(Name)); }
        }

        public ProductManifests ProductManifests
        {
            get => productManifests;
            set { productManifests = value; RaisePropertyChanged(nameof(ProductManifests)); }
        }

        /// <summary>
        /// Matches ignoring case under the invariant culture, so "fr12" finds "FR12"; returns the
        /// first match, or null when no family has that name.
        /// </summary>
        public ProductFamilyViewModel GetProductFamily(string family) =>
            Children.OfType<ProductFamilyViewModel>().FirstOrDefault(f => string.Equals(f.Name, family, StringComparison.InvariantCultureIgnoreCase));

        /// <summary>
        /// Compares against each family's manifest and returns null when no family has that product
        /// type.
        /// </summary>
        public ProductFamilyViewModel GetProductFamily(Constants.ProductType productType) =>
            Children.OfType<ProductFamilyViewModel>().FirstOrDefault(f => f.ProductManifest.ProductType == productType);

        public override TreeViewItemViewModel DeepCopy() => CopyTree.Copy(this, MemberwiseClone());
    }

    internal static class CopyTree
    {
        /// <summary>
        /// Gives the member-wise clone of a node copies of its children, re-parented to it.
        /// </summary>
        public static T Copy<T>(T node, object clone) where T : TreeViewItemViewModel
        {
            // MemberwiseClone is shallow, so the clone still shares the original's Children
            // collection; replacing it before adding leaves the original tree unchanged.
            var copy = (T)clone;
            copy.Children = new System.Collections.ObjectModel.ObservableCollection<TreeViewItemViewModel>();
            foreach (var child in node.Children)
            {
                var c = child.DeepCopy();
                // Each copied child is pointed at the new parent, so walking up from a copy never
                // leads back into the original tree.
                c.Parent = copy;
                copy.Children.Add(c);
            }
            return copy;
        }
    }
}
