/*
 * Looks up Fresco Studio's installed version and install location, and pushes firmware from a
 * local folder to a device over a FrescoApplication connection. SendFirmware is the entry point.
 * It picks one of three transfer routines from the device's product type and numeric version, and
 * it retries the chosen routine up to NumberOfTransferTries times. It records Updating, Updated,
 * Failed or Canceled, plus notes, on the DeviceViewModel. The compressed routine zips the first
 * .s19 file and selected subfolders and passes each through WriteAndExecute, which writes and then
 * executes; the original routine copies files one by one through MoveFilesToFresco. The
 * BackgroundWorker's CancellationPending is read after transfers to stop early.
 */
using System;
using System.Linq;
using FrescoService.Data;
using System.ComponentModel;
using FrescoService.Network;
using System.IO;
using FrescoService.Utility;
using static EldaLia.Utility.Constants;
using static FrescoService.Utility.FSUtility;
using EldaLia.UpdateDevice.ViewModel;

namespace EldaLia.Utility
{
    public static class InternetUtilities
    {
        /// <summary>
        /// Tries the 64-bit lookup first and uses the 32-bit one only when the first yields null. A
        /// missing or unparsable DisplayVersion gives ZeroVersion (0.0) instead of throwing.
        /// </summary>
        public static Version GetStudioVersion() => Version.TryParse(TryFindingOn64Bit("Fresco Studio", "DisplayVersion") ?? TryFindingOn32Bit("Fresco Studio", "DisplayVersion"), out var version) ? version : ZeroVersion;


        /// <summary>
        /// Uses the same 64-bit then 32-bit order; an empty string, not null, means no location was
        /// found.
        /// </summary>
        public static string GetStudioInstallPath() => TryFindingOn64Bit("Fresco Studio", "InstallLocation") ?? TryFindingOn32Bit("Fresco Studio", "InstallLocation") ?? "";

    }

    #region Device internet calls

    public static class NetworkWrapper
    {
        /// <summary>
        /// Writes fileName to the device under fileID, then asks the device to execute that file
        /// id. When the write succeeds, the final status is the result of ZenrotroExecute rather
        /// than of the write.
        /// </summary>
        public static bool WriteAndExecute(FrescoApplication connection, DeviceViewModel device, ZenrotroFileId fileID, string fileName, ref string errorMessage,
                                           BackgroundWorker worker, Action<ProgressEventArgs> onFileProgress)
        {
            bool status = connection.ZenrotroWrite(device.SerialNumber, fileID, fileName, ref errorMessage, worker, 114, 0, onFileProgress);
            //Canceled
            if (worker?.CancellationPending == true) { return false;  }
            if (status)
            {
                status = connection.ZenrotroExecute(device.SerialNumber, (byte)fileID, 0);
                errorMessage = "File Execute Failed";
            }
            return status;
        }

        /// <summary>
        /// Chooses the transfer routine. FR10 and FR12 below FirstWorkingEthernetVybrid (200.30)
        /// use the original file copy, other FR10/FR12 use the zipped write-and-execute path, and
        /// every other product type uses the direct update. Each path retries while unsent; with
        /// NumberOfTransferTries at 3, a device gets at most three attempts. On success, Version is
        /// set to the product's display name.
        /// </summary>
        public static bool SendFirmware(this FrescoApplication connection, string directoryOfFiles, DeviceViewModel device, BackgroundWorker worker)
        {
            Int16 sendCount = 0;
            bool isSent = false;
            // worker is required because the retry loops and the routines they call read
            // CancellationPending.
            if (worker == null)
            {
                throw new ArgumentNullException(nameof(worker));
            }
            if (device.ProductType == ProductType.FR10 || device.ProductType == ProductType.FR12)
            {
                // Version comparison is component by component, so 200.4 is below 200.30 (4 < 30)
                // and takes the original route.
                if (device.NumericVersion < new Version(FirstWorkingEthernetVybrid))
                {
                    do
                    {
                        device.UpdateStatus = UpdateStatus.Updating;

                        isSent = SendFirmwareUsingOriginalMethod(connection, directoryOfFiles, device, worker);
                        // Checked after each attempt so that a cancelled update returns false with
                        // Canceled, rather than being retried or marked Failed.
                        if (worker.CancellationPending)
                        {
                            device.UpdateStatus = UpdateStatus.Canceled;
                            return false;
                        }

                        sendCount++;
                    } while (sendCount < NumberOfTransferTries && !isSent);

                    if (isSent)
                    {
                        device.UpdateStatus = UpdateStatus.Updated;
                        device.Version = device.ProductViewModel.DisplayName;
                    }
                    else
                    {
                        device.Notes = "Error copying firmware to device";
                        device.UpdateStatus = UpdateStatus.Failed;
                    }
                    return isSent;
                }

                do
                {
                    device.UpdateStatus = UpdateStatus.Updating;

                    isSent = SendFirmwareUsingZENROTROCompressedMethod(connection, directoryOfFiles, device, worker);
                    if (worker.CancellationPending)
                    {
                        device.UpdateStatus = UpdateStatus.Canceled;
                        return false;
                    }

                    sendCount++;
                } while (sendCount < NumberOfTransferTries && !isSent);

                if (isSent)
                {
                    device.UpdateStatus = UpdateStatus.Updated;
                    device.Version = device.ProductViewModel.DisplayName;
                }
                else
                {
                    device.Notes = "Error sending firmware to device";
                    device.UpdateStatus = UpdateStatus.Failed;
                }

                return isSent;
            }

            // This path has no cancellation check, so it retries until it succeeds or the attempts
            // run out.
            do
            {
                device.UpdateStatus = UpdateStatus.Updating;
                isSent = SendFirmwareUsingZENROTRODirectWriteMethod(connection, directoryOfFiles, device, worker);
                sendCount++;
            } while (sendCount < NumberOfTransferTries && !isSent);


            if (!isSent)
            {
                device.Notes = "Error sending firmware to device";
                device.UpdateStatus = UpdateStatus.Failed;
            }
            else
            {
                device.UpdateStatus = UpdateStatus.Updated;
                device.Version = device.ProductViewModel.DisplayName;
            }

            return isSent;
        }

