using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using Core;
using NLog;

namespace PC_Config_Software.Utility
{
    /// <summary>
    /// Every message is logged. Critical, Error and Warning also pop up unless SumarizeMessages is
    /// set, in which case non-Information messages are collected for DisplaySummarizedMessages
    /// instead.
    /// </summary>
    public static class ErrorHandler
    {
        //
        // these constants are returned from the core library if there's a problem.
        //
        public const uint IncompatibleVersion = 1;    // Command is incompatible, don't retry
        public const uint FileError = 2;    // file doesn't exist, doesn't have the right properties, etc.
        public const uint LibraryEntryMissingError = 3; // at least one library entry on a command doesn't exist in our database
        #region Static Constructors

        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();
        private static List<ErrorRecord> ErrorRecords { get; } = new List<ErrorRecord>();

        /// <summary>
        /// Records compare by ErrorType alone, and any record sorts after null.
        /// </summary>
        private class ErrorRecord : IComparable<ErrorRecord>
        {
            public string ErrorMessage { get; set; }
            public ErrorTypes ErrorType { get; set; }
            public TraceEventType EventType { get; set; }

            public int CompareTo(ErrorRecord other)
            {
                if (other == null) return 1;
                return ErrorType.CompareTo(other.ErrorType);
            }
        }
        /// <summary>
        /// While true, no pop-ups are shown and records accumulate until DisplaySummarizedMessages
        /// clears them.
        /// </summary>
        public static bool SumarizeMessages { get; set; }


        #endregion
        #region Methods

        /// <summary>
        /// Information and any unlisted TraceEventType, such as Start or Stop, are logged at Info
        /// level. The pop-up title comes from the ErrorTypes description.
        /// </summary>
        public static void ErrorMessage(string message, ErrorTypes errorType, string methodWithError = null,
            Exception e = null, TraceEventType eventType = TraceEventType.Error)
        {
            // Log
            switch (eventType) {
                case TraceEventType.Critical:
                    Log.Fatal(e, $"{errorType}: {message}");
                    break;
                case TraceEventType.Error:
                    Log.Error(e, $"{errorType}: {message}");
                    break;
                case TraceEventType.Warning:
                    Log.Warn(e, $"{errorType}: {message}");
                    break;
                case TraceEventType.Verbose:
                    Log.Trace(e, $"{errorType}: {message}");
                    break;
                default:
                    Log.Info(e, $"{errorType}: {message}");
                    break;
            }

            // Pop-up message (the box is WPF, in a method of its own, reached only when shown)
            if (eventType < TraceEventType.Information && !SumarizeMessages)
                ErrorMessage(message, errorType.GetDescription(), methodWithError, e, eventType);

            // Summary list
            if (SumarizeMessages && eventType != TraceEventType.Information) {
                // Information is never recorded. Verbose is recorded even though it never produces
                // a pop-up.
                var er = new ErrorRecord {
                    ErrorMessage = message,
                    ErrorType = errorType,
                    EventType = eventType
                };
                ErrorRecords.Add(er);
            }
        }

