/*
 * Drives the Studio update panel. It lists the Studio installer products of the selected firmware
 * channel, launches the chosen installer and holds library update view models for DalriRio and
 * DMX. SetChannel is the entry point for channel changes: the UpdateChannel setter republishes
 * Products and selects the first product, and SetChannel then pushes the channel onto whichever
 * library view models exist. UpdateStudio downloads the installer if it is absent, starts it, then
 * a DispatcherTimer polls the installed Studio version every 6 seconds until it changes or the
 * tick limit is reached. Download failures reach the UI as a messenger notification carrying the
 * StudioDownloadError token.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using EldaLia.LocalFirmware.ViewModel;
using EldaLia.UpdateDevice.ViewModel;
using EldaLia.Utility;
using LanguageExt;
using static LanguageExt.Prelude;
using NLog;
using FrescoService.LibraryLoaders;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace EldaLia.UpdateStudio.ViewModel
{
	public class UpdateStudioViewModel : ViewModelBase
	{
		/// <summary>
		/// Token sent with the download-failure NotificationMessage; MainViewModel exposes the same
		/// value for its listener.
		/// </summary>
		public const string StudioDownloadError = "StudioDownloadError";

		private static Logger Log { get; } = LogManager.GetCurrentClassLogger(); // Setup NLog auto logging

		/// <summary>
		/// Ticks since the last StartTimer call; polling stops once it exceeds 100, so after 101
		/// ticks, about 606 seconds.
		/// </summary>
		private int timerCounter;
		/// <summary>
		/// Created on first use and reused, so the Tick handler is attached only once.
		/// </summary>
		private DispatcherTimer dispatcherTimer;

		private LocalFirmwareViewModel LocalFirmware { get; }
		private ProductViewModel _updateProductViewModel;
		/// <summary>
		/// Baseline that each tick compares the freshly read installed version against.
		/// </summary>
		private Version _version;
		private LibraryUpdateViewModel _dalriRioUpdateViewModel;
		private LibraryUpdateViewModel _dmxUpdateViewModel;
		private string updateChannel = "Stable";

		/// <summary>
		/// Constructor
		/// </summary>
		public UpdateStudioViewModel(LocalFirmwareViewModel localFirmware)
		{
			Log.Debug("Class instantiated");

			LocalFirmware = localFirmware;
			// Rebuilds the library view models whenever the set of channels changes.
			LocalFirmware.Channels.CollectionChanged += (_, __) => RefreshLibraries();
			// At this point the library view models are still null, so this only selects the first
			// Studio product.
			SetChannel("Stable");
		}

		public void RefreshLibraries()
		{
			// Chain of Try steps: install path, then the DalriRio version from its XML, then the
			// DMX text library version. A failure at any step makes both versions ZeroVersion,
			// even if the DalriRio one was read.
			var (dalriRioVersion, dmxVersion) = Try(() => InternetUtilities.GetStudioInstallPath())
				.SelectMany( // Get DMX and dalriRio library versions for Studio
					i => Try(() => LibraryModule.GetDalriRioLibraryVersionFromXml(LibraryModule.GetDalriRioFileInfo(i))),
					(i, ver) => new { i, ver })
				.SelectMany(
					c => Try(() => LibraryModule.GetDMXTextLibraryVersion(LibraryModule.GetDmxFileInfo(c.i))),
					(c, ver2) => (c.ver, ver2)
				)
				.IfFail(ex =>
				{
					Log.Warn(ex, "Unable to load Studio DMX or dalriRio libraries");
					return (Constants.ZeroVersion, Constants.ZeroVersion);
				});
			// A library view model is created only if some channel's manifests list that product
			// family; otherwise the property keeps its previous value. This method does not set
			// UpdateChannel on the new instances; SetChannel does.
			if (LocalFirmware.Channels.Any(s =>
				s.ProductManifests.ProductFamiliesFromXML.Any(x => x.ProductType == Constants.ProductType.FrescoDalriRio)))
			{
				DalriRioUpdateViewModel = new LibraryUpdateViewModel(null, LocalFirmware, dalriRioVersion,
					Constants.ProductType.FrescoDalriRio);
			}
			if (LocalFirmware.Channels.Any(s =>
				s.ProductManifests.ProductFamiliesFromXML.Any(x => x.ProductType == Constants.ProductType.FrescoDMX)))
			{
				DmxUpdateViewModel = new LibraryUpdateViewModel(null, LocalFirmware, dmxVersion, Constants.ProductType.FrescoDMX);
			}
		}

		public string UpdateChannel
		{
			get => updateChannel;
			private set
			{
				// Stored before Products is raised and read, because the Products getter looks the
				// channel up by this value.
				updateChannel = value;
				RaisePropertyChanged(nameof(UpdateChannel));
				RaisePropertyChanged(nameof(Products));
				// Going through the property setter also raises UpdateStudioCommand, so the
				// button's enabled state follows the new selection.
				UpdateProductViewModel = Products.FirstOrDefault();
			}
		}

		public ProductViewModel UpdateProductViewModel
		{
			get => _updateProductViewModel;
			set
			{
				if (Equals(_updateProductViewModel, value))
				{
					return;
				} 
				_updateProductViewModel = value;

				// The command getter builds a new AsyncCommand each time, so raising it makes
				// bindings pick one up with CanUpdateStudio checked against the new product.
				RaisePropertyChanged(nameof(UpdateStudioCommand));
				RaisePropertyChanged(nameof(UpdateProductViewModel));
			}
		}

		public Version InstalledStudioVersion
		{
			get => _version;
			set
			{
				if (_version == value)
				{
					return;
				}
				_version = value;
				RaisePropertyChanged(nameof(InstalledStudioVersion));
			}
		}

		public LibraryUpdateViewModel DalriRioUpdateViewModel
		{
			get => _dalriRioUpdateViewModel;
			private set
			{
				if (Equals(_dalriRioUpdateViewModel, value)) return;
				_dalriRioUpdateViewModel = value;
				RaisePropertyChanged(nameof(SupportsLibraries));
				RaisePropertyChanged(nameof(Products));
				RaisePropertyChanged(nameof(DalriRioUpdateViewModel));
			}
		}
		public LibraryUpdateViewModel DmxUpdateViewModel
		{
			get => _dmxUpdateViewModel;
			private set
			{
				if (Equals(_dmxUpdateViewModel, value)) return;
				_dmxUpdateViewModel = value;
				RaisePropertyChanged(nameof(SupportsLibraries));
				RaisePropertyChanged(nameof(Products));
				RaisePropertyChanged(nameof(DmxUpdateViewModel));
			}
		}

		/// <summary>
		/// True only when both library view models have been created.
		/// </summary>
		public bool SupportsLibraries => DalriRioUpdateViewModel != null && DmxUpdateViewModel != null;

		public IEnumerable<ProductViewModel> Products
		{
			get
			{
				var channel = LocalFirmware.GetChannel(UpdateChannel);
				if (channel != null)
				{
					// Removing before adding keeps a single subscription, however often the getter
					// runs.
					channel.Children.CollectionChanged -= Children_CollectionChanged;
					channel.Children.CollectionChanged += Children_CollectionChanged;

					var productFamily = channel.GetProductFamily(Constants.ProductType.FrescoStudio);
					if (productFamily != null)
					{
						return productFamily.ChildView;
					}
				}
				// Empty when the channel or its Studio product family is missing.
				return new List<ProductViewModel>();
			}
		}

		/// <summary>
		/// The update studio button
		/// </summary>
		public ICommand UpdateStudioCommand => new AsyncCommand(UpdateStudio, CanUpdateStudio);

		private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Reapplies the same channel so the first product is reselected from the changed list.
			SetChannel(UpdateChannel);
			RaisePropertyChanged(() => UpdateProductViewModel);
		}

		public void SetChannel(string channel)
		{
			UpdateChannel = channel;
			if (DalriRioUpdateViewModel != null)
			{
				DalriRioUpdateViewModel.UpdateChannel = UpdateChannel;
			}
			if (DmxUpdateViewModel != null)
			{
				DmxUpdateViewModel.UpdateChannel = UpdateChannel;
			}
			RaisePropertyChanged(nameof(Products));
		}

		private bool CanUpdateStudio()
		{
			// Enabled only for a selected product whose version is not ZeroVersion.
			if (UpdateProductViewModel != null && UpdateProductViewModel.NumericVersion != Constants.ZeroVersion)
			{
				return true;
			}
			return false;
		}

		private async Task UpdateStudio()
		{
			string fileToRun = Constants.ProductFilePath(UpdateChannel, "FrescoStudio", UpdateProductViewModel.Name);

			try
			{
				Log.Debug($"Checking for the existence of the Studio file {fileToRun}");
				// An existing file is run as is; it is downloaded only when absent.
				if (!File.Exists(fileToRun))
				{
					await LocalFirmwareViewModel.DownloadProductFileAsync(UpdateProductViewModel);
				}

				Log.Info($"Running Studio installer {fileToRun}");

				// Process.Start returns once the installer launches, so completion is detected by
				// the polling timer instead.
				System.Diagnostics.Process.Start(fileToRun); // Start Studio installer
				StartTimer(); // Check Studio update status every 6 seconds
			}
			catch (WebException ex)
			{
				Log.Warn(ex, $"Unable to connect to the web service while attempting to download {fileToRun}");
				// Only WebException is caught here; any other exception leaves this method.
				Messenger.Default.Send(new NotificationMessage($"Unable to connect to the web service while attempting to download {fileToRun}. Please ensure that you are connected to the Internet: {ex.Message}", StudioDownloadError));
			}
		}

		/// <summary>
		/// Starts a timer to call us every 6 seconds.
		/// </summary>
		private void StartTimer()
		{
			Log.Debug("Starting timer to check that Studio was properly installed");
			// Reset on every call, so a repeated update restarts the timeout window even if the
			// timer was already running.
			timerCounter = 0;

			if (dispatcherTimer == null)
			{
				dispatcherTimer = new DispatcherTimer();
				dispatcherTimer.Tick += DispatcherTimer_Tick;
			}

			// A running timer is left alone rather than restarted.
			if (!dispatcherTimer.IsEnabled)
			{
				dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 6);
				dispatcherTimer.Start();
			}
		}

		private void DispatcherTimer_Tick(object sender, EventArgs e)
		{
			Log.Debug("Studio timer tick");

			Version version = InternetUtilities.GetStudioVersion();
			// Any change counts as a finished install, not only a higher version.
			if (version != InstalledStudioVersion)
			{
				InstalledStudioVersion = version;
				dispatcherTimer.Stop();
				Log.Debug("Studio timer stopped, new version properly installed");
			}

			timerCounter++;
			if (timerCounter > 100)
			{
				dispatcherTimer.Stop();
				Log.Warn("Error installing studio package: Studio timer timed out");
			}
		}
	}
}
