/*
 * Gives a navigation bar a bindable IsNavBarEnabled flag. When the flag changes, the static
 * callback passes the new value to a private property. That property enables or disables the Add,
 * Delete, Move Up and Move Down buttons. It also dims their visuals to 0.3 opacity while they are
 * disabled.
 */
using System.Windows;
using System.Windows.Controls;

namespace PC_Config_Software.Scripts.View
{
    /// <summary>
    /// Interaction logic for NavigationBarControl.xaml
    /// </summary>
    public partial class NavigationBarControl : UserControl
    {
        public static readonly DependencyProperty IsNavBarEnabledProperty =
            DependencyProperty.Register("IsNavBarEnabled", typeof (bool), typeof (NavigationBarControl),
                new FrameworkPropertyMetadata(OnNavBarEnabledPropertyChanged));

        public NavigationBarControl()
        {
            InitializeComponent();
            // The dependency property defaults to false, so no change callback runs at startup;
            // the disabled look is therefore applied directly here, after InitializeComponent has
            // created the named buttons.
            IsBarEnabled = false;
        }

        public bool IsNavBarEnabled
        {
            get
            {
                return (bool) GetValue(IsNavBarEnabledProperty);
            }
            set
            {
                SetValue(IsNavBarEnabledProperty, value);
            }
        }

        /// <summary>
        /// Reads back from ButtonDelete alone, because the setter always sets all four buttons
        /// together.
        /// </summary>
        private bool IsBarEnabled
        {
            get
            {
                return ButtonDelete.IsEnabled;
            }
            set
            {
                ButtonAdd.IsEnabled = value;
                ButtonDelete.IsEnabled = value;
                ButtonMoveUp.IsEnabled = value;
                ButtonMoveDown.IsEnabled = value;
                if (value)
                {
                    BorderAdd.Opacity = 1;
                    BorderDelete.Opacity = 1;
                    ButtonMoveUp.Opacity = 1;
                    ButtonMoveDown.Opacity = 1;
                }
                else
                {
                    BorderAdd.Opacity = 0.3;
                    BorderDelete.Opacity = 0.3;
                    ButtonMoveUp.Opacity = 0.3;
                    ButtonMoveDown.Opacity = 0.3;                    
                }
            }
        }

        /// <summary>
        /// Dependency-property callbacks are static, so the source is cast to reach the instance
        /// whose buttons change.
        /// </summary>
        private static void OnNavBarEnabledPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var navigationBarControl = source as NavigationBarControl;
            var newValue = (bool) e.NewValue;
            navigationBarControl.IsBarEnabled = newValue;
        }

    }
}
