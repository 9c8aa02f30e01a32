/*
 * Builds and reads ZENROTRO packets through PacketBuilder. Each builder starts a new PacketBuilder
 * with a three-byte header (command mode, default reply flags, then zero or the caller's msgId),
 * appends its fields in a fixed order and returns the builder to the caller. File commands share
 * the ZENROTRO_FILE mode and put an operation code in a fourth byte, before the file id and index.
 * The decoders work the other way, reading property fields back or mapping raw bytes onto a
 * controller info structure.
 */
namespace FrescoService.Network
{
    using System;
    using System.Runtime.InteropServices;
    using NLog;

    /// <summary>
    /// Defines the protocol structures and methods to decode and encode the ZENROTRO binary transport.
    /// </summary>
    public static class ZenrotroProtocol
    {
        /// <summary>
        /// The broadcast address.
        /// </summary>
        public const uint ZENROTRO_BROADCAST_ADDRESS = 0xffffffff;

        /// <summary>
        /// The minimum packet length.
        /// </summary>
        public const int MIN_PACKET_LENGTH = 5;

        /// <summary>
        /// The maximum packet length.
        /// </summary>
        public const int MAX_PACKET_LENGTH = 255;

        /// <summary>
        /// The unencrypted unicast zenrotro frame.
        /// </summary>
        public const byte ZENROTRO_FRAME = 0xf4;

        /// <summary>
        /// The encrypted unicast zenrotro frame.
        /// </summary>
        public const byte ENCRYPTED_ZENROTRO_FRAME = 0xf7;

        public const int MAX_RETRIES = 3;

        public const int DISCOVERY_TIMEOUT = 1000;

        public const int MAX_DISCOVERY_ATTEMPTS = 3;

        public const int TIMEOUT = 1000;

        /// <summary>
        /// These are static readonly rather than const because they are computed at run time: 5
        /// minutes gives 300000 and 30 seconds gives 30000 milliseconds. That is why neither can be
        /// used where C# needs a constant, such as a case label.
        /// </summary>
        public static readonly int FILE_INFO_TIMEOUT = (int)TimeSpan.FromMinutes(5).TotalMilliseconds;

        public static readonly int FILE_EXECUTE_TIMEOUT = (int)TimeSpan.FromSeconds(30).TotalMilliseconds;

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// After the header comes the 32-bit serial, which holds 0 when the default is used.
        /// </summary>
        public static PacketBuilder Discover(uint serial = 0)
        {
            PacketBuilder pkt = new PacketBuilder();

            pkt.EncodeByte((byte)ZenrotroCommandMode.ZENROTRO_DISCOVER);
            pkt.EncodeByte((byte)ReplyFlags.DEFAULT);
            pkt.EncodeByte(0); // unused
            pkt.EncodeUInt(serial);

            return pkt;
        }

        /// <summary>
        /// Reads object type, object id, property number and property index in that order, then
        /// takes a byte array of pkt.Length bytes as the value. It always returns true, and an
        /// exception from a decode call is not caught here.
        /// </summary>
        internal static bool DecodePropertyGet(byte[] data, ref byte objtype, ref ulong objid, ref ushort property, ref ushort propertyindex, ref byte[] propertyvalue)
        {
            PacketBuilder pkt = new PacketBuilder();

            pkt.Set(data);

            objtype = pkt.DecodeByte();
            objid = pkt.DecodeULong();
            property = pkt.DecodeUShort();
            propertyindex = pkt.DecodeUShort();
            propertyvalue = pkt.DecodeByteArray(pkt.Length);

            return true;
        }

        /// <summary>
        /// Reads field for field the same as DecodePropertyGet, so a change to one layout needs the
        /// same change here.
        /// </summary>
        internal static bool DecodePropertySet(byte[] data, ref byte objtype, ref ulong objid, ref ushort property, ref ushort propertyindex, ref byte[] propertyvalue)
        {
            PacketBuilder pkt = new PacketBuilder();

            pkt.Set(data);

            objtype = pkt.DecodeByte();
            objid = pkt.DecodeULong();
            property = pkt.DecodeUShort();
            propertyindex = pkt.DecodeUShort();
            propertyvalue = pkt.DecodeByteArray(pkt.Length);

            return true;
        }

        /// <summary>
        /// Returns false and leaves firmwareControllerInfo unchanged when data is null, too short,
        /// or fails to marshal. Bytes beyond the structure's size are ignored.
        /// </summary>
        public static bool DecodeWhoIs(byte[] data, ref IpConnection.FirmwareControllerInfo firmwareControllerInfo)
        {
            try
            {
                // Marshal.SizeOf gives the unmanaged size that PtrToStructure will read, so a
                // shorter array would be read past its end.
                if (data == null || data.Length < Marshal.SizeOf(typeof(IpConnection.FirmwareControllerInfo)))
                {
                    Log.Warn($"Unable to decode firmware controller info, packet too short: ({(data == null ? string.Empty : string.Join(",", data))})");
                    return false;
                }

                // Pinning keeps the garbage collector from moving the array while its address is
                // in use. The finally block frees the handle even when marshalling throws.
                GCHandle pin = GCHandle.Alloc(data, GCHandleType.Pinned);
                try
                {
                    // Byte order and packing come from the structure's declared layout, not from
                    // this method.
                    firmwareControllerInfo = (IpConnection.FirmwareControllerInfo)Marshal.PtrToStructure(pin.AddrOfPinnedObject(), typeof(IpConnection.FirmwareControllerInfo));
                }
                finally
                {
                    pin.Free();
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, $"Unable to decode firmware controller info: ({string.Join(",", data)})");
                return false; // unable to decode controller info
            }

            return true;
        }

