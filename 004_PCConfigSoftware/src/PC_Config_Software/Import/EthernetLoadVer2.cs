using System.IO;
using System.Threading;
using Core.Security;
using FrescoService.FirmwareInfo;
using FrescoService.Network;
using Ionic.Zip;
using PC_Config_Software.App;
using PC_Config_Software.Transfer.ViewModel;

namespace PC_Config_Software.Import
{
    /// <summary>
    /// Import over the network from firmware that takes the project as one zipped file
    /// (EthernetExport.SendProjectVer2): the controller's INFO.TXT and that file are read back, and
    /// the unzipped folder is read as a drive is, with the discovered controller's serial.
    /// </summary>
    public static class EthernetLoadVer2
    {
        private const byte InfoFileId = (byte)ZenrotroFileId.FILE_ID_INFO_FILE;

        /// <summary>Reads the controller's INFO.TXT into folder; null when it cannot be read.</summary>
        public static InfoTxtModel ReadInfoFile(uint serialNumber, string folder, FrescoApplication connection)
        {
            var infoFile = Path.Combine(folder, "INFO.TXT");
            return connection.ZenrotroRead(serialNumber, InfoFileId, 0, infoFile) ? InfoTxtModel.ReadFile(infoFile) : null;
        }

        public static bool LoadBinary(SystemDataModel systemData, PassphraseCache cache, DiscoveredControllerViewModel controller)
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                using (var connection = new FrescoApplication((uint)Thread.CurrentThread.ManagedThreadId, controller.NetworkCardIPLink,
                           cache, systemData.Project.Id, new[] { controller.Connection }))
                {
                    var program = Path.Combine(folder, "program.zip");
                    if (ReadInfoFile(controller.SerialNumber, folder, connection) == null
                        || !connection.ZenrotroRead(controller.SerialNumber, (byte)ZenrotroFileId.ZENROTRO_PROGRAM, 0, program))
                        return false;
                    using (var zip = ZipFile.Read(program))
                        zip.ExtractAll(folder, ExtractExistingFileAction.OverwriteSilently);
                }
                return new USBLoad().LoadBinary(systemData, folder + Path.DirectorySeparatorChar, controller.SerialNumber);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
