/*
 * Sends the open project to a networked controller and can reset it afterwards.
 * SaveBinaryToEthernet picks one of two protocols by the controller's firmware version. The older
 * protocol erases \Bin and hands generation to BinaryFileExport.SaveToController, passing
 * MoveFilesToFresco as the callback that copies a generated temp folder over the connection. The
 * newer protocol writes every binary into one temp tree, zips it into program.zip, sends that
 * single file and asks the controller to apply it. Both protocols first map the discovered
 * controller to a project hardware node, cancelling the background work when none is chosen, and
 * both end with the reboot prompt that sets WasReset.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using FrescoService.Network;
using PC_Config_Software.App;
using PC_Config_Software.BinaryConverters.Channels;
using PC_Config_Software.BinaryConverters.Group;
using PC_Config_Software.BinaryConverters.Names;
using PC_Config_Software.BinaryConverters.NetworkedControllers;
using PC_Config_Software.BinaryConverters.Rooms;
using PC_Config_Software.BinaryConverters.Scenes;
using PC_Config_Software.BinaryConverters.Schedules;
using PC_Config_Software.BinaryConverters.Zones;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Transfer;
using PC_Config_Software.Utility;
using Constants = PC_Config_Software.Utility.Constants;
using FrescoService.FirmwareInfo;
using FrescoService.Data;
using PC_Config_Software.Transfer.ViewModel;
using PC_Config_Software.Import;
using System.ComponentModel;
using Ionic.Zip;

namespace PC_Config_Software.Export
{
    /// <summary>
    /// This class is responsible for saving the project
    /// to a connected FRESCO controller
    /// </summary>
    public sealed class EthernetExport
    {
        /// <summary>
        /// Screen whose working area both the controller picker and the reboot prompt are centred
        /// on.
        /// </summary>
        private readonly Screen parentScreen;

        /// <summary>
        /// Project whose hardware tree, passphrases and project id drive node lookup, the
        /// connection and binary generation.
        /// </summary>
        private MainDocumentClass MainDocument { get; }

        public EthernetExport(MainDocumentClass document, Screen screen)
        {
            MainDocument = document;
            parentScreen = screen;
        }

        /// <summary>
        /// True only when the user accepted the reboot prompt after a completed transfer and the
        /// reset was requested; each completed transfer overwrites it, while failed or cancelled
        /// ones leave the earlier value in place.
        /// </summary>
        public bool WasReset { get; private set; }

        /// <summary>
        /// Saves a binary version of this project to a controller over the network
        /// </summary>
        public bool SaveBinaryToEthernet(DiscoveredControllerViewModel selectedController, BackgroundWorker worker, DoWorkEventArgs e)
        {

            // Firmware at or above this constant takes the single zipped-file transfer; anything
            // older gets the file-by-file transfer.
            if (selectedController.FirmwareVersion >= Constants.FrescoFirmwareWithCompressedZENROTROCommMethod)
                return SendProjectVer2(selectedController, worker, e);
            else
                return SendProjectVer1(selectedController, worker, e);
        }


        /// <summary>
        /// Moves a subdirectory of the temp directory over to the FRESCO</summary>
        /// <param name="tempDirectory">The base of the temp directory</param>
        /// <param name="destination">The subdirectory-specification for the files on the Fresco</param>
        private static void MoveFilesToFresco(NetworkConnector connection, string tempDirectory,
            string destination)
        {

            // guard against problems with directory specification
            if (tempDirectory == null || destination == null)
            {
                ErrorHandler.ErrorMessage("MoveFilesToFresco received a null parameter", ErrorTypes.InvalidData,
                    MethodBase.GetCurrentMethod().Name, null);
                return;
            }

            //create directories on controller (if needed)
            var directories = destination.Split(Path.DirectorySeparatorChar);
            // Each non-empty segment extends curDir and is created on the controller in turn, so
            // parents exist before children; for \Bin\Local\ the split has empty ends, and the
            // calls are for \Bin then \Bin\Local. curDir starts null, which concatenates as an
            // empty string.
            string curDir = null;
            foreach (string dir in (directories ?? new string[0]))
            {
                if (!string.IsNullOrEmpty(dir))
                {
                    curDir = curDir + Path.DirectorySeparatorChar + dir;
                    connection.DirectoryCreate(curDir);
                }
            }

            // The local folder is found by plain concatenation, so destination must start with a
            // separator unless tempDirectory ends with one.
            var files = Directory.GetFiles(tempDirectory + destination);
            foreach (var file in (files ?? new string[0]))
            {
                var fileName = Path.GetFileName(file);
                string controllerDestinationFilePath =
                    Path.Combine(destination, fileName);
                // Path.Combine keeps destination's leading separator, and combining a rooted path
                // would discard tempDirectory, so the root is stripped first; for \Bin\Local\a.bin
                // the root \ is dropped and the local file becomes tempDirectory\Bin\Local\a.bin.
                string tempFileFilePath =
                   Path.Combine(tempDirectory, controllerDestinationFilePath.Substring(Path.GetPathRoot(controllerDestinationFilePath).Length));

                // try to write the file 3 times before failing
                bool result = false;
                int count = 0;
                // count is incremented after each attempt, so FileWrite is called at most three
                // times and stops at the first success.
                do
                {
                    result = connection.FileWrite(controllerDestinationFilePath, tempFileFilePath);
                } while (++count < 3 && !result);

                // if the file didn't write correctly, inform the user
                if (!result)
                {
                    // A file that fails all three attempts is only logged; the loop moves on to
                    // the next file and nothing tells the caller that the write failed.
                    ErrorHandler.ErrorMessage("Error writing file " + fileName, ErrorTypes.FileError,
                        MethodBase.GetCurrentMethod().Name, null);
                }

                // Files under any destination containing SCHEDULE, in any letter case, stay in the
                // temp folder after sending; all others are deleted whether or not the write
                // succeeded.
                if (!destination.ToUpper().Contains("SCHEDULE"))
                {
                    File.Delete(tempDirectory + destination + fileName);
                }
            }
        }

        /// <summary>
        /// A function that picks out a connected controller either by
        /// finding its ID in the project file or prompting the user to
        /// pick from a dropdown out of the nodes of the project tree
        /// </summary>
        private HardwareNode SelectControllerFromProject(DiscoveredControllerViewModel controller)
        {
            // Lookup order is serial number, then network and controller id, then the user's
            // choice. A serial of UInt32.MaxValue skips the first step, and turning off
            // AutomaticFrescoIDForTransfer skips both automatic steps, so the user always picks.
            HardwareNode destinationNode = null;

            // try to find the controller in the project
            if (controller.SerialNumber != UInt32.MaxValue && Properties.Settings.Default.AutomaticFrescoIDForTransfer)
                destinationNode = MainDocument.SystemData.HardwareNodes.GetControllerNodeBySerialAddress(controller.SerialNumber);

            if (destinationNode == null)
            {
                if (Properties.Settings.Default.AutomaticFrescoIDForTransfer)
                    destinationNode = MainDocument.SystemData.HardwareNodes.GetControllerNode(
                        controller.NetworkId, controller.ControllerId);

                // if that fails, let the user pick
                if (destinationNode == null)
                {
                    using (var selectControllerForm = new SelectControllerForm(MainDocument))
                    {
                        // set the location relative to the parent Form
                        selectControllerForm.StartPosition = FormStartPosition.Manual;
                        // Centres the dialog on the parent screen's working area; with an area
                        // 1920 wide at left 0 and a form 400 wide, Left is (1920 - 400) / 2 = 760.
                        selectControllerForm.Location = new System.Drawing.Point(
                            parentScreen.WorkingArea.Left + (parentScreen.WorkingArea.Width - selectControllerForm.Width) / 2,
                             parentScreen.WorkingArea.Top + (parentScreen.WorkingArea.Height - selectControllerForm.Height) / 2);
                        selectControllerForm.TopLevel = true;


                        // make sure a controller was actually picked. If not, gracefully exit and don't do transfer
                        if (selectControllerForm.ShowDialog() != DialogResult.OK)
                        {
                            destinationNode = null;
                        }
                        else
                            destinationNode = selectControllerForm.SelectedNode;
                    }
                }
            }

            // Null comes back when the dialog closes with anything but OK; both send methods then
            // set e.Cancel and return false.
            return destinationNode;
        }

        //--------------------------------------------------------------------------
        // In this version, many files are written to the Fresco
        private bool SendProjectVer1(DiscoveredControllerViewModel selectedController, BackgroundWorker worker, DoWorkEventArgs e)
        {

            // guard against empty project file
            if (selectedController == null || worker == null || e == null)
            {
                ErrorHandler.ErrorMessage("SendProjectVer1 receive a null parameter", ErrorTypes.InvalidData,
                    MethodBase.GetCurrentMethod().Name, null);
                return false;
            }

            var destinationPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(destinationPath);

            worker.ReportProgress(0, "Establishing Network Connection and Determining Fresco firmware version ...");

            // The connection is disposed when the using block ends, including on each early
            // return.
            using (NetworkConnector connection = new NetworkConnector(selectedController,
                MainDocument.Passphrases, MainDocument.SystemData.Project.Id))
            {
                // Without an identified firmware version the transfer stops before any controller
                // data is erased.
                if (!connection.VersionIdentified)
                {
                    worker.ReportProgress(0, "Error determining the Fresco firmware version.  Please check the Fresco firmware " +
                                            "version on the about screen.");
                    ErrorHandler.ErrorMessage("Error determining the Fresco firmware version.", ErrorTypes.FileError,
                      MethodBase.GetCurrentMethod().Name, null);
                    return false;
                }

                worker.ReportProgress(10, "Identifying selected controller ...");
                var destinationNode = SelectControllerFromProject(selectedController);
                // Setting e.Cancel makes the worker's completion report a cancelled transfer,
                // which the form shows differently from a failure.
                if (destinationNode == null) { e.Cancel = true; return false; }

                Directory.Delete(destinationPath, true);

                worker.ReportProgress(20, "Clearing Fresco ...");
                try
                {
                    // always erase the old binary data since this may mean large changes in the file structure
                    connection.EraseDirectory("\\Bin");
                }
                catch (Exception ex)
                {
                    worker.ReportProgress(20, "Error clearing Fresco data, will attempt to continue with data transfer.");
                    ErrorHandler.ErrorMessage("Error clearing fresco data prior to data transfer.", ErrorTypes.FileError,
                           MethodBase.GetCurrentMethod().Name, ex, System.Diagnostics.TraceEventType.Information);
                    // clearing data is non-critical; we will just be overwriting the same
                    // filenames, and that should be fine.
                }

                worker.ReportProgress(30, "Saving Fresco Cluster...");

                // The lambda binds this connection so MoveFilesToFresco can send whatever temp
                // folder and destination it is handed; connection.InfoText fills the same argument
                // that the USB transfer reads from INFO.TXT.
                BinaryFileExport.SaveToController(MainDocument, destinationNode, worker, connection.InfoText,
                    (x, y) => MoveFilesToFresco(connection, x, y));



                worker.ReportProgress(100, "Done! Cleaning up...");
                
                // The prompt comes only after all files are handed over; declining still returns
                // success, just without a reset.
                if (RebootDialog())
                {
                    this.WasReset = true;
                    connection.ResetController();
                }
                else
                    this.WasReset = false;

                return true;
            }
        }

        //--------------------------------------------------------------------------
        // In this version, single file is written to the Fresco
        private bool SendProjectVer2(DiscoveredControllerViewModel selectedController, BackgroundWorker worker, DoWorkEventArgs e)
        {
            // guard against empty project file
            if (selectedController == null || worker == null || e == null)
            {
                ErrorHandler.ErrorMessage("SendProjectVer2 received a null parameter", ErrorTypes.InvalidData,
                    MethodBase.GetCurrentMethod().Name, null);
                return false;
            }

            worker.ReportProgress(0, "Establishing Network Connection and Determining Fresco firmware version...");
            using (var connection = new FrescoApplication(
                (uint)System.Threading.Thread.CurrentThread.ManagedThreadId,
                selectedController.NetworkCardIPLink,
                MainDocument.Passphrases,
                MainDocument.SystemData.Project.Id,
                new[] { selectedController.Connection }))
            {
                // Every file generated for this transfer lives under this random temp folder,
                // which later becomes the root of program.zip.
                var destinationPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(destinationPath);

                worker.ReportProgress(10, "Identifying selected controller ...");
                var destinationNode = SelectControllerFromProject(selectedController);
                if (destinationNode == null) { e.Cancel = true; return false; }


                // Get remote firmware version.
                string remoteFirmwareVersion = "";
                // A failed firmware-version query ends the transfer with false and no progress
                // message or log entry.
                if (!connection.GetFirmwareVersion(selectedController.SerialNumber, ref remoteFirmwareVersion))
                {
                    return false;
                }

                // Read remote info.txt
                InfoTxtModel infoTxtModel = EthernetLoadVer2.ReadInfoFile(selectedController.SerialNumber, destinationPath, connection);
                // info.txt is read into the temp folder and parsed; the result is passed to every
                // binary writer below, so the transfer cannot go on without it.
                if (infoTxtModel == null)
                {
                    worker.ReportProgress(10, "Error reading the info.txt file from the controller.");
                    ErrorHandler.ErrorMessage("Error reading the info.txt file from the controller.", ErrorTypes.FileError,
                      MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Critical);
                    return false;
                }

                worker.ReportProgress(20, "Clearing Fresco ...");
                try
                {
                    // Erasing the program slot is non-critical: a false result and an exception
                    // are both only logged, and generation continues.
                    if (!connection.ZenrotroErase(selectedController.SerialNumber, (byte)ZenrotroFileId.ZENROTRO_PROGRAM, 0))
                    {
                        worker.ReportProgress(20, "Error clearing Fresco data, will attempt to continue with data transfer.");
                        ErrorHandler.ErrorMessage("Error clearing fresco data prior to data transfer.", ErrorTypes.FileError,
                            MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Information);
                    }
                }
                catch (Exception ex)
                {
                    worker.ReportProgress(20, "Error clearing Fresco data, will attempt to continue with data transfer.");
                    ErrorHandler.ErrorMessage("Error clearing fresco data prior to data transfer.", ErrorTypes.FileError,
                        MethodBase.GetCurrentMethod().Name, ex, System.Diagnostics.TraceEventType.Information);
                }

                //----------------------------------
                //Generate Fresco cluster on temp folder based on the current project
                worker.ReportProgress(30, "Saving Fresco Cluster...");
                // The cluster for the chosen node goes to \Bin\Local\ under the temp folder; the
                // writers below fill \Bin\ZENROTRO, \Bin\System and \Bin\System\Area beside it.
                BinaryFileExport.SaveFrescoCluster(MainDocument, destinationPath + @"\Bin\Local\", destinationNode, infoTxtModel);

                //Add AVI controller, as well as controller-specific binary files.
                foreach (HardwareNode pnl in destinationNode.Nodes)
                {
                    // Only AVI controller and button-station children get their own folder.
                    // ControllerId 3 gives "\Bin\ZENROTRO\C3\".
                    if (pnl.NodeType == Constants.HardwareNodeType.AVIController ||
                        pnl.NodeType == Constants.HardwareNodeType.Button_Station)
                    {
                        string dirName = @"\Bin\ZENROTRO\C";
                        // The networked-controller data and the other-controller names for a child
                        // both go into the same per-controller folder.
                        NetworkedControllersBinaryIO.WriteBinary(destinationPath + dirName + pnl.DataObject.ControllerId + "\\", pnl, infoTxtModel, MainDocument.SystemData);
                        NameBinaryIO.SaveOtherControllerNamesToBinary(destinationPath + dirName + pnl.DataObject.ControllerId + "\\", pnl, MainDocument, infoTxtModel);
                    }
                }

                //Add system related binary files
                worker.ReportProgress(50, "Saving Groups...");
                GroupBinaryIO.WriteBinary(destinationPath + @"\Bin\System\", MainDocument, infoTxtModel);

                worker.ReportProgress(55, "Saving Zones...");
                ZoneBinaryIO.WriteBinary(destinationPath + @"\Bin\System\", MainDocument, infoTxtModel);

                worker.ReportProgress(60, "Saving Global Names...");
                NameBinaryIO.SaveGlobalNamesToBinary(destinationPath + @"\Bin\System\", MainDocument, infoTxtModel);

                worker.ReportProgress(70, "Saving Rooms...");
                RoomBinaryIO.WriteBinary(destinationPath + @"\Bin\System\", MainDocument.SystemData, infoTxtModel);

                worker.ReportProgress(80, "Saving Scenes and Channels...");
                // Scenes, channels and schedules share the Area subfolder, while groups, zones,
                // global names and rooms sit one level up in System.
                SceneBinaryIO.WriteBinary(destinationPath + @"\Bin\System\Area\", MainDocument.SystemData, infoTxtModel);
                ChannelBinaryIO.WriteBinary(destinationPath + @"\Bin\System\Area\", MainDocument.SystemData, infoTxtModel);

                worker.ReportProgress(90, "Saving Schedules...");
                SchedulesBinaryIO.WriteBinary(destinationPath + @"\Bin\System\Area\", MainDocument.SystemData, infoTxtModel);

                //----------------------------------
                // Pack "program" folder into Program.zip
                // It should be located at the root of the generated path (i.e. next to the Bin folder).
                using (var zip = new ZipFile())
                {
                    // Add static files.
                    zip.AddDirectory(destinationPath, String.Empty);

                    // Save to disk.
                    zip.Save(Path.Combine(destinationPath, "program.zip"));
                }

                //----------------------------------
                // Send Program.zip to controller.
                string responseMessage = String.Empty;

                // Sends the archive to the program slot. The callback maps send progress into the
                // last tenth of the bar, so a Progress of 50 shows 90 + 50 / 10 = 95.
                bool sent = connection.ZenrotroWrite(selectedController.SerialNumber, ZenrotroFileId.ZENROTRO_PROGRAM, Path.Combine(destinationPath, "program.zip"), ref responseMessage, worker, (byte)114, 0,
                                    (pve) => worker.ReportProgress(90 + pve.Progress / 10, "Sending project data"));


                if (!sent)
                {
                    // responseMessage starts empty and is passed by ref; when it comes back
                    // non-null it is appended after a space, and a null reply adds nothing.
                    var errorMessage = string.Format("Error sending the project data.{0}",
                        responseMessage == null ? "" : string.Format(" {0}", responseMessage));
                    worker.ReportProgress(90, errorMessage);
                    ErrorHandler.ErrorMessage(errorMessage, ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, null);

                    // This delete runs outside the later try block, so an IOException here reaches
                    // the worker as an error rather than being logged.
                    Directory.Delete(destinationPath, true);
                    return false;
                }

                //----------------------------------

                // try to update remote environment (Fresco) with retries
                int tryCount = 0;
                // ZenrotroExecute is tried at most three times.
                bool ret;
                do
                {
                    // Stops at the first true result.
                    ret = connection.ZenrotroExecute(selectedController.SerialNumber, (byte)ZenrotroFileId.ZENROTRO_PROGRAM, 0);
                } while (++tryCount < 3 && !ret);

                if (!ret)
                {
                    worker.ReportProgress(90, "Error applying the project data on the controller.");
                    ErrorHandler.ErrorMessage("Error applying the project data on the controller.", ErrorTypes.FileError,
                        MethodBase.GetCurrentMethod().Name, null);

                    Directory.Delete(destinationPath, true);
                    return false;
                }

                worker.ReportProgress(100, "Done! Cleaning up...");
                try
                {
                    // Only IOException is caught; a failed cleanup after a successful apply is
                    // logged at Information level, and the transfer still counts as successful.
                    Directory.Delete(destinationPath, true);
                }
                catch (IOException ex)
                {
                    // don't care; just inform the user in the output window
                    ErrorHandler.ErrorMessage("Failed deleting temp directory.", ErrorTypes.FileError,
                        MethodBase.GetCurrentMethod().Name, ex, System.Diagnostics.TraceEventType.Information);
                }


                // The reset goes through FrescoApplication by serial number, where the older
                // protocol calls ResetController on its connection.
                if (RebootDialog())
                {
                    this.WasReset = true;
                    connection.ControllerReset(selectedController.SerialNumber);
                }
                else
                    this.WasReset = false;
                return true;
            }
        }


        /// <summary>
        /// Centres the prompt the same way as the controller picker; only a Yes answer counts, so
        /// closing it any other way is treated as No.
        /// </summary>
        private bool RebootDialog()
        {
            using (RebootForm rebootForm = new RebootForm())
            {
                rebootForm.StartPosition = FormStartPosition.Manual;
                rebootForm.Location = new System.Drawing.Point(
                    parentScreen.WorkingArea.Left + (parentScreen.WorkingArea.Width - rebootForm.Width) / 2,
                     parentScreen.WorkingArea.Top + (parentScreen.WorkingArea.Height - rebootForm.Height) / 2
                    );
                rebootForm.TopLevel = true;

                return (rebootForm.ShowDialog() == DialogResult.Yes);
            }
        }
    }
}