        /// <summary>
        /// Writes propertydata, when it is not null, directly after the index with no length byte.
        /// </summary>
        public static PacketBuilder PropertyGet(uint source, uint destination, byte obj_type, ulong obj_id, ushort prop, short propindex, byte[] propertydata)
        {
            PacketBuilder pkt = new PacketBuilder();

            pkt.EncodeByte((byte)ZenrotroCommandMode.ZENROTRO_PROPGET);
            pkt.EncodeByte((byte)ReplyFlags.DEFAULT);
            pkt.EncodeByte(0); // unused

            pkt.EncodeByte(obj_type);
            pkt.EncodeULong(obj_id);
            pkt.EncodeUShort(prop);
            pkt.EncodeShort(propindex);

            if (propertydata != null)
            {
                pkt.EncodeByteArray(propertydata);
            }

            return pkt;
        }

        /// <summary>
        /// Matches PropertyGet apart from the command mode and a one-byte length written before the
        /// data; a null propertydata gives length 0 and no data.
        /// </summary>
        public static PacketBuilder PropertySet(uint source, uint destination, byte obj_type, ulong obj_id, ushort prop, short propindex, byte[] propertydata)
        {
            PacketBuilder pkt = new PacketBuilder();

            pkt.EncodeByte((byte)ZenrotroCommandMode.ZENROTRO_PROPSET);
            pkt.EncodeByte((byte)ReplyFlags.DEFAULT);
            pkt.EncodeByte(0); // unused

            pkt.EncodeByte(obj_type);
            pkt.EncodeULong(obj_id);
            pkt.EncodeUShort(prop);
            pkt.EncodeShort(propindex);
            // The cast keeps only the low eight bits, so a 300-byte array is written with length
            // 44.
            pkt.EncodeByte((byte)(propertydata?.Length ?? 0));

            if (propertydata != null)
            {
                pkt.EncodeByteArray(propertydata);
            }

            return pkt;
        }

        /// <summary>
        /// The default expiration of 0xffff is the largest value a two-byte field holds.
        /// </summary>
        public static PacketBuilder Subscribe(uint source, uint destination, byte obj_type, ulong obj_id, ushort expiration = 0xffff)
        {
            PacketBuilder pkt = new PacketBuilder();

            pkt.EncodeByte((byte)ZenrotroCommandMode.ZENROTRO_SUBSCRIBE);
            pkt.EncodeByte((byte)ReplyFlags.DEFAULT);
            pkt.EncodeByte(0); // unused

            pkt.EncodeByte(obj_type);
            pkt.EncodeULong(obj_id);
            pkt.EncodeUShort(expiration);

            return pkt;
        }

        /// <summary>
        /// Uses the subscribe command mode and Subscribe's layout, with a two-byte zero where
        /// Subscribe puts the expiration.
        /// </summary>
        public static PacketBuilder Unsubscribe(uint source, uint destination, byte obj_type, ulong obj_id)
        {
            PacketBuilder pkt = new PacketBuilder();

            pkt.EncodeByte((byte)ZenrotroCommandMode.ZENROTRO_SUBSCRIBE);
            pkt.EncodeByte((byte)ReplyFlags.DEFAULT);
            pkt.EncodeByte(0); // unused

            pkt.EncodeByte(obj_type);
            pkt.EncodeULong(obj_id);
            pkt.EncodeShort(0); // unused

            return pkt;
        }

        /// <summary>
        /// The fourth byte, 0 or 6 when readInfo is true, sits in the slot where the other file
        /// builders put the operation code.
        /// </summary>
        public static PacketBuilder FileInfo(uint source, uint destination, byte fileid, uint fileindex, bool readInfo = false)
        {
            PacketBuilder pkt = new PacketBuilder();

            pkt.EncodeByte((byte)ZenrotroCommandMode.ZENROTRO_FILE);
            pkt.EncodeByte((byte)ReplyFlags.DEFAULT);
            pkt.EncodeByte(0); // unused

            if (!readInfo)
            {
                pkt.EncodeByte(0);
            }
            else
            {
                pkt.EncodeByte(6);
            }
            
            pkt.EncodeByte(fileid);
            pkt.EncodeUInt(fileindex);

            return pkt;
        }

