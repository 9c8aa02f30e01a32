/*
 * Exposes the application's settings to the settings page by binding properties that read and
 * write the values stored in Properties.Settings.Default, and raising PropertyChanged after each
 * change. Port, FilesToDownload, AdvancedMode and UseDarkTheme write through to the stored
 * settings and then notify other view models, the theme or the port command. Product channels flow
 * from the ProductChannels text into a case-insensitive set that always includes Stable.
 * UpdateChannels checks that set against the update service and writes the surviving names back to
 * both the text and the stored setting. The help text and the enabled state of the text box follow
 * the progress of that check.
 */
using EldaLia.UpdateDevice.ViewModel;
using EldaLia.Utility;
using EldaLia.ViewModel;
using FrescoService.Services;
using FrescoUI.Themes;
using FrescoUI.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using LanguageExt;
using LanguageExt.ClassInstances;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using static EldaLia.Properties.Settings;
using static LanguageExt.Prelude;
using static LanguageExt.TypeClass;
using static EldaLia.Utility.Constants;
using static FrescoUI.Themes.Themes;
using static Core.Common;

namespace EldaLia.Settings.ViewModel
{
    /// <summary>
    /// View model for settings page
    /// </summary>
    public class SettingsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Parsed channel names; the EqStringOrdinalIgnoreCase instance makes "Beta" and "beta"
        /// count as one entry.
        /// </summary>
        private HashSet<EqStringOrdinalIgnoreCase, string> channels;
        /// <summary>
        /// Comma-separated channel text edited by the user; UpdateChannels parses it into a set,
        /// then overwrites it with the validated list.
        /// </summary>
        private string productChannels;
        /// <summary>
        /// Shown at start and restored five seconds after each completed channel update.
        /// </summary>
        private const string DefaultChannelsHelpText = "Use commas to separate channels";
        
