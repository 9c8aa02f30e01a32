using System.Windows.Forms;

namespace PC_Config_Software.BlankEditor
{
    /// <summary>The empty editor shown where a selection has nothing to edit.</summary>
    public class BlankEditorControl : UserControl
    {
    }
}
