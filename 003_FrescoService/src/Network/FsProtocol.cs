using FrescoService.Data;
using System;

namespace FrescoService.Network
{
  /// <summary>
  /// Class to build and decode FrescoNet commands.
  /// </summary>
  ///
  [Obsolete]
  public class FsProtocol
  {
    /// <summary>Minimum bits for address in descriptor byte</summary>
    const byte P1ADDRESSBITSMIN = 2;

    /// <summary>Maximum bits for address in descriptor byte</summary>
    const byte P1ADDRESSBITSMAX = 6;

    /// <summary>Max address space</summary>
    const byte P1ADDRESSSIZEMAX = 16;

    /// <summary>Maximum 64k length byte</summary>
    const byte P1LENGTH8MAX = 64;

    /// <summary>Maximum allowed length</summary>
    const ushort P1LENGTHMAX = 8192;

    /// <summary>Legacy frame marker</summary>
    public const byte ZENROTRO_LEGACY_FRAME = 243;

    /// <summary>Encrypted legacy frame marker</summary>
    public const byte ENCRYPTED_ZENROTRO_LEGACY_FRAME = 246;

    /// <summary>Broadcast address</summary>
    public const uint FS_BROADCAST = 0xFFFFFFFF;

    /// <summary>Port number for UDP autodiscover</summary>
    static ushort fs_port = 61680;

    /// <summary>receive socket listen time out (in ms)</summary>
    public const int FILETIMEOUT = 10000;

    /// <summary> Set value to be the source </summary>
    public const uint DEFAULT_SOURCE = 1;

    /// <summary>Size of a file transfer block</summary>
    public const int FILE_BLOCK_SIZE = 64;

    /// <summary>Length of a version string field</summary>
    public const int VERSION_LENGTH = 16;

    /// <summary>
    /// Gets or sets the UDP port used in conversations.
    /// </summary>
    public static ushort FS_PORT {
      get { return fs_port; }
      // A ushort can never exceed 65535, so only zero falls back to the default 61680.
      set
      {
        // Default port is 61680
        if (value > 0 && value <= 65535) {
          fs_port = value;
        } else {
          fs_port = 61680;
        }
      }
    }

