/*
 * Root view model of the update tool. The constructor migrates a legacy firmware zip, loads the
 * default product manifest and builds the child view models around one shared
 * LocalFirmwareViewModel. Each guarded step logs, shows a message box and leaves its property null
 * if it fails. Initialize must follow construction to load drives and Studio libraries, then
 * SetDefaults returns every child to the Stable channel. A static, file-backed passphrase cache is
 * loaded lazily and reloaded after each save.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Ionic.Zip;
using NLog;
using EldaLia.LocalFirmware.ViewModel;
using EldaLia.ProductXML.ViewModel;
using EldaLia.Settings.ViewModel;
using EldaLia.UpdateDevice.ViewModel;
using EldaLia.UpdateStudio.ViewModel;
using EldaLia.Utility;
using FrescoService.Services;
using GalaSoft.MvvmLight;
using Core.Security;

namespace EldaLia.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
		/// <summary>
		/// Read from the cache file on the first access to Passphrases.
		/// </summary>
		private static Lazy<PassphraseCache> _passphraseCache = new Lazy<PassphraseCache>(() => SecurityModule.LoadCache(Constants.CacheFilePath));
		public static PassphraseCache Passphrases
		{
			get { return _passphraseCache.Value; }
			set
			{
				// Reading Value here forces a load if none has happened yet.
				if (value != _passphraseCache.Value)
				{
					try
					{
						SecurityModule.SaveCache(Constants.CacheFilePath, value);
					}
					catch (IOException e)
					{
						Log.Warn(e, $"Unable to save passphrases to file {Constants.CacheFilePath}");
					}
					// Replacing the Lazy makes the next get reread the file, so callers see what
					// was saved, or the old file contents if saving failed, rather than the
					// assigned instance.
					_passphraseCache = new Lazy<PassphraseCache>(() => SecurityModule.LoadCache(Constants.CacheFilePath));
				}
			}
		}

		public SettingsViewModel SettingsViewModel { get; }
		public LocalFirmwareViewModel LocalFirmwareVM { get; }
		public AdapterHeaderViewModel AdapterHeaderVM { get; }
		public UpdateStudioViewModel UpdateStudioVM { get; }
		public USBDownloadViewModel USBDownloadVM { get; }
		public ProductManifests DefaultProductsXML { get; }

		private static Logger Log { get; } = LogManager.GetCurrentClassLogger(); // Setup NLog auto logging

		/// <summary>
		/// Constructor
		/// </summary>
		public MainViewModel()
		{
			// Check for and extract old archive of firmware that was downloaded with previous versions of updater
			string archiveFile = Path.Combine(Properties.Settings.Default.FirmwareDirectory, "(ZENROTRO UPDATE FILES).zip");
			// Extracts the archive into the firmware directory and then deletes it.
			if (File.Exists(archiveFile))
			{
				try
				{
					DirectoryInfo newFirmwareLocation = Directory.CreateDirectory(Properties.Settings.Default.FirmwareDirectory); // That is the path where you want to extract it to (if it doesn't exist, it gets created)
					using (ZipFile zip = ZipFile.Read(archiveFile)) { zip.ExtractAll(newFirmwareLocation.FullName, ExtractExistingFileAction.OverwriteSilently); }
				}
				catch (Exception e)
				{
					Log.Warn(e, "Unable to extract old archive");
				}
				finally
				{
					// Runs whether or not extraction succeeded, so the archive is handled only
					// once.
					File.Delete(archiveFile);
				}
			}

			// Load the Product.xml file from the resources
			try { DefaultProductsXML = ProductManifests.ReadXMLFile(Constants.LocalXmlProductFilePath); }
			catch (Exception e2)
			{
				// Construction continues after this, leaving DefaultProductsXML null.
				Log.Fatal(e2, "Error loading Product.XML file");
				MessageBox.Show("Error loading Product.XML file", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}

			// This instance is shared with the adapter, Studio and USB view models below; if it
			// fails, they receive null.
			try { LocalFirmwareVM = new LocalFirmwareViewModel(); }
			catch (Exception e2)
			{
				Log.Fatal(e2, $"Error loading the local firmware view model");
				MessageBox.Show($"Error loading the local firmware view model", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			try { AdapterHeaderVM = new AdapterHeaderViewModel(LocalFirmwareVM); }
			catch (Exception e2)
			{
				Log.Fatal(e2, $"Error loading the ethernet settings view model");
				MessageBox.Show($"Error loading the ethernet settings view model", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			// Not guarded, so an exception here leaves the constructor.
			SettingsViewModel = new SettingsViewModel(AdapterHeaderVM);

			try { UpdateStudioVM = new UpdateStudioViewModel(LocalFirmwareVM); }
			catch (Exception e2)
			{
				Log.Fatal(e2, $"Error loading the update studio view model");
				MessageBox.Show($"Error loading the update studio view model", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			try { USBDownloadVM = new USBDownloadViewModel(LocalFirmwareVM); }
			catch (Exception e2)
			{
				Log.Fatal(e2, $"Error loading the usb download view model");
				MessageBox.Show($"Error loading the usb download view model", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		public void Initialize()
		{
			USBDownloadVM.SetDefaults(); // USB defaults set on load
			USBDownloadVM.Drives = DriveInfo.GetDrives(); // Load list of USB flash drives
			UpdateStudioVM.RefreshLibraries();

			// Runs after RefreshLibraries so SetChannel also reaches the newly created library
			// view models.
			SetDefaults();
		}

		/// <summary>
		/// Gets the title of the application.
		/// </summary>
		/// <value>The title of the application.</value>
		public static string Title => "Fresco Update Tool";

		// The messages MainWindow shows; the view models that send them define them.
		public const string StudioUpdatedSuccessfully = LibraryUpdateViewModel.StudioUpdatedSuccessfully;
		public const string StudioUpdateFailed = LibraryUpdateViewModel.StudioUpdateFailed;
		public const string UsbUpdatedSuccessfully = LibraryUpdateViewModel.UsbUpdatedSuccessfully;
		public const string UsbUpdateFailed = LibraryUpdateViewModel.UsbUpdateFailed;
		public const string StudioDownloadError = UpdateStudioViewModel.StudioDownloadError;

        public static string Version => "Version " + Assembly.GetExecutingAssembly().GetName().Version.Major + "." +
                                        Assembly.GetExecutingAssembly().GetName().Version.Minor + "." +
                                        Assembly.GetExecutingAssembly().GetName().Version.Build;

	    public void DrivesUpdated()
		{
			// Null when its construction failed.
			if (USBDownloadVM != null)
			{
				Log.Info("USB drives updated");
				USBDownloadVM.Drives = DriveInfo.GetDrives(); // Reload list of USB drives
			}
		}

		public static bool NewUpdaterAvailable()
		{
			try
			{
				Log.Info("Check for new updater application");
				var addressSvc = new UpdateService();
				// Asks the update service for the latest version published on the "Testing"
				// channel.
				string s = addressSvc.GetLatestVersion("Testing", "FrescoUpdater");
				var newUpdater = new Version(s);

				// Compares against the file version of the running executable, not its assembly
				// version.
				if (new Version(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion) < newUpdater)
				{
					Log.Info("New updater application found");
					return true;
				}
			}
			catch (Exception e)
			{
				// Network or version-parsing errors end here and the method reports no update.
				Log.Warn(e, "Exception thrown while looking for new updater");
			}

			Log.Info("No new updater application");
			return false;
		}

		public void SetDefaults()
		{
			AdapterHeaderVM.ResetUpdateAndVersionsFlags(true);
			USBDownloadVM.SetDefaults();
			UpdateStudioVM.SetChannel("Stable");
			// Makes bindings reread the channel list.
			LocalFirmwareVM.RaisePropertyChanged("Channels");
		}
	}
}
