/*
 * Converts between a controller's dalriRio devices in the hardware tree and the nDevices.bin file.
 * ReadBinary parses the file into DalriRioDeviceModel nodes under the controller's dalriRio bus,
 * and WriteBinary walks those bus nodes back into records built by BuildOutputRecord. The file
 * holds a version byte, then a 16-bit length equal to each record's size minus two, then
 * fixed-size records laid out by FirmwareDalriRioDevicesStruct, whose photocell and GFX sections
 * share the same bytes. On reading, records are grouped by ParentSerial so that DC-to-DC panel and
 * ARP children hang under a parent node. On writing, ARP panels are skipped and only their
 * children are stored, and the reader rebuilds the ARP container from the shared parent serial.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Core;
using FrescoService.Utility;
using LanguageExt;
using MoreLinq;
using NLog;
using PC_Config_Software.App;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Utility;
using static LanguageExt.Prelude;
using static PC_Config_Software.Utility.ErrorHandler;

namespace PC_Config_Software.BinaryConverters.DalriRioDevices
{
    public static class DalriRioDeviceBinaryVer2b
    {
        /// <summary>
        /// Version byte that leads the file: WriteBinary writes it first, and ReadBinary rejects
        /// any file whose first byte differs.
        /// </summary>
        private const byte ConverterVersion = 2;

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns true only when no exception occurred and no record had a model missing from the
        /// library. A missing or empty file returns false with no message. Records with bad CRCs
        /// are reported and dropped, but they do not by themselves make the result false, and
        /// devices already added to the tree stay there even when false is returned.
        /// </summary>
        internal static bool ReadBinary(string path, HardwareNode controllerNode, SystemDataModel systemData)
        {
            var deviceFilePath = Path.Combine(path, "nDevices.bin");

            // This check comes before the file check, so a null controller is reported even when
            // no device file exists.
            if (controllerNode == null)
            {
                ErrorMessage("Error locating the controller that the dalriRio device is attached to.", ErrorTypes.FileError, $"{MethodBase.GetCurrentMethod().Name}", null,
                    TraceEventType.Error);
                return false;
            }

            if (!File.Exists(deviceFilePath))
            {
                return false;
            }

            // loadedWithErrors is set only for records whose model number has no library entry,
            // and badCrcCount numbers the CRC failures in their messages.
            var loadedWithErrors = false;
            var badCrcCount = 0;

            try
            {
                // The library is read once per call and serves both the per-record lookups and the
                // building of any virtual ARP node below.
                var library = DalriRioLibrary.ReadLibrary();
                // First throws when the controller has no dalriRio bus child, and the catch below
                // turns that into a file error and a false result.
                var bus = controllerNode.Children().First(child => child.NodeType == Constants.HardwareNodeType.Bus && child.DataObject.Bus == Constants.BusTypes.dalriRio);

                var models = new List<DalriRioDeviceModel>();

                // The using block disposes the reader and its stream on every exit, including the
                // early returns inside it.
                using (var deviceFile = new BinaryReader(File.Open(deviceFilePath, FileMode.Open, FileAccess.Read)))
                {
                    // An empty file has no version byte to read, so it is treated like a missing
                    // file.
                    if (deviceFile.BaseStream.Length < 1)
                    {
                        return false;
                    }

                    var binaryVersion = deviceFile.ReadByte();
                    if (binaryVersion != ConverterVersion)
                    {
                        ErrorMessage($"The dalriRio device file version is {binaryVersion}, expecting {ConverterVersion}.", ErrorTypes.IncompatibleVersion, $"{MethodBase.GetCurrentMethod().Name}", null,
                            TraceEventType.Error);
                        return false;
                    }

                    // The header value is each record's length minus two, since WriteBinary stores
                    // the struct size minus two plus any extra data size. Each record read below
                    // is therefore bytesToFollow + 2 bytes long.
                    var bytesToFollow = deviceFile.ReadInt16();
                    // The size of the known record layout; any bytes a record carries beyond this
                    // size are kept per device as UndefinedData.
                    var nLigthDevicesBinaryStructStart = Marshal.SizeOf(typeof(FirmwareDalriRioDevicesStruct));

                    // Each pass consumes exactly one record of bytesToFollow + 2 bytes, until the
                    // stream position reaches its end.
                    while (deviceFile.BaseStream.Position != deviceFile.BaseStream.Length)
                    {
                        var deviceBytes = deviceFile.ReadBytes(bytesToFollow + 2);
                        var device = FSUtility.StructFromBytes<FirmwareDalriRioDevicesStruct>(deviceBytes);

                        // To be valid, the record needs to have both an ID and a CRC
                        if (device.CRC16 == 0 || device.Id == 0)
                        {
                            continue;
                        }

                        // A mismatch pre-increments the counter, so each bad record gets its own
                        // number in the message (the third bad record reports #3), and the record
                        // is dropped.
                        if (device.CRC16 != FrescoFileUtilities.GetCRC16(deviceBytes))
                        {
                            ErrorMessage($"Error in CRC calculation in Device file for record #{++badCrcCount}", ErrorTypes.CorruptedData, $"{MethodBase.GetCurrentMethod().Name}", null,
                                TraceEventType.Error);
                            continue;
                        }

                        // A zero model number has no library entry to look up, so the record is
                        // skipped without a message.
                        if (device.ModelNumber == 0)
                        {
                            continue;
                        }

                        // When no library entry exists, the record is logged and flagged but the
                        // loop goes on, so the remaining devices still load.
                        var libraryItem = library.GetNode(device.ModelNumber);
                        if (libraryItem == null)
                        {
                            Log.Warn("Unable to find node in dalriRio library");
                            loadedWithErrors = true;
                            continue;
                        }

                        // CardNumberAndColumn packs the card number into its low seven bits and
                        // the column into its top bit, so a stored 0x85 reads as card 5, column 1.
                        // Each enum setting passes through DefaultIfNotDefined with the default
                        // for that setting.
                        var device1 = new DalriRioDeviceModel(libraryItem, controllerNode.DataObject.NetworkId, controllerNode.DataObject.ControllerId, device.Id, systemData, true)
                        {
                            SerialAddress = device.Serial,
                            MicrophonicsGracePeriod = device.MicrophonicsGracePeriod.DefaultIfNotDefined(FrescoFileUtilities.DalriRioMicrophonicsGracePeriod.Sixty),
                            RelayThrowDelay = device.RelayThrowDelay.DefaultIfNotDefined(FrescoFileUtilities.DalriRioRelayThrowDelay.FiftyMS),
                            BroadcastingPoles = device.Capabilities.BroadcastingPoles,
                            LowerColorTemperature = device.Capabilities.LowerColorTemperature,
                            UpperColorTemperature = device.Capabilities.UpperColorTemperature,
                            RelayPosition = device.Capabilities.RelayPosition,
                            CardNumber = (byte)(device.Capabilities.CardNumberAndColumn & 0x7Fu),
                            CardColumn = (byte)((device.Capabilities.CardNumberAndColumn & 0x80u) >> 7),
                            ParentSerial = device.Capabilities.ParentSerialNumber,
                            Supports = device.Capabilities.Supports
                        };

                        // The photocell and GFX sections overlay the same record bytes, so only
                        // the section matching the library item's IsGFX result is read into the
                        // model.
                        if (!libraryItem.IsGFX())
                        {
                            device1.SunlightDiscountFactor = device.FirmwareDalriRioPhotocell.SunlightDiscountFactor.DefaultIfNotDefined(FrescoFileUtilities.DalriRioSunlightDiscountValue.Three);
                            device1.PhotocellTransitionOn = device.FirmwareDalriRioPhotocell.PhotocellTransitionOn.DefaultIfNotDefined(FrescoFileUtilities.DalriRioPhotocellTransitionTime.FortyFiveSeconds);
                            device1.PhotocellTransitionOff = device.FirmwareDalriRioPhotocell.PhotocellTransitionOff.DefaultIfNotDefined(FrescoFileUtilities.DalriRioPhotocellTransitionTime.FortyFiveSeconds);
                            device1.AdcPhotocellOnOffEnabled = device.FirmwareDalriRioPhotocell.ADCPhotocellOnOffEnabled.DefaultIfNotDefined(FrescoFileUtilities.DalriRioADCPhotocellOnOffEnabled.Enabled);
                            device1.CloudDetection = device.FirmwareDalriRioPhotocell.CloudDetection.DefaultIfNotDefined(FrescoFileUtilities.DalriRioEnabledState.Disabled);
                            device1.PhotocellMode = device.FirmwareDalriRioPhotocell.PhotocellMode.DefaultIfNotDefined(FrescoFileUtilities.DalriRioPhotocellMode.OnOff);
                            device1.DualZonePhotocellMode = device.FirmwareDalriRioPhotocell.DualZonePhotocellMode.DefaultIfNotDefined(FrescoFileUtilities.DalriRioPhotocellDualZoneMode.Default);
                            device1.DualZoneOffPoint = device.FirmwareDalriRioPhotocell.DualZoneOffPoint.DefaultIfNotDefined(FrescoFileUtilities.DalriRioDualZoneOffPoint.OneHundedFiftyPercent);
                        }
                        else
                        {
                            device1.GfxPasswordProtection = device.FirmwareDalriRioGFX.PasswordProtection.DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxPasswordProtectionType.Never);
                            device1.ScreenBrightness = device.FirmwareDalriRioGFX.ActiveScreenBrightness.DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxActiveScreenBrightness.OneHundredPercent);
                            device1.IdleScreenBrightness = device.FirmwareDalriRioGFX.IdleScreenBrightness.DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxIdleScreenBrightness.ThirtyPercent);
                            device1.ScreenSaverMode = device.FirmwareDalriRioGFX.ScreenSaverMode.DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioScreenSaverMode.DalriRioLogo);
                            device1.BacklightTimeout = device.FirmwareDalriRioGFX.ScreenBacklightTimeout.DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout.FiveMinutes);
                            device1.ScreenSaverTimeout = device.FirmwareDalriRioGFX.ScreenSaverTimeout.DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout.ThreeMinutes);
                            device1.ScreenOffTimeout = device.FirmwareDalriRioGFX.SetupScreenTimeout.DefaultIfNotDefined(FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout.ThreeMinutes);
                        }

                        // A record longer than the struct carries trailing bytes, which are copied
                        // from offset sizeof(struct) into UndefinedData. For example, with a
                        // 39-byte struct and bytesToFollow of 41, each record is 43 bytes,
                        // undefinedDataBytes is 41 - 37 = 4, and bytes 39–42 are kept.
                        if (bytesToFollow > nLigthDevicesBinaryStructStart - 2)
                        {
                            var undefinedDataBytes = bytesToFollow - (nLigthDevicesBinaryStructStart - 2);
                            device1.UndefinedData = new byte[undefinedDataBytes];
                            Buffer.BlockCopy(deviceBytes, nLigthDevicesBinaryStructStart, device1.UndefinedData, 0, undefinedDataBytes);
                        }
                        else if (Constants.CreatePhatFiles)
                        {
                            // With CreatePhatFiles set, a device whose record has no trailing
                            // bytes gets this fixed nine-byte UndefinedData instead.
                            device1.UndefinedData = new byte[]
                            {
                                0x50, 0x68, 0x61, 0x74, 0X20, 0x46, 0x69, 0x6C, 0x65
                            };
                        }

                        models.Add(device1);
                    }
                }

                // create fake ARP devices that are simply containers for non-arp child device so we can save the arps back to file properly
                // and the children won't be orphaned
                var kvList = models.GroupBy(s => s.ParentSerial).SelectMany(models =>
                {
                    // Partition splits the group into DC-to-DC panels and the rest. The first
                    // panel becomes the parent node and the non-panel models become its children.
                    if (models.Any(s => s.IsDc2DcPanel))
                    {
                        return Seq1(models.Partition(s=>s.IsDc2DcPanel).MapFirst(s=> new HardwareNode(s.First())));
                    }

                    // A group holding an ARP panel or relay with a nonzero parent serial goes
                    // under an ARP node. That node is either an existing DalriRioDevice node on
                    // the bus whose ParentSerial equals the group key, or else a new virtual one.
                    if (models.Any(s => (s.IsArpPanel || s.IsArpRelay) && s.ParentSerial != 0))
                    {
                        // This Find runs while OrderBy in the loop below buffers all of kvList,
                        // before any node from this load is added to the bus, so it can only match
                        // nodes that were already there.
                        var existingArp =
                            bus.Nodes.Children().Find(searchNode =>
                                searchNode.NodeType == Constants.HardwareNodeType.DalriRioDevice &&
                                ((DalriRioDeviceModel) searchNode.DataObject).ParentSerial == models.Key)
                                .IfNone(() =>
                                {
                                    // MinBy returns the models with the lowest DeviceId and First
                                    // takes one of them, so the virtual ARP reuses that device ID.
                                    var firstNode = models.MinBy(x => x.DeviceId).First();
                                    var arpLibItem = library.GetNodeByModelId("526");

                                    // SerialAddress and ParentSerial are both set to the group's
                                    // parent serial, so the new node carries the same ParentSerial
                                    // its children were grouped by.
                                    var newArp = new HardwareNode(new DalriRioDeviceModel(arpLibItem)
                                    {
                                        Name = "ARP-NLT",
                                        DeviceName = "ARP-NLT",
                                        LibraryKey = "526",
                                        NetworkId = firstNode.NetworkId,
                                        ControllerId = firstNode.ControllerId,
                                        Bus = Constants.BusTypes.dalriRio,
                                        DeviceId = firstNode.DeviceId,
                                        DefaultNamePreamble = arpLibItem.Name,
                                        HardwareType = Constants.HardwareNodeType.DalriRioDevice,
                                        SerialAddress = firstNode.ParentSerial,
                                        ParentSerial = firstNode.ParentSerial,
                                        IsVirtual = true
                                    });
                                    newArp.SetDisplayName();
                                    return newArp;
                                });
                        
                        // Every model in the group, relays and any others alike, becomes a child
                        // of that ARP node.
                        return Seq1((existingArp, models.AsEnumerable()));
                    }

                    // With no panel or parented ARP device in the group, each model stands alone
                    // as a parent with no children.
                    return models.Select(s => (new HardwareNode(s), Enumerable.Empty<DalriRioDeviceModel>()));
                });

                // Parents are added in DeviceId order and each parent's children in DeviceId
                // order, so the tree order depends on neither the file order nor the grouping.
                foreach (var (parent, dataObjects) in kvList.OrderBy(s => s.Item1.DataObject.DeviceId))
                {
                    systemData.HardwareNodes.AddHardwareNode(bus, parent);

                    foreach (var child in dataObjects.OrderBy(s => s.DeviceId))
                    {
                        var childNode = new HardwareNode(child);
                        parent.Nodes.Add(childNode);

                        if (child.IsArpRelay)
                        {
                            // A relay child is labelled by its relay position, so position 3 shows
                            // as "Relay 3", and the same text is stored as the model's
                            // DefaultNamePreamble.
                            childNode.Text = child.DefaultNamePreamble = "Relay " + child.RelayPosition;
                            // The suffix is recomputed after each relay from all children added so
                            // far, as Count - Count / 8 with integer division: 4 children give -4,
                            // 8 give -7 and 16 give -14.
                            parent.DataObject.Name = $"{parent.DataObject.DefaultName}-{parent.Nodes.Count - parent.Nodes.Count / 8}";
                        }
                    }
                }

                // Unknown model numbers make the call return false, even though the recognised
                // devices have already been added to the tree.
                if (loadedWithErrors)
                {
                    ErrorMessage("Some devices could not be identified and have been skipped.", ErrorTypes.LibraryEntryMissingError, $"{MethodBase.GetCurrentMethod().Name}", null,
                        TraceEventType.Error);

                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage($"Error loading binary device file ({deviceFilePath}).", ErrorTypes.FileError, $"{MethodBase.GetCurrentMethod().Name}", ex,
                    TraceEventType.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the number of device records written, or -1 when writing throws. extraDataSize
        /// is added to the header length and passed along with every record, so a reader takes each
        /// record as the struct plus extraDataSize bytes.
        /// </summary>
        internal static int WriteBinary(string path, HardwareNode clusterControllerNode, ushort extraDataSize)
        {
            var deviceFilePath = Path.Combine(path, "nDevices.bin");
            var somethingBadHappened            = false;
            var devicesLoaded                   = 0;

            try
            {
                // CreateDirectory does nothing when the directory already exists, and
                // FileMode.Create then overwrites any earlier file.
                Directory.CreateDirectory(path);

                using (var deviceFile = new BinaryWriter(File.Open(deviceFilePath, FileMode.Create)))
                {
                    // ConverterVersion is a byte constant, so this writes exactly one byte.
                    deviceFile.Write(ConverterVersion);

                    // The header length is the struct size minus two plus extraDataSize. For
                    // example, a 39-byte struct with 4 extra bytes writes 41, and ReadBinary then
                    // reads 43-byte records.
                    var bytesFollowing = (short) (Marshal.SizeOf(typeof(FirmwareDalriRioDevicesStruct)) - 2);

                    deviceFile.Write((short) (bytesFollowing + extraDataSize));

                    // Only the controller's dalriRio bus children are written, and nodes on any
                    // other bus or of any other type are skipped.
                    foreach (HardwareNode node in clusterControllerNode.Nodes)
                    {
                        if (node.NodeType != Constants.HardwareNodeType.Bus ||
                            node.DataObject.Bus != Constants.BusTypes.dalriRio)
                        {
                            continue;
                        }

                        foreach (HardwareNode node2 in node.Nodes)
                        {
                            if (node2.NodeType != Constants.HardwareNodeType.DalriRioDevice)
                            {
                                continue;
                            }

                            var device = (DalriRioDeviceModel) node2.DataObject;

                            // A DC-to-DC panel is written together with its children. An ARP panel
                            // itself is not written, only its children, because ReadBinary
                            // rebuilds the ARP container from their ParentSerial. Any other device
                            // is written alone.
                            IEnumerable<HardwareNode> childDevices = device.IsDc2DcPanel ? Seq1(node2).Concat(node2.Children()) :
                                device.IsArpPanel ? node2.Children() :
                                Seq1(node2);

                            foreach (var dalriRioChild in childDevices.ComponentsOfType<DalriRioDeviceModel>())
                            {
                                // The record built from the model is handed to BytesFromStruct
                                // together with the model's UndefinedData and extraDataSize, and
                                // the returned bytes are written as they are.
                                var bytesToWrite = FSUtility.BytesFromStruct(BuildOutputRecord(dalriRioChild),
                                    dalriRioChild.UndefinedData,
                                    extraDataSize);
                                deviceFile.Write(bytesToWrite, 0, bytesToWrite.Length);
                                devicesLoaded++;
                            }
                        }
                    }
                }

                // A file with only the header is removed, so a controller with no dalriRio devices
                // leaves no device file behind.
                if (devicesLoaded == 0)
                {
                    File.Delete(deviceFilePath);
                }
            }
            catch (Exception ex)
            {
                ErrorMessage($"Error writing binary device file ({deviceFilePath}).", ErrorTypes.FileError, $"{MethodBase.GetCurrentMethod().Name}", ex, TraceEventType.Error);
                return -1;
            }

            if (somethingBadHappened)
            {
                ErrorMessage("Some devices could not be identified and have been skipped.", ErrorTypes.LibraryEntryMissingError, $"{MethodBase.GetCurrentMethod().Name}", null,
                    TraceEventType.Error);
                return -1;
            }

            return devicesLoaded;
        }

        /// <summary>
        /// Starts from a zeroed struct, so CRC16, TrackingPoles, and any overlay bytes the chosen
        /// section does not set stay zero here.
        /// </summary>
        private static FirmwareDalriRioDevicesStruct BuildOutputRecord(DalriRioDeviceModel dalririo)
        {
            FirmwareDalriRioDevicesStruct newDeviceStruct = default;
            // The byte cast keeps only the low eight bits of DeviceId.
            newDeviceStruct.Id = (byte) dalririo.DeviceId;
            // LibraryKey must be a decimal number, since Convert.ToUInt32 throws on any other text
            // and WriteBinary's catch then returns -1. A null key gives 0, which ReadBinary skips
            // as ModelNumber 0.
            newDeviceStruct.ModelNumber = Convert.ToUInt32(dalririo.LibraryKey);
            newDeviceStruct.Serial = dalririo.SerialAddress;
            newDeviceStruct.MicrophonicsGracePeriod = dalririo.MicrophonicsGracePeriod;
            newDeviceStruct.RelayThrowDelay = dalririo.RelayThrowDelay;

            newDeviceStruct.Capabilities.BroadcastingPoles = dalririo.BroadcastingPoles;
            newDeviceStruct.Capabilities.LowerColorTemperature = dalririo.LowerColorTemperature;
            newDeviceStruct.Capabilities.UpperColorTemperature = dalririo.UpperColorTemperature;
            newDeviceStruct.Capabilities.RelayPosition = dalririo.RelayPosition;
            // Packs the card number into the low seven bits and the column into bit 7, the reverse
            // of ReadBinary: card 5 in column 1 gives 0x05 + 0x80 = 0x85.
            newDeviceStruct.Capabilities.CardNumberAndColumn = (byte) (dalririo.CardNumber & 0x7F);
            newDeviceStruct.Capabilities.CardNumberAndColumn += (byte) ((dalririo.CardColumn & 0x1) << 7);
            newDeviceStruct.Capabilities.ParentSerialNumber = dalririo.ParentSerial;
            newDeviceStruct.Capabilities.Supports = dalririo.Supports;

            // Only the section matching IsGFX is filled, because the photocell and GFX sections
            // occupy the same bytes of the record.
            if (!dalririo.LibraryNode.IsGFX())
            {
                newDeviceStruct.FirmwareDalriRioPhotocell.SunlightDiscountFactor = dalririo.SunlightDiscountFactor;
                newDeviceStruct.FirmwareDalriRioPhotocell.PhotocellTransitionOn = dalririo.PhotocellTransitionOn;
                newDeviceStruct.FirmwareDalriRioPhotocell.PhotocellTransitionOff = dalririo.PhotocellTransitionOff;
                newDeviceStruct.FirmwareDalriRioPhotocell.ADCPhotocellOnOffEnabled = dalririo.AdcPhotocellOnOffEnabled;
                newDeviceStruct.FirmwareDalriRioPhotocell.CloudDetection = dalririo.CloudDetection;
                newDeviceStruct.FirmwareDalriRioPhotocell.PhotocellMode = dalririo.PhotocellMode;
                newDeviceStruct.FirmwareDalriRioPhotocell.DualZonePhotocellMode = dalririo.DualZonePhotocellMode;
                newDeviceStruct.FirmwareDalriRioPhotocell.DualZoneOffPoint = dalririo.DualZoneOffPoint;
            }
            else
            {
                newDeviceStruct.FirmwareDalriRioGFX.ScreenSaverMode = dalririo.ScreenSaverMode;
                newDeviceStruct.FirmwareDalriRioGFX.ActiveScreenBrightness = dalririo.ScreenBrightness;
                newDeviceStruct.FirmwareDalriRioGFX.ScreenSaverTimeout = dalririo.ScreenSaverTimeout;
                newDeviceStruct.FirmwareDalriRioGFX.ScreenBacklightTimeout = dalririo.BacklightTimeout;
                newDeviceStruct.FirmwareDalriRioGFX.IdleScreenBrightness = dalririo.IdleScreenBrightness;
                newDeviceStruct.FirmwareDalriRioGFX.SetupScreenTimeout = dalririo.ScreenOffTimeout;
                newDeviceStruct.FirmwareDalriRioGFX.PasswordProtection = dalririo.GfxPasswordProtection;
            }

            return newDeviceStruct;
        }

        /// <summary>
        /// Explicit offsets pin the on-file layout byte for byte. The photocell and GFX sections
        /// both start at offset 11, and the next field sits at 19, so the offsets reserve bytes
        /// 11–18 for whichever section applies.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        internal struct FirmwareDalriRioDevicesStruct : ICrc
        {
            [FieldOffset(0)] public ushort CRC16;
            [FieldOffset(2)] public byte Id;
            [FieldOffset(3)] public uint ModelNumber;
            [FieldOffset(7)] public uint Serial;

            [FieldOffset(11)] public FirmwareDalriRioPhotocellStruct FirmwareDalriRioPhotocell;
            [FieldOffset(11)] public FirmwareDalriRioGFXStruct FirmwareDalriRioGFX;

            [FieldOffset(19)] public FrescoFileUtilities.DalriRioMicrophonicsGracePeriod MicrophonicsGracePeriod;
            [FieldOffset(20)] public FrescoFileUtilities.DalriRioRelayThrowDelay RelayThrowDelay; 

            [FieldOffset(21)] public FirmwareDalriRioCapabilities Capabilities;

            /// <summary>
            /// Exposes CRC16 through ICrc, so reading or setting CRC touches the same two bytes at
            /// offset 0.
            /// </summary>
            public ushort CRC
            {
                get => CRC16;
                set => CRC16 = value;
            }
        }

        /// <summary>
        /// Sequential layout with Pack = 1 places these settings back to back from offset 11, in
        /// the order declared.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDalriRioPhotocellStruct
        {
            public FrescoFileUtilities.DalriRioSunlightDiscountValue SunlightDiscountFactor;
            public FrescoFileUtilities.DalriRioPhotocellTransitionTime PhotocellTransitionOn;
            public FrescoFileUtilities.DalriRioPhotocellTransitionTime PhotocellTransitionOff;
            public FrescoFileUtilities.DalriRioADCPhotocellOnOffEnabled ADCPhotocellOnOffEnabled;
            public FrescoFileUtilities.DalriRioEnabledState CloudDetection;
            public FrescoFileUtilities.DalriRioPhotocellMode PhotocellMode;
            public FrescoFileUtilities.DalriRioPhotocellDualZoneMode DualZonePhotocellMode;
            public FrescoFileUtilities.DalriRioDualZoneOffPoint DualZoneOffPoint;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDalriRioGFXStruct
        {
            public FrescoFileUtilities.FirmwareDalriRioScreenSaverMode ScreenSaverMode;

            public FrescoFileUtilities.FirmwareDalriRioGfxActiveScreenBrightness ActiveScreenBrightness;

            public FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout
                ScreenSaverTimeout;

            public FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout
                ScreenBacklightTimeout;

            public FrescoFileUtilities.FirmwareDalriRioGfxIdleScreenBrightness IdleScreenBrightness;

            public FrescoFileUtilities.FirmwareDalriRioGfxScreenTimeout SetupScreenTimeout;

            public FrescoFileUtilities.FirmwareDalriRioGfxPasswordProtectionType
                PasswordProtection;

            /// <summary>
            /// Filler is never set by BuildOutputRecord, so it keeps the zero of the default struct
            /// whenever the GFX section is written.
            /// </summary>
            public byte Filler;
        }

        /// <summary>
        /// Capabilities sits at offset 21 and, with Pack = 1, takes 18 bytes: six single bytes, a
        /// four-byte ParentSerialNumber at 27 and an eight-byte Supports at 31, ending at byte 39.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareDalriRioCapabilities
        {
            public byte TrackingPoles;
            public byte BroadcastingPoles;
            public byte LowerColorTemperature;
            public byte UpperColorTemperature;
            public byte RelayPosition;
            public byte CardNumberAndColumn;
            public uint ParentSerialNumber;
            public ulong Supports;
        }
    }
}
