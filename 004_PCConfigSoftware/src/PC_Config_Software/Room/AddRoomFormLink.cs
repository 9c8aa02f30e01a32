/*
 * Builds a small fixed-size dialog in code that asks for a room number and an optional display
 * name.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PC_Config_Software.Room
{
    /// <summary>
    /// Asks for the room a schedule's link event targets: its number and a name to show on the
    /// event. OK gives RoomId and RoomName.
    /// </summary>
    public class AddRoomFormLink : Form
    {
        /// <summary>
        /// The range of 1 to 9999 keeps RoomId above zero.
        /// </summary>
        private readonly NumericUpDown roomId = new NumericUpDown { Minimum = 1, Maximum = 9999, Location = new Point(100, 12), Width = 120 };
        private readonly TextBox roomName = new TextBox { Location = new Point(100, 42), Width = 180 };

        public AddRoomFormLink()
        {
            Text = "Link to room";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(300, 110);
            // A button that carries a DialogResult closes the form with that result when clicked.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(124, 76) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(206, 76) };
            Controls.AddRange(new Control[] { new Label { Text = "Room number", Location = new Point(12, 14) }, roomId, new Label { Text = "Name", Location = new Point(12, 44) }, roomName, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// The control shows no decimal places here, so the cast loses nothing.
        /// </summary>
        public uint RoomId => (uint)roomId.Value;

        /// <summary>
        /// A blank name falls back to the number, so room 12 gives "Room 12".
        /// </summary>
        public string RoomName => string.IsNullOrEmpty(roomName.Text) ? "Room " + RoomId : roomName.Text;
    }
}
