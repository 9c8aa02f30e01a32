/*
 * Declares the handler signature for extended property changes typed by T.
 */
namespace PC_Config_Software.Utility
{
    public delegate void PropertyChangedExtendedEventHandler<T>(object sender, PropertyChangedExtendedEventArgs<T> e);
}
