/*
 * Converts between BACMAP.bin and the BACnet object mappings held in systemData for one cluster
 * controller. The file is a version byte, then a 16-bit record length that leaves out the 2-byte
 * CRC, then fixed-length records. Each record is a packed FirmwareBACNetStruct followed by
 * optional extra bytes. ReadBinary checks each record's CRC, turns it into a BACNetViewModel and
 * keeps any extra bytes in UndefinedData. WriteBinary filters view models by the controller's
 * NetworkId and writes those bytes back after each struct, so trailing data survives a read and
 * write when the record sizes agree.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

using PC_Config_Software.BACNet.ViewModel;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;
using Constants = PC_Config_Software.Utility.Constants;

namespace PC_Config_Software.BinaryConverters.BACNet
{
	public sealed class BACNetBinaryVer2
	{
		/// <summary>
		/// Written as the first byte of BACMAP.bin and required to match on read.
		/// </summary>
		private const byte ConverterVersion = 2;

		/// <summary>
		/// Appends one BACNetViewModel to systemData.BACNet.Collection for each record whose CRC is
		/// nonzero and matches, tagging it with the controller's NetworkId. Returns false for a
		/// missing, empty or wrong-version file, for an undersized record length and on an
		/// IOException. A truncated last record or a bad CRC is reported but still returns true.
		/// </summary>
		internal static bool ReadBinary(
			string path,
			HardwareNode controllerNode,
			PC_Config_Software.App.SystemDataModel systemData)
		{
			string fileAndPath = Path.Combine(path, "BACMAP.bin");

			if (!File.Exists(fileAndPath))
			{
				return false;
			}

			uint validBACNetId = 0; // just used for identifying mangled data problems
			short dataSize = 0;

			try
			{
				using (var binaryFile = new BinaryReader(File.Open(fileAndPath, FileMode.Open, FileAccess.Read)))
				{
					if (binaryFile.BaseStream.Length < 1)
					{
						return false;
					}

					byte version = binaryFile.ReadByte();

					if (version != ConverterVersion)
					{
						ErrorHandler.ErrorMessage(
							"The BACNet file version is " + version + ", expecting " + ConverterVersion + ".",
							ErrorTypes.IncompatibleVersion,
							MethodBase.GetCurrentMethod().Name,
							null,
							TraceEventType.Error);
						return false;
					}

					FirmwareBACNetStruct lClrRecord;

					// Read version and size
					dataSize = binaryFile.ReadInt16();
					int sizeOfConfigBacNetRecord = Marshal.SizeOf(typeof (FirmwareBACNetStruct));
					// The stored size leaves out the 2 CRC bytes, so each record is dataSize + 2
					// bytes long. A size below the struct length minus 2 cannot hold the known
					// fields, and the file is rejected.
					if (dataSize < sizeOfConfigBacNetRecord - 2)
					{
						ErrorHandler.ErrorMessage(
							"The BACNet file record size " + dataSize + " is smaller than " + (sizeOfConfigBacNetRecord - 2) + ".",
							ErrorTypes.CorruptedData,
							MethodBase.GetCurrentMethod().Name,
							null,
							TraceEventType.Error);
						return false;
					}

					/* Process device record data */
					while (binaryFile.BaseStream.Position != binaryFile.BaseStream.Length)
					{
						// The CRC is checked over the whole record, extra bytes included, while
						// only the leading struct-sized part is marshalled into fields.
						var configStructBytes = binaryFile.ReadBytes(dataSize + 2);
						if (configStructBytes.Length < dataSize + 2)
						{
							ErrorHandler.ErrorMessage(
								"Incomplete record in BACNet file after record #" + validBACNetId,
								ErrorTypes.CorruptedData,
								MethodBase.GetCurrentMethod().Name,
								null,
								TraceEventType.Error);
							break;
						}
						// Pinning holds the byte array in place while PtrToStructure copies the
						// packed fields out of it.
						GCHandle gcHandle = GCHandle.Alloc(configStructBytes, GCHandleType.Pinned);
						lClrRecord = (FirmwareBACNetStruct) Marshal.PtrToStructure(
							gcHandle.AddrOfPinnedObject(), typeof (FirmwareBACNetStruct));
						gcHandle.Free();

						// Counts every complete record, valid or not, so messages give 1-based
						// record positions. A record with CRC 0 is skipped with no message.
						validBACNetId++;

						// If record is valid
						if (lClrRecord.CRC16 != 0)
						{
							// Validate CRC
							if (lClrRecord.CRC16 !=
							    FrescoFileUtilities.GetCRC16(configStructBytes))
							{
								ErrorHandler.ErrorMessage(
									"Error in CRC calculation in BACNet file for record #" + validBACNetId,
									ErrorTypes.CorruptedData,
									MethodBase.GetCurrentMethod().Name,
									null,
									TraceEventType.Error);
							}
							else
							{
								// ObjectIdentifier keeps the instance in the low 22 bits and the
								// object type above them. For example, 0x00C00005 gives instance 5
								// and type 3. The type is cast to byte, so only its low 8 bits
								// reach BACnetObjectType.
								BACNetViewModel bacObject = new BACNetViewModel(systemData)
								{
									ObjectInstance = lClrRecord.ObjectIdentifier & 0x3FFFFF,
									BACnetObjectType = (FrescoFileUtilities.FirmwareBACnetObjectType) ((byte) (lClrRecord.ObjectIdentifier >> 22 & 0x3FF)),
									ObjectType = lClrRecord.ObjectType,
								};
								bacObject.SetControlIds(lClrRecord.ObjectId);
								bacObject.MapType = lClrRecord.MapType;
								bacObject.NetworkId = controllerNode.DataObject.NetworkId;

								// Collect undefined data so that we can preserve it
								if (dataSize > sizeOfConfigBacNetRecord - 2)
								{
									// Example: if the struct marshals to 20 bytes and the header
									// holds 26, each record is 28 bytes. The 8 bytes from offset
									// 20 are kept, and WriteBinary can put them back.
									int undefinedDataSize = dataSize - (sizeOfConfigBacNetRecord - 2);
									bacObject.UndefinedData = new byte[undefinedDataSize];
									Buffer.BlockCopy(configStructBytes, sizeOfConfigBacNetRecord, bacObject.UndefinedData, 0, undefinedDataSize);
								}
								else if (Constants.CreatePhatFiles)
								{
									// With no extra bytes in the file and CreatePhatFiles set, a
									// fixed marker byte sequence is stored as UndefinedData
									// instead.
									bacObject.UndefinedData = new byte[] {0x50, 0x68, 0x61, 0x74, 0x20, 0x46, 0x69, 0x6c, 0x65}; // Phat File
								}

								systemData.BACNet.Collection.Add(bacObject);
							}
						}
					}
				}
			}
			catch (IOException e)
			{
				ErrorHandler.ErrorMessage(
					"Error loading DMX device file (" + fileAndPath + ").",
					ErrorTypes.FileError,
					MethodBase.GetCurrentMethod().Name,
					e,
					TraceEventType.Error);
				// Only IOException is handled here; other exceptions reach the caller.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Pack = 1 removes padding, so Marshal.SizeOf equals the record length without extra data,
		/// with CRC16 in the first two bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct FirmwareBACNetStruct : FrescoService.Utility.ICrc
		{
			public ushort CRC16;
			public uint ObjectIdentifier;
			public ulong ObjectId;
			public FirmwareObjType ObjectType;
			public FrescoFileUtilities.FirmwareMapType MapType;

			/// <summary>
			/// Exposes CRC16 through ICrc; both names read and write the same field.
			/// </summary>
			public ushort CRC { get { return CRC16; } set { this.CRC16 = value; } }
		}

		/// <summary>
		/// Writes a version byte, then the record length (struct size minus 2 plus extraDataSize),
		/// then one record per view model whose NetworkId matches the controller. Returns the
		/// number of records written, or -1 on an IOException.
		/// </summary>
		internal static int WriteBinary(
			string path,
			HardwareNode clusterControllerNode,
			PC_Config_Software.App.SystemDataModel systemData,
			ushort extraDataSize)
		{
			string fileAndPath = Path.Combine(path, "BACMAP.bin");
			byte[] rawRecord;
			GCHandle gcHandle;
			int numWritten = 0;
			FirmwareBACNetStruct lClrRecordOut = new FirmwareBACNetStruct();
			try
			{
				Directory.CreateDirectory(path);

				using (var binaryFile = new BinaryWriter(File.Open(fileAndPath, FileMode.Create)))
				{
					binaryFile.Write(ConverterVersion);
					short sizeOfConfigStruct = (short) (Marshal.SizeOf(typeof (FirmwareBACNetStruct)) - 2);
					binaryFile.Write((short) (sizeOfConfigStruct + extraDataSize));

					foreach (BACNetViewModel item in systemData.BACNet.Collection)
					{
						if (item.NetworkId == clusterControllerNode.DataObject.NetworkId)
						{
							lClrRecordOut.ObjectIdentifier = 0;
							// Packs the identifier the way ReadBinary unpacks it: instance 5 of
							// type 3 becomes (3 << 22) | 5 = 0x00C00005.
							lClrRecordOut.ObjectIdentifier = item.ObjectInstance & 0x3FFFFF;
							lClrRecordOut.ObjectIdentifier |= ((byte) item.BACnetObjectType & 0x3FFU) << 22;

							lClrRecordOut.ObjectId = item.ObjectId;
							lClrRecordOut.ObjectType = item.ObjectType;
							lClrRecordOut.MapType = item.MapType;

							// Bytes past the struct start as zeros, so missing undefined data is
							// written as zero fill. UndefinedData longer than extraDataSize is cut
							// to fit.
							rawRecord = new byte[Marshal.SizeOf(lClrRecordOut.GetType()) + extraDataSize];
							gcHandle = GCHandle.Alloc(rawRecord, GCHandleType.Pinned);
							// Marshalled once to get the bytes the CRC is computed over, then
							// again below so the buffer carries the new CRC before it is written.
							Marshal.StructureToPtr(lClrRecordOut, gcHandle.AddrOfPinnedObject(), true);

							if (item.UndefinedData != null)
							{
								Buffer.BlockCopy(item.UndefinedData, 0, rawRecord, Marshal.SizeOf(lClrRecordOut.GetType()), Math.Min(item.UndefinedData.Length, extraDataSize));
							}

							lClrRecordOut.CRC16 = FrescoFileUtilities.GetCRC16(rawRecord);

							Marshal.StructureToPtr(lClrRecordOut, gcHandle.AddrOfPinnedObject(), true);

							binaryFile.Write(rawRecord, 0, rawRecord.Length);
							gcHandle.Free();

							numWritten++;
						}
					}
				}
				// A controller with no matching objects ends up with no BACMAP.bin rather than a
				// header-only file.
				if (numWritten == 0)
				{
					File.Delete(fileAndPath);
				}
			}
			catch (IOException e)
			{
				ErrorHandler.ErrorMessage(
					"Error writing binary BACNet file (" + fileAndPath + ").",
					ErrorTypes.FileError,
					MethodBase.GetCurrentMethod().Name,
					e,
					TraceEventType.Error);
				return -1;
			}
			return numWritten;
		}
	}
}
