/*
 * Code-behind for a user add/edit dialog whose DataContext is the given UserAddEditViewModel; it
 * fills the password boxes on open and, on save, closes only once validation passes.
 */
using System.Windows;
using PC_Config_Software.Utility;
using PC_Config_Software.User.Model;
using PC_Config_Software.User.ViewModel;
using PC_Config_Software.Properties;

namespace PC_Config_Software.User.View
{
    public partial class UserAddEditDialogView
    {
        public UserAddEditViewModel UserAddEditViewModel => this.DataContext as UserAddEditViewModel;

        public UserAddEditDialogView(UserAddEditViewModel viewModel)
        {
            // Must come first, because UserAddEditViewModel casts DataContext and would be null
            // when the password boxes are filled below.
            this.DataContext = viewModel;
            InitializeComponent();
            passwordBoxPassword.Password = UserAddEditViewModel.Password;
            passwordBoxConfirmPassword.Password = UserAddEditViewModel.Password;
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // When plaintext entry is allowed, the boxes are not copied, so the view model keeps
            // the Password and PasswordConfirmation it already holds.
            if (!Settings.Default.AllowPlaintextPasswordEntry) {
                UserAddEditViewModel.Password = passwordBoxPassword.Password;
                UserAddEditViewModel.PasswordConfirmation = passwordBoxConfirmPassword.Password;
            }

            UserAddEditViewModel.Validate();

            // With errors, DialogResult stays unset and the dialog remains open.
            if (!UserAddEditViewModel.HasErrors) this.DialogResult = true;
        }
    }
}
