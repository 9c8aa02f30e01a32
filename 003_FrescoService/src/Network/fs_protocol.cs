/*
 * Builds and reads FS protocol frames. FsPacket encodes a command frame (frame type, transaction
 * id, length format, destination, command bytes) or a data frame (the same header with transaction
 * id 0, then destination, source and data), or wraps received bytes. Most properties re-read the
 * raw Data at fixed offsets chosen by frame type and, for command frames, by command code, so the
 * header layout and these offsets must change together. ToString renders Zenrotro get and set
 * attribute frames as readable text.
 */
using System;

namespace FrescoService.Network
{
    #region FS Protocol Packet

    public class FsPacket
    {
        /// <summary>
        /// The complete frame bytes; every offset-based property below reads from here.
        /// </summary>
        internal byte[] _data;
        internal byte _frametype;
        internal byte _transactionid;
        internal ushort _lengthformat;
        internal byte _addressspace;
        internal ushort _length;
        /// <summary>
        /// Set from the command bytes by the command constructor and from the remaining builder
        /// data when parsing; the Payload property does not read it.
        /// </summary>
        internal byte[] _payload;

        /// <summary>
        /// Creates a command frame addressed to a single destination.
        /// </summary>
        public FsPacket(byte transactionid, UInt32 destination, byte[] command)
        {
            PacketBuilder pb = new PacketBuilder();

            // creating a Frame
            _frametype   = (byte)FsFrameType.FS_COMMAND_FRAME;
            _transactionid = transactionid;
            
            // The length format is built from the command length with 4 address bytes, then
            // decoded straight back so _addressspace and _length hold what the header carries.
            _lengthformat = FsProtocol.P1Encode((ushort)command.Length, 4);
            FsProtocol.P1Decode(_lengthformat, out _addressspace, out _length);

            _payload = command;

            // Command frame layout: byte 0 frame type, byte 1 transaction id, bytes 2-3 length
            // format, bytes 4-7 destination, and the command bytes from byte 8, where Command
            // reads them.
            pb.Clear();
            pb.EncodeByte(_frametype);
            pb.EncodeByte(transactionid);
            pb.EncodeShort(_lengthformat);
            pb.EncodeLong(destination);
            pb.EncodeByteArray(_payload);

            _data = pb.Data();
        }

        /// <summary>
        /// Creates a data frame with destination and source addresses.
        /// </summary>
        public FsPacket(UInt32 destination, UInt32 source, byte[] data)
        {
            PacketBuilder pb = new PacketBuilder();

            // creating a Frame
            _frametype = (byte)FsFrameType.FS_DATA_FRAME;
            _transactionid = 0;

            // Data frames declare 8 address bytes: destination and source.
            _lengthformat = FsProtocol.P1Encode((ushort)data.Length, 8);
            FsProtocol.P1Decode(_lengthformat, out _addressspace, out _length);

            // Data frame layout: bytes 0-3 header with transaction id 0, bytes 4-7 destination,
            // bytes 8-11 source, and data from byte 12, whose first byte holds the command and
            // response bits.
            pb.Clear();
            pb.EncodeByte(_frametype);
            pb.EncodeByte(_transactionid);
            pb.EncodeShort(_lengthformat);
            pb.EncodeLong(destination);
            pb.EncodeLong(source);
            pb.EncodeByteArray(data);

            _data = pb.Data();
        }

        /// <summary>
        /// Parses received bytes: header fields are decoded into the backing fields and the address
        /// bytes skipped, while properties other than AddressSize and TransactionId still read
        /// _data directly.
        /// </summary>
        public FsPacket(byte[] data)
        {
            PacketBuilder pb = new PacketBuilder();

            _data = data;
            pb.Set(_data);
            pb.DecodeByte(out _frametype);
            pb.DecodeByte(out _transactionid);
            pb.DecodeShort(out _lengthformat);
            FsProtocol.P1Decode(_lengthformat, out _addressspace, out _length);
            pb.DecodeSkip(_addressspace);
            _payload = pb.Data();
        }

