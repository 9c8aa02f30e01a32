using System.Windows.Controls;

namespace PC_Config_Software.Scripts.View
{
    /// <summary>
    ///     Interaction logic for WizardExitView.xaml
    /// </summary>
    public partial class WizardExitView : UserControl
    {
        /// <summary>
        /// Only loads the markup; this screen has no event handlers.
        /// </summary>
        public WizardExitView()
        {
            InitializeComponent();
        }
    }
}
