using System;
using System.ComponentModel;
using System.Windows.Forms;
using Core;
using FrescoService.Network;
using PC_Config_Software.App;
using PC_Config_Software.Transfer.ViewModel;

namespace PC_Config_Software.Transfer
{
    /// <summary>
    /// The base of the Send and Import pages: the connection type (a drive, or a controller on the
    /// network), its picker, and Cancel. Picking a drive or a controller raises TransferData with
    /// SelectedDrive or DiscoveredController set.
    /// </summary>
    public class TransferPanel : UserControl
    {
        private MainDocumentClass mainDocument;
        private readonly ComboBox comboBoxType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
        private readonly Button buttonCancel = new Button { Text = "Cancel", AutoSize = true, Anchor = AnchorStyles.Right };
        protected readonly USBConnectionControl usbTransfer = new USBConnectionControl { Dock = DockStyle.Fill };
        protected readonly EthernetConnectionControl ethernetConnectionControl1 = new EthernetConnectionControl { Dock = DockStyle.Fill };

        /// <param name="import">The Import page (else the Send page): the titles and buttons say so.</param>
        public TransferPanel(bool import)
        {
            Font = WinFormFonts.SmallFont;
            var verb = import ? "Import" : "Send";
            usbTransfer.ButtonText = ethernetConnectionControl1.ButtonText = verb;
            usbTransfer.Title = verb + (import ? " from" : " to") + " a controller's drive";
            ethernetConnectionControl1.Title = verb + (import ? " from" : " to") + " a controller on the network";
            foreach (TransferType type in new[] { TransferType.Usb, TransferType.Ethernet }) comboBoxType.Items.Add(type.GetDescription());
            comboBoxType.SelectedIndexChanged += (s, e) =>
            {
                usbTransfer.Visible = TransferType == TransferType.Usb;
                ethernetConnectionControl1.Visible = !usbTransfer.Visible;
            };
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            top.Controls.Add(new Label { Text = "Connection Type:", AutoSize = true, Anchor = AnchorStyles.Left });
            top.Controls.Add(comboBoxType);
            top.Controls.Add(buttonCancel);
            Controls.Add(usbTransfer);
            Controls.Add(ethernetConnectionControl1);
            Controls.Add(top);
            comboBoxType.SelectedIndex = 0;

            buttonCancel.Click += (s, e) => ButtonCancel_Click(s, e);
            usbTransfer.PropertyChanged += (s, e) =>
            {
                SelectedDrive = e.PropertyName;
                TransferData?.Invoke(this, EventArgs.Empty);
            };
            ethernetConnectionControl1.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != "ControllerClicked") return;
                DiscoveredController = ethernetConnectionControl1.SelectedController;
                TransferData?.Invoke(this, EventArgs.Empty);
            };
        }

        /// <summary>A drive or a controller was picked for the transfer.</summary>
        public event EventHandler TransferData;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MainDocumentClass MainDocument
        {
            get => mainDocument;
            set => ethernetConnectionControl1.MainDocument = mainDocument = value;
        }

        public TransferType TransferType => (TransferType)EnumUtils.EnumValueOf((string)comboBoxType.SelectedItem, typeof(TransferType));

        /// <summary>The drive picked, ending with a separator.</summary>
        public string SelectedDrive { get; private set; }

        public DiscoveredControllerViewModel DiscoveredController { get; private set; }

        public void EnableButtons(bool enable)
        {
            usbTransfer.Enabled = ethernetConnectionControl1.Enabled = comboBoxType.Enabled = enable;
        }

        protected virtual void ButtonCancel_Click(object sender, EventArgs e)
        {
        }
    }
}
