/*
 * Copies a controller's stored configuration over the network into a uniquely named temporary
 * folder and parses it into the given SystemDataModel. LoadBinary opens a NetworkConnector, making
 * up to three attempts. It works out firmware information from INFO.TXT, or from nlib.bin under
 * \lib when INFO.TXT is absent. It then mirrors \Bin\Local, each ZENROTRO subfolder, \Bin\System
 * and every area's room Scenes, Channels and Schedule folders, running the BinaryIO and
 * FrescoCluster readers as each part arrives. The connection field is shared by LoadBinary and the
 * copy helper, so copying only works while LoadBinary holds an open connector.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using PC_Config_Software.App;
using PC_Config_Software.Utility;
using PC_Config_Software.Transfer;
using PC_Config_Software.Transfer.ViewModel;
using PC_Config_Software.BinaryConverters.Zones;
using PC_Config_Software.BinaryConverters.Rooms;
using PC_Config_Software.BinaryConverters.Schedules;
using PC_Config_Software.BinaryConverters.Names;
using PC_Config_Software.BinaryConverters.Group;
using WPFMessageBox = System.Windows.MessageBox;
using Core.Security;

namespace PC_Config_Software.Import
{
    /// <summary>
    /// Imports the Binary/ZBinary files from a Fresco controller
    /// </summary>
    public sealed class EthernetLoad : BinaryFileImport, IDisposable
    {
        /// <summary>
        /// Set by LoadBinary and used by CopyFileFromFrescoViaEthernet, so the helper needs a
        /// non-null connector. Dispose releases whatever is still held here.
        /// </summary>
        private NetworkConnector connection = null;

        public EthernetLoad()
            : base()
        {
         
        }



        /// <summary>
        /// Loads a binary project from a Fresco. The data is updated along with the user interface.
        /// </summary>
        /// <param Name="systemData"><see cref="SystemDataModel"/> to load the data into</param>
        /// <param Name="cache"><see cref="PassphraseCache"/> to load the passphrases into</param>
        /// <returns>True if the project was successfully loaded</returns>
        public bool LoadBinary(SystemDataModel systemData, PassphraseCache cache, DiscoveredControllerViewModel selectedController)
        {
            // The base-class SystemData and the systemData parameter name the same object, so the
            // cluster readers and the final readers all fill the caller's model.
            SystemData = systemData;

            // Stays null when neither INFO.TXT nor nlib.bin is found. The null is then passed to
            // the cluster readers and steers the ZENROTRO path choice below.
            FrescoService.FirmwareInfo.InfoTxtModel infoFileFrom = null;

            //Note:  For ethernet downloads, we do not need to delete the Config Path because we are downloading to
            // a temporary directory

            int connectionCount = 0;
            // Makes at most three attempts. With two failed attempts and a good third,
            // connectionCount goes 0, 1, 2 and the third connector is kept. After three failures
            // the count reaches 3 and connection ends as null.
            do {
                connection = new NetworkConnector(selectedController, cache, systemData.Project.Id);
                if (connection.VersionIdentified)
                {
                    break;
                }

                // A connector that could not identify the controller version is closed before a
                // new one is built, so no attempt leaves an open session behind.
                connection.Close();
                connection = null;
                ++connectionCount;

            } while (connectionCount < 3);

            // Connection is null here only when all three attempts failed.
            if(connection == null || !connection.VersionIdentified)
            {
                ErrorHandler.ErrorMessage("Unable to establish a connection with the controller.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, null);
                connection?.Close();
                connection = null;
                return false;
            }

            // GetRandomFileName gives a fresh folder name under the user's temp path, so files
            // from separate imports never share a folder. The folder is created later by the
            // CreateDirectory calls.
            string tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string[] files = null;
            if (!connection.FileList("\\Bin\\Local", ref files))
            {
                ErrorHandler.ErrorMessage("Error retrieving local files from the controller", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, null);
                connection.Close();
                connection = null;
                return false;
            }
            // Listings are filtered before any name is joined into a local path; see LocalNames.
            files = LocalNames(files);

            //If the list came back empty, then it is a new controller or has not been configured
            //yet.
            if (files != null && files.Length != 0)
            {
                // CreateDirectory builds every missing level, including tempPath itself.
                Directory.CreateDirectory(tempPath + "\\Bin\\Local\\");

                int ifTimesTried = 0;
                bool infoFileFound;

                do
                {
                    // INFO.TXT sits at the controller root and is saved locally as info.txt.
                    // Whether it was read decides how infoFileFrom is built.
                    infoFileFound = connection.FileRead("\\INFO.TXT", tempPath + "\\info.txt");
                } while (ifTimesTried++ < 0 && !infoFileFound);

                if (!infoFileFound) {  //we want to check if the earlier fw file was named Nlib.bin -> this would be FW Ver earlier than 3.1.3.9
                    string[] libFiles = null;
                    connection.FileList("\\lib", ref libFiles);
                    if (libFiles != null && libFiles.Length != 0) {
                        foreach (var file in libFiles ?? new string[] { }) {
                            if (file.ToLower().Equals("nlib.bin")) {
                                // Here the model is created without reading any file. Firmware
                                // that has nlib.bin but no INFO.TXT therefore still gets a
                                // non-null info object.
                                infoFileFrom = new FrescoService.FirmwareInfo.InfoTxtModel();
                            }
                        }
                    }
                }
                else
                {
                    infoFileFrom = new FrescoService.FirmwareInfo.InfoTxtModel();
                    infoFileFrom.ReadInfoFile(tempPath + "\\info.txt");
                }

                // A failed copy is logged by the helper, and the loop carries on with the next
                // file.
                foreach (var file in files ?? new string[]{})
                {
                    CopyFileFromFrescoViaEthernet("\\Bin\\Local\\" + file, tempPath + "\\Bin\\Local\\" + file);
                }

                // clusterControllerNode is passed by ref, so this call can set the node that
                // ReadOtherControllers receives below. The local files must therefore be read
                // before the ZENROTRO folders.
                FrescoCluster.ReadFrescoCluster(ref clusterControllerNode, SystemData, infoFileFrom, tempPath + "\\Bin\\Local\\", true, selectedController.SerialNumber);
            }

            try
            {
                string[] directories = null;
            
                string pathToZenrotroDir = "\\Bin\\ZENROTRO";
                // When infoFileFrom is null the comparison is null, which is not less than 0, so
                // the newer \Bin\ZENROTRO location is used.
                if (infoFileFrom?.NumericFirmwareVersion.CompareTo(Constants.NewZenrotroDirLocationVer) < 0)
                {
                    pathToZenrotroDir = "\\Bin\\System\\ZENROTRO";
                }
                // If the listing leaves directories null, LocalNames returns null and Array.Sort
                // throws. The catch block then turns this into a failed import.
                connection.DirectoryList(pathToZenrotroDir, ref directories);
                directories = LocalNames(directories);
                // Sorting with the invariant-culture comparer reads the controller folders in a
                // name order that does not depend on the listing order or the machine's culture.
                Array.Sort(directories, StringComparer.InvariantCulture);
                foreach(string direc in directories)
                {
                    // The same files array is reused for every listing. A failed listing here ends
                    // the import with false.
                    if(!connection.FileList(pathToZenrotroDir + "\\" + direc, ref files))
                    {
                        ErrorHandler.ErrorMessage("Error retrieving local files from the controller", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, null);
                        return false;
                    }
                    files = LocalNames(files);
                    // Empty subfolders get no local folder and are not passed to
                    // ReadOtherControllers.
                    if(files.Length != 0)
                    {
                        Directory.CreateDirectory(tempPath + pathToZenrotroDir + "\\" + direc + "\\");
                        foreach(string file in files)
                        {
                            CopyFileFromFrescoViaEthernet(pathToZenrotroDir + "\\" + direc + "\\" + file, tempPath + pathToZenrotroDir + "\\" + direc + "\\" + file);
                        }
                        
                        // Each controller folder is read as soon as its files are copied, against
                        // the node produced by ReadFrescoCluster.
                        FrescoCluster.ReadOtherControllers(clusterControllerNode, systemData, tempPath + pathToZenrotroDir + "\\" + direc + "\\", infoFileFrom);

                    }
                }

                connection.FileList("\\Bin\\System", ref files);
                files = LocalNames(files);
                if (files.Length != 0)
                {
                    Directory.CreateDirectory(tempPath + "\\Bin\\System\\");
                    foreach (var file in files)
                    {
                        CopyFileFromFrescoViaEthernet("\\Bin\\System\\" + file, tempPath + "\\Bin\\System\\" + file);
                    }

                    // Zones and groups are parsed straight after the System files are copied,
                    // before any area folder is fetched.
                    ZoneBinaryIO.ReadBinary(tempPath + "\\Bin\\System\\", systemData);
                    GroupBinaryIO.ReadBinary(tempPath + "\\Bin\\System\\", systemData);

                    directories = null;
                    // Area folders hold rooms and schedules. Their files are only copied here;
                    // they are parsed after the try block.
                    connection.DirectoryList("\\Bin\\System\\Area", ref directories);
                    directories = LocalNames(directories);
                    if (directories.Length != 0)
                    {
                        Array.Sort(directories, StringComparer.InvariantCulture);
                        foreach (var dir in directories)
                        {
                            #region Load Scenes and Channels
                            string[] roomDirectories = null;

                            connection.DirectoryList("\\Bin\\System\\Area\\" + dir + "\\Room", ref roomDirectories);
                            roomDirectories = LocalNames(roomDirectories);

                            if (roomDirectories.Length != 0)
                            {
                                Array.Sort(roomDirectories, StringComparer.InvariantCulture);
                                foreach (var roomDir in roomDirectories)
                                {
                                    //Scenes
                                    Directory.CreateDirectory(tempPath + "\\Bin\\System\\Area\\" + dir + "\\Room\\" + roomDir + "\\Scenes");
                                    // The local Scenes folder is created before listing, so it
                                    // exists for each room even when the controller returns no
                                    // files.
                                    connection.FileList("\\Bin\\System\\Area\\" + dir + "\\Room\\" + roomDir + "\\Scenes", ref files);
                                    files = LocalNames(files);
                                    if (files.Length != 0)
                                    {
                                        foreach (var file in files)
                                        {
                                            CopyFileFromFrescoViaEthernet("\\Bin\\System\\Area\\" + dir + "\\Room\\" + roomDir + "\\Scenes\\" + file,
                                                                          tempPath + "\\Bin\\System\\Area\\" + dir + "\\Room\\" + roomDir + "\\Scenes\\" + file);
                                        }
                                    }

                                    //Channel
                                    Directory.CreateDirectory(tempPath + "\\Bin\\System\\Area\\" + dir + "\\Room\\" + roomDir + "\\Channels");
                                    connection.FileList("\\Bin\\System\\Area\\" + dir + "\\Room\\" + roomDir + "\\Channels", ref files);
                                    files = LocalNames(files);
                                    if (files.Length != 0)
                                    {
                                        foreach (var file in files)
                                        {
                                            CopyFileFromFrescoViaEthernet("\\Bin\\System\\Area\\" + dir + "\\Room\\" + roomDir + "\\Channels\\" + file,
                                                                          tempPath + "\\Bin\\System\\Area\\" + dir + "\\Room\\" + roomDir + "\\Channels\\" + file);
                                        }
                                    }

                                }
                            }
                            #endregion

                            #region  Load Schedules
                            // The Schedule folder is created for every area, even when its listing
                            // turns out empty.
                            Directory.CreateDirectory(tempPath + "\\Bin\\System\\Area\\" + dir + "\\Schedule");
                            connection.FileList("\\Bin\\System\\Area\\" + dir + "\\Schedule", ref files);
                            files = LocalNames(files);
                            if (files.Length != 0)
                            {
                                foreach (var file in files)
                                {
                                    CopyFileFromFrescoViaEthernet("\\Bin\\System\\Area\\" + dir + "\\Schedule\\" + file,
                                                                  tempPath + "\\Bin\\System\\Area\\" + dir + "\\Schedule\\" + file);
                                }

                            }
                            #endregion
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Any exception is logged, and the import stops without reading what reached the
                // temp folder.
                ErrorHandler.ErrorMessage("Error retrieving local files from the controller", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                connection.Close();
                connection = null;
                return false;
            }
        
            //Read Non Controller Specific Items here
            //SCHEDULES
            SchedulesBinaryIO.ReadBinary(tempPath + "\\Bin\\System\\", SystemData);
            //Rooms
            RoomBinaryIO.ReadBinary(tempPath + "\\Bin\\System\\", SystemData);

            //Device Names
            NameBinaryIO.ReadBinary(tempPath + "\\Bin\\System\\", null, SystemData);

            // The connector is closed only after the readers above have finished. They work on
            // local copies, so the session is not needed for them.
            connection.Close();
            connection = null;

            if(Directory.Exists(tempPath))
            {
                // The recursive delete removes the whole mirrored tree once everything has been
                // parsed into SystemData.
                Directory.Delete(tempPath, true);
            }

            return true;

        }

        /// <summary>
        /// Copies the specified file from the Fresco controller to the local
        /// machine
        /// </summary>
        /// <param Name="fromPathAndFile">Fresco file to copy</param>
        /// <param Name="toPathAndFile">Full path and file name on the local machine</param>
        /// <returns></returns>
        private bool CopyFileFromFrescoViaEthernet(string fromPathAndFile, string toPathAndFile)
        {
            int tryCount = 0;
            bool result;
            do
            {
                // FileRead writes to toPathAndFile, so each caller creates the local folder before
                // calling this helper.
                result = connection.FileRead(fromPathAndFile, toPathAndFile);

            } while (tryCount++ < 0 && (result == false));

            // A failure is logged rather than thrown, so one unreadable file does not stop the
            // import.
            if (!result)
            {
                ErrorHandler.ErrorMessage("Error Reading " + fromPathAndFile, ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, null);
            }

            return result;

        }

        /// <summary>
        /// Keeps names that are non-empty, not "." or "..", and contain no character that is
        /// invalid in a file name. For example, {"", ".", "a.bin", "x/y"} becomes {"a.bin"}. A null
        /// input returns null.
        /// </summary>
        private static string[] LocalNames(string[] names)
        {
            return names?.Where(name => !string.IsNullOrEmpty(name) && name != "." && name != ".."
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0).ToArray();
        }


        #region IDisposable Support

        /// <summary>
        /// Guards against disposing twice; only the first Dispose call releases the connector.
        /// </summary>
        private bool disposedValue = false;

        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The connector may already be null if LoadBinary closed and cleared it.
                    connection?.Dispose();
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// The class has no finalizer, so this is the only way the held connector is released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion


    }
}
