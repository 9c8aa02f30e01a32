/*
 * Resets a Fresco device to factory defaults over either Ethernet or USB. The selection control's
 * TransferTypeChanged event decides which of two connection panels is visible and what
 * instructions appear; the two panels share the same position and size. The USB panel's
 * PropertyChanged passes a drive, and that drive's Bin folder is deleted. The Ethernet panel's
 * ControllerClicked connects to the selected controller, empties its Bin folder and offers a
 * reboot. Each handled action asks for confirmation first and ends by hiding the form rather than
 * closing it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows;
using NLog;
using PC_Config_Software.App;
using PC_Config_Software.Transfer;

namespace PC_Config_Software.FactoryReset
{
    public class FactoryReset : System.Windows.Forms.Form
    {
        private IContainer components;
        private ConnectionSelectionControl connectionSelectionControl1;
        private USBConnectionControl usbConnectionControl1;
        private EthernetConnectionControl ethernetConnectionControl1;
        private System.Windows.Forms.Button buttonCancel;

        /// <summary>
        /// Supplies the passphrases and project id that DeleteBinVer1 needs to open the network
        /// connection.
        /// </summary>
        private MainDocumentClass MainDocument { get; }

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        public FactoryReset(MainDocumentClass mainDocument)
        {
            Font = WinFormFonts.ExtraSmallFont;

            InitializeComponent();

            MainDocument = mainDocument;
            // The search opens encrypted controllers with the project's passphrases.
            ethernetConnectionControl1.MainDocument = mainDocument;
            // InitializeComponent has already subscribed to TransferTypeChanged, so this selection
            // runs OnConnectionSelectionControl1TransferTypeChanged. That sets up the Ethernet
            // panel and its instructions before the form is shown.
            connectionSelectionControl1.TransferType = FrescoService.Network.TransferType.Network;
        }

        private void OnButtonCancelClick(object sender, EventArgs e)
        {
            // Only hides the form; it is not closed or disposed here, so the caller still owns the
            // instance.
            Visible = false;
        }

        private void OnConnectionSelectionControl1TransferTypeChanged(object sender, ConnectionSelectionControl.ThresholdReachedEventArgs e)
        {
            switch (connectionSelectionControl1.TransferType)
            {
                case FrescoService.Network.TransferType.Network:
                    ethernetConnectionControl1.Visible = true;
                    usbConnectionControl1.Visible = false;
                    // The count is read only when the connection type changes, so the text does
                    // not follow a later search.
                    if (ethernetConnectionControl1.NumberOfDiscoveredControllers > 0)
                    {
                        connectionSelectionControl1.Instructions = "Double click on the controller below you wish to reset.  If the desired controller is not found, try checking the broadcast address on the Fresco device you wish to connect to.";
                    }
                    else
                    {
                        connectionSelectionControl1.Instructions = "Select the network interface and then press \"Search for Controllers\" to get a list of controllers connected via Ethernet.  If controllers are found, click on the controller to reset.  If no controllers are found, check the broadcast address on the Fresco device you wish to connect to.";
                    }
                    break;

                // There is no default case: any other transfer type leaves the panels and
                // instructions as they were.
                case FrescoService.Network.TransferType.USB:
                    ethernetConnectionControl1.Visible = false;
                    usbConnectionControl1.Visible = true;
                    connectionSelectionControl1.Instructions = "Make sure that the USB cable is plugged into the Fresco device.  The software will automatically detect the Fresco device and highlight the drive letter.  Press \"Reset\" at the bottom of the application to reset.";
                    break;
            }
        }

        /// <summary>
        /// The USB panel sends the drive in PropertyName, for example "E:", which ResetDrive turns
        /// into "E:\Bin". Declining the confirmation still hides the form. After a failure the form
        /// is hidden and the success message is skipped.
        /// </summary>
        private void OnUsbConnectionControl1PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ConfirmReset() == MessageBoxResult.Yes)
            {
                try
                {
                    ResetDrive(e.PropertyName);
                }
                catch (Exception ex)
                {
                    Log.Warn(ex, "There was an error during the factory reset");
                    System.Windows.MessageBox.Show(
                        "There was an error during the factory reset.\n\nPlease check the Fresco drive for errors.",
                        "Reset Fresco", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    Visible = false;
                    return;
                }
                System.Windows.MessageBox.Show(
                    "The Fresco has been set to the factory defaults.\n\nPlease  eject the Fresco drive from your computer, remove the cable, and from the Fresco station select Menu>Setup>Reset.  Reboot may take up to 2 minutes. ",
                    "Reset Fresco", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            Visible = false;
        }

        /// <summary>
        /// The drive's reset, in a method of its own that names no WPF type: its Bin folder is
        /// deleted. A missing Bin folder counts as already reset, so the success message still
        /// shows. This delete is recursive, and a failure can leave the folder partly deleted.
        /// </summary>
        public static void ResetDrive(string drive)
        {
            DirectoryInfo di = new DirectoryInfo(drive + "\\Bin");
            if (di.Exists)
            {
                di.Delete(true);
            }
        }

        private void OnEthernetConnectionControl1PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property notifications from the Ethernet panel are ignored and leave the form
            // open.
            if (e.PropertyName.Equals("ControllerClicked"))
            {
                if (ConfirmReset() == MessageBoxResult.Yes)
                {
                    DeleteBinVer1();
                }

                Visible = false;
            }
        }

        /// <summary>
        /// Empties the remote Bin folder but keeps the folder itself (EraseBin), then asks whether to
        /// reboot. It always returns true.
        /// </summary>
        private bool DeleteBinVer1()
        {
            // The using block disposes the connector after both the erase and the optional reboot
            // request, which share this one connection.
            using (NetworkConnector networkConnector = new NetworkConnector(ethernetConnectionControl1.SelectedController, MainDocument.Passphrases, MainDocument.SystemData.Project.Id))
            {
                EraseBin(networkConnector);

                MessageBoxResult result2 = System.Windows.MessageBox.Show(
                            "Do you wish to reboot the Fresco device?",
                            "Reset", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result2 == MessageBoxResult.Yes)
                {
                    networkConnector.ResetController();
                }

                return true;
            }
        }

        /// <summary>
        /// The network's reset, in a method of its own that names no WPF type: the controller's Bin
        /// folder is emptied, files first, then each subdirectory. A null list counts as empty.
        /// </summary>
        public static void EraseBin(NetworkConnector networkConnector)
        {
            // Both arrays start null and are filled through ref, so the null-coalescing loops
            // below skip a listing that returns nothing.
            string[] fileList = null;
            string[] directoryList = null;

            networkConnector.FileList("\\Bin", ref fileList);
            foreach (string filename in fileList ?? new string[0])
            {
                // Listed names are joined to the folder with backslashes, so a name "a.dat" is
                // deleted as "\Bin\a.dat".
                networkConnector.DeleteFile("\\Bin\\" + filename);
            }

            networkConnector.DirectoryList("\\Bin", ref directoryList);
            foreach (string dirname in directoryList ?? new string[0])
            {
                networkConnector.EraseDirectory("\\Bin\\" + dirname);
            }
        }

        /// <summary>
        /// Shared by both reset paths, which go ahead only on Yes.
        /// </summary>
        private MessageBoxResult ConfirmReset()
        {
            return System.Windows.MessageBox.Show(
                "Are you sure you sure you want to reset Fresco to the factory defaults?", "Delete Confirmation",
                MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both connection panels sit at (9, 142) with size 1005 x 372, so only their Visible flags
        /// decide which one shows. The Ethernet panel's MainDocument starts null here and is set by
        /// the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FactoryReset));
            buttonCancel = new System.Windows.Forms.Button();
            ethernetConnectionControl1 = new EthernetConnectionControl();
            connectionSelectionControl1 = new ConnectionSelectionControl();
            usbConnectionControl1 = new USBConnectionControl();
            SuspendLayout();
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            buttonCancel.Location = new System.Drawing.Point(936, 527);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 10;
            buttonCancel.Text = "Close";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += OnButtonCancelClick;
            // 
            // ethernetConnectionControl1
            // 
            ethernetConnectionControl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            ethernetConnectionControl1.ButtonText = "Reset";
            ethernetConnectionControl1.FirmwareFilter = "";
            ethernetConnectionControl1.Location = new System.Drawing.Point(9, 142);
            ethernetConnectionControl1.MainDocument = null;
            ethernetConnectionControl1.Margin = new System.Windows.Forms.Padding(10);
            ethernetConnectionControl1.Name = "ethernetConnectionControl1";
            ethernetConnectionControl1.SelectedController = null;
            ethernetConnectionControl1.ShowTitle = false;
            ethernetConnectionControl1.Size = new System.Drawing.Size(1005, 372);
            ethernetConnectionControl1.TabIndex = 2;
            ethernetConnectionControl1.Title = "labelTitle";
            ethernetConnectionControl1.UseFirmwareFilter = false;
            ethernetConnectionControl1.PropertyChanged += OnEthernetConnectionControl1PropertyChanged;
            // 
            // connectionSelectionControl1
            // 
            connectionSelectionControl1.Dock = System.Windows.Forms.DockStyle.Top;
            connectionSelectionControl1.Location = new System.Drawing.Point(0, 0);
            connectionSelectionControl1.Name = "connectionSelectionControl1";
            connectionSelectionControl1.Padding = new System.Windows.Forms.Padding(10);
            connectionSelectionControl1.Size = new System.Drawing.Size(1023, 141);
            connectionSelectionControl1.TabIndex = 0;
            connectionSelectionControl1.Title = "Factory Reset";
            connectionSelectionControl1.TransferTypeChanged += OnConnectionSelectionControl1TransferTypeChanged;
            // 
            // usbConnectionControl1
            // 
            usbConnectionControl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            usbConnectionControl1.ButtonText = "Reset";
            usbConnectionControl1.Location = new System.Drawing.Point(9, 142);
            usbConnectionControl1.Margin = new System.Windows.Forms.Padding(10);
            usbConnectionControl1.Name = "usbConnectionControl1";
            usbConnectionControl1.ShowTitle = false;
            usbConnectionControl1.Size = new System.Drawing.Size(1005, 372);
            usbConnectionControl1.TabIndex = 1;
            usbConnectionControl1.Title = "Factory Reset";
            usbConnectionControl1.PropertyChanged += OnUsbConnectionControl1PropertyChanged;
            // 
            // FactoryReset
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(73, 85, 109);
            ClientSize = new System.Drawing.Size(1023, 562);
            Controls.Add(ethernetConnectionControl1);
            Controls.Add(connectionSelectionControl1);
            Controls.Add(buttonCancel);
            Controls.Add(usbConnectionControl1);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "FactoryReset";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Factory Reset";
            ResumeLayout(false);
        }
    }
}
