/*
 * Bindable view model with a collection of EventListModel items and a colour temperature value;
 * each setter stores the value and raises PropertyChanged with the property's name so WPF bindings
 * refresh.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;

namespace Fresco.Utils.ViewModel
{
    public class EventListViewModel : ViewModelBase
    {
        private ObservableCollection<EventListModel> eventListCollection;
        private uint colorTempValue;

        public EventListViewModel()
        {
            // Starts with an empty collection, so it is not null after construction; item edits
            // notify through ObservableCollection's own events.
            EventListCollection = new ObservableCollection<EventListModel>();
        }

        public ObservableCollection<EventListModel> EventListCollection
        {
            get
            {
                return this.eventListCollection;
            }
            set
            {
                this.eventListCollection = value;
                RaisePropertyChanged("EventListCollection");
            }
        }

        public uint ColorTempValue
        {
            get
            {
                return this.colorTempValue;
            }
            set
            {
                this.colorTempValue = value;
                RaisePropertyChanged("ColorTempValue");
            }
        }
    }
}
