using System;
using System.Linq;
using Core.Security;
using LanguageExt;
using static LanguageExt.Prelude;

namespace FrescoService.Network
{
    /// <summary>
    /// One frame, held in its plain form. The controllers' own frame layouts are not in the code;
    /// these were chosen here (after the older FsPacket) and this class is both encoder and decoder.
    /// Multi-byte fields are little-endian, as PacketBuilder writes them.
    /// <para>Legacy (0xF3): [type][txn][P1 u16][dest u32][cmd][src u32][payload], payload at 13;
    /// PacketBuilder data from FsProtocol is [cmd][src][payload].</para>
    /// <para>New (0xF4): [type][txn][P1 u16][dest u32][src u32][cmd, RESPONSE_MASK set on replies]
    /// [reply flags][status on replies, msg id on requests][payload], payload at 15; PacketBuilder
    /// data from ZenrotroProtocol is [cmd][flags][msg id][payload].</para>
    /// <para>Encrypted (0xF6 legacy, 0xF7 new) on the wire: [type][sender u32][nonce 12]
    /// [ChaCha20-Poly1305 of the plain frame from byte 1, with its 16-byte tag]; the first 5 bytes
    /// are authenticated. Decrypted, the frame is the plain layout with the encrypted type byte.</para>
    /// </summary>
    public class ZenrotroPacket
    {
        public const byte RESPONSE_MASK = 0x80;
        public const int LEGACY_HEADER_LENGTH = 13;
        public const int HEADER_LENGTH = 15;
        private const int EncryptedHeaderLength = 5;

        public ZenrotroPacket(byte[] raw)
        {
            Data = raw ?? throw new ArgumentNullException(nameof(raw));
        }

        /// <summary>
        /// A legacy frame; payload is FsProtocol's [cmd][src][data].
        /// </summary>
        public ZenrotroPacket(uint transactionId, uint destination, byte[] payload, byte frameType)
        {
            var pb = new PacketBuilder();
            pb.EncodeByte(frameType);
            pb.EncodeByte((byte)transactionId);
            pb.EncodeUShort(FsProtocol.P1Encode((ushort)payload.Length, 4));
            pb.EncodeUInt(destination);
            pb.EncodeByteArray(payload);
            Data = pb.Data();
        }

        /// <summary>
        /// A new-style frame; data is ZenrotroProtocol's [cmd][flags][msg id][payload].
        /// </summary>
        public ZenrotroPacket(uint destination, uint source, PacketBuilder data, byte frameType)
        {
            var payload = data.Data();
            var pb = new PacketBuilder();
            pb.EncodeByte(frameType);
            pb.EncodeByte(0);
            pb.EncodeUShort(FsProtocol.P1Encode((ushort)payload.Length, 8));
            pb.EncodeUInt(destination);
            pb.EncodeUInt(source);
            pb.EncodeByteArray(payload);
            Data = pb.Data();
        }

        /// <summary>
        /// The whole plain frame.
        /// </summary>
        public byte[] Data { get; }

        public int Length => Data.Length;

        public byte FrameType => Data[0];

        public bool IsLegacy => IsLegacyType(FrameType);

        public bool IsEncrypted => IsEncryptedType(FrameType);

        /// <summary>
        /// Set by the session on each request; a reply carries the request's.
        /// </summary>
        public byte TransactionId
        {
            get => Data[1];
            set => Data[1] = value;
        }

        public uint Destination => Data.DecodeUInt(4);

        public uint Source => IsLegacy ? Data.DecodeUInt(9) : Data.DecodeUInt(8);

        /// <summary>
        /// The command, without the response bit.
        /// </summary>
        public byte Command => IsLegacy ? Data[8] : (byte)(Data[12] & ~RESPONSE_MASK);

        public bool IsResponse => !IsLegacy && (Data[12] & RESPONSE_MASK) != 0;

        /// <summary>
        /// A reply's ZenrotroStatus; legacy frames carry none and give 0.
        /// </summary>
        public byte Status => IsLegacy ? (byte)0 : Data[14];

        public byte[] Payload
        {
            get
            {
                var start = IsLegacy ? LEGACY_HEADER_LENGTH : HEADER_LENGTH;
                return Data.Skip(start).ToArray();
            }
        }

        public static bool IsLegacyType(byte frameType) =>
            frameType == (byte)FrescoFrameType.ZENROTRO_FRAME_LEGACY_ANY || frameType == (byte)FrescoFrameType.ZENROTRO_FRAME_LEGACY;

        public static bool IsEncryptedType(byte frameType) =>
            frameType == (byte)FrescoFrameType.ZENROTRO_FRAME_LEGACY || frameType == (byte)FrescoFrameType.ZENROTRO_FRAME;

        /// <summary>
        /// The frame as sent: encrypted under the key for an encrypted frame type, else as it
        /// stands.
        /// </summary>
        public byte[] ToWire(SecureHash key)
        {
            if (!IsEncrypted)
            {
                return Data;
            }

            var source = Source;
            var header = new[] { FrameType, (byte)source, (byte)(source >> 8), (byte)(source >> 16), (byte)(source >> 24) };
            return header.Concat(key.Encrypt(Data.Skip(1).ToArray(), header)).ToArray();
        }

        /// <summary>
        /// Opens an encrypted frame as received; None when it is not one or the key does not open
        /// it.
        /// </summary>
        public static Option<ZenrotroPacket> CreateDecryptedPacket(byte[] raw, SecureHash hash)
        {
            if (raw == null || raw.Length <= EncryptedHeaderLength || !IsEncryptedType(raw[0]))
            {
                return None;
            }

            var header = raw.Take(EncryptedHeaderLength).ToArray();
            return hash.Decrypt(raw.Skip(EncryptedHeaderLength).ToArray(), header)
                .Map(plain => new ZenrotroPacket(new[] { raw[0] }.Concat(plain).ToArray()));
        }

        public override string ToString() =>
            $"Frame:{FrameType:X2} Txn:{TransactionId} Dst:{Destination:X8} Src:{Source:X8} Cmd:{Command:X2}{(IsResponse ? " response" : "")} Payload:{BitConverter.ToString(Payload)}";
    }
}
