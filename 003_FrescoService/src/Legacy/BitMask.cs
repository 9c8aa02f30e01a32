namespace FrescoService.Legacy {
   public class BitMask {
      private byte[] _data;

      /// <summary>
      ///   Default dummy
      /// </summary>
      public BitMask() {
         _data = new byte[1];
         _data[0] = 0;
      }

      /// <summary>
      ///   Create a mask from bytes
      /// </summary>
      public BitMask(byte[] bytemask) {
         // The array is kept as given, so later changes by the caller show up in the mask.
         _data = bytemask;
      }

      /// <summary>
      ///   Create a mask from a string of '0' and '1'
      /// </summary>
      public BitMask(string stringmask) {
         // One byte is always added, even when the length is a multiple of eight; for example, 8
         // characters give 2 bytes and 0 characters give 1.
         int length = (stringmask.Length/8) + 1;
         byte bitnumber = 0;
         byte realbit = 0;
         _data = new byte[length];
         for (int i = 0; i < length; i++) {
            _data[i] = 0;
         }
         for (int j = 0; j < stringmask.Length; j++) {
            // Any character other than '0' sets a bit, not just '1'.
            if (stringmask[j] != '0') {
               // Character j sets bit j%8 of byte j/8, so the first character is the least
               // significant bit.
               bitnumber = (byte) (j%8);
               realbit = (byte) (1 << bitnumber);
               _data[j/8] |= realbit;
            }
         }
      }

      /// <summary>
      ///   Count of bits
      /// </summary>
      public int BitCount {
         get { return _data.Length*8; }
      }

      /// <summary>
      ///   Count of bytes in mask
      /// </summary>
      public int Length {
         get { return _data.Length; }
      }

      /// <summary>
      ///   Returns mask as bytearray
      /// </summary>
      public byte[] GetBytes() {
         return _data;
      }
   }
}
