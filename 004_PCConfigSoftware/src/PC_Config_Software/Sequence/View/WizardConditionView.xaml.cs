/*
 * Limits the seconds text box to digit keystrokes and passes target and color choices to the
 * ConditionViewModel being edited. Both view-model handlers find that view model through
 * DataContext, a SequencesViewModel whose CurrentSequence.SelectedItem is the node open in the
 * wizard.
 */
namespace PC_Config_Software.Sequence.View
{
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Fresco.ColorPicker.Tool;
    using PC_Config_Software.Sequence.ViewModel;

    /// <summary>
    /// Interaction logic for WizardConditionView.xaml
    /// </summary>
    public partial class WizardConditionView : UserControl
    {
        public WizardConditionView()
        {
            InitializeComponent();
        }

        private static bool IsTextAllowed(string text)
        {
            // The pattern matches any run of non-digits, so text passes only if it is all digits:
            // "42" passes, "4a" fails, and an empty string has no match and passes.
            Regex regex = new Regex("[^0-9]+");
            return !regex.IsMatch(text);
        }

        private void TextBoxSecondsPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed characters before they reach the text box.
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void ComboBoxTargetSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            // The type check is exact, so the handler acts only while a ConditionViewModel itself
            // is selected.
            if ((DataContext as SequencesViewModel).CurrentSequence.SelectedItem.GetType() != typeof(ConditionViewModel))
            {
                return;
            }

            ConditionViewModel vm = (ConditionViewModel)((DataContext as SequencesViewModel).CurrentSequence.SelectedItem);

            vm.ConfigureParameters();
        }

        private void ColorButton_Click(object sender, RoutedEventArgs e)
        {
            ColorPicker colorPicker = new ColorPicker();
            colorPicker.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            colorPicker.ShowDialog();

            // Value is overwritten only when the dialog reports a chosen color; otherwise the old
            // value stays.
            if (colorPicker.withColor())
            {
                ConditionViewModel vm = (ConditionViewModel)((DataContext as SequencesViewModel).CurrentSequence.SelectedItem);
                // The color is stored as comma-separated text, for example red 255, green 128,
                // blue 0 gives "255, 128, 0".
                vm.Value = colorPicker.returnColor().red.ToString() + ", " +
                    colorPicker.returnColor().green.ToString() + ", " +
                    colorPicker.returnColor().blue.ToString();
            }
        }
    }
}
