/*
 * Imports a controller configuration from a drive root into a system data model. LoadBinary reads
 * INFO.TXT when present, then loads the local controller cluster and returns false if that fails.
 * Next it reads each ZENROTRO subdirectory as further controllers, and finally reads zones,
 * groups, schedules, rooms and names from Bin\System into the same SystemData. LoadBinaryWithGUI
 * wraps that load in BeginUpdating/EndUpdating on the main document and then expands its networks,
 * even when loading fails.
 */
namespace PC_Config_Software.Import
{
    #region "Using"

    using System;

    #endregion

    public class USBLoad : BinaryFileImport
    {
        public USBLoad()
        {
        }

        /// <summary>
        /// Returns exactly LoadBinary's result. EndUpdating and ExpandNetworks run whether the load
        /// succeeded or not.
        /// </summary>
        public bool LoadBinaryWithGUI(App.MainDocumentClass mainDocument, string drive)
        {
            mainDocument.BeginUpdating();
            var y = LoadBinary(mainDocument.SystemData, drive);
            mainDocument.EndUpdating();
            mainDocument.ExpandNetworks();

            if (y == false)
                return false;
            else
                return true;
        }

        /// <summary>The controller's serial is serialNumber when given (the controller read over the network), else its INFO.TXT's.</summary>
        public bool LoadBinary(PC_Config_Software.App.SystemDataModel systemData, string drive, uint serialNumber = uint.MaxValue)
        {
            // The inherited SystemData must be set before the cluster read and the binary readers
            // below, because they all fill this same model.
            SystemData = systemData;

            FrescoService.FirmwareInfo.InfoTxtModel infoTxt;
            // Without INFO.TXT, a default InfoTxtModel is used, so the serial and firmware version
            // come from its defaults.
            if (System.IO.File.Exists(drive + @"\INFO.TXT") == false)
                infoTxt = new FrescoService.FirmwareInfo.InfoTxtModel();
            else
            {
                infoTxt = new FrescoService.FirmwareInfo.InfoTxtModel();
                infoTxt.ReadInfoFile(drive + @"\INFO.TXT");
            }

            // uint.MaxValue means no serial was given, so INFO.TXT's SerialID is used. Paths are
            // built by plain concatenation: drive "E:\" gives "E:\Bin\Local\".
            if (FrescoCluster.ReadFrescoCluster(ref this.clusterControllerNode, SystemData, infoTxt, drive + @"Bin\Local\", true, serialNumber == uint.MaxValue ? infoTxt.SerialID : serialNumber) == false)
            {
                return false;
            }

            // Get remaining ZENROTRO addresses
            try
            {
                String newZENROTROPath;
                // Firmware at or above NewZenrotroDirLocationVer keeps ZENROTRO folders under
                // Bin\ZENROTRO, and older firmware keeps them under Bin\System\ZENROTRO.
                if (infoTxt.NumericFirmwareVersion.CompareTo(PC_Config_Software.Utility.Constants.NewZenrotroDirLocationVer) >= 0)
                {
                    newZENROTROPath = @"Bin\ZENROTRO\";
                }
                else
                {
                    newZENROTROPath = @"Bin\System\ZENROTRO\";
                }

                // A missing ZENROTRO directory skips this step without error.
                if (System.IO.Directory.Exists(drive + newZENROTROPath))
                {
                    var allSubdirectories = System.IO.Directory.GetDirectories(drive + newZENROTROPath, "*");

                    System.Collections.IComparer myComparer = new PC_Config_Software.Utility.ZENROTRODirectorySort();
                    // Controllers are read in the order set by ZENROTRODirectorySort, not in the file
                    // system's order.
                    Array.Sort(allSubdirectories, myComparer);

                    foreach (var dir in allSubdirectories)
                    {
                        // Every subdirectory is read with a trailing backslash and attached to the
                        // cluster node filled by the read above.
                        FrescoCluster.ReadOtherControllers(this.clusterControllerNode, SystemData, dir + @"\", infoTxt);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors here are reported at Information level and do not stop the load. The
                // remaining readers still run and the method still returns true.
                PC_Config_Software.Utility.ErrorHandler.ErrorMessage("Error loading ZENROTRO devices", PC_Config_Software.Utility.ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, e, System.Diagnostics.TraceEventType.Information);
            }

            // Read Zones
            PC_Config_Software.BinaryConverters.Zones.ZoneBinaryIO.ReadBinary(drive + @"\Bin\System\", this.SystemData);
            // Read Groups
            PC_Config_Software.BinaryConverters.Group.GroupBinaryIO.ReadBinary(drive + @"Bin\System\", this.SystemData);
            //Read Schedules
            PC_Config_Software.BinaryConverters.Schedules.SchedulesBinaryIO.ReadBinary(drive + @"Bin\System\", this.SystemData);
            // Read Rooms
            PC_Config_Software.BinaryConverters.Rooms.RoomBinaryIO.ReadBinary(drive + @"Bin\System\", this.SystemData);
            // Read Button/Switch Names
            PC_Config_Software.BinaryConverters.Names.NameBinaryIO.ReadBinary(drive + @"Bin\System\", null, this.SystemData);

            return true;
        }
    }
}
