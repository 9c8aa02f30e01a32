namespace PC_Config_Software.Sequence.View
{
    using System.Windows.Controls;

    /// <summary>
    /// The editor of a task: its number, name and delay.
    /// </summary>
    public partial class WizardTaskView : UserControl
    {
        public WizardTaskView()
        {
            this.InitializeComponent();
        }
    }
}
