namespace PC_Config_Software.Sequence.View
{
    using System.Windows.Controls;

    /// <summary>
    /// The editor of a condition's True branch: it has no settings.
    /// </summary>
    public partial class WizardTrueView : UserControl
    {
        public WizardTrueView()
        {
            this.InitializeComponent();
        }
    }
}