        /// <summary>
        /// Copies PayloadLength bytes from an offset that depends on the frame. The offset is 9 for
        /// the listed command codes, which have only the command byte after the destination, 13 for
        /// other commands, which also have a 4-byte source, and 15 for data frames. Example: a
        /// 20-byte command frame with CMD_WHO_HAS_ROOM gives 11 bytes from index 9, and with
        /// another command 7 bytes from 13. Any other frame type throws.
        /// </summary>
        public byte[] Payload
        {
            get
            {
                int len   = PayloadLength;
                byte[] payload = new byte[len];

                if (FrameType == (byte)FsFrameType.FS_COMMAND_FRAME)
                {
                    CMDS cmd = (CMDS)Command;
                    switch (cmd)
                    {
                        case CMDS.CMD_REQUEST_LINK_STATE:
                        case CMDS.CMD_WHO_HAS_ROOM:
                        case CMDS.CMD_REQUEST_CHANNEL_ATTRIBUTES:
                        case CMDS.CMD_CHANNEL_PROPERTY_REQUEST:
                        case CMDS.CMD_I_HAVE_AREA:
                        case CMDS.CMD_SEND_LINK_STATE:
                        case CMDS.CMD_I_HAVE_ROOM:
                        case CMDS.CMD_CHANNEL_PROPERTY_RESPONSE:
                        case CMDS.CMD_ZONE_SET_ATTRIBUTES:
                        case CMDS.CMD_SEND_CHANNEL_ATTRIBUTES:
                        case CMDS.CMD_OCC_SENSOR_STATE:
                        case CMDS.CMD_NET_MASTER:
                            for (int i = 0; i < len; i++)
                            {
                                payload[i] = Data[9 + i];
                            }
                            return payload;

                        default: 
                            for (int i = 0; i < len; i++)
                            {
                                payload[i] = Data[13 + i];
                            }
                            return payload;
                    }
            
                }
                else if (FrameType == (byte)FsFrameType.FS_DATA_FRAME)
                {
                    for (int i = 0; i < len; i++)
                    {
                        payload[i] = Data[15 + i];
                    }
                    return payload;
                }
                else throw new Exception();
            }
        }

        /// <summary>
        /// Total frame length minus the offset Payload starts from (9, 13 or 15), cast to byte; a
        /// 20-byte data frame gives 5.
        /// </summary>
        public byte PayloadLength
        {
            get
            {
                if (FrameType == (byte)FsFrameType.FS_COMMAND_FRAME)
                {
                    CMDS cmd = (CMDS)Command;
                    switch (cmd)
                    {
                        case CMDS.CMD_REQUEST_LINK_STATE:
                        case CMDS.CMD_WHO_HAS_ROOM:
                        case CMDS.CMD_REQUEST_CHANNEL_ATTRIBUTES:
                        case CMDS.CMD_CHANNEL_PROPERTY_REQUEST:
                        case CMDS.CMD_I_HAVE_AREA:
                        case CMDS.CMD_SEND_LINK_STATE:
                        case CMDS.CMD_I_HAVE_ROOM:
                        case CMDS.CMD_CHANNEL_PROPERTY_RESPONSE:
                        case CMDS.CMD_ZONE_SET_ATTRIBUTES:
                        case CMDS.CMD_SEND_CHANNEL_ATTRIBUTES:
                        case CMDS.CMD_OCC_SENSOR_STATE:
                        case CMDS.CMD_NET_MASTER:
                            return (byte)(Length - (7 + 1 + 1));

                        default:
                                return (byte)(Length - (7 + 1 + 5));
                    }
                }
                else if (FrameType == (byte)FsFrameType.FS_DATA_FRAME)
                {
                    return (byte)(Length - (9 + 1 + 5));
                }
                else throw new Exception();
            }
        }

        public byte AddressSize
        {
            get { return _addressspace; }
        }

        public byte TransactionId
        {
            get
            {
                return _transactionid;
            }
        }

        public byte FrameType
        {
            get { return _frametype; }
        }

        public byte[] Data
        {
            get { return _data; }
        }

