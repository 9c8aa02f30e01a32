/*
 * Shows a modal SettingsDlgView in place of a standard message box and returns the
 * MessageBoxResult the view holds once it closes; the shorter overloads pass an empty caption and
 * an OK button.
 */
using System.Windows;

namespace Fresco.Utils.SettingsDlg
{
    public class SettingsDlg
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
            SettingsDlgView SB = new SettingsDlgView()
            {
                Title = caption,
                tbMessage = { Text = message },
                Buttons = buttons
            };
            // ShowDialog blocks until the window closes, so Result is read after the user has
            // chosen.
            SB.ShowDialog();
            return SB.Result;
        }
    }
}
