/*
 * Reads the Info.txt file in a given folder and keeps what it declares: a firmware string with a
 * numeric version taken from it, a hexadecimal serial ID, and a version byte and record size for
 * each of a set of data files. ReadInfoFile is the only method that fills these values. Every
 * property is read-only from outside except SerialID, so callers construct the model, call
 * ReadInfoFile, check its bool result and then read the properties. Each line is "SECTION:value"
 * or "SECTION:value,recordSize", matched by section name in any case. A missing or unreadable file
 * is reported through ErrorHandler and returned as false.
 */
using System;
using System.IO;
using System.Reflection;
using PC_Config_Software.Utility;


namespace PC_Config_Software.FirmwareInfo
{
    public class InfoTxtModel
    {

        /// <summary>
        /// SerialID stays at UInt32.MaxValue until a SERIAL_ID line is parsed. Every version and
        /// size field starts at zero, and the numeric firmware version starts at 0.0.
        /// </summary>
        public InfoTxtModel()
        {
            SerialID = UInt32.MaxValue;
        }

        /// <summary>
        /// Set by ReadInfoFile from a SERIAL_ID line read as hexadecimal; callers can also set it.
        /// </summary>
        public uint SerialID { get; set; }

        /// <summary>
        /// Keeps this default text until a FIRMWARE line replaces it with the raw text after the
        /// colon, which may still begin with a space.
        /// </summary>
        string firmwareVersion = "FR10X103.18";
        public string FirmwareVersion
        {
            get { return firmwareVersion; }
        }

        /// <summary>
        /// Starts at 0.0 and is set only by a FIRMWARE line, so it does not follow the default
        /// firmware string above.
        /// </summary>
        System.Version numericFirmwareVersion = new System.Version(0, 0);
        public System.Version NumericFirmwareVersion
        {
            get { return numericFirmwareVersion; }
        }

        /// <summary>
        /// Each version and record-size pair below is set from one line of Info.txt. The version
        /// byte comes from the text between the colon and the first comma after it, and the record
        /// size from the text after that comma. The record size is 0 when the line has no comma,
        /// and both stay 0 when no matching line is read.
        /// </summary>
        byte dalririoOutputVersion;
        public byte DalriRioOutputVersion
        {
            get { return dalririoOutputVersion; }
        }
        
        ushort dalririoOutputRecordSize;
        public ushort DalriRioOutputRecordSize
        {
            get { return dalririoOutputRecordSize; }
        }

        byte dalririoInputVersion;
        public byte DalriRioInputVersion
        {
            get { return dalririoInputVersion; }
        }

        ushort dalririoInputRecordSize;
        public ushort DalriRioInputRecordSize
        {
            get { return dalririoInputRecordSize; }
        }

        byte dalririoDeviceVersion;
        public byte DalriRioDeviceVersion
        {
            get { return dalririoDeviceVersion; }
        }

        ushort dalririoDeviceRecordSize;
        public ushort DalriRioDeviceRecordSize
        {
            get { return dalririoDeviceRecordSize; }
        }

        byte scenesFileVersion;
        public byte ScenesFileVersion
        {
            get { return scenesFileVersion; }
        }

        ushort scenesFileRecordSize;
        public ushort ScenesFileRecordSize
        {
            get { return scenesFileRecordSize; }
        }

        byte channelsFileVersion;
        public byte ChannelsFileVersion
        {
            get { return channelsFileVersion; }
        }

        ushort channelsFileRecordSize;
        public ushort ChannelsFileRecordSize
        {
            get { return channelsFileRecordSize; }
        }
        
        byte groupsFileVersion;
        public byte GroupsFileVersion
        {
            get { return groupsFileVersion; }
        }

        ushort groupsFileRecordSize;
        public ushort GroupsFileRecordSize
        {
            get { return groupsFileRecordSize; }
        }

        byte zonesFileVersion;
        public byte ZonesFileVersion
        {
            get { return zonesFileVersion; }
        }

        ushort zonesFileRecordSize;
        public ushort ZonesFileRecordSize
        {
            get { return zonesFileRecordSize; }
        }

        byte namesFileVersion;
        public byte NamesFileVersion
        {
            get { return namesFileVersion; }
        }

        ushort namesFileRecordSize;
        public ushort NamesFileRecordSize
        {
            get { return namesFileRecordSize; }
        }

        byte schedulesFileVersion;
        public byte SchedulesFileVersion
        {
            get { return schedulesFileVersion; }
        }

