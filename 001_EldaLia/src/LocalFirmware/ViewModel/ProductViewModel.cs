using System;
using System.IO;
using EldaLia.Utility;

namespace EldaLia.LocalFirmware.ViewModel
{
    /// <summary>
    /// One revision of a product family: a file in the local archive, or one the update service offers.
    /// </summary>
    public class ProductViewModel : TreeViewItemViewModel
    {
        private string name;
        private string changes;
        private bool existsOnDisk;
        private bool downloading;

        public ProductViewModel(TreeViewItemViewModel parent, string revision) : base(parent, LazyLoadActive)
        {
            DataType = UpdateItemType.Product;
            Revision = revision;
            NumericVersion = Version.TryParse(revision, out var v) ? v : Constants.ZeroVersion;
        }

        public string Revision { get; }

        public Version NumericVersion { get; }

        /// <summary>
        /// The archive file name, e.g. FR12V200.31.zip.
        /// </summary>
        public string Name
        {
            get => name;
            set { name = value; RaisePropertyChanged(nameof(Name)); RaisePropertyChanged(nameof(DisplayName)); }
        }

        /// <summary>
        /// The firmware name as a device and INFO.TXT report it: family, channel letter and version (FR12V200.31).
        /// </summary>
        public string DisplayName => Path.GetFileNameWithoutExtension(Name ?? string.Empty);

        public string ProductFamily => (Parent as ProductFamilyViewModel)?.Name;

        public string ChannelName => (Parent?.Parent as ChannelViewModel)?.Name;

        public string Changes
        {
            get => changes;
            set { changes = value; RaisePropertyChanged(nameof(Changes)); }
        }

        public bool ExistsOnDisk
        {
            get => existsOnDisk;
            set { existsOnDisk = value; RaisePropertyChanged(nameof(ExistsOnDisk)); }
        }

        public bool Downloading
        {
            get => downloading;
            set { downloading = value; RaisePropertyChanged(nameof(Downloading)); }
        }

        public override TreeViewItemViewModel DeepCopy() => CopyTree.Copy(this, MemberwiseClone());
    }
}
