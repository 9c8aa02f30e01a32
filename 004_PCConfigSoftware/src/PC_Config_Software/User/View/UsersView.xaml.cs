/*
 * Opens the add and edit dialogs for users and passes the results to the UsersViewModel found in
 * DataContext. Adding wraps a fresh UserModel in an edit view model that shares the existing user
 * collection, so the dialog's validation can check the new name against it. Editing and removing
 * take the row's own UserAddEditViewModel from the clicked button's DataContext.
 */
using System.Windows.Controls;
using System.Windows.Interop;
using PC_Config_Software.User.ViewModel;

namespace PC_Config_Software.User.View
{
    public partial class UsersView : UserControl
    {
        public UsersView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The handlers rely on this, so DataContext must be a UsersViewModel; any other
        /// DataContext gives null here.
        /// </summary>
        public UsersViewModel UsersViewModel => DataContext as UsersViewModel;

        private void BtnAddNewUser_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UserAddEditDialogView dialog = new UserAddEditDialogView(new UserAddEditViewModel(new Model.UserModel(), UsersViewModel.UserCollection))
            {
                Owner = System.Windows.Window.GetWindow(this)
            };
            // GetWindow returns null when this control has no WPF Window above it; the dialog's
            // Win32 owner is then set to the button's HwndSource handle.
            if (dialog.Owner == null)
            {
                WindowInteropHelper owner = new WindowInteropHelper(dialog)
                {
                    Owner = ((HwndSource)System.Windows.PresentationSource.FromVisual((Button)sender)).Handle
                };
            }

            if (dialog.ShowDialog() == true)
            {
                // AddNewUser is called first and UpdateUser second, both with the same dialog view
                // model.
                UsersViewModel.AddNewUser(dialog.UserAddEditViewModel);
                UsersViewModel.UpdateUser(dialog.UserAddEditViewModel);
            }
        }

        private void BtnEditUser_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The row's own view model is handed to the dialog, so edits change it directly.
            UserAddEditDialogView dialog = new UserAddEditDialogView((sender as Button)?.DataContext as UserAddEditViewModel);
            if (dialog.ShowDialog() == true)
            {
                UsersViewModel.UpdateUser(dialog.UserAddEditViewModel);
                return;
            }
            // On cancel, the fields are copied back from UserModel, which drops the edits.
            dialog.UserAddEditViewModel.ResetProperties();
        }

        private void BtnRemoveUser_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UserAddEditViewModel res = (sender as Button)?.DataContext as UserAddEditViewModel;
            UsersViewModel.RemoveUser(res);
        }
    }
}
