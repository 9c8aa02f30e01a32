/*
 * Holds the open project behind the main form: the system data model, the archive path, the dirty
 * flag and the passphrase cache. It drives the new, open, save and save-as actions through
 * FileManager. Changes from SystemData are re-raised as this object's PropertyChanged and mark the
 * document dirty, except between BeginUpdating and EndUpdating, where forwarding is held back.
 * Opening runs in this order: clear the data, read the archive details, load HardwareData.xml
 * under a retry policy that asks for passphrases, optionally read an old layout, validate, then
 * check version compatibility, which may save the project under a new name. Saving serializes
 * SystemData to memory and writes it to the archive, encrypted when the project requires it.
 */
using Core.Security;
using FrescoService.Network;
using GalaSoft.MvvmLight.Messaging;
using Ionic.Zip;
using LanguageExt;
using NLog;
using Polly;
using PC_Config_Software.CustomControls;
using PC_Config_Software.Frescos;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Inputs;
using PC_Config_Software.Project.ViewModel;
using PC_Config_Software.Properties;
using PC_Config_Software.Utility;
using PC_Config_Software.Validation;
using PC_Config_Software.ViewModel;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using static LanguageExt.Prelude;
using System.Reflection;
using System.Security;
using System.Windows;

namespace PC_Config_Software.App
{
    public class MainDocumentClass : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// These are signal names sent through PropertyChanged in place of real property names;
        /// listeners compare against the strings.
        /// </summary>
        public const string EventAllDataUpdated = "EVENT_ALL_DATA_UPDATED";
        public const string EventComponentAdded = "EVENT_COMPONENT_ADDED";
        public const string EventHardwareMasterChanged = "EVENT_HARDWARE_MASTER_CHANGED";

        /// <summary>
        /// Set between BeginUpdating and EndUpdating; while it is set, SystemData changes are not
        /// forwarded and most PropertyChanged raises are suppressed.
        /// </summary>
        private bool updatingFlag;

        private string archiveFile;
        private bool dirtyData;
        private Fresco.ColorPicker.Tool.ColorPicker colorPicker;
        bool disposed;
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        // This isn't the cleanest approach, but it does save writing getters and setters for each of 8 password
        // and hash properties. As long as this is never used in hot loops, there shouldn't be performance issues.
        // This does introduce the problem that setting passphrases at any time will attempt to write them to disk.
        // On loading, the passphrases are replaced with what's on disk without calling the setter. So don't set
        // passphrases unless you mean to store them in the passphrase cache.
        private Lazy<PassphraseCache> _passphraseCache = new Lazy<PassphraseCache>(() => SecurityModule.LoadCache(Constants.CacheFilePath));
        /// <summary>
        /// The first read loads the cache from the cache file. Assigning a different instance saves
        /// it to that file, logs IO failures instead of throwing, and rebuilds the Lazy, so the
        /// next read comes from LoadCache rather than from the assigned object.
        /// </summary>
        public PassphraseCache Passphrases
        {
            get { return _passphraseCache.Value; }
            set
            {
                // Reading .Value here loads the cache from disk if no read has loaded it yet.
                if (value != _passphraseCache.Value)
                {
                    try
                    {
                        SecurityModule.SaveCache(Constants.CacheFilePath, value);
                    } catch (IOException e)
                    {
                        Log.Warn(e, $"Unable to save passphrases to file {Constants.CacheFilePath}");
                    }
                    _passphraseCache = new Lazy<PassphraseCache>(() => SecurityModule.LoadCache(Constants.CacheFilePath));
                }
            }
        }
        
