/*
 * PropertyChanged event arguments that also carry the old and new values of the property that
 * changed, set once through the constructor.
 */
using System.ComponentModel;

namespace PC_Config_Software.Utility
{
	public class PropertyChangedExtendedEventArgs<T> : PropertyChangedEventArgs
	{
		public PropertyChangedExtendedEventArgs(string propertyName, T oldValue, T newValue) : base(propertyName)
		{
			OldValue = oldValue;
			NewValue = newValue;
		}

		public virtual T OldValue { get; private set; }
		public virtual T NewValue { get; private set; }
	}
}
