/*
 * A dialog for choosing a room from the first area of the system data. The window is its own
 * DataContext, so its XAML binds to SystemData and to CurrentRoom, and CurrentRoom raises
 * PropertyChanged whenever the selection really changes. Add closes the dialog with DialogResult
 * true and Cancel closes it with false; the caller then reads CurrentRoom.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FrescoUI.Utility;
using MahApps.Metro.Controls;
using PC_Config_Software.Shared.SelectRoom;
using PC_Config_Software.Utility;
using Xceed.Wpf.Toolkit;

namespace PC_Config_Software.BACNet.View
{
    /// <summary>
    /// Interaction logic for AddScenesFromRoomView.xaml
    /// </summary>
    // ReSharper disable once RedundantExtendsListEntry
    public partial class AddScenesFromRoomView : INotifyPropertyChanged
    {

        private Room.RoomModel _currentRoom;

        public Room.RoomModel CurrentRoom
        {
            get => _currentRoom;
            set
            {
                // Skips notification when the same room is assigned again, so bindings are not
                // refreshed for no reason.
                if (Equals(_currentRoom, value)) return;
                _currentRoom = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentRoom)));
            }
        }

        /// <summary>
        /// Getter-only and set only by the parameterised constructor, so it stays null when the
        /// parameterless constructor is used.
        /// </summary>
        public App.SystemDataModel SystemData { get; }

        public AddScenesFromRoomView()
        {
            InitializeComponent();
            DataContext = this;
        }

        public AddScenesFromRoomView(App.SystemDataModel systemDataModel) : this()
        {
            SystemData = systemDataModel;
            // DataContext was set before SystemData, so the room list's binding is told it now has one.
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(SystemData)));
            // Preselects the first room with a non-zero Id in Areas[0]. This assumes Areas has at
            // least one entry. If no room has a non-zero Id, FirstOrDefault leaves CurrentRoom at
            // its default.
            CurrentRoom = SystemData.Areas[0].RoomCollection.FirstOrDefault(x => x.Id != 0);
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
