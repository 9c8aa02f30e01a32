/*
 * Lets the user set a schedule event's delta-UV value with a Windows Forms slider hosted inside
 * this WPF window. The constructor stores the event, the schedule creator, the slider range and a
 * starting value. Window_Loaded passes these to the slider, then replaces the value with the
 * event's own parameter when an event is selected. Each change notification from the slider writes
 * the value into the event and the creator's button at once, so OK only closes the window.
 */
using Fresco.ScheduleCreator;
using Fresco.Utils;
using PC_Config_Software.CustomControls;
using System.ComponentModel;
using System.Windows;

namespace PC_Config_Software.Scheduler.ScheduleCreator
{
    /// <summary>
    /// Interaction logic for DeltaUVDialog.xaml
    /// </summary>
    public partial class DeltaUVDialog : Window
    {
        private EventListModel selectedEvent;
        private Fresco.ScheduleCreator.ScheduleCreator scheduleCreator;
        private int deltaUVlow;
        private int deltaUVHigh;
        private int deltaUVvalue;

        public DeltaUVDialog(EventListModel selectedEventItem, Fresco.ScheduleCreator.ScheduleCreator schCreator, int _deltaUVlow, int _deltaUVHigh, int _deltaUVvalue)
        {
            selectedEvent = selectedEventItem;
            scheduleCreator = schCreator;
            deltaUVlow = _deltaUVlow;
            deltaUVHigh = _deltaUVHigh;
            deltaUVvalue = _deltaUVvalue;         
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Integration.WindowsFormsHost host = new System.Windows.Forms.Integration.WindowsFormsHost();
            DeltaUVSliderControl DeltaUVSlider = new DeltaUVSliderControl(deltaUVlow, deltaUVHigh, deltaUVvalue);
                      
            if (selectedEvent != null)
            { DeltaUVSlider.Value = (int)selectedEvent.Event_Parameter; }
            // The handler does not check PropertyName, so every property change raised by the
            // slider updates the event.
            DeltaUVSlider.PropertyChanged += new PropertyChangedEventHandler(this.DeltaUVSlider_DeltaUVChanged);
            host.Child = DeltaUVSlider;
            sliderGrid.Children.Add(host);
        }

        private void DeltaUVSlider_DeltaUVChanged(object sender, PropertyChangedEventArgs e)
        {
            var DeltaUVSlider = (DeltaUVSliderControl)sender;

            if (selectedEvent != null)
            {
                // The slider value is cast to uint for storage, and the load step casts it back to
                // int.
                selectedEvent.Event_Parameter = (uint)DeltaUVSlider.Value;
                // Positive values get an explicit plus sign: 3 shows "+3%". Zero shows "0%", and a
                // negative value such as -2 keeps its own minus sign, "-2%".
                if (DeltaUVSlider.Value > 0)
                { scheduleCreator.btnDeltaUV.Content = "+" + DeltaUVSlider.Value + "%"; }
                else 
                scheduleCreator.btnDeltaUV.Content = DeltaUVSlider.Value + "%";
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
