/*
 * Bindable holder for a collection of Schedule_Event_GroupModel items, served to views through the
 * locator's ScheduleEventGroup property. Replacing the collection raises PropertyChanged, while
 * item changes notify through the collection.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;

namespace Fresco.Utils.ViewModel
{
    public class _Schedule_EventGroupViewModel : ViewModelBase
    {
        private ObservableCollection<Schedule_Event_GroupModel> scheduleEventGroupCollection;
        public ObservableCollection<Schedule_Event_GroupModel> ScheduleEventGroupCollection
        {
            get
            {
                return this.scheduleEventGroupCollection;
            }
            set
            {
                this.scheduleEventGroupCollection = value;
                RaisePropertyChanged("ScheduleEventGroupCollection");
            }
        }

        public _Schedule_EventGroupViewModel()
        {
            // Assigning through the property rather than the field also raises PropertyChanged,
            // though nothing can be listening yet.
            this.ScheduleEventGroupCollection = new ObservableCollection<Schedule_Event_GroupModel>();
        }
    }
}
