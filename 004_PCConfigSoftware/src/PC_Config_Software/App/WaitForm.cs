using System.Drawing;
using System.Windows.Forms;

namespace PC_Config_Software.App
{
    /// <summary>Small borderless window shown over the main window while a project is read.</summary>
    public class WaitForm : Form
    {
        public WaitForm()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(260, 70);
            Text = "Fresco Studio";
            Controls.Add(new Label { Text = "Please wait...", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = WinFormFonts.MediumFont });
        }

        /// <summary>Centred on the owner, which a modeless Show does not do by itself.</summary>
        public new void Show(IWin32Window owner)
        {
            if (owner is Form form)
            {
                StartPosition = FormStartPosition.Manual;
                Location = new Point(form.Left + (form.Width - Width) / 2, form.Top + (form.Height - Height) / 2);
            }
            base.Show(owner);
        }
    }
}