        /// <summary>
        /// Builds SystemData from the form's node lists and subscribes to its changes. When
        /// Installed is false, it points the project and update directories at the Core defaults,
        /// creates them if they are missing, and sets Installed. Finally it copies the configured
        /// port into the protocol layer.
        /// </summary>
        public MainDocumentClass(MainForm mainForm)
        {
            MainForm = mainForm;
            SystemData = new SystemDataModel(MainForm.NodeList, MainForm.AreaNodeList);

            // Removing the handler first ensures it is never attached twice.
            SystemData.PropertyChanged -= MainDocumentChanged;
            SystemData.PropertyChanged += MainDocumentChanged;

            MRUFileList = new MRUFileViewModel();

            if (!Settings.Default.Installed)
            {
                Settings.Default.DefaultProjectDirectory = Core.Common.DefaultProjectDirectory;
                Settings.Default.DefaultUpdateDirectory = Core.Common.DefaultUpdateDirectory;

                if (!System.IO.Directory.Exists(Settings.Default.DefaultProjectDirectory))
                {
                    System.IO.Directory.CreateDirectory(Settings.Default.DefaultProjectDirectory);
                }

                if (!System.IO.Directory.Exists(Settings.Default.DefaultUpdateDirectory))
                {
                    System.IO.Directory.CreateDirectory(Settings.Default.DefaultUpdateDirectory);
                }

                Settings.Default.Installed = true;
            }

            FsProtocol.FS_PORT = Settings.Default.FrescoPort;
        }

        #region Properties
        public SystemDataModel SystemData { get; set; }

        /// <summary>
        /// Null when there is no SystemData, no node list or no ZENROTROController node. Only the first
        /// controller counts.
        /// </summary>
        public FrescoModel Master => (FrescoModel)(SystemData?.HardwareNodes?.FirstOrDefault(x => x.NodeType == Constants.HardwareNodeType.ZENROTROController)?.DataObject);

        public MainForm MainAppForm => MainForm;
        public MRUFileViewModel MRUFileList { get; set; }

        /// <summary>
        /// Both values are minutes after midnight, as the hh:mm formatting in Sunrise and Sunset
        /// assumes; for example, 390 prints as 06:30. Unlike those two properties, these pass
        /// Master on even when it is null.
        /// </summary>
        public ushort SunriseMinutes => SunRiseAndSet.CalculateSunRiseSet(Master).Sunrise;

        public ushort SunsetMinutes => SunRiseAndSet.CalculateSunRiseSet(Master).Sunset;

        /// <summary>Today's sunrise and sunset as hh:mm for the scheduler; null without a controller, whose location they need.</summary>
        public string Sunrise => Master == null ? null : TimeSpan.FromMinutes(SunriseMinutes).ToString(@"hh\:mm");

        public string Sunset => Master == null ? null : TimeSpan.FromMinutes(SunsetMinutes).ToString(@"hh\:mm");

        /// <summary>The project's inputs, as the scheduler reads them.</summary>
        public InputCollection Inputs => SystemData.Inputs;

        public string StagingFolder { get; set; }

        public MainForm MainForm { get; }

        /// <summary>
        /// Each assignment is passed to MRUFileList.Add and raises ArchiveFile. Through
        /// OnPropertyChanged, that raise also sets Dirty unless the caller resets it afterwards.
        /// </summary>
        public string ArchiveFile
        {
            get => archiveFile;
            set
            {
                archiveFile = value;
                MRUFileList.Add(value);
                OnPropertyChanged("ArchiveFile");
            }
        }
        /// <summary>
        /// Only a real change updates the form's indicator. The setter raises no PropertyChanged,
        /// and OnPropertyChanged skips the name "Dirty", so the two cannot call each other in a
        /// loop.
        /// </summary>
        public bool Dirty
        {
            get => dirtyData;
            set
            {
                if (dirtyData != value)
                {
                    MainForm.SetDirty(value);
                    dirtyData = value;
                }
            }
        }

        public bool MergeImport { get; set; }

        public HardwareNode SelectedHardwareNode { get => MainForm.SelectedHardwareNode; set => MainForm.SelectedHardwareNode = value; }

        /// <summary>
        /// Created on first use and released in Dispose(bool).
        /// </summary>
        public Fresco.ColorPicker.Tool.ColorPicker ColorSelector => colorPicker ?? (colorPicker = new Fresco.ColorPicker.Tool.ColorPicker());

