/*
 * Code-behind for the modal mass-change window: one button closes it, and another lets the user
 * pick a room for the mass change.
 */
using System.Windows;
using System.Windows.Controls;
using NLog;
using PC_Config_Software.App;
using FrescoUI.Utility;
using System.Windows.Controls.Primitives;
using PC_Config_Software.Utility;
using MahApps.Metro.Controls;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Shared.SelectRoom;
using static PC_Config_Software.Utility.FrescoFileUtilities;

namespace PC_Config_Software.Inputs.View
{
    public partial class InputGridMassChangeView : MetroWindow
    {
        public InputGridMassChangeView()
        {
            this.InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Opens the room selector for link objects, preselected with the view model's RoomId and
        /// modal over this window.
        /// </summary>
        private void Button_Click_RoomLink(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                // The hard cast requires the button's DataContext to be an
                // InputGridMassChangeViewModel.
                InputGridMassChangeViewModel massChangeViewModel = (InputGridMassChangeViewModel)((Button)sender).DataContext;
                if (massChangeViewModel != null)
                {
                    var selectRoomView = new SelectRoomView(new SelectRoomViewModel(FirmwareObjType.OBJ_TYPE_LINK, massChangeViewModel.RoomId));
                    var viewModel = selectRoomView.ShowDialog((m) => m.Model, this);
                    // A null result leaves RoomId unchanged; otherwise the chosen room's RoomId is
                    // copied into the mass-change view model.
                    if (viewModel != null)
                    {
                        massChangeViewModel.RoomId = viewModel.RoomId;
                    }
                }
            }
        }
    }
}
