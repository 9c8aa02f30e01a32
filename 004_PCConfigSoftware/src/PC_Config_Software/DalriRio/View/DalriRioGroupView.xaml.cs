using System.Windows.Controls;

namespace PC_Config_Software.DalriRio.View
{
    /// <summary>
    /// The dalriRio editor's outputs tab over the editor's DalriRioEditorViewModel.
    /// </summary>
    public partial class DalriRioGroupView : UserControl
    {
        public DalriRioGroupView()
        {
            InitializeComponent();
        }
    }
}
