/*
 * Declares a PropertyChanged event that uses the extended handler typed by T.
 */
namespace PC_Config_Software.Utility
{
    public interface INotifyPropertyChangedExtended<T>
    {
        event PropertyChangedExtendedEventHandler<T> PropertyChanged;
    }
}
