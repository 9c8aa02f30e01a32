using System.Windows;

namespace PC_Config_Software.Outputs.View
{
    /// <summary>The output grid's mass change over an OutputGridMassChangeViewModel.</summary>
    public partial class OutputGridMassChangeView : Window
    {
        public OutputGridMassChangeView()
        {
            InitializeComponent();
        }

        private void Close(object sender, RoutedEventArgs e) => Close();
    }
}