        #endregion

        public void SelectEditor(HardwareNode node) => MainForm.SelectEditor(node);

        public string GetDocumentName() => Path.GetFileName(ArchiveFile);

        /// <summary>
        /// When the user confirms a file, sets ArchiveFile, saves, and returns true. DoSaveAction
        /// reports its own errors, so true means a file was chosen, not that it was written.
        /// Returns false on cancel or when the prompt throws.
        /// </summary>
        public bool DoSaveOrExportAsAction(string fileName, bool makeNewProject=false, bool? newProjectIsEncrypted=null)
        {
            try
            {
                var saveArchive = FileManager.GetAskSaveArchive(fileName);
                if (saveArchive is string savefile)
                {
                    ArchiveFile = savefile;
                    DoSaveAction(makeNewProject, newProjectIsEncrypted);
                    return true;
                }
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorMessage(
                    "Error saving project file.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, exc,
                    TraceEventType.Error
                );
            }
            return false;
        }

        /// <summary>
        /// With no archive path it defers to the save-as prompt, which calls back here once a file
        /// is chosen. Pending schedule edits are flushed first so they are included in the
        /// serialized data.
        /// </summary>
        public void DoSaveAction(bool makeNewProject=false, bool? newProjectIsEncrypted=null)
        {
            if (ArchiveFile == null)
            {
                DoSaveOrExportAsAction(null, makeNewProject, newProjectIsEncrypted);
                return;
            }

            MainForm.SaveSchedules?.Invoke();
            try
            {
                // Copies the project metadata under a new Guid, so the saved file gets its own
                // identity. An encrypted copy registers the original's cached passphrase under the
                // new Guid, so that entry must exist. An unencrypted copy clears the user accounts
                // of every controller model anywhere in the hardware tree.
                if (makeNewProject)
                {
                    var p = SystemData.Project;
                    var projectViewModel = new ProjectViewModel(Guid.NewGuid(), p.Designer, p.SystemName, p.Name, p.ContactName, p.Notes, p.ProjectStudioVersion, newProjectIsEncrypted ?? p.IsEncrypted, p.UndefinedData);

                    if (projectViewModel.IsEncrypted)
                    {
                        Passphrases = SecurityModule.AddOrUpdateProject(Passphrases, projectViewModel.Id, Passphrases.ProjectGuidToPassphrase[SystemData.Project.Id]);
                    } else
                    {
                        HardwareModule.Descendants(SystemData.HardwareNodes.Collection).Select(s => s.DataObject).OfType<FrescoModel>().Iter(fm => fm.UserAccounts.Collection.Clear());
                    }

                    // Assigned after the passphrase copy, because that lookup still needs the old
                    // project's Id.
                    SystemData.Project = projectViewModel;
                }

                using (MemoryStream strm = new MemoryStream())
                {
                    SystemData.SaveToStream(strm);
                    // The stream is rewound so the archive entry is read from its start.
                    strm.Position = 0;

                    // The thunk runs inside SaveDataToArchive, after Project may have been
                    // replaced, so it looks up the passphrase by the current Id.
                    FileManager.SaveDataToArchive(ArchiveFile, strm, SystemData.Project, () => Passphrases.ProjectGuidToPassphrase[SystemData.Project.Id].Item1);
                }

                // Reached only when the write succeeded; on failure Dirty stays set.
                Dirty = false;
                MainForm.EnableMenus();
                MRUFileList.Add(ArchiveFile);
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorMessage(
                    "Error saving project file.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, exc,
                    TraceEventType.Error
                );
            }
        }

