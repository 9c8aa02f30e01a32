using System.Windows.Controls;

namespace Fresco.ScheduleCreator
{
    /// <summary>
    /// The dock tile of the schedule creator page; Scheduler switches to the page when it is clicked.
    /// </summary>
    public partial class DockScheduleCreator : UserControl
    {
        public DockScheduleCreator()
        {
            InitializeComponent();
        }
    }
}
