using System.Windows.Controls;

namespace Fresco.DockAssignDaily
{
    /// <summary>
    /// The dock tile of the weekly assignment page; Scheduler switches to the page when it is clicked.
    /// </summary>
    public partial class DockAssignDaily : UserControl
    {
        public DockAssignDaily()
        {
            InitializeComponent();
        }
    }
}