        /// <summary>
        /// Only a dirty project prompts. OK saves, Cancel returns false so the caller stops, and
        /// any other result discards the changes and returns true.
        /// </summary>
        public bool SaveDirtyData()
        {
            if (Dirty)
            {
                using (var exitSaveForm = new SaveOnExit())
                {
                    var dlResult = exitSaveForm.ShowDialog();

                    if (dlResult == System.Windows.Forms.DialogResult.OK)
                    {

                        DoSaveAction();
                    }
                    else if (dlResult == System.Windows.Forms.DialogResult.Cancel)
                    {

                        return false;
                    }
                }
            }
            return true;
        }

        public void EnableMenu()
        {
            MainForm.EnableMenus();
        }

        /// <summary>
        /// A null fileToOpen means the user is asked for a file. Returns false when the dirty-data
        /// prompt is cancelled, when no file is chosen, or when loading fails.
        /// </summary>
        public bool DoOpenAction(string fileToOpen)
        {
            var archive = fileToOpen;

            if (!SaveDirtyData())
            {
                return false;
            }

            try
            {
                if (archive == null)
                {
                    archive = FileManager.GetAskOpenArchive();
                    if (string.IsNullOrEmpty(archive))
                    {
                        return false;
                    }
                }

                if (OpenProjectArchive(archive))
                {
                    MainAppForm.SetGUIForNewProject();
                    return true;
                }
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorMessage(
                    "Error opening project file.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, exc,
                    TraceEventType.Error
                );
            }
            return false;
        }

        public bool DoImportAction()
        {
            try
            {
                MainForm.ProcessTabChange(MainForm.SelectedPage.ImportPanelTab);
                return true;
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorMessage("Error retrieving data from Fresco device.", ErrorTypes.FileError,
                    MethodBase.GetCurrentMethod().Name, exc, TraceEventType.Error);
            }
            return false;
        }

        public void NewDataImported()
        {
            MainForm.NewDataImported();
        }

        public void DoSendAction()
        {
            MainForm.SaveSchedules?.Invoke();
            MainForm.ProcessTabChange(MainForm.SelectedPage.SendPanelTab);
        }

        /// <summary>
        /// Clears the data and editors inside an update bracket. Dirty is reset after EndUpdating
        /// because EndUpdating's own event sets it.
        /// </summary>
        public void DoNewAction()
        {
            BeginUpdating();
            ClearAllData();
            ClearEditors();

            MainForm.ProcessTabChange(MainForm.SelectedPage.ProjectTab);

            SystemData.HardwareNodes.UpdateAddNodes();

            EndUpdating();
            Dirty = false;

            MainForm.EnableMenus();
        }

        public void ClearAllData()
        {
            // EVENT_CLEAR_ALL_DATA is the one name raised even inside an update bracket, and it
            // does not set Dirty.
            SystemData.ClearAllData();
            Dirty = false;

            OnPropertyChanged("EVENT_CLEAR_ALL_DATA");
        }

        public void DisplayScreen(MainForm.SelectedPage module)
        {
            MainForm.ProcessTabChange(module);
        }

