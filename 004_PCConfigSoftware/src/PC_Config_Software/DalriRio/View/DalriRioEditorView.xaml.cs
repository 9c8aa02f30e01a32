using System.Windows.Controls;

namespace PC_Config_Software.DalriRio.View
{
    /// <summary>
    /// Interaction logic for DalriRioEditorView.xaml
    /// </summary>
    public partial class DalriRioEditorView : UserControl
    {
        /// <summary>
        /// Each tab's view takes its DataContext from the tab control.
        /// </summary>
        public DalriRioEditorView()
        {
            InitializeComponent();
        }
    }
}
