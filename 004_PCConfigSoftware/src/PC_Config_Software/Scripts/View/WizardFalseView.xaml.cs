using System.Windows.Controls;

namespace PC_Config_Software.Scripts.View
{
    /// <summary>
    ///     Interaction logic for WizardFalseView.xaml
    /// </summary>
    public partial class WizardFalseView : UserControl
    {
        /// <summary>
        /// Only loads the markup; this screen has no event handlers.
        /// </summary>
        public WizardFalseView()
        {
            InitializeComponent();
        }
    }
}
