/*
 * Extension methods that read fixed-width unsigned integers and byte runs out of a byte array at
 * an index the caller gives. They keep no cursor of their own. Integers are read little-endian
 * unless _msb is true, in which case the first byte is the most significant.
 */
using System;
using System.Linq;

namespace FrescoService.Network
{
  public static class ByteExtensions
  {
    /// <summary>
    /// Decodes a uint starting at index in an array of bytes.
    /// </summary>
    /// <returns>The decoded value.</returns>
    public static uint DecodeUInt(this byte[] _data, int index, bool _msb = false)
    {
      uint returnValue;
      // Each integer decoder needs index through index+width-1 to lie inside the array, or the
      // indexer throws IndexOutOfRangeException. For bytes 01 02 03 04 this returns 0x04030201, or
      // 0x01020304 when _msb is true.
      if (_msb) {
        returnValue = (uint)_data[index] << 24;
        returnValue |= (uint)_data[index + 1] << 16;
        returnValue |= (uint)_data[index + 2] << 8;
        returnValue |= _data[index + 3];
      } else {
        returnValue = _data[index];
        returnValue |= (uint)_data[index + 1] << 8;
        returnValue |= (uint)_data[index + 2] << 16;
        returnValue |= (uint)_data[index + 3] << 24;
      }

      return returnValue;
    }

    /// <summary>
    /// Decodes a ulong starting at index in an array of bytes.
    /// </summary>
    /// <returns>The decoded value.</returns>
    public static ulong DecodeULong(this byte[] _data, int index, bool _msb = false)
    {
      ulong returnValue;
      if (_msb) {
        returnValue = (ulong)_data[index] << 56;
        returnValue |= (ulong)_data[index + 1] << 48;
        returnValue |= (ulong)_data[index + 2] << 40;
        returnValue |= (ulong)_data[index + 3] << 32;
        returnValue |= (ulong)_data[index + 4] << 24;
        returnValue |= (ulong)_data[index + 5] << 16;
        returnValue |= (ulong)_data[index + 6] << 8;
        returnValue |= _data[index + 7];
      } else {
        returnValue = _data[index];
        returnValue |= (ulong)_data[index + 1] << 8;
        returnValue |= (ulong)_data[index + 2] << 16;
        returnValue |= (ulong)_data[index + 3] << 24;
        returnValue |= (ulong)_data[index + 4] << 32;
        returnValue |= (ulong)_data[index + 5] << 40;
        returnValue |= (ulong)_data[index + 6] << 48;
        returnValue |= (ulong)_data[index + 7] << 56;
      }

      return returnValue;
    }

    /// <summary>
    /// Decodes a ushort starting at index in an array of bytes.
    /// </summary>
    /// <returns>The decoded value.</returns>
    public static ushort DecodeUShort(this byte[] _data, int index, bool _msb = false)
    {
      ushort returnValue;

      if (_msb) {
        // Shifting a byte yields an int, so the result is cast back to ushort. The |= on the next
        // line needs no cast, because compound assignment converts implicitly.
        returnValue = (ushort)(_data[index] << 8);
        returnValue |= _data[index + 1];
      } else {
        returnValue = _data[index];
        returnValue |= (ushort)(_data[index + 1] << 8);
      }

      return returnValue;
    }

    public static byte[] DecodeByteArray(this byte[] _data, int index, int count)
    {
      // Unlike the integer decoders, this clamps count to the bytes left, so a short array gives a
      // shorter result. With 10 bytes, index 8 and count 5, two bytes come back. An index at or
      // past the end gives an empty array.
      int available = Math.Max(0, _data.Length - index);
      if (available < count) {
        count = available;
      }

      var returnValue = new byte[count];
      for (int i = 0; i < count; i++) {
        returnValue[i] = _data[index];
        index++;
      }

      return returnValue;
    }
  }
}
