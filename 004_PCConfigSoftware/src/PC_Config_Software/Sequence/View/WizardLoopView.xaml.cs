/*
 * Keeps the repetition spin box's minimum and the selected loop's Count in step with a checkbox:
 * checking it sets both to 0, and unchecking sets both to 1. Each handler does nothing unless
 * DataContext's selected item is exactly a LoopViewModel.
 */
namespace PC_Config_Software.Sequence.View
{
    using System.Windows;
    using System.Windows.Controls;
    using PC_Config_Software.Sequence.ViewModel;

    /// <summary>
    /// Interaction logic for WizardLoopView.xaml
    /// </summary>
    public partial class WizardLoopView : UserControl
    {
        public WizardLoopView()
        {
            this.InitializeComponent();
        }

        private void CheckBoxChecked(object sender, RoutedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            if ((DataContext as SequencesViewModel).CurrentSequence.SelectedItem.GetType() != typeof(LoopViewModel))
            {
                return;
            }

            LoopViewModel vm = (LoopViewModel)((DataContext as SequencesViewModel).CurrentSequence.SelectedItem);
            // When checked, 0 becomes the lowest allowed value and the count is reset to it.
            this.RepUpDown.Minimum = 0;

            vm.Count = 0;
        }

        private void CheckBoxUnchecked(object sender, RoutedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            if ((DataContext as SequencesViewModel).CurrentSequence.SelectedItem.GetType() != typeof(LoopViewModel))
            {
                return;
            }

            LoopViewModel vm = (LoopViewModel)((DataContext as SequencesViewModel).CurrentSequence.SelectedItem);
            // When unchecked, the floor returns to 1 and Count is forced to 1, so the count
            // entered before the box was checked is not restored.
            this.RepUpDown.Minimum = 1;

            vm.Count = 1;
        }
    }
}