        /// <summary>
        /// offset is both sent in the packet and used as the start index into filedata, so the
        /// caller passes the whole file buffer.
        /// </summary>
        public static PacketBuilder FileWrite(uint source, uint destination, byte msgId, byte fileid, uint fileindex, uint offset, byte[] filedata, byte filedatalen)
        {
            PacketBuilder pkt = new PacketBuilder();

            pkt.EncodeByte((byte)ZenrotroCommandMode.ZENROTRO_FILE);
            pkt.EncodeByte((byte)ReplyFlags.DEFAULT);
            pkt.EncodeByte(msgId);
            pkt.EncodeByte((byte)ZenrotroFileOperation.FILE_OPERATION_WRITE); // Write command

            pkt.EncodeByte(fileid);
            pkt.EncodeUInt(fileindex);
            pkt.EncodeUInt(offset);

            // Clamps the chunk at the buffer's end: with 100 bytes, offset 96 and filedatalen 8,
            // the sum of 104 exceeds 100, so filedatalen becomes 4.
            if (filedatalen + offset > filedata.Length)
            {
                filedatalen = (byte)(filedata.Length - offset);
            }

            pkt.EncodeByte(filedatalen);
            pkt.EncodeByteArray(filedata, (int)offset, filedatalen);

            return pkt;
        }

        /// <summary>
        /// Unlike FileWrite, sends filedata from index 0 without clamping, so the buffer must
        /// already hold just this chunk; offset is only written as a field.
        /// </summary>
        public static PacketBuilder S19FileWrite(uint source, uint destination, byte msgId, byte fileid, uint fileindex, uint offset, byte[] filedata)
        {
            PacketBuilder pkt = new PacketBuilder();

            pkt.EncodeByte((byte)ZenrotroCommandMode.ZENROTRO_FILE);
            pkt.EncodeByte((byte)ReplyFlags.DEFAULT);
            pkt.EncodeByte(msgId);
            pkt.EncodeByte((byte)ZenrotroFileOperation.FILE_OPERATION_WRITE); // Write command

            
            pkt.EncodeByte(fileid);
            pkt.EncodeUInt(fileindex);
            pkt.EncodeUInt(offset);
            // Both the length byte and the copy count are cast to a byte, so a 260-byte buffer
            // sends 4.
            pkt.EncodeByte((byte)filedata.Length);
            pkt.EncodeByteArray(filedata, 0, (byte)filedata.Length);

            return pkt;
        }

        /// <summary>
        /// Create, read, erase and execute share this shape: a zero third byte, the operation code,
        /// then file id and index.
        /// </summary>
        public static PacketBuilder FileCreate(uint source, uint destination, byte fileid, uint fileindex)
        {
            PacketBuilder pkt = new PacketBuilder();

            pkt.EncodeByte((byte)ZenrotroCommandMode.ZENROTRO_FILE);
            pkt.EncodeByte((byte)ReplyFlags.DEFAULT);
            pkt.EncodeByte(0); // unused
            pkt.EncodeByte((byte)ZenrotroFileOperation.FILE_OPERATION_CREATE); // Create command

            pkt.EncodeByte(fileid);
            pkt.EncodeUInt(fileindex);

            return pkt;
        }

        /// <summary>
        /// The one-byte length limits a single read to 255 bytes.
        /// </summary>
        public static PacketBuilder FileRead(uint source, uint destination, byte fileid, uint fileindex, uint offset, byte length)
        {
            PacketBuilder pkt = new PacketBuilder();

            pkt.EncodeByte((byte)ZenrotroCommandMode.ZENROTRO_FILE);
            pkt.EncodeByte((byte)ReplyFlags.DEFAULT);
            pkt.EncodeByte(0); // unused
            pkt.EncodeByte((byte)ZenrotroFileOperation.FILE_OPERATION_READ); // Read command

            pkt.EncodeByte(fileid);
            pkt.EncodeUInt(fileindex);
            pkt.EncodeUInt(offset);
            pkt.EncodeByte(length);

            return pkt;
        }

        public static PacketBuilder FileErase(uint source, uint destination, byte fileid, uint fileindex)
        {
            PacketBuilder pkt = new PacketBuilder();

            pkt.EncodeByte((byte)ZenrotroCommandMode.ZENROTRO_FILE);
            pkt.EncodeByte((byte)ReplyFlags.DEFAULT);
            pkt.EncodeByte(0); // unused
            pkt.EncodeByte((byte)ZenrotroFileOperation.FILE_OPERATION_ERASE); // Erase command

            pkt.EncodeByte(fileid);
            pkt.EncodeUInt(fileindex);

            return pkt;
        }

        public static PacketBuilder FileExecute(uint source, uint destination, byte fileid, uint fileindex)
        {
            PacketBuilder pkt = new PacketBuilder();

            pkt.EncodeByte((byte)ZenrotroCommandMode.ZENROTRO_FILE);
            pkt.EncodeByte((byte)ReplyFlags.DEFAULT);
            pkt.EncodeByte(0); // unused
            pkt.EncodeByte((byte)ZenrotroFileOperation.FILE_OPERATION_EXECUTE); // Execute command

            pkt.EncodeByte(fileid);
            pkt.EncodeUInt(fileindex);

            return pkt;
        }
    }
}
