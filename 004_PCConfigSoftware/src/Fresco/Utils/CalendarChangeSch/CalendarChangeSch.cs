using System.Windows;
using Fresco.Utils.ViewModel;

namespace Fresco.Utils.CalendarChangeSch
{
    /// <summary>
    /// Shows CalendarChangeSchView as a modal box, as ChangeSchNameDlg does: the date the calendar
    /// picked is handed over before the view is made, because the view reads it in its constructor.
    /// </summary>
    public static class CalendarChangeSch
    {
        /// <summary>The picked date as year/month/day.</summary>
        public static string GetselectedDateNumbers { get; private set; } = "";

        public static string GetselectedWeekday { get; private set; } = "";

        public static MessageBoxResult Show(string caption, string message, MessageBoxButton buttons, string selectedDate, string selectedDateNumbers, string selectedWeekday, SpecialAssignItemModel specialDay)
        {
            GetselectedDateNumbers = selectedDateNumbers ?? "";
            GetselectedWeekday = selectedWeekday ?? "";
            var box = new CalendarChangeSchView { Title = caption };
            box.tbMessage.Text = message;
            box.Buttons = buttons;
            box.ShowDialog();
            return box.Result;
        }
    }
}
