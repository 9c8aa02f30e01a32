/*
 * Builds a fixed-size, three-button dialog entirely in its constructor, and the choice comes back
 * as the DialogResult of the button that was pressed.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PC_Config_Software.App
{
    /// <summary>
    /// Asks whether to save the changed project: OK saves, Ignore discards the changes and Cancel
    /// keeps the program on the project.
    /// </summary>
    public class SaveOnExit : Form
    {
        public SaveOnExit()
        {
            Text = "Fresco Studio";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 110);
            Controls.Add(new Label { Text = "The project has changed. Save the changes?", Location = new Point(12, 15), AutoSize = true, Font = WinFormFonts.SmallFont });
            // Each button's DialogResult closes the modal dialog and becomes the value ShowDialog
            // returns, so no click handlers are needed.
            var save = new Button { Text = "Save", DialogResult = DialogResult.OK, Location = new Point(84, 70) };
            var discard = new Button { Text = "Don't save", DialogResult = DialogResult.Ignore, Location = new Point(174, 70) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(264, 70) };
            Controls.AddRange(new Control[] { save, discard, cancel });
            // Enter presses Save and Escape presses Cancel, so no key press alone discards the
            // changes.
            AcceptButton = save;
            CancelButton = cancel;
        }
    }
}
