/*
 * Builds attribute value records as byte arrays through PacketBuilder, in little-endian order.
 * Each record is a type byte, then the raw value bytes, then the fade, timeout and flag fields.
 */
using FrescoService.Data;
using System;
using System.Text;

namespace FrescoService.Network
{
  public static class ZenrotroAttributeValue
  {
    static byte[] AppendByteArray(byte attributetype, byte[] value, uint fade, ushort timeoutvalue, byte warn, byte warndim, byte network)
    {
      var p = new PacketBuilder();

      p.EncodeByte(attributetype); // 1 = intensity
      p.EncodeByteArray(value);
      p.EncodeUInt(fade);
      p.EncodeUShort(timeoutvalue);
      // warn goes to bit 1 and warndim to bit 0, so warn 1 and warndim 1 give 0x03. A warndim
      // above 1 spills into warn's bit.
      p.EncodeByte((byte)((warn << 1) | warndim));
      p.EncodeByte(0);
      p.EncodeByte(network);

      return p.Data();
    }

    public static byte[] Intensity(uint presentvalue, UInt32 fade = 0, ushort timeoutvalue = 0, byte warn = 0, byte warndim = 0, byte network = 0)
    {
      // With four value bytes, this gives a 14-byte record.
      return AppendByteArray(CS.ATTRIB_INTENSITY, BitConverter.GetBytes(presentvalue), fade, timeoutvalue, warn, warndim, network);
    }

    public static byte[] ColorTemperature(uint colortemp, UInt32 fade = 0, ushort timeoutvalue = 0, byte warn = 0, byte warndim = 0, byte network = 0)
    {
      return AppendByteArray(CS.ATTRIB_COLORTEMPERATURE, BitConverter.GetBytes(colortemp), fade, timeoutvalue, warn, warndim, network);
    }

    public static byte[] Color(ushort red, ushort green, ushort blue, ushort alpha, UInt32 fade = 0, ushort timeoutvalue = 0, byte warn = 0, byte warndim = 0, byte network = 0)
    {
      // Each channel keeps only its low byte, so a red of 0x01FF becomes 0xFF.
      byte[] asArray = { (byte)red, (byte)green, (byte)blue, (byte)alpha };
      return AppendByteArray(CS.ATTRIB_COLOR, asArray, fade, timeoutvalue, warn, warndim, network);
    }
  }
}
