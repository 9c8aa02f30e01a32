using System.Linq;
using EldaLia.LocalFirmware.ViewModel;
using EldaLia.Utility;
using static EldaLia.Utility.Constants;

namespace EldaLia.UpdateDevice.ViewModel
{
    /// <summary>
    /// Groups the discovered devices of one product type; its update channel applies to all of them.
    /// </summary>
    public class DeviceTypeViewModel : TreeViewItemViewModel
    {
        private string updateChannel = DefaultUpdateChannel;

        public DeviceTypeViewModel(TreeViewItemViewModel parent, ProductType productType, LocalFirmwareViewModel localFirmwareViewModel) : base(parent, LazyLoadActive)
        {
            ProductType = productType;
            LocalFirmwareViewModel = localFirmwareViewModel;
            IsExpanded = true;
        }

        public ProductType ProductType { get; }

        public LocalFirmwareViewModel LocalFirmwareViewModel { get; }

        public string Name => Core.EnumUtils.GetDescription(ProductType);

        /// <summary>
        /// Empty when the devices use different channels. Setting a channel sets it on every device and library below.
        /// </summary>
        public string UpdateChannel
        {
            get => updateChannel;
            set
            {
                updateChannel = value;
                RaisePropertyChanged(nameof(UpdateChannel));
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                foreach (var device in Children.OfType<DeviceViewModel>())
                {
                    device.UpdateChannel = value;
                    foreach (var library in device.Children.OfType<LibraryUpdateViewModel>())
                    {
                        library.UpdateChannel = value;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses each device's default version again, after first going back to the default channel if asked.
        /// </summary>
        public void ResetUpdateAndVersionFlags(bool resetChannel)
        {
            if (resetChannel)
            {
                UpdateChannel = DefaultUpdateChannel;
            }
            foreach (var device in Children.OfType<DeviceViewModel>())
            {
                device.SetDefaultUpdateVersion();
            }
        }

        public override TreeViewItemViewModel DeepCopy() => CopyTree.Copy(this, MemberwiseClone());
    }
}
