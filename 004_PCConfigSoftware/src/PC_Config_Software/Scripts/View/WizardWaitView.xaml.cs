using System.Windows.Controls;

namespace PC_Config_Software.Scripts.View
{
    /// <summary>
    /// The editor of a wait step: the time, or the number of the variable that holds it.
    /// </summary>
    public partial class WizardWaitView : UserControl
    {
        public WizardWaitView()
        {
            InitializeComponent();
        }
    }
}
