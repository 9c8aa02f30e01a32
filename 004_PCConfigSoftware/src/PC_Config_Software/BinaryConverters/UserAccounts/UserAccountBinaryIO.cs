/*
 * Loads and saves the user accounts that the cluster controller's FrescoModel holds in users.bin.
 * Both directions go through FrescoFileUtilities' record file helpers, and Field fits each name
 * and password into the record's 32-character arrays.
 */
using System.IO;
using System.Linq;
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
            /// <summary>
            /// Fixed 32-element arrays; Field makes the written values exactly that long.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] Name;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] Password;

            public ushort CRC { get { return CRC16; } set { CRC16 = value; } }
        }

        /// <summary>
        /// A missing node, or one without a FrescoModel, counts as success without opening the
        /// file; otherwise each record becomes a UserModel added to the controller's accounts.
        /// </summary>
        public static bool ReadBinary(string path, HardwareNode clusterControllerNode) =>
            !(clusterControllerNode?.DataObject is FrescoModel fresco)
            || FrescoFileUtilities.ReadRecordFile<FirmwareUserStruct>(Path.Combine(path, UsersFileName), "users", (record, extra) =>
                fresco.UserAccounts.Add(new UserModel
                {
                    Name = (FixedLengthString)record.Name,
                    Password = (FixedLengthString)record.Password,
                    Access = record.Access
                }, true));

        /// <summary>
        /// Returns 0 and writes no file when the node has no FrescoModel or no accounts.
        /// </summary>
        public static int WriteBinary(string path, HardwareNode clusterControllerNode, InfoTxtModel infoTxt) =>
            !(clusterControllerNode.DataObject is FrescoModel fresco) || fresco.UserAccounts.Count == 0 ? 0 :
            FrescoFileUtilities.WriteRecordFile(Path.Combine(path, UsersFileName), "users", infoTxt.UsersFileVersion, infoTxt.UsersFileRecordSize,
                fresco.UserAccounts.Collection.Select(u => (new FirmwareUserStruct
                {
                    Access = u.Access,
                    Name = Field(u.Name),
                    Password = Field(u.Password)
                }, (byte[])null)).ToList());

        /// <summary>
        /// Pads with NUL characters to 32 and cuts longer text to its first 32: "admin" becomes 5
        /// letters and 27 NULs, and null counts as empty.
        /// </summary>
        private static char[] Field(string text) => (text ?? string.Empty).PadRight(32, '\0').Substring(0, 32).ToCharArray();
    }
}