    /// <summary>
    /// check to see if response received matches command sent.
    /// </summary>
    /// <param name="command"></param>
    /// <param name="response"></param>
    /// <returns></returns>
    public static bool IsExpectedResponsePacket(ZenrotroPacket command, ZenrotroPacket response)
    {
      byte commandId = command.Command;
      byte responseId = response.Command;

      // The cast covers only the command byte; payload bytes are compared only for configuration
      // and file-block pairs, where several responses of the same id may arrive.
      switch ((CMDS)commandId) {
      case CMDS.CMD_TEST_GET:
        //05 3401 00000001 00 10170000979080044c8c28ae26ec    <= sent command
        //05 3401 834C6C28 34 10170000979080044c8c28ae26ec    <= received response
        //05 addr 00000001 ?? 10170000979080044c8c28ae26ec    <= expected response
        if (responseId == (byte)CMDS.CMD_TEST_REPORT)
          return true;
        return false;

      case CMDS.CMD_CLOCK_GET:
        //0527014E00000001 10170F0D00023f08162B0000000000000000000000000000000000000000   <= sent command
        //05 3401 834C6C28 28 10170F0D00023f08162B0000000000000000000000000000000000000000 <= received response
        //05 addr 00000001 28 10170F0D00023f08162B0000000000000000000000000000000000000000 <= expected response
        if (responseId == (byte)CMDS.CMD_CLOCK_REPORT)
          return true;
        return false;

      case CMDS.CMD_CLOCK_SET:
        //05 2001 00000001 29 170F0D000102 01 101F00001500 		<= sent command
        //05 3401 834C6C28 80 170F0D000102 01 101F00001500    <== received ACK
        //05 addr 00000001 80 170F0D000102 01 101F00001500    <== expected ACK
        return true;

      case CMDS.CMD_CONTROLLER_CONFIGURATION_GET:
        //05 2001 00000001 1C0917160000C20CD300000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000     <= sent command
        //05 3001 834C6C28 1E 0917160000C20CD300000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000     <= received response
        //05 addr 00000001 1E 0917160000C20CD300000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000     <= expected response
        if ((responseId == (byte)CMDS.CMD_CONTROLLER_CONFIGURATION_REPORT)
          && (command.Payload[0] == response.Payload[0])) {
          return true;
        }
        return false;

      case CMDS.CMD_WHO_IS:
        //05 2001 00000001 3ED000000000 B53862181B03E92500003D078EA4144522029801A8C00001    <= sent command
        //05 3001 834C6C28 3F 090B180F0002B5386218FF03E92500003D078EA4144522029801A8C00001   <= response.
        //05 addr 00000001 3F 000B181012BCBBB3E446       <= expected response

        //1 2001 00000001 3E000000000B53862180B2D3A81D0FB8C00001                             <= sent command
        //1 3001 B539F540 3F200B12041120313354846F00013935020502850BB816F818274A010000      <= actual response
        //1 3001 00000001 3F000B12041120313354846F00013935020502850BB816F818274A010000      <= expected response

        //Command response pairs to NOT to care about contents.  Rely soley on id.
        if (responseId == (byte)CMDS.CMD_I_AM)
          return true;
        return false;

      case CMDS.CMD_VERSION_GET:
        //05 2001 00000001 2A 00000000000000000000000000002000000A0000000000000000000000000000002000000A0000000000000000000000000000002000000A   <= sent command
        //05 3001 D9784C94 2B 00034D6F6473696D0000002031332E30322E32372E31312E34382E340000000000538084422E3383840A0000000000000000000000000000000000000000000000000000 <= actual response
        //05 addr 00000001 2B 00034D6F6473696D0000002031332D30322E32372E31312E34382E340000000000538084422E3383840A0000000000000000000000000000000000000000000000000000 <= expected response
        if (responseId == (byte)CMDS.CMD_VERSION_REPORT)
          return true;
        return false;

      case CMDS.CMD_FILE_BLOCKACK:
        //05 2001 00000001 2E 27270002C060 		<= sent command
        //05 3001 834C6C28 2F 00034D6F6473696D00 	<= received response
        //05 addr 00000001 2F 00034D6F6473696D00 	<= expected response
        if (responseId == (byte)CMDS.CMD_FILE_BLOCKDATA && command.Payload[2] == response.Payload[2] && command.Payload[3] == response.Payload[3])
          return true;
        if (responseId == (byte)CMDS.CMD_FILE_STATUS_REPORT)
          return true;
        return false;

      case CMDS.CMD_FILE_BLOCKDATA:
        //05 2001 00000001 2D 27270002C060 		<= sent command
        //05 3001 834C6C28 2F 00034D6F6473696D00 	<= received response
        //05 addr 00000001 2F 00034D6F6473696D00 	<= expected response
        if (responseId == (byte)CMDS.CMD_FILE_BLOCKACK && command.Payload[2] == response.Payload[2] && command.Payload[3] == response.Payload[3])
          return true;
        if (responseId == (byte)CMDS.CMD_FILE_STATUS_REPORT)
          return true;
        return false;

      case CMDS.CMD_FILE_LIST:
        //05 2001 00000001 30 00000000 		<= sent command
        //05 3001 834C6C28 31 28260000 		<= received response
        //05 addr 00000001 31 28260000 		<= expected response
        if (responseId == (byte)CMDS.CMD_FILE_LIST_REPORT)
          return true;
        return false;

      case CMDS.CMD_FILE_DIRECTORY_LIST:
        //05 2001 00000001 30 00000000 		<= sent command
        //05 3001 834C6C28 31 28260000 		<= received response
        //05 addr 00000001 31 28260000 		<= expected response
        if (responseId == (byte)CMDS.CMD_FILE_DIRECTORY_LIST_REPORT)
          return true;
        return false;

      case CMDS.CMD_FILE_REQUEST:
        //05 2001 00000001 3400142022323800  		<= sent command
        //05 3001 834C6C28 3200FFFF0003 		<= received response
        //05 addr 00000001 3200FFFF0003 		<= expected response or not. note DocID
        if (responseId == (byte)CMDS.CMD_FILE_BLOCKACKOLD && command.Payload[0] == (byte)CS.ATTRIB_DOCUMENTMODE.ATTRIB_DOCUMENTMODE_GETDOCUMENTOLD)
          return true;
        if (responseId == (byte)CMDS.CMD_FILE_STATUS_REPORT && command.Payload[0] == (byte)CS.ATTRIB_DOCUMENTMODE.ATTRIB_DOCUMENTMODE_GETDOCUMENTOLD)
          return true;
        if (responseId == (byte)CMDS.CMD_FILE_BLOCKDATA && command.Payload[0] == (byte)CS.ATTRIB_DOCUMENTMODE.ATTRIB_DOCUMENTMODE_GETDOCUMENT)
          return true;
        if (responseId == (byte)CMDS.CMD_FILE_STATUS_REPORT && command.Payload[0] == (byte)CS.ATTRIB_DOCUMENTMODE.ATTRIB_DOCUMENTMODE_GETDOCUMENT)
          return true;
        if (responseId == (byte)CMDS.CMD_FILE_BLOCKACK && command.Payload[0] == (byte)CS.ATTRIB_DOCUMENTMODE.ATTRIB_DOCUMENTMODE_SAVEDOCUMENT)
          return true;
        if (responseId == (byte)CMDS.CMD_FILE_STATUS_REPORT && command.Payload[0] == (byte)CS.ATTRIB_DOCUMENTMODE.ATTRIB_DOCUMENTMODE_SAVEDOCUMENT)
          return true;
        if (responseId == (byte)CMDS.CMD_FILE_STATUS_REPORT && command.Payload[0] == (byte)CS.ATTRIB_DOCUMENTMODE.ATTRIB_DOCUMENTMODE_DELETEDOCUMENT)
          return true;
        if (responseId == (byte)CMDS.CMD_FILE_STATUS_REPORT && command.Payload[0] == (byte)CS.ATTRIB_DOCUMENTMODE.ATTRIB_DOCUMENTMODE_SAVEDIRECTORYLISTING)
          return true;
        if (responseId == (byte)CMDS.CMD_FILE_STATUS_REPORT && command.Payload[0] == (byte)CS.ATTRIB_DOCUMENTMODE.ATTRIB_DOCUMENTMODE_MAKEDIRECTORY)
          return true;
        // FileSize and FileCheck wait for their reports, or a status report.
        if ((responseId == (byte)CMDS.CMD_FILE_SIZE_REPORT || responseId == (byte)CMDS.CMD_FILE_STATUS_REPORT) && command.Payload[0] == (byte)FileOperations.OPER_SIZE)
          return true;
        if ((responseId == (byte)CMDS.CMD_FILE_CHECK_REPORT || responseId == (byte)CMDS.CMD_FILE_STATUS_REPORT) && command.Payload[0] == (byte)FileOperations.OPER_CHECK)
          return true;
        return false;

      default:
        // Any command with no known reply pairing throws rather than returning false, so a new
        // command id must be added here before it is awaited.
        throw new Exception(string.Format("Invalid expected response id ({0}) {1}", commandId, (CMDS)commandId));
      }
    }

