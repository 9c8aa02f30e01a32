/*
 * Supplies a fixed id-to-name table of holidays, a command that records the chosen holiday into
 * the shared Utilities.ContextMenuHoliday field, and a message-box replacement built on
 * AddSpecialDayView. The command stores whatever parameter its source passes, so a menu item bound
 * to it leaves the selected value there for other code to read. Show opens the view without
 * blocking for OK and returns None; for any other button set it waits for the view to close and
 * returns the view's Result.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Fresco.Utils.CustomDialog
{
     // Holiday collection helper class
    public static class CollectionData
    {
        #region choices holidays
        /// <summary>
        /// Builds a new dictionary on each call, so a caller can change its copy without affecting
        /// others; keys run from 1 to 16.
        /// </summary>
        public static System.Collections.Generic.Dictionary<int, string> GetChoices()
        {
            return new System.Collections.Generic.Dictionary<int, string>()
                    {
                        { 1, "New Year's Eve" },
                        { 2, "New Year's Day" },
                        { 3, "Martin Luther King Day" },
                        { 4, "Valentine's Day" },
                        { 5, "Presidents Day" },
                        { 6, "St. Patrick's Day" },
                        { 7, "Easter" },
                        { 8, "Good Friday" },
                        { 9, "Memorial Day" },
                        { 10, "Independence Day" },
                        { 11, "Labor Day" },
                        { 12, "Columbus Day" },
                        { 13, "Halloween" },
                        { 14, "Veterans Day" },
                        { 15, "Thanksgiving Day" },
                        { 16, "Christmas Day" },
                    };
        }
        #endregion
    }

    // ICommand implementation for Holiday events
    public class HolidayCommand : ICommand
    {
        #region ICommand Members and Events
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Never raised here, because CanExecute returns true in every case.
        /// </summary>
        public event EventHandler CanExecuteChanged;
        public void Execute(object parameter)
        {
            // A null parameter is stored as the text "null", so this path never leaves a null in
            // ContextMenuHoliday.
            Utilities.ContextMenuHoliday = (parameter ?? "null").ToString();
        }
        #endregion
    }

    public class schedulerMessageBox
{
        public static MessageBoxResult Show(string message)
        {
            return Show(message, string.Empty, MessageBoxButton.OK);
        }
        public static MessageBoxResult Show(string message, string caption)
        {
            return Show(message, caption, MessageBoxButton.OK);
        }
        public static MessageBoxResult Show(string message, string caption, MessageBoxButton buttons)
        {
            MessageBoxResult res = MessageBoxResult.None;

            AddSpecialDayView dlg = new AddSpecialDayView();
            dlg.Title = caption;
            dlg.tbMessage.Text = message;
            dlg.Buttons = buttons;
            // OK-only messages don't block, so res stays None; for example, Show("Saved") returns
            // None at once.
            if (buttons == MessageBoxButton.OK)
            {
                dlg.Show();
            }
            else
            {
                dlg.ShowDialog();
                // Result is read after ShowDialog returns, once the view has closed.
                res = dlg.Result;
            }

            return res;
        }
    }
}
