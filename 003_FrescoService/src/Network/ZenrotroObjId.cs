namespace FrescoService.Network
{
  /// <summary>
  /// Object ID Bitrange Definitions
  /// </summary>
  /// <remarks>
  /// Based on a 48-bit field, the network object ID is separated into
  /// smaller fields, each occupying a fixed range of bits.  This allows
  /// for easy handling of the numeric values contained within, while
  /// providing an easy method for converting to and from string
  /// representations of an address, as defined in section 2.1.2.
  ///
  /// The 48-bit address consists of 6 8-bit fields, and 16 subfields
  /// consisting of 1 to 16 bits.  Each sub-field may contain any value
  /// valid for the range it occupies, and the products of each range may
  /// be combined to form the 48-bit value, taking care not to let values
  /// extend outside of their primary field.
  /// Example:
  ///
  /// Hex Value:     0   5   1   4   0   0   4   C
  /// Binary Value:  000001010101000100000000000001001100
  ///
  /// FIELDA -----> 00      (Range: 0-3)
  /// FIELDB -----> 00      (Range: 0-15)
  /// FIELDC -----> 00      (Range: 0-63)
  /// FIELDD -----> 00      (Range: 0-255)
  /// FIELDE -----> 000001  (Range: 0-63)
  /// FIELDF -----> 01      (Range: 0-3)
  /// FIELDG -----> 0101    (Range: 0-15)
  /// FIELDH -----> 0100    (Range: 0-15)
  /// FIELDI -----> 00000000 (Range: 0-255)
  /// FIELDJ -----> 0000 (Range: 0-15)
  /// FIELDK -----> 0000 (Range: 0-15)
  /// FIELDL -----> 0100 (Range: 0-15)
  /// FIELDM -----> 1100 (Range: 0-15)
  /// Decoded values as: 0.Any Props.Agency/Segment.Powertype.AreaA.LocationA.LocationB.RoomA.RoomB.ControllerID.Reserved.Zone.ChannelType.Fixture.ChannelId
  /// </remarks>
  public class ZenrotroObjId
  {
    /// <summary>
    /// Holds the object id in the low 48 bits of a 64-bit value as laid out above.
    /// </summary>
    public ulong Value {
      get;
      set;
    }
  }
}
