/*
 * Lets the user set a schedule event's colour temperature with a Windows Forms slider hosted
 * inside this WPF window. The constructor only stores the event, the owning schedule creator and
 * the allowed range. Window_Loaded builds the slider from those values and subscribes to its
 * change event. Each change writes the value straight into the event and the creator's button
 * label, so edits take effect before OK is pressed.
 */
using Fresco.ScheduleCreator;
using Fresco.Utils;
using System.Windows;

namespace PC_Config_Software.Scheduler.ScheduleCreator
{
    /// <summary>
    /// Interaction logic for ColorTempDialog.xaml
    /// </summary>
    public partial class ColorTempDialog : Window
    {       
        private EventListModel selectedEvent;
        private Fresco.ScheduleCreator.ScheduleCreator scheduleCreator;
        private int colorTemphigh;
        private int colorTemplow;

        public ColorTempDialog(EventListModel selectedEventItem, Fresco.ScheduleCreator.ScheduleCreator schCreator, int _colorTemplow, int _colorTemphigh)
        {
            selectedEvent = selectedEventItem;
            scheduleCreator = schCreator;
            colorTemphigh = _colorTemphigh;
            colorTemplow = _colorTemplow;
            // The fields are set before InitializeComponent, so they are ready when the Loaded
            // handler runs.
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Integration.WindowsFormsHost host = new System.Windows.Forms.Integration.WindowsFormsHost();
            var colorTempSlider = new ColorTempSliderUserControl.ColorTempSliderAssembly();
            if (selectedEvent != null)
            {
                // Event_Parameter is unsigned and is cast to int for the slider; with no selected
                // event, the slider keeps its own default value and range.
                colorTempSlider.Value = (int)selectedEvent.Event_Parameter;
                colorTempSlider.Minimum = colorTemplow;
                colorTempSlider.Maximum = colorTemphigh;
            }

            colorTempSlider.ColorTempChanged += new ColorTempSliderUserControl.ValueChangedEventHandler(this.ColorTemp_ColorTempChanged);
            host.Child = colorTempSlider;
            sliderGrid.Children.Add(host);
        }

        private void ColorTemp_ColorTempChanged(object sender, ColorTempSliderUserControl.ColorTempChangedEventArgs e)
        {
            var colorTempSlider = (ColorTempSliderUserControl.ColorTempSliderAssembly)sender;

            // The title follows the slider even when no event is selected. For example, a value of
            // 4000 gives "Color Temperature (4000K)".
            colorTempSlider.Title = "Color Temperature (" + colorTempSlider.Value.ToString() + "K)";
            if (selectedEvent != null)
            {
                // The event is updated in place and the creator's button shows the new value, for
                // example "4000K".
                selectedEvent.Event_Parameter = (uint)colorTempSlider.Value;
                scheduleCreator.btncolorTemp.Content = selectedEvent.Event_Parameter.ToString() + "K";
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
