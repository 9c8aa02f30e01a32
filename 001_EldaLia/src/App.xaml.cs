/*
 * Starts the WPF application: the constructor makes the theme's Window and MetroWindow styles the
 * defaults, and Startup takes a system-wide single-instance lock named by the assembly GUID. It
 * then applies the saved theme, sets up file logging and the command-line options, and shows a
 * splash screen before the main window. The lock lives in Instance until the Exit handler disposes
 * it. If the lock is already taken, this copy raises the other copy's window and shuts down.
 */
using CommandLine;
using Core;
using FrescoService.Services;
using FrescoService.Utility;
using FrescoUI.SplashScreen;
using FrescoUI.Themes;
using MahApps.Metro;
using NLog;
using NLog.Layouts;
using NLog.Targets;
using PC_Config_Software.Utility;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace EldaLia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static NLog.Logger Log { get; } = LogManager.GetCurrentClassLogger();

        public App() : base()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the App.xaml resources exist. Any Window or
            // MetroWindow without its own Style then takes the style keyed by its type, and
            // FindResource throws if no such key exists.
            FrameworkElement.StyleProperty.OverrideMetadata(
                typeof(Window),
                new FrameworkPropertyMetadata { DefaultValue = FindResource(typeof(Window)) });
            FrameworkElement.StyleProperty.OverrideMetadata(
                typeof(MahApps.Metro.Controls.MetroWindow),
                new FrameworkPropertyMetadata { DefaultValue = FindResource(typeof(MahApps.Metro.Controls.MetroWindow)) });
        }

        /// <summary>
        /// Marking the exception handled keeps the application running after the message box,
        /// instead of letting the dispatcher end the process.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.Exception.ToString(),
                "Unhandled Exception",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            e.Handled = true;
        }

        internal static class NativeMethods
        {
            [DllImport("user32.dll")]
            public static extern bool SetForegroundWindow(IntPtr hWnd);
        }

        private SingleGlobalInstance Instance { get; set; }

        private async void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                var guid = ((GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), false).GetValue(0)).Value;
                // A SingleGlobalInstanceException from here jumps straight to the catch below and
                // skips all of the setup that follows.
                Instance = new SingleGlobalInstance(1000, guid);

                ThemeManager.AddAccent("LightColorsUri", Themes.LightColorsUri);
                ThemeManager.AddAccent("DarkColorsUri", Themes.DarkColorsUri);
                Themes.ToggleTheme(EldaLia.Properties.Settings.Default.UseDarkMode);
                // configure all loggers, if it hasn't been set already
                if (LogManager.Configuration == null)
                {
                    NLog.Config.LoggingConfiguration config = new NLog.Config.LoggingConfiguration();
                    config.AddTarget(new FileTarget
                    {
                        Name = "file",
                        FileName = (NLog.Layouts.Layout)$"${{var:basedir}}/logs/Fresco Studio/log.txt",
                        Layout = (NLog.Layouts.Layout)"${longdate}|${level:uppercase=true}|${logger}|${message}|${exception:format=ToString}"
                    });
                    config.AddRule(LogLevel.Debug, LogLevel.Fatal, config.AllTargets.First(), "*");
                    LogManager.Configuration = config;
                }
                if (string.IsNullOrEmpty(EldaLia.Properties.Settings.Default.FirmwareDirectory))
                {
                    // Default directory
                    EldaLia.Properties.Settings.Default.FirmwareDirectory = Core.Common.DefaultUpdateDirectory;
                }
                // This is applied even when the configuration did not come from the block above,
                // so log files follow the firmware directory. For example, an empty setting
                // becomes Core.Common.DefaultUpdateDirectory, and the log goes to its logs/Fresco
                // Studio/log.txt.
                LogManager.Configuration.Variables["basedir"] = EldaLia.Properties.Settings.Default.FirmwareDirectory;
                e.Args.ToList().ForEach(s => Log.Debug(s));

                // A successful parse always overwrites the port setting with args.Port, while
                // LastProjectId changes only when a project id was passed. Parse errors are only
                // logged, and startup carries on.
                Parser.Default.ParseArguments<CommandLineOptions>(e.Args)
                     .WithParsed<CommandLineOptions>(args =>
                     {
                         EldaLia.Properties.Settings.Default.EthernetPort = args.Port;
                         if (args.ProjectId != null)
                         {
                             EldaLia.Properties.Settings.Default.LastProjectId = args.ProjectId;
                         }
                     })
                     .WithNotParsed<CommandLineOptions>(s =>
                     {
                         s.ToList().ForEach(error => Log.Error(error.ToString()));
                     });

                // The main window is built while the splash is visible, and the splash stays up at
                // least 1.5 seconds before it closes and the main window shows.
                SplashModule.ShowSplashScreen(SplashModule.ToBitmapImage(EldaLia.Properties.Resources.FrescoUpdater), SplashModule.ToBitmapImage(EldaLia.Properties.Resources.RenbeBexLogo1), Assembly.GetExecutingAssembly().GetName().Version);
                var main = new MainWindow();
                await Task.Delay(1500);
                SplashModule.CloseSplashScreen();
                main.Show();
            }
            catch (SingleGlobalInstance.SingleGlobalInstanceException)
            {
                Process current = Process.GetCurrentProcess();
                // Brings forward the main window of the first other process with this process
                // name, then stops looking.
                foreach (Process process in Process.GetProcessesByName(current.ProcessName))
                {
                    if (process.Id != current.Id)
                    {
                        // Switch to the other application's main window
                        NativeMethods.SetForegroundWindow(process.MainWindowHandle);
                        break;
                    }
                }
                Application.Current.Shutdown();
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // dispose will clean up resources for single global instance
            try
            {
                // Disposing releases the single-instance lock. Instance is null if Startup failed
                // before creating it, and any exception from Dispose is ignored so exit completes.
                Instance?.Dispose();
            }
            catch { }
        }
    }
}
