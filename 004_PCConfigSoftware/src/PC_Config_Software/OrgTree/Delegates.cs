/*
 * Declares delegate types for organization tree node clicks and tree delete events.
 */
using System.Windows.Forms;

namespace PC_Config_Software.OrgTree
{
    public delegate void OrgNodeClickedEvent(object sender, TreeViewEventArgs e);

    public delegate void OrgTreeViewDeleteEvent(object sender, System.EventArgs e);
}
