using System.Windows.Controls;

namespace PC_Config_Software.Scripts.View
{
    /// <summary>
    /// The editor of a set step: the object, its property and the value written to it.
    /// </summary>
    public partial class WizardSetView : UserControl
    {
        public WizardSetView()
        {
            InitializeComponent();
        }
    }
}
