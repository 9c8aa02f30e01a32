using System;
using System.Reflection;
using System.Linq;
using System.IO;
using PC_Config_Software.Outputs;
using PC_Config_Software.Scene;
using PC_Config_Software.Utility;
using NLog;
using PC_Config_Software.App;
using PC_Config_Software.Room;
using FrescoService.FirmwareInfo;

namespace PC_Config_Software.BinaryConverters.Channels
{
    /// <summary>
    /// Class for reading and writing channel binary data
    /// </summary>
    public static class ChannelBinaryIO
    {
        private static NLog.Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initialize the channel data
        /// </summary>
        /// <param name="path">Path containing the channel files to initialize</param>
        /// <param name="systemData">The system data for the current studio</param>
        /// <param name="room">The room all channels belong in</param>
        /// <returns></returns>
        static public bool ReadBinary(string path, SystemDataModel systemData, RoomModel room)
        {
            // Initialize the sub directory
            try
            {
                // Channel files are optional. With no Channels folder, the method returns true and
                // reads nothing.
                string dirPath = Path.Combine(path, "Channels");

                if (Directory.Exists(dirPath))
                {
                    string[] files = Directory.GetFiles(dirPath, "C*.bin");
                    // Sorted in invariant culture so files load in the same order on every
                    // machine.
                    Array.Sort(files, StringComparer.InvariantCulture);
                    foreach (string fileFullPath in files)
                    {
                        // Determine the version number
                        int versionNumber = FrescoFileUtilities.GetVersionNumber(fileFullPath);

                        // Process based on the file version
                        switch (versionNumber)
                        {
                            case 0:
                                {
                                    // The return values of the version readers are ignored, so a
                                    // file that fails to read does not fail this method.
                                    ChannelBinaryVer0.ReadBinary(fileFullPath, systemData, room);
                                    break;
                                }

                            case 2:
                                {
                                    ChannelBinaryVer2.ReadBinary(fileFullPath, systemData, room);
                                    break;
                                }

                            default:
                                {
                                    // Version not supported
                                    ErrorHandler.ErrorMessage($"Unsupported file version ({versionNumber}), can not read channel file", ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                                    // The first unsupported file stops the whole load. Files that
                                    // come later in sort order are not read, while earlier ones
                                    // stay loaded.
                                    return false;
                                }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception is logged and turned into false, and any channels already loaded
                // are kept.
                Log.Error(ex, $"Unable to read channel binary data from {path}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes out the channel binary file using the specified path
        /// </summary>
        /// <param name="path">Path to write file to.</param>
        /// <param name="systemData">The system data for the current studio</param>
        /// <param name="infoTxt">Holder for the version information</param>
        /// <returns>Number of channels exported, -1 on a failure</returns>
        static public int WriteBinary(string path, SystemDataModel systemData, InfoTxtModel infoTxt)
        {
            int totalChannelsProcessed = 0;

            // Use the latest info version assigned to the console to ensure only the most
            // features are written
            switch (infoTxt.ChannelsFileVersion)
            {
                // Versions 0 and 1 both use the version 0 writer.
                case 0:
                case 1:
                    {
                        // save the older file version
                        totalChannelsProcessed += ChannelBinaryVer0.WriteBinary(path, systemData);
                        break;
                    }

                case 2:
                    {
                        // Write the channel file version
                        totalChannelsProcessed += ChannelBinaryVer2.WriteBinary(path, systemData
                            , FrescoFileUtilities.UnknownDataSize<ChannelBinaryVer2.FirmwareSceneChannelAssignmentStruct>(infoTxt.ChannelsFileRecordSize));
                        break;
                    }

                default:
                    {
                        // Version not supported
                        ErrorHandler.ErrorMessage($"Unsupported Firmware version ({infoTxt.ChannelsFileVersion}), can not write channel file", ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name, null, System.Diagnostics.TraceEventType.Error);
                        // An unknown version writes nothing and returns -1.
                        return -1;
                    }
            }

            return totalChannelsProcessed;
        }
    }
}
