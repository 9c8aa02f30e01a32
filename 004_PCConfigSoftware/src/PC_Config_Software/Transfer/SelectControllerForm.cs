using System;
using System.Linq;
using System.Windows.Forms;
using PC_Config_Software.App;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Transfer
{
    /// <summary>
    /// Asks which controller of the project an attached controller is, when it cannot be found by
    /// its serial number or its ids. OK only with a controller picked.
    /// </summary>
    public class SelectControllerForm : Form
    {
        private readonly ListBox listBoxControllers;

        public SelectControllerForm(MainDocumentClass mainDocument)
        {
            Font = WinFormFonts.ExtraSmallFont;
            Text = "Select Controller";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(300, 260);

            var label = new Label { Text = "The attached controller was not found in the project. Select the controller to send:", Dock = DockStyle.Top, Height = 40 };
            listBoxControllers = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Text" };
            listBoxControllers.Items.AddRange(mainDocument.SystemData.HardwareNodes.Collection.Descendants()
                .Where(n => n.NodeType == Constants.HardwareNodeType.ZENROTROController).Cast<object>().ToArray());
            var buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Enabled = false };
            var buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            buttons.Controls.Add(buttonCancel);
            buttons.Controls.Add(buttonOk);
            listBoxControllers.SelectedIndexChanged += (s, e) => buttonOk.Enabled = SelectedNode != null;
            listBoxControllers.DoubleClick += (s, e) => { if (SelectedNode != null) DialogResult = DialogResult.OK; };

            Controls.Add(listBoxControllers);
            Controls.Add(label);
            Controls.Add(buttons);
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
        }

        /// <summary>The controller node picked; null while none is.</summary>
        public HardwareNode SelectedNode => listBoxControllers.SelectedItem as HardwareNode;
    }
}
