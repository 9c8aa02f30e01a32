/*
 * Holds the title, whether cancelling is allowed and the changing progress texts of the download
 * dialog; both progress setters use Set, which raises PropertyChanged only when the value differs.
 */
using GalaSoft.MvvmLight;

namespace EldaLia.NetworkOps.ViewModel
{
    /// <summary>
    /// The texts the firmware download dialog shows while it runs.
    /// </summary>
    public class DownloadFirmwareDialogViewModel : ViewModelBase
    {
        private string progressMessage;
        private string progressPercentage;

        public DownloadFirmwareDialogViewModel(string title, bool canCancel)
        {
            Title = title;
            CanCancel = canCancel;
        }

        public string Title { get; }

        public bool CanCancel { get; }

        public string ProgressMessage
        {
            get => progressMessage;
            set => Set(ref progressMessage, value);
        }

        /// <summary>
        /// Kept as text, so callers format the percentage themselves.
        /// </summary>
        public string ProgressPercentage
        {
            get => progressPercentage;
            set => Set(ref progressPercentage, value);
        }
    }
}
