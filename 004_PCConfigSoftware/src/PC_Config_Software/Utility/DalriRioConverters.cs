using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Core;

namespace PC_Config_Software.Utility
{
    /// <summary>The converters DalriRio/View/DalriRioDeviceSettingsView declares.</summary>
    public class Bool2VisibilityConverter : FrescoUI.Utility.Bool2VisibilityConverter
    {
    }

    /// <summary>Visible gives Collapsed, anything else Visible.</summary>
    public class VisibilityInverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            Equals(value, Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Convert(value, targetType, parameter, culture);
    }

    /// <summary>
    /// A setting that may be on, off or not set: its value as the combo box's key and back, no
    /// value staying none.
    /// </summary>
    public class ThreeStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value == null || targetType.IsInstanceOfType(value) ? value : System.Convert.ChangeType(value, Nullable.GetUnderlyingType(targetType) ?? targetType, culture);
    }

    public class ThreeStateObjectConverter : ThreeStateConverter
    {
    }

    /// <summary>The dual zone off point as its number (1 for 110 %) and back.</summary>
    public class DualZoneOffPointConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is Enum ? System.Convert.ToByte(value, culture) : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value == null ? null : Enum.ToObject(typeof(FrescoFileUtilities.DalriRioDualZoneOffPoint), value);
    }

    /// <summary>An enum value as its description, anything else as its text.</summary>
    public class DalriRioStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is Enum e ? e.GetDescription() : value?.ToString();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}

namespace PC_Config_Software.Utility
{
    /// <summary>
    /// The operating modes DalriRioDeviceSettingsView lists; its dual-zone settings are off in
    /// DHQT, and RGB2 stands when none is chosen.
    /// </summary>
    public enum DalriRioGroupConfigurationValue
    {
        RGB2,
        DHQT
    }
}
