/*
 * Downloads the latest "FrescoUpdater" revision from the update service on a BackgroundWorker and
 * saves it as EldaLia.exe in the default update directory. A progress bar and message show
 * progress, and the Cancel button can stop the download. The worker starts once the window content
 * has rendered. Its result is handled on completion: a cancelled or failed run deletes the saved
 * file and shows a message box, and every outcome then closes the window.
 */
namespace EldaLia.NetworkOps.View
{
    #region Usings

    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;

    using Core;

    using MahApps.Metro.Controls;

    using NLog;

    #endregion

    /// <summary>
    /// Interaction logic for DownloadEldaLiaDialogView.xaml
    /// </summary>
    public sealed partial class DownloadEldaLiaDialogView : MetroWindow, IDisposable
    {

        #region Constructors

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        private bool disposedValue;

        public DownloadEldaLiaDialogView()
        {
            Log.Debug("Class instantiated");
            InitializeComponent();
            // Both flags are required, because ReportProgress and CancelAsync throw
            // InvalidOperationException when the matching flag is false.
            this.Worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
        }

        #endregion

        #region Methods

        private BackgroundWorker Worker { get; }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            Log.Debug("Starting worker thread");
            // Handlers are attached and the worker is started here, so progress updates begin only
            // after the window's content has been rendered.
            this.Worker.DoWork += this.WorkerDoWork;
            this.Worker.ProgressChanged += this.WorkerProgressChanged;
            this.Worker.RunWorkerCompleted += this.WorkerCompleted;
            this.Worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a background thread. An exception thrown here is not raised to the caller;
        /// BackgroundWorker passes it to WorkerCompleted as e.Error. That is how the no-connection
        /// and failed-download cases reach the user.
        /// </summary>
        private void WorkerDoWork(object sender, DoWorkEventArgs e)
        {
            FrescoService.Services.UpdateService UpdateService = new FrescoService.Services.UpdateService();
            this.Worker.ReportProgress(0, "Preparing to Download Application");
            if (!UpdateService.Ping())
            {
                Log.Warn("No Internet connection");

                throw new InvalidOperationException("No Internet connection");
            }

            // Cancellation is checked only here and after the download. A CancelAsync during the
            // version lookup or the download takes effect only once that call returns.
            if (this.Worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            byte[] bytes;
            try
            {
                string currentZENROTROVersion = UpdateService.GetLatestVersion("Testing", "FrescoUpdater");
                bytes = UpdateService.GetProductRevision(
                    "Testing",
                    "FrescoUpdater",
                    currentZENROTROVersion);
            }
            catch (Exception ex)
            {
                bytes = null;
                Log.Warn(ex, $"Exception downloading updater");
                throw;
            }

            if (this.Worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            if (bytes != null)
            {
                // Overwrites any file already at this path; the 100% report follows only after a
                // successful write.
                File.WriteAllBytes(Path.Combine(Common.DefaultUpdateDirectory, "EldaLia.exe"), bytes);
                this.Worker.ReportProgress(100, "Application Downloaded");
            }
            else
            {
                Log.Warn("Error downloading updater");
                throw new InvalidOperationException("Error downloading updater");
            }
        }

        /// <summary>
        /// Runs on the UI thread when the worker was started from it, so the controls are set
        /// directly. For example, ReportProgress(100, "Application Downloaded") shows "100%" and
        /// fills the bar.
        /// </summary>
        private void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.progessMessage.Content = (string)e.UserState;
            this.progressPercentage.Content = e.ProgressPercentage + @"%";
            this.pbStatus.Value = e.ProgressPercentage;
            
            Log.Trace("File Progress " + e.ProgressPercentage + @"%");
        }

        /// <summary>
        /// Cancelled and failed runs both delete EldaLia.exe at the download path, including a file
        /// left by an earlier run. The window closes in every case.
        /// </summary>
        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                File.Delete(Path.Combine(Common.DefaultUpdateDirectory, "EldaLia.exe"));
                MessageBox.Show("Canceled By User", "Canceled", MessageBoxButton.OK, MessageBoxImage.Hand);
                Log.Info("Download canceled");
            }
            else if (e.Error != null)
            {
                File.Delete(Path.Combine(Common.DefaultUpdateDirectory, "EldaLia.exe"));
                MessageBox.Show("Download failed: " + e.Error.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Warn("Download failed " + e.Error.Message);
            }
            else
            {
                Log.Info("Download successful");
            }

            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Only requests cancellation; DoWork sees it at its next CancellationPending check.
            this.Worker.CancelAsync();
        }

        #region IDisposable Support

        /// <summary>
        /// The disposedValue flag makes repeated calls no-ops, so the worker is disposed at most
        /// once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.Worker.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
        #endregion
    }
}
