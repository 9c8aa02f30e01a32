/*
 * Exposes a replaceable collection of device records and the currently selected record for
 * binding. Both setters raise change notifications so bound views refresh.
 */
using bltest.Model;
using System.Collections.ObjectModel;

namespace bltest.ViewModel
{
    class BLEdeviceViewModel  : GalaSoft.MvvmLight.ViewModelBase
    {
        ObservableCollection<BLEdeviceModel> bleDeviceCollection;

        private BLEdeviceModel selectedBLEDevice;

        public BLEdeviceViewModel()
        {
            // Starting empty instead of null gives bindings a list to read immediately.
            this.BleDeviceCollection = new ObservableCollection<BLEdeviceModel>();
        }

        public ObservableCollection<BLEdeviceModel> BleDeviceCollection
        {
            get { return bleDeviceCollection;}
            set
            {
                bleDeviceCollection = value;
                RaisePropertyChanged("BleDeviceCollection");
            }
        }


        public BLEdeviceModel SelectedBLEDevice
        {
            get { return selectedBLEDevice; }
            set
            {
                selectedBLEDevice = value;
                // Fires on every assignment, even for the same record, since values aren't
                // compared.
                RaisePropertyChanged("SelectedBLEDevice");
            }
        }

        

    }
}
