/*
 * Reads every scene file in a folder's Scenes subfolder into a room model, and writes scene files
 * from system data, choosing a version-specific converter for each direction. Reading picks the
 * converter from the version stored in each file. Writing picks it from the scenes file version
 * and record size that the firmware info reports.
 */
namespace PC_Config_Software.BinaryConverters.Scenes
{
    using System;
    using System.IO;

    using NLog;

    using PC_Config_Software.App;
    using PC_Config_Software.Room;
    using PC_Config_Software.Utility;

    public static class SceneBinaryIO
    {
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        public static bool ReadBinary(string path, RoomModel room)
        {
	        try
	        {
		        if (Directory.Exists(Path.Combine(path, "Scenes")))
		        {
					var sceneFiles = Directory.GetFiles(Path.Combine(path, "Scenes"), "S*.bin");
					// Sorting uses culture-invariant string order, not numeric order, so S10.bin
					// is read before S2.bin, and files are applied to the room in that order.
					Array.Sort(sceneFiles, StringComparer.InvariantCulture);
			        foreach (var file in sceneFiles)
			        {
				        var version = FrescoFileUtilities.GetVersionNumber(file);
				        switch (version)
				        {
					        case 0:
						        SceneBinaryVer0.ReadBinary(file, room);
						        break;
					        case 2:
						        SceneBinaryVer2.ReadBinary(file, room);
						        break;
					        default:
						        // An unknown version stops the loop at once. Scene files read
						        // before it stay applied to the room, and the method returns
						        // false.
						        ErrorHandler.ErrorMessage("Unsupported file version (" + version + "), can not read scene file",
							        ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name, null);
						        return false;
				        }
			        }
		        }
	        }
	        catch (Exception ex)
	        {
				Log.Warn(ex, $"Unable to read scene binary data from {path}");
				return false;
			}
	        
	        return true;
        }

        public static int WriteBinary(string path, SystemDataModel systemData, FrescoService.FirmwareInfo.InfoTxtModel infoTxt)
        {
            var count = 0;
            switch (infoTxt.ScenesFileVersion)
            {
                // Versions 0 and 1 share the version 0 writer. The count returned is whatever the
                // chosen writer returns, or -1 for an unknown version.
                case 0:
                case 1:
                    count += SceneBinaryVer0.WriteBinary(path, systemData);
                    break;
                case 2:
                    count += SceneBinaryVer2.WriteBinary(path, systemData, FrescoFileUtilities.UnknownDataSize<SceneBinaryVer2.FirmwareSceneStruct>(infoTxt.ScenesFileRecordSize));
                    break;
                default:
                    ErrorHandler.ErrorMessage("Unsupported Firmware version (" + infoTxt.ScenesFileVersion + "), can not write scene file",
                        ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name, null);
                    return -1;
            }
            return count;
        }

       }
}
