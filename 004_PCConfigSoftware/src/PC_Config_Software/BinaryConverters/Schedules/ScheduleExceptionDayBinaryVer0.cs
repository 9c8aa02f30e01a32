/*
 * Reads and writes the special day file SPDAY.BIN, a BinaryFormatter-serialized List<SpecialDAY>
 * built from schedule exception assignments. Reading limits deserialization to the list and simple
 * types through SpecialDayBinder, then hands each entry to SetSpecialDay. Writing merges exception
 * assignments that share type, schedule, name and recurrence into one SpecialDAY holding all their
 * distinct day texts. It stores that list in every area's Schedule folder.
 */
namespace PC_Config_Software.BinaryConverters.Schedules
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using PC_Config_Software.App;
    using PC_Config_Software.Utility;
    using PC_Config_Software.Schedule.ViewModel;
    using global::Fresco.Utils;
    public static class ScheduleExceptionDayBinaryVer0
    {
        /// <summary>
        /// Only a missing file gives false. A read or deserialization failure, including a type the
        /// binder refuses, is reported, and the method still returns true.
        /// </summary>
        internal static bool ReadBinary(string path, SystemDataModel systemData)
        {
            var fileName = Path.Combine(path, "SPDAY.BIN");
            if (!File.Exists(fileName))
            {
                return false;
            }
            try
            {
                using (var fs = File.Open(fileName, FileMode.Open, FileAccess.Read))
                {
                    var formatter = new BinaryFormatter { Binder = new SpecialDayBinder() };
                    var special = (List<SpecialDAY>)formatter.Deserialize(fs);
                    foreach (var day in special)
                    {
                        systemData.Schedules.Assignments.SetSpecialDay(day);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage("Error reading special day file.",
                    ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
            }
            return true;
        }

        /// <summary>
        /// Returns 1 after writing every area, however many areas or days there are, and -1 on an
        /// IOException. Other exceptions propagate to the caller.
        /// </summary>
        internal static int WriteBinary(string path, SystemDataModel systemData)
        {
            
            try
            {
                var dup = false;
                // Create directories if they do not exist
                Directory.CreateDirectory(path);
                foreach (var area in systemData.Areas.Collection)
                {
                    Directory.CreateDirectory(Path.Combine(path, area.Id.ToString()));
                    Directory.CreateDirectory(Path.Combine(path, area.Id.ToString(), "Schedule"));

                    // FileMode.Create replaces any existing file. Each area gets the same merged
                    // list, because it is built from system-wide assignments.
                    using (var fs = File.Open(Path.Combine(path, area.Id.ToString(), "Schedule", "SPDAY.BIN"), FileMode.Create))
                    {
                        var dateList = new List<SpecialDAY>();
                        foreach (var day in systemData.Schedules.Assignments.ExceptionAssignmentCollection)
                        {
                            dup = false;
                            // An assignment that matches an existing entry's type, schedule ID,
                            // name and recurrence ID adds its DayText to that entry unless the
                            // text is already there. dup is set either way, so no new entry is
                            // made. Three matching assignments with day texts A, A and B yield one
                            // entry holding A and B.
                            foreach (var date in dateList)
                            {
                                if ((schedule_type_t)day.AssignmentType == date.SpecialDayRecurrence &&
                                    day.Schedule.ScheduleID == date.SpecialDayEventlistID &&
                                    day.AssignmentName == date.SpecialDayName && 
                                    day.RecurrenceID == date.SpecialDayRecurrenceID)
                                {
                                    foreach (var txt in date.SpecialDayDate)
                                    {
                                        if (day.DayText == txt)
                                        {
                                            dup = true;
                                            break;
                                        }
                                    }
                                    if (!dup)
                                    {
                                        date.SpecialDayDate.Add(day.DayText);
                                        dup = true;
                                    }
                                }
                            }
                            // No entry matched, so a new one starts with this assignment's day
                            // text.
                            if (!dup)
                            {
                                var day2 = new SpecialDAY(day.AssignmentName, new List<string> { day.DayText }, (schedule_type_t)day.AssignmentType, "",
                                    day.Schedule.ScheduleID, day.RecurrenceID);
                                dateList.Add(day2);
                            }
                            
                        }
                        // The list is written with a plain BinaryFormatter; the type checks apply
                        // only when reading it back.
                        var formatter = new BinaryFormatter();
                        formatter.Serialize(fs, dateList);
                    }
                }
            }
            catch (IOException ex)
            {
                ErrorHandler.ErrorMessage(
                    "Error writing binary schedule exception day file(" + Path.Combine(path, "SPDAY.BIN") + ").",
                    ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return -1;
            }

            return 1;
        }

        // Only lets the special day list and its plain member types be read back
        private sealed class SpecialDayBinder : SerializationBinder
        {
            /// <summary>
            /// Builds the full type name from the type and assembly names in the stream. Anything
            /// that does not load, or that IsAllowed rejects, stops Deserialize with a
            /// SerializationException.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Unexpected type in special day file: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Arrays are judged by their element type, and generics pass only as List&lt;&gt; with
            /// allowed arguments. Anything else must be a primitive, enum, string, DateTime,
            /// decimal or a type from SpecialDAY's assembly. So List&lt;SpecialDAY&gt; passes,
            /// while Dictionary&lt;string, int&gt; is refused.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                if (type.IsGenericType)
                {
                    return type.GetGenericTypeDefinition() == typeof(List<>) &&
                           type.GetGenericArguments().All(IsAllowed);
                }
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) ||
                       type == typeof(decimal) || type.Assembly == typeof(SpecialDAY).Assembly;
            }
        }
    }

}
