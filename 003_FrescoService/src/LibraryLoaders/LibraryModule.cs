namespace FrescoService.LibraryLoaders
{
    using System;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Static Interface for all installation methods.
    /// </summary>
    public static class LibraryModule
    {
        #region Public Properties
        /// <summary>
        /// Gets the filename of the std dalririo xml file
        /// </summary>
        public static string StudioDalriRioXml { get; } = "nLib.xml";

        /// <summary>
        /// Gets the filename of the fresco dalririo bin output
        /// </summary>
        public static string FrescoDalriRioBin { get; } = "nLib.bin";

        /// <summary>
        /// Gets the filename of the std dmx text file
        /// </summary>
        public static string StudioDmxText { get; } = "DMXLib.txt";

        /// <summary>
        /// Gets the filename of the fresco dmx text file
        /// </summary>
        public static string FrescoDmxText { get; } = "DMXLib.txt";

        /// <summary>
        /// Gets the filename of the std dmx binary file
        /// </summary>
        public static string StudioDmxBin { get; } = "DMXLib.bin";

        /// <summary>
        /// Gets the std folder
        /// </summary>
        public static string StudioLibraryFolder { get; } = "Resources";

        /// <summary>
        /// Gets the fresco library folder
        /// </summary>
        public static string FrescoLibraryFolder { get; } = "LIB";
        #endregion

        /// <summary>
        /// Gets the fileinfo for an nlightlibrary xml based off the
        /// std filename and library folder.
        /// </summary>
        /// <param name="baseDirectory"></param>
        /// <returns></returns>
        public static FileInfo GetDalriRioFileInfo(string baseDirectory)
        {
            return new FileInfo(Path.Combine(baseDirectory, StudioLibraryFolder, StudioDalriRioXml));
        }

        /// <summary>
        /// Gets the fileinfo for a dmx library based off the
        /// std filename and library folder.
        /// </summary>
        /// <param name="baseDirectory"></param>
        /// <returns></returns>
        public static FileInfo GetDmxFileInfo(string baseDirectory)
        {
            if (!File.Exists(Path.Combine(baseDirectory, StudioLibraryFolder, StudioDmxText)))
            { // this could potentially have no text file, so the default file would be StudioDmxBin
                return new FileInfo(Path.Combine(baseDirectory, StudioLibraryFolder, StudioDmxBin));
            }
            else
            {
                return new FileInfo(Path.Combine(baseDirectory, StudioLibraryFolder, StudioDmxText));
            }
        }
        /// <summary>
        /// Gets the version from within an nlightlibrary xml file
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static Version GetDalriRioLibraryVersionFromXml(FileInfo info)
        {
            // chuck nLib.xml into an object
            XmlDocument doc = new XmlDocument();
            doc.Load(info.FullName);

            // Version and VersionMinor are optional; a missing attribute leaves that part as 0.
            XmlNode dalriRioLibrary = doc.SelectSingleNode("/dalriRioLibrary"); // we know it's there because the verification will fail prior to this call if not
            int major = 0;
            int minor = 0;

            if (dalriRioLibrary.Attributes["Version"] != null)
                major = Convert.ToByte(dalriRioLibrary.Attributes["Version"].Value);
            if (dalriRioLibrary.Attributes["VersionMinor"] != null)
                minor = Convert.ToByte(dalriRioLibrary.Attributes["VersionMinor"].Value);

            return new Version(major, minor);
        }

        /// <summary>
        /// Gets the version from within an nlightlibrary bin file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Version GetDalriRioLibraryVersionFromBinary(string fileName)
        {
            // The file's first two bytes are the major and minor version. A missing file or one
            // shorter than two bytes yields 0.0.
            if (File.Exists(fileName))
            {
                // FileMode.Open with default sharing takes read/write access, so it fails if
                // another process holds the file open without write sharing.
                using (FileStream fs = new FileStream(fileName, FileMode.Open))
                {
                    // chuck nLib.bin into an object
                    int major = fs.ReadByte();
                    int minor = fs.ReadByte();

                    // check for failure
                    if (major > -1 && minor > -1)
                        return new Version(major, minor);
                }
            }

            return new Version(0, 0); // default
        }

        /// <summary>
        /// Gets the version from a dmx text library file
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static Version GetDMXTextLibraryVersion(FileInfo info)
        {
            // Expects a first line like "$1.2". A missing file, an empty first line, no leading
            // '$' or an unparsable version all give 0.0.
            if (info.Exists)
            {
                using (StreamReader sr = new StreamReader(info.FullName))
                {
                    string firstLine = sr.ReadLine();
                    // Trim removes '$' from both ends, so "$1.2$" also parses.
                    if (!string.IsNullOrEmpty(firstLine) && firstLine[0] == '$' && Version.TryParse(firstLine.Trim('$'), out Version libraryVersion))
                        return libraryVersion;
                }
            }

            return new Version(0, 0);
        }

        /// <summary>
        /// Removes the first line version header from the DMXLib txt file.
        /// This is a temporary workaround whilst firmware team checks for the 
        /// version header and then strips if required.
        /// </summary>
        /// <param name="path"></param>
        public static void StripDMXTextLibraryVersion(string path)
        {
            // The rewritten copy goes to a uniquely named sibling file so the original is never
            // half-written. The temporary file is left in place after copying over the original.
            string temporaryFileName = $"{path}.{Guid.NewGuid()}";
            bool written = false;

            using (StreamReader sr = new StreamReader(path))
            {
                string firstLine = sr.ReadLine();
                // Only a first line starting with '$' is dropped; otherwise the file is not
                // touched.
                if (!string.IsNullOrEmpty(firstLine) && firstLine[0] == '$')
                {
                    using (StreamWriter sw = new StreamWriter(temporaryFileName))
                    {
                        // write a new file
                        while (!sr.EndOfStream)
                        {
                            sw.WriteLine(sr.ReadLine());
                        }
                    }
                    written = true;
                }
            }

            if (written)
            {
                // The copy runs after the reader is closed, since the open reader would otherwise
                // block overwriting the file.
                File.Copy(temporaryFileName, path, true);
            }
        }
    }
}
