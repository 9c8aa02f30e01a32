namespace PC_Config_Software.Frescos.View
{
    using FrescoUI.Utility;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for VirtualInputsView.xaml
    /// </summary>
    public partial class VirtualInputsView : UserControl
    {
        public VirtualInputsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// GotFocus bubbles up from the cells, so this runs whenever anything inside the grid takes
        /// focus.
        /// </summary>
        private void dataGridVirtualInput_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as DataGrid).DataGrid_EditAndFocus(e);
        }
    }
}
