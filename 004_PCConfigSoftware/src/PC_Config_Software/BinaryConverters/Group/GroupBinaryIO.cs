/*
 * Picks the groups.bin converter by version: reading uses the version number stored in the file,
 * while writing uses infoTxt.GroupsFileVersion. Reading returns false only for an unsupported
 * version and ignores what the version reader returns. Writing returns -1 for an unsupported
 * version and otherwise the record count from the chosen writer.
 */
using System.IO;

using PC_Config_Software.App;
using PC_Config_Software.Utility;

using FrescoService.FirmwareInfo;

namespace PC_Config_Software.BinaryConverters.Group {
    public static class GroupBinaryIO {
        public static bool ReadBinary(string path, SystemDataModel systemData)
        {
            // A missing groups.bin is not an error and returns true. A version result of -100 also
            // skips the dispatch and returns true.
            if (File.Exists(Path.Combine(path, "groups.bin"))) {
                var versionNumber = FrescoFileUtilities.GetVersionNumber(path, "groups.bin");
                if (versionNumber != -100) {
                    switch (versionNumber) {
                        case 0:
                            GroupBinaryVer0.ReadBinary(path, systemData);
                            break;
                        case 2:
                            GroupBinaryVer2.ReadBinary(path, systemData);
                            break;
                        default:
                            ErrorHandler.ErrorMessage("Unsupported file version (" + versionNumber + "), can not read group file", ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name);
                            return false;
                    }
                }
            }
            return true;
        }

        public static int WriteBinary(string path, MainDocumentClass mainDocument, InfoTxtModel infoTxt)
        {
            var groupModifiedCount = 0;

            switch (infoTxt.GroupsFileVersion) {
                case 0:
                case 1:
                    groupModifiedCount += GroupBinaryVer0.WriteBinary(path, mainDocument);
                    break;
                case 2:
                    // The value from UnknownDataSize becomes the number of extra bytes
                    // GroupBinaryVer2 appends after each record's struct.
                    groupModifiedCount += GroupBinaryVer2.WriteBinary(path, mainDocument, FrescoFileUtilities.UnknownDataSize<GroupBinaryVer2.FirmwareGroupStruct>(infoTxt.GroupsFileRecordSize));
                    break;
                default:
                    ErrorHandler.ErrorMessage("Unsupported Firmware version (" + infoTxt.GroupsFileVersion + "), can not write group file", ErrorTypes.IncompatibleVersion, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    return -1;
            }
            return groupModifiedCount;
        }
    }
}
