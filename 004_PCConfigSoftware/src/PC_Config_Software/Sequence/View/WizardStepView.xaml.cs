namespace PC_Config_Software.Sequence.View
{
    using System.Windows.Controls;

    /// <summary>
    /// The editor of a step: the object it acts on, its value, fade and wait.
    /// </summary>
    public partial class WizardStepView : UserControl
    {
        public WizardStepView()
        {
            this.InitializeComponent();
        }
    }
}