        /// <summary>
        /// A blank path only clears the data and returns false. On any exception, the error is
        /// reported, the data is cleared and ArchiveFile is reset. The finally block ends the
        /// update bracket, clears Dirty and closes the wait form on every path, so a loaded project
        /// starts clean.
        /// </summary>
        public bool OpenProjectArchive(string archive)
        {
            WaitForm wf = null;
            try
            {
                BeginUpdating();
                ClearAllData();

                if (!string.IsNullOrWhiteSpace(archive))
                {
                    // Reading the details needs no password. A missing HardwareData.xml throws
                    // here, before any data is loaded.
                    var (maybeProjectId, missingChecksum) = FileManager.ZipArchiveDetails(archive);
                    ArchiveFile = archive;
                    wf = new WaitForm();
                    wf.Show(MainAppForm);
                    // Lets the wait form paint before the blocking load starts.
                    System.Windows.Forms.Application.DoEvents();
                    var projectFileConverted = false;
                    // An archive without a parsable Guid gets a new one, so no cached passphrase
                    // matches it and an encrypted file will prompt.
                    var projectId = maybeProjectId.IfNone(Guid.NewGuid());
                    var userCancelled = false;
                    var maybePassword = Passphrases.ProjectGuidToPassphrase
                        .Find(projectId)
                        .Map(s => SecurityModule.ToSecureString(s.Item1));
                    // Retries without limit on a bad or missing password. Each retry shows the
                    // passphrase dialog; confirming replaces maybePassword for the next attempt,
                    // while cancelling sets userCancelled so the next attempt returns false
                    // without opening the file. Other exceptions end up as a captured failure.
                    var retryWithPassphrasePrompt = Policy
                            .Handle<BadPasswordException>()
                            .Or<ZipException>(ze => ze.Message.Contains("Missing password"))
                            .RetryForever((Exception e, int _) => {
                                var p = new FrescoUI.PassphraseDialog(e is BadPasswordException ? "The passphrase did not work. Please provide a different passhrase" : "This project file is encrypted. Please provide a passphrase");
                                if (p.ShowDialog() == true)
                                {
                                    maybePassword = Some(p.Password);
                                }
                                else
                                {
                                    userCancelled = true;
                                }
                            });

                    // LoadFromStream sets projectFileConverted through the out parameter, and the
                    // compatibility check reads it later.
                    Func<Stream, bool> loadStreamAsHardwareData = (strm) => SystemData.LoadFromStream(strm, out projectFileConverted, projectId);

                    var policyResult = retryWithPassphrasePrompt.ExecuteAndCapture(() => {
                        if (userCancelled)
                        {
                            return false;
                        }
                        return FileManager.ExtractHardwareDataToStream(archive, loadStreamAsHardwareData, maybePassword);
                    });
                    // Cancel is checked before Outcome because the cancelled attempt itself
                    // succeeds, with the result false.
                    if (userCancelled)
                    {
                        return false;
                    }
                    else if (policyResult.Outcome == OutcomeType.Failure)
                    {
                        throw policyResult.FinalException;
                    } else
                    {
                        // no exception was thrown, so the password (if any) is correct
                        // store it incase anything else is read/written
                        maybePassword.IfSome(s => Passphrases = SecurityModule.AddOrUpdateProject(Passphrases, projectId, (SecurityModule.ToEncryptedString(s), SecurityModule.ToEncryptedHash(s)) ));
                    }
                    // A false result here is not an exception; the check after validation deals
                    // with it.
                    var readSuccessful = policyResult.Result;

                    // read old format before we destroy it
                    if (missingChecksum)
                    {
                        // missingChecksum is true when the archive holds two or more entries. The
                        // archive is then unpacked to a temporary folder and read as an old-format
                        // project, and the name file is read only if that read succeeds.
                        var unpackArchiveDir = FileManager.GetTempDirectory();
                        FileManager.ExtractZipArchiveToDirectory(archive, unpackArchiveDir);

                        if (SystemData.ReadOldFormatProject(unpackArchiveDir)) 
                        {
                            SystemData.ReadOldFormatNameFile(unpackArchiveDir);
                        }

                        Constants.CleanTempDirectory();
                    }

                    var validationErrors = ValidationModule.Validate(SystemData);
                    // A null or false answer from Display, or a failed read, clears everything,
                    // resets ArchiveFile and reports the file as unreadable.
                    var dc = ValidationModule.Display(SystemData, validationErrors, "The loaded project contains errors that should be corrected before saving or exporting.");

                    if (!readSuccessful || !(dc ?? false))
                    {
                        ClearAllData();
                        ArchiveFile = null;
                        MessageBox.Show($"Unable to load the project archive. The file may be corrupt");
                        return false;
                    }

                    ExpandNetworks();

                    MainForm.EnableMenus();
                    // The compatibility check may still cancel the project or re-save it under a
                    // new name; its result becomes the return value.
                    return readSuccessful && checkProjectAndRuntimeCompatibility(projectFileConverted);
                }
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorMessage(
                    "Error opening project file.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, exc,
                    TraceEventType.Error
                );

                // A failure during cleanup is only logged, so the original error report stands.
                try
                {
                    ClearAllData();
                    ArchiveFile = null;

                }
                catch (Exception ex2)
                {
                    Log.Error(ex2, "Unable to clean up after a project file was unsuccessfully loaded");
                }
            }
            finally
            {
                EndUpdating();
                Dirty = false;
                wf?.Hide();
                wf?.Dispose();
            }
            return false;
        }

