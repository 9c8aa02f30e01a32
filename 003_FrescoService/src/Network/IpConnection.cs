using System.Net;
using System.Runtime.InteropServices;

namespace FrescoService.Network
{
    /// <summary>
    /// A controller found by discovery: where it answers and what it said about itself. Encrypted
    /// tells that it answered in encrypted frames, so requests to it are encrypted too.
    /// </summary>
    public class IpConnection
    {
        /// <summary>
        /// The payload of a discovery (WHO_IS) reply, marshalled as it stands. Packed size is
        /// 4 + 1 + 1 + 4 + 1 + 2 + 4 + 1 + 4 = 22 bytes; multi-byte fields are little-endian.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct FirmwareControllerInfo
        {
            public uint SerialId;
            public byte ControllerType;
            public byte ControllerId;
            public uint Location;
            public byte ProtocolVersion;
            public ushort MaxPacketSize;
            public uint NetworkAddress;
            public byte Flags;
            /// <summary>
            /// Seconds since the controller started.
            /// </summary>
            public uint Uptime;
        }

        /// <summary>
        /// From a legacy I_AM reply: the area and room make the location word (area in the top
        /// byte).
        /// </summary>
        public IpConnection(IPEndPoint endpoint, uint serial, byte controllerId, byte controllerType, byte area, uint room, bool encrypted)
            : this(endpoint, new FirmwareControllerInfo
            {
                SerialId = serial,
                ControllerId = controllerId,
                ControllerType = controllerType,
                Location = ((uint)area << 24) | (room & 0x00FFFFFF),
            }, encrypted)
        {
            IsLegacy = true;
        }

        public IpConnection(IPEndPoint endpoint, FirmwareControllerInfo info, bool encrypted)
        {
            Endpoint = endpoint;
            Info = info;
            Encrypted = encrypted;
        }

        public IPEndPoint Endpoint { get; }
        public FirmwareControllerInfo Info { get; }
        public bool Encrypted { get; }

        /// <summary>
        /// Found by the legacy WHO_IS rather than the newer DISCOVER.
        /// </summary>
        public bool IsLegacy { get; }

        public uint ControllerAddress => Info.SerialId;
        public byte ControllerType => Info.ControllerType;
        public byte ControllerId => Info.ControllerId;
        public uint Uptime => Info.Uptime;

        public override string ToString() => $"{ControllerAddress:X8} type {ControllerType} id {ControllerId} at {Endpoint}{(Encrypted ? " (encrypted)" : "")}";
    }
}
