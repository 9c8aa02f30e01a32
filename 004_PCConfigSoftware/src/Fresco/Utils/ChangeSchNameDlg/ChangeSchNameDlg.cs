/*
 * Static helpers show a modal ChangeSchNameDlgView like a message box; the shorter overloads
 * default to an empty caption and an OK button, then forward to the three-argument version, which
 * fills the view and returns its Result.
 */
using System.Windows;
using System.Windows.Controls;

namespace Fresco.Utils.ChangeSchNameDlg
{
    public class ChangeSchNameDlg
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
            ChangeSchNameDlgView box = new ChangeSchNameDlgView();
            
            box.Title = caption;
            box.tbMessage.Text = message;
            box.Buttons = buttons;

            // ShowDialog blocks until the window closes, so Result is read only after the user has
            // chosen.
            box.ShowDialog();

            return box.Result;
        }

    }
}