        ushort schedulesFileRecordSize;
        public ushort SchedulesFileRecordSize
        {
            get { return schedulesFileRecordSize; }
        }

        byte eventsFileVersion;
        public byte EventsFileVersion
        {
            get { return eventsFileVersion; }
        }

        ushort eventsFileRecordSize;
        public ushort EventsFileRecordSize
        {
            get { return eventsFileRecordSize; }
        }

        byte roomFileVersion;
        public byte RoomFileVersion
        {
            get { return roomFileVersion; }
        }

        ushort roomFileRecordSize;
        public ushort RoomFileRecordSize
        {
            get { return roomFileRecordSize; }
        }

        byte settingsFileVersion;
        public byte SettingsFileVersion
        {
            get { return settingsFileVersion; }
        }

        ushort settingsFileRecordSize;
        public ushort SettingsFileRecordSize
        {
            get { return settingsFileRecordSize; }
        }

        byte astroFileVersion;
        public byte AstroFileVersion
        {
            get { return astroFileVersion; }
        }

        ushort astroFileRecordSize;
        public ushort AstroFileRecordSize
        {
            get { return astroFileRecordSize; }
        }

        byte bacnetFileVersion;
        /// <summary>
        /// The byte field is returned widened to ushort, unlike the other version properties.
        /// </summary>
        public ushort BACNetFileVersion
        {
            get { return bacnetFileVersion; }
        }

        ushort bacnetFileRecordSize;
        public ushort BACNetFileRecordSize
        {
            get { return bacnetFileRecordSize; }
        }

        byte dmxFileVersion;
        public byte DMXFileVersion
        {
            get { return dmxFileVersion; }
        }

        ushort dmxFileRecordSize;
        public ushort DMXFileRecordSize
        {
            get { return dmxFileRecordSize; }
        }

        byte controllersFileVersion;
        public byte ControllersFileVersion
        {
            get { return controllersFileVersion; }
        }

        ushort controllersRecordSize;
        public ushort ControllersRecordSize
        {
            get { return controllersRecordSize; }
        }

        byte usersFileVersion;
        public byte UsersFileVersion
        {
            get { return usersFileVersion; }
        }

        ushort usersFileRecordSize;
        public ushort UsersFileRecordSize
        {
            get { return usersFileRecordSize; }
        }

