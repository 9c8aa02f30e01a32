/*
 * Packs a control-type byte and a little-endian four-byte object id into a five-byte array.
 */
using System;

namespace FrescoService.Network
{
  public static class ZenrotroChannelControlConfig
  {
    public static byte[] ChannelControl(byte controltype, UInt32 objectid)
    {
      var p = new PacketBuilder();

      p.EncodeByte(controltype);
      p.EncodeUInt(objectid);

      return p.Data();
    }
  }
}