        /// <summary>
        /// All three branches report as Information, so grid data errors are only logged, never
        /// shown or summarized.
        /// </summary>
        public static void Core_DataGridView_ErrorHandler (
            object sender, 
            DataGridViewDataErrorEventArgs e
        )
        {
            // cast sender as DataGridView
            DataGridView dgv = sender as DataGridView;

            // If the sender is not a DataGridView, only the event args and sender are reported.
            if (dgv != null) {
                // check to make sure that the indexes are within a valid range
                if (
                    e.RowIndex > -1 && e.RowIndex < dgv.Rows.Count &&
                    e.ColumnIndex > -1 && e.ColumnIndex < dgv.ColumnCount
                ) {
                    // The cell is read only when both indexes fall inside the grid. The text lists
                    // column first, so column 2, row 5 reads "(2, 5)".
                    object erroneousData = 
                        dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                    ErrorMessage(
                        $"Unexpected data ({erroneousData}) in the data grid, " +
                        $"column in the grid (base 0) is " +
                        $"{dgv.Columns[e.ColumnIndex].Name} " +
                        $"({e.ColumnIndex}, {e.RowIndex})",
                        ErrorTypes.InvalidData,
                        MethodBase.GetCurrentMethod().Name,
                        e.Exception,
                        TraceEventType.Information
                    );
                } else {
                    ErrorMessage(
                        $"Unexpected data ({e}) in the data grid",
                        ErrorTypes.InvalidData,
                        MethodBase.GetCurrentMethod().Name,
                        e.Exception,
                        TraceEventType.Information
                    );
                }
            } else {
                ErrorMessage(
                    $"Unexpected error in DataGridView ({e}): {sender} ",
                    ErrorTypes.InvalidData,
                    MethodBase.GetCurrentMethod().Name,
                    e.Exception,
                    TraceEventType.Information
                );
            }
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Displays a list of messages received this execution.
        /// </summary>
        public static void DisplaySummarizedMessages()
        {
            // Messages are shown in the order they arrived, not sorted.
            if (ErrorRecords.Count > 0) {
                var joinedMessages =
                    string.Join(Environment.NewLine, ErrorRecords.Select(x => x.ErrorMessage));
                ShowSummary(joinedMessages);
            }

            // The list is cleared even when nothing was shown, so the next batch starts empty.
            // SumarizeMessages is left unchanged.
            ErrorRecords.Clear();
        }
        static void ShowSummary(string joinedMessages)
        {
            System.Windows.MessageBox.Show(joinedMessages, "Error Summary", System.Windows.MessageBoxButton.OK,
                MessageBoxImage.Hand);
        }

        /// <summary>
        /// This method displays a dialog box with the error.  This is the last stop for the error, and
        /// the title of the dialog box.
        /// </summary>
        /// <param name="message">Message information sent back</param>
        /// <param name="title">Title of the error dialog box</param>
        /// <param name="methodWithError">Method in PC_Config_Software Solution where the problem occures</param>
        /// <param name="e">Exception</param>
        /// <param name="eventType">TraceEvenType</param>
        static void ErrorMessage(string message, string title, string methodWithError, Exception e, TraceEventType eventType)
        {
            // display error package to user
            if (eventType < TraceEventType.Information && !SumarizeMessages) {
                // The method name is shown only when there is no exception; otherwise the
                // exception message takes its place. Invoke runs the box on the UI thread and
                // blocks until it closes. With no current WPF Application, nothing is shown.
                var errorString = e == null
                    ? $"{message}\r\nModule {methodWithError}."
                    : $"{message}\r\nError ({e.Message})";

                //Hack to work around us calling from a non-UI thread
                // https://stackoverflow.com/questions/9582282/show-messagebox-in-wpf-from-different-thread
                System.Windows.Application.Current?.Dispatcher?.Invoke(() =>
                    System.Windows.MessageBox.Show(errorString, title, System.Windows.MessageBoxButton.OK,
                        MessageBoxImage.Hand)
                );
            }
        }
        #endregion
    }

    /// <summary>
    /// Collection that add elements to a position following the ascending order of its type
    /// </summary>
    /// <typeparam name="T">Type of object</typeparam>
    public class SortList<T> : List<T> where T : IComparable<T>
    {
        // Intentionally hiding List<T>.Add so that we can ensure members added to the collection
        // are in the correct order.
        public new void Add(T item)
        {
            // Ordering holds only for calls through a SortList<T> reference. Add via List<T> or
            // IList<T> reaches the hidden base method. Items larger than the last one are appended
            // without searching.
            if (Count == 0) {
                base.Add(item);
            } else if (item.CompareTo(this[Count - 1]) > 0) {
                base.Add(item);
            } else {
                // Here item <= this[hi]. The loop narrows low..hi to adjacent indexes. Example:
                // with [1,3,5], adding 4 gives mid 1, low becomes 1, and it is inserted at 2,
                // giving [1,3,4,5].
                int low = 0;
                int hi = Count - 1;
                while (hi - low > 1) {
                    int mid = low + (hi - low) / 2;
                    int result = item.CompareTo(this[mid]);
                    if (result == 0) {
                        // An equal item is inserted before the existing equal one.
                        Insert(mid, item);
                        return;
                    }

                    if (result < 0) {
                        hi = mid;
                    } else {
                        low = mid;
                    }
                }

                // When Count is 1, low equals hi equals 0, the loop is skipped, and the item goes
                // in front.
                if (item.CompareTo(this[low]) <= 0) {
                    Insert(low, item);
                } else {
                    Insert(low + 1, item);
                }
            }
        }
    }
}
