using System.Collections.Generic;
using System.ComponentModel;

namespace Fresco.Utils
{
    /// <summary>Base of bindable flags: a setter stores a changed value and then raises PropertyChanged.</summary>
    public abstract class NotifyProperyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Stores newValue in field and returns true when they differ.</summary>
        protected bool CheckPropertyChanged<T>(string propertyName, ref T field, ref T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue)) return false;
            field = newValue;
            return true;
        }

        protected void FirePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
