using System.Windows.Controls;

namespace PC_Config_Software.Scripts.View
{
    /// <summary>
    /// The editor of a loop step: its count.
    /// </summary>
    public partial class WizardLoopView : UserControl
    {
        public WizardLoopView()
        {
            InitializeComponent();
        }
    }
}
