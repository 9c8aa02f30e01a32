/*
 * Code-behind that only loads the XAML-defined layout of the group editor control.
 */
using System.Windows.Controls;

namespace PC_Config_Software.Group.View {
    public partial class GroupEditorView : UserControl {
        public GroupEditorView() {
            InitializeComponent();
        }
    }
}