    /// <summary>
    /// Decode lengthformat into addressspace and length.
    /// </summary>
    /// <param name="lengthformat">descriptor</param>
    /// <param name="addressspace">The number of bytes available in the address space read from descriptor</param>
    /// <param name="length">Length of data in the packet</param>
    public static void P1Decode(UInt16 lengthformat, ref byte addressspace, ref UInt16 length)
    {
      // Counts the run of one bits above bit 0; for 0x0007 the loop ends with bits = 3, giving
      // address space 4.
      ushort bits = 1;
      while (((lengthformat = (ushort)(lengthformat >> 1)) & 1) == 1) {
        bits++;
      }

      // Drops the zero bit that ends the run, leaving only the length; a zero here is accepted
      // without error.
      lengthformat = (ushort)(lengthformat >> 1);
      if (lengthformat == 0) {
        // invalid number was arrived in length
      }

      // Address space is a power of two: bits 1 gives 1 byte, bits 3 gives 4 bytes.
      addressspace = (byte)(1 << (bits - 1));
      length = lengthformat;
    }

    /// <summary>
    /// Encode variants length and addressspace into lengthformat byte.
    /// </summary>
    /// <param name="length">The length of data in the packet</param>
    /// <param name="addressspace">the number of bytes available in the address space</param>
    /// <returns>Encode values to 16-bit pattern with leading pattern bits</returns>
    public static UInt16 P1Encode(UInt16 length, byte addressspace)
    {
      ushort lengthformat = 0;
      ushort max;
      ushort lengthmax;
      byte bits;

      // Out-of-range input (zero or over 16 address bytes, zero or over 8192 length) falls through
      // and returns 0.
      if (addressspace > 0 && addressspace <= P1ADDRESSSIZEMAX && length > 0 && length <= P1LENGTHMAX) {
        // A one-byte address cannot describe a length above one file block of 64, so it is widened
        // to two.
        if (addressspace == 1 && length > FILE_BLOCK_SIZE) {
          addressspace = 2;
        }

        max = 0x0200;
        byte max_divisor = (P1LENGTH8MAX >> 1);
        bits = 7;
        // Find max we can support
        while ((max_divisor >> 1) >= addressspace) {
          max_divisor >>= 1;
          max <<= 1;
          bits--;
        }

        // obtain max of length
        lengthmax = 0x2000;
        // Smallest power of two not below the length; length 100 gives lengthmax 128.
        while ((lengthmax >> 1) >= length) {
          lengthmax >>= 1;
        }

        // With a one-byte address only the low descriptor byte is used, so the length room shrinks
        // by 256.
        if (max_divisor == 1) {
          // Pattern Bits reduction.
          max >>= 8;
        }
        if (max >= lengthmax) {
          lengthformat = 0; // force error
        }
        // Low bits hold bits-1 ones as the address pattern and the length sits above them; length
        // 100, address 4 gives 0x0F | (100 << 5).
        if (max >= lengthmax) {
          // caculate required 9-16bits for length and 1-8bits for named address syntax
          // bits is captured in the loop above.. does not require re-calculation here.
          lengthformat = (ushort)((((1 << (bits - 1)) - 1)) | ((length & (max - 1)) << bits));
        }
      }

      return lengthformat;
    }

