using System.Windows.Forms;
using PC_Config_Software.App;

namespace PC_Config_Software.Transfer
{
    /// <summary>Asks whether to restart the controller now that the project is on it: Yes or No.</summary>
    public class RebootForm : Form
    {
        public RebootForm()
        {
            Text = "Reboot Controller";
            Font = WinFormFonts.ExtraSmallFont;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(360, 120);
            var buttonYes = new Button { Text = "Yes", DialogResult = DialogResult.Yes };
            var buttonNo = new Button { Text = "No", DialogResult = DialogResult.No };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            buttons.Controls.Add(buttonNo);
            buttons.Controls.Add(buttonYes);
            Controls.Add(new Label { Dock = DockStyle.Fill, Padding = new Padding(10), Text = "The project has been transferred. Reset the controller now so that it takes effect?" });
            Controls.Add(buttons);
            AcceptButton = buttonYes;
            CancelButton = buttonNo;
        }
    }
}
