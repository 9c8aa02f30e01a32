using System;
using System.IO;
using Core.Security;
using FrescoService.FirmwareInfo;
using FrescoService.Network;
using PC_Config_Software.Transfer.ViewModel;

namespace PC_Config_Software.Transfer
{
    /// <summary>
    /// A connection to one discovered controller's file system over the legacy file protocol: asking
    /// its versions on opening (VersionIdentified) and reading its INFO.TXT (InfoText, empty without
    /// one), listing, reading, writing and deleting files and folders, and resetting it.
    /// </summary>
    public class NetworkConnector : IDisposable
    {
        private readonly FrescoApplication connection;
        private readonly uint destination;

        public NetworkConnector(DiscoveredControllerViewModel controller, PassphraseCache cache, Guid projectId)
        {
            destination = controller.SerialNumber;
            connection = new FrescoApplication(1, controller.NetworkCardIPLink, cache, projectId, new[] { controller.Connection });
            string application = null, boot = null, protocol = null;
            VersionIdentified = connection.Version(destination, ref application, ref boot, ref protocol);
            var infoFile = Path.GetTempFileName();
            InfoText = VersionIdentified && connection.FileRead(destination, "\\INFO.TXT", infoFile) ? InfoTxtModel.ReadFile(infoFile) ?? new InfoTxtModel() : new InfoTxtModel();
            File.Delete(infoFile);
        }

        /// <summary>The controller answered the request for its versions.</summary>
        public bool VersionIdentified { get; }

        public InfoTxtModel InfoText { get; }

        public bool FileList(string remotePath, ref string[] files) => connection.FileList(destination, remotePath, ref files);

        public bool DirectoryList(string remotePath, ref string[] directories) => connection.DirectoryList(destination, remotePath, ref directories);

        public bool FileRead(string remoteFile, string localFile) => connection.FileRead(destination, remoteFile, localFile);

        public bool FileWrite(string remoteFile, string localFile) => connection.FileWrite(destination, remoteFile, localFile);

        public bool DirectoryCreate(string remotePath) => connection.DirectoryCreate(destination, remotePath);

        public bool DeleteFile(string remoteFile) => connection.FileDelete(destination, remoteFile);

        /// <summary>Deletes the folder's files and folders, then the folder.</summary>
        public bool EraseDirectory(string remotePath)
        {
            string[] entries = null;
            var result = true;
            if (FileList(remotePath, ref entries))
                foreach (var file in entries ?? new string[0]) result &= DeleteFile(remotePath + "\\" + file);
            entries = null;
            if (DirectoryList(remotePath, ref entries))
                foreach (var folder in entries ?? new string[0]) result &= EraseDirectory(remotePath + "\\" + folder);
            return DeleteFile(remotePath) && result;
        }

        public void ResetController() => connection.ControllerReset(destination);

        public void Close() => connection.Dispose();

        public void Dispose() => Close();
    }
}