    /// <summary>
    /// Generate Packet request to list files.
    /// </summary>
    /// <param name="source">source of frescosystem controller</param>
    /// <param name="remotepath">Which folder on the target system</param>
    /// <returns>Packet with formed data in API, needs Packet(port).Encode</returns>
    public static PacketBuilder FileList(UInt32 source, string remotepath)
    {
      var p = new PacketBuilder();

      p.EncodeByte((byte)CMDS.CMD_FILE_LIST);
      p.EncodeUInt(source);
      // ASCII encoding turns non-ASCII characters into '?', and the path is zero-terminated below.
      p.EncodeByteArray(System.Text.Encoding.ASCII.GetBytes(remotepath));
      p.EncodeByte(0); // String always ends in zero

      return p;
    }

    /// <summary>
    /// Generate Packet request to list files.
    /// </summary>
    /// <param name="source">source of frescosystem controller</param>
    /// <param name="remotepath">Which folder on the target system</param>
    /// <returns>Packet with formed data in API, needs Packet(port).Encode</returns>
    public static PacketBuilder FileDirectoryList(UInt32 source, string remotepath)
    {
      var p = new PacketBuilder();

      p.EncodeByte((byte)CMDS.CMD_FILE_DIRECTORY_LIST);
      p.EncodeUInt(source);
      p.EncodeByteArray(System.Text.Encoding.ASCII.GetBytes(remotepath));
      p.EncodeByte(0);// String always ends in zero

      return p;
    }

