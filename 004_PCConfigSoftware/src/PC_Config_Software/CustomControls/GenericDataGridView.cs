using System.Windows.Forms;

namespace PC_Config_Software.CustomControls
{
    /// <summary>
    /// The grid of the input and output pages: a DataGridView that can fit its columns to the
    /// data each time a new source has been bound.
    /// </summary>
    public class GenericDataGridView : DataGridView
    {
        public bool ColumnAutoSizeOnBinding { get; set; }

        protected override void OnDataBindingComplete(DataGridViewBindingCompleteEventArgs e)
        {
            base.OnDataBindingComplete(e);
            if (ColumnAutoSizeOnBinding && e.ListChangedType == System.ComponentModel.ListChangedType.Reset)
            {
                AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells);
            }
        }
    }
}
