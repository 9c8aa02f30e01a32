using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PC_Config_Software.Controls
{
    /// <summary>
    /// A button that runs the command named by CommandName on the object given in Show: its
    /// ICommand property CommandName + "Command" (for example RefreshCommand), if it has one.
    /// </summary>
    public class HotelButton : Button
    {
        public static readonly DependencyProperty CommandNameProperty = DependencyProperty.Register(nameof(CommandName), typeof(string), typeof(HotelButton));

        public static readonly DependencyProperty ShowProperty = DependencyProperty.Register(nameof(Show), typeof(object), typeof(HotelButton));

        public string CommandName
        {
            get => (string)GetValue(CommandNameProperty);
            set => SetValue(CommandNameProperty, value);
        }

        public object Show
        {
            get => GetValue(ShowProperty);
            set => SetValue(ShowProperty, value);
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (Show?.GetType().GetProperty(CommandName + "Command")?.GetValue(Show) is ICommand command && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }

    /// <summary>The whole-number spin box of the WPF editors.</summary>
    public class NumericUpDown : Xceed.Wpf.Toolkit.IntegerUpDown
    {
    }
}
