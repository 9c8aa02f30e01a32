/*
 * Holds the detail values shown under one device row, whose device is its tree parent; each setter
 * stores its value and raises PropertyChanged even when the value is unchanged.
 */
using System.Net;
using EldaLia.LocalFirmware.ViewModel;
using EldaLia.Utility;

namespace EldaLia.UpdateDevice.ViewModel
{
    /// <summary>
    /// The detail row under a device: room, versions, address and uptime.
    /// </summary>
    public class DeviceInfoViewModel : TreeViewItemViewModel
    {
        private uint roomID;
        private string roomName;
        private string bootVersion;
        private string protoVersion;
        private IPAddress ip;
        private string version;
        private uint uptime;

        public DeviceInfoViewModel(DeviceViewModel device) : base(device, LazyLoadActive)
        {
        }

        public uint RoomID { get => roomID; set { roomID = value; RaisePropertyChanged(nameof(RoomID)); } }

        public string RoomName { get => roomName; set { roomName = value; RaisePropertyChanged(nameof(RoomName)); } }

        public string BootVersion { get => bootVersion; set { bootVersion = value; RaisePropertyChanged(nameof(BootVersion)); } }

        public string ProtoVersion { get => protoVersion; set { protoVersion = value; RaisePropertyChanged(nameof(ProtoVersion)); } }

        public IPAddress IP { get => ip; set { ip = value; RaisePropertyChanged(nameof(IP)); } }

        public string Version { get => version; set { version = value; RaisePropertyChanged(nameof(Version)); } }

        public uint Uptime { get => uptime; set { uptime = value; RaisePropertyChanged(nameof(Uptime)); } }

        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares the same IPAddress object with the
        /// original; the other fields are numbers or immutable strings.
        /// </summary>
        public override TreeViewItemViewModel DeepCopy() => CopyTree.Copy(this, MemberwiseClone());
    }
}