        /// <summary>
        /// The listed command codes have no source field and report 0xFFFFFFFF; other command
        /// frames read 4 bytes at offset 9, right after the command byte, and data frames read them
        /// at offset 8. BitConverter reads in the machine's byte order.
        /// </summary>
        public UInt32 Source
        {
            get
            {
                if (FrameType == (byte)FsFrameType.FS_COMMAND_FRAME)
                {
                    CMDS cmd = (CMDS)Command;
                    switch (cmd)
                    {
                        case CMDS.CMD_REQUEST_LINK_STATE:
                        case CMDS.CMD_WHO_HAS_ROOM:
                        case CMDS.CMD_REQUEST_CHANNEL_ATTRIBUTES:
                        case CMDS.CMD_CHANNEL_PROPERTY_REQUEST:
                        case CMDS.CMD_I_HAVE_AREA:
                        case CMDS.CMD_SEND_LINK_STATE:
                        case CMDS.CMD_I_HAVE_ROOM:
                        case CMDS.CMD_CHANNEL_PROPERTY_RESPONSE:
                        case CMDS.CMD_ZONE_SET_ATTRIBUTES:
                        case CMDS.CMD_SEND_CHANNEL_ATTRIBUTES:
                        case CMDS.CMD_OCC_SENSOR_STATE:
                        case CMDS.CMD_NET_MASTER:
                            return 0xFFFFFFFF;

                        default:
                            return BitConverter.ToUInt32(Data, 9);
                    }
                }
                else if (FrameType == (byte)FsFrameType.FS_DATA_FRAME)
                {
                    return BitConverter.ToUInt32(Data, 8);
                }
                else throw new Exception();
            }
        }

        /// <summary>
        /// Both frame types carry the destination at offset 4, straight after the 4-byte header.
        /// </summary>
        public UInt32 Destination
        {
            get
            {
                return BitConverter.ToUInt32(Data, 4);
            }
        }

        /// <summary>
        /// Length of the whole raw frame, not the decoded length field.
        /// </summary>
        public int Length
        {
            get
            {
                return _data.Length; 
            }
        }

        /// <summary>
        /// For data frames the response flag is the mask bit in byte 12; command frames have no
        /// such bit and throw NotSupportedException.
        /// </summary>
        public bool IsResponse
        {
            get 
            {
                if (FrameType == (byte)FsFrameType.FS_COMMAND_FRAME)
                {
                    throw new NotSupportedException();
                }
                else if (FrameType == (byte)FsFrameType.FS_DATA_FRAME)
                {
                    int npc = 12;    // Payload should contain Response Command
                    return ((Data[npc] & ZenrotroProtocol.FNC_RESPONSE_MASK) == (int)ZenrotroProtocol.FNC_RESPONSE_MASK);
                }
                else throw new Exception();
            }
        }

        public bool IsCommand
        {
            // Short-circuits on command frames, so IsResponse, which throws for them, is only
            // evaluated for other frames; a data frame counts as a command when its response bit
            // is clear.
            get { return FrameType == (byte)FsFrameType.FS_COMMAND_FRAME || !IsResponse; }
        }

        /// <summary>
        /// Command frames keep the command in byte 8, and data frames keep it in the low bits of
        /// byte 12 under the command mask, the same byte that holds the response bit.
        /// </summary>
        public byte Command
        {
            get
            {
                if (FrameType == (byte)FsFrameType.FS_COMMAND_FRAME)
                {
                    int fsc = 7 + 1;            // 3.5.1 Chapter 13, Command Byte!
                    return Data[fsc];
                }
                else if (FrameType == (byte)FsFrameType.FS_DATA_FRAME)
                {
                    int npc = 12;    // Payload should contain Response Command
                    return (byte)(Data[npc] & ZenrotroProtocol.FNC_COMMAND_MASK);
                }
                else throw new Exception();
            }
        }

        /// <summary>
        /// Command frames name the code through CMDS and data frames through ZenrotroMessage; a
        /// value without a name prints as its number.
        /// </summary>
        public string CommandName
        {
            get
            {
                if (FrameType == (byte)FsFrameType.FS_COMMAND_FRAME)
                {
                    return ((CMDS)Command).ToString();
                }
                else if (FrameType == (byte)FsFrameType.FS_DATA_FRAME)
                {
                    return ((ZenrotroMessage)Command).ToString();
                }
                else throw new Exception();
            }
        }

