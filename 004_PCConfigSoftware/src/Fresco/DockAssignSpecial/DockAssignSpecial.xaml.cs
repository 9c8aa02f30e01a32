/*
 * User control for the special-assignment dock. Before loading its XAML it makes sure a WPF
 * Application exists and holds the shared resource dictionary. It gives the background a
 * translucent tint while the pointer is over the calendar area. It also supplies the schedule
 * choices for a combo box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace Fresco.DockAssignSpecial
{
    /// <summary>
    /// Interaction logic for DockAssignSpecial.xaml
    /// </summary>
    public partial class DockAssignSpecial : UserControl
    {
        public DockAssignSpecial()
        {
            // Must run before InitializeComponent so that resources named in the XAML can be
            // resolved.
            EnsureApplicationResources();
            InitializeComponent();
        }

        public static void EnsureApplicationResources()
        {
            // Only when no Application exists in the process; the new Application's constructor
            // makes it Application.Current, which the next lines use.
            if (Application.Current == null)
            {

                Application app = new Application();
                // Explicit shutdown keeps this Application alive when windows close.
                app.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
                Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Fresco Studio;component/Resources/MyResourceDictionary.xaml", UriKind.Relative)) as ResourceDictionary);
            }
        }

        public void UpdateScheduleName()
        {
            
        }

        private void calendarViewControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // A translucent tint (alpha 85 of 255) while the pointer is over the calendar; it is
            // reset to transparent on leave.
            backgnd.Background = new SolidColorBrush(Color.FromArgb(85, 240, 248, 255));
        }

        private void calendarViewControl_MouseLeave(object sender, MouseEventArgs e)
        {
            backgnd.Background = new SolidColorBrush(Colors.Transparent);
        }
    }

    /// <summary>
    /// Data for ComboBox Weekly Schedule
    /// </summary>
    public static class CollectionData
    {
        /// <summary>
        /// A new dictionary on each call maps keys 1 to 4 to the schedule names shown in the combo
        /// box.
        /// </summary>
        public static Dictionary<int, string> GetChoices()
        {
            return new Dictionary<int, string>() { { 1, "Weekday Schedule" }, { 2, "Weekend Schedule" }, { 3, "Holiday Schedule" }, { 4, "Christmas Schedule" } };
        }
    }
}
