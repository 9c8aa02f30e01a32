using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using FrescoUI.Utility;
using GalaSoft.MvvmLight.Messaging;
using PC_Config_Software.App;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Outputs.View
{
    /// <summary>
    /// The outputs grid of the WPF editors (relay cards, dalriRio devices) over an
    /// OutputsGridViewModel; a right click over cells of several rows asks it for the mass change,
    /// which it answers through the messenger with the project.
    /// </summary>
    public partial class OutputGridView : UserControl
    {
        public OutputGridView()
        {
            InitializeComponent();
            Loaded += (o, e) =>
            {
                if (DataContext is OutputsGridViewModel outputs)
                {
                    Messenger.Default.Register<SystemDataModel>(this, outputs.ShowMassChangeDialog, ShowMassChange);
                }
            };
            Unloaded += (o, e) => Messenger.Default.Unregister(this);
        }

        private void ShowMassChange(SystemDataModel systemData)
        {
            var view = new OutputGridMassChangeView { DataContext = new OutputGridMassChangeViewModel(dataGridOutputs.SelectedCells, systemData) };
            view.ShowDialog(AppWindow.MainApp);
        }

        private void DataGridOutputs_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var outputs = (OutputsGridViewModel)DataContext;
            if (outputs.MassChangeCommand.CanExecute(dataGridOutputs.SelectedCells))
            {
                outputs.MassChangeCommand.Execute(this);
            }
        }
    }

    /// <summary>An output's Low/High Set choices: low-voltage ones for dalriRio low-voltage dimmers and relays.</summary>
    public class VoltageListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is OutputViewModel output && (output.OutputType == Constants.OutputTypeEnum.DalriRioLowVoltageDimmer || output.OutputType == Constants.OutputTypeEnum.DalriRioRelay)
                ? VoltageSetting.LowVoltageSettings : VoltageSetting.HighVoltageSettings;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
