using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using PC_Config_Software.App;
using PC_Config_Software.Utility;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Zone;
using PC_Config_Software.Zone.ViewModel;
using static PC_Config_Software.Utility.FrescoFileUtilities;

namespace PC_Config_Software.BinaryConverters.DalriRioInputs
{
    /// <summary>
    /// This class is used to convert input data to and from binary
    /// </summary>
    public static class DalriRioInputBinaryVer2a
    {
        /// <summary>NLog logger</summary>
        private static NLog.Logger Log { get; } = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Used with binary files for firmware as a union
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDalriRioButtonInputsStruct
        {
            public byte Pad1;
            public FirmwareControlAttributeType ControlAttributeType;
        };

        /// <summary>
        /// Used with binary files for firmware as a union
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareFrescoButtonStruct
        {
            public byte BackLight;
            public FirmwareControlAttributeType ControlAttributeType;
        };

        /// <summary>
        /// Used with binary files for firmware as a union
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDalriRioDaylightStruct
        {
            public DalriRioPhotocellSetPoint Setpoint;
            public byte Pad1;
        }

        /// <summary>
        /// Used with binary files for firmware as a union
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDalriRioOccInputsStruct
        {
            public FirmwareOccupancyModes OccMode;
            public byte Sensitivity;
        }

        /// <summary>
        /// Used with binary files for firmware
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        internal struct FirmwareDalriRioInputsStruct
        {
            [FieldOffset(0)] public ushort CRC16;                       //Optional
            [FieldOffset(2)] public uint InputOutputId;                 //low byte = ID to the dalriRio device, Upper 3 bytes = Input #
            [FieldOffset(6)] public FirmwareInputType InputType;
            [FieldOffset(7)] public byte Attribute;
            [FieldOffset(8)] public uint ControlId;                     //Variable depending on Attribute (Id, Group, or Zone)
            [FieldOffset(12)] public Constants.OccupancyTimeout OccTimeOut;
            [FieldOffset(12)] public ushort TimeoutInMinutes;           //Timeout for non-default action (aux occupany sensor). 0 indicates no timeout
            [FieldOffset(14)] public byte Warn;                         //MSB = 1 if dim, 0 if blink
            [FieldOffset(16)] public FirmwareDalriRioButtonInputsStruct FirmwareDalriRioInputs;
            [FieldOffset(16)] public FirmwareDalriRioOccInputsStruct FirmwareDalriRioOccInputs;
            [FieldOffset(16)] public FirmwareDalriRioDaylightStruct FirmwareDalriRioDaylightInputs;
            [FieldOffset(16)] public FirmwareFrescoButtonStruct FirmwareFrescoButton;
            [FieldOffset(16)] public byte Backlight;
        };

        /// <summary>Version for this binary file</summary>
        private const byte ConverterVersion = 2;

