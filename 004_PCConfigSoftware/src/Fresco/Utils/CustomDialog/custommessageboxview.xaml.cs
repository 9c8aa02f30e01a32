/*
 * Runs a message-box-style window that also collects a special day's name, a slash-separated date
 * and a recurrence choice, and writes them into static Utilities fields. Setting Buttons decides
 * which buttons are visible. Each click handler records a MessageBoxResult in Result and closes
 * the window, so a caller reads Result after the window has closed. The date box is checked as the
 * user types: its text turns red for a bad month or day part, and it switches between the annual
 * and one-time options by how many slashes it holds.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using PC_Config_Software.Utility;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Controls;
using System.Diagnostics;

namespace Fresco.Utils.CustomDialog
{
    /// <summary>
    /// Interaction logic for CustomMessageBoxView.xaml
    /// </summary>
    public partial class CustomMessageBoxView : Window
    {
        /// <summary>
        /// Backing field for Buttons; it is read only by SetButtonsVisibility.
        /// </summary>
        private MessageBoxButton _Buttons;
        /// <summary>
        /// Holds the button the user chose. It stays at the enum default, None, if the window
        /// closes without a button click.
        /// </summary>
        private MessageBoxResult _Result;

        public CustomMessageBoxView()
        {
            InitializeComponent();
        }
 
        internal MessageBoxButton Buttons
        {
            get
            {
                return _Buttons;
            }
            set
            {
                _Buttons = value;
                // Visibility is recomputed on every assignment, so setting Buttons again updates
                // the window at once.
                SetButtonsVisibility();
            }
        }
        internal MessageBoxResult Result
        {
            get
            {
                return _Result;
            }
            set
            {
                _Result = value;
            }
        }
        /// <summary>
        /// Each of the four MessageBoxButton values shows exactly its own buttons and collapses the
        /// rest. For example, YesNoCancel shows Yes, No and Cancel and hides OK.
        /// </summary>
        internal void SetButtonsVisibility()
        {
            switch( this._Buttons )
            {
                case MessageBoxButton.OK:
                    btnOk.Visibility = System.Windows.Visibility.Visible;
                    btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                    btnYes.Visibility = System.Windows.Visibility.Collapsed;
                    btnNo.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    btnOk.Visibility = System.Windows.Visibility.Visible;
                    btnCancel.Visibility = System.Windows.Visibility.Visible;
                    btnYes.Visibility = System.Windows.Visibility.Collapsed;
                    btnNo.Visibility = System.Windows.Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNo:
                    btnOk.Visibility = System.Windows.Visibility.Collapsed;
                    btnCancel.Visibility = System.Windows.Visibility.Collapsed;
                    btnYes.Visibility = System.Windows.Visibility.Visible;
                    btnNo.Visibility = System.Windows.Visibility.Visible;
                    break;
                case MessageBoxButton.YesNoCancel:
                    btnOk.Visibility = System.Windows.Visibility.Collapsed;
                    btnCancel.Visibility = System.Windows.Visibility.Visible;
                    btnYes.Visibility = System.Windows.Visibility.Visible;
                    btnNo.Visibility = System.Windows.Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// The Yes, No and Cancel handlers only record their result and close; they do no
        /// validation.
        /// </summary>
        private void btnYes_Click( object sender, RoutedEventArgs e )
        {
            this.Result =  MessageBoxResult.Yes;
            this.Close();
        }

        private void btnNo_Click( object sender, RoutedEventArgs e )
        {
            this.Result = MessageBoxResult.No;
            this.Close();
        }

        private void btnCancel_Click( object sender, RoutedEventArgs e )
        {
            this.Result = MessageBoxResult.Cancel;
            this.Close();
        }

        private void btnOk_Click( object sender, RoutedEventArgs e )
        {
            // Result and the Utilities values are assigned before validation, so they hold the
            // entered text even when validation keeps the window open.
            this.Result = MessageBoxResult.OK;
            Utilities.SpecialNameOfDay = dayname.Text;
            Utilities.SpecialDateOfDay = daydate.Text;
            try
            {
                // If the name or date is empty, or the recurrence index is still -1, nothing
                // further runs and the window stays open without any red marking.
                if (Utilities.SpecialNameOfDay != "" && Utilities.SpecialDateOfDay != "" && Utilities.SpecialRecurrenceIndex != -1)
                {
                    // Only digits and slashes pass this check; for example, "12-25-2024" goes
                    // straight to the red branch.
                    if ((IsDigitsOnly(Utilities.SpecialDateOfDay.Replace("/", ""))))
                    {

                        string[] delimiters = { "/" };
                        string[] words = Utilities.SpecialDateOfDay.Split(delimiters, StringSplitOptions.None);
                        DateTime myDate;
                        // The whole text must also parse as a DateTime under the current culture,
                        // so an all-digit text such as "13/45" can still be rejected here.
                        if (!DateTime.TryParse(Utilities.SpecialDateOfDay, out myDate))
                        {
                            daydate.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                            return;
                        }
                        // With two slashes the third part is the year. "12/25/2024" splits into
                        // 12, 25 and 2024, and it closes because 2024 lies in 1900 to 3000.
                        // "12/25/1800" turns red and stays open. An empty or
                        // longer-than-four-digit year neither closes nor turns red.
                        if (words.Length > 2)
                        {
                            if (words[2] != "" && words[2].Length <= 4)
                            {
                                // The part has at most four digits, so Convert.ToInt64 cannot
                                // overflow here.
                                if (Convert.ToInt64(words[2]) <= 3000 && Convert.ToInt64(words[2]) >= 1900)
                                {
                                    this.Close();
                                    return;
                                }
                                else
                                    daydate.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                            }
                        }
                        else
                        {
                            // Zero or one slash, as in "12/25", closes without any year check once
                            // TryParse has succeeded.
                            this.Close();
                            return;
                        }
                    }
                    else
                    {
                        daydate.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                        return;
                    }
                }

            }
            catch (InvalidCastException excep)
            {
                ErrorHandler.ErrorMessage("Error converting type is invalid.", ErrorTypes.FileError,
                                            MethodBase.GetCurrentMethod().Name, excep, TraceEventType.Error);
            }
        }

        private void AllCheckBoxes_CheckedChanged( object sender, EventArgs e )
        {
            if (((RadioButton)sender).IsChecked == true)
            {
                RadioButton changed = (RadioButton)sender;
            }
        }

        /// <summary>
        /// DragMove needs the left button held down, so this check guards the call. It lets the
        /// user move the window by dragging anywhere on it.
        /// </summary>
        private void Window_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            if( e.ButtonState == MouseButtonState.Pressed )
            {
                this.DragMove();
            }
        }

        private void Window_Deactivated( object sender, EventArgs e )
        {
        }

        /// <summary>
        /// These handlers map the recurrence options to indexes 0, 1 and 2. btnOk_Click will not
        /// close while the index is -1.
        /// </summary>
        private void None_Checked( object sender, RoutedEventArgs e )
        {
            Utilities.SpecialRecurrenceIndex = 0;
        }
        private void One_Time_Checked( object sender, RoutedEventArgs e )
        {
            Utilities.SpecialRecurrenceIndex = 1;
        }

        private void Yearly_Checked( object sender, RoutedEventArgs e )
        {
            Utilities.SpecialRecurrenceIndex = 2;
        }

        /// <summary>
        /// Validates the date text as it is typed. The number of slashes picks which part is
        /// checked and which recurrence option applies. The month is checked only while there is
        /// one slash, and the day only once there are two.
        /// </summary>
        private void daydate_TextChanged(object sender, TextChangedEventArgs e)
        {
            string[] delimiters = { "/" };
            string[] words;
            TextBox tb = (TextBox)sender;
            try
            {
                if (Regex.Matches(tb.Text, "/").Count == 0)
                {
                    // With no slash yet, earlier red marking is cleared.
                    tb.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Gainsboro);
                }
                if (Regex.Matches(tb.Text, "/").Count == 2)
                {
                    // The one-time option can be chosen only for a full month/day/year entry.
                    Onetime.IsEnabled = true;
                }
                else
                {
                    Onetime.IsEnabled = false;
                }
                // IsDigitsOnly is true for an empty string, so clearing the box reaches the slash
                // checks below.
                if (IsDigitsOnly(tb.Text.Replace("/", "")))
                {
                    if (Regex.Matches(tb.Text, "[a-zA-Z]").Count == 0)
                    {

                        if (Regex.Matches(tb.Text, "/").Count == 1)
                        { 
                         words = tb.Text.Split(delimiters, StringSplitOptions.None);
                         if (words.Length > 0 && words[0] != "" && words[0].Length <= 4 )
                         {
                             // For example, "13/5" turns red because 13 > 12, while "12/" leaves
                             // words[1] empty and stays gray. The annual option is checked in both
                             // cases.
                             if (Convert.ToInt64(words[0]) > 12)
                             {

                                 tb.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);

                             }
                             else
                                 tb.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Gainsboro);
                         }
                         annual.IsChecked = true;
                        }
                        else
                         annual.IsChecked = false;
                        // A second slash means a full date. Annual is hidden and one-time is
                        // chosen, and the middle part is checked as the day, so "12/32/" turns
                        // red.
                        if (Regex.Matches(tb.Text, "/").Count == 2)
                        {
                            annual.Visibility = System.Windows.Visibility.Hidden;                            
                            Onetime.IsChecked = true;
                            words = tb.Text.Split(delimiters, StringSplitOptions.None);
                            if (words.Length > 1 && words[1] != "" && words[1].Length <= 4)
                            {
                                if (Convert.ToInt64(words[1]) > 31)
                                {

                                    tb.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);

                                }
                                else
                                    tb.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Gainsboro);
                            }
                        }
                        else
                        { annual.Visibility = System.Windows.Visibility.Visible;
                        // With fewer than two slashes, the annual option is shown again and
                        // one-time is unchecked.
                        Onetime.IsChecked = false;
                        }
                    }
                    else
                    {
                        tb.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                    }
                }
                else
                {
                    // Any character other than a digit or slash turns the text red.
                    tb.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Red);
                }
            }
            catch (InvalidCastException excep)
            {
                ErrorHandler.ErrorMessage("Error converting invalid type.", ErrorTypes.FileError,
                                            MethodBase.GetCurrentMethod().Name, excep, TraceEventType.Error);
            }
        }

        /// <summary>
        /// Accepts only ASCII '0' through '9'. An empty string returns true because the loop never
        /// runs.
        /// </summary>
        static bool IsDigitsOnly(string str)
        {
            foreach (char c in str)
            {
                if (c < '0' || c > '9')
                    return false;
            }
            return true;
        }
    }
}
