using System.Windows.Forms;

namespace PC_Config_Software.CustomControls
{
    /// <summary>
    /// Quick implementation of ComboBox limiting the DropDownStyle to the value of DropDownList. 
    /// Was causing errors as this is a property that can change after construction.
    /// </summary>
    public class ComboBoxDropDownList : ComboBox
    {
        public ComboBoxDropDownList()
        {
            // Limits selection to listed items, with no free text entry.
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public override int SelectedIndex
        {
            // Reports -1 when the list is empty.
            get => (base.SelectedIndex == 0 && Items.Count == 0) ? -1 : base.SelectedIndex;
            set
            {
                // Assignments to an empty list are ignored instead of reaching the base setter.
                if (Items.Count != 0)
                    base.SelectedIndex = value;
            }
        }
    }
}
