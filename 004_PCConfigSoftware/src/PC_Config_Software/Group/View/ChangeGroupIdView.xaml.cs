/*
 * Code-behind for a dialog that changes a group id. The id text box accepts only digits and
 * spaces, and the update button closes the window. The "update assignments" box stays checked
 * unless the user confirms, through a Yes/No warning, that prior assignments will be deleted.
 */
using MahApps.Metro.Controls;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
namespace PC_Config_Software.Group.View
{
    #region "Using"

    #endregion

    /// <summary>
    /// Interaction logic for ChangeGroupIdView.xaml
    /// </summary>
    public partial class ChangeGroupIdView : MetroWindow
    {
        public ChangeGroupIdView()
        {
            this.InitializeComponent();
            // Starts checked, so dropping assignments always needs an explicit uncheck and
            // confirmation.
            this.UpdateAssignmentsCheckBox.IsChecked = true;
        }

        private static bool IsNumeric(string text)
        {
            // The pattern matches any character that is not a digit or a space. For example, "12
            // 3" passes, while "1a" and "-5" fail. An empty string also passes.
            var regex = new Regex("[^0-9 ]");

            return !regex.IsMatch(text);
        }

        private void UpdateGroupButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult.
            this.Close();
        }

        private void NewGroupIdTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsNumeric(e.Text);
        }

        private void UpdateAssignmentsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (this.UpdateAssignmentsCheckBox.IsChecked == false)
            {
                var option = MessageBox.Show(this, "If you choose not to update assignments, any prior assignments will be deleted.  This will not be reversible.  Are you sure?", "Alert",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning);

                // Only No restores the check, and Yes leaves the box cleared. Re-checking never
                // prompts, because the handler acts only when the box is unchecked.
                switch (option)
                {
                    case MessageBoxResult.No:
                        this.UpdateAssignmentsCheckBox.IsChecked = true;
                        break;
                }
            }
        }
    }
}
