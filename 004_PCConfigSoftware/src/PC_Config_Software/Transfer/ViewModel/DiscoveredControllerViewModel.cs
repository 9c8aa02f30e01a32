/*
 * Holds what discovery learns about one controller: its IP address, serial number, network and
 * controller ids, versions, name, room, and the network link and connection it answered on.
 * EthernetConnectionViewModel.DiscoverAsync makes one per answering controller, fills the address
 * fields from the connection, then its Identify step adds the versions, name and network id. Every
 * property is a plain get/set with no change notification, so a bound list shows values only as
 * they stood when it read them. HotelNumber and IPString are computed from the fields on every
 * read.
 */
using PC_Config_Software.Utility;
using Core;
using System.Net;
using FrescoService.Services;

namespace PC_Config_Software.Transfer.ViewModel
{
    public class DiscoveredControllerViewModel
    {
        #region Fields

        private string controllerName;
        private IPAddress ip;
        /// <summary>
        /// The controller's address as discovery reports it (connection.ControllerAddress);
        /// Identify passes it to each query it sends to the controller.
        /// </summary>
        private uint serialNumber;
        /// <summary>
        /// With controllerId, this makes up HotelNumber; discovery sets it from the controller's
        /// answer, truncated to a byte.
        /// </summary>
        private byte networkId;
        private byte controllerId;

        /// <summary>
        /// The adapter the controller answered on, later handed to a FrescoApplication to talk to
        /// the same controller again.
        /// </summary>
        private IpLink iplink;
        private string appVersion;
        private string bootVersion;
        private string protoVersion;
        private uint roomID;
        private string roomName;
        private string bluetoothAdapterIP;
        #endregion

        #region Constructors

        public DiscoveredControllerViewModel()
        {
            // Every new entry counts as importable until something clears the flag.
            IsImportable = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Kept as text, unlike IP, so no parsing or validation happens here.
        /// </summary>
        public string BluetooothAdapterIP
        {
            get
            {
                return bluetoothAdapterIP;
            }
            set
            {
                bluetoothAdapterIP = value;
            }
        }

        public string AppVersion
        {
            get
            {
                return appVersion;
            }
            set
            {
                appVersion = value;
            }
        }

        public string BootVersion
        {
            get
            {
                return bootVersion;
            }
            set
            {
                bootVersion = value;
            }
        }

        public uint RoomID
        {
            get
            {
                return roomID;
            }
            set
            {
                roomID = value;
            }
        }

        public string RoomName
        {
            get
            {
                return roomName;
            }
            set
            {
                roomName = value;
            }
        }

        public string ProtoVersion
        {
            get
            {
                return protoVersion;
            }
            set
            {
                protoVersion = value;
            }
        }

        /// <summary>The controller's application firmware version, which picks the transfer protocol.</summary>
        public System.Version FirmwareVersion { get; set; } = new System.Version(0, 0);

        /// <summary>The connection discovery found the controller on.</summary>
        public FrescoService.Network.IpConnection Connection { get; set; }

        public IpLink NetworkCardIPLink
        {
            get
            {
                return iplink;
            }
            set
            {
                iplink = value;
            }
        }

        public string ControllerName
        {
            get
            {
                return controllerName;
            }
            set
            {
                controllerName = value;
            }
        }

        public IPAddress IP
        {
            get
            {
                return ip;
            }
            set
            {
                ip = value;
            }
        }

        /// <summary>
        /// Calls ToString on the field directly, so reading this before IP is set throws
        /// NullReferenceException.
        /// </summary>
        public string IPString
        {
            get
            {
                return ip.ToString();
            }
        }

        public uint SerialNumber
        {
            get
            {
                return serialNumber;
            }
            set
            {
                serialNumber = value;
            }
        }

        public byte NetworkId
        {
            get
            {
                return networkId;
            }
            set
            {
                networkId = value;
            }
        }

        public byte ControllerId
        {
            get
            {
                return controllerId;
            }
            set
            {
                controllerId = value;
            }
        }

        /// <summary>
        /// Built fresh on each read from networkId and controllerId, so it follows any later change
        /// to either; nothing is cached.
        /// </summary>
        public HotelNumber HotelNumber
        {
            get
            {
                return new HotelNumber(networkId, controllerId);
            }
        }

        public bool IsImportable { get; set; }

        #endregion
    }
}
