/*
 * Keeps the task ID spin box's minimum and the selected signal's TaskID in step with a checkbox:
 * checking it sets both to -1, and unchecking sets both to 1. Each handler does nothing unless
 * DataContext's selected item is exactly a SignalViewModel, not a subclass.
 */
namespace PC_Config_Software.Sequence.View
{
    using System.Windows;
    using System.Windows.Controls;
    using PC_Config_Software.Sequence.ViewModel;

    /// <summary>
    /// Interaction logic for WizardSignalView.xaml
    /// </summary>
    public partial class WizardSignalView : UserControl
    {
        public WizardSignalView()
        {
            this.InitializeComponent();
        }

        private void CheckBoxChecked(object sender, RoutedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            if ((DataContext as SequencesViewModel).CurrentSequence.SelectedItem.GetType() != typeof(SignalViewModel))
            {
                return;
            }

            SignalViewModel vm = (SignalViewModel)((DataContext as SequencesViewModel).CurrentSequence.SelectedItem);
            // When checked, -1 becomes allowed and is assigned right away, replacing any task ID
            // that was entered.
            this.TaskIdUpDown.Minimum = -1;

            vm.TaskID = -1;
        }

        private void CheckBoxUnchecked(object sender, RoutedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            if ((DataContext as SequencesViewModel).CurrentSequence.SelectedItem.GetType() != typeof(SignalViewModel))
            {
                return;
            }

            SignalViewModel vm = (SignalViewModel)((DataContext as SequencesViewModel).CurrentSequence.SelectedItem);
            // When unchecked, IDs below 1 are no longer allowed and TaskID restarts at 1, so an ID
            // entered before the box was checked is not restored.
            this.TaskIdUpDown.Minimum = 1;

            vm.TaskID = 1;
        }
    }
}
