/*
 * Reads and writes schedule event files in the version-2 layout, which adds a two-byte record-size
 * header after the version byte so records can carry extra per-event bytes beyond the known
 * fields. Two record layouts exist: FirmwareScheduleEventStruct keeps the 33-character Name and
 * FirmwareScheduleEventNewStruct drops it. WriteBinary picks one from the firmware version in
 * infoTxt and stores the matching size in the header. ReadBinary always marshals through the older
 * layout, padding each record as needed, and uses the header to tell which layout wrote the file.
 * It keeps any bytes past the known fields as the event's UndefinedData, which WriteBinary writes
 * back after the struct.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using PC_Config_Software.App;
using PC_Config_Software.Schedule.Model;
using PC_Config_Software.Schedule.ViewModel;
using PC_Config_Software.Utility;
using FrescoService.FirmwareInfo;

namespace PC_Config_Software.BinaryConverters.Schedules
{
    public static class ScheduleEventsBinaryVer2
    {
        /// <summary>
        /// Written as the first byte of each file; ReadBinary refuses a file whose first byte
        /// differs.
        /// </summary>
        private const byte ConverterVersion = 2;

        // used to write the schedule.bin file for firmware levels prior to 107.3
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareScheduleEventStruct
        {
            /// <summary>
            /// Same fields in the same order as the version-0 record, with Pack = 1 so no padding
            /// separates them.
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
            /// Because Name comes last, the fields before it sit at the same offsets as in
            /// FirmwareScheduleEventNewStruct. This is what lets ReadBinary read either layout
            /// through this struct.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
            [Obsolete("No longer used as of 1/5/2016.  Left in place to maintain backwards compatibility with old projects.  " + 
                "\r\nIs not required by firmware v107.3 or higher and was never displayed in Fresco.\r\nDo not remove this field unless compatibility with version 1 files is no longer needed.")]
            public char[]                       Name;
        };

        // used to write the schedule.bin file for firmware levels 107.3 or later.
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareScheduleEventNewStruct
        {
            /// <summary>
            /// Identical to the older record without Name, so its marshaled size is the older size
            /// minus Name's bytes.
            /// </summary>
            public ushort CRC16;
            public ScheduleEventModel.EventTimeType TimeType;
            public ushort Id;
            public ActionType Action;
            public ObjectType ObjectType;
            public byte WarnTime;
            public uint ObjectId;
            public uint Parameter;
            public ushort Time;
        };

        /// <summary>
        /// Takes the full file path. Returns false for a missing or empty file, a wrong version or
        /// any exception, and true otherwise, even when some records fail their CRC.
        /// </summary>
        internal static bool ReadBinary(string fileAndPath, SystemDataModel systemData)
        {
            // Per-record byte count from the header; it excludes the two CRC bytes and includes
            // any extra per-event bytes.
            short   dataBlockSize = 0;
            FirmwareScheduleEventStruct schedEvent;
            int     eventRecord = 0;

            if (!File.Exists(fileAndPath))
                return false;

            try
            {
                using (var reader = new BinaryReader(File.Open(fileAndPath, FileMode.Open, FileAccess.Read)))
                {
                    // Cleared as soon as the file opens, before the emptiness and version checks,
                    // so it stays false even if the load fails.
                    systemData.Schedules.NewProject = false;

                    // Get the schedule number based on the schedule file name
                    string[] path = fileAndPath.Split(Path.DirectorySeparatorChar);
                    // The digits of the file name give the schedule number, so SCH07.BIN gives 7.
                    // A name with no digits, or a value above 255, throws, and the catch returns
                    // false.
                    byte scheduleNumber = Convert.ToByte(new string(path[path.Length - 1].Where(c => Char.IsDigit(c)).ToArray()));   // this will look like: "SCH01.BIN"
                    // Added to ScheduleCollection only after the loop, so an early return leaves
                    // it out.
                    var schedule = systemData.Schedules.NewSchedule(scheduleNumber);
                    if (reader.BaseStream.Length < 1)           // leave if the file is empty
                        return false;

                    byte version = reader.ReadByte();
                    if (version != ConverterVersion)
                    {
                        ErrorHandler.ErrorMessage("The schedule event file version is " + version + ", expecting " + ConverterVersion + ".",
                            ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name);
                        return false;
                    }

                    // Read right after the version byte, so records begin at stream offset 3.
                    dataBlockSize = reader.ReadInt16();
                    // This is the size of the older layout, which includes the name. A file
                    // written with the shorter layout gives a smaller dataBlockSize, so the record
                    // is then padded to the struct size before it is marshaled.
                    int size = Marshal.SizeOf(typeof(FirmwareScheduleEventStruct));
                    // A header smaller than the older layout's data size comes from the shorter
                    // layout (firmware 107.3 or later), whose extra bytes follow its shorter record.
                    int knownSize = dataBlockSize < size - 2 ? Marshal.SizeOf(typeof(FirmwareScheduleEventNewStruct)) : size;

                    // Each pass consumes dataBlockSize + 2 bytes until the stream position reaches
                    // its length.
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        byte[] temp = reader.ReadBytes(dataBlockSize + 2);            // 2 = CRC16
                        // Padding to at least size lets PtrToStructure read the full older layout
                        // even from a shorter newer-layout record. For such a record, the extra
                        // bytes and the zero padding fall in the Name area, so the shared fields
                        // still come out right.
                        byte[] record = new byte[Math.Max(temp.Length, size)];
                        Buffer.BlockCopy(temp, 0, record, 0, temp.Length);
                        GCHandle handle = GCHandle.Alloc(record, GCHandleType.Pinned);
                        schedEvent = (FirmwareScheduleEventStruct)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FirmwareScheduleEventStruct));
                        handle.Free();

                        if (schedEvent.CRC16 != 0)                  // ignore undefined records
                        {
                            // The CRC covers the bytes as read from the file, not the padded copy.
                            // This matches WriteBinary, which computes it over the record plus its
                            // extra bytes.
                            if (schedEvent.CRC16 != FrescoFileUtilities.GetCRC16(temp))
                            {
                                ErrorHandler.ErrorMessage("Error in CRC calculation in scheduler event file for record #" + (++eventRecord),
                                    ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name);
                            }
                            else
                            {
                                    // Name is not passed on; only the shared fields reach the view
                                    // model.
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

                                // Check if there is undefined data for this event.
                                if (dataBlockSize > knownSize - 2)                   // if size is greater, then there is undefined data to save
                                {
                                    // Example: with knownSize 20 and dataBlockSize 22, undefSize
                                    // is 22 - 18 = 4, and bytes 20 through 23 of the record are
                                    // kept.
                                    int undefSize = dataBlockSize - (knownSize - 2);
                                    newEvent.UndefinedData = new byte[undefSize];
                                    // Copying starts at knownSize, not knownSize - 2, because temp
                                    // still begins with the two CRC bytes.
                                    Buffer.BlockCopy(temp, knownSize, newEvent.UndefinedData, 0, undefSize);
                                }
                                else if (PC_Config_Software.Utility.Constants.CreatePhatFiles)      // development only.....  premium events prior to 107.3 have no extra data
                                    newEvent.UndefinedData = new byte[] { 0x50, 0x68, 0x61, 0x74, 0x20, 0x46, 0x69, 0x6c, 0x65 };    // Phat File!!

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
                // Any exception ends the load with false. Events already read sit only in the
                // local schedule, which is never added to ScheduleCollection.
                ErrorHandler.ErrorMessage("Error loading schedule event file (" + fileAndPath + ").", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                return false;
            }

            return true;
        }

        /// <param name="extraDataSize">The number of bytes of user defined data for each event.  These bytes are only used by a firmware version 107.3 or later.</param>
        internal static int WriteBinary(string path, SystemDataModel systemData, ushort extraDataSize, InfoTxtModel infoTxt)
        {
            int eventCount = 0;
            FirmwareScheduleEventStruct schedEventStruct = new FirmwareScheduleEventStruct();
            // Only one of the two structs is used per file, chosen by the firmware version below.
            FirmwareScheduleEventNewStruct schedEventNewStruct = new FirmwareScheduleEventNewStruct();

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
                        // Same SCHnn.BIN naming as version 0, so ScheduleID 3 becomes SCH03.BIN.
                        using (var writeSchedList = new BinaryWriter(File.Open(Path.Combine(path, area.Id.ToString(), "Schedule", "SCH" + schedule.ScheduleID.ToString("D2") + ".BIN"), FileMode.Create)))
                        {
                            writeSchedList.Write(ConverterVersion);            // version number
                            // Firmware below 107.3 gets the layout with Name, and 107.3 or later
                            // gets the shorter one. The header must describe the layout the loop
                            // below writes, so this test and the one inside the loop must stay the
                            // same.
                            if (infoTxt.NumericFirmwareVersion < new Version("107.3"))
                            {
                                Int16 size = (Int16)(Marshal.SizeOf(typeof(FirmwareScheduleEventStruct)) - 2);       // 2 bytes with the CRC
                                // ReadBinary uses this header value both as the per-record read
                                // length and to tell the two layouts apart.
                                writeSchedList.Write((Int16)(size + extraDataSize));    // two bytes for data size + user defined data size if present
                            }
                            else
                            {
                                Int16 size = (Int16)(Marshal.SizeOf(typeof(FirmwareScheduleEventNewStruct)) - 2);       // 2 bytes with the CRC
                                writeSchedList.Write((Int16)(size + extraDataSize));    // two bytes for data size + user defined data size if present
                            }

                            // write each event in the schedule event collection
                            foreach (var list in schedule.Collection)
                            {
                                byte[] data;
                                GCHandle handle;

                                // The same comparison as above, repeated for each event, so every
                                // record matches the header written for the file.
                                if(infoTxt.NumericFirmwareVersion < new Version("107.3"))
                                {
                                    // Name is refilled with 33 spaces each time so its length
                                    // equals SizeConst when marshaled.
                                    schedEventStruct.Name = new char[33];
                                    for (int i = 0; i < 33; i++)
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

                                    // add user options
                                    data = new byte[Marshal.SizeOf(schedEventStruct.GetType()) + extraDataSize];
                                    // The buffer holds the struct followed by extraDataSize zero
                                    // bytes, so every record has the length the header announced.
                                    handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                                    Marshal.StructureToPtr(schedEventStruct, handle.AddrOfPinnedObject(), true);

                                    // Up to extraDataSize bytes of UndefinedData follow the
                                    // struct. With extraDataSize 4, six stored bytes are cut to
                                    // their first 4, and two stored bytes leave the last 2 as
                                    // zeros.
                                    if (list.UndefinedData != null)
                                        Buffer.BlockCopy(list.UndefinedData, 0, data, Marshal.SizeOf(schedEventStruct.GetType()), Math.Min(list.UndefinedData.Length, extraDataSize));

                                    // The CRC spans the struct and the extra bytes. Marshaling
                                    // again then writes CRC16 into the first two bytes without
                                    // touching the extra bytes after the struct.
                                    schedEventStruct.CRC16 = FrescoFileUtilities.GetCRC16(data);
                                    Marshal.StructureToPtr(schedEventStruct, handle.AddrOfPinnedObject(), true);
                                }
                                else
                                {
                                    // Same fields as the other branch without Name, so each record
                                    // is shorter by Name's size.
                                    schedEventNewStruct.TimeType = list.TimeType;
                                    schedEventNewStruct.Id = list.EventID;
                                    schedEventNewStruct.Action = list.ActionType;
                                    schedEventNewStruct.ObjectType = list.ObjectType;
                                    schedEventNewStruct.WarnTime = list.WarnTime;
                                    schedEventNewStruct.ObjectId = list.ObjectId;
                                    schedEventNewStruct.Parameter = list.Parameter;
                                    schedEventNewStruct.Time = list.Time;

                                    // add user options
                                    data = new byte[Marshal.SizeOf(schedEventNewStruct.GetType()) + extraDataSize];
                                    handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                                    Marshal.StructureToPtr(schedEventNewStruct, handle.AddrOfPinnedObject(), true);
                                    if (list.UndefinedData != null)
                                        Buffer.BlockCopy(list.UndefinedData, 0, data, Marshal.SizeOf(schedEventNewStruct.GetType()), Math.Min(list.UndefinedData.Length, extraDataSize));

                                    // As in the other branch, the CRC covers the struct plus the
                                    // extra bytes, and the second marshal stores it at the
                                    // record's start.
                                    schedEventNewStruct.CRC16 = FrescoFileUtilities.GetCRC16(data);
                                    Marshal.StructureToPtr(schedEventNewStruct, handle.AddrOfPinnedObject(), true);
                                }

                                // Both branches leave data pinned by handle, which is freed once
                                // the record has been written.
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
