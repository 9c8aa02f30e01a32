using System;
using System.Net;
using System.Threading;
using FrescoService.Legacy;
using LanguageExt;

namespace FrescoService.Network
{
    /// <summary>
    /// A datagram and the endpoint it came from or goes to.
    /// </summary>
    public class IpPacket : DataPacket
    {
        public IpPacket(IPEndPoint endpoint, byte[] data) : base(endpoint, data)
        {
        }

        public int Length => Data.Length;

        public override string ToString() => $"{Endpoint} {BitConverter.ToString(Data)}";
    }

    /// <summary>
    /// SuccessfullyDecrypted is false for an encrypted frame no known passphrase opened; the packet
    /// then holds the frame as received.
    /// </summary>
    public class IpPacketEventArgs : EventArgs
    {
        public IpPacketEventArgs(IpPacket packet, bool successfullyDecrypted)
        {
            Packet = packet;
            SuccessfullyDecrypted = successfullyDecrypted;
        }

        public IpPacket Packet { get; }
        public bool SuccessfullyDecrypted { get; }
    }

    /// <summary>
    /// A controller that answered discovery: as a connection, or, when its reply could not be
    /// decrypted, as the encrypted packet.
    /// </summary>
    public class DiscoveryEventArgs : EventArgs
    {
        public DiscoveryEventArgs(uint controllerAddress, IpPacket packet)
        {
            ControllerAddress = controllerAddress;
            PacketOrConnection = packet;
        }

        public DiscoveryEventArgs(uint controllerAddress, IpConnection connection)
        {
            ControllerAddress = controllerAddress;
            PacketOrConnection = connection;
        }

        public uint ControllerAddress { get; }
        public Either<IpPacket, IpConnection> PacketOrConnection { get; }

        public override string ToString() => $"{ControllerAddress:X8} {PacketOrConnection}";
    }

    public class DiscoveryCompleteEventArgs : EventArgs
    {
    }

    public class ApplicationEventArgs : EventArgs
    {
        public ApplicationEventArgs(ZenrotroPacket packet)
        {
            Packet = packet;
        }

        public ZenrotroPacket Packet { get; }
    }

    public abstract class TransportStatistics
    {
        protected long packetsTransmitted;
        protected long bytesTransmitted;

        public long PacketsTransmitted => Interlocked.Read(ref packetsTransmitted);
        public long BytesTransmitted => Interlocked.Read(ref bytesTransmitted);
    }

    public class IpTransportStatistics : TransportStatistics
    {
        public void Transmitted(ulong bytes)
        {
            Interlocked.Increment(ref packetsTransmitted);
            Interlocked.Add(ref bytesTransmitted, (long)bytes);
        }
    }
}
