/*
 * Keeps a most-recently-used list of file paths in the application's persisted settings, with the
 * newest path first, and raises PropertyChanged after each change so bound views can refresh. The
 * constructor creates the list when the settings hold none, and the other members rely on that.
 * All instances read and change the same settings list.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.Specialized;
using PC_Config_Software.Properties;
using System.IO;

namespace PC_Config_Software.Project.ViewModel
{
    public class MRUFileViewModel : INotifyPropertyChanged
    {
        public MRUFileViewModel()
        {
            if (Settings.Default.MRUFileList == null)
            {
                Settings.Default.MRUFileList = new StringCollection();
            }
        }

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Properties

        public IEnumerable<string> Collection
        {
            get
            {
                // OfType is evaluated lazily over the live settings list, so enumerating again
                // reflects later changes.
                return Settings.Default.MRUFileList.OfType<string>();
            }
        }

        #endregion

        #region Public Methods

        public void Add(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return;

            // Removing first keeps each path in the list only once. A path whose file no longer
            // exists is dropped and not re-added, and then no event fires.
            Settings.Default.MRUFileList.Remove(fileName);
            if(File.Exists(fileName))
            {
                Settings.Default.MRUFileList.Insert(0, fileName);
                // The event carries the action name rather than a property name, so listeners must
                // re-read Collection on any notification.
                OnPropertyChanged("Add");
            }
        }

        public void Remove(string fileName)
        {
            Settings.Default.MRUFileList.Remove(fileName);
            OnPropertyChanged("Remove");
        }

        public void RemoveAll()
        {
            Settings.Default.MRUFileList.Clear();
            OnPropertyChanged("RemoveAll");
        }

        #endregion


        #region Protected Methods

        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
