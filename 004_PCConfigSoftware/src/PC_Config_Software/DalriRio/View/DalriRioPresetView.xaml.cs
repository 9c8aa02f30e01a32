using System.Windows.Controls;

namespace PC_Config_Software.DalriRio.View
{
    /// <summary>
    /// The dalriRio editor's inputs tab over the editor's DalriRioEditorViewModel.
    /// </summary>
    public partial class DalriRioPresetView : UserControl
    {
        public DalriRioPresetView()
        {
            InitializeComponent();
        }
    }
}