    /// <summary>
    /// Generate Packet container to request Upload/Download.
    /// </summary>
    /// <param name="source">source of frescosystem controller</param>
    /// <param name="remotepath">Which folder on the target system. String always ends in zero</param>
    /// <param name="documentmode">Requested document mode</param>
    /// <returns>Packet with formed data in API, needs Packet(port).Encode</returns>
    public static PacketBuilder FileRequest(UInt32 source, string remotepath, byte documentmode)
    {
      var p = new PacketBuilder();

      p.EncodeByte((byte)CMDS.CMD_FILE_REQUEST);
      p.EncodeUInt(source);
      // The document mode byte comes before the path; the response matching reads it back from
      // payload byte 0.
      p.EncodeByte(documentmode);
      p.EncodeByteArray(System.Text.Encoding.ASCII.GetBytes(remotepath));
      p.EncodeByte(0);

      return p;
    }

    /// <summary>
    /// Generate Packet container to request Upload/Download.
    /// </summary>
    /// <param name="source">source of frescosystem controller</param>
    /// <param name="documentid"></param>
    /// <param name="blockid"></param>
    /// <param name="blocksize"></param>
    /// <param name="blockdata"></param>
    /// <returns>File data 'blockdata', with formed data</returns>
    public static PacketBuilder FileBlockData(
                UInt32 source,
                UInt16 documentid,
                UInt16 blockid,
                UInt16 blocksize,
                byte[] blockdata)
    {
      var p = new PacketBuilder();

      // CMD / SUBJECT 
      p.EncodeByte((byte)CMDS.CMD_FILE_BLOCKDATA); // 0x2e
      p.EncodeUInt(source);

      // Document id and block id occupy payload bytes 0..3; the acknowledgement matching compares
      // bytes 2 and 3.
      p.EncodeUShort(documentid);
      p.EncodeUShort(blockid);  // Block size counter
      p.EncodeUShort(blocksize); // Block size here up to 64 bytes

      p.EncodeByteArray(blockdata);  	// Actual data

      return p;
    }

    /// <summary>
    /// Generate Packet container to respond to Upload/Download request.
    /// </summary>
    /// <param name="source">source of frescosystem controller</param>
    /// <param name="documentid"></param>
    /// <param name="blockid"></param>
    /// <returns>File data 'blockdata', with formed data</returns>
    public static PacketBuilder FileBlockAcknowledge(
                UInt32 source,
                UInt16 documentid,
                UInt16 blockid)
    {
      var p = new PacketBuilder();

      // CMD / SUBJECT 
      p.EncodeByte((byte)CMDS.CMD_FILE_BLOCKACK); // 0x2d
      p.EncodeUInt(source);

      p.EncodeUShort(documentid);
      p.EncodeUShort(blockid);  // Block size counter

      return p;
    }

    #region Memory.c and memory.h from FCNp2
    ///<summary>
    ///CS_TEST tests
    ///</summary>
    public static PacketBuilder TestSet(uint source, byte testid, byte[] testdata)
    {
      PacketBuilder p = new PacketBuilder();
      p.EncodeByte((byte)CMDS.CMD_TEST_SET);
      p.EncodeUInt(source);                         // Source
      p.EncodeByte(testid);       // count
      p.EncodeByteArray(testdata);

      return p;
    }

