/*
 * Unpacks a zip firmware package into a scratch directory and records what it finds: the extracted
 * file paths, the text of two readme files and the path of the firmware image. Create resets all
 * of that state, and every constructor calls it before Open, which fills the state and sets
 * IsValid. Product is then taken from the firmware image's file name. IsValid ends false when
 * extraction throws or no matching firmware image is found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;

namespace FrescoService.Data
{
    public class ZenrotroFirmwareFile
    {
        // File name of version
        private const string VERSION_FILENAME = @"readme\summary.txt";

        // file name of summary file
        private const String SUMMARY_FILENAME = @"readme\changes.txt";

        // List of carbon files in archive.
        private readonly List<string> _filelist = new List<string>();

        // constructor.
        public ZenrotroFirmwareFile()
        {
            Create();
        }

        public ZenrotroFirmwareFile(string filename)
        {
            Create();
            Open(filename);
        }

        /// <summary>
        /// Writes the given bytes to filename first, creating its parent folder when the path names
        /// one. It then opens that file, extracting into extract.
        /// </summary>
        public ZenrotroFirmwareFile(string filename, byte[] data, string extract)
        {
        var directory = Path.GetDirectoryName(filename); if (!String.IsNullOrEmpty(directory)) {
            Directory.CreateDirectory(directory);} 
            File.WriteAllBytes(filename, data);
            Create();
            Open(filename, extract);
        }

        public string Version { get; private set; } = String.Empty;

        public string Summary { get; private set; } = String.Empty;

        public String FirmwareFilename { get; private set; } = String.Empty;

        public String Filename { get; private set; } = String.Empty;

        /// <summary>
        ///     Create an instance of the zenrotroFirmwareFile class.
        /// </summary>
        public void Create()
        {
            IsValid = false;
            _filelist.Clear();
            Summary = String.Empty;
            Version = String.Empty;
            FirmwareFilename = String.Empty;
            Filename = String.Empty;
        }

        /// <summary>
        ///     Open firmware binary package.
        /// </summary>
        /// <param name="filename">Name of *.bin file to open.</param>
        /// <returns>true if file is opened , false if not.</returns>
        public bool Open(string filename, string extract = "")
        {
            // IsValid starts true and is cleared by each failure path below, so the return value
            // is whatever the last step left.
            IsValid = true;
            Filename = filename;

            // Extract target directory.
            var directory = (extract == String.Empty) ? Path.Combine(Path.GetTempPath(), "unzipUPD") : extract;

            try
            {
                if (Directory.Exists(directory))
                {
                    Directory.Delete(directory, true);
                }

                Directory.CreateDirectory(directory);

                using (ZipFile zipFile = ZipFile.Read(filename))
                {
                    foreach (ZipEntry thefile in zipFile)
                    {
                        var subFilename = Path.Combine(directory, thefile.FileName);
                        // An entry whose combined path resolves outside the target directory, for
                        // example a name with ..\ segments, is neither extracted nor listed.
                        if (!IsInsideDirectory(directory, subFilename))
                        {
                            continue;
                        }
                        thefile.Extract(directory, ExtractExistingFileAction.OverwriteSilently);
                        // Open does not clear the list, so entries from an earlier Open on the
                        // same instance stay unless Create ran in between.
                        _filelist.Add(subFilename);
                    }
                }

                // Get the Version Number of Updater Package.
                var readmeFile = Path.Combine(directory, VERSION_FILENAME);
                if (File.Exists(readmeFile))
                {
                    using (var sr = new StreamReader(readmeFile))
                    {
                        Version = sr.ReadToEnd();
                    }
                }

                // Get Summary Information.
                readmeFile = Path.Combine(directory, SUMMARY_FILENAME);

                if (File.Exists(readmeFile))
                {
                    using (var sr = new StreamReader(readmeFile))
                    {
                        Summary = sr.ReadToEnd();
                    }
                }

                // Read Board.
                foreach (var path in Directory.GetFiles(directory, "FR??*"))
                {
                    // The extension test is case-sensitive, so a file ending in .S19 is not taken
                    // as the firmware image.
                    if ((Path.GetExtension(path) == ".s19") || (Path.GetExtension(path) == ".sre"))
                    {
                        FirmwareFilename = path;
                    }
                }

                if (FirmwareFilename == String.Empty)
                {
                    IsValid = false;
                }
            }
            catch (Exception)
            {
                // Any exception, such as an unreadable zip, only clears IsValid. Files already
                // extracted and listed stay as they are.
                IsValid = false;
            }

            return IsValid;
        }

        private static bool IsInsideDirectory(string baseDirectory, string path)
        {
            var basePath = Path.GetFullPath(baseDirectory);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsValid { get; private set; }

        public String Product
        {
            get 
            {
                if (FirmwareFilename == String.Empty)
                {
                    return "";
                }
                // Takes the first four characters of the firmware file name. For example,
                // FR12x.s19 gives FR12.
                return Path.GetFileName(FirmwareFilename).Substring(0, 4); 
            }
        }

        public String ProductDescription => "";

        public String[] Files => _filelist.ToArray();
    }
}
