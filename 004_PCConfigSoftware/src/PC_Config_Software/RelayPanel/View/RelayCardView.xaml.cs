using System.Windows.Controls;

namespace PC_Config_Software.RelayPanel.View
{
    /// <summary>
    /// Interaction logic for RelayCardView.xaml
    /// </summary>
    public partial class RelayCardView : UserControl
    {
        /// <summary>
        /// The hosted output grid inherits this control's DataContext.
        /// </summary>
        public RelayCardView()
        {
            InitializeComponent();
        }
    }
}
