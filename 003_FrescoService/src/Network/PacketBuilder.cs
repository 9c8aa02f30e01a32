namespace FrescoService.Network
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Packet Builder class.
  /// </summary>
  public class PacketBuilder
  {
    readonly List<byte> _data;

    /// <summary>
    /// Byte order for all multi-byte values; both constructors set it false, so everything is
    /// little-endian.
    /// </summary>
    readonly bool _msb;

    /// <summary>
    /// Read position shared by all Decode methods; only Set resets it to zero.
    /// </summary>
    int _headPointer;

    /// <summary>
    /// Initializes a new instance of the <see cref="PacketBuilder" /> class with default values.
    /// </summary>
    public PacketBuilder()
    {
      _data = new List<byte>();

      _msb = false;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PacketBuilder" /> class with byte[] values.
    /// </summary>
    public PacketBuilder(byte[] values)
    {
      _data = new List<byte>(values);

      _msb = false;
    }


    /// <summary>
    /// length of internal byte buffer
    /// </summary>
    public int Length {
      get {
        return _data.Count;
      }
    }

    /// <summary>
    /// Set internal buffer to provided values.
    /// </summary>
    /// <param name="values">pull data to set</param>
    public void Set(byte[] values)
    {
      // Replaces the buffer and rewinds the read position so decoding starts at the first byte.
      _data.Clear();
      _headPointer = 0;
      _data.AddRange(values);
    }

    /// <summary>
    /// Encodes a byte and adds the result of the encoding to the end of the internal packet buffer.
    /// </summary>
    /// <param name="value">The value.</param>
    public void EncodeByte(byte value, int? index = null)
    {
      if (index.HasValue) {
        // Inserting at an index shifts later bytes; the read position is not adjusted.
        _data.Insert(index.Value, value);
      } else {
        _data.Add(value);
      }
    }

    public void EncodeBoolean(bool value, int? index = null)
    {
      EncodeByte(value ? (byte)1 : (byte)0, index);
    }

    public void EncodeByteArray(byte[] values, int? index = null)
    {
      if (index.HasValue) {
        _data.InsertRange(index.Value, values);
      } else {
        _data.AddRange(values);
      }
    }

    /// <summary>
    /// Count is clipped to the bytes left after start; a start beyond the array makes count
    /// negative and the array allocation throws.
    /// </summary>
    public void EncodeByteArray(byte[] values, int start, int count, int? index = null)
    {
      if (count > values.Length - start) {
        count = values.Length - start;
      }

      byte[] copy_values = new byte[count];
      Array.Copy(values, start, copy_values, 0, count);

      EncodeByteArray(copy_values, index);
    }

    /// <summary>
    /// Encodes an short and adds the result of the encoding to the end of the internal packet buffer.
    /// </summary>
    /// <param name="value">The value.</param>
    public void EncodeShort(short value, int? index = null)
    {
      if (index.HasValue) {
        if (_msb) {
          _data.InsertRange(index.Value, new[] { (byte)(value >> 8), (byte)value });
        } else {
          _data.InsertRange(index.Value, new[] { (byte)value, (byte)(value >> 8) });
        }
      } else {
        if (_msb) {
          _data.Add((byte)(value >> 8));
          _data.Add((byte)value);
        } else {
          _data.Add((byte)value);
          _data.Add((byte)(value >> 8));
        }
      }
    }

    /// <summary>
    /// Encodes an ushort and adds the result of the encoding to the end of the internal packet buffer.
    /// </summary>
    /// <param name="value">The value.</param>
    public void EncodeUShort(ushort value, int? index = null)
    {
      if (index.HasValue) {
        if (_msb) {
          _data.InsertRange(index.Value, new[] { (byte)(value >> 8), (byte)value });
        } else {
          _data.InsertRange(index.Value, new[] { (byte)value, (byte)(value >> 8) });
        }
      } else {
        if (_msb) {
          _data.Add((byte)(value >> 8));
          _data.Add((byte)value);
        } else {
          _data.Add((byte)value);
          _data.Add((byte)(value >> 8));
        }
      }
    }

    /// <summary>
    /// Encodes an uint and adds the result of the encoding to the end of the internal packet buffer.
    /// </summary>
    /// <param name="value">The value.</param>
    public void EncodeUInt(uint value, int? index = null)
    {
      if (index.HasValue) {
        if (_msb) {
          _data.InsertRange(index.Value, new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        } else {
          _data.InsertRange(index.Value, new[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) });
        }
      } else {
        if (_msb) {
          _data.Add((byte)(value >> 24));
          _data.Add((byte)(value >> 16));
          _data.Add((byte)(value >> 8));
          _data.Add((byte)value);
        } else {
          _data.Add((byte)value);
          _data.Add((byte)(value >> 8));
          _data.Add((byte)(value >> 16));
          _data.Add((byte)(value >> 24));
        }
      }
    }

    /// <summary>
    /// Encodes a ulong and adds the result of the encoding to the end of the internal packet buffer.
    /// </summary>
    /// <param name="value">The value.</param>
    public void EncodeULong(ulong value, int? index = null)
    {
      if (index.HasValue) {
        if (_msb) {
          _data.InsertRange(index.Value, new[] { (byte)(value >> 56), (byte)(value >> 48), (byte)(value >> 40), (byte)(value >> 32), (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        } else {
          _data.InsertRange(index.Value, new[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24), (byte)(value >> 32), (byte)(value >> 40), (byte)(value >> 48), (byte)(value >> 56) });
        }
      } else {
        if (_msb) {
          _data.Add((byte)(value >> 56));
          _data.Add((byte)(value >> 48));
          _data.Add((byte)(value >> 40));
          _data.Add((byte)(value >> 32));
          _data.Add((byte)(value >> 24));
          _data.Add((byte)(value >> 16));
          _data.Add((byte)(value >> 8));
          _data.Add((byte)value);
        } else {
          _data.Add((byte)value);
          _data.Add((byte)(value >> 8));
          _data.Add((byte)(value >> 16));
          _data.Add((byte)(value >> 24));
          _data.Add((byte)(value >> 32));
          _data.Add((byte)(value >> 40));
          _data.Add((byte)(value >> 48));
          _data.Add((byte)(value >> 56));
        }
      }
    }

    /// <summary>
    /// Returns only the unread bytes from the read position; an exhausted buffer gives an empty
    /// array.
    /// </summary>
    public byte[] Data()
    {
      if ((_data.Count - _headPointer) <= 0) {
        return new byte[0];
      }

      var ret = new byte[(_data.Count - _headPointer)];
      for (int i = 0; i < (_data.Count - _headPointer); i++) {
        ret[i] = _data[_headPointer + i];
      }

      return ret;
    }

    /// <summary>
    /// Decodes a uint to the pointer's current position in the packet.
    /// </summary>
    /// <returns>The decoded value.</returns>
    public uint DecodeUInt()
    {
      // No bounds check: fewer than four unread bytes throws from the list indexer.
      int index = _headPointer;
      uint returnValue;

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

      _headPointer += 4;

      return returnValue;
    }

    /// <summary>
    /// Decodes a ulong to the pointer's current position in the packet.
    /// </summary>
    /// <returns>The decoded value.</returns>
    public ulong DecodeULong()
    {
      int index = _headPointer;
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

      _headPointer += 8;

      return returnValue;
    }

    /// <summary>
    /// Decodes a ushort to the pointer's current position in the packet.
    /// </summary>
    /// <returns>The decoded value.</returns>
    public ushort DecodeUShort()
    {
      int index = _headPointer;
      ushort returnValue;

      if (_msb) {
        returnValue = (ushort)(_data[index] << 8);
        returnValue |= _data[index + 1];
      } else {
        returnValue = _data[index];
        returnValue |= (ushort)(_data[index + 1] << 8);
      }

      _headPointer += 2;

      return returnValue;
    }

    /// <summary>
    /// Decodes a byte to the pointer's current position in the packet.
    /// </summary>
    /// <returns>The decoded value.</returns>
    public byte DecodeByte()
    {
      return _data[_headPointer++];
    }

    public byte[] DecodeByteArray(int count)
    {
      int available = Math.Max(0, _data.Count - _headPointer);
      // Clipping means a truncated packet returns fewer bytes instead of throwing.
      if (available < count) { // safety check for malformed packet
        count = available;
      }

      var returnValue = new byte[count];
      for (int i = 0; i < count; i++) {
        returnValue[i] = _data[_headPointer];
        _headPointer++;
      }

      return returnValue;
    }

    /// <summary>
    /// Reads a zero-terminated string; with no terminator it returns an empty string and leaves the
    /// position unchanged.
    /// </summary>
    public string DecodeString()
    {
      int end = -1;
      for (int n = _headPointer; n < _data.Count; n++) {
        if (_data[n] == 0)
        {
          end = n;
          break;
        }
      }

      string s = "";
      if (end == -1)
      {
        return s;
      }

      int length = end - _headPointer;
      for (int i = 0; i < length; i++)
      {
        // Each byte maps directly to a char, so values above 127 become Latin-1 characters.
        s += Convert.ToChar(_data[_headPointer]);
        _headPointer++;
      }
      _headPointer++; // Jump past array delimiter 0x00
      return s;
    }

    public void DiscardByteArray(int count)
    {
      // Moves the read position without a bounds check; later reads past the end throw.
      _headPointer += count;
    }

    public void DecodeSkip(int count)
    {
      _headPointer += count;
    }
  }
}
