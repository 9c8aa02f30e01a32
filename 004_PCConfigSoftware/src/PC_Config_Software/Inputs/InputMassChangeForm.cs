/*
 * Builds a dialog that edits many cells of a DataGridView at once. The constructor groups the
 * grid's selected, editable cells by column and adds a label and an editor for each group, in
 * on-screen column order; the first cell of a group decides which kind of editor it gets. Each
 * editor's change handler calls SetCells, which writes the new value into that column's selected
 * editable cells and commits it. Changes therefore land in the grid as they are made, and the
 * Close button only dismisses the form.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PC_Config_Software.App;

namespace PC_Config_Software.Inputs
{
    /// <summary>
    /// Mass change of the input grid, as OutputMassChangeForm is for outputs: one editor per
    /// column that has editable selected cells, a drop-down over the first such cell's choices or
    /// a number box; a choice is written at once into every editable selected cell of its column.
    /// </summary>
    public class InputMassChangeForm : Form
    {
        private readonly DataGridView grid;

        public InputMassChangeForm(InputGridViewControl control)
        {
            grid = control.Grid;
            Font = WinFormFonts.ExtraSmallFont;
            Text = "Change the selected inputs";
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill };
            // Read-only cells are dropped before grouping, so a column whose selected cells are
            // all read-only gets no row. Ordering by DisplayIndex follows the columns as the user
            // sees them.
            foreach (var column in grid.SelectedCells.Cast<DataGridViewCell>().Where(c => !c.ReadOnly)
                .GroupBy(c => c.OwningColumn).OrderBy(g => g.Key.DisplayIndex))
            {
                table.Controls.Add(new Label { Text = column.Key.HeaderText + ":", TextAlign = System.Drawing.ContentAlignment.MiddleRight, AutoSize = true });
                table.Controls.Add(Editor(column.Key, column.First()));
            }
            var close = new Button { Text = "Close", DialogResult = DialogResult.OK };
            // Every value has already been written into the grid by this point, so OK only closes
            // the dialog.
            table.Controls.Add(close, 1, table.RowCount);
            Controls.Add(table);
            AcceptButton = close;
        }

        private Control Editor(DataGridViewColumn column, DataGridViewCell first)
        {
            if (first is DataGridViewComboBoxCell combo)
            {
                var box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200, Name = column.Name };
                box.DisplayMember = combo.DisplayMember;
                box.ValueMember = combo.ValueMember;
                // A cell bound to a data source shares that source with the box; otherwise the
                // cell's item list is copied, so the box offers the same choices.
                box.DataSource = combo.DataSource ?? combo.Items.Cast<object>().ToList();
                // The handler is attached only after the index is cleared, so filling the box
                // writes nothing into the grid, and the >= 0 test skips a cleared selection.
                box.SelectedIndex = -1;
                box.SelectedIndexChanged += (o, e) =>
                {
                    if (box.SelectedIndex >= 0) SetCells(column, string.IsNullOrEmpty(box.ValueMember) ? box.SelectedItem : box.SelectedValue);
                };
                return box;
            }
            var number = new NumericUpDown { Maximum = ushort.MaxValue, Name = column.Name };
            // The box's decimal is converted to the first cell's value type, or kept as decimal
            // when the cell has none. For example, 12 typed into a column of ushort cells is
            // stored as ushort 12.
            number.ValueChanged += (o, e) => SetCells(column, Convert.ChangeType(number.Value, first.ValueType ?? typeof(decimal)));
            return number;
        }

        private void SetCells(DataGridViewColumn column, object value)
        {
            // The selection is read again at write time, and ToList takes a copy of it before any
            // cell changes.
            foreach (var cell in grid.SelectedCells.Cast<DataGridViewCell>().Where(c => c.OwningColumn == column && !c.ReadOnly).ToList())
            {
                cell.Value = value;
            }
            grid.EndEdit();
        }
    }
}