        /// <summary>
        /// Copies the top-level files of tempDirectory to the device root, then each subfolder
        /// except readme into a same-named folder on the device. On the first failed copy it marks
        /// the device Failed and returns false; on cancellation it also returns false. An empty
        /// tempDirectory leaves isSent false.
        /// </summary>
        private static bool SendFirmwareUsingOriginalMethod(FrescoApplication connection, string tempDirectory, DeviceViewModel device, BackgroundWorker worker)
        {
            var isSent = false;
            if (worker == null)
            {
                throw new ArgumentNullException(nameof(worker));
            }
            var files = Directory.GetFiles(tempDirectory) ?? new string[] { };
            foreach (var f1 in files)
            {
                isSent = MoveFilesToFresco(connection, device, tempDirectory, string.Empty, worker, "Updating main files");
                if (worker.CancellationPending)
                {
                    return false;
                }
                if (!isSent)
                {
                    device.Notes = "Error copying firmware to device";
                    device.UpdateStatus = UpdateStatus.Failed;
                    return isSent;
                }
                var directory = new DirectoryInfo(tempDirectory);
                var dirs = directory.GetDirectories();
                foreach (var d in dirs)
                {
                    if (d.Name != "readme")
                    {
                        // The leading and trailing separators make MoveFilesToFresco create
                        // "\name" on the device and read local files from tempDirectory\name\.
                        isSent = MoveFilesToFresco(connection, device, tempDirectory, "\\" + d.Name + "\\", worker, "Updating DMX and dalriRio library ...");
                        if (worker.CancellationPending)
                        {
                            return false;
                        }
                        if (!isSent)
                        {
                            device.Notes = "Error copying firmware to device";
                            device.UpdateStatus = UpdateStatus.Failed;
                            return isSent;
                        }
                    }
                }
            }
            return isSent;
        }


        /// <summary>
        /// Zips the first .s19 file found and sends it under the firmware file id. It then zips the
        /// firmware, images and lib subfolders (names matched in any case) and sends each under its
        /// own file id. Any failure or cancellation returns false at once. With no .s19 file the
        /// folders are still sent; with nothing to send, the result stays false.
        /// </summary>
        private static bool SendFirmwareUsingZENROTROCompressedMethod(FrescoApplication connection, string tempDirectory, DeviceViewModel device, BackgroundWorker worker)
        {
            string fileToSend;

            if (worker == null)
            {
                throw new ArgumentNullException(nameof(worker));
            }

            var isSent = false;
            var errorMessage = string.Empty;
            var files = Directory.GetFiles(tempDirectory) ?? new string[] { };

            foreach (var f1 in files)
            {
                // Only the first .s19 file is used: success breaks out of the loop and failure
                // returns.
                if (Path.GetExtension(f1).ToLower() == ".s19")
                {
                    fileToSend = ZipUtilities.ZipIt(f1);
                    isSent = WriteAndExecute(connection, device, ZenrotroFileId.FILE_ID_FIRMWARE, fileToSend, ref errorMessage, worker, (pve) => worker.ReportProgress(pve.Progress, $"Updating main file ({Path.GetFileName(fileToSend)})"));
                    // Deleted before the cancellation check, so the temporary zip is removed on
                    // every outcome.
                    File.Delete(fileToSend);

                    if (worker.CancellationPending)
                    {
                        return false;
                    }

                    if (isSent)
                    {
                        break;
                    }
                    return false;
                }
            }

            var directory = new DirectoryInfo(tempDirectory);
            // Ordering by name gives a fixed sequence: firmware, then images, then lib.
            var dirs = directory.EnumerateDirectories().OrderBy(d => d.Name);

            foreach (var d in dirs)
            {
                switch (d.Name.ToLower())
                {
                    case "firmware":
                        fileToSend = ZipUtilities.BuildZip(d, "firmware.zip", "firmware");
                        isSent = WriteAndExecute(connection, device, ZenrotroFileId.FILE_ID_ZENROTRO_DATA, fileToSend, ref errorMessage, worker, (pve) => worker.ReportProgress(pve.Progress, $"Updating ZENROTRO device firmware file ({Path.GetFileName(fileToSend)})"));
                        break;
                    case "images":
                        fileToSend = ZipUtilities.BuildZip(d, "images.zip", "images");
                        isSent = WriteAndExecute(connection, device, ZenrotroFileId.FILE_ID_IMAGES_DATA, fileToSend, ref errorMessage, worker, (pve) => worker.ReportProgress(pve.Progress, $"Updating image files ({Path.GetFileName(fileToSend)})"));
                        break;
                    case "lib":
                        fileToSend = ZipUtilities.BuildZip(d, "lib.zip", "lib");
                        isSent = WriteAndExecute(connection, device, ZenrotroFileId.FILE_ID_LIB_DATA, fileToSend, ref errorMessage, worker, (pve) => worker.ReportProgress(pve.Progress, $"Updating DMX and dalriRio library ({Path.GetFileName(fileToSend)})"));
                        break;
                    default:
                        // Other folders are skipped before the File.Delete below, since nothing
                        // was zipped for them.
                        continue;
                }
                File.Delete(fileToSend);

                if (worker.CancellationPending || !isSent)
                {
                    return false;
                }
            }
            return isSent;
        }

