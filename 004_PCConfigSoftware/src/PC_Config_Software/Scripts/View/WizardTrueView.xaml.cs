using System.Windows.Controls;

namespace PC_Config_Software.Scripts.View
{
    /// <summary>
    /// The editor of a condition's True branch: it has no settings.
    /// </summary>
    public partial class WizardTrueView : UserControl
    {
        public WizardTrueView()
        {
            InitializeComponent();
        }
    }
}
