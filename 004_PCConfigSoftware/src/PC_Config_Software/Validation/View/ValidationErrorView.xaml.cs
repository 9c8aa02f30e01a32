/*
 * A WPF dialog that reports validation errors, each arriving as a NotificationMessage through the
 * default messenger and shown as an error box. Continue and Cancel give the caller of ShowDialog
 * true or false.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace PC_Config_Software.Validation.View
{
    /// <summary>
    /// ValidationErrorView.xaml
    /// </summary>
    public partial class ValidationErrorView
    {
        internal ValidationErrorView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this,DisplayMessages);
        }

        private void DisplayMessages(NotificationMessage m)
        {
            MessageBox.Show(m.Notification, "Error",MessageBoxButton.OK,MessageBoxImage.Hand);
        }

        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            // The caller reads this value; true means the user chose to continue despite the
            // errors.
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
