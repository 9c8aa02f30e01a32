/*
 * Holds the bindable state for the scheduling views: a set of DaySheduleModel entries, one
 * selected schedule per weekday, daily and special assignment tables, several selection slots and
 * the astronomic settings. Each property is a plain field behind a setter that raises
 * PropertyChanged with its own name, so WPF bindings update when the property is replaced. The
 * class has no logic of its own. Callers fill and read the properties and do any linking between
 * them. The locator registers it with SimpleIoc, which by default hands every caller the same
 * cached instance.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;

namespace Fresco.Utils.ViewModel
{
    public class ScheduleViewModel : ViewModelBase
    {
        /// <summary>
        /// Created empty in the constructor, so it is not null after construction.
        /// </summary>
        private ObservableCollection<DaySheduleModel> dayScheduleCollection;
        /// <summary>
        /// One slot per weekday, Monday through Sunday. Each is null until set, and nothing here
        /// ties it to an entry in DayScheduleCollection.
        /// </summary>
        private DaySheduleModel selectedMonSchedule;
        private DaySheduleModel selectedTueSchedule;
        private DaySheduleModel selectedWedSchedule;
        private DaySheduleModel selectedThuSchedule;
        private DaySheduleModel selectedFriSchedule;
        private DaySheduleModel selectedSatSchedule;
        private DaySheduleModel selectedSunSchedule;
        /// <summary>
        /// Both assignment tables are created by field initialisers, so bindings see an empty table
        /// before any caller assigns one.
        /// </summary>
        private ObservableCollection<DaySheduleModel> dailyAssignmentTable = new ObservableCollection<DaySheduleModel>();
        /// <summary>
        /// Fields without an initialiser start null; views bound to them show nothing until a
        /// caller sets the matching property.
        /// </summary>
        private ObservableCollection<EventListModel> dailyAssignSelectedEventList;
        private ObservableCollection<SpecialAssignItemModel> specialAssignmentTable = new ObservableCollection<SpecialAssignItemModel>();
        private DaySheduleModel creatorSelectedSchedule;
        private EventListModel creatorSelectedEvent;
        private SpecialAssignItemModel calendarClickedSpecialDay;
        private DaySheduleModel calendarClickedSpecialSchedule;
        private DaySheduleModel calendarClickedDayScheduleModel;
        private SpecialAssignItemModel selectedSpecialDayItem;
        private DaySheduleModel newSpecialSchedule;
        private EventListModel dailyEventListDisp;
        private AstronomicSettingsModel astronomicSettings;

        /// <summary>
        /// Replacing the collection raises this notification, while adding or removing items relies
        /// on ObservableCollection's own CollectionChanged, so both paths update bound lists.
        /// </summary>
        public ObservableCollection<DaySheduleModel> DayScheduleCollection
        {
            get
            {
                return dayScheduleCollection;
            }
            set
            {
                dayScheduleCollection = value;
                RaisePropertyChanged("DayScheduleCollection");
            }
        }
        /// <summary>
        /// The setter stores and notifies with no equality check, so assigning the same schedule
        /// again still raises PropertyChanged. The string literal must match the property name
        /// exactly or bindings will not refresh. The other six weekday properties follow the same
        /// pattern.
        /// </summary>
        public DaySheduleModel SelectedMonSchedule
        {
            get
            {
                return selectedMonSchedule;
            }
            set
            {
                selectedMonSchedule = value;
                RaisePropertyChanged("SelectedMonSchedule");
            }
        }
        public DaySheduleModel SelectedTueSchedule
        {
            get
            {
                return selectedTueSchedule;
            }
            set
            {
                selectedTueSchedule = value;
                RaisePropertyChanged("SelectedTueSchedule");
            }
        }
        public DaySheduleModel SelectedWedSchedule
        {
            get
            {
                return selectedWedSchedule;
            }
            set
            {
                selectedWedSchedule = value;
                RaisePropertyChanged("SelectedWedSchedule");
            }
        }
        public DaySheduleModel SelectedThuSchedule
        {
            get
            {
                return selectedThuSchedule;
            }
            set
            {
                selectedThuSchedule = value;
                RaisePropertyChanged("SelectedThuSchedule");
            }
        }
        public DaySheduleModel SelectedFriSchedule
        {
            get
            {
                return selectedFriSchedule;
            }
            set
            {
                selectedFriSchedule = value;
                RaisePropertyChanged("SelectedFriSchedule");
            }
        }
        public DaySheduleModel SelectedSatSchedule
        {
            get
            {
                return selectedSatSchedule;
            }
            set
            {
                selectedSatSchedule = value;
                RaisePropertyChanged("SelectedSatSchedule");
            }
        }
        public DaySheduleModel SelectedSunSchedule
        {
            get
            {
                return selectedSunSchedule;
            }
            set
            {
                selectedSunSchedule = value;
                RaisePropertyChanged("SelectedSunSchedule");
            }
        }
        public ObservableCollection<EventListModel> DailyAssignSelectedEventList
        {
            get
            {
                return dailyAssignSelectedEventList;
            }
            set
            {
                dailyAssignSelectedEventList = value;
                RaisePropertyChanged("DailyAssignSelectedEventList");
            }
        }
        /// <summary>
        /// Assigning a new table swaps the reference. Code that still holds the old collection
        /// keeps editing an instance the views no longer show.
        /// </summary>
        public ObservableCollection<DaySheduleModel> DailyAssignmentTable
        {
            get
            {
                return dailyAssignmentTable;
            }
            set
            {
                dailyAssignmentTable = value;
                RaisePropertyChanged("DailyAssignmentTable");
            }
        }
        public ObservableCollection<SpecialAssignItemModel> SpecialAssignmentTable
        {
            get
            {
                return specialAssignmentTable;
            }
            set
            {
                specialAssignmentTable = value;
                RaisePropertyChanged("SpecialAssignmentTable");
            }
        }
        public DaySheduleModel CreatorSelectedSchedule
        {
            get
            {
                return creatorSelectedSchedule;
            }
            set
            {
                creatorSelectedSchedule = value;
                RaisePropertyChanged("CreatorSelectedSchedule");
            }
        }
        public EventListModel CreatorSelectedEvent
        {
            get
            {
                return creatorSelectedEvent;
            }
            set
            {
                creatorSelectedEvent = value;
                RaisePropertyChanged("CreatorSelectedEvent");
            }
        }
        /// <summary>
        /// CalendarClickedSpecialDay, CalendarClickedSpecialSchedule and
        /// CalendarClickedDayScheduleModel are independent slots, and setting one does not clear or
        /// update the others.
        /// </summary>
        public SpecialAssignItemModel CalendarClickedSpecialDay
        {
            get
            {
                return calendarClickedSpecialDay;
            }
            set
            {
                calendarClickedSpecialDay = value;
                RaisePropertyChanged("CalendarClickedSpecialDay");
            }
        }
        public DaySheduleModel CalendarClickedSpecialSchedule
        {
            get
            {
                return calendarClickedSpecialSchedule;
            }
            set
            {
                calendarClickedSpecialSchedule = value;
                RaisePropertyChanged("CalendarClickedSpecialSchedule");
            }
        }
        public DaySheduleModel CalendarClickedDayScheduleModel
        {
            get
            {
                return calendarClickedDayScheduleModel;
            }
            set
            {
                calendarClickedDayScheduleModel = value;
                RaisePropertyChanged("CalendarClickedDayScheduleModel");
            }
        }
        public SpecialAssignItemModel SelectedSpecialDayItem
        {
            get
            {
                return selectedSpecialDayItem;
            }
            set
            {
                selectedSpecialDayItem = value;
                RaisePropertyChanged("SelectedSpecialDayItem");
            }
        }
        /// <summary>
        /// Null until assigned; unlike the two tables, no default instance is created.
        /// </summary>
        public DaySheduleModel NewSpecialSchedule
        {
            get
            {
                return newSpecialSchedule;
            }
            set
            {
                newSpecialSchedule = value;
                RaisePropertyChanged("NewSpecialSchedule");
            }
        }
        public EventListModel DailyEventListDisp
        {
            get
            {
                return dailyEventListDisp;
            }
            set
            {
                dailyEventListDisp = value;
                RaisePropertyChanged("DailyEventListDisp");
            }
        }
        /// <summary>
        /// Only replacing the reference raises this notification. Changes inside the
        /// AstronomicSettingsModel reach bindings only through events that model raises itself.
        /// </summary>
        public AstronomicSettingsModel AstronomicSettings
        {
            get
            {
                return astronomicSettings;
            }
            set
            {
                astronomicSettings = value;
                RaisePropertyChanged("AstronomicSettings");
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged here, but nothing can be subscribed yet, so the
        /// notification has no effect; the tables were already set by field initialisers.
        /// </summary>
        public ScheduleViewModel()
        {
            DayScheduleCollection = new ObservableCollection<DaySheduleModel>();
        }
    }
}
