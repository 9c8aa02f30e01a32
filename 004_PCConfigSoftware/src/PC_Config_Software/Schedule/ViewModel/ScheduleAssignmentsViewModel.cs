/*
 * Keeps a schedule's weekly assignments and its dated (one-time, holiday and recurring)
 * assignments in two binding lists, and passes each list change on as a PropertyChanged event
 * named after the change type. The weekly list is seeded with seven day entries that are never
 * removed. Add, which LoadFromXml also uses, copies a weekly assignment's Schedule onto the
 * matching day entry and appends dated ones to the exception list after duplicate and age checks.
 * Recurring entries are tied together by RecurrenceID, AssignmentName and ScheduleId when they are
 * looked up or removed, and helper methods hand out the next free recurrence and assignment ids.
 */
using Fresco.Utils;
using PC_Config_Software.Schedule.Model;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;


namespace PC_Config_Software.Schedule.ViewModel

{
    public class ScheduleAssignmentsViewModel : INotifyPropertyChanged
    {
        public const string XmlNodeName = "ScheduleAssignments";

        public event PropertyChangedEventHandler PropertyChanged;

        public BindingList<ScheduleAssignmentViewModel> ExceptionAssignmentCollection { get; }
        public BindingList<ScheduleAssignmentViewModel> WeeklyAssignmentCollection { get; }

        public ScheduleAssignmentsViewModel()
        {

            ExceptionAssignmentCollection = new BindingList<ScheduleAssignmentViewModel>();
            // Detaching before attaching keeps the handler subscribed only once; on a freshly
            // created list the removal does nothing.
            ExceptionAssignmentCollection.ListChanged -= ExceptionAssignmentCollection_CollectionChanged;
            ExceptionAssignmentCollection.ListChanged += ExceptionAssignmentCollection_CollectionChanged;


            WeeklyAssignmentCollection = new BindingList<ScheduleAssignmentViewModel>();
            WeeklyAssignmentCollection.ListChanged -= WeeklyAssignmentCollection_CollectionChanged;
            WeeklyAssignmentCollection.ListChanged += WeeklyAssignmentCollection_CollectionChanged;

            // ClearWeekCollection indexes entries 0 to 6, and Add depends on GetWeekDay finding a
            // day entry, so the seeded week must exist before either is used.
            BuildDefaultWeekCollection();
        }

        /// <summary>
        /// Linear search returning the first entry with that WeekDay, or null when none matches.
        /// </summary>
        public ScheduleAssignmentViewModel GetWeekDay(ScheduleAssignmentModel.DaysOfWeek dayOfWeek)
        {
            foreach (var assignment in WeeklyAssignmentCollection)
            {
                if (assignment.WeekDay == dayOfWeek)
                    return assignment;
            }

            return null;
        }

        public IEnumerable<ScheduleAssignmentViewModel> FilteredScheduleAssignments(bool includePastDates = false)
        {
            // Past dates are dropped unless requested, then each recurring series (RecurrenceID
            // above 0) is reduced to its earliest remaining date while single-day entries (key 0)
            // all stay. For example, entries with RecurrenceID 3 on the 5th and 12th plus a
            // RecurrenceID 0 entry on the 8th yield the 5th and the 8th, in date order. Grouping
            // here uses RecurrenceID alone.
            return ExceptionAssignmentCollection.Where(x => includePastDates || x.Date >= System.DateTime.Today).GroupBy(i => i.RecurrenceID).SelectMany(g => g.Key > 0 ? g.OrderBy(y => y.Date).Take(1) : g)
                .OrderBy(y => y.Date);
        }

