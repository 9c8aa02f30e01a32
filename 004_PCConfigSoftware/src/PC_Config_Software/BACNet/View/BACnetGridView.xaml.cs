/*
 * Code-behind for the grid of BACnet objects held in Model.SystemData.BACNet. Row buttons link an
 * object to a room through SelectRoomView or remove it from the collection. The scenes button asks
 * for a room with AddScenesFromRoomView and passes it to Model.AddScenes. Changing a row's combo
 * box re-runs the duplicate check for that row's network and sets or clears each object's error
 * state.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using PC_Config_Software.App;
using PC_Config_Software.BACNet.ViewModel;
using PC_Config_Software.Shared.SelectRoom;
using PC_Config_Software.Utility;
using FrescoUI.Utility;

namespace PC_Config_Software.BACNet.View
{
    /// <summary>
    /// Interaction logic for BACnetGridView.xaml
    /// </summary>
    public partial class BACnetGridView
    {
        public BACnetGridView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Read from DataContext on each use, so it is null while the DataContext is not a
        /// BACnetGridViewModel.
        /// </summary>
        private BACnetGridViewModel Model => DataContext as BACnetGridViewModel;
        private void LinkButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender == null) return;
            var btn = (Button)sender;
            var vm = (BACNetViewModel)btn.DataContext;            
            if (vm == null) return;
            // The dialog opens on the row's current RoomId. Only a non-null result replaces it.
            var setValue = WpfExtensions.ShowDialog(new SelectRoomView(new SelectRoomViewModel(FirmwareObjType.OBJ_TYPE_LINK, vm.RoomId)), y => y.Model, AppWindow.MainApp);
            if (setValue != null)
                vm.RoomId = setValue.RoomId;
        }
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender == null) return;
            var btn = (Button)sender;
            if (btn.DataContext is BACNetViewModel vm)
                Model.SystemData.BACNet.Collection.Remove(vm);
        }
        private void DataGridCell_GotFocus(object sender, RoutedEventArgs e)
        {
        }
        private void DataGridColumnHeader_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(!(sender is ComboBox cmb))
                return;
            if(!(cmb.DataContext is BACNetViewModel vm))
                return;
            // Objects returned by ValidateAndCorrectObjectInstances count as conflicting. The
            // HashSet makes the per-row lookup below cheap.
            var dupes = Model.SystemData.BACNet.ValidateAndCorrectObjectInstances(vm).ToHashSet();
            // Only objects sharing the changed row's NetworkId are updated, so errors on other
            // networks are left as they were.
            foreach (var objectInstance in Model.SystemData.BACNet.Collection.Where(x => x.NetworkId == vm.NetworkId))
            {
                if (dupes.Contains(objectInstance))
                {
                    objectInstance.HasError = true;
                    // Lists every other conflicting object. For example, if A and B clash, A's
                    // message reads "A Object ID conflicts with B."
                    objectInstance.Error =
                        $"{objectInstance.ObjectName} Object ID conflicts with {string.Join(", ",dupes.Where(x => x != objectInstance).Select(x => x.ObjectName))}. " +
                        $"Please edit or delete one of the objects so that their IDs no longer conflict";
                }
                else
                {
                    // Clears errors left from an earlier conflict that no longer applies.
                    objectInstance.HasError = false;
                    objectInstance.Error = null;
                }
            }
        }

        private void DataGridBacnet_GotFocus(object sender, RoutedEventArgs e)
        {
            WpfExtensions.DataGrid_EditAndFocus(sender as DataGrid, e);
        }

        private void AddScenesButton_Click(object sender, RoutedEventArgs e)
        {
            // A null room means the dialog produced no selection, and no scenes are added.
            var room = WpfExtensions.ShowDialog(new AddScenesFromRoomView(Model.SystemData), v => v.CurrentRoom, AppWindow.MainApp);
            if (room != null)
                Model.AddScenes(room);
        }

        public void CancelEdit()
        {
            // Lets outside code discard the grid's pending cell or row edit.
            dataGridBacnet.CancelEdit();
        }
    }
}
