using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using FrescoService.FirmwareInfo;
using FrescoService.Utility;
using PC_Config_Software.Frescos;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Model;
using PC_Config_Software.User.Model;
using PC_Config_Software.Utility;

namespace PC_Config_Software.BinaryConverters.UserAccounts
{
    /// <summary>
    /// Reads and writes Local\users.bin: the user accounts of the cluster's controller, one record
    /// each (access level, name, password).
    /// </summary>
    public static class UserAccountBinaryIO
    {
        public const string UsersFileName = "users.bin";

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct FirmwareUserStruct : ICrc
        {
            public ushort CRC16;
            public FrescoFileUtilities.FirmwareUserAccess Access;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] Name;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] Password;

            public ushort CRC { get { return CRC16; } set { CRC16 = value; } }
        }

        public static bool ReadBinary(string path, HardwareNode clusterControllerNode)
        {
            var file = Path.Combine(path, UsersFileName);
            var version = FrescoFileUtilities.GetVersionNumber(file);
            if (version == -100 || !(clusterControllerNode?.DataObject is FrescoModel fresco)) return true;
            if (version != 0 && version != 2)
            {
                ErrorHandler.ErrorMessage("Unsupported file version (" + version + "), can not read users file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                return false;
            }
            try
            {
                foreach (var (record, _) in FrescoFileUtilities.ReadRecords<FirmwareUserStruct>(file))
                {
                    fresco.UserAccounts.Add(new UserModel
                    {
                        Name = (FixedLengthString)record.Name,
                        Password = (FixedLengthString)record.Password,
                        Access = record.Access
                    }, true);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorMessage("Error loading users file (" + file + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return false;
            }
            return true;
        }

        public static int WriteBinary(string path, HardwareNode clusterControllerNode, InfoTxtModel infoTxt)
        {
            var file = Path.Combine(path, UsersFileName);
            if (!(clusterControllerNode.DataObject is FrescoModel fresco) || fresco.UserAccounts.Count == 0) return 0;
            byte version;
            switch (infoTxt.UsersFileVersion)
            {
                case 0:
                case 1:
                    version = 0;
                    break;
                case 2:
                    version = 2;
                    break;
                default:
                    ErrorHandler.ErrorMessage("Unsupported Firmware version (" + infoTxt.UsersFileVersion + "), can not write users file", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name);
                    return -1;
            }
            try
            {
                return FrescoFileUtilities.WriteRecords(file, version, fresco.UserAccounts.Collection.Select(u => (new FirmwareUserStruct
                {
                    Access = u.Access,
                    Name = (u.Name ?? string.Empty).PadRight(32, '\0').Substring(0, 32).ToCharArray(),
                    Password = (u.Password ?? string.Empty).PadRight(32, '\0').Substring(0, 32).ToCharArray()
                }, (byte[])null)).ToList(), FrescoFileUtilities.UnknownDataSize<FirmwareUserStruct>(infoTxt.UsersFileRecordSize));
            }
            catch (IOException ex)
            {
                ErrorHandler.ErrorMessage("Error writing the users file (" + file + ").", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex);
                return -1;
            }
        }
    }
}
