/*
 * Reads and writes schedule event files in the version-0 layout: a version byte followed by
 * fixed-size records, each mapped onto FirmwareScheduleEventStruct with a CRC16 in its first two
 * bytes. ReadBinary takes the full path of one SCHnn.BIN file and derives the schedule number from
 * the digits in its name. It then adds that schedule, with its CRC-valid events sorted by time, to
 * systemData.Schedules.ScheduleCollection. WriteBinary does the reverse for every schedule,
 * writing one file per schedule into each area's Schedule folder and naming it from ScheduleID so
 * the reader can recover the number.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using PC_Config_Software.App;
using PC_Config_Software.Schedule.Model;
using PC_Config_Software.Schedule.ViewModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.Schedules
{
    public static class ScheduleEventsBinaryVer0
    {
        /// <summary>
        /// First byte of each file; ReadBinary refuses any other value.
        /// </summary>
        private const byte ConverterVersion = 0;

        // used to write the schedule.bin 
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareScheduleEventStruct
        {
            /// <summary>
            /// Sequential with Pack = 1, so the fields follow each other with no padding and the
            /// CRC comes first.
            /// </summary>
            public ushort                       CRC16;
            public ScheduleEventModel.EventTimeType TimeType;
            public ushort                       Id;
            public ActionType                   Action;
            public ObjectType                   ObjectType;
            public byte                         WarnTime;
            public uint                         ObjectId;
            public uint                         Parameter;
            public ushort                       Time;
            /// <summary>
            /// Name is marshaled as a fixed array of 33 characters. WriteBinary fills it with
            /// spaces, and ReadBinary never copies it into the model.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
            [Obsolete("Not used")]
            public char[]                       Name;
        };

        /// <summary>
        /// Returns true once the file has been read, even if some records failed their CRC. Returns
        /// false for a missing or empty file, a wrong version, or any exception.
        /// </summary>
        internal static bool ReadBinary(string fileAndPath, SystemDataModel systemData)
        {
            FirmwareScheduleEventStruct schedEvent;
            int     eventRecord = 0;

            if (!File.Exists(fileAndPath))
                return false;

            try
            {
                using (var reader = new BinaryReader(File.Open(fileAndPath, FileMode.Open, FileAccess.Read)))
                {
                    // NewProject is cleared as soon as the file opens, before the emptiness and
                    // version checks, so it stays false even when the load then fails.
                    systemData.Schedules.NewProject = false;

                    // Get the schedule number based on the schedule file name
                    string[] path = fileAndPath.Split(Path.DirectorySeparatorChar);
                    // Only the digits of the file name are kept: SCH01.BIN gives "01" and so
                    // schedule 1, and SCH1A2.BIN would give 12. A name with no digits, or digits
                    // above 255, makes Convert.ToByte throw, and the catch returns false.
                    byte scheduleNumber = Convert.ToByte(new string(path[path.Length - 1].Where(c => Char.IsDigit(c)).ToArray()));   // this will look like: "SCH01.BIN"
                    // The schedule is added to ScheduleCollection only after all records are read.
                    // An empty file, a wrong version or an exception therefore leaves it out of
                    // the collection.
                    var  schedule = systemData.Schedules.NewSchedule(scheduleNumber);
                    if (reader.BaseStream.Length < 1)           // leave if the file is empty
                        return false;

                    byte version = reader.ReadByte();
                    if (version != ConverterVersion)
                    {
                        ErrorHandler.ErrorMessage("The schedule event file version is " + version + ", expecting " + ConverterVersion + ".",
                            ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name);
                        return false;
                    }

                    int size = Marshal.SizeOf(typeof(FirmwareScheduleEventStruct));
                    // Records are read at the marshaled struct size until the stream position
                    // reaches its length.
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        byte[] temp = reader.ReadBytes(size);
                        GCHandle handle = GCHandle.Alloc(temp, GCHandleType.Pinned);
                        schedEvent = (FirmwareScheduleEventStruct)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FirmwareScheduleEventStruct));
                        handle.Free();

                        if (schedEvent.CRC16 != 0)                  // ignore undefined records
                        {
                            // The CRC is checked with the same GetCRC16 call WriteBinary uses over
                            // the whole record. A failing record is reported and skipped, and
                            // eventRecord counts only such failures.
                            if (schedEvent.CRC16 != FrescoFileUtilities.GetCRC16(temp))
                                ErrorHandler.ErrorMessage("Error in CRC calculation in scheduler event file for record #" + (++eventRecord),
                                    ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name);
                            else
                            {
                                // Name is not carried into the view model; only these fields reach
                                // the event.
                                var newEvent = new ScheduleEventViewModel(systemData.Schedules, schedEvent.Id)
                                {
                                    ActionType = schedEvent.Action,
                                    Parameter = schedEvent.Parameter,
                                    ObjectId = schedEvent.ObjectId,
                                    ObjectType = schedEvent.ObjectType,
                                    Time = schedEvent.Time,
                                    TimeType = schedEvent.TimeType,
                                    WarnTime = schedEvent.WarnTime
                                };

                                schedule.Add(newEvent);                 // add this event to the schedule
                            }
                        }
                    }
                    schedule.Collection.Sort("GetEventTimeInMinutes", System.ComponentModel.ListSortDirection.Ascending);     // sort by time of day
                    systemData.Schedules.ScheduleCollection.Add(schedule);                 // add the schedule to the schedule file
                }
            }
            catch (System.Exception ex)
            {
                ErrorHandler.ErrorMessage("Error loading schedule event file (" + fileAndPath + ").", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the number of records written, summed over every area and schedule, or -1 after
        /// an IOException. With two areas and one schedule of five events the result is 10. Other
        /// exception types are not caught.
        /// </summary>
        internal static int WriteBinary(string path, SystemDataModel systemData)
        {
            int eventCount = 0;
            FirmwareScheduleEventStruct schedEventStruct = new FirmwareScheduleEventStruct();

            try
            {
                Directory.CreateDirectory(path);
                for (int areaIndex = 0; areaIndex < systemData.Areas.Count; areaIndex++)
                {
                    var area = systemData.Areas[areaIndex];
                    Directory.CreateDirectory(Path.Combine(path, area.Id.ToString()));
                    Directory.CreateDirectory(Path.Combine(path, area.Id.ToString(), "Schedule"));

                    // write the schedule files
                    foreach (var schedule in systemData.Schedules.ScheduleCollection)
                    {
                        // ToString("D2") pads the ID to at least two digits, so ScheduleID 3
                        // writes SCH03.BIN and 12 writes SCH12.BIN. ReadBinary's digit extraction
                        // turns these names back into the same numbers.
                        using (var writeSchedList = new BinaryWriter(File.Open(Path.Combine(path, area.Id.ToString(), "Schedule", "SCH" + schedule.ScheduleID.ToString("D2") + ".BIN"), FileMode.Create)))
                        {
                            // A schedule with no events still gets a file holding just this
                            // version byte, which ReadBinary loads as an empty schedule.
                            writeSchedList.Write(ConverterVersion);
                            // write each event in the schedule event collection
                            foreach (var list in schedule.Collection)
                            {
                                // Name is rebuilt as 33 spaces for each event so the array length
                                // matches SizeConst when marshaled.
                                schedEventStruct.Name = new char[33];
                                for(int i = 0; i < 33; i++)
                                {
                                    schedEventStruct.Name[i] = ' ';
                                }
                                schedEventStruct.TimeType = list.TimeType;
                                schedEventStruct.Id = list.EventID;
                                schedEventStruct.Action = list.ActionType;
                                schedEventStruct.ObjectType = list.ObjectType;
                                schedEventStruct.WarnTime = list.WarnTime;
                                schedEventStruct.ObjectId = list.ObjectId;
                                schedEventStruct.Parameter = list.Parameter;
                                schedEventStruct.Time = list.Time;

                                byte[] data = new byte[Marshal.SizeOf(schedEventStruct.GetType())];
                                GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                                // The record is marshaled once to compute the CRC over its bytes,
                                // then again after CRC16 is set so the buffer written out carries
                                // it.
                                Marshal.StructureToPtr(schedEventStruct, handle.AddrOfPinnedObject(), true);
                                schedEventStruct.CRC16 = FrescoFileUtilities.GetCRC16(data);
                                Marshal.StructureToPtr(schedEventStruct, handle.AddrOfPinnedObject(), true);
                                writeSchedList.Write(data, 0, data.Length);
                                handle.Free();
                                eventCount++;
                            }
                        }
                    }
                }
            }
            catch (System.IO.IOException ex)
            {
                ErrorHandler.ErrorMessage("Error writing binary schedule file.", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                return -1;
            }

            return eventCount;
        }
    }
}
