/*
 * Finds mounted drives whose volume label contains "Fresco" or "FRESCO" and works on their
 * contents. Find lists their root paths. IsFrescoVolume checks a path against that same set, and
 * Erase uses it as a guard before deleting the BIN and SECR trees from such a volume. Copy and
 * CopyAll mirror one directory tree into another.
 */
namespace FrescoService.Legacy
{
    using System;
    using System.IO;
    using System.Collections.Generic;

    public class FSFileSystem
    {
        static public String[] Find()
        {
            List<string> drives = new List<string>();

            foreach(DriveInfo drive in DriveInfo.GetDrives())
            {
                // Drives that are not ready are skipped; reading a label from such a drive throws.
                if (drive.IsReady)
                {
                    // Contains is case-sensitive, so labels with "Fresco" or "FRESCO" match but
                    // "fresco" does not.
                    if (drive.VolumeLabel.Contains("Fresco") ||
                        drive.VolumeLabel.Contains("FRESCO"))
                    {
                        drives.Add(drive.RootDirectory.FullName);
                    }
                }
            }

            return drives.ToArray();
        }

        static public bool IsFrescoVolume(string filesystem)
        {
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady)
                {
                    if (drive.VolumeLabel.Contains("Fresco") ||
                        drive.VolumeLabel.Contains("FRESCO"))
                    {
                        // Exact string comparison with the root path, so "E:\" can match but "E:"
                        // or "e:\" cannot.
                        if (filesystem == drive.RootDirectory.FullName) return true;
                    }
                }
            }
            return false;
        }

        static public bool Erase(string filesystem)
        {
            if (IsFrescoVolume(filesystem) == false) return false;

            string dir = Path.Combine(filesystem, "BIN");
            if (System.IO.Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }

            dir = Path.Combine(filesystem, "SECR");
            if (System.IO.Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }

            // Also true when neither directory existed.
            return true;
        }

        static public bool Copy(string sourceDirectory, string targetDirectory)
        {
            var diSource = new DirectoryInfo(sourceDirectory);
            var diTarget = new DirectoryInfo(targetDirectory);

            CopyAll(diSource, diTarget);

            return true;
        }

        public static void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            // Files already in the target are overwritten by same-named source files, and files
            // found only in the target are kept.
            if (Directory.Exists(target.FullName) == false)
            {
                Directory.CreateDirectory(target.FullName);
            }

            // Copy each file into the new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                // Each subdirectory is copied recursively, so nested levels of any depth are
                // handled.
                DirectoryInfo nextTargetSubDir =
                    target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAll(diSourceSubDir, nextTargetSubDir);
            }
        }

    }
}
