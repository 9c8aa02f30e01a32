/*
 * A WPF dialog that collects a special day's name, date and recurrence and writes them into static
 * fields on Utilities, where other code can read them after the window closes. daydate_TextChanged
 * checks the free-text date live: it colours the box red on bad input and switches the annual and
 * one-time radios by counting slashes. btnOk_Click repeats the checks before closing. Picking a
 * holiday from the button's context menu puts the form in holiday mode: ContextMenu_Closed fills
 * the name and dates from HolidayData and hides the date box, so OK takes the holiday branch
 * instead. Result records which button closed the window, and Buttons decides which buttons are
 * shown.
 */
using PC_Config_Software.Utility;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

namespace Fresco.Utils.CustomDialog
{
    public partial class AddSpecialDayView : Window
    {
        private MessageBoxButton _Buttons;
        /// <summary>
        /// Stays at MessageBoxResult.None if the window is closed without one of the four buttons.
        /// </summary>
        private MessageBoxResult _Result;
        public AddSpecialDayView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assigning this immediately re-runs SetButtonsVisibility, so it must be set after
        /// InitializeComponent has created the button controls; the constructor guarantees that.
        /// </summary>
        internal MessageBoxButton Buttons
        {
            get { return _Buttons; }
            set
            {
                _Buttons = value;
                SetButtonsVisibility();
            }
        }
        internal MessageBoxResult Result
        {
            get { return _Result; }
            set { _Result = value; }
        }
        /// <summary>
        /// Uses Hidden rather than Collapsed, so hidden buttons still take their layout space. Any
        /// other enum value leaves every button as it was.
        /// </summary>
        internal void SetButtonsVisibility()
        {
            switch (_Buttons)
            {

                case MessageBoxButton.OK:
                    this.btnOk.Visibility = Visibility.Visible;
                    this.btnCancel.Visibility = Visibility.Hidden;
                    this.btnYes.Visibility = Visibility.Hidden;
                    this.btnNo.Visibility = Visibility.Hidden;
                    break;

                case MessageBoxButton.OKCancel:
                    this.btnOk.Visibility = Visibility.Visible;
                    this.btnCancel.Visibility = Visibility.Visible;
                    this.btnYes.Visibility = Visibility.Hidden;
                    this.btnNo.Visibility = Visibility.Hidden;
                    break;

                case MessageBoxButton.YesNo:
                    this.btnOk.Visibility = Visibility.Hidden;
                    this.btnCancel.Visibility = Visibility.Hidden;
                    this.btnYes.Visibility = Visibility.Visible;
                    this.btnNo.Visibility = Visibility.Visible;

                    break;

                case MessageBoxButton.YesNoCancel:
                    this.btnOk.Visibility = Visibility.Hidden;
                    this.btnCancel.Visibility = Visibility.Visible;
                    this.btnYes.Visibility = Visibility.Visible;
                    this.btnNo.Visibility = Visibility.Visible;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Each button handler stores its result before closing, so the caller can read Result once
        /// the window has closed.
        /// </summary>
        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Yes;
            this.Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.No;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Cancel;
            // Clearing the schedule selection means code that inspects comSchedule after a cancel
            // sees nothing selected.
            this.comSchedule.SelectedItem = null;
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.OK;
            // The name is stored even when validation below fails and the window stays open.
            Utilities.SpecialNameOfDay = dayname.Text;
            // The date is copied only in free-date mode; in holiday mode SpecialDateOfDay keeps
            // whatever value it held before.
            if (daydate.Visibility == Visibility.Visible)
            {
                Utilities.SpecialDateOfDay = daydate.Text;
            }

            // With no schedule selected, OK only stores the fields above and the window stays
            // open.
            if (comSchedule.SelectedItem != null)
            {
                try
                {
                    if (daydate.Visibility == Visibility.Visible)
                    {
                        // All three must be set, and -1 is rejected; None_Checked,
                        // One_Time_Checked or Yearly_Checked normally supply the index. If any is
                        // missing, nothing happens and the box keeps its colour.
                        if ((Utilities.SpecialNameOfDay != "") && (Utilities.SpecialDateOfDay != "") && (Utilities.SpecialRecurrenceIndex != -1))
                        {
                            // Slashes are stripped before the digit test: "12/25" becomes "1225"
                            // and passes, while "12-25" fails and turns the box red.
                            if (!IsDigitsOnly(Utilities.SpecialDateOfDay.Replace("/", "")))
                            {
                                this.daydate.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                                return;
                            }
                            else
                            {
                                string[] arr = Utilities.SpecialDateOfDay.Split(new string[] { "/" }, StringSplitOptions.None);
                                // A date with no slash, such as "1225", splits into one element
                                // and is marked red.
                                if (arr.Length > 1)
                                {
                                    DateTime Value;
                                    // DateTime.TryParse uses the current culture's date order, so
                                    // an impossible date such as "2/30" fails here and turns the
                                    // box red.
                                    if (DateTime.TryParse((Utilities.SpecialDateOfDay), out Value))
                                    {
                                        if (arr.Length > 2)
                                        {
                                            // With a year part, the window closes only for a year
                                            // between 1900 and 3000, so "12/25/1850" turns red.
                                            // The length limit keeps Convert.ToInt64 within range.
                                            if ((arr[2] != "") && (arr[2].Length <= 4))
                                            {
                                                if ((Convert.ToInt64(arr[2]) <= 3000) && (Convert.ToInt64(arr[2]) >= 1900))
                                                {
                                                    this.Close();
                                                }
                                                else
                                                {
                                                    this.daydate.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Exactly one slash means month/day with no year,
                                            // which is accepted as a yearly date.
                                            this.Close();
                                        }
                                    }
                                    else
                                    {
                                        this.daydate.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                                    }
                                }
                                else
                                {
                                    this.daydate.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Holiday mode: daydateHoliday has been filled with the holiday's dates by
                        // ContextMenu_Closed.
                        if ((Utilities.SpecialNameOfDay != "") && daydateHoliday.Text != "")
                        {
                            // Holidays with a fixed calendar date get 2, the same value
                            // Yearly_Checked stores. Those whose date moves from year to year get
                            // 1, the same as One_Time_Checked. A name not listed keeps the current
                            // index.
                            switch (Utilities.SpecialNameOfDay)
                            {
                                case "New Year's Eve":
                                    Utilities.SpecialRecurrenceIndex = 2;
                                    break;
                                case "New Year's Day":
                                    Utilities.SpecialRecurrenceIndex = 2;
                                    break;
                                case "Martin Luther King Day":
                                    Utilities.SpecialRecurrenceIndex = 1;
                                    break;
                                case "Valentine's Day":
                                    Utilities.SpecialRecurrenceIndex = 2;
                                    break;
                                case "Presidents Day":
                                    Utilities.SpecialRecurrenceIndex = 1;
                                    break;
                                case "St. Patrick's Day":
                                    Utilities.SpecialRecurrenceIndex = 2;
                                    break;
                                case "Easter":
                                    Utilities.SpecialRecurrenceIndex = 1;
                                    break;
                                case "Good Friday":
                                    Utilities.SpecialRecurrenceIndex = 1;
                                    break;
                                case "Memorial Day":
                                    Utilities.SpecialRecurrenceIndex = 1;
                                    break;
                                case "Independence Day":
                                    Utilities.SpecialRecurrenceIndex = 2;
                                    break;
                                case "Labor Day":
                                    Utilities.SpecialRecurrenceIndex = 1;
                                    break;
                                case "Columbus Day":
                                    Utilities.SpecialRecurrenceIndex = 1;
                                    break;
                                case "Halloween":
                                    Utilities.SpecialRecurrenceIndex = 2;
                                    break;
                                case "Veterans Day":
                                    Utilities.SpecialRecurrenceIndex = 2;
                                    break;
                                case "Thanksgiving Day":
                                    Utilities.SpecialRecurrenceIndex = 1;
                                    break;
                                case "Christmas Day":
                                    Utilities.SpecialRecurrenceIndex = 2;
                                    break;
                            }
                            // The display text is "Annual" for every holiday, whatever index was
                            // chosen above.
                            Utilities.RecurrenceIndexDisp = "Annual";
                            this.Close();
                        }
                    }
                }
                catch (InvalidCastException p)
                {
                ErrorHandler.ErrorMessage("Error converting type is invalid.", ErrorTypes.FileError, (MethodBase.GetCurrentMethod()).Name, p, TraceEventType.Error);
                }

            }
        }
        #region events
        private void AllCheckBoxes_CheckedChanged(object sender, System.EventArgs e)
        {
            if (((RadioButton)sender).IsChecked == true)
            {
                RadioButton current = ((RadioButton)sender);
            }
        }
        /// <summary>
        /// DragMove needs the left button to be down, which is why ButtonState is checked first.
        /// This lets the borderless window be dragged from anywhere on its surface.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }
        private void Window_Deactivated(object sender, System.EventArgs e)
        {
        }
        /// <summary>
        /// These three handlers store the radio choice in the shared index that the free-date check
        /// in btnOk_Click requires to be other than -1.
        /// </summary>
        private void None_Checked(object sender, RoutedEventArgs e)
        {
            Utilities.SpecialRecurrenceIndex = 0;
        }

        private void One_Time_Checked(object sender, RoutedEventArgs e)
        {
            Utilities.SpecialRecurrenceIndex = 1;
        }

        private void Yearly_Checked(object sender, RoutedEventArgs e)
        {
            Utilities.SpecialRecurrenceIndex = 2;
        }
        #endregion
        /// <summary>
        /// Classifies the text by slash count and colours it as it is typed. No slash gives the
        /// neutral Gainsboro colour. One slash means month/day, checks annual, and turns red when
        /// the month is over 12. Two slashes means month/day/year, checks one-time, hides annual,
        /// and turns red when the day is over 31. One-time is enabled only with exactly two
        /// slashes.
        /// </summary>
        private void daydate_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Uses the sender rather than the field of the same name, so the local variable
            // shadows it for the rest of the method.
            TextBox daydate = (sender as TextBox);
            try
            {

                if (Regex.Matches(daydate.Text, "/").Count == 0)
                {
                    daydate.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Gainsboro);
                }

                if (Regex.Matches(daydate.Text, "/").Count == 2)
                {
                    this.Onetime.IsEnabled = true;
                }
                else
                {
                    this.Onetime.IsEnabled = false;
                }
                // Any character other than a digit or slash, including a space, turns the box red
                // and skips the month and day checks below.
                if (!IsDigitsOnly(daydate.Text.Replace("/", "")))
                {
                    daydate.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                }
                else
                {
                    if (Regex.Matches(daydate.Text, "[a-zA-Z]").Count == 0)
                    {
                        if (Regex.Matches(daydate.Text, "/").Count == 1)
                        {
                            string[] arr = daydate.Text.Split(new string[] { "/" }, StringSplitOptions.None);
                            // An empty first part such as "/5" skips the month check, so the
                            // colour set earlier is kept. The four-character limit keeps
                            // Convert.ToInt64 small.
                            if ((arr.Length != 0) && arr[0] != "" && (arr[0].Length <= 4))
                            {
                                // For example "13/5" gives 13, which is over 12, so the text turns
                                // red.
                                if (Convert.ToInt64(arr[0]) > 12)
                                {
                                    daydate.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                                }
                                else
                                {
                                    daydate.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Gainsboro);
                                }
                            }
                            // One slash means no year was given, so the date is treated as
                            // recurring yearly.
                            this.annual.IsChecked = true;

                        }
                        else
                        {
                            this.annual.IsChecked = false;
                        }

                        // A year is present, so only a one-time date makes sense and the annual
                        // option is hidden.
                        if (Regex.Matches(daydate.Text, "/").Count == 2)
                        {
                            this.annual.Visibility = Visibility.Hidden;
                            this.Onetime.IsChecked = true;
                            string[] arr = daydate.Text.Split(new string[] { "/" }, StringSplitOptions.None);
                            if ((arr.Length > 1) && arr[1] != "" && (arr[1].Length <= 4))
                            {
                                // For example "1/40/1" gives a day of 40, which is over 31, so the
                                // text turns red.
                                if (Convert.ToInt64(arr[1]) > 31)
                                {
                                    daydate.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                                }
                                else
                                {
                                    daydate.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Gainsboro);
                                }
                            }
                        }
                        else
                        {
                            // With any other slash count the annual option comes back and one-time
                            // is cleared.
                            this.annual.Visibility = Visibility.Visible;
                            this.Onetime.IsChecked = false;
                        }
                    }
                    else
                    {

                        daydate.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                    }
                }
            }
            catch (InvalidCastException p)
            {
               ErrorHandler.ErrorMessage("Error converting type is invalid.", ErrorTypes.FileError, (MethodBase.GetCurrentMethod()).Name, p, TraceEventType.Error);
            }
        }
        /// <summary>
        /// Accepts only ASCII '0' to '9', so digits from other scripts are rejected. An empty
        /// string returns true, so a bare "/" passes once the slash is stripped.
        /// </summary>
        private static bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the button's context menu directly below it on a normal click, not only on a right
        /// click.
        /// </summary>
        private void addHoliday_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsEnabled = true;

            (sender as Button).ContextMenu.PlacementTarget = (sender as Button);
            (sender as Button).ContextMenu.Placement = PlacementMode.Bottom;
            (sender as Button).ContextMenu.IsOpen = true;
        }
        #region events
        private void comSchedule_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// A nonempty ContextMenuHoliday switches the form to holiday mode. The name becomes
        /// read-only, annual is forced on, one-time is hidden and disabled, and the free date box
        /// is hidden. Hiding the date box is what sends btnOk_Click down its holiday branch.
        /// </summary>
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            if (Utilities.ContextMenuHoliday != "")
            {
                this.dayname.Text = Utilities.ContextMenuHoliday; ;
                dayname.IsReadOnly = true;
                this.annual.Visibility = System.Windows.Visibility.Visible;
                this.Onetime.Visibility = System.Windows.Visibility.Hidden;
                this.annual.IsChecked = true;
                Onetime.IsEnabled = false;
                // Cleared first so that choosing a second holiday replaces the earlier date list
                // instead of appending to it.
                this.daydateHoliday.Text = "";
                daydateHoliday.Visibility = Visibility.Visible;
                // HolidayData.Getdates is indexed by the holiday name, and each returned date is
                // appended as " date. ", so the box shows every date in one line.
                foreach (string date in HolidayData.Getdates()[Utilities.ContextMenuHoliday])
                {
                    daydateHoliday.Text += " " + date + ". ";
                }
                daydateHoliday.IsReadOnly = true;
                daydate.Visibility = Visibility.Hidden;
            }
        }
                #endregion 
    }
}