        public HashSet<EqStringOrdinalIgnoreCase, string> Channels
        {
            get => this.channels;
            set
            {
                if (this.channels == value) return;
                this.channels = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Channels)));
            }
        }

        public string ProductChannels
        {
            get => this.productChannels;
            set
            {
                if (string.Equals(this.productChannels, value, StringComparison.Ordinal)) return;
                this.productChannels = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProductChannels)));
            }
        }

        /// <summary>
        /// Ethernet port exposed to view
        /// </summary>
        public ushort Port
        {
            get => EldaLia.Properties.Settings.Default.EthernetPort;
            set
            {
                // Returning early on an unchanged port avoids clearing the device types and
                // raising notifications for nothing.
                if (this.Port == value) return;
                EldaLia.Properties.Settings.Default.EthernetPort = value;
                // Any change of port empties the adapter header's DeviceTypes collection.
                AdapterHeaderVM.DeviceTypes.Clear();
                // ResetPortCommand builds a new command on each read, so announcing it makes the
                // view fetch a command whose CanResetPort reflects the new port.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.ResetPortCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.Port)));
            }
        }

        /// <summary>
        /// Files to download property exposed to view
        /// </summary>
        public string FilesToDownload
        {
            get => EldaLia.Properties.Settings.Default.FilesToDownload;
            set
            {
                if (string.Equals(this.FilesToDownload, value, StringComparison.Ordinal)) return;
                EldaLia.Properties.Settings.Default.FilesToDownload = value;
                // Runs only after the new value is stored; this needs a MainViewModel registered
                // in SimpleIoc.
                SimpleIoc.Default.GetInstance<MainViewModel>().SetDefaults();
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.FilesToDownload)));
            }
        }

        /// <summary>
        /// Advanced mode bool exposed to view
        /// </summary>
        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        public bool AdvancedMode
        {
            get => EldaLia.Properties.Settings.Default.AdvanceMode;
            set
            {
                if (this.AdvancedMode == value) return;
                EldaLia.Properties.Settings.Default.AdvanceMode = value;
                SimpleIoc.Default.GetInstance<MainViewModel>().SetDefaults();
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.AdvancedMode)));
            }
        }

        /// <summary>
        /// Use dark theme bool exposed to view
        /// </summary>
        public bool UseDarkTheme
        {
            get => EldaLia.Properties.Settings.Default.UseDarkMode;
            set
            {
                if (this.UseDarkTheme == value) return;
                // The theme is switched before the setting is stored and before listeners are
                // notified.
                ToggleTheme(value);
                EldaLia.Properties.Settings.Default.UseDarkMode = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.UseDarkTheme)));
            }
        }

        /// <summary>
        /// view model for adapter header
        /// </summary>
        public AdapterHeaderViewModel AdapterHeaderVM { get; }

        /// <summary>
        /// Command to reset firmware download location to the default
        /// </summary>
        public static ICommand ResetDownloadDirectoryCommand => new DelegateCommand(o => Default.FirmwareDirectory = DefaultUpdateDirectory);

        /// <summary>
        /// Command to change firmware download location
        /// </summary>
        public ICommand ChangeDownloadDirectoryCommand => new DelegateCommand(ChangeDirectory);

        private string channelsHelpText = DefaultChannelsHelpText;

        public string ChannelsHelpText
        {
            get => this.channelsHelpText;
            set
            {
                if (string.Equals(this.channelsHelpText, value, StringComparison.Ordinal)) return;
                this.channelsHelpText = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(ChannelsHelpText)));
            }
        }
        
        private bool channelsTextBoxEnabled = true;

        public bool ChannelsTextBoxEnabled
        {
            get => this.channelsTextBoxEnabled;
            set
            {
                if (this.channelsTextBoxEnabled == value) return;
                this.channelsTextBoxEnabled = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(this.ChannelsTextBoxEnabled)));
            }
        }

        /// <summary>
        /// Command to validate and apply product channels
        /// </summary>
        public ICommand ChangeChannelsCommand =>
            new DelegateCommand(async _ => await this.UpdateChannels());

        /// <summary>
        /// Command to reset ethernet port to the default
        /// </summary>
        public ICommand ResetPortCommand => new DelegateCommand(this.ResetPort, this.CanResetPort);

        /// <summary>
        /// Raised when a property value changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Loads the saved channels and then shows their normalised, joined form in the text box,
        /// so the text starts out matching the set.
        /// </summary>
        [SuppressMessage("ReSharper", "ArgumentsStyleNamedExpression")]
        public SettingsViewModel(AdapterHeaderViewModel adapterHeaderVM)
        {
            this.AdapterHeaderVM = adapterHeaderVM;
            
            this.Channels = LoadDefaultChannels();
            this.ProductChannels = string.Join(", ", this.Channels);
        }

        /// <summary>
        /// Splits the saved setting on commas and spaces and drops empty pieces, then puts Stable
        /// in front. For example, "Stable, Beta,beta" gives the pieces Stable, Beta, beta plus
        /// Stable, which collapse to the set {Stable, Beta}.
        /// </summary>
        public static HashSet<EqStringOrdinalIgnoreCase, string> LoadDefaultChannels() =>
            new HashSet<EqStringOrdinalIgnoreCase, string>(LanguageExt.Prelude.Cons(
                "Stable", 
                Default.ProductChannels.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)));
        
        /// <summary>
        /// Returns the names from the given set that look unreal. For each channel other than
        /// Stable, it fetches the revision lists of both products and marks the channel invalid
        /// when both lists equal Stable's, compared case-insensitively. Network errors are not
        /// caught here and pass to the caller.
        /// </summary>
        public static async Task<List<string>> TestChannels(HashSet<EqStringOrdinalIgnoreCase, string> channels)
        {
            List<string> invalidChannels = new List<string>();

            UpdateService us = new UpdateService();

            // The Stable lists are fetched once and used as the baseline for every other channel.
            IEnumerable<string> stableStudio = await us.GetProductRevisionListAsync("Stable", "FrescoStudio");
            IEnumerable<string> stableFr12 = await us.GetProductRevisionListAsync("Stable", "FR12");

            // The set is immutable, so Remove returns a new set without Stable; Stable is
            // therefore never tested against itself.
            foreach (string channel in channels.Remove("Stable"))
            {
                IEnumerable<string> studio = await us.GetProductRevisionListAsync(channel, "FrescoStudio");
                IEnumerable<string> fr12 = await us.GetProductRevisionListAsync(channel, "FR12");

                // A channel whose revision lists match those of Stable is treated as invalid
                if (TypeClass.Equals<EqStringOrdinalIgnoreCase, string>(studio, stableStudio) &&
                    TypeClass.Equals<EqStringOrdinalIgnoreCase, string>(fr12, stableFr12))
                {
                    invalidChannels.Add(channel);
                }
            }

            return invalidChannels;
        }

        /// <summary>
        /// Validates the edited channel text and saves the result. Nothing happens if the text
        /// equals the saved setting exactly (ordinal comparison). The text box is disabled while
        /// the network checks run and is enabled again whether they succeed or fail.
        /// </summary>
        public async Task UpdateChannels()
        {
            if (this.ProductChannels == Default.ProductChannels) return;
            try
            {
                this.ChannelsTextBoxEnabled = false;

                // Parsed the same way as LoadDefaultChannels. For example, "Alpha, alpha,,Beta"
                // becomes the set {Stable, Alpha, Beta}.
                HashSet<EqStringOrdinalIgnoreCase, string> channels = new HashSet<EqStringOrdinalIgnoreCase, string>(LanguageExt.Prelude.Cons("Stable", this.ProductChannels.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)));
                List<string> invalidChannels = await TestChannels(channels);

                // RemoveRange returns a new set, and assigning it raises the change notification
                // for Channels.
                this.Channels = channels.RemoveRange(invalidChannels);

                if (invalidChannels.Any())
                {
                    this.ChannelsHelpText = $"The following channels were not found: {string.Join(", ", invalidChannels)}";
                }
                else
                {
                    this.ChannelsHelpText = "All channels validated successfully";
                }

                // Writing the same joined text to the setting and to the property means a second
                // run with unchanged text returns at the first check.
                Default.ProductChannels = this.ProductChannels =
                    string.Join(", ", this.Channels);
            }
            catch (System.Net.WebException)
            {
                // When this happens, Channels, ProductChannels and the saved setting keep their
                // earlier values.
                System.Windows.MessageBox.Show("Failed to connect to the internet. Internet connectivity is required in order to make changes to channels.", 
                    "Connectivity Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            finally
            {
                // Enabled again on success and on any exception, including ones that the catch
                // above lets pass.
                this.ChannelsTextBoxEnabled = true;
            }
            
            // Reached after success or after a connectivity error, so the result message stays
            // visible for five seconds before the default hint returns.
            await Task.Delay(5000);
            this.ChannelsHelpText = DefaultChannelsHelpText;
        }

        /// <summary>
        /// Event handler for changing firmware download directory
        /// </summary>
        /// <param name="sender"></param>
        private void ChangeDirectory(object sender)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // The dialog opens at the current firmware directory; the setting changes only
                // when the user confirms with OK.
                dialog.SelectedPath = Default.FirmwareDirectory;
                dialog.ShowNewFolderButton = true;
                dialog.Description = "Select folder to store firmware files";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    Default.FirmwareDirectory = dialog.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Event handler for determining whether the ethernet port can be reset to the default
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool CanResetPort(object obj)
        {
            // True only while the port differs from DefaultEthernetPort. For example, with a port
            // of 5000 and a different default, reset is allowed.
            if (this.Port != DefaultEthernetPort) return true;
            return false;
        }

        /// <summary>
        /// Event handler for resetting port to default
        /// </summary>
        /// <param name="obj"></param>
        private void ResetPort(object obj)
        {
            // Goes through the Port setter, so device types are cleared and both notifications are
            // raised as with a manual change.
            this.Port = DefaultEthernetPort;
        }

        /// <summary>
        /// Event handler for broadcasting property changes
        /// </summary>
        /// <param name="eventArgs"></param>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The null-conditional call means raising the event with no subscribers does nothing.
            this.PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
