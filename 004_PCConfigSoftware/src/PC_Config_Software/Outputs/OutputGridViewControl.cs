/*
 * Binds a list of output view models to a grid of fixed columns, then enables, row by row, each
 * setting cell that fits the output's type or capability, and shows only the optional columns that
 * some row enables. FillDataGrid must run before use: it sets the zone choices from the project,
 * binds the rows and applies this enabling, which SetActiveCells needs because it walks the bound
 * rows. Cell edits mark the project dirty; the AV Strings button and a right click over several
 * rows open modal editors on the same rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NLog;
using PC_Config_Software.App;
using PC_Config_Software.CustomControls;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.Constants;

namespace PC_Config_Software.Outputs
{
    /// <summary>
    /// The outputs grid (the Outputs page, and the DalriRioEditor's outputs tab): one row per
    /// output, each setting's cell enabled where the output's type and library capability allow
    /// it, and a setting's column shown when any row uses it. The headers are the ones
    /// OutputMassChangeForm matches, which a right click over cells of several rows opens; an
    /// AVI output's strings open in AVIStartEndStringEditor.
    /// </summary>
    public class OutputGridViewControl : UserControl
    {
        private static Logger Log { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Internal and handed to OutputMassChangeForm; with AutoGenerateColumns off, only the
        /// columns added below appear, in the order they are added: Device, Name, Type, Zone ID,
        /// Relay, Dimmer, dalriRio Relay, Dimmer Curve, Threshold, Low Set, High Set, AV Strings.
        /// </summary>
        internal readonly GenericDataGridView Grid = new GenericDataGridView
        {
            Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, AutoGenerateColumns = false,
            SelectionMode = DataGridViewSelectionMode.CellSelect, ColumnAutoSizeOnBinding = true, BackgroundColor = System.Drawing.Color.WhiteSmoke,
        };
        private readonly DataGridViewDisableComboBoxColumn zone, relay, dimmer, dalriRioRelay, dimmerCurve, lowSet, highSet;
        private readonly DataGridViewDisableNumericUpDownColumn threshold;
        private readonly DataGridViewDisableButtonColumn avStrings;

        public OutputGridViewControl()
        {
            Font = WinFormFonts.SmallFont;
            Grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = nameof(OutputViewModel.DeviceName), HeaderText = "Device", ReadOnly = true });
            Grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = nameof(OutputViewModel.Name), HeaderText = "Name" });
            Grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = nameof(OutputViewModel.OutputType), Name = "OutputType", HeaderText = "Type", ReadOnly = true });
            // The zone list depends on the project, so it is filled in FillDataGrid, not here.
            zone = Combo(nameof(OutputViewModel.ZoneId), "Zone ID", null);
            relay = Combo(nameof(OutputViewModel.Relay), "Relay", Enum.GetValues(typeof(RelayType)));
            dimmer = Combo(nameof(OutputViewModel.DimmerCurve), "Dimmer", Enum.GetValues(typeof(DimmerCurve)));
            dalriRioRelay = Combo(nameof(OutputViewModel.DalriRioRelay), "dalriRio Relay", Enum.GetValues(typeof(FrescoFileUtilities.FirmwareDalriRioRelayType)));
            dimmerCurve = Combo(nameof(OutputViewModel.DalriRioDimmerCurve), "Dimmer Curve", Enum.GetValues(typeof(FrescoFileUtilities.FirmwareDalriRioDimmerCurve)));
            threshold = new DataGridViewDisableNumericUpDownColumn { DataPropertyName = nameof(OutputViewModel.Threshold), HeaderText = "Threshold", Name = "Threshold", Maximum = 100 };
            Grid.Columns.Add(threshold);
            // The column's list only formats the values; each enabled row gets its voltage's list.
            var voltages = VoltageSetting.LowVoltageSettings.Concat(VoltageSetting.HighVoltageSettings.Where(h => h.Key > 100)).ToList();
            lowSet = Combo(nameof(OutputViewModel.LowSet), "Low Set", voltages, "Key", "Value");
            highSet = Combo(nameof(OutputViewModel.HighSet), "High Set", voltages, "Key", "Value");
            // Every button in this column shows the column's text.
            avStrings = new DataGridViewDisableButtonColumn { HeaderText = "AV Strings", Name = "AVStrings", Text = "Edit...", UseColumnTextForButtonValue = true };
            Grid.Columns.Add(avStrings);
            Controls.Add(Grid);

            Grid.CurrentCellDirtyStateChanged += (o, e) =>
            {
                // A combo box choice is committed at once instead of when the cell is left, so
                // CellValueChanged, and with it the Dirty flag, follows each pick.
                if (Grid.IsCurrentCellDirty && Grid.CurrentCell is DataGridViewComboBoxCell) Grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            };
            // Row index -1 is the header row, whose changes don't dirty the project.
            Grid.CellValueChanged += (o, e) => { if (MainDocument != null && e.RowIndex >= 0) MainDocument.Dirty = true; };
            Grid.CellContentClick += Grid_CellContentClick;
            Grid.MouseClick += Grid_MouseClick;
            // Handling DataError stops the grid's default error dialog; the failure, such as a
            // bound value missing from a combo list, is only logged.
            Grid.DataError += (o, e) => Log.Debug(e.Exception, "Output grid cell {0},{1}", e.ColumnIndex, e.RowIndex);
        }

        /// <summary>The project whose zones the zone cells offer.</summary>
        public MainDocumentClass MainDocument { get; set; }

        /// <summary>The page's set-up, as the Rooms page's: the project whose outputs it shows.</summary>
        public void Initialize(MainDocumentClass document) => MainDocument = document;

        /// <summary>Shows the outputs and enables, row by row, the settings each one has.</summary>
        public void FillDataGrid(MainDocumentClass document, IEnumerable<OutputViewModel> outputs)
        {
            MainDocument = document;
            // OrderBy on Id != ZoneNotSet puts false first, so the not-set zone leads and the rest
            // follow by id: ids 3, ZoneNotSet, 1 give ZoneNotSet, 1, 3.
            SetList(zone, document.SystemData.Zones.Collection.OrderBy(z => z.Id != Constants.ZoneNotSet).ThenBy(z => z.Id).ToList(), nameof(Zone.ZoneModel.Id), nameof(Zone.ZoneModel.FormattedName));
            // A null outputs argument gives an empty grid.
            Grid.DataSource = new SortableBindingList<OutputViewModel>((outputs ?? Enumerable.Empty<OutputViewModel>()).ToList());
            // Must follow binding, since it walks the rows that the data source created.
            SetActiveCells();
        }

        /// <summary>The outputs shown, in the grid's order.</summary>
        public IEnumerable<OutputViewModel> Outputs => Grid.Rows.Cast<DataGridViewRow>().Select(r => (OutputViewModel)r.DataBoundItem);

        private void SetActiveCells()
        {
            // All optional columns start hidden and Enable shows each one that a row enables, so
            // with no rows only Device, Name, Type and Zone ID stay visible.
            foreach (var column in new DataGridViewColumn[] { relay, dimmer, dalriRioRelay, dimmerCurve, threshold, lowSet, highSet, avStrings })
            {
                column.Visible = false;
            }
            foreach (DataGridViewRow row in Grid.Rows)
            {
                var output = (OutputViewModel)row.DataBoundItem;
                var capability = output.OutputCapability;
                // Picks the voltage list below: DalriRio low-voltage dimmers and relays get the
                // low list, and every other output gets the high one.
                var lowVoltage = output.OutputType == OutputTypeEnum.DalriRioLowVoltageDimmer || output.OutputType == OutputTypeEnum.DalriRioRelay;
                Enable(row, zone, true);
                Enable(row, relay, output.OutputType == OutputTypeEnum.Relay);
                Enable(row, dimmer, output.OutputType == OutputTypeEnum.Dimmer);
                Enable(row, dalriRioRelay, output.OutputType == OutputTypeEnum.DalriRioRelay);
                Enable(row, dimmerCurve, output.OutputType == OutputTypeEnum.DalriRioDimmer || output.OutputType == OutputTypeEnum.DalriRioLowVoltageDimmer);
                // An output with no capability gets its threshold and low/high settings disabled.
                Enable(row, threshold, capability != null && capability.ThresholdSupported);
                var highLow = capability != null && (capability.HighLowSupported || capability.DigitalHighLowSupported);
                foreach (var column in new[] { lowSet, highSet })
                {
                    Enable(row, column, highLow);
                    if (highLow)
                    {
                        // The row's own list replaces the column's, and the members are set before
                        // DataSource so the binding uses them. Example: a DalriRioRelay whose
                        // capability supports high/low gets the low-voltage list.
                        var cell = (DataGridViewComboBoxCell)row.Cells[column.Index];
                        cell.ValueMember = "Key";
                        cell.DisplayMember = "Value";
                        cell.DataSource = lowVoltage ? VoltageSetting.LowVoltageSettings : VoltageSetting.HighVoltageSettings;
                    }
                }
                Enable(row, avStrings, output.OutputType == OutputTypeEnum.AviOutput);
            }
        }

        /// <summary>Enables the row's cell or disables it (disabled cells are read-only); a column is shown once a row uses it.</summary>
        private static void Enable(DataGridViewRow row, DataGridViewColumn column, bool enabled)
        {
            var state = enabled ? EnableEnum.Enabled : EnableEnum.Disabled;
            // A cell of none of these types keeps its look and is only made read-only below.
            switch (row.Cells[column.Index])
            {
                case DataGridViewDisableComboBoxCell combo: combo.Enabled = state; break;
                case DataGridViewDisableTextBoxCell text: text.Enabled = state; break;
                case DataGridViewDisableButtonCell button: button.Enabled = state; break;
            }
            row.Cells[column.Index].ReadOnly = !enabled;
            // OR-assignment never hides a column; hiding happens only at the start of
            // SetActiveCells.
            column.Visible |= enabled;
        }

        /// <summary>
        /// Each column is named after its bound property, e.g. ZoneId, and appended to the grid, so
        /// the order of calls sets the column order.
        /// </summary>
        private DataGridViewDisableComboBoxColumn Combo(string property, string header, IList list, string valueMember = null, string displayMember = null)
        {
            var column = new DataGridViewDisableComboBoxColumn { DataPropertyName = property, HeaderText = header, Name = property, FlatStyle = FlatStyle.Popup };
            if (list != null)
            {
                SetList(column, list, valueMember, displayMember);
            }
            Grid.Columns.Add(column);
            return column;
        }

        private static void SetList(DataGridViewComboBoxColumn column, IList list, string valueMember, string displayMember)
        {
            column.ValueMember = valueMember;
            column.DisplayMember = displayMember;
            column.DataSource = list;
        }

        private void Grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks and read-only (non-AVI) button cells open nothing.
            if (e.RowIndex >= 0 && e.ColumnIndex == avStrings.Index && !Grid[e.ColumnIndex, e.RowIndex].ReadOnly)
            {
                using (var editor = new AVIStartEndStringEditor((OutputViewModel)Grid.Rows[e.RowIndex].DataBoundItem))
                {
                    editor.ShowDialog(this);
                }
                // The project is marked dirty whatever the dialog result.
                if (MainDocument != null) MainDocument.Dirty = true;
            }
        }

        /// <summary>A right click over cells of more than one row opens the mass change.</summary>
        private void Grid_MouseClick(object sender, MouseEventArgs e)
        {
            // Counts the distinct rows among the selected cells: cells in rows 2 and 5 count 2 and
            // open the form, while any number of cells in one row count 1 and do nothing.
            if (e.Button == MouseButtons.Right && Grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Distinct().Count() > 1)
            {
                using (var form = new OutputMassChangeForm(MainDocument, Grid))
                {
                    form.ShowDialog(this);
                }
                Grid.ClearSelection();
            }
        }
    }
}
