/*
 * Builds a grid of 24 room check boxes in code. Unless the user has typed a name, it keeps the
 * view model's RoomName in step with the ticked rooms. Typing in the name box sets IsManualName,
 * which stops the automatic naming from then on.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PC_Config_Software.Shared.SelectRoom
{
    /// <summary>
    /// Interaction logic for SelectRoomControl.xaml
    /// </summary>
    public partial class SelectRoomControl : UserControl
    {
        public static readonly DependencyProperty SelectRoomViewModelProperty =
            DependencyProperty.Register("SelectRoomViewModel", typeof(SelectRoomViewModel),typeof(SelectRoomControl));

        public SelectRoomViewModel SelectRoomViewModel
        {
            get
            {
                return (SelectRoomViewModel)GetValue(SelectRoomViewModelProperty);
            }
            set
            {
                SetValue(SelectRoomViewModelProperty,value);
            }
        }

        public SelectRoomControl()
        {
            InitializeComponent();
            // Clears any children declared in XAML, so the grid holds only the generated boxes.
            MyGrid.Children.Clear();
            for (int  i = 0; i < 24; i++ )
            {
                var newButton = new CheckBox
                {
                    Content = "Room " + (char)('A' + i),
                    Style = FindResource("CheckBoxStyle") as Style
                };
                newButton.Checked += CheckBox_Checked;
                newButton.Unchecked += CheckBox_Checked;
                // Four boxes fit in a row: box 5 (Room F) goes to column 1, row 1, so the 24 boxes
                // fill six rows.
                Grid.SetColumn(newButton, i % 4);
                Grid.SetRow(newButton, i / 4);
                // The path has no explicit source, so it resolves against the check box's
                // DataContext.
                var bindPath = "SelectRoomViewModel.RoomArray[" + i + "]";
                newButton.SetBinding(CheckBox.IsCheckedProperty, bindPath);
                MyGrid.Children.Add(newButton);
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (!SelectRoomViewModel.IsManualName)
            {
                string roomName = "Room ";
                for (byte i = 0; i < SelectRoomViewModel.RoomArray.Count; i++)
                {
                    if (SelectRoomViewModel.RoomArray[i])
                    {
                        roomName += (char) ('A' + i) + "+";
                    }
                }
                // Ticking A, C and D gives "Room A+C+D+", which becomes "Room A+C+D" once the
                // trailing plus is trimmed; with nothing ticked the name becomes empty.
                SelectRoomViewModel.RoomName = roomName == "Room " ? "" : roomName.TrimEnd('+');
            }
        }


        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            SelectRoomViewModel.IsManualName = true;
        }



    }
}
