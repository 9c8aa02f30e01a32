/*
 * Shows a controller's virtual inputs in a grid and answers the editor view model's messenger
 * notices. The view model asks for a room to link, and this view opens a room picker and sends the
 * choice back. It also shows message boxes when the view model refuses a link.
 */
namespace PC_Config_Software.Frescos.View
{
    using FrescoUI.Utility;
    using GalaSoft.MvvmLight.Messaging;
    using PC_Config_Software.Frescos.ViewModel;
    using PC_Config_Software.Shared.SelectRoom;
    using PC_Config_Software.Utility;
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

            // The view model's Add asks for the linked room; the chosen room goes back on its result token. Its refusals are shown.
            Messenger.Default.Register<NotificationMessage>(this, message =>
            {
                // Every instance registered with the messenger gets each notice, so the IsVisible
                // check lets only a view on screen open a dialog or a message box.
                if (message.Notification == FrescoEditorViewModel.ShowSelectRoomForInputDialog && this.IsVisible)
                {
                    // The picker lists only room objects and is owned by this control's window;
                    // the lambda picks the dialog's returned value from its view model.
                    var room = new SelectRoomView(new SelectRoomViewModel(FirmwareObjType.OBJ_TYPE_ROOM)).ShowDialog(v => v.Model, Window.GetWindow(this));
                    // The result goes out under the result token, so only receivers registered for
                    // that token get it.
                    Messenger.Default.Send(room, FrescoEditorViewModel.ShowSelectRoomForInputResult);
                }
                else if (message.Notification == FrescoEditorViewModel.LinkAlreadyExists && this.IsVisible)
                {
                    MessageBox.Show("An input of this controller already links that room.", "Room Links");
                }
                else if (message.Notification == FrescoEditorViewModel.MaxNumberOfLinksExceeded && this.IsVisible)
                {
                    MessageBox.Show("This controller already has the most room links it can take (100).", "Room Links");
                }
            });
        }

        /// <summary>
        /// Passes the focus event to the shared DataGrid helper, using the grid that raised it.
        /// </summary>
        private void dataGridVirtualInput_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as DataGrid).DataGrid_EditAndFocus(e);
        }
    }
}
