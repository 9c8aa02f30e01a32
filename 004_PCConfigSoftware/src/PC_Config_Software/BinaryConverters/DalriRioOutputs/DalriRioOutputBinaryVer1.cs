using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using NLog;
using PC_Config_Software.App;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.DalriRioOutputs
{
    /// <summary>
    /// Reads and writes version 1 of the dalriRio output file: one version byte, then fixed-size
    /// output records back to back until end of file.
    /// </summary>
    public static class DalriRioOutputBinaryVer1
    {
		private static Logger Log { get; } = LogManager.GetCurrentClassLogger();
		const byte ConverterVersion = 1;

		/// <summary>
		/// Explicit layout fixes each field's byte offset, so the record matches the firmware byte
		/// for byte; moving an offset breaks files already written.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Pack = 1)]
		struct FirmwareDalriRioOutputStruct
		{
			/// <summary>
			/// CRC16 is stored first and is computed over the whole record while this field is
			/// still zero, so the check on read depends on that order.
			/// </summary>
			[FieldOffset(0)] //2 bytes
			public ushort CRC16;

			[FieldOffset(2)] //4 bytes
			public UInt32 InputOutputId;

			[FieldOffset(6)] //1 byte
			public FrescoFileUtilities.FirmwareOutputType OutputType;

			/// <summary>
			/// Zone sits at offset 7, right after the 1-byte type, with no padding between them.
			/// </summary>
			[FieldOffset(7)]
			public UInt32 Zone;

			/// <summary>
			/// The relay, dimmer and shade fields all start at offset 11 and overlap, and
			/// OutputType says which one holds data.
			/// </summary>
			[FieldOffset(11)]
			public FirmwareDalriRioRelayOutput DalririoRelay;

			[FieldOffset(11)]
			public FirmwareDalriRioDimmerOutput DalririoDimmer;

			/// <summary>
			/// A shade keeps only a 4-byte serial here, which overlaps the first four bytes of the
			/// relay or dimmer data.
			/// </summary>
			[FieldOffset(11)]
			public UInt32 AVSerial;
		}

		/// <summary>
		/// Relay data is padded out to 6 bytes, which should match the dimmer data, so the record
		/// size is the same whichever overlay is used.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		struct FirmwareDalriRioRelayOutput
		{
			public FrescoFileUtilities.FirmwareDalriRioRelayType RelayType; //1 Byte
			public byte Threshhold; //1 Byte
			public UInt32 Pad1;//4 bytes
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		struct FirmwareDalriRioDimmerOutput
		{
			public FrescoFileUtilities.FirmwareDalriRioDimmerCurve DimmerCurve; //1 Byte
			public byte HighSet; //1 Byte
			public byte LowSet; //1 Byte
			public FrescoFileUtilities.DalriRioDualZoneOffset DualZoneOffset; //1 Byte
			public FrescoFileUtilities.DalriRioFollowPhotocellMode FollowPhotocellMode; //1 Byte
			/// <summary>
			/// Six dimmer bytes, assuming the rate enum is one byte like the fields above it;
			/// widening any of these enums changes the record size.
			/// </summary>
			public FrescoFileUtilities.DalriRioDimmingRateType DimmingRate;
		}

		/// <summary>
		/// Returns false if the controller is missing, the file is absent or empty, the version
		/// differs, or an output index isn't found. Bad CRC and unknown types are reported and
		/// skipped, and reading goes on.
		/// </summary>
		internal static bool ReadBinary(string pathAndFileName, HardwareNode controllerNode, SystemDataModel systemData)
        {
	        ushort recordNumber = 0;
	        OutputViewModel newOutput = null;

	        if (controllerNode == null)
	        {
		        ErrorHandler.ErrorMessage("Controller is missing.", ErrorTypes.MissingData, System.Reflection.MethodInfo.GetCurrentMethod().Name);
		        return false;
	        }

	        // A missing file returns false without an error message.
	        if (!File.Exists(pathAndFileName)) { return false; }

	        //Open the file and read the output records
	        try
	        {
		        using (BinaryReader br = new BinaryReader(File.Open(pathAndFileName, FileMode.Open, FileAccess.Read)))
		        {
			        // An empty file has no version byte, so it is rejected before the read.
			        if (br.BaseStream.Length < 1) { return false; }

			        //Get Converter version number, the rest of the file depends on the version number
			        byte theVersion = br.ReadByte();
			        if (theVersion != ConverterVersion)
			        {
				        ErrorHandler.ErrorMessage("The Outputs file version is " + theVersion + ", expecting " + ConverterVersion + ".", ErrorTypes.IncompatibleVersion, System.Reflection.MethodInfo.GetCurrentMethod().Name);
				        return false;
			        }

			        //Continue to read the output records until the end of file
			        while (br.BaseStream.Position != br.BaseStream.Length)
			        {
				        // Record numbers start at 1 and count every record read, skipped ones too,
				        // so error messages point at the right record.
				        recordNumber++;

				        //Get the next binary record
				        int theSizeOfStructure = Marshal.SizeOf(typeof(FirmwareDalriRioOutputStruct)); //Get the size of the binary data
				        // If the file ends partway through a record, this buffer is shorter than
				        // the struct, so the record is reported and reading stops.
				        byte[] bytes = br.ReadBytes(theSizeOfStructure);
				        if (bytes.Length < theSizeOfStructure)
				        {
					        ErrorHandler.ErrorMessage("Output file ends partway through record #" + recordNumber, ErrorTypes.CorruptedData, System.Reflection.MethodInfo.GetCurrentMethod().Name);
					        break;
				        }
				        GCHandle pinStructure = GCHandle.Alloc(bytes, GCHandleType.Pinned);
				        FirmwareDalriRioOutputStruct newRecord =
					        (FirmwareDalriRioOutputStruct)Marshal.PtrToStructure(
						        pinStructure.AddrOfPinnedObject(), typeof(FirmwareDalriRioOutputStruct)); //'marshal' binary data into a C# class
				        pinStructure.Free();

				        //Validate & associate the output with the loaded devices
				        if (newRecord.InputOutputId != 0 && newRecord.OutputType != 0 && newRecord.CRC16 != 0)
				        {
					        // Checks against the CRC computed from the raw bytes read, which
					        // include the stored CRC field.
					        if (newRecord.CRC16 != FrescoFileUtilities.GetCRC16(bytes))
					        {
						        ErrorHandler.ErrorMessage("Error in CRC calculation in output file for record #" + recordNumber, ErrorTypes.CorruptedData, System.Reflection.MethodInfo.GetCurrentMethod().Name);
					        }
					        else
					        { 
						        //Find the device and attach the output properties record to the relevant output.

						        //Extract out the device information from the combined output number and device number found in the record
						        uint index = FrescoFileUtilities.DecodeObjectId(newRecord.InputOutputId);
						        byte deviceId = FrescoFileUtilities.DecodeDeviceId(newRecord.InputOutputId);

								//Find the hardware node
						        HardwareNode theNode;
							    // A ZENROTRO controller holds its dalriRio devices on a bus, found by
							    // device id. Other controllers own the outputs themselves.
							    if (controllerNode.NodeType == Constants.HardwareNodeType.ZENROTROController)
							    {
								    theNode = controllerNode.GetAttachedDevice(Constants.BusTypes.dalriRio, deviceId);
							    }
								else
							    {
									theNode = controllerNode;
							    }

						        newOutput = null;
						        if (theNode != null)
						        {
							        //Get the list of outputs for the device, and find the output on the device
							        IList<OutputViewModel> outputs = systemData.Outputs.GetOutputs(theNode.DataObject).ToList();
							        foreach (OutputViewModel output in outputs)
							        {
								        if (output.Index == index)
								        {
									        newOutput = output;
									        break;
								        }
							        }
						        }
						        else
					            {
									// A record for a device that isn't attached is skipped, and
									// reading goes on.
									Log.Warn("Cannot locate the device to attach the output record to.");
								    continue;
						        }

						        // An index the device doesn't have stops the whole read, but
						        // outputs already applied stay changed.
						        if (newOutput == null)
						        {
							        ErrorHandler.ErrorMessage("Found an output for the " + theNode.Text + " device that can not be attached since the device does not have an input #" + index, ErrorTypes.CorruptedData, System.Reflection.MethodInfo.GetCurrentMethod().Name);
							        return false;
						        }
						        
						        // add zone if missing, ignore it if no zone
						        if (newRecord.Zone != uint.MaxValue &&
							        newRecord.Zone != 65535 &&
							        systemData.Zones.GetZone(newRecord.Zone) == null)
						        {
							        Log.Warn($"No zone with Id {newRecord.Zone} was found for dalriRio Output Id {newRecord.InputOutputId}. Creating a new one");
							        var zoneModel = new Zone.ZoneModel(newRecord.Zone, $"Zone {newRecord.Zone}");
							        systemData.Zones.AddZone(zoneModel, true);
						        }

						        // Both "no zone" markers load as 65535, so a file saved with
						        // 0xFFFFFFFF writes back as 65535.
						        if (newRecord.Zone == uint.MaxValue || newRecord.Zone == 65535)
						        {
							        newOutput.ZoneId = 65535;
						        }
						        else
						        {
							        newOutput.ZoneId = newRecord.Zone;
						        }
						       
						        //Attach the relevant thresholds and settings to the loaded output

                                switch (newRecord.OutputType)
						        {
									case FrescoFileUtilities.FirmwareOutputType.DalririoRelay:
								        newOutput.Threshold = newRecord.DalririoRelay.Threshhold;
								        newOutput.DalriRioRelay = newRecord.DalririoRelay.RelayType;
								        break;
							        case FrescoFileUtilities.FirmwareOutputType.DalririoDimmer:
							        case FrescoFileUtilities.FirmwareOutputType.DalririoLowVoltageDimmer:
								        newOutput.HighSet = newRecord.DalririoDimmer.HighSet;
								        newOutput.LowSet = newRecord.DalririoDimmer.LowSet;
								        newOutput.DalriRioDimmerCurve = newRecord.DalririoDimmer.DimmerCurve;
								        newOutput.DualZoneOffset = newRecord.DalririoDimmer.DualZoneOffset;
								        newOutput.FollowPhotocellMode = newRecord.DalririoDimmer.FollowPhotocellMode;
										newOutput.DimmerRateType = newRecord.DalririoDimmer.DimmingRate;
								        break;
							        case FrescoFileUtilities.FirmwareOutputType.Shade:
								        newOutput.AvSerial = newRecord.AVSerial;
								        break;
							        // An unknown type still keeps the zone set above, and reading
							        // goes on.
							        default:
								        //only dimmers, relays and shades make sense at this point
								        ErrorHandler.ErrorMessage("Unplanned output type found, type value is " + newRecord.OutputType + ".", ErrorTypes.FileError, System.Reflection.MethodInfo.GetCurrentMethod().Name);
								        break;
						        }
					        }
				        }
			        }
		        }
	        }
	        catch (IOException e)
	        {
				ErrorHandler.ErrorMessage("Error loading output file (" + pathAndFileName + ").", ErrorTypes.FileError, System.Reflection.MethodInfo.GetCurrentMethod().Name, e);
		        return false;
	        }

	        return true;
        }

		/// <summary>
		/// Returns the number of records written, or -1 on an IO error. A file with no records is
		/// deleted, so 0 means no file is left.
		/// </summary>
		internal static int WriteBinary(string pathAndFileName, HardwareNode clusterControllerNode, SystemDataModel systemData)
        {
            int returnValue = 0;

            //Save the current set of data out to the binary file
            try
            {
				//Make sure the folder exists
				Directory.CreateDirectory(Path.GetDirectoryName(pathAndFileName));

                // FileMode.Create truncates any file already there.
                using (BinaryWriter bw = new BinaryWriter(File.Open(pathAndFileName, FileMode.Create), System.Text.Encoding.ASCII))
                {
					//Write the Converter version number, the rest of the file depends on the version number
					bw.Write(ConverterVersion);

                    //Extract the output node(s) and convert to the binary format
                    if (clusterControllerNode.NodeType == Constants.HardwareNodeType.ZENROTROController)
                    {
                        // Only DalriRioDevice nodes under an dalriRio bus are written. Other bus types
                        // and node types are skipped.
                        foreach (HardwareNode busNode in clusterControllerNode.Nodes)
                        {
                            if (busNode.NodeType == Constants.HardwareNodeType.Bus &&
                                busNode.DataObject.Bus == Constants.BusTypes.dalriRio)
                            {
                                foreach (HardwareNode node in busNode.Nodes)
                                {
                                    if (node.NodeType == Constants.HardwareNodeType.DalriRioDevice)
                                    {
                                        returnValue += WriteOutput(bw, node, systemData);
                                    }
                                }
                            }
                        }
                    }
                    else if (clusterControllerNode.NodeType == Constants.HardwareNodeType.AVIController || 
                             clusterControllerNode.NodeType == Constants.HardwareNodeType.Button_Station)
                    {
						returnValue += WriteOutput(bw, clusterControllerNode, systemData);
                    }
                }

                //If no records were written, then remove the file - We don't need a no data file
                if (returnValue == 0)
                {
                    File.Delete(pathAndFileName);
                }
            }
            catch (IOException e)
            {
				ErrorHandler.ErrorMessage("Error writing version " + ConverterVersion + " output binary file (" + pathAndFileName + ").", ErrorTypes.FileError, System.Reflection.MethodInfo.GetCurrentMethod().Name, e);
                return -1;
            }
            
            //return the number of records written
            return returnValue;
        }

        /// <summary>
        /// Writes one record per output and returns how many were written.
        /// </summary>
        private static int WriteOutput(BinaryWriter bw, HardwareNode node, SystemDataModel systemData)
        {
            int returnValue = 0;

            //extract the device's outputs
            FirmwareDalriRioOutputStruct testStruct = new FirmwareDalriRioOutputStruct();
            IList<OutputViewModel> outputs = systemData.Outputs.GetOutputs(node.DataObject).ToList();
            foreach (OutputViewModel output in outputs)
            {
                //Build up the new binary structure
                if (node.NodeType == Constants.HardwareNodeType.AVIController)
                {   //This is an AVI controller, no sub devices, use the index directly, no encode with device id
                    // AVI outputs store the plain index with no device id encoded, while the
                    // reader decodes the device id on every record.
                    testStruct.InputOutputId = output.Index;
                }
                else
                {   //Encode the deviceId along with the idNumber into a single UInt32 value
                    testStruct.InputOutputId = FrescoFileUtilities.EncodeInputOutputId((byte)output.DeviceId, output.Index);
                }

                testStruct.Zone = output.ZoneId;
                if (output.OutputType == Constants.OutputTypeEnum.DalriRioRelay)
                {
                    testStruct.OutputType = FrescoFileUtilities.FirmwareOutputType.DalririoRelay;
                    testStruct.DalririoRelay.RelayType = output.DalriRioRelay;
                    // The casts to byte drop the high bits, so a threshold of 300 is stored as 44.
                    testStruct.DalririoRelay.Threshhold = (byte)output.Threshold;
                }
                else if (output.OutputType == Constants.OutputTypeEnum.DalriRioDimmer)
                {
                    testStruct.OutputType = FrescoFileUtilities.FirmwareOutputType.DalririoDimmer;
                    testStruct.DalririoDimmer.DimmerCurve = output.DalriRioDimmerCurve;
                    testStruct.DalririoDimmer.LowSet = (byte)output.LowSet;
                    testStruct.DalririoDimmer.HighSet = (byte)output.HighSet;
                    testStruct.DalririoDimmer.DualZoneOffset = output.DualZoneOffset;
                    testStruct.DalririoDimmer.FollowPhotocellMode = output.FollowPhotocellMode;
					testStruct.DalririoDimmer.DimmingRate = output.DimmerRateType;
                }
                else if (output.OutputType == Constants.OutputTypeEnum.DalriRioLowVoltageDimmer)
                {
	                testStruct.OutputType = FrescoFileUtilities.FirmwareOutputType.DalririoLowVoltageDimmer;
	                testStruct.DalririoDimmer.DimmerCurve = output.DalriRioDimmerCurve;
	                testStruct.DalririoDimmer.LowSet = (byte)output.LowSet;
	                testStruct.DalririoDimmer.HighSet = (byte)output.HighSet;
	                testStruct.DalririoDimmer.DualZoneOffset = output.DualZoneOffset;
	                testStruct.DalririoDimmer.FollowPhotocellMode = output.FollowPhotocellMode;
	                testStruct.DalririoDimmer.DimmingRate = output.DimmerRateType;
                }
                else if (output.OutputType == Constants.OutputTypeEnum.ShadeOutput)
                {
                    testStruct.OutputType = FrescoFileUtilities.FirmwareOutputType.Shade;
                    testStruct.AVSerial = output.AvSerial;
                }

                // Marshalled twice: first to get the bytes for the CRC, then again to put the CRC
                // into the buffer.
                byte[] buffer = new byte[Marshal.SizeOf(testStruct.GetType())];
                GCHandle pinStructure = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                Marshal.StructureToPtr(testStruct, pinStructure.AddrOfPinnedObject(), true); //'marshal' the C# structure into binary data
                // The CRC is computed over a buffer whose CRC field holds the previous record's
                // value, or zero for the first record.
                testStruct.CRC16 = FrescoFileUtilities.GetCRC16(buffer);
                Marshal.StructureToPtr(testStruct, pinStructure.AddrOfPinnedObject(), true); //'marshal' the C# structure into binary data

                //write the binary record to the file
                bw.Write(buffer, 0, buffer.Length); //write the binary data
                pinStructure.Free();
                returnValue++;
            }

            return returnValue;
        }
    }
}
