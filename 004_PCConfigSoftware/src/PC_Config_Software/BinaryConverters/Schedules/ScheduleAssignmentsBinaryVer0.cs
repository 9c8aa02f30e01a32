/*
 * Converts schedule assignments between the in-memory model and the firmware's ASSIGN.BIN format.
 * The file is one version byte followed by fixed-size records, each mapped onto
 * FirmwareScheduleAssignmentStruct with a CRC16 in its first two bytes. ReadBinary loads one
 * folder's file into systemData.Schedules.Assignments and turns each record's date bytes into a
 * DateTime (through AnnualDate or directly) or into a weekday set. WriteBinary writes one file per
 * area under <area id>/Schedule, with exception assignments before weekly ones. Both directions
 * depend on the struct layouts declared here, so changing any offset or field size changes the
 * file format on both sides.
 */
using System.IO;
using System.Runtime.InteropServices;
using PC_Config_Software.App;
using PC_Config_Software.Schedule.Model;
using PC_Config_Software.Schedule.ViewModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.Schedules
{
    public static class ScheduleAssignmentsBinaryVer0
    {
        /// <summary>
        /// Written as the first byte of every file and compared on read; a file with any other
        /// value is refused with an IncompatibleVersion message.
        /// </summary>
        private const byte ConverterVersion = 0;

        // used to write the assignment file
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        internal struct FirmwareScheduleAssignmentStruct
        {
            /// <summary>
            /// Explicit offsets fix the record byte for byte. The CRC takes bytes 0 and 1 and the
            /// type-and-ID pair starts at 2. Placing EventListID at 5 leaves three bytes for that
            /// pair.
            /// </summary>
            [FieldOffset(0)]
            public ushort                       CRC16;
            [FieldOffset(2)]
            public FrescoScheduleTypeAndID      ScheduleTypeAndID;
            [FieldOffset(5)]
            public byte                         EventListID;
            [FieldOffset(6)]
            public ushort                       RecurrenceID;
            // scheduling information
            [FieldOffset(8)]
            public FrescoOneTimeDate            OneTime;
            /// <summary>
            /// OneTime, Annual and Weekday all start at offset 8, so they overlay the same bytes
            /// and only the one matching the assignment type has meaning. Annual.Month and
            /// Annual.Day are the same bytes as OneTime.Month and OneTime.Day.
            /// </summary>
            [FieldOffset(8)]
            public FrescoAnnualDate             Annual;
            [FieldOffset(8)]
            public ScheduleAssignmentModel.DaysOfWeek   Weekday;
        }

        /// <summary>
        /// Sequential with Pack = 1, so ID follows ScheduleType with no padding between them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FrescoScheduleTypeAndID
        {
            public ScheduleAssignmentModel.AssignmentTypes  ScheduleType;
            public ushort                                   ID;
        }

        // 4 bytes total
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        internal struct FrescoOneTimeDate
        {
            /// <summary>
            /// Month and Day sit at bytes 0 and 1, the same positions FrescoAnnualDate uses, and
            /// the two-byte Year follows them.
            /// </summary>
            [FieldOffset(0)]
            public byte                 Month;
            [FieldOffset(1)]
            public byte                 Day;
            [FieldOffset(2)]
            public ushort               Year;
        }

        // 2 bytes total
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        internal struct  FrescoAnnualDate
        {
            [FieldOffset(0)]
            public byte                 Month;
            [FieldOffset(1)]
            public byte                 Day;
            /// <summary>
            /// Date overlaps Month and Day and reads both bytes as one ushort; writing it
            /// overwrites both.
            /// </summary>
            [FieldOffset(0)]
            public ushort               Date;
        }

        /// <summary>
        /// Loads ASSIGN.BIN from the given folder and adds every record with a valid CRC to
        /// systemData. It returns false when the file is missing, empty or of another version, or
        /// when reading throws. Records that fail the CRC check are reported but still allow a true
        /// result.
        /// </summary>
        /// <summary>
        /// An annual record keeps no year, so the current year is supplied. A stored 29 February
        /// takes the next leap year instead, since that day does not exist in a non-leap year.
        /// </summary>
        internal static System.DateTime AnnualDate(byte month, byte day)
        {
            int year = System.DateTime.Now.Year;
            // Only 29 February enters the loop. For it the year moves forward one at a time until
            // IsLeapYear holds, so a leap current year is kept as is.
            while (month == 2 && day == 29 && !System.DateTime.IsLeapYear(year))
                year++;
            // An impossible month or day, such as month 0 or 13, makes the DateTime constructor
            // throw ArgumentOutOfRangeException. ReadBinary's catch then abandons the whole load.
            return new System.DateTime(year, month, day);
        }

        /// <summary>
        /// Here path is a folder and the name ASSIGN.BIN is appended to it, unlike the event
        /// readers in this namespace, which take the full file path.
        /// </summary>
        internal static bool ReadBinary(string path, SystemDataModel systemData)
        {
            string                          fileAndPath = Path.Combine(path, "ASSIGN.BIN");
            FirmwareScheduleAssignmentStruct  assignment;
            // Counts only records whose CRC fails, so the number in the error message is the
            // ordinal among failed records, not the record's position in the file.
            int                             assignmentRecord = 0;

            if (!File.Exists(fileAndPath))
                return false;

            try
            {
                using (var reader = new BinaryReader(File.Open(fileAndPath, FileMode.Open, FileAccess.Read)))
                {
                    if (reader.BaseStream.Length < 1)           // leave if the file is empty
                        return false;

                    // The version byte is consumed here, so records start at stream offset 1.
                    byte version = reader.ReadByte();
                    if (version != ConverterVersion)
                    {
                        ErrorHandler.ErrorMessage("The schedule assignment file version is " + version + ", expecting " + ConverterVersion + ".",
                            ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name);
                        return false;
                    }

                    // Each read takes exactly the marshaled size of the struct, and the loop runs
                    // until the stream position reaches its length.
                    int size = Marshal.SizeOf(typeof(FirmwareScheduleAssignmentStruct));
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        byte[]  temp = reader.ReadBytes(size);
                        // The byte array is pinned so its address stays fixed while PtrToStructure
                        // copies it into the struct; the handle is freed right after.
                        GCHandle handle = GCHandle.Alloc(temp, GCHandleType.Pinned);
                        assignment = (FirmwareScheduleAssignmentStruct)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FirmwareScheduleAssignmentStruct));
                        handle.Free();

                        if (assignment.CRC16 != 0)                          // skip this record if there is no data
                        {
                            // The stored CRC is compared with FrescoFileUtilities.GetCRC16 over
                            // the whole record buffer, the same call WriteBinary makes. A mismatch
                            // is reported and the record is dropped, but reading continues with
                            // the next record.
                            if (assignment.CRC16 != FrescoFileUtilities.GetCRC16(temp))
                            {
                                ErrorHandler.ErrorMessage("Error in CRC calculation in scheduler assignment file for record #" + (++assignmentRecord),
                                    ErrorTypes.CorruptedData, System.Reflection.MethodBase.GetCurrentMethod().Name);
                            }
                            else
                            {
                                // EventListID is turned back into a schedule object through
                                // systemData.Schedules.GetSchedule, the reverse of WriteBinary
                                // storing Schedule.ScheduleID.
                                var newAssignment = new ScheduleAssignmentViewModel(assignment.ScheduleTypeAndID.ID)
                                {
                                    AssignmentType = assignment.ScheduleTypeAndID.ScheduleType,
                                    Schedule = systemData.Schedules.GetSchedule(assignment.EventListID),
                                    RecurrenceID = assignment.RecurrenceID
                                };

                                switch (newAssignment.AssignmentType)
                                {
                                    // Annual records read their month and day through OneTime
                                    // because the two overlays share bytes 8 and 9. The stored
                                    // year is not used here; AnnualDate supplies one.
                                    case ScheduleAssignmentModel.AssignmentTypes.Annual:
                                        newAssignment.Date = AnnualDate(assignment.OneTime.Month, assignment.OneTime.Day);
                                        break;

                                    case ScheduleAssignmentModel.AssignmentTypes.OneTime:
                                        // All four date bytes are used. An out-of-range value
                                        // makes the constructor throw, and the catch ends the load
                                        // with false.
                                        newAssignment.Date = new System.DateTime(assignment.OneTime.Year, assignment.OneTime.Month, assignment.OneTime.Day);
                                        break;

                                    case ScheduleAssignmentModel.AssignmentTypes.Weekly:
                                        // Weekly records take their day set from the same offset-8
                                        // bytes. Any other assignment type gets neither a date nor
                                        // a weekday.
                                        newAssignment.WeekDay = assignment.Weekday;
                                        break;
                                }
                                systemData.Schedules.Assignments.Add(newAssignment);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception while opening or reading, including an invalid date, ends here.
                // Assignments added before the failure stay in systemData.
                ErrorHandler.ErrorMessage("Error loading schedule assignment file (" + fileAndPath + ").", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the total number of records written across every area, or -1 after an
        /// IOException. The same assignment list is written to each area's file, so two areas with
        /// three scheduled assignments give 6.
        /// </summary>
        internal static int WriteBinary(string path, SystemDataModel systemData)
        {
            int assignmentCount = 0;
            // One struct instance is reused for every record, so a field a record does not set
            // keeps the value from the previous record. The date and weekday overlays share the
            // same bytes.
            FirmwareScheduleAssignmentStruct assignmentStruct = new FirmwareScheduleAssignmentStruct();

            try
            {
                // CreateDirectory does nothing when the folder already exists, so repeated writes
                // into the same tree succeed.
                Directory.CreateDirectory(path);
                for (int areaIndex = 0; areaIndex < systemData.Areas.Count; areaIndex++)
                {
                    var area = systemData.Areas[areaIndex];
                    Directory.CreateDirectory(Path.Combine(path, area.Id.ToString()));
                    // ASSIGN.BIN is written into this Schedule folder, one copy per area.
                    Directory.CreateDirectory(Path.Combine(path, area.Id.ToString(), "Schedule"));

                    /////////////////////////////
                    // Create the assignment file
                    using (var writerAssign = new BinaryWriter(File.Open(Path.Combine(path, area.Id.ToString(), "Schedule", "ASSIGN.BIN"), FileMode.Create)))
                    {
                        // The version byte goes first so ReadBinary can check it before reading
                        // any record.
                        writerAssign.Write(ConverterVersion);

                        int size = Marshal.SizeOf(typeof(FirmwareScheduleAssignmentStruct));
                        foreach (var assignment in systemData.Schedules.Assignments.ExceptionAssignmentCollection)
                        {
                            // An exception assignment without a schedule is left out, since
                            // EventListID comes from Schedule.ScheduleID.
                            if (assignment.Schedule == null) continue;
                            assignmentStruct.ScheduleTypeAndID.ID = assignment.AssignmentID;
                            assignmentStruct.ScheduleTypeAndID.ScheduleType = assignment.AssignmentType;
                            assignmentStruct.EventListID = assignment.Schedule.ScheduleID;
                            assignmentStruct.RecurrenceID = assignment.RecurrenceID;
                            // Annual.Month, Annual.Day and OneTime.Year together fill the four
                            // date bytes at offset 8, so annual and one-time records are written
                            // the same way. For annual records the year is ignored on reading.
                            assignmentStruct.Annual.Month = assignment.Month;
                            assignmentStruct.Annual.Day = assignment.Day;
                            assignmentStruct.OneTime.Year = assignment.Year;

                            byte[] data = new byte[Marshal.SizeOf(assignmentStruct.GetType())];
                            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                            // The struct is marshaled once so the CRC can be computed over its
                            // bytes. It is marshaled again after CRC16 is set, so the buffer that
                            // is written carries the checksum in its first two bytes.
                            Marshal.StructureToPtr(assignmentStruct, handle.AddrOfPinnedObject(), true);
                            assignmentStruct.CRC16 = FrescoFileUtilities.GetCRC16(data);
                            Marshal.StructureToPtr(assignmentStruct, handle.AddrOfPinnedObject(), true);
                            writerAssign.Write(data, 0, data.Length);
                            handle.Free();
                            // Counted only when a record is actually written.
                            assignmentCount++;
                        }

                        foreach (var assignment in systemData.Schedules.Assignments.WeeklyAssignmentCollection)
                        {
                            // Weekly assignments without a schedule are skipped, as exception
                            // assignments are, because EventListID would need Schedule.ScheduleID.
                            if (assignment.Schedule != null)
                            {
                                assignmentStruct.ScheduleTypeAndID.ID = assignment.AssignmentID;
                                assignmentStruct.ScheduleTypeAndID.ScheduleType = assignment.AssignmentType;
                                assignmentStruct.EventListID = assignment.Schedule.ScheduleID;
                                assignmentStruct.RecurrenceID = assignment.RecurrenceID;
                                // Setting Weekday writes into the same offset-8 bytes that
                                // exception records use for their date.
                                assignmentStruct.Weekday = assignment.WeekDay;

                                byte[] data = new byte[Marshal.SizeOf(assignmentStruct.GetType())];
                                GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                                Marshal.StructureToPtr(assignmentStruct, handle.AddrOfPinnedObject(), true);
                                assignmentStruct.CRC16 = FrescoFileUtilities.GetCRC16(data);
                                Marshal.StructureToPtr(assignmentStruct, handle.AddrOfPinnedObject(), true);
                                writerAssign.Write(data, 0, data.Length);
                                handle.Free();
                                assignmentCount++;
                            }
                        }
                    }
                }

                if (assignmentCount == 0)         // nothing added to the file so delete it
                    File.Delete(Path.Combine(path, "ASSIGN.BIN"));
            }
            catch (System.IO.IOException ex)
            {
                // Only IOException is handled here; other exception types, such as
                // UnauthorizedAccessException, pass to the caller.
                ErrorHandler.ErrorMessage("Error writing binary device file (" + Path.Combine(path, "ASSIGN.BIN") + ").",
                    ErrorTypes.FileError,
                    System.Reflection.MethodBase.GetCurrentMethod().Name,
                    ex);
                // -1 tells the caller the write failed, which keeps it distinct from 0 for nothing
                // written.
                return -1;
            }

            return assignmentCount;
        }
    }
}