        /// <summary>
        /// Read a Binary Version 2 file.
        /// </summary>
        /// <param name="pathAndFile">String filename to read</param>
        /// <param name="systemData">SystemData object to update</param>
        /// <param name="controllerNode">HardwareNode handle to the Controller</param>
        internal static bool ReadBinary(string pathAndFile, HardwareNode controllerNode, SystemDataModel systemData)
        {
            uint errorCount = 0;

            InputViewModel inputIn = null;

            if (controllerNode == null) {
                ErrorHandler.ErrorMessage(
                    "Controller is missing.",
                    ErrorTypes.MissingData,
                    System.Reflection.MethodBase.GetCurrentMethod().Name);
                return false;
            }

            if (!File.Exists(pathAndFile))
                return false;                                                           //No input file found.

            try
            {
                using (BinaryReader br = new BinaryReader(File.Open(pathAndFile, FileMode.Open, FileAccess.Read)))
                {
                    if ((br.BaseStream.Length < 1))
                        return false;

                    byte fileVersion = br.ReadByte();
                    if (fileVersion < ConverterVersion)
                    {
                        ErrorHandler.ErrorMessage(
                            $"The Inputs file version is {fileVersion}, expecting {ConverterVersion}.",
                            ErrorTypes.IncompatibleVersion,
                            System.Reflection.MethodBase.GetCurrentMethod().Name);
                        return false;
                    }

                    Int16 recordLength = br.ReadInt16();                                    //Header length
                    int structSize = Marshal.SizeOf(typeof(FirmwareDalriRioInputsStruct));    //Length of the header

                    if (recordLength < (structSize - 2))
                    {
                        ErrorHandler.ErrorMessage(
                            $"The Inputs file record length is {recordLength}, expecting at least {structSize - 2}.",
                            ErrorTypes.CorruptedData,
                            System.Reflection.MethodBase.GetCurrentMethod().Name);
                        return false;
                    }

                    while (br.BaseStream.Position != br.BaseStream.Length)
                    {
                        errorCount++;
                        byte[] globalsData = br.ReadBytes(recordLength + 2);
                        if (globalsData.Length < (recordLength + 2))
                        {
                            ErrorHandler.ErrorMessage(
                                "Incomplete record in input file for record #" + errorCount,
                                ErrorTypes.CorruptedData,
                                System.Reflection.MethodBase.GetCurrentMethod().Name);
                            break;
                        }
                        var pinnedPacket = GCHandle.Alloc(globalsData, GCHandleType.Pinned);
                        var inputIdentity = (FirmwareDalriRioInputsStruct) Marshal.PtrToStructure(pinnedPacket.AddrOfPinnedObject(),typeof(FirmwareDalriRioInputsStruct));
                        pinnedPacket.Free();

                        //Skip over virgin data
                        if ((inputIdentity.InputOutputId == 0) || (inputIdentity.InputType == 0) || (inputIdentity.CRC16 == 0))
                            continue;

                        if (inputIdentity.CRC16 != FrescoFileUtilities.GetCRC16(globalsData))
                        {
                            ErrorHandler.ErrorMessage(
                                "Error in CRC calculation in input file for record #" + errorCount,
                                ErrorTypes.CorruptedData,
                                System.Reflection.MethodBase.GetCurrentMethod().Name);
                            continue;
                        }

                        byte deviceId = 0;
                        uint inputId = 0;
                        HardwareNode node; 

                        if (controllerNode.NodeType == Constants.HardwareNodeType.ZENROTROController)
                        {
                            deviceId = FrescoFileUtilities.DecodeDeviceId(inputIdentity.InputOutputId);
                            inputId = FrescoFileUtilities.DecodeObjectId(inputIdentity.InputOutputId);

                            node = controllerNode.GetAttachedDevice(Constants.BusTypes.dalriRio, deviceId);
                        }
                        else
                        {
                            if (controllerNode.NodeType == Constants.HardwareNodeType.AVIController)
                                inputId = FrescoFileUtilities.DecodeObjectId(inputIdentity.InputOutputId);
                            else
                                inputId = inputIdentity.InputOutputId;
                            node = controllerNode;
                        }

                        inputIn = null;
                        if (node != null)
                        {
                            foreach(InputViewModel i in systemData.Inputs.GetInputs(node.DataObject))
                            {
                                if(i.InputIndex == inputId)
                                {
                                    inputIn = i;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            Log.Warn("Cannot locate the device to attach the input record to.");
                            return false;
                        }

                        if (inputIn == null)
                        {
                            ErrorHandler.ErrorMessage(
                                "Found an input for the " + node.Text + " device that can not be attached since the device does not have an input #" + inputId,
                                ErrorTypes.CorruptedData,
                                System.Reflection.MethodBase.GetCurrentMethod().Name);
                            return false;
                        }

                        //Validate that if the input is created for a group, we have a group or create it
                        if ((inputIdentity.Attribute & 0x0F) == (byte)FirmwareControlType2.Group)
                        {
                            var groupGuid = systemData.Groups.GetGroup(inputIdentity.ControlId);
                            if(groupGuid == null)
                            {
                                var newGroup = new PC_Config_Software.Group.ViewModel.GroupViewModel(inputIdentity.ControlId, $"Group {inputIdentity.ControlId.ToString()}");
                                systemData.AddGroup(newGroup, true);
                            }
                        }
                        else if ((inputIdentity.Attribute & 0x0F) == (byte)FirmwareControlType2.Zone)
                        {
                            var zoneGuid = systemData.Zones.GetZone(inputIdentity.ControlId);
                            if (zoneGuid == null)
                            {
                                Log.Warn($"No zone with Id {inputIdentity.ControlId} was found for dalriRio Input Id {inputIdentity.InputOutputId}. Creating a new one");
                                var newZone = new ZoneModel(inputIdentity.ControlId, $"Zone {inputIdentity.ControlId.ToString()}");
                                systemData.Zones.AddZone(newZone, true);
                            }
                        }
                       
                        inputIn.ControlType = (FirmwareControlType2) unchecked((byte) (inputIdentity.Attribute & 0x0F));
                        inputIn.ButtonType = (FirmwareButtonType2) unchecked ((byte) ((inputIdentity.Attribute & 0xF0) >> 4));

                        if (((byte)(inputIdentity.Attribute & 0x0F) == (byte) FirmwareControlType2.Scene) || ((byte) (inputIdentity.Attribute & 0x0F) == (byte) FirmwareControlType2.Channel))
                        {
                            inputIn.RoomId = FrescoFileUtilities.DecodeControllerRoom(inputIdentity.ControlId);
                            inputIn.ObjectId = FrescoFileUtilities.DecodeTargetId(inputIdentity.ControlId); 
                        }
                        else
                        {
                            inputIn.ObjectId = inputIdentity.ControlId;
                        }

                        inputIn.SwitchType = inputIdentity.InputType;
                        inputIn.WarnTime = (byte)(inputIdentity.Warn & 0x7F);
                        if ((inputIdentity.Warn & 0x80) != 0)
                            inputIn.WarningType = WarningType.Dim;
                        else
                            inputIn.WarningType = WarningType.Blink;
                        switch (inputIdentity.InputType)
                        {
                            case FirmwareInputType.dalriRioInput:
                            case FirmwareInputType.dalriRioScene:
                                inputIn.ControlAttributeType = inputIdentity.FirmwareDalriRioInputs.ControlAttributeType;
                                inputIn.TimeoutInMinutes = inputIdentity.TimeoutInMinutes;
                                break;
                            case FirmwareInputType.dalriRioOccupancySensor:
                                if (inputIdentity.FirmwareDalriRioOccInputs.OccMode == FirmwareOccupancyModes.OCC_ACTION_MANUAL_ON)
                                    inputIn.OccupancyMode = Constants.OccupancyModes.OCC_ACTION_MANUAL_ON;
                                else
                                    inputIn.OccupancyMode = Constants.OccupancyModes.OCC_ACTION_AUTO_ON;
                                inputIn.OccSensitivity = inputIdentity.FirmwareDalriRioOccInputs.Sensitivity;
                                inputIn.OccupancyTimeout = Constants.FixOccupancyTimeoutEnumValue((ushort)inputIdentity.OccTimeOut);
                                break;
                            case FirmwareInputType.dalriRioDaylight:
                                inputIn.Setpoint = inputIdentity.FirmwareDalriRioDaylightInputs.Setpoint;
                                inputIn.TimeoutInMinutes = inputIdentity.TimeoutInMinutes;
                                break;
                            case FirmwareInputType.Input:
                                inputIn.Backlight = inputIdentity.Backlight;
                                inputIn.ControlAttributeType = inputIdentity.FirmwareDalriRioInputs.ControlAttributeType;
                                inputIn.TimeoutInMinutes = inputIdentity.TimeoutInMinutes;
                                break;
                            case FirmwareInputType.DryContact:
                                inputIn.ControlAttributeType = inputIdentity.FirmwareDalriRioInputs.ControlAttributeType;
                                inputIn.TimeoutInMinutes = inputIdentity.TimeoutInMinutes;
                                break;
                            default:
                                ErrorHandler.ErrorMessage(
                                    "Unplanned input type found, index value is " + inputIdentity.InputType + ".",
                                    ErrorTypes.FileError,
                                    System.Reflection.MethodBase.GetCurrentMethod().Name);
                                break;
                        }

                        if (recordLength > (structSize - 2))
                        {
                            var unknownDataLength = recordLength - (structSize - 2);
                            inputIn.UndefinedData = new byte[unknownDataLength];
                            System.Buffer.BlockCopy(globalsData, structSize, inputIn.UndefinedData, 0, unknownDataLength);
                        }
                        else if (Constants.CreatePhatFiles)
                            inputIn.UndefinedData = new byte[] { 80, 104, 97, 116, 32, 70, 105, 108, 101 };  // "Phat File" in UTF8
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage("Error loading input file (" + pathAndFile + ").", ErrorTypes.FileError, 
                    System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Convert FirmWare structure to Native type and save to a file
        /// </summary>
        /// <param name="pathAndFile">File's pathname</param>
        /// <param name="controllerNode">HardwareNode for the controller to be saved</param>
        internal static int WriteBinary(string pathAndFile, HardwareNode controllerNode, ushort extraDataSize, SystemDataModel systemData)
        {
            int outputCount = 0;

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(pathAndFile));
                using (BinaryWriter bw = new BinaryWriter(File.Open(pathAndFile, FileMode.Create)))
                {
                    bw.Write(ConverterVersion);                                                             //Version field for future
                    short recordLength = (short)(Marshal.SizeOf(typeof(FirmwareDalriRioInputsStruct)) - 2);   //Length of data - Must be Int16.

                    bw.Write((Int16) (recordLength + extraDataSize));                                      //Firmware record length field

                    if (controllerNode.NodeType == Constants.HardwareNodeType.ZENROTROController)
                    {
                        foreach (HardwareNode busNode in controllerNode.Nodes)                              //Go through all buses on this controller
                        {
                            if (busNode.NodeType == Constants.HardwareNodeType.Bus && busNode.DataObject.Bus == Constants.BusTypes.dalriRio)
                            {
                                foreach (HardwareNode deviceNode in busNode.Nodes)                            //Go through all devices on this bus
                                {
                                    if (deviceNode.NodeType == Constants.HardwareNodeType.DalriRioDevice)
                                        outputCount += WriteInputs(bw, deviceNode, extraDataSize, systemData);
                                }
                            }
                        }
                    }
                    else if (controllerNode.NodeType == Constants.HardwareNodeType.AVIController || controllerNode.NodeType == Constants.HardwareNodeType.Button_Station)
                    {
                        outputCount += WriteInputs(bw, controllerNode, extraDataSize, systemData);
                    }
                }

                if (outputCount == 0)       //If there were no inputs, remove this file
                    File.Delete(pathAndFile);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage("Error writing input file (" + pathAndFile + ").",
                    ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                return -1;
            }

            return (outputCount);
        }

        /// <summary>
        /// Write one dalriRio InputOutput set to the binary file 
        /// </summary>
        /// <param name="bw">Binary Writer bin file handle</param>
        /// <param name="node">HardwareNode for Device to have the InputOutput written to the file</param>
        /// <param name="extraDataLength">length of undefined data to append to this block</param>
        /// <param name="systemData">System data</param>
        /// <returns>Number of devices written</returns>
        private static int WriteInputs(BinaryWriter bw, HardwareNode node, int extraDataLength, SystemDataModel systemData)
        {
            int count = 0;
            FirmwareDalriRioInputsStruct input = new FirmwareDalriRioInputsStruct();

            foreach(InputViewModel inputIn in systemData.Inputs.GetInputs(node.DataObject))
            {
                if ((inputIn.ControlType == FirmwareControlType2.Channel) || (inputIn.ControlType == FirmwareControlType2.Scene))
                {
                    input.ControlId = FrescoFileUtilities.EncodeDalriRioInputIdAndRoom((byte)inputIn.ObjectId, inputIn.RoomId);
                }
                else
                {
                    input.ControlId = inputIn.ObjectId;
                }

                if (node.NodeType == Constants.HardwareNodeType.Button_Station)
                    input.InputOutputId = inputIn.InputIndex;
                else
                    input.InputOutputId = FrescoFileUtilities.EncodeInputOutputId((byte)node.DataObject.DeviceId, inputIn.InputIndex);

                input.InputType = inputIn.SwitchType;
                input.Warn = inputIn.WarnTime;
                if (inputIn.WarningType == WarningType.Dim)
                    input.Warn |= 0x80;

                input.Attribute = (byte)((byte)inputIn.ControlType & 0x0F);
                input.Attribute += (byte)(((byte)inputIn.ButtonType << 4) & 0xF0);

                if (inputIn.SwitchType == FirmwareInputType.Input)
                {
                    input.Backlight = inputIn.Backlight;
                    input.FirmwareDalriRioInputs.ControlAttributeType = inputIn.ControlAttributeType;
                    input.TimeoutInMinutes = inputIn.TimeoutInMinutes;
                }
                else if (inputIn.SwitchType == FirmwareInputType.DryContact)
                {
                    input.FirmwareDalriRioInputs.ControlAttributeType = inputIn.ControlAttributeType;
                    input.TimeoutInMinutes = inputIn.TimeoutInMinutes;
                }
                else if ((inputIn.SwitchType == FirmwareInputType.dalriRioInput) || (inputIn.SwitchType == FirmwareInputType.dalriRioScene))
                {
                    input.FirmwareDalriRioInputs.ControlAttributeType = inputIn.ControlAttributeType;
                    input.TimeoutInMinutes = inputIn.TimeoutInMinutes;
                }
                else if (inputIn.SwitchType == FirmwareInputType.dalriRioOccupancySensor)
                {
                    if (inputIn.OccupancyMode == Constants.OccupancyModes.OCC_ACTION_MANUAL_ON)
                        input.FirmwareDalriRioOccInputs.OccMode = FirmwareOccupancyModes.OCC_ACTION_MANUAL_ON;
                    else
                        input.FirmwareDalriRioOccInputs.OccMode = FirmwareOccupancyModes.OCC_ACTION_AUTO_ON;
                    input.FirmwareDalriRioOccInputs.Sensitivity = (byte)inputIn.OccSensitivity;
                    input.OccTimeOut = inputIn.OccupancyTimeout;
                }
                else if (inputIn.SwitchType == FirmwareInputType.dalriRioDaylight)
                {
                    input.FirmwareDalriRioDaylightInputs.Setpoint = inputIn.Setpoint;
                    input.TimeoutInMinutes = inputIn.TimeoutInMinutes;
                }
                else
                {
                    ErrorHandler.ErrorMessage(
                        "Unplanned input type found, " + input.InputType + " is not a known type for this version.  This may indicate out of date firmware.",
                        ErrorTypes.FileError,
                        System.Reflection.MethodBase.GetCurrentMethod().Name);
                    input.InputType = FirmwareInputType.Invalid;
                }

                //Allocate enough space for struct + extraData + data
                byte[] inputOutputBuff = new byte[Marshal.SizeOf(input.GetType()) + extraDataLength];

                var pinnedPacket = GCHandle.Alloc(inputOutputBuff, GCHandleType.Pinned);

                Marshal.StructureToPtr(input, pinnedPacket.AddrOfPinnedObject(), true);

                if (inputIn.UndefinedData != null)
                    System.Buffer.BlockCopy(inputIn.UndefinedData, 0, inputOutputBuff, Marshal.SizeOf(input.GetType()),
                        Math.Min(inputIn.UndefinedData.Length, extraDataLength));

                input.CRC16 = GetCRC16(inputOutputBuff);
                Marshal.StructureToPtr(input, pinnedPacket.AddrOfPinnedObject(), true);

                bw.Write(inputOutputBuff, 0, inputOutputBuff.Length);
                pinnedPacket.Free();

                count++;
            }
            return count;
        }
    }
}
