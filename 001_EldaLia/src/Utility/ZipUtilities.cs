using System;
using System.IO;
using Ionic.Zip;

namespace EldaLia.Utility
{
    /// <summary>
    /// Zip helpers for firmware packages: temporary zips to send, and packages unpacked into a temporary folder.
    /// </summary>
    public static class ZipUtilities
    {
        /// <summary>
        /// Zips one file at the root of &lt;temp&gt;\&lt;name&gt;.zip and returns that path.
        /// </summary>
        public static string ZipIt(string file)
        {
            var zipPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(file) + ".zip");
            using (var zip = new ZipFile())
            {
                zip.AddFile(file, string.Empty);
                zip.Save(zipPath);
            }
            return zipPath;
        }

        /// <summary>
        /// Zips the folder's contents under rootFolderInZip into &lt;temp&gt;\zipName and returns that path.
        /// </summary>
        public static string BuildZip(DirectoryInfo dir, string zipName, string rootFolderInZip)
        {
            var zipPath = Path.Combine(Path.GetTempPath(), zipName);
            using (var zip = new ZipFile())
            {
                zip.AddDirectory(dir.FullName, rootFolderInZip);
                zip.Save(zipPath);
            }
            return zipPath;
        }

        /// <summary>
        /// Extracts the zip into a new temporary folder, deleted when the result is disposed.
        /// </summary>
        public static TempDirectory UnzipFile(string zipPath)
        {
            var directory = new TempDirectory();
            try
            {
                using (var zip = ZipFile.Read(zipPath))
                {
                    zip.ExtractAll(directory.Directory, ExtractExistingFileAction.OverwriteSilently);
                }
                return directory;
            }
            catch
            {
                directory.Dispose();
                throw;
            }
        }
    }

    public sealed class TempDirectory : IDisposable
    {
        public TempDirectory()
        {
            Directory = Path.Combine(Path.GetTempPath(), "EldaLia." + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(Directory);
        }

        public string Directory { get; }

        public void Dispose()
        {
            if (System.IO.Directory.Exists(Directory))
            {
                System.IO.Directory.Delete(Directory, true);
            }
        }
    }
}
