/*
 * When the control loads, the sequence name box gets keyboard focus with all its text selected, so
 * typing replaces the current name at once.
 */
namespace PC_Config_Software.Sequence.View
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for WizardSequenceView.xaml
    /// </summary>
    public partial class WizardSequenceView : UserControl
    {
        public WizardSequenceView()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.SequenceName.Focus();
            this.SequenceName.SelectAll();
        }
    }
}