    ///<summary>
    ///CS_TEST tests
    ///</summary>
    public static PacketBuilder TestGet(uint source, byte testid, byte[] testdata)
    {
      PacketBuilder p = new PacketBuilder();
      p.EncodeByte((byte)CMDS.CMD_TEST_GET);
      p.EncodeUInt(source);                         // Source
      p.EncodeByte(testid);      // test #
      p.EncodeByteArray(testdata);

      return p;
    }

    public static void TestReportDecode(byte[] data, ref byte testid, ref byte[] testdata)
    {
      PacketBuilder d = new PacketBuilder();
      d.Set(data);
      // Skips 13 header bytes before the reply payload; the same offset is used by every report
      // decoder here except IAmDecode.
      d.DiscardByteArray(13);
      testid = d.DecodeByte();
      testdata = d.Data();
    }

    ///<summary>
    ///VERSION
    ///</summary>
    public static PacketBuilder VersionGet(UInt32 source)
    {
      PacketBuilder p = new PacketBuilder();
      p.EncodeByte((byte)CMDS.CMD_VERSION_GET);
      p.EncodeUInt(source);                         // Source 4

      return p;
    }

    public static void VersionReportDecode(byte[] data, ref string application, ref string bootloader, ref string protocol)
    {
      var packet = new PacketBuilder();
      packet.Set(data);
      packet.DiscardByteArray(13);

      // Three fixed 16-byte fields; a short packet yields shorter arrays rather than an exception.
      byte[] softwareversion = packet.DecodeByteArray(VERSION_LENGTH);
      byte[] bootVersion = packet.DecodeByteArray(VERSION_LENGTH);
      byte[] apiVersion = packet.DecodeByteArray(VERSION_LENGTH);

      // Trailing zero padding is removed; padding elsewhere in the field is kept.
      application = System.Text.Encoding.ASCII.GetString(softwareversion).Trim('\0');
      bootloader = System.Text.Encoding.ASCII.GetString(bootVersion).Trim('\0');
      protocol = System.Text.Encoding.ASCII.GetString(apiVersion).Trim('\0');
    }

    ///<summary>
    ///WHOIS
    ///</summary>
    public static PacketBuilder WhoIs(UInt32 source)
    {
      PacketBuilder p = new PacketBuilder();
      p.EncodeByte((byte)CMDS.CMD_WHO_IS);
      p.EncodeUInt(source);                         // Source 4
      p.EncodeUInt(0); // Object ID                  // 4

      return p;
    }

    public static void IAmDecode(byte[] data, ref UInt32 serial, ref byte controllerid, ref byte controllertype, ref byte area, ref UInt32 room)
    {
      PacketBuilder d = new PacketBuilder();
      UInt32 temp = 0;

      d.Set(data);
      // Skips a 9-byte header and then a 4-byte object id, reaching the same 13-byte offset as the
      // other decoders.
      d.DiscardByteArray(9);
      d.DecodeUInt();
      serial = d.DecodeUInt();
      controllertype = d.DecodeByte();
      controllerid = d.DecodeByte();
      temp = d.DecodeUInt();
      // The top byte of the word is the area and the low 24 bits the room; 0x05000123 gives area
      // 5, room 0x123.
      area = (byte)((temp & 0xFF000000) >> 24);
      room = (temp & 0x00FFFFFF);
    }

    ///<summary>
    ///Channel Controls Attribute
    ///</summary>
    /// <param name="source">source of frescosystem controller</param>
    /// <param name="channelid">recipent Channel Identification</param>
    /// <returns>Packet with formed data in API, needs Packet(port).Encode</returns>
    public static PacketBuilder ChannelSetAttribute(UInt32 source, byte channelid, UInt32 fade, byte attributetype, byte[] attributedata)
    {
      var p = new PacketBuilder();

      p.EncodeByte((byte)CMDS.CMD_CHANNEL_ATTRIBUTE_SET);
      p.EncodeUInt(source);
      // The channel id is sent as two little-endian bytes although the parameter is one byte.
      p.EncodeShort(channelid);
      p.EncodeByte(attributetype); // 1 = intensity
      p.EncodeByteArray(attributedata);
      // Fade follows the attribute data, so its position depends on the data length.
      p.EncodeUInt(fade);

      return p;
    }

