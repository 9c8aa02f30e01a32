/*
 * Runs the import when the panel raises TransferData. It loads a project over USB or Ethernet,
 * either replacing the open document's data or, when MergeImport is set, loading into a fresh
 * SystemDataModel that ConflictManager merges. For Ethernet, the discovered controller's firmware
 * version picks EthernetLoadVer2 or the EthernetLoad instance. Loader messages are collected while
 * summarizing is on and shown together at the end of each branch. A finally block resets the wait
 * indicators, Enabled, Dirty and document updating, whatever path the handler takes.
 */
using System;
using System.Windows.Forms;
using PC_Config_Software.App;
using PC_Config_Software.Transfer;
using PC_Config_Software.ConflictManager;
using PC_Config_Software.Utility;
using WPFMessageBox = System.Windows.MessageBox;

namespace PC_Config_Software.Import
{
    public partial class ImportPanel : TransferPanel
    {
        /// <summary>
        /// Both loaders are built once with the panel and reused for every import.
        /// </summary>
        private readonly USBLoad usbLoad;
        private readonly EthernetLoad ethernetLoad;

        public ImportPanel() : base(true)
        {
            InitializeComponent();
            usbLoad = new USBLoad();
            ethernetLoad = new EthernetLoad();
        }

        /// <summary>
        /// Cancel is handed to the main document rather than handled in the panel.
        /// </summary>
        protected override void ButtonCancel_Click(object sender, System.EventArgs e)
        {
            MainDocument.CancelPressed();
        }

        #region Event Handlers

