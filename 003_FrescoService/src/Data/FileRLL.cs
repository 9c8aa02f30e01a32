/*
 * Run-length codec over bytes: each header byte's low seven bits give a count. A clear high bit
 * means that many literal bytes follow. A set high bit means the next byte repeats that many
 * times. Encode writes this format into a caller-sized array, and Decode expands it from a reader
 * into a writer.
 */
using System;
using System.IO;

namespace FrescoService.Data
{
	public class FileRLL
	{
		public FileRLL(string file)
		{}
		
		/// <summary>
		/// Reads headers until a read throws. The exception is swallowed, so the end of the stream
		/// simply ends decoding. It returns how many raw bytes were written. A header of 0x80 has a
		/// count of zero, so it consumes its value byte and writes nothing.
		/// </summary>
		static int Decode(BinaryReader rll, BinaryWriter raw)
		{
			int rawCount = 0;
			
			try
			{
				while (true)
				{
					byte value = rll.ReadByte();
					byte count = (byte) (value & 0x7F);
				
					// The header equals its low seven bits only when bit 7 is clear, which marks a
					// literal run.
					if (value == count) 
					{
						// literal run
						for (int j = count; j > 0; j--)
						{
							raw.Write(rll.ReadByte());
							rawCount++;
						}
						continue;
					} 
				
					// quantized run
					byte quantum = rll.ReadByte();
				
					for (int j = count; j > 0; j--)
					{
						raw.Write(quantum);
						rawCount++;
					}
				}
			}
			catch
			{}

			return rawCount;
		}
		
		/// <summary>
		/// Returns the number of bytes written to rll, which must be large enough for the output.
		/// For example, raw {5,5,5,7} becomes {0x83,5,0x01,7}.
		/// </summary>
		static int Encode(byte[] raw, byte[] rll)
		{
			int rllLength = 0;
			int rawIndex = 0;
			
			for ( ; rawIndex < raw.Length; )
			{
				if ((rawIndex < raw.Length - 1) && (raw[rawIndex] == raw[rawIndex + 1]))
				{
					int j;
				
					// The upper bound limits a repeat run to 126 bytes. j stops at the first
					// differing byte or at that limit.
					for (j = rawIndex + 1; j < Math.Min(raw.Length, rawIndex + 127); j++)
					{
						if ((int) raw[j] != (int) raw[rawIndex])
							break;
					}
				
					rll[rllLength] = (byte) (j - rawIndex);
				
					// The count and the flag go in the same header byte, and only then does
					// rllLength move past it.
					rll[rllLength++] |= 0x80;
				
					rll[rllLength++] = raw[rawIndex];
				
					rawIndex = j;
				}
				else
				{
					int j;
					int rawLocal = 0;
				
					rll[rllLength] = (byte) 0;
				
					// The literal run takes bytes while each byte differs from the next one, or
					// while it is the final byte. It stops at 127 bytes, so a following pair is
					// left for the repeat branch.
					for (j = 1; (j <= 127) && (rawIndex < raw.Length) && ((rawIndex == (raw.Length - 1)) || ((int) raw[rawIndex] != (int) raw[rawIndex + 1])); j++, rawIndex++)
					{
						rawLocal++;
					
						rll[(rllLength + j)] = raw[rawIndex];
					}
				
					rll[rllLength] = (byte) rawLocal;
				
					// After the loop, j is one more than the literal count, so this skips the
					// header plus the copied bytes.
					rllLength = rllLength + j;
				}
			}
			
			return rllLength;
		}
	}
}