        /// <summary>
        /// Creates each folder of destination on the device, then writes every file of
        /// tempDirectory+destination to the matching device path, retrying each write. A written
        /// local file is deleted unless destination contains SCHEDULE in any case. Both arguments
        /// must be non-null; destination is either empty (the device root) or "\name\".
        /// </summary>
        private static bool MoveFilesToFresco(FrescoApplication connection, DeviceViewModel device, string tempDirectory, string destination, BackgroundWorker worker = null, string updateState = null)
        {
            bool isSent;

            if (tempDirectory == null || destination == null)
            {
                throw new ArgumentException("Temp directory and destination directory must not be null");
            }
            // Splitting "\lib\" gives "", "lib" and ""; empty parts are skipped, so only "\lib" is
            // created. Nested parts accumulate: "\a\b\" creates "\a", then "\a\b".
            var folders = destination.Split(Path.DirectorySeparatorChar);
            string dir = null;
            if (folders == null)
            {
                folders = new string[] { };
            }

            foreach (var f in folders)
            {
                if (string.IsNullOrEmpty(f))
                {
                    continue;
                }

                // dir starts as null, and concatenating null yields "\lib" for the first part.
                dir += Path.DirectorySeparatorChar + f;
                connection.DirectoryCreate(device.SerialNumber, dir);
            }

            var files = Directory.GetFiles(tempDirectory + destination) ?? new string[] { };
            foreach (var f1 in files)
            {
                var fileName = Path.GetFileName(f1);
                var dest = Path.Combine(destination, fileName);

                // Rebuilds the local path by stripping the device path's root. "\lib\x.s19" loses
                // "\" and maps to tempDirectory\lib\x.s19, while a root-level name has an empty
                // root and maps to tempDirectory\x.s19.
                var localFilePath = Path.Combine(tempDirectory, dest.Substring(Path.GetPathRoot(dest).Length));
                var count = 0;
                // The post-increment test repeats the write while count, before it is incremented,
                // is below NumberOfTransferTries. With 3, that allows up to four writes per file,
                // stopping early on success or cancellation.
                do
                {
                    isSent = connection.FileWrite(device.SerialNumber, dest, localFilePath, worker, (pve) => worker.ReportProgress(pve.Progress, updateState + " (" + fileName + ")"));
                } while (count++ < NumberOfTransferTries && !isSent && !worker.CancellationPending);

                if (worker?.CancellationPending == true) { return true; }
                if (!isSent) { return false; }
                if (!destination.ToUpper().Contains("SCHEDULE"))
                {
                    // This path relies on destination carrying its trailing separator, e.g.
                    // tempDirectory + "\lib\" + name.
                    File.Delete(tempDirectory + destination + fileName);
                }

            }
            return true;
        }

        /// <summary>
        /// Hands the first .s19 file to ZenrotroUpdate and deletes that local file whatever the
        /// outcome; if there is no .s19 file, the result is false.
        /// </summary>
        private static bool SendFirmwareUsingZENROTRODirectWriteMethod(FrescoApplication connection, string tempDirectory, DeviceViewModel device, BackgroundWorker worker)
        {
            bool isSent = false;

            var files = Directory.GetFiles(tempDirectory) ?? new string[] { };

            foreach (var f1 in files)
            {
                if (Path.GetExtension(f1).ToLower() == ".s19")
                {
                    // ZenrotroUpdate gets a factory that turns a status text into a progress handler
                    // reporting that text.
                    isSent = connection.ZenrotroUpdate(device.SerialNumber, f1, s => (pve) => worker.ReportProgress(pve.Progress, s));
                    File.Delete(f1);
                    if (isSent)
                    {
                        break;
                    }
                    return false;
                }
            }
            return isSent;
        }
    }

    #endregion
}
