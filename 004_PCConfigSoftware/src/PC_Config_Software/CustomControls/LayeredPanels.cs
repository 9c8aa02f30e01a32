using System.Drawing;
using System.Windows.Forms;

namespace PC_Config_Software.CustomControls
{
    /// <summary>
    /// Pages stacked in one place: a TabControl whose tab strip is hidden, so the owner switches
    /// pages through SelectedIndex (the dalriRio editor does it from its own labels).
    /// </summary>
    public class LayeredPanels : TabControl
    {
        public LayeredPanels()
        {
            Appearance = TabAppearance.FlatButtons;
            ItemSize = new Size(0, 1);
            SizeMode = TabSizeMode.Fixed;
        }
    }
}
