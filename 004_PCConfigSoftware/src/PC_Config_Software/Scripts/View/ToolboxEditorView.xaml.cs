using System.Windows.Controls;

namespace PC_Config_Software.Scripts.View
{
    /// <summary>
    /// The script editor's toolbox: add a script to a controller; delete, cut, copy, paste and move
    /// the selected node; the current controller's variables. Its DataContext is the ScriptsViewModel.
    /// </summary>
    public partial class ToolboxEditorView : UserControl
    {
        public ToolboxEditorView()
        {
            InitializeComponent();
        }
    }
}
