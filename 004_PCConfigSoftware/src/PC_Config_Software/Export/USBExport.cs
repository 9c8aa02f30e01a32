using FrescoService.FirmwareInfo;

namespace PC_Config_Software.Export
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using App;
    using BinaryConverters.Channels;
    using BinaryConverters.Fresco;
    using BinaryConverters.Group;
    using BinaryConverters.Names;
    using BinaryConverters.NetworkedControllers;
    using BinaryConverters.Rooms;
    using BinaryConverters.Scenes;
    using BinaryConverters.Schedules;
    using BinaryConverters.Zones;
    using HardwareTree;
    using Frescos;
    using Transfer;
    using Utility;
    using DrawingRectangle = System.Drawing.Rectangle;

    /// <summary>
    /// Writes the project straight onto the controller's USB drive. The drive path is expected to
    /// end with a separator, for example "E:\".
    /// </summary>
    public class USBExport
    {
        private MainDocumentClass MainDocument { get; }
        private string destinationDrive;
        private DrawingRectangle parentRect;

        public USBExport(MainDocumentClass document, DrawingRectangle parentRect)
        {
            MainDocument = document;
            this.parentRect = parentRect;
        }

        /// <summary>
        /// Saves a binary version of this project to a USB drive
        /// </summary>
        public bool SaveBinaryToUSB(string drive, BackgroundWorker worker, DoWorkEventArgs e, ref InfoTxtModel infoTxt)
        {
            // This is kept in a field so the MoveFilesToFresco callback can reach the drive.
            this.destinationDrive = drive;
            HardwareNode destinationNode = null;

            // Without an info file, a default InfoTxtModel is used. infoTxt is passed by ref so
            // the form can check the firmware version afterwards.
            if (!System.IO.File.Exists(drive + "\\INFO.TXT"))
            {
                infoTxt = new InfoTxtModel();
            }
            else
            {
                infoTxt = new InfoTxtModel();
                infoTxt.ReadInfoFile(drive + "\\INFO.TXT");
            }

            worker.ReportProgress(10, "Identifying attached controller ...");

            // read the attached fresco if we can
            var tryCount = 0;
            // attachedFresco stays null if the drive holds no readable controller data. The
            // lookups below then fall back to asking the user.
            HardwareNode attachedFresco = null;
            bool attachedFrescoLoaded;
            do
            {
                if (FrescoBinaryIO.ReadBinary(drive + @"Bin\Local\",
                                          ref attachedFresco, MainDocument.SystemData, false, infoTxt, false) == null)
                {
                    attachedFrescoLoaded = false;
                }
                else
                    attachedFrescoLoaded = true;
            } while (tryCount++ < 0 && !attachedFrescoLoaded);

            // first find it using the serial number for the controller
            if (attachedFrescoLoaded && Properties.Settings.Default.AutomaticFrescoIDForTransfer && ((FrescoModel)attachedFresco.DataObject).SerialAddress != uint.MaxValue)
            {
                // try to find the controller in the project
                destinationNode = MainDocument.SystemData.HardwareNodes.GetControllerNodeBySerialAddress(((FrescoModel)attachedFresco.DataObject).SerialAddress);
            }

            if (destinationNode == null)
            {
                // if that didn't work, try to find it using the network and controller IDs
                if (attachedFresco != null && Properties.Settings.Default.AutomaticFrescoIDForTransfer)
                    destinationNode = MainDocument.SystemData.HardwareNodes.GetControllerNode(
                        attachedFresco.DataObject.NetworkId, attachedFresco.DataObject.ControllerId);

                // if that fails, let the user pick
                if (destinationNode == null)
                {
                    using (var selectControllerForm = new SelectControllerForm(MainDocument))
                    {
                        // set the location relative to the parent Form
                        selectControllerForm.Location = new System.Drawing.Point(
                            parentRect.Left + (parentRect.Width - selectControllerForm.Width) / 2,
                            parentRect.Top + (parentRect.Height - selectControllerForm.Height) / 2);

                        // make sure a controller was actually picked. If not, gracefully exit and don't do transfer
                        if (selectControllerForm.ShowDialog() != DialogResult.OK)
                        {
                            // Cancelling the picker cancels the whole transfer before anything on
                            // the drive is changed.
                            e.Cancel = true;
                            return false;
                        }
                        else
                            destinationNode = selectControllerForm.SelectedNode;
                    }
                }
            }

            worker.ReportProgress(10, "Clearing Fresco ...");
            // Only IOException is caught here. Any other exception ends DoWork and reaches
            // RunWorkerCompleted as e.Error.
            try
            {
                // always erase the old binary data since this may mean large changes in the file structure
                ClearFresco(drive + @"\Bin");
            }
            catch (IOException ex)
            {
                worker.ReportProgress(10, "Error clearing Fresco data, will attempt to continue with data transfer.");
                ErrorHandler.ErrorMessage("Error clearing Fresco data prior to data transfer.", ErrorTypes.FileError,
                       MethodBase.GetCurrentMethod().Name, ex, System.Diagnostics.TraceEventType.Information);
                // clearing data is non-critical; we will just be overwriting the same
                // filenames, and that should be fine.
            }

            worker.ReportProgress(20, "Saving Fresco Cluster...");


            // With a USB drive, the info file read above is passed in place of the network
            // connection's info.
            BinaryFileExport.SaveToController(MainDocument, destinationNode, worker,
                 infoTxt, MoveFilesToFresco);

            worker.ReportProgress(100, "Done!");
            return true;
        }

        /// <summary>
        /// Moves the files into the USB
        /// </summary>
        /// <param name="tempDirectory">The temp directory.</param>
        /// <param name="destination">The destination.</param>
        protected void MoveFilesToFresco(string tempDirectory, string destination)
        {
            // Trimming the drive's separator avoids doubling it. "E:\" and "\Bin\Local\" give
            // "E:\Bin\Local\".
            Directory.CreateDirectory(destinationDrive.TrimEnd(Path.DirectorySeparatorChar) + destination);

            DirectoryInfo dir = new DirectoryInfo(tempDirectory + destination);

            foreach (FileInfo file in dir.GetFiles())
            {
                // An existing file on the drive is overwritten.
                file.CopyTo(destinationDrive.TrimEnd(Path.DirectorySeparatorChar) + destination + file.Name, true);

                // Schedule files are kept in the temp folder after copying. All other files are
                // deleted.
                if (!destination.ToUpper().Contains("SCHEDULE"))
                {
                    file.Delete();
                }
            }
        }

        /// <summary>
        /// Here be the generic folder deleter for directories we don't want to keep
        /// stale data for between transfers,
        /// </summary>
        /// <param name="path">The path.</param>   
        private static void ClearFresco(string path)
        {
            DirectoryInfo myDirectory = new DirectoryInfo(path);
            // A missing folder counts as already cleared, not as an error.
            if (!myDirectory.Exists)
                return;
            myDirectory.Delete(true);
        }
    }
}