        /// <summary>
        /// Opens path\Info.txt and applies each recognised line to the fields, returning true once
        /// every line has been read. A missing file and an IOException while reading are reported
        /// through ErrorHandler and return false. Parse errors from Convert or Version are not
        /// caught here and reach the caller, and lines before the bad one have already been applied
        /// by then. Reading again on the same instance overwrites only the values named in the new
        /// file.
        /// </summary>
        public bool ReadInfoFile(string path)
        {
            try
            {
                string filename = Path.Combine(path, "Info.txt");
                if (!File.Exists(filename))
                {
                    ErrorHandler.ErrorMessage("Can not locate info.txt file. (" + filename + ")", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name);
                    return false;
                }

                using (StreamReader sr = new StreamReader(filename))
                {
                    string text;
                    while ((text = sr.ReadLine()) != null)
                    {
                        // Trimming removes surrounding whitespace first, so blank lines and lines
                        // of two characters or fewer are skipped. The shortest usable line, such
                        // as "A:1", has three.
                        text = text.Trim();
                        if (text.Length <= 2)
                        {
                            continue;
                        }

                        string value;
                        // The comma is searched for only after the colon, so a comma in the
                        // section name cannot split the value; for "SCENES:3,128", index is 6 and
                        // commaIndex is 8.
                        int index = text.IndexOf(":");
                        int commaIndex = index >= 0 ? text.IndexOf(",", index) : -1;

                        // A line with no colon (-1) or with the colon first (0) has no section
                        // name and is ignored.
                        if (index <= 0) continue;
                        string section = text.Substring(0, index);

                        // Stays 0 when the line has no comma after the colon.
                        UInt16 recordSize = 0;

                        // For "SCENES:3,128" the value is the one character "3" from index 7, and
                        // "128" becomes the record size. Convert.ToUInt16 throws on empty or
                        // non-numeric text after the comma, or on a number above 65535.
                        if (commaIndex > index)
                        {
                            value = text.Substring(index + 1, commaIndex - index - 1);
                            recordSize = Convert.ToUInt16(text.Substring(commaIndex + 1));
                        }
                        else
                        {
                            // Without a comma the rest of the line is the value, so
                            // "SERIAL_ID:00A1" gives "00A1".
                            value = text.Substring(index + 1);
                        }

                        // The section is upper-cased before comparison, so names match in any
                        // case, and a later line for the same section overwrites an earlier one.
                        switch (section.ToUpper())
                        {
                            case "FIRMWARE":
                                firmwareVersion = value;
                                // FR10
                                int fr10Pos = value.ToUpper().IndexOf("FR10");
                                // Drops everything up to and including the first "FR10", found in
                                // any case, then removes every character that is not a digit or a
                                // dot, so "FR10v2.5" becomes "2.5" and Version 2.5. System.Version
                                // needs at least two dot-separated parts, so a value such as
                                // "FR10v2", or one with no digits, throws. If "FR10" is absent,
                                // IndexOf gives -1 and the substring starts at index 3.
                                numericFirmwareVersion = new Version(System.Text.RegularExpressions.Regex.Replace(value.Substring(fr10Pos + "FR10".Length), "[^0-9.]", string.Empty));
                                break;
                            // The short name and the BIN/LOCAL path are accepted alike for
                            // devices, outputs and inputs.
                            case "DEVICES":
                            case "BIN/LOCAL/NDEVICES.BIN":
                                // Convert.ToByte reads decimal text from 0 to 255 and allows
                                // surrounding spaces, so "OUTPUTS: 4" gives 4; other text throws
                                // out of this method.
                                dalririoDeviceVersion = Convert.ToByte(value);  
                                dalririoDeviceRecordSize = recordSize;
                                break;
                            case "OUTPUTS":
                            case "BIN/LOCAL/NOUTPUTS.BIN":
                                dalririoOutputVersion = Convert.ToByte(value);  
                                dalririoOutputRecordSize = recordSize;
                                break;
                            case "INPUTS":
                            case "BIN/LOCAL/NINPUTS.BIN":
                                dalririoInputVersion = Convert.ToByte(value);                                
                                dalririoInputRecordSize = recordSize;
                                break;
                            case "DMX":
                                dmxFileVersion = Convert.ToByte(value);
                                dmxFileRecordSize = recordSize;
                                break;
                            case "CONTROLLERS":
                                controllersFileVersion = Convert.ToByte(value);
                                controllersRecordSize = recordSize;
                                break;
                            case "GROUPS":
                                groupsFileVersion = Convert.ToByte(value);
                                groupsFileRecordSize = recordSize;
                                break;
                            case "ZONES":
                                zonesFileVersion = Convert.ToByte(value);
                                zonesFileRecordSize = recordSize;
                                break;
                            case "ROOMS":
                                roomFileVersion = Convert.ToByte(value);
                                roomFileRecordSize = recordSize;
                                break;
                            case "SCHEDULES":
                                schedulesFileVersion = Convert.ToByte(value);
                                schedulesFileRecordSize = recordSize;
                                break;
                            case "EVENTS":
                                eventsFileVersion = Convert.ToByte(value);
                                eventsFileRecordSize = recordSize;
                                break;
                            case "SETTINGS":
                                settingsFileVersion = Convert.ToByte(value);
                                settingsFileRecordSize = recordSize;
                                break;
                            case "NAMES":
                                namesFileVersion = Convert.ToByte(value);
                                namesFileRecordSize = recordSize;
                                break;
                            case "SCENES":
                                scenesFileVersion = Convert.ToByte(value);
                                scenesFileRecordSize = recordSize;
                                break;
                            case "CHANNELS":
                                channelsFileVersion = Convert.ToByte(value);
                                channelsFileRecordSize = recordSize;
                                break;
                            case "ASTRO":
                                astroFileVersion = Convert.ToByte(value);
                                astroFileRecordSize = recordSize;
                                break;
                            case "BACNET":
                                bacnetFileVersion = Convert.ToByte(value);
                                bacnetFileRecordSize = recordSize;
                                break;
                            case "USERS":
                                usersFileVersion = Convert.ToByte(value);
                                usersFileRecordSize = recordSize;
                                break;
                            case "SERIAL_ID":
                                // Parsed as base 16, so "SERIAL_ID:00A1" sets 161.
                                SerialID = Convert.ToUInt32(value, 16);
                                break;
                            default:
                                // Not a path we care about
                                break;
                        }
                    }

                    return true;
                }
            }
            catch (IOException e)
            {
                ErrorHandler.ErrorMessage("Error reading INFO.TXT file. (" + path + "Settings.bin)", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e);
                return false;
            }
        }
    }
}
