using System.Windows.Controls;

namespace PC_Config_Software.Scripts.View
{
    /// <summary>
    /// The editor of a get step: the object, its property and the variable that receives it.
    /// </summary>
    public partial class WizardGetView : UserControl
    {
        public WizardGetView()
        {
            InitializeComponent();
        }
    }
}
