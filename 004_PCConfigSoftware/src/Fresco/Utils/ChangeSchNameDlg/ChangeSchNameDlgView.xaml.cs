/*
 * A WPF window that serves both as a prompt for a schedule name and as a general message box. The
 * caller sets Buttons to choose which of the four buttons appear, and each button handler stores a
 * MessageBoxResult in Result and closes the window. When the window loads, phrases in the
 * tbMessage text decide the layout: some messages hide the name box and clear its label, so the
 * dialog becomes a plain notice. Results also reach the rest of the program through shared static
 * state: OK writes the typed name to Utilities.ScheduleName, and the recurrence radio buttons
 * write Utilities.SpecialRecurrenceIndex.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Fresco.Utils.CustomDialog;

using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using GalaSoft.MvvmLight.Messaging;


namespace Fresco.Utils.ChangeSchNameDlg
{
    public partial class ChangeSchNameDlgView : Window
    {
        private MessageBoxButton _Buttons;
        private MessageBoxResult _Result;

        public ChangeSchNameDlgView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The setter applies the button visibility immediately, so the chosen layout takes effect
        /// as soon as the caller assigns a value.
        /// </summary>
        internal MessageBoxButton Buttons {
            get { return _Buttons; }
            set
            {
                _Buttons = value;
                SetButtonsVisibility();
            }
        }

        /// <summary>
        /// Result keeps the enum default, MessageBoxResult.None, until a button handler sets it, so
        /// closing the window any other way leaves it at None.
        /// </summary>
        internal MessageBoxResult Result {
            get { return _Result; }
            set { _Result = value; }
        }

        //-----------------------------------------------
        # region : Buttons


        internal void SetButtonsVisibility()
        {
            // Hidden keeps each button's layout space, so the visible buttons do not shift
            // position. A value that matches no case leaves the visibility that the XAML set.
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
                // YesNoCancel shows Cancel next to Yes and No and keeps OK hidden.
                case MessageBoxButton.YesNoCancel:

                    this.btnOk.Visibility = Visibility.Hidden;
                    this.btnCancel.Visibility = Visibility.Visible;
                    this.btnYes.Visibility = Visibility.Visible;
                    this.btnNo.Visibility = Visibility.Visible;

                    break;
            }
        }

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
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // A non-empty name is stored and the dialog closes with OK. An empty name keeps the
            // window open unless the message matches the check below.
            if (scheduleName.Text != "")
            {
                this.Result = MessageBoxResult.OK;
                Utilities.ScheduleName = scheduleName.Text;
                this.Close();
                
            }

            // For these notice messages OK closes the window without storing a name, so Result is
            // not set to OK when the name is empty.
            if (tbMessage.Text.Contains("A schedule needs at least one event") || tbMessage.Text.Contains("software version") || tbMessage.Text.Contains("No schedule to save") || tbMessage.Text.Contains("not found") || tbMessage.Text.Contains("is not supported") || tbMessage.Text.Contains("Please select") || tbMessage.Text.Contains("Scenes don't change color") || tbMessage.Text.Contains("doesn't support") || tbMessage.Text.Contains("geographic location") || tbMessage.Text.Contains("select an input first") || tbMessage.Text.Contains("Cannot set level for the selected input"))
            {
                this.Close();
            }

        }
        /// <summary>
        /// The sender is cast to RadioButton, so attaching this handler to any other control type
        /// throws InvalidCastException.
        /// </summary>
        private void AllCheckBoxes_CheckedChanged(object sender, EventArgs e)
        {

            if (((RadioButton)sender).IsChecked == true)
            {
                RadioButton colorImitatorRange = ((RadioButton)sender);
            }

        }

        #endregion
        //-----------------------------------------------


        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove moves the borderless window when its body is dragged. It is called only
            // while the left button is still down, because DragMove throws
            // InvalidOperationException otherwise.
            if (e.ButtonState == MouseButtonState.Pressed) this.DragMove();
        }

        private void Window_Deactivated(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Each recurrence option writes 0, 1 or 2 to the shared index as soon as its radio button
        /// is checked, whichever button later closes the dialog.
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

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The prompt label follows the message text. If the message contains both "Create" and
            // "Copy", the Copy prompt wins because it is assigned second.
            if (tbMessage.Text.Contains("Create"))
                scheduleNameTxt.Text = "Schedule Name:";
            if (tbMessage.Text.Contains("Copy"))
                scheduleNameTxt.Text = "Name the copied schedule:";

            // For these notice and confirmation messages the name entry is removed: the label is
            // cleared, the message moves to a fixed margin, and the text box is hidden.
            if (tbMessage.Text.Contains("software version") || tbMessage.Text.Contains("Remove this event") || tbMessage.Text.Contains("Delete") || tbMessage.Text.Contains("No schedule to save") || tbMessage.Text.Contains("Load schedule") || tbMessage.Text.Contains("not found") || tbMessage.Text.Contains("A schedule needs at least one event") || tbMessage.Text.Contains("ALL schedules on the Fresco station will be deleted") || tbMessage.Text.Contains("is not supported") || tbMessage.Text.Contains("Please select") || tbMessage.Text.Contains("Scenes don't change color") || tbMessage.Text.Contains("doesn't support") || tbMessage.Text.Contains("geographic location") || tbMessage.Text.Contains("select an input first") || tbMessage.Text.Contains("Cannot set level for the selected input"))
             {
                scheduleNameTxt.Text = "";
                 
                tbMessage.Margin = new System.Windows.Thickness(40, 30, 0, 0);
                scheduleName.Visibility = Visibility.Hidden;

                // Only the delete-all message also shows the warning element.
                if (tbMessage.Text.Contains("ALL schedules on the Fresco station will be deleted"))
                {
                    warning.Visibility = Visibility.Visible;
                }

            }

            
            // Focus goes to the name box on every load so the user can start typing at once.
            scheduleName.Focus();
            
        }
    
    }

}