        public bool RemoveRecurrenceAssignments(ScheduleAssignmentViewModel assignment)
        {

            // Returns false for null, or for a single-day entry that is not in the list; a series
            // removal returns true even when nothing matched.
            if (assignment == null)
                return false;

            /* if ID = 0 then its a single day event */
            if (assignment.RecurrenceID < 1)
            {
                if (!ExceptionAssignmentCollection.Remove(assignment))
                    return false;
            }
            else
            {
                /* we need to remove all including the one passed in */
                for (var i = 0; i < ExceptionAssignmentCollection.Count;)
                {
                    if (ExceptionAssignmentCollection[i].AssignmentName == assignment.AssignmentName && ExceptionAssignmentCollection[i].RecurrenceID == assignment.RecurrenceID && ExceptionAssignmentCollection[i].ScheduleId == assignment.ScheduleId)
                    {
                        ExceptionAssignmentCollection.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }

            // Raised once in addition to the ListChanged events for each removed item.
            NotifyPropertyChanged("Delete");
            return true;
        }

        /// <summary>
        /// Gets all the assignments based in the recurrence collection
        /// </summary>
        /// <param name="assignment"></param>
        /// <returns></returns>
        public BindingList<ScheduleAssignmentViewModel> GetReoccuranceCollection(ScheduleAssignmentViewModel assignment)
        {
            // A new list is returned each time; a single-day entry yields a one-item list holding
            // the argument itself, whether or not it is in the collection.
            var reoccuranceCollection = new BindingList<ScheduleAssignmentViewModel>();

            if (assignment.RecurrenceID < 1)
            {
                reoccuranceCollection.Add(assignment);
            }
            else
            {
                for (var i = 0; i < ExceptionAssignmentCollection.Count; i++)
                {
                    if (ExceptionAssignmentCollection[i].AssignmentName == assignment.AssignmentName && ExceptionAssignmentCollection[i].RecurrenceID == assignment.RecurrenceID && ExceptionAssignmentCollection[i].ScheduleId == assignment.ScheduleId)
                    {
                        reoccuranceCollection.Add(ExceptionAssignmentCollection[i]);
                    }
                }
            }

            return reoccuranceCollection;
        }

        public ushort GetFirstAvailableReoccuranceId()
        {
            // Walks the sorted ids looking for the first gap above 0. With ids 0, 0, 1, 2, 4: the
            // zeros match neither branch, 1 and 2 raise id to 3, and 4 is larger, so 3 is
            // returned. Repeated ids are skipped once id has passed them, and without a gap the
            // result is the highest id plus one.
            var items = ExceptionAssignmentCollection.OrderBy(x => x.RecurrenceID).ToList();

            var id = (ushort)1;
            for (ushort i = 0; i < items.Count; i++)
            {
                if (id == items[i].RecurrenceID)
                {
                    id++;
                }
                else if (id < items[i].RecurrenceID)
                {
                    return id;
                }
            }

            return id;
        }

        public bool RemoveScheduleAssignments(byte scheduleID)
        {
            // Weekly day entries keep their slot and only lose the schedule; dated entries that
            // use it are deleted outright.
            for (var i = 0; i < WeeklyAssignmentCollection.Count; i++)
            {
                if (WeeklyAssignmentCollection[i].ScheduleId == scheduleID)
                    WeeklyAssignmentCollection[i].Schedule = null;
            }

            for (var i = 0; i < ExceptionAssignmentCollection.Count;)
            {
                if (ExceptionAssignmentCollection[i].ScheduleId == scheduleID)
                {
                    ExceptionAssignmentCollection.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            NotifyPropertyChanged("Delete");
            return true;
        }

        /// <summary>
        /// Builds display names: every matching weekly entry, each single-day entry with its
        /// DayText appended, and each recurring series once.
        /// </summary>
        public List<string> GetAssignmentNamesForScheduleID(byte scheduleId)
        {
            List<string> names = new List<string>();
            List<RecurrenceHolidayStructure> structures = new List<RecurrenceHolidayStructure>();

            /* First find all weekly assignments that matched the ID */
            foreach (var assignment in WeeklyAssignmentCollection)
            {
                if (assignment.ScheduleId == scheduleId)
                {
                    names.Add(assignment.AssignmentName);
                }
            }

            /* Then find all dated assignments that matched the ID */
            foreach (var assignment in ExceptionAssignmentCollection)
            {
                if (assignment.ScheduleId == scheduleId)
                {
                    /* check if it is a special day */
                    if (assignment.RecurrenceID == 0)
                    {
                        names.Add(assignment.AssignmentName + " (" + assignment.DayText + ")");
                    }
                    else
                    {
                        // add becomes true when this RecurrenceID and name pair was already
                        // recorded, so a series is listed only at its first occurrence.
                        bool add = false;

                        foreach (var structure in structures)
                        {
                            if (structure.RecurrenceID == assignment.RecurrenceID && structure.AssignmentName == assignment.AssignmentName)
                            {
                                add = true;
                                break;
                            }
                        }

                        if (!add)
                        {
                            RecurrenceHolidayStructure recurrenceHolidayStructure = new RecurrenceHolidayStructure();
                            recurrenceHolidayStructure.RecurrenceID = assignment.RecurrenceID;
                            recurrenceHolidayStructure.AssignmentName = assignment.AssignmentName;
                            structures.Add(recurrenceHolidayStructure);
                            names.Add(assignment.AssignmentName);
                        }
                    }
                }
            }

            return names;
        }

        public bool Add(ScheduleAssignmentViewModel assignment)
        {
            switch (assignment.AssignmentType)
            {
                case ScheduleAssignmentModel.AssignmentTypes.OneTime:
                case ScheduleAssignmentModel.AssignmentTypes.Holiday:

                    // if it's a duplicate. don't add it, we'll just return.
                    // dates must be within 3 years of the current date.
                    if (ExceptionAssignmentCollection.Any(node => node.AssignmentType == assignment.AssignmentType && node.Date == assignment.Date) ||
                        assignment.Date.AddYears(3) < System.DateTime.Today)
                    {
                        return false;
                    }

                    // Runs after the duplicate and age checks, so only a OneTime entry that passed
                    // them throws; a Holiday may have Year 0.
                    if (assignment.Year == 0 && assignment.AssignmentType == ScheduleAssignmentModel.AssignmentTypes.OneTime)
                    {
                        throw new System.InvalidOperationException(
                            $"Assignment with type {ScheduleAssignmentModel.AssignmentTypes.OneTime} must have a valid year component");
                    }

                    ExceptionAssignmentCollection.Add(assignment);
                    break;

                case ScheduleAssignmentModel.AssignmentTypes.Weekly:
                    // A weekly assignment is not stored itself; its Schedule is copied onto the
                    // seeded day entry. Any other type is ignored, yet true is still returned.
                    GetWeekDay(assignment.WeekDay).Schedule = assignment.Schedule;
                    break;
            }


            return true;
        }

        public bool IsDuplicate(ScheduleAssignmentViewModel assignment)
        {
            /* if its a weekly assignment then just check the week day */
            if (assignment.AssignmentType == ScheduleAssignmentModel.AssignmentTypes.Weekly)
            {
                foreach (var node in WeeklyAssignmentCollection)
                {
                    // Any weekly entry with the same WeekDay counts, so a day that already exists
                    // in the week list reports a duplicate.
                    if (node.AssignmentType == assignment.AssignmentType && node.WeekDay == assignment.WeekDay)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // && binds tighter than ||: a match needs the same type and date, and then either
                // two single-day entries with different AssignmentIDs, so an entry is not a
                // duplicate of itself, or different RecurrenceIDs. A RecurrenceID 2 entry and a
                // single-day entry on the same date therefore collide.
                return ExceptionAssignmentCollection.Any(node => node.AssignmentType == assignment.AssignmentType && node.Date == assignment.Date &&
                (node.RecurrenceID == 0 && assignment.RecurrenceID == 0 && node.AssignmentID != assignment.AssignmentID || node.RecurrenceID != assignment.RecurrenceID));
            }

            return false;
        }

        public void SetSpecialDay(SpecialDAY specialDay)
        {
            // For each date text, only the first exception entry matching recurrence id, DayText
            // and schedule id is renamed; the break ends the search for that date.
            foreach (var byteDate in specialDay.SpecialDayDate)
            {
                /* this date is a special day */
                foreach (var item in ExceptionAssignmentCollection)
                {
                    if (item.RecurrenceID == specialDay.SpecialDayRecurrenceID && item.DayText == byteDate && item.Schedule.ScheduleID == specialDay.SpecialDayEventlistID)
                    {
                        item.AssignmentName = specialDay.SpecialDayName;
                        break;
                    }
                }
            }
        }

        public void Clear()
        {
            // Dated entries are removed, but the seven weekly entries stay and only lose their
            // schedules.
            ExceptionAssignmentCollection.Clear();
            ClearWeekCollection();

            NotifyPropertyChanged("Clear");
        }

        public bool LoadFromXml(XmlNode xmlNode, SchedulesViewModel schedulesViewModel)
        {
            if (xmlNode.HasChildNodes)
            {
                // The handler is detached so a bulk load raises no event per added item; existing
                // entries are not cleared, so loading appends to them.
                ExceptionAssignmentCollection.ListChanged -= ExceptionAssignmentCollection_CollectionChanged;

                foreach (XmlNode node in xmlNode.ChildNodes)
                {
                    ScheduleAssignmentViewModel scheduleAssignmentViewModel = new ScheduleAssignmentViewModel(0);

                    // Each entry starts with id 0 and takes its values from its own node before
                    // Add sorts it into the weekly or exception list.
                    scheduleAssignmentViewModel.LoadFromXml(node, schedulesViewModel);

                    // Add's false result is ignored, so duplicate or too-old entries are dropped
                    // without notice.
                    Add(scheduleAssignmentViewModel);
                }

                ExceptionAssignmentCollection.ListChanged += ExceptionAssignmentCollection_CollectionChanged;
            }

            return true;
        }

        public void SaveToXml(XmlWriter writer)
        {
            // Weekly entries are written first and dated ones after, all in one element;
            // LoadFromXml reads them back through Add, which uses AssignmentType to sort them
            // again.
            writer.WriteStartElement(XmlNodeName);

            foreach (var item in WeeklyAssignmentCollection)
            {
                item.SaveToXml(writer);
            }

            foreach (var item in ExceptionAssignmentCollection)
            {
                item.SaveToXml(writer);
            }

            writer.WriteEndElement();
        }

        public ushort GetFirstAvailableAssignmentId()
        {
            ushort id = 1;

            // Result is the highest AssignmentID plus one, or 1 when the list is empty; unlike
            // recurrence ids, gaps are not reused. With ids 2 and 7 it returns 8.
            foreach (var item in ExceptionAssignmentCollection)
            {
                if (id <= item.AssignmentID)
                {
                    id = (ushort)(item.AssignmentID + 1);
                }
            }

            return id;
        }

        /// <summary>
        /// Key pair used only by GetAssignmentNamesForScheduleID to list each recurring series
        /// once.
        /// </summary>
        private struct RecurrenceHolidayStructure
        {
            public ushort RecurrenceID;
            public string AssignmentName;
        }

        private void NotifyPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void BuildDefaultWeekCollection()
        {
            // Entries 1 to 6 take their WeekDay from the loop counter cast to DaysOfWeek, and
            // Sunday is added last with id 0, giving the seven slots ClearWeekCollection expects.
            for (ushort i = 1; i < 7; i++)
            {
                var assignmentModel = new ScheduleAssignmentViewModel(i);
                assignmentModel.AssignmentType = ScheduleAssignmentModel.AssignmentTypes.Weekly;
                assignmentModel.WeekDay = (ScheduleAssignmentModel.DaysOfWeek)i;
                WeeklyAssignmentCollection.Add(assignmentModel);
            }

            var assignment = new ScheduleAssignmentViewModel(0);
            assignment.AssignmentType = ScheduleAssignmentModel.AssignmentTypes.Weekly;
            assignment.WeekDay = ScheduleAssignmentModel.DaysOfWeek.Sunday;
            WeeklyAssignmentCollection.Add(assignment);
        }

        private void ClearWeekCollection()
        {
            for (var i = 0; i < 7; i++)
            {
                // Assumes the seven seeded entries; only their schedules are reset.
                WeeklyAssignmentCollection[i].Schedule = null;
            }
        }

        private void ExceptionAssignmentCollection_CollectionChanged(object sender, ListChangedEventArgs e)
        {
            // The event name is the ListChangedType name, such as ItemAdded or ItemDeleted, so
            // listeners learn the kind of change instead of a property name.
            NotifyPropertyChanged($"{e.ListChangedType}");
        }


        private void WeeklyAssignmentCollection_CollectionChanged(object sender, ListChangedEventArgs e)
        {
            NotifyPropertyChanged($"{e.ListChangedType}");
        }
    }
}
