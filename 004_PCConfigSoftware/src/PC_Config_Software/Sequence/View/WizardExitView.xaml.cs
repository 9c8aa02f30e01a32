namespace PC_Config_Software.Sequence.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for WizardExitView.xaml
    /// </summary>
    public partial class WizardExitView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the markup; the view holds no logic of its own.
        /// </summary>
        public WizardExitView()
        {
            this.InitializeComponent();
        }
    }
}
