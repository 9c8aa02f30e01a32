/*
 * Bindable holder for a collection of _Event_Model items. The constructor assigns an empty
 * collection, so it is not null after construction, and replacing it raises PropertyChanged.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;

namespace Fresco.Utils.ViewModel
{
    public class _Event_ViewModel : ViewModelBase
    {
        private ObservableCollection<_Event_Model> eventCollection;
        public ObservableCollection<_Event_Model> EventCollection
        {
            get
            {
                return eventCollection;
            }
            set
            {
                eventCollection = value;
                RaisePropertyChanged("EventCollection");
            }
        }

        public _Event_ViewModel()
        {
            EventCollection = new ObservableCollection<_Event_Model>();
        }
    }
}
