/*
 * Drives reading and writing of all schedule files by version. Reading walks the numbered folders
 * under Area and, for area 0 only, loads the SCH*.BIN event files, then ASSIGN.BIN, then
 * SPDAY.BIN, each through the converter that matches the version found in the file. Writing picks
 * the event and assignment converters from the firmware's schedules file version. Unless that
 * version is unsupported, it also writes the special day file and sums the counts the writers
 * return.
 */
using System;
using System.IO;
using System.Reflection;
using PC_Config_Software.App;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.Schedules
{
    public static class SchedulesBinaryIO
    {
        public static bool ReadBinary(string path, SystemDataModel systemData)
        {
            if (Directory.Exists(Path.Combine(path, "Area")))
            {
                foreach (var dir in Directory.GetDirectories(Path.Combine(path, "Area")))
                {
                    var str = new DirectoryInfo(dir).Name;
	                int areaNumber;
                    if (int.TryParse(str, out areaNumber))
                    {
                        // Folders other than area 0, or without a Schedule subfolder, are parsed
                        // but skipped.
                        if (Directory.Exists(dir + @"\Schedule") && areaNumber == 0)
                        {
                            var scheduleFiles = Directory.GetFiles(dir + @"\Schedule", "SCH*.BIN");
                            // Event files load in culture-invariant string order, so SCH10.BIN
                            // comes before SCH2.BIN.
                            Array.Sort(scheduleFiles, StringComparer.InvariantCulture);
                            foreach (var file in scheduleFiles)
                            {
                                var version = FrescoFileUtilities.GetVersionNumber(file);
                                switch (version)
                                {
                                    // A version of -100 is passed over with no read and no error.
                                    // Versions 0 and 1 share the version 0 reader.
                                    case -100:
                                        break;
                                    case 0:
                                    case 1:
                                        ScheduleEventsBinaryVer0.ReadBinary(file, systemData);
                                        break;
                                    case 2:
                                        ScheduleEventsBinaryVer2.ReadBinary(file, systemData);
                                        break;
                                    // An unsupported event file version aborts the whole read with
                                    // false. Files already read stay in the system data, and
                                    // assignments and special days are not read.
                                    default:
                                        ErrorHandler.ErrorMessage("Unsupported file version (" + version + "), can not read schedule file",
                                            ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, null);
                                        return false;
                                }
                            }

                            // Events are read first so that each assignment can find its schedule
                            // through GetSchedule by event list ID.
                            var version2 = FrescoFileUtilities.GetVersionNumber(dir + @"\Schedule", "ASSIGN.BIN");
                            switch (version2)
                            {
                                case -100:
                                    break;
                                case 0:
                                case 1:
                                    ScheduleAssignmentsBinaryVer0.ReadBinary(dir + @"\Schedule", systemData);
                                    break;
                                case 2:
                                    ScheduleAssignmentsBinaryVer2.ReadBinary(dir + @"\Schedule", systemData);
                                    break;
                                default:
                                    ErrorHandler.ErrorMessage("Unsupported file version (" + version2 + "), can not read schedule assignment file",
                                        ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, null);
                                    return false;
                            }



                            // The special day file is read whatever the assignment version was,
                            // and its result is not checked.
                            ScheduleExceptionDayBinaryVer0.ReadBinary(Path.Combine(dir, "Schedule"), systemData);

                        }
                    }
                    else
                    {
                        // A non-numeric folder name is reported, but the other folders are still
                        // read and the method still returns true.
                        ErrorHandler.ErrorMessage("Invalid area number (" + str + "), unable to read schedule files",
                            ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, null);
                    }
                }
            }
            return true;
        }

        public static int WriteBinary(string path, SystemDataModel systemData, FrescoService.FirmwareInfo.InfoTxtModel infoTxt)
        {
            var count = 0;
            {
                // For version 2, both writers' extra data sizes come from the same
                // SchedulesFileRecordSize, each measured against its own struct.
                switch (infoTxt.SchedulesFileVersion)
                {
                    case 0:
                    case 1:
                        count += ScheduleEventsBinaryVer0.WriteBinary(path, systemData);          
                        count += ScheduleAssignmentsBinaryVer0.WriteBinary(path, systemData);
                        break;
                    case 2:
                        count += ScheduleEventsBinaryVer2.WriteBinary(path, systemData, FrescoFileUtilities.UnknownDataSize<ScheduleEventsBinaryVer2.FirmwareScheduleEventStruct>(infoTxt.SchedulesFileRecordSize), infoTxt);
                        count += ScheduleAssignmentsBinaryVer2.WriteBinary(path, systemData, FrescoFileUtilities.UnknownDataSize<ScheduleAssignmentsBinaryVer2.FirmwareScheduleAssignmentStruct>(infoTxt.SchedulesFileRecordSize));
                        break;
                    default:
                        ErrorHandler.ErrorMessage("Unsupported Firmware version (" + infoTxt.SchedulesFileVersion + "), can not write schedule assignment file",
                            ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, null);
                        return -1;
                }
                     
            }
            // Adds the special day writer's 1 or -1 to the record counts gathered above.
            count += ScheduleExceptionDayBinaryVer0.WriteBinary(path, systemData);
            return count;
        }
    }
}
