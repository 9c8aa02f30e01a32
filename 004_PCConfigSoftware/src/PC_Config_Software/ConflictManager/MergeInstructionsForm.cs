/*
 * Shows a fixed explanation of the merge choices, with an OK button and a "Do not show again" box
 * whose state is applied only when OK is clicked.
 */
using System.Windows.Forms;
using PC_Config_Software.App;

namespace PC_Config_Software.ConflictManager
{
    /// <summary>
    /// Tells how a merge with conflicts goes, before the conflicts are shown; "Do not show again"
    /// turns the DisplayMergeInstructions setting off.
    /// </summary>
    public class MergeInstructionsForm : Form
    {
        public MergeInstructionsForm()
        {
            Text = "Merge Instructions";
            Font = WinFormFonts.ExtraSmallFont;
            ClientSize = new System.Drawing.Size(420, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            var text = new Label
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(10),
                Text = "Some rooms of the imported project are already in the open project.\n\n" +
                       "For each of them choose Ignore (keep the open project's room), Overwrite (take the imported room) " +
                       "or Reassign (add the imported room under another number, optionally with its controllers). " +
                       "Everything else that the open project lacks is added."
            };
            var doNotShow = new CheckBox { Text = "Do not show again", AutoSize = true };
            var buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK };
            // An unchecked box changes nothing, so this form can turn the setting off but never
            // back on.
            buttonOk.Click += (s, e) =>
            {
                if (!doNotShow.Checked) return;
                Properties.Settings.Default.DisplayMergeInstructions = false;
                // Saved at once, so the choice lasts beyond this session.
                Properties.Settings.Default.Save();
            };
            // Right-to-left flow puts OK at the right edge and the check box to its left.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            buttons.Controls.Add(buttonOk);
            buttons.Controls.Add(doNotShow);
            Controls.Add(text);
            Controls.Add(buttons);
            // Enter clicks OK, which runs the same handler and closes the form through its
            // DialogResult.
            AcceptButton = buttonOk;
        }
    }
}