    ///<summary>
    ///SEND CHANNEL SET INTENSITY INSTRUCTIONS
    ///</summary>
    /// <param name="source">source of frescosystem controller</param>
    /// <param name="channelid">recipent channel id for instructions to fixture on</param>
    /// <param name="fade">fade time to transition the intensity change</param>
    /// <returns>Packet with formed data in API, needs Packet(port).Encode</returns>
    public static PacketBuilder ChannelSetIntensity(uint source, byte channelid, uint fade, byte intensity)
    {
      return ChannelSetAttribute(source, channelid, fade, CS.ATTRIB_INTENSITY, new byte[] { intensity });
    }

    ///<summary>
    ///SET CLOCK
    ///</summary>
    /// <param name="source">source of frescosystem controller</param>
    /// <returns>Packet with formed data in API, needs Packet(port).Encode</returns>
    public static PacketBuilder ClockSet(uint source, byte month, byte day, ushort year, byte hour, byte minute, byte second)
    {
      var p = new PacketBuilder();

      p.EncodeByte((byte)CMDS.CMD_CLOCK_SET);  // CLOCK_SET
      p.EncodeUInt(source);
      p.EncodeUShort(year);
      p.EncodeByte(month);
      p.EncodeByte(day);
      // Zero is written in the utc slot; ClockReportDecode skips the same byte.
      p.EncodeByte(0); // utc
      p.EncodeByte(hour);
      p.EncodeByte(minute);
      p.EncodeByte(second);

      return p;
    }

    ///<summary>
    ///Get Clock time and calendar information
    ///</summary>
    /// <param name="source">source of frescosystem controller</param>
    /// <returns>Packet with formed data in API, needs Packet(port).Encode</returns>
    public static PacketBuilder ClockGet(uint source)
    {
      var p = new PacketBuilder();

      p.EncodeByte((byte)CMDS.CMD_CLOCK_GET);  // CLOCK_GET
      p.EncodeUInt(source);                        // Source of command

      return p;
    }

    public static void ClockReportDecode(byte[] data, ref byte month, ref byte day, ref UInt16 year, ref byte hour, ref byte minute, ref byte second)
    {
      PacketBuilder d = new PacketBuilder();
      d.Set(data);
      d.DiscardByteArray(13);
      year = d.DecodeUShort(); // year
      month = d.DecodeByte();
      day = d.DecodeByte();   // day
      // Skips the utc byte that ClockSet writes as zero.
      d.DiscardByteArray(1);  // utc
      hour = d.DecodeByte();  // hour
      minute = d.DecodeByte();  // minute
      second = d.DecodeByte();  // second
    }

    ///<summary>
    ///CS_CONTROLLERCONFIGURATION tests
    ///</summary>
    public static PacketBuilder ControllerPropertyGet(uint source, PropertyType propertyid)
    {
      PacketBuilder p = new PacketBuilder();
      p.EncodeByte((byte)CMDS.CMD_CONTROLLER_CONFIGURATION_GET);
      p.EncodeUInt(source);           // Source
      p.EncodeByte((byte)propertyid);  // which tbl to setup

      return p;
    }

    public static void PropertyReportDecode(byte[] data, ref byte propertyid, ref byte[] propertydata)
    {
      PacketBuilder d = new PacketBuilder();
      d.Set(data);
      d.DiscardByteArray(13);
      propertyid = d.DecodeByte();
      propertydata = d.Data();
    }

    #endregion
  }
}
