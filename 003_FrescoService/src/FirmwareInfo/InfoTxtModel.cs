/*
 * Parses a text file of key:value lines into properties that describe a firmware build. These are
 * its version string with the parsed hardware and numeric versions, a hexadecimal serial id, two
 * optional library versions, and a version byte plus record size for each of many data files.
 * ReadFile creates an instance, runs ReadInfoFile on it and returns null when that reports false.
 * ReadInfoFile passes the FIRMWARE value through ParseFrescoVersion, which is public and static so
 * other code can split a version string the same way. Any property the file does not mention keeps
 * its default.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using LanguageExt;
using NLog;
using static LanguageExt.Prelude;

namespace FrescoService.FirmwareInfo
{
    /// <summary>
    /// Represents the INFO.txt prepared by part of the ZENROTRO firmware image
    /// and later used to update the device.
    /// </summary>
    public class InfoTxtModel
    {
        // Member Variables
        public uint SerialID { get; private set; } = 0xFFFFFFFF;
        /// <summary>
        /// Holds the raw FIRMWARE value, and stays empty when the file has no such key.
        /// </summary>
        public string FirmwareVersion { get; private set; } = String.Empty;
        /// <summary>
        /// Stays 0.0 until a FIRMWARE line parses successfully.
        /// </summary>
        public Version NumericFirmwareVersion {get; private set;} = new Version(0, 0);

        /// <summary>
        /// Set to Some only when an NLIB line carries a value that Version.TryParse accepts. An
        /// unparsable value stores None.
        /// </summary>
        public Option<Version> DalriRioLibraryVersion { get; private set; }
        public Option<Version> DmxLibraryVersion { get; private set; }

        /// <summary>
        /// Each data-file key fills one version and record-size pair. The size stays 0 when the
        /// line has no part after a comma.
        /// </summary>
        public byte DalriRioOutputVersion  { get; private set; }
        public ushort DalriRioOutputRecordSize { get; private set; }
        public byte DalriRioInputVersion { get; private set; }
        public ushort DalriRioInputRecordSize { get; private set; }
        public byte DalriRioDeviceVersion { get; private set; }
        public ushort DalriRioDeviceRecordSize { get; private set; }
        public byte GroupsFileVersion { get; private set; }
        public ushort GroupsFileRecordSize { get; private set; }
        public byte ZonesFileVersion { get; private set; }
        public ushort ZonesFileRecordSize { get; private set; }
        public byte ControllersFileVersion { get; private set; }
        public ushort ControllersRecordSize { get; private set; }
        public byte NamesFileVersion { get; private set; }
        public ushort NamesFileRecordSize { get; private set; }
        public byte SchedulesFileVersion { get; private set; }
        public ushort SchedulesFileRecordSize { get; private set; }
        public byte EventsFileVersion { get; private set; }
        public ushort EventsFileRecordSize { get; private set; }
        public byte RoomFileVersion { get; private set; }
        public ushort RoomFileRecordSize { get; private set; }
        public byte SettingsFileVersion { get; private set; }
        public ushort SettingsFileRecordSize { get; private set; }
        public byte DMXFileVersion { get; private set; }
        public ushort DMXFileRecordSize { get; private set; }
        public byte BACnetDeviceFileVersion { get; private set; }
        public ushort BACnetDeviceFileRecordSize { get; private set; }
        public byte BACnetDeviceInputFileVersion { get; private set; }
        public ushort BACnetDeviceInputFileRecordSize { get; private set; }
        public byte BACnetDeviceOutputFileVersion { get; private set; }
        public ushort BACnetDeviceOutputFileRecordSize { get; private set; }
        public byte UsersFileVersion { get; private set; }
        public ushort UsersFileRecordSize { get; private set; }
        public byte AstroFileVersion { get; private set; }
        public ushort AstroFileRecordSize { get; private set; }
        /// <summary>
        /// These are ushort, but ReadInfoFile fills their versions through Convert.ToByte. So only
        /// values 0 to 255 are accepted; larger values throw.
        /// </summary>
        public ushort BACNetFileVersion { get; private set; }
        public ushort BACNetFileRecordSize { get; private set; }
        public ushort ADRConfigFileVersion { get; private set; }
        public ushort ADRConfigFileRecordSize { get; private set; }
        public ushort ADRObjectsFileVersion { get; private set; }
        public ushort ADRObjectsFileRecordSize { get; private set; }
        public byte ChannelsFileVersion { get; private set; }
        public ushort ChannelsFileRecordSize { get; private set; }
        public byte ScenesFileVersion { get; private set; }
        public ushort ScenesFileRecordSize { get; private set; }

        /// <summary>
        /// Hardware version 12 and above counts as Vybrid. For example, FR12... gives true and
        /// FR11... gives false.
        /// </summary>
        public bool IsVybrid => HardwareVersion >=12;
        /// <summary>
        /// Taken from the one or two digits after FR in the FIRMWARE value, and 0 until that line
        /// is read.
        /// </summary>
        public uint HardwareVersion { get; private set; }

        // Member Functions.
        //     ==================
        //     public: Functions.
        //     ==================
        //     =============================================
        //     ReadInfoFile(String Path) : Read File Handler
        //     =============================================
        public bool ReadInfoFile(String infoFile)
        {
            try
            {
                // A missing file only logs a warning and returns false, without throwing.
                if (File.Exists(infoFile) == false)
                {
                    Log.Warn("Can not locate info.txt file. (" + infoFile + ")");
                    return false;
                }
                // Open the info.txt file.
                using (StreamReader sr = new StreamReader(infoFile))
                {
                    // While there is still something to read.
                    String theLine;
                    while ((theLine = sr.ReadLine()) != null)
                    {
                        theLine = theLine.Trim();

                        // After trimming, lines of two characters or fewer are skipped. Longer
                        // lines without a colon are skipped by the token check below.
                        if (theLine.Length > 2) // No use even trying less than 3 chars
                        {
                            // The split count of 2 keeps any later colons inside the value. The
                            // key is not trimmed, so a space before the colon stops it from
                            // matching any case below.
                            string[] tokens = theLine.Split(new[] { ':' }, 2);
                            if (tokens.Length == 2)
                            {
                                string keyToken = tokens[0];
                                string valueToken = tokens[1];
                                ushort recordSize = 0;

                                // Only the first comma separates the record size. For example,
                                // GROUPS:2,16 yields version 2 and record size 16. A size that is
                                // not a number or is above 65535 makes Convert.ToUInt16 throw, and
                                // that exception is not caught below.
                                tokens = valueToken.Split(new[] { ',' }, 2);
                                if (tokens.Length == 2)
                                {
                                    valueToken = tokens[0];
                                    recordSize = Convert.ToUInt16(tokens[1]);
                                }

                                // Keys match regardless of letter case, and unknown keys are
                                // ignored. If a key repeats, the later line overwrites the earlier
                                // values.
                                switch (keyToken.ToUpper())
                                {
                                    case "FIRMWARE":
                                        // The raw string is stored before parsing, so it stays set
                                        // even when the parse below fails and throws.
                                        FirmwareVersion = valueToken;
                                        (uint hwversion, string stable, Version version)? versionResult = ParseFrescoVersion(valueToken);
                                        if (versionResult.HasValue) 
                                        {
                                            HardwareVersion = versionResult.Value.hwversion;
                                            NumericFirmwareVersion = versionResult.Value.version;
                                        }
                                        else
                                        {
                                            // FileFormatException is a FormatException, not an
                                            // IOException, so it escapes the catch below and
                                            // reaches ReadFile's caller instead of producing null.
                                            // Properties filled by earlier lines stay set on the
                                            // instance.
                                            throw new FileFormatException(new Uri(infoFile, UriKind.RelativeOrAbsolute), $"Unexpected Fresco Version string {valueToken} in file");
                                        }
                                        break;
                                    // A short key and a path-style key both fill the same pair.
                                    // The same holds for outputs and inputs below.
                                    case "DEVICES":
                                    case @"BIN/LOCAL/NDEVICES.BIN":
                                        this.DalriRioDeviceVersion = Convert.ToByte(valueToken);
                                        this.DalriRioDeviceRecordSize = recordSize;
                                        break;
                                    case "OUTPUTS":
                                    case @"BIN/LOCAL/NOUTPUTS.BIN":
                                        this.DalriRioOutputVersion = Convert.ToByte(valueToken);
                                        this.DalriRioOutputRecordSize = recordSize;
                                        break;
                                    case "INPUTS":
                                    case @"BIN/LOCAL/NINPUTS.BIN":
                                        this.DalriRioInputVersion = Convert.ToByte(valueToken);
                                        this.DalriRioInputRecordSize = recordSize;
                                        break;
                                    case "DMX":
                                        this.DMXFileVersion = Convert.ToByte(valueToken);
                                        this.DMXFileRecordSize = recordSize;
                                        break;
                                    case "BACNET_DEVICES":
                                        this.BACnetDeviceFileVersion = Convert.ToByte(valueToken);
                                        this.BACnetDeviceFileRecordSize = recordSize;
                                        break;
                                    case "BACNET_INPUTS":
                                        this.BACnetDeviceInputFileVersion = Convert.ToByte(valueToken);
                                        this.BACnetDeviceInputFileRecordSize = recordSize;
                                        break;
                                    case "BACNET_OUTPUTS":
                                        this.BACnetDeviceOutputFileVersion = Convert.ToByte(valueToken);
                                        this.BACnetDeviceOutputFileRecordSize = recordSize;
                                        break;
                                    case "CONTROLLERS":
                                        this.ControllersFileVersion = Convert.ToByte(valueToken);
                                        this.ControllersRecordSize = recordSize;
                                        break;
                                    case "GROUPS":
                                        this.GroupsFileVersion = Convert.ToByte(valueToken);
                                        this.GroupsFileRecordSize = recordSize;
                                        break;
                                    case "ZONES":
                                        this.ZonesFileVersion = Convert.ToByte(valueToken);
                                        this.ZonesFileRecordSize = recordSize;
                                        break;
                                    case "ROOMS":
                                        this.RoomFileVersion = Convert.ToByte(valueToken);
                                        this.RoomFileRecordSize = recordSize;
                                        break;
                                    case "SCHEDULES":
                                        this.SchedulesFileVersion = Convert.ToByte(valueToken);
                                        this.SchedulesFileRecordSize = recordSize;
                                        break;
                                    case "EVENTS":
                                        this.EventsFileVersion = Convert.ToByte(valueToken);
                                        this.EventsFileRecordSize = recordSize;
                                        break;
                                    case "SETTINGS":
                                        this.SettingsFileVersion = Convert.ToByte(valueToken);
                                        this.SettingsFileRecordSize = recordSize;
                                        break;
                                    case "NAMES":
                                        this.NamesFileVersion = Convert.ToByte(valueToken);
                                        this.NamesFileRecordSize = recordSize;
                                        break;
                                    case "SCENES":
                                        this.ScenesFileVersion = Convert.ToByte(valueToken);
                                        this.ScenesFileRecordSize = recordSize;
                                        break;
                                    case "CHANNELS":
                                        this.ChannelsFileVersion = Convert.ToByte(valueToken);
                                        this.ChannelsFileRecordSize = recordSize;
                                        break;
                                    case "ASTRO":
                                        this.AstroFileVersion = Convert.ToByte(valueToken);
                                        this.AstroFileRecordSize = recordSize;
                                        break;
                                    case "BACNET":
                                        // The version is converted to a byte even though the
                                        // property is ushort. The same holds for the two ADR keys
                                        // below.
                                        this.BACNetFileVersion = Convert.ToByte(valueToken);
                                        this.BACNetFileRecordSize = recordSize;
                                        break;
                                    case "ADR_OBJECTS":
                                        this.ADRObjectsFileVersion = Convert.ToByte(valueToken);
                                        this.ADRObjectsFileRecordSize = recordSize;
                                        break;
                                    case "ADR_CONFIG":
                                        this.ADRConfigFileVersion = Convert.ToByte(valueToken);
                                        this.ADRConfigFileRecordSize = recordSize;
                                        break;
                                    case "USERS":
                                        this.UsersFileVersion = Convert.ToByte(valueToken);
                                        this.UsersFileRecordSize = recordSize;
                                        break;
                                    case "SERIAL_ID":
                                        // The serial id is read as hexadecimal, so 00A1 gives 161.
                                        // When the key is absent, the default 0xFFFFFFFF remains.
                                        this.SerialID = Convert.ToUInt32(valueToken, 16);
                                        break;
                                    case "NLIB":
                                        // A library version that cannot be parsed becomes None
                                        // instead of throwing, unlike the data-file keys, which
                                        // throw on bad numbers.
                                        DalriRioLibraryVersion = Version.TryParse(valueToken, out var nlibVersion) ? Some(nlibVersion) : None;
                                        break;
                                    case "DMXLIB":
                                        DmxLibraryVersion = Version.TryParse(valueToken, out var dmxlibVersion) ? Some(dmxlibVersion) : None;
                                        break;
                                }
                            }
                        }
                    }
                }

                // True only means every line was read without an exception. Keys the file omits
                // keep their defaults.
                return true;
            }
            catch (IOException xIO)
            {
                // Only I/O failures are caught here. Number-format, overflow and
                // FileFormatException errors from the parsing above propagate.
                Log.Warn(xIO, $"Error reading INFO.TXT file. ({infoFile})");
            }
            return false;
        }

        public static InfoTxtModel ReadFile(String infoFile)
        {
            var instance = new InfoTxtModel();
            var success = instance.ReadInfoFile(infoFile);

            // Null means the file was missing or an IOException occurred. Parse errors do not
            // produce null; they surface as exceptions.
            return !success ? null : instance;
        }

        /// <summary>
        /// Matches FR, then one or two digits, then one non-digit character, then digits and dots.
        /// For example, FR12B3.4.5 gives hwversion 12, stable B and version 3.4.5. It returns null
        /// if the pattern fails or the trailing part is not a valid Version. Examples are FR12B3,
        /// where a lone number has no minor part, and FR12B1.2.3.4.5, which has too many parts.
        /// </summary>
        public static (uint hwversion, string stable, Version version)? ParseFrescoVersion(string maybeVersion)
        {
            var match = Regex.Match(maybeVersion, @"^FR(?<hwversion>[\d]{1,2})(?<stable>[\D])(?<version>[\d\.]+)$");
            if (match.Success && Version.TryParse(match.Groups["version"].Value, out var version))
            {
                // At most two digits are captured, so this parse cannot overflow a uint.
                uint hwversion = uint.Parse(match.Groups["hwversion"].Value);
                var stable = match.Groups["stable"].Value;
                return (hwversion, stable, version);
            }
            else
            {
                return null;
            }
        }


        /// <value>
        /// Static: Class Local Instance Holder for commonly used Loggers.
        /// </value>
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();
    }
}
