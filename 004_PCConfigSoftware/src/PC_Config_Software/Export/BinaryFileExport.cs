/*
 * Writes a project's configuration as binary files under a random folder in the system temp
 * directory. After each writer, it hands the temp root and a relative folder to the caller's
 * MoveFilesToFresco callback. SaveToController first writes per-controller clusters for the
 * project's network, then system-wide groups, zones, global names and rooms, then per-area scenes,
 * channels and schedules, reporting progress through the BackgroundWorker. It ends by deleting the
 * temp folder. SaveFrescoCluster writes one controller's files into a folder and finishes with
 * SaveScriptsToBinary, which can throw IncompatibleVersionException and abort the rest of the
 * export.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using FrescoService.FirmwareInfo;
using MoreLinq;
using PC_Config_Software.App;
using PC_Config_Software.BinaryConverters;
using PC_Config_Software.BinaryConverters.ADR;
using PC_Config_Software.BinaryConverters.Astro;
using PC_Config_Software.BinaryConverters.BACNet;
using PC_Config_Software.BinaryConverters.BACnetDeviceInputs;
using PC_Config_Software.BinaryConverters.BACnetDeviceOutputs;
using PC_Config_Software.BinaryConverters.BACnetDevices;
using PC_Config_Software.BinaryConverters.Channels;
using PC_Config_Software.BinaryConverters.DmxDevices;
using PC_Config_Software.BinaryConverters.Fresco;
using PC_Config_Software.BinaryConverters.Group;
using PC_Config_Software.BinaryConverters.Names;
using PC_Config_Software.BinaryConverters.NetworkedControllers;
using PC_Config_Software.BinaryConverters.DalriRioDevices;
using PC_Config_Software.BinaryConverters.DalriRioInputs;
using PC_Config_Software.BinaryConverters.DalriRioOutputs;
using PC_Config_Software.BinaryConverters.Rooms;
using PC_Config_Software.BinaryConverters.Scenes;
using PC_Config_Software.BinaryConverters.Schedules;
using PC_Config_Software.BinaryConverters.UserAccounts;
using PC_Config_Software.BinaryConverters.Zones;
using PC_Config_Software.Export;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Scripts.ViewModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Export
{
    public static class BinaryFileExport
    {
        /// <summary>
        /// Save the hardware network to the controller
        /// </summary>
        public static void SaveToController(MainDocumentClass mainDocument, HardwareNode projectNode,
            BackgroundWorker worker, InfoTxtModel infoTxt, Action<string, string> MoveFilesToFresco)
        {
            // Temp directory path
            var localPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            // Save Fresco Clusters
            foreach (HardwareNode node in mainDocument.SystemData.HardwareNodes.Collection)
            {
                // Only ZENROTRO controllers on the project's network are visited. The project
                // controller's own cluster goes to Bin\Local, whether it is the ZENROTRO itself or one
                // of the ZENROTRO's child controllers.
                if (node.NodeType == Constants.HardwareNodeType.ZENROTROController)
                {
                    // Controllers on other networks are skipped entirely, so none of their files
                    // are written.
                    if (projectNode.DataObject.NetworkId == node.DataObject.NetworkId)
                    {
                        // The ZENROTRO itself is the project controller when the controller ids
                        // match.
                        if (projectNode.DataObject.ControllerId == node.DataObject.ControllerId)
                        {
                            // SaveFrescoCluster creates the folder itself, so no directory needs
                            // to exist beforehand.
                            SaveFrescoCluster(mainDocument, localPath + "\\Bin\\Local\\", node, infoTxt);
                            MoveFilesToFresco(localPath, "\\Bin\\Local\\");
                        }

                        // Only direct children are visited; controllers nested deeper under a
                        // child are not reached by this loop.
                        foreach (HardwareNode childNode in node.Nodes)
                        {
                            if (Constants.IsController(childNode.NodeType))
                            {
                                if (projectNode.DataObject.ControllerId == childNode.DataObject.ControllerId)
                                {
                                    SaveFrescoCluster(mainDocument, localPath + "\\Bin\\Local\\", childNode, infoTxt);
                                    MoveFilesToFresco(localPath, "\\Bin\\Local\\");
                                }
                                else if (childNode.NodeType == Constants.HardwareNodeType.AVIController
                                         || childNode.NodeType == Constants.HardwareNodeType.Button_Station)
                                {
                                    // Other AVI controllers and button stations get a folder named
                                    // after their controller id. Id 3 writes to \Bin\ZENROTRO\C3\ from
                                    // NewZenrotroDirLocationVer on, or to \Bin\System\ZENROTRO\C3\ before
                                    // it. Child controllers of other types that are not the
                                    // project controller get no files.
                                    string path;
                                    // CompareTo returning zero counts as new, so firmware exactly
                                    // equal to NewZenrotroDirLocationVer takes the \Bin\ZENROTRO\
                                    // layout.
                                    if (infoTxt.NumericFirmwareVersion.CompareTo(
                                                Constants.NewZenrotroDirLocationVer) >= 0)
                                    {
                                        path = "\\Bin\\ZENROTRO\\C";
                                    }
                                    else
                                    {
                                        path = "\\Bin\\System\\ZENROTRO\\C";
                                    }

                                    // Other controllers only get their networked-controller data
                                    // and their names here, not a full cluster.
                                    NetworkedControllersBinaryIO.WriteBinary(
                                        localPath + path + childNode.DataObject.ControllerId + "\\",
                                        childNode, infoTxt, mainDocument.SystemData);
                                    NameBinaryIO.SaveOtherControllerNamesToBinary(
                                        localPath + path + childNode.DataObject.ControllerId + "\\", childNode, mainDocument, infoTxt);
                                        // The relative folder passed here must match the folder
                                        // the two writers above used, including the trailing
                                        // backslash.
                                        MoveFilesToFresco(localPath, path + childNode.DataObject.ControllerId + "\\");
                                }
                            }
                        }
                    }
                }
            }

            // Save groups
            worker.ReportProgress(50, "Saving Groups...");
            // System-wide files do not depend on which controller is the project node; each writer
            // is followed by a move of \Bin\System\.
            GroupBinaryIO.WriteBinary(localPath + "\\Bin\\System\\", mainDocument, infoTxt);
            MoveFilesToFresco(localPath, "\\Bin\\System\\");

            // Save zones
            worker.ReportProgress(55, "Saving Zones...");
            ZoneBinaryIO.WriteBinary(localPath + "\\Bin\\System\\", mainDocument, infoTxt);
            MoveFilesToFresco(localPath, "\\Bin\\System\\");

            // Save Global Names
            worker.ReportProgress(60, "Saving Global Names...");
            NameBinaryIO.SaveGlobalNamesToBinary(localPath + "\\Bin\\System\\", mainDocument, infoTxt);
            MoveFilesToFresco(localPath, "\\Bin\\System\\");

            // Save rooms
            worker.ReportProgress(70, "Saving Rooms...");
            RoomBinaryIO.WriteBinary(localPath + "\\Bin\\System\\", mainDocument.SystemData, infoTxt);
            MoveFilesToFresco(localPath, "\\Bin\\System\\");

            // Save scenes
            worker.ReportProgress(80, "Saving Scenes and Channels...");
            // Scene and channel writers share the Area root and create one subfolder per area,
            // with Room folders beneath it, which the loop below walks.
            SceneBinaryIO.WriteBinary(localPath + "\\Bin\\System\\Area\\", mainDocument.SystemData, infoTxt);
            ChannelBinaryIO.WriteBinary(localPath + "\\Bin\\System\\Area\\", mainDocument.SystemData, infoTxt);

            // Assumes the writers above created the Area folder; Directory.GetDirectories throws
            // DirectoryNotFoundException if it is absent.
            string[] directories = Directory.GetDirectories(localPath + "\\Bin\\System\\Area");

            foreach (string directory in directories)
            {
                // Path.GetFileName on a full directory path yields just the area folder's name,
                // which is used to rebuild relative paths for the callback.
                if (Directory.Exists(localPath + "\\Bin\\System\\Area\\" + Path.GetFileName(directory) + "\\Room"))
                {
                    string[]
                        temp = Directory.GetDirectories(localPath + "\\Bin\\System\\Area\\" +
                                                        Path.GetFileName(directory) +
                                                        "\\Room");
                    // Sorting fixes the order rooms are moved in; for example, "R10" is moved
                    // before "R2".
                    Array.Sort(temp, StringComparer.InvariantCulture);
                    foreach (string temp2 in temp)
                    {
                        // Scenes and Channels are both requested for every room folder, whether or
                        // not each subfolder was created.
                        MoveFilesToFresco(localPath, "\\Bin\\System\\Area\\" + Path.GetFileName(directory) +
                                                     "\\Room\\" + Path.GetFileName(temp2) + "\\Scenes\\");
                        MoveFilesToFresco(localPath, "\\Bin\\System\\Area\\" + Path.GetFileName(directory) +
                                                     "\\Room\\" + Path.GetFileName(temp2) + "\\Channels\\");
                    }
                }
            }

            // Save schedules
            worker.ReportProgress(90, "Saving Schedules...");
            // The schedule writer uses the same Area root, placing a Schedule folder inside an
            // area folder.
            SchedulesBinaryIO.WriteBinary(localPath + "\\Bin\\System\\Area\\", mainDocument.SystemData, infoTxt);
            // Reuses the area list read after scenes and channels were written.
            foreach (string directory in directories)
            {
                if (Directory.Exists(localPath + "\\Bin\\System\\Area\\" + Path.GetFileName(directory) + "\\Schedule"))
                {
                    MoveFilesToFresco(localPath, "\\Bin\\System\\Area\\" + Path.GetFileName(directory) +
                                                 "\\Schedule\\");
                }
            }

            // Delete temp directory
            try
            {
                // Recursive delete removes the whole temp tree. Only IOException is caught and
                // reported; other exceptions propagate to the caller.
                Directory.Delete(localPath, true);
            }
            catch (IOException e)
            {
                ErrorHandler.ErrorMessage("Failed deleting temp directory.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, e, TraceEventType.Error);
            }
        }        

        /// <summary>
        /// Selects the scripts whose network and controller ids both match the cluster controller.
        /// </summary>
        private static void SaveScriptsToBinary(MainDocumentClass mainDocument, string path, HardwareNode clusterControllerNode, InfoTxtModel firmware)
        {
            var scripts = mainDocument.SystemData.ScriptVM.Scripts
                .Where(x => x.NetworkId == clusterControllerNode.DataObject.NetworkId
                            && x.ControllerId == clusterControllerNode.DataObject.ControllerId)
                .ToList();

            // When no selected script has children, nothing is written and the firmware check is
            // skipped, so projects without script content export to any firmware.
            if (scripts.Any(s => s.Children.Any()))
            {
                // Version comparison is by component, so 199.9 fails and 200.0 passes.
                if (firmware.NumericFirmwareVersion >= new Version(200, 0))
                {
                    XmlWriterSettings settings = new XmlWriterSettings {Indent = true};
                    // The file name is appended straight to path, so path must end with a
                    // separator; both callers pass a folder ending in a backslash.
                    using (XmlWriter writer = XmlWriter.Create(path + "Scripts.xml", settings))
                    {
                        writer.WriteStartDocument();
                        writer.WriteStartElement("ScriptFile");
                
                        foreach (ScriptControllerViewModel script in scripts)
                        {
                            // Each script writes its own elements inside the single ScriptFile
                            // root element.
                            script.SaveToFresco(writer);
                        }

                        writer.WriteEndElement();
                        writer.WriteEndDocument();
                    }
                }
                else
                {
                    string message =
                        $"Touchscreen firmware ({firmware.FirmwareVersion}) on controller {clusterControllerNode.Text} does not support all features included in this project: " +
                        "\r\ncannot write Scripting file." + "\r\n\r\nEither upgrade the touchscreen firmware to V200 or higher, or remove Scripts from the project";
                    // No catch exists here or in SaveFrescoCluster, so this aborts
                    // SaveToController and skips every later export step.
                    throw new IncompatibleVersionException(message);
                }
            }
        }

        /// <summary>
        /// Save a fresco cluster to directory
        /// </summary>
        /// <param name="MainDocument">MainDocument from this LMP System</param>
        /// <param name="path">Path to local directory where fresco cluster should be saved</param>
        /// <param name="clusterControllerNode">ZENROTRO Controller Node</param>
        public static void SaveFrescoCluster(MainDocumentClass MainDocument, string path, HardwareNode clusterControllerNode, InfoTxtModel infoTxt)
        {
            // A null node is logged and skipped rather than thrown, so the export continues with
            // no files for that cluster.
            if (clusterControllerNode == null)
            {
                ErrorHandler.ErrorMessage("Error writing the fresco cluster, Controller Node is null.", ErrorTypes.InvalidData, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                return;
            }

            // CreateDirectory also creates missing parent folders and does nothing if the folder
            // already exists.
            Directory.CreateDirectory(path);

            // Write controller configuration
            FrescoBinaryIO.WriteBinary(path, clusterControllerNode, infoTxt, MainDocument.SystemData);

            // Write user accounts
            UserAccountBinaryIO.WriteBinary(path, clusterControllerNode, infoTxt);

            // Write astro
            AstroBinaryIO.WriteBinary(path, clusterControllerNode, infoTxt);

            // Write dalriRio Devices
            DalriRioDeviceBinaryIO.WriteBinary(path, clusterControllerNode, infoTxt);
            // Unlike most writers, which receive the folder, the input and output writers receive
            // a full file name built with Path.Combine.
            DalriRioOutputBinaryIO.WriteBinary(Path.Combine(path, "nOutputs.bin"), clusterControllerNode, infoTxt, MainDocument.SystemData);
            DalriRioInputBinaryIO.WriteBinary(Path.Combine(path, "nInputs.bin"), clusterControllerNode, infoTxt, MainDocument.SystemData);

            // Write DMX Items
            DmxDeviceBinaryIO.WriteBinary(path, clusterControllerNode, infoTxt, MainDocument.SystemData);

            // Write BACnet
            BACnetDeviceBinaryIO.WriteBinary(path, clusterControllerNode, infoTxt);
            BACnetDeviceInputBinaryIO.WriteBinary(Path.Combine(path, "bacin.bin"), clusterControllerNode, infoTxt, MainDocument.SystemData);
            BACnetDeviceOutputBinaryIO.WriteBinary(Path.Combine(path, "bacout.bin"), clusterControllerNode, infoTxt, MainDocument.SystemData);

            NameBinaryIO.SaveLocalNamesToBinary(path, clusterControllerNode, infoTxt, MainDocument.SystemData);
            
            // Write BACnet device numbers
            BACNetBinaryIO.WriteBinary(path, clusterControllerNode, infoTxt, MainDocument.SystemData);

            // Write ADR
            ADRBinaryIO.WriteBinary(path, clusterControllerNode, MainDocument.SystemData, infoTxt);

            // Scripts are written last, so a version failure here happens after this cluster's
            // other files are already on disk.
            SaveScriptsToBinary(MainDocument, path, clusterControllerNode, infoTxt);
        }
    }
}