        /// <summary>
        /// Controller data read from device
        /// </summary>
        /// <param Name="sender">USB Drive</param>
        /// <param Name="e"></param>
        private async void ImportPanel_TransferData(object sender, System.EventArgs e)
        {
            // The handler is async void, so an exception leaving it would be raised on the UI
            // context. This try keeps such failures in the handler's own error path.
            try
            {
                // Turned on so messages raised inside the loaders are held and shown as one
                // summary when the branch ends.
                ErrorHandler.SumarizeMessages = true;

                if (TransferType == FrescoService.Network.TransferType.Usb)
                {
                    // With no drive chosen, the held messages are shown and the handler returns.
                    // The finally block still runs.
                    if (SelectedDrive == null)
                    {
                        ErrorHandler.SumarizeMessages = false;
                        ErrorHandler.DisplaySummarizedMessages();
                        return;
                    }
                    usbTransfer.ShowPleaseWait(true, "Loading project from Fresco, Please wait...");

                    // Merging loads into a separate model, so the open document stays unchanged
                    // until ConflictManager merges the data.
                    if (MainDocument.MergeImport)
                    {
                        SystemDataModel systemData = new SystemDataModel();

                        if (usbLoad.LoadBinary(systemData, SelectedDrive))
                        {
                            usbTransfer.ShowPleaseWait(false);
                            using (ConflictManager.ConflictManager cm = new ConflictManager.ConflictManager(MainDocument, systemData))
                            {
                                // With conflicts, the user resolves them in the ConflictManager
                                // dialog, after the instructions if the setting asks for them.
                                // Without conflicts, MergeData applies the data directly.
                                if (cm.ConflictExist)
                                {
                                    if (Properties.Settings.Default.DisplayMergeInstructions)
                                    {
                                        using (ConflictManager.MergeInstructionsForm merge = new ConflictManager.MergeInstructionsForm())
                                        {
                                            merge.StartPosition = FormStartPosition.CenterParent;
                                            merge.ShowDialog(this);
                                        }
                                    }
                                    cm.StartPosition = FormStartPosition.CenterParent;
                                    cm.ShowDialog(this);
                                }
                                else
                                    cm.MergeData();
                            }
                        }
                        else
                            usbTransfer.ShowPleaseWait(false);
                    }
                    else
                    {
                        // Without merge, LoadBinaryWithGUI loads straight into the main document.
                        if (usbLoad.LoadBinaryWithGUI(MainDocument, SelectedDrive))
                        {
                            MainDocument.Dirty = true;
                            usbTransfer.ShowPleaseWait(false);
                            MainDocument.NewDataImported();
                        }
                        else
                        {
                            MainDocument.Dirty = false;
                            usbTransfer.ShowPleaseWait(false);
                            // On a failed USB load, the drive information is printed.
                            usbTransfer.PrintDriveInfo();
                        }
                    }
                    ErrorHandler.SumarizeMessages = false;
                    ErrorHandler.DisplaySummarizedMessages();
                }
                else if (TransferType == FrescoService.Network.TransferType.Ethernet)
                {
                    // Check to see if they have a connection
                    if (DiscoveredController == null)
                    {
                        ErrorHandler.SumarizeMessages = false;
                        ErrorHandler.DisplaySummarizedMessages();
                        return;
                    }

                    // The panel is disabled during the network load. It is enabled again in each
                    // branch and in the finally block.
                    Enabled = false;

                    ethernetConnectionControl1.ShowPleaseWait(true, "Loading project from Fresco, Please wait...");

                    bool result;
                    if (MainDocument.MergeImport)
                    {
                        SystemDataModel systemData = new SystemDataModel();

                        // Controllers at or above this firmware version go through the static
                        // EthernetLoadVer2 loader; older ones use the panel's EthernetLoad
                        // instance.
                        if (DiscoveredController.FirmwareVersion >= Constants.FrescoFirmwareWithCompressedZENROTROCommMethod)
                        {                        
                            result = EthernetLoadVer2.LoadBinary(systemData, MainDocument.Passphrases, DiscoveredController);
                        }
                        else
                        {
                            result = ethernetLoad.LoadBinary(systemData, MainDocument.Passphrases, DiscoveredController);
                        }

                        if (result)
                        {
                            ethernetConnectionControl1.ShowPleaseWait(false);
                            Enabled = true;
                            using (ConflictManager.ConflictManager cm = new ConflictManager.ConflictManager(MainDocument, systemData))
                            {
                                if (cm.ConflictExist)
                                {
                                    if (Properties.Settings.Default.DisplayMergeInstructions)
                                    {
                                        using (ConflictManager.MergeInstructionsForm merge = new ConflictManager.MergeInstructionsForm())
                                        {
                                            merge.StartPosition = FormStartPosition.CenterParent;
                                            merge.ShowDialog(this);
                                        }
                                    }
                                    cm.StartPosition = FormStartPosition.CenterParent;
                                    cm.ShowDialog(this);
                                }
                                else
                                    cm.MergeData();
                            }
                        }
                        else
                        {
                            ethernetConnectionControl1.ShowPleaseWait(false);
                            Enabled = true;
                        }
                    }
                    else
                    {
                        // Paired with EndUpdating just after the load; the finally block also
                        // calls EndUpdating.
                        MainDocument.BeginUpdating();

                        if (DiscoveredController.FirmwareVersion >= Constants.FrescoFirmwareWithCompressedZENROTROCommMethod)
                        {
                            result = EthernetLoadVer2.LoadBinary(MainDocument.SystemData, MainDocument.Passphrases, DiscoveredController);
                        }
                        else
                        {
                            result = ethernetLoad.LoadBinary(MainDocument.SystemData, MainDocument.Passphrases, DiscoveredController);
                        }
                        MainDocument.EndUpdating();
                        MainDocument.ExpandNetworks();
                        MainDocument.Dirty = true;
                        ethernetConnectionControl1.ShowPleaseWait(false);
                        MainDocument.NewDataImported();
                    }

                    // In the replace path the document is refreshed even when the load failed, and
                    // this box then asks the user to review the project.
                    if(!result)
                        ShowImportError();
                    ErrorHandler.SumarizeMessages = false;
                    ErrorHandler.DisplaySummarizedMessages();
                }
                // Discovery runs again after both the USB and the Ethernet path, unless an early
                // return skipped it.
                await ethernetConnectionControl1.DiscoverAsync();
            }
            catch (Exception ex)
            {
                ErrorHandler.SumarizeMessages = false;
                // The exception text is appended to the message, and the exception itself is
                // passed to ErrorHandler.
                ErrorHandler.ErrorMessage($"Unable to import from the specified Fresco. Please check your connection and try again\r\n{ex.Message}", 
                    PC_Config_Software.Utility.ErrorTypes.FileError, "ImportPanel_TransferData", ex);
            }
            finally
            {
                // Runs after the early returns as well, so the panel is always left enabled with
                // both wait indicators hidden.
                ErrorHandler.SumarizeMessages = false;
                MainDocument.EndUpdating();
                MainDocument.Dirty = false; //This is incumbent on the update to tell the system it is dirty. 
                usbTransfer.ShowPleaseWait(false);
                ethernetConnectionControl1.ShowPleaseWait(false);
                Enabled = true;
            }
        }


        #endregion

        /// <summary>The WPF box in a method of its own, so the transfer handler also runs where WPF does not.</summary>
        private static void ShowImportError()
        {
            // Shows a modal error box with only an OK button; execution waits here until the user
            // closes it.
            System.Windows.MessageBox.Show("An error occurred while importing from the Fresco controller. Please review your project for any errors or omissions before exporting", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
    }
}