        /// <summary>
        /// Compares the Studio version recorded in the project with this assembly's version;
        /// major-version checks apply only when the running major is above 2. Examples when running
        /// 5.2: a 4.x project gets the older-version prompt, a 5.3 project gets the newer-version
        /// prompt, and an unconverted 5.1 project gets no prompt and returns true.
        /// </summary>
        bool checkProjectAndRuntimeCompatibility(bool projectFileConverted)
        {
            var currentAssemblyDotNetVersion = Assembly.GetExecutingAssembly().GetName().Version;
            var projectDotNetVersion = SystemData.Project.ProjectStudioVersion;

            var projectMajorGreater = (projectDotNetVersion.Major < currentAssemblyDotNetVersion.Major && currentAssemblyDotNetVersion.Major > 2);
            var projectTwoBelow = (projectDotNetVersion.Major < currentAssemblyDotNetVersion.Major - 1 && currentAssemblyDotNetVersion.Major > 2);
            var runTimeIssue = (projectMajorGreater || projectFileConverted);

            if (!projectTwoBelow && (runTimeIssue))
            {
                ErrorHandler.ErrorMessage("The project file version is older than what this version of Studio is expecting", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Information);
            }

            // No is the default, so when no prompt is shown the project stays as opened.
            MessageBoxResult messageResult = MessageBoxResult.No;

            if (projectMajorGreater && currentAssemblyDotNetVersion.Major > 2 && !projectTwoBelow)
            {
                ErrorHandler.ErrorMessage("The project file version is older than what this version of Studio is expecting", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Information);
                messageResult = MessageBox.Show("This project file was created with an older version of Fresco Studio. " +
                                     "If you intend to continue using this project in an older version of Fresco Studio, " +
                                     "some data may be lost.\r\n\r\nWould you like to save to a new file instead?", "Incompatible Version", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            }
            else if (new Version(projectDotNetVersion.Major, projectDotNetVersion.Minor) >
                     new Version(currentAssemblyDotNetVersion.Major, currentAssemblyDotNetVersion.Minor) || runTimeIssue)
            {
                ErrorHandler.ErrorMessage("The project file version is newer than what this version of Studio is expecting", ErrorTypes.IncompatibleVersion, MethodBase.GetCurrentMethod().Name, null, TraceEventType.Information);
                messageResult = MessageBox.Show("This project was created with a newer version of Fresco Studio. " +
                                     "Overwriting the current project file using this version of Fresco Studio may cause data loss. " +
                                     "It is recommended that you create a new project file or update Fresco Studio. " +
                                     "\r\nWould you like to save to a new project file now?", "Incompatible Version", MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation);
            }

            // Cancel discards the loaded project.
            if (messageResult == MessageBoxResult.Cancel)
            {
                ClearAllData();
                ArchiveFile = null;
            }

            // Yes picks the first free "name(n).fcs" beside the current file and then opens
            // save-as with that name and makeNewProject, which gives the copy a new Guid. Example:
            // if plant(1).fcs exists, plant.fcs becomes plant(2).fcs.
            if (messageResult == MessageBoxResult.Yes)
            {
                var count = 0;
                var saveFileName = string.Empty;
                var saveFileStart = Path.Combine(Path.GetDirectoryName(ArchiveFile), Path.GetFileNameWithoutExtension(ArchiveFile));

                do
                {
                    count++;
                    saveFileName = saveFileStart + "(" + count + ").fcs";
                } while (File.Exists(saveFileName));

                ArchiveFile = saveFileName;
                OnPropertyChanged(EventComponentAdded);

                return DoSaveOrExportAsAction(Path.GetFileName(saveFileName), true);
            }
            return true;
        }
        public bool ProjectAssigned()
        {
            if (ArchiveFile == null)
            {
                return false;
            }

            return true;
        }

        public void HardwareListChanged()
        {
            OnPropertyChanged("EVENT_HARDWARE_TREE_UPDATED");
        }

        /// <summary>
        /// EndUpdating raises EventComponentAdded, which also sets Dirty, so callers that need a
        /// clean state reset Dirty afterwards, as DoNewAction and OpenProjectArchive do.
        /// </summary>
        public void BeginUpdating()
        {
            updatingFlag = true;
            MainForm.Updating = true;
        }

        public void EndUpdating()
        {
            updatingFlag = false;
            MainForm.Updating = false;

            OnPropertyChanged(EventComponentAdded);
        }

        /// <summary>
        /// When the form does not save its local editor data, the current editor stays selected.
        /// </summary>
        public void ClearEditors()
        {
            if (!MainForm.SaveLocalData())
                return;

            SelectEditor(null);
        }

        public void CancelPressed()
        {
            MainForm.CancelPressed();
        }

        public void DoHardwareAdd()
        {
            MainForm.ProcessTabChange(MainForm.SelectedPage.HardwareTab);
        }

        /// <summary>
        /// Only controller nodes directly in the collection are expanded, not controllers deeper in
        /// the tree.
        /// </summary>
        public void ExpandNetworks()
        {
            foreach (var hardwareNode in SystemData.HardwareNodes.Collection)
            {
                if (hardwareNode.NodeType == Constants.HardwareNodeType.ZENROTROController)
                {
                    hardwareNode.Expand();
                }
            }
        }

        #region Event Handlers

        /// <summary>
        /// Forwarded changes also set Dirty; nothing is forwarded inside an update bracket.
        /// </summary>
        void MainDocumentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!updatingFlag)
            {
                OnPropertyChanged(e);
            }
        }

        #endregion

        #region  INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Property Changed Helpers

        /// <summary>
        /// Raises PropertyChanged unless an update is in progress, with EVENT_CLEAR_ALL_DATA raised
        /// in every case. It then sets Dirty for any name outside the excluded list, even during an
        /// update; for example, ArchiveFile sets it but EVENT_APPLICATION_COLOR_CHANGED does not.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (!updatingFlag || propertyName == "EVENT_CLEAR_ALL_DATA")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            if (propertyName != "EVENT_CURRENT_MASTER_ID_CHANGED" &&
                propertyName != "EVENT_APPLICATION_COLOR_CHANGED" &&
                propertyName != "EVENT_CLEAR_RECENT_USED_PROJECT_LIST" &&
                propertyName != "EVENT_CLEAR_ALL_DATA" &&
                propertyName != "Dirty")
            {
                Dirty = true;
            }
        }

        /// <summary>
        /// Same as the string overload, except that EVENT_CLEAR_ALL_DATA is suppressed like any
        /// other name while updating.
        /// </summary>
        public virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!updatingFlag)
            {
                PropertyChanged?.Invoke(this, e);
            }

            if (e.PropertyName != "EVENT_CURRENT_MASTER_ID_CHANGED" &&
                e.PropertyName != "EVENT_APPLICATION_COLOR_CHANGED" &&
                e.PropertyName != "EVENT_CLEAR_RECENT_USED_PROJECT_LIST" &&
                e.PropertyName != "EVENT_CLEAR_ALL_DATA" &&
                e.PropertyName != "Dirty")
            {
                Dirty = true;
            }
        }

        /// <summary>
        /// Only the color picker is released; the disposed flag makes a second call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                if (colorPicker != null)
                {
                    colorPicker.Dispose();
                }
            }

            disposed = true;
        }
        #endregion
    }
}