        /// <summary>
        /// Unknown frame types give an empty string rather than throwing.
        /// </summary>
        public override string ToString()
        {
            if (FrameType == (byte)FsFrameType.FS_COMMAND_FRAME)
            {
                return 
                    String.Format("Frame:{0:X2} TransactionId:{1} AddressSize:{2} Len:{3} Src:{4:X8} Dst:{5:X8} Cmd:({6:X2}) {7} PayloadLen:{8} Payload:{9}",
                    FrameType, TransactionId, AddressSize, Length, Source, Destination, Command, CommandName, PayloadLength, BitConverter.ToString(Payload));
            }
            else if (FrameType == (byte)FsFrameType.FS_DATA_FRAME)
            {
                // Get and set attribute frames are decoded from the payload into object type, id,
                // property, index and parameter bytes, and labelled as a response when the
                // response bit is set.
                if (Command == (int)ZenrotroMessage.ZENROTRO_GET_ATTRIBUTE)
                {
                    byte objtype = 0;
                    UInt64 objid = 0;
                    UInt16 prop = 0;
                    UInt16 index = 0;
                    byte[] param = null;

                    ZenrotroProtocol.DecodePropertyGet(Payload, out objtype, out objid, out prop, out index, out param);

                    if (IsResponse)
                    {
                        return String.Format("Get Response Object:{0} Id:{1} Property:{2} Index:{3} Data:{4}",
                        ZenrotroObject.FromType(objtype), objid, (ZenrotroProperty)prop, index, BitConverter.ToString(param));
                    }
                    else
                    {
                        return String.Format("Get Object:{0} Id:{1} Property:{2} Index:{3} Data:{4}",
                        ZenrotroObject.FromType(objtype), objid, (ZenrotroProperty)prop, index, BitConverter.ToString(param));
                    }
                }
                else if (Command == (int)ZenrotroMessage.ZENROTRO_SET_ATTRIBUTE)
                {
                    byte objtype = 0;
                    UInt64 objid = 0;
                    UInt16 prop = 0;
                    UInt16 index = 0;
                    byte[] param = null;

                    ZenrotroProtocol.DecodePropertySet(Payload, out objtype, out objid, out prop, out index, out param);

                    if (IsResponse)
                    {

                        return String.Format("Set Response Object:{0} Id:{1} Property:{2} Index:{3} Data:{4}",
                        ZenrotroObject.FromType(objtype), objid, (ZenrotroProperty)prop, index, BitConverter.ToString(param));
                    }
                    else
                    {
                        return String.Format("Set Object:{0} Id:{1} Property:{2} Index:{3} Data:{4}",
                        ZenrotroObject.FromType(objtype), objid, (ZenrotroProperty)prop, index, BitConverter.ToString(param));
                    }
                }

                // Any other data frame falls back to the raw header dump, which also shows the
                // length format.
                return
                    String.Format("Frame:{0:X2} TransactionId:{1} Format:{2} AddressSize:{3} Len:{4} Src:{5:X8} Dst:{6:X8} Cmd:({7:X2}) {8} PayloadLen:{9} Payload:{10}",
                    FrameType, TransactionId, _lengthformat, AddressSize, Length, Source, Destination, Command, CommandName, PayloadLength, BitConverter.ToString(Payload));
            }

            return string.Empty;
        }

    }
    #endregion

    #region ZENROTRO Protocol
    public class ZenrotroObjectId
    {
        public ZenrotroObjectId()
        {
        }
    }
    #endregion

    #region ZENROTRO Property Data
    public class ZenrotroPropertyData
    {
        public ZenrotroObject ObjectType;
        public UInt64 ObjectId;
        public ZenrotroProperty property;
        public short PropertyIndex;
        public byte[] ParameterData;

        /// <summary>
        /// Rejects a null array, or one with fewer than three entries, with ArgumentException.
        /// </summary>
        public ZenrotroPropertyData(string[] parameters)
        {
            if (parameters == null || parameters.Length < 3)
            {
                throw new ArgumentException();
            }

        }

        public ZenrotroPropertyData(string objtype, string objid, string property, string propindex, string propdata)
        {
        }


     }
#endregion



    #region ZENROTRO Event Data
    public class ZenrotroAttributeData
    {
        public ZenrotroAttributeData()
        {
        }

        public ZenrotroAttributeData(ZenrotroAttribute attribute, byte[] data)
        {
        }

        static public byte Att1 = 0x01;
        static public byte Att2 = 0x02;

    }
#endregion
}
