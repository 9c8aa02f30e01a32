/*
 * Reads and writes project archives: a zip file whose comment holds the project Guid and whose
 * HardwareData.xml entry holds the serialized hardware data, AES-encrypted when the project is
 * encrypted. Init must run before the two prompt methods, because it creates the shared save and
 * open dialogs they reuse. Saving takes a stream that the caller has already filled. Loading calls
 * ZipArchiveDetails first, to get the Guid and to learn whether the archive holds more than one
 * entry. ExtractHardwareDataToStream then hands the entry's stream to a callback supplied by the
 * caller. GetTempDirectory and ExtractZipArchiveToDirectory let a caller unpack the whole archive
 * to disk.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Ionic.Zip;
using LanguageExt;
using PC_Config_Software.ViewModel;
using PC_Config_Software.Project.ViewModel;
using PC_Config_Software.Utility;
using PC_Config_Software.Properties;
using static LanguageExt.Prelude;
using System.Security;
using Core.Security;
using System.Linq;
using MoreLinq;

namespace PC_Config_Software.App
{
    public static class FileManager
    {
        /// <summary>
        /// The extension without its dot; the filters and the suffix check below spell ".fcs" out
        /// themselves, so changing this constant does not reach them.
        /// </summary>
        public const string ArchiveExtension = "fcs";

        /// <summary>
        /// Both dialogs stay null until Init runs; the prompt methods reset their directory, filter
        /// and title on each call.
        /// </summary>
        static SaveFileDialog programArchiveSaver;
        static OpenFileDialog programArchiveOpener;

        public static void Init()
        {
            programArchiveSaver = new SaveFileDialog();
            programArchiveOpener = new OpenFileDialog();

            // A stored project directory takes priority; otherwise the default from Core is used.
            if (!string.IsNullOrEmpty(Settings.Default.DefaultProjectDirectory))
            {
                programArchiveSaver.InitialDirectory = Settings.Default.DefaultProjectDirectory;
                programArchiveOpener.InitialDirectory = Settings.Default.DefaultProjectDirectory;
            }
            else
            {
                programArchiveSaver.InitialDirectory = Core.Common.DefaultProjectDirectory;
                programArchiveOpener.InitialDirectory = Core.Common.DefaultProjectDirectory;
            }
            programArchiveSaver.Filter = "Projects Archive (.fcs)|*.fcs|All files (*.*)|*.*";
            programArchiveOpener.Filter = "Projects Archive (.fcs)|*.fcs|All files (*.*)|*.*";
        }

        /// <summary>
        /// Returns the chosen path, or null when the user cancels or when anything throws; the
        /// error is reported through ErrorHandler instead of being rethrown. Example: typing
        /// "plant" returns "plant.fcs", while "Plant.FCS" is kept as typed because the suffix check
        /// ignores case.
        /// </summary>
        public static string GetAskSaveArchive(string fileName)
        {
            try
            {
                programArchiveSaver.InitialDirectory = Settings.Default.DefaultProjectDirectory;
                programArchiveSaver.FileName = fileName;
                programArchiveSaver.Filter = "Projects Archive (.fcs)|*.fcs|All files (*.*)|*.*";
                programArchiveSaver.Title = "Select a file to save the project to.";

                if (programArchiveSaver.ShowDialog() == DialogResult.OK)
                {
                    var saveFileName = programArchiveSaver.FileName;

                    if (!saveFileName.EndsWith(".fcs", StringComparison.InvariantCultureIgnoreCase))
                    {
                        saveFileName += ".fcs";
                    }

                    return saveFileName;
                }

                return null;
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorMessage("Error getting archive name.", ErrorTypes.FileError,
                    System.Reflection.MethodBase.GetCurrentMethod().Name, exc, System.Diagnostics.TraceEventType.Error);
            }
            return null;
        }

        /// <summary>
        /// Works like the save prompt but catches no exceptions and adds no extension; returns null
        /// on cancel.
        /// </summary>
        public static string GetAskOpenArchive()
        {
            programArchiveOpener.InitialDirectory = Settings.Default.DefaultProjectDirectory;
            programArchiveOpener.Filter = "Projects Archive (.fcs)|*.fcs|All files (*.*)|*.*";
            programArchiveOpener.Title = "Select a project file to open.";

            if (programArchiveOpener.ShowDialog() == DialogResult.OK)
            {
                return programArchiveOpener.FileName;
            }

            return null;
        }

        /// <summary>
        /// The folder name ends in the current tick count, so calls made in different ticks get
        /// separate folders; calls within the same tick reuse one folder, because CreateDirectory
        /// does not fail when the folder exists.
        /// </summary>
        public static string GetTempDirectory()
        {
            string strPath = Path.GetTempPath() + "jalrotra_temp_" + Convert.ToString(Environment.TickCount);
            System.IO.Directory.CreateDirectory(strPath);

            return strPath;
        }

        /// <summary>
        /// Writes a single entry, HardwareData.xml, taken from data. DoSaveAction rewinds its
        /// MemoryStream before calling, so the whole stream is stored. The Guid stored in the
        /// comment is what ZipArchiveDetails reads back. The passphrase thunk is invoked only for
        /// encrypted projects, so an unencrypted project needs no cached passphrase.
        /// </summary>
        public static void SaveDataToArchive(string archiveFileName, Stream data, ProjectViewModel project, Func<EncryptedString> passphraseThunk)
        {
            using (ZipFile zip = new ZipFile())
            {
                zip.Comment = project.Id.ToString();
                if (project.IsEncrypted)
                {
                    zip.Encryption = EncryptionAlgorithm.WinZipAes128;
                    // The SecureString built from the passphrase is disposed as soon as the zip's
                    // password has been set from it.
                    using (var secureString = SecurityModule.ToSecureString(passphraseThunk()))
                    {
                        zip.Password = SecurityModule.ToUnsecurePlaintextString(secureString);
                    }
                }
                zip.AddEntry("HardwareData.xml", data);
                zip.Save(archiveFileName);
            }
        }

        /// <summary>
        /// Applies the password when one is given, then passes the entry's reader to streamToResult
        /// and returns its result. The reader is closed once the callback returns, so the callback
        /// must finish reading before then. A wrong or missing password surfaces as a library
        /// exception during the read; OpenProjectArchive's retry policy catches it and prompts.
        /// Throws InvalidDataException when the entry is absent.
        /// </summary>
        public static TResult ExtractHardwareDataToStream<TResult>(string archiveFileName, Func<Stream, TResult> streamToResult, Option<SecureString> password)
        {
            using (ZipFile zip = ZipFile.Read(archiveFileName))
            {
                password.IfSome(s => zip.Password = SecurityModule.ToUnsecurePlaintextString(s));
                // Entry names are matched exactly and case-sensitively, and the first match is
                // used.
                foreach (ZipEntry zipEntry in zip)
                {
                    if (zipEntry.FileName == "HardwareData.xml")
                    {
                        using (var stream = zipEntry.OpenReader())
                        {
                            return streamToResult(stream);
                        }
                    }
                }
            }
            throw new InvalidDataException($"Archive {archiveFileName} does not contain expected file {"HardwareData.xml"}");
        }

        /// <summary>
        /// Unpacks every entry and overwrites existing files. Any failure is rethrown as
        /// InvalidOperationException, with the archive path in the message and the original
        /// exception inside.
        /// </summary>
        public static void ExtractZipArchiveToDirectory(string archive, string unpackDir)
        {
            try
            {
                using (ZipFile zip = ZipFile.Read(archive))
                {
                    zip.ExtractAll(unpackDir, ExtractExistingFileAction.OverwriteSilently);
                }
            }
            catch (Exception exc)
            {
                throw new InvalidOperationException("Error unzipping archive " + archive, exc);
            }
        }

        /// <summary>
        /// Throws FileFormatException when HardwareData.xml is missing. Otherwise returns the Guid
        /// parsed from the zip comment (None if it does not parse) and whether the archive has two
        /// or more entries. Example: an archive holding only HardwareData.xml gives false.
        /// </summary>
        public static (Option<Guid>, bool) ZipArchiveDetails(string archiveFileName)
        {
            using (ZipFile zip = ZipFile.Read(archiveFileName))
            {
                if (!zip.Entries.Any(s => s.FileName == "HardwareData.xml"))
                {
                    throw new FileFormatException(string.Format(
                        @"Project {0} does not contain expected file: {1}", archiveFileName, "HardwareData.xml"));
                }
                return (parseGuid(zip.Comment), zip.Entries.AtLeast(2));
            }
        }
    }
}
