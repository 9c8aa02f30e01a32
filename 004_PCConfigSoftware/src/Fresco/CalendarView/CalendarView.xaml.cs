/*
 * Hosts a month calendar with month and year pickers and a list of events for the chosen day.
 * Changing either combo box rebuilds the calendar grid through RefreshCalendar, which always
 * starts at the first of the chosen month. Date selection in the calendar flows back through its
 * ExecuteMethod event into FindSelectedDate, which shows the date and re-filters the event list.
 * The schedule button opens the CalendarChangeSch dialog for the selected date. It then raises
 * this control's own ExecuteMethod, rebuilds the grid and marks the shared main document dirty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Input;
using Fresco.Utils.CalendarChangeSch;
using Fresco.Utils.ViewModel;
using Fresco.Utils;
using PC_Config_Software.App;


namespace Fresco.CalendarView
{
    /// <summary>
    /// Interaction logic for CalendarView.xaml
    /// </summary>
    public partial class CalendarView : UserControl
    {
        /// <summary>
        /// Shared document object; ChangSchButton_Click sets its Dirty flag after the schedule
        /// dialog closes.
        /// </summary>
        private MainDocumentClass mainDocument_Calendar;

        public CalendarView(MainDocumentClass mainDocument)
        {
            mainDocument_Calendar = mainDocument;
            this.InitializeComponent();

            // Each date pick in the calendar updates the selected-date text box and refreshes the
            // event list.
            calendar.ExecuteMethod += new System.EventHandler(FindSelectedDate);

            // configure combo with month data (for display)
            List<string> months = new List<string>() { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
            cboMonth.ItemsSource = months;

            // configure combo with year data
            for (int i = 0; i < Utilities.NumberOfYears; i++)
            {
                // Years run from the current year upward, one per entry, for
                // Utilities.NumberOfYears entries; RefreshCalendar casts the selected item back to
                // int.
                cboYear.Items.Add(DateTime.Today.AddYears(i).Year);
            }

            // Today's month name is formatted in the current culture; if it matches no entry in
            // the English list, no month is selected and RefreshCalendar returns early until the
            // user picks one.
            cboMonth.SelectedItem = (from w in months where w == DateTime.Today.ToString("MMMM") select w).FirstOrDefault();
            cboYear.SelectedItem = DateTime.Today.Year;

            // wire up refresh of calendar when they drop downs are changed
            // note: using anonymous functions for clarity
            cboMonth.SelectionChanged += (object o, SelectionChangedEventArgs e) => { RefreshCalendar(); };
            // These handlers are attached after the initial selections, so setting those
            // selections does not trigger a rebuild here.
            cboYear.SelectionChanged += (object o, SelectionChangedEventArgs e) => { RefreshCalendar(); };
        }

        /// <summary>
        /// Builds the grid for the first day of the selected month and year; for example, "March"
        /// sits at index 2, so the month is 3.
        /// </summary>
        private void RefreshCalendar()
        {
            if (cboYear.SelectedItem == null) return;
            if (cboMonth.SelectedItem == null) return;

            int year = (int)cboYear.SelectedItem;
            int month = cboMonth.SelectedIndex + 1;

            DateTime targetDate = new DateTime(year, month, 1);
            calendar.BuildCalendar(targetDate);
        }

        /// <summary>
        /// Re-runs the default collection view over the event list so its filtering and sorting
        /// reflect the current day; the null check covers a list with no source.
        /// </summary>
        public void Refresh()
        {
            System.ComponentModel.ICollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView(eventListView.ItemsSource);
            if (view != null)
            {
                view.Refresh();
            }
        }
        /// <summary>
        /// Only the transition to visible rebuilds the grid. The event list is refreshed only when
        /// the view model already holds a clicked-day schedule.
        /// </summary>
        private void Calendar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                RefreshCalendar();
                
                if(this.IsVisible)
                {
                    ScheduleViewModel vm = (ScheduleViewModel)this.DataContext;
                    if (vm != null && vm.CalendarClickedDayScheduleModel != null)
                    {
                        Refresh();
                    }
                }
            }
        }

        private void Calendar_DayChanged(object sender, Fresco.Calendar.DayChangedEventArgs e)
        {
            Refresh();
        }

        protected void FindSelectedDate(object sender, EventArgs e)
        {
            selectedDate.Text = calendar.SelectedDate;

            Refresh();
        }

        /// <summary>
        /// Tests bit pos of b: for example, b 5 with pos 2 masks to 4, which is non-zero, so the
        /// result is true.
        /// </summary>
        private static bool IsFlagSet(uint b, int pos)
        {
            return ((b & (1 << pos)) != 0);
        }
        
        public event EventHandler ExecuteMethod;

        /// <summary>
        /// Raises ExecuteMethod with empty arguments; does nothing when there are no subscribers.
        /// </summary>
        protected virtual void OnExecuteMethod()
        {
            if (ExecuteMethod != null)
                ExecuteMethod(this, EventArgs.Empty);
        }
        private void ChangSchButton_Click(object sender, RoutedEventArgs e)
        {
            ScheduleViewModel vm = (ScheduleViewModel)this.DataContext;
            if (vm != null)
            {
                MessageBoxResult result = CalendarChangeSch.Show("Assign/change schedule",
                                    " ",
                                    MessageBoxButton.YesNoCancel, calendar.SelectedDate, calendar.SelectedDateNumbers, calendar.SelectedWeekday, vm.CalendarClickedSpecialDay);

                // OK, Yes and No all count as a change and notify listeners before rebuilding;
                // Cancel or a closed dialog leaves the grid as it is.
                switch (result)
                {
                    case MessageBoxResult.OK:
                    case MessageBoxResult.Yes:
                    case MessageBoxResult.No:

                        OnExecuteMethod();
                        RefreshCalendar();

                        break;

                    default:
                        break;
                }
            }
            // Runs whatever the dialog result is, and also when the data context is null.
            mainDocument_Calendar.Dirty = true;
            textBox1.Focus();
            
        }

        private void eventListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the preview event handled stops left clicks from reaching the list, so the
            // mouse cannot change its selection.
            e.Handled = true;
        }
    }

    /// <summary>
    /// Data for ComboBox Weekly Schedule
    /// </summary>
    public static class CollectionData
    {
        /// <summary>
        /// Returns a new dictionary on each call, keyed 1 to 4, for binding to the weekly schedule
        /// combo box.
        /// </summary>
        public static Dictionary<int, string> GetChoices()
        {
            return new Dictionary<int, string>() { { 1, "Weekday Schedule1" }, { 2, "Weekend Schedule" }, { 3, "Holiday Schedule3" }, { 4, "Christmas Schedule" } };
        }
    }
}
