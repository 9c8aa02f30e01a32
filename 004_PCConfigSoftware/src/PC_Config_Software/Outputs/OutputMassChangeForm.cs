/*
 * Builds a small dialog that sets one value on many selected cells of a DataGridView at once. The
 * constructor walks the grid's selected cells, skips read-only ones, and counts them by column
 * header text. Each column with a nonzero count gets one label-and-editor row in
 * tableLayoutPanel1. Each editor's change handler walks the grid's current selection again and
 * writes the chosen value into every editable selected cell of its column, so changes reach the
 * grid as soon as a choice is made. Low Set and High Set cells are split by their row's OutputType
 * into low-voltage and high-voltage editors, whose choices come from VoltageSetting.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;
using static PC_Config_Software.Utility.Constants;
using static PC_Config_Software.Utility.FrescoFileUtilities;
using PC_Config_Software.App;

namespace PC_Config_Software.Outputs
{
    /// <summary>
    /// Used for mass editing of output settings.
    /// </summary>
    public class OutputMassChangeForm : Form
    {
        /// <summary>
        /// Grid whose selection is read in the constructor and again in every handler. If the
        /// selection changes while the dialog is open, later edits go to the new selection, not the
        /// one the editors were built for.
        /// </summary>
        private readonly DataGridView dataGridView;
        /// <summary>
        /// Used only to supply the zone list for the Zone editor.
        /// </summary>
        private readonly MainDocumentClass mainDocument;
        private IContainer components;
        private Button buttonClose;
        /// <summary>
        /// Receives the editor rows the constructor adds. Its first column sizes to the labels and
        /// the second takes the remaining width.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel1;
        private Button button1;
        private TableLayoutPanel tableLayoutPanel2;
        private BindingSource bindingSource1;

        public OutputMassChangeForm(MainDocumentClass document, DataGridView dataGridView)
        {
            this.mainDocument = document;
            this.dataGridView = dataGridView;
            // Set before any control is created. The labels and editors added below set no font of
            // their own, so they inherit this one from the form.
            this.Font = WinFormFonts.ExtraSmallFont;
            this.InitializeComponent();

            // Each counter counts editable selected cells in one column. Only whether a count is
            // above zero matters: it decides whether that column gets an editor row. Low Set cells
            // go to lvdimmercount or hvdimmercount, and High Set cells go to lvrelaycount or
            // hvrelaycount.
            uint count = 0;
            uint thresholdcount = 0;
            uint lvrelaycount = 0;
            uint lvdimmercount = 0;
            uint hvrelaycount = 0;
            uint hvdimmercount = 0;
            uint dalririoRelaysCount = 0;
            uint dalririoCurveCount = 0;
            uint relayCount = 0;
            uint dimmerCount = 0;

            // Next free row in tableLayoutPanel1. Each added editor takes this row and advances
            // it, so rows stack in the fixed order of the if-blocks below, whatever the order of
            // the selection.
            int rowIndex = 0;
            // GetCellCount(Selected) is the size of SelectedCells, so i stays within range.
            for (int i = 0; i < dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                // Read-only cells count toward no editor. Each handler skips them the same way, so
                // a column whose selected cells are all read-only gets no editor and is never
                // written.
                if (dataGridView.SelectedCells[i].ReadOnly)
                {
                    continue;
                }

                int colIndex = dataGridView.SelectedCells[i].ColumnIndex;
                int rowIn = dataGridView.SelectedCells[i].RowIndex;
                // Columns are matched by exact header text. The handlers use the same strings, so
                // renaming a header breaks both the counting and the writes for that column.
                // Headers not listed here are ignored.
                switch (dataGridView.Columns[colIndex].HeaderText)
                {
                    case "Relay":
                        relayCount++;
                        break;

                    case "Dimmer":
                        dimmerCount++;
                        break;
                    case "dalriRio Relay":
                        dalririoRelaysCount++;
                        break;

                    case "Dimmer Curve":
                        dalririoCurveCount++;
                        break;

                    case "Threshold":
                        thresholdcount++;
                        break;

                    case "Low Set":
                        {
                            // Unboxing needs a non-null OutputType cell holding this enum; a null
                            // value throws. dalriRio low-voltage dimmer and dalriRio relay rows count
                            // toward the low-voltage editor, and all other rows toward the
                            // high-voltage one.
                            if (this.IsLowVoltageRow(rowIn))
                            {
                                lvdimmercount++;
                            }
                            else
                            {
                                hvdimmercount++;
                            }

                            break;
                        }
                    // Split the same way as Low Set: High Set cells on a low-voltage row count
                    // toward lvrelaycount, and all others toward hvrelaycount.
                    case "High Set":
                        {
                            if (this.IsLowVoltageRow(rowIn))
                            {
                                lvrelaycount++;
                            }
                            else
                            {
                                hvrelaycount++;
                            }

                            break;
                        }
                    case "Zone ID":
                        count++;
                        break;
                }
            }

            // Editor rows are added in this order: dalriRio Relay, Dimmer Curve, Relay, Dimmer,
            // Threshold, the four voltage editors, then Zone.
            if (dalririoRelaysCount > 0)
            {
                Label dalririoRelayLabel = new Label
                {
                    Text = "dalriRio Relay:",
                    TextAlign = System.Drawing.ContentAlignment.MiddleRight,
                };
                ComboBox dalriRioRelayTypeComboBox = new ComboBox
                {
                    Dock = DockStyle.Fill,
                };
                dalriRioRelayTypeComboBox.Items.Clear();
                // Each index from 0 to the number of names minus one is cast to the enum. The
                // listed items therefore match the declared members only if the values run
                // contiguously from 0.
                for (int relayTypeIndex = 0; relayTypeIndex < Enum.GetNames(typeof(FirmwareDalriRioRelayType)).Length; relayTypeIndex++)
                {
                    dalriRioRelayTypeComboBox.Items.Add((FirmwareDalriRioRelayType) (byte) relayTypeIndex);
                }

                // No item is preselected. The handler is attached only after this, so building the
                // list writes nothing to the grid; the first write happens when the user picks an
                // item.
                dalriRioRelayTypeComboBox.SelectedIndex = -1;
                dalriRioRelayTypeComboBox.SelectedValueChanged += this.DalriRioRelay_ValueChanged;

                this.tableLayoutPanel1.Controls.Add(dalririoRelayLabel, 0, rowIndex);
                // Post-increment: the editor goes into the same row as its label, then rowIndex
                // moves on for the next pair.
                this.tableLayoutPanel1.Controls.Add(dalriRioRelayTypeComboBox, 1, rowIndex++);
            }

            if (dalririoCurveCount > 0)
            {
                Label dalririoDimmerLabel = new Label
                {
                    Text = "Dimmer Curve:",
                    TextAlign = System.Drawing.ContentAlignment.MiddleRight,
                };
                ComboBox dalriRioCurveComboBox = new ComboBox
                {
                    Dock = DockStyle.Fill,
                };
                dalriRioCurveComboBox.Items.Clear();
                // The loop stops at the number of names minus one, so it offers values 0 through
                // count minus 2. With four names, only the values 0, 1 and 2 are listed.
                for (int curveIndex = 0; curveIndex < Enum.GetNames(typeof(FirmwareDalriRioDimmerCurve)).Length - 1; curveIndex++)
                {
                    dalriRioCurveComboBox.Items.Add((FirmwareDalriRioDimmerCurve) (byte) curveIndex);
                }

                dalriRioCurveComboBox.SelectedIndex = -1;
                dalriRioCurveComboBox.SelectedValueChanged += this.DalriRioDimmer_ValueChanged;

                this.tableLayoutPanel1.Controls.Add(dalririoDimmerLabel, 0, rowIndex);
                this.tableLayoutPanel1.Controls.Add(dalriRioCurveComboBox, 1, rowIndex++);
            }

            if (relayCount > 0)
            {
                Label relayLabel = new Label
                {
                    Text = "Relay:",
                    TextAlign = System.Drawing.ContentAlignment.MiddleRight,
                };
                ComboBox relay = new ComboBox
                {
                    Dock = DockStyle.Fill,
                };
                relay.Items.Clear();
                for (int relayTypeIndex = 0; relayTypeIndex < Enum.GetNames(typeof(RelayType)).Length; relayTypeIndex++)
                {
                    // Cast straight from int, unlike the dalriRio lists, which cast through byte.
                    relay.Items.Add((RelayType) relayTypeIndex);
                }

                relay.SelectedIndex = -1;
                relay.SelectedValueChanged += this.FrescoRelay_ValueChanged;

                this.tableLayoutPanel1.Controls.Add(relayLabel, 0, rowIndex);
                this.tableLayoutPanel1.Controls.Add(relay, 1, rowIndex++);
            }

            if (dimmerCount > 0)
            {
                Label dimmerLabel = new Label
                {
                    Text = "Dimmer:",
                    TextAlign = System.Drawing.ContentAlignment.MiddleRight,
                };
                ComboBox dimmer = new ComboBox { Dock = DockStyle.Fill };
                dimmer.Items.Clear();
                for (int dimmerTypeIndex = 0; dimmerTypeIndex < Enum.GetNames(typeof(DimmerCurve)).Length; dimmerTypeIndex++)
                {
                    dimmer.Items.Add((DimmerCurve) dimmerTypeIndex);
                }

                dimmer.SelectedIndex = -1;
                dimmer.SelectedValueChanged += this.FrescoDimmer_ValueChanged;

                this.tableLayoutPanel1.Controls.Add(dimmerLabel, 0, rowIndex);
                this.tableLayoutPanel1.Controls.Add(dimmer, 1, rowIndex++);
            }

            if (thresholdcount > 0)
            {
                Label photocellLabel = new Label
                {
                    Text = "Threshold:",
                    TextAlign = System.Drawing.ContentAlignment.MiddleRight,
                };
                // Threshold has no blank state. -1 stands for "not chosen", and the text is hidden
                // by drawing it in the background colour until the user changes the value.
                NumericUpDown photocell = new NumericUpDown();
                photocell.ForeColor = photocell.BackColor;
                // Assignment runs right to left, so Minimum becomes -1 before Value is set to -1.
                // Setting Value below the current Minimum of 0 first would throw
                // ArgumentOutOfRangeException.
                photocell.Value = photocell.Minimum = -1M;
                photocell.Maximum = 100M;
                photocell.ValueChanged += this.Threshold_ValueChanged;

                this.tableLayoutPanel1.Controls.Add(photocellLabel, 0, rowIndex);
                this.tableLayoutPanel1.Controls.Add(photocell, 1, rowIndex++);
            }

            if (lvdimmercount > 0)
            {
                Label lvdimmerlowLabel = new Label
                {
                    Text = "Low Voltage Low Set:",
                    TextAlign = System.Drawing.ContentAlignment.MiddleRight,
                };
                // Each voltage combo gets its own BindingContext so it can bind before it is added
                // to the form. The two low-voltage combos share one list object, and a shared
                // context would make them follow each other's selection. ValueMember Key is what
                // the handlers write; DisplayMember Value is the text the user sees. SelectedIndex
                // -1 clears the selection, which binding would otherwise set to the first item,
                // and it runs before the handler is attached.
                ComboBox lvdimmerlow = new ComboBox()
                {
                    Dock = DockStyle.Fill,
                    BindingContext = new BindingContext(),
                    DataSource = VoltageSetting.LowVoltageSettings,
                    ValueMember = "Key",
                    DisplayMember = "Value",
                    SelectedIndex = -1,
                };
                lvdimmerlow.SelectedValueChanged += this.LowSetLV_ValueChanged;

                this.tableLayoutPanel1.Controls.Add(lvdimmerlowLabel, 0, rowIndex);
                this.tableLayoutPanel1.Controls.Add(lvdimmerlow, 1, rowIndex++);
            }

            if (lvrelaycount > 0)
            {
                Label lvdimmerhighLabel = new Label
                {
                    Text = "Low Voltage High Set:",
                    TextAlign = System.Drawing.ContentAlignment.MiddleRight,
                };
                ComboBox lvdimmerhigh = new ComboBox()
                {
                    Dock = DockStyle.Fill,
                    BindingContext = new BindingContext(),
                    DataSource = VoltageSetting.LowVoltageSettings,
                    ValueMember = "Key",
                    DisplayMember = "Value",
                    SelectedIndex = -1,
                };
                lvdimmerhigh.SelectedValueChanged += this.HighSetLV_ValueChanged;

                this.tableLayoutPanel1.Controls.Add(lvdimmerhighLabel, 0, rowIndex);
                this.tableLayoutPanel1.Controls.Add(lvdimmerhigh, 1, rowIndex++);
            }

            if (hvdimmercount > 0)
            {
                Label hvrelaylowLabel = new Label
                {
                    Text = "High Voltage Low Set:",
                    TextAlign = System.Drawing.ContentAlignment.MiddleRight,
                };
                // High-voltage editors bind to HighVoltageSettings, so their Keys are whole volts
                // from 10 to 120, not the tenths used by the low-voltage lists.
                ComboBox hvrelaylow = new ComboBox()
                {
                    Dock = DockStyle.Fill,
                    BindingContext = new BindingContext(),
                    DataSource = VoltageSetting.HighVoltageSettings,
                    ValueMember = "Key",
                    DisplayMember = "Value",
                    SelectedIndex = -1,
                };
                hvrelaylow.SelectedValueChanged += this.LowSetHV_ValueChanged;

                this.tableLayoutPanel1.Controls.Add(hvrelaylowLabel, 0, rowIndex);
                this.tableLayoutPanel1.Controls.Add(hvrelaylow, 1, rowIndex++);
            }

            if (hvrelaycount > 0)
            {
                Label hvrelayhighLabel = new Label
                {
                    Text = "High Voltage High Set:",
                    TextAlign = System.Drawing.ContentAlignment.MiddleRight,
                };
                ComboBox hvrelayhigh = new ComboBox()
                {
                    Dock = DockStyle.Fill,
                    BindingContext = new BindingContext(),
                    DataSource = VoltageSetting.HighVoltageSettings,
                    ValueMember = "Key",
                    DisplayMember = "Value",
                    SelectedIndex = -1,
                };
                hvrelayhigh.SelectedValueChanged += this.HighSetHV_ValueChanged;

                this.tableLayoutPanel1.Controls.Add(hvrelayhighLabel, 0, rowIndex);
                this.tableLayoutPanel1.Controls.Add(hvrelayhigh, 1, rowIndex++);
            }

            if (count > 0)
            {
                Label zoneLabel = new Label
                {
                    Text = "Zone:",
                    TextAlign = System.Drawing.ContentAlignment.MiddleRight,
                };
                // The zone list comes from the document's zones at the moment the dialog is built.
                // ValueMember is Id, and FormattedName is the text shown.
                ComboBox zone = new ComboBox()
                {
                    Dock = DockStyle.Fill,
                    BindingContext = new BindingContext(),
                    DataSource = new BindingList<ZoneModel>(mainDocument.SystemData.Zones.Collection),
                    ValueMember = "Id",
                    DisplayMember = "FormattedName",
                    SelectedIndex = -1,
                };
                zone.SelectedValueChanged += this.Zone_ValueChanged;

                this.tableLayoutPanel1.Controls.Add(zoneLabel, 0, rowIndex);
                // No increment, because Zone is always the last row added.
                this.tableLayoutPanel1.Controls.Add(zone, 1, rowIndex);
            }
        }

        /// <summary>
        /// Writes the Id of the chosen ZoneModel, not the model object, into every editable
        /// selected Zone ID cell.
        /// </summary>
        private void Zone_ValueChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (dataGridView.SelectedCells[i].ReadOnly)
                {
                    continue;
                }

                int colIndex = dataGridView.SelectedCells[i].ColumnIndex;

                if (dataGridView.Columns[colIndex].HeaderText == "Zone ID")
                {
                    dataGridView.SelectedCells[i].Value = ((ZoneModel) ((ComboBox) sender).SelectedItem).Id;
                }
            }
        }

        /// <summary>
        /// Writes the selected enum value itself (SelectedItem), not an index, into each editable
        /// dalriRio Relay cell.
        /// </summary>
        private void DalriRioRelay_ValueChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < this.dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (this.dataGridView.SelectedCells[i].ReadOnly)
                {
                    continue;
                }

                int colIndex = this.dataGridView.SelectedCells[i].ColumnIndex;

                if (this.dataGridView.Columns[colIndex].HeaderText == "dalriRio Relay")
                {
                    this.dataGridView.SelectedCells[i].Value = ((ComboBox) sender).SelectedItem;
                }
            }
        }

        /// <summary>
        /// Same pattern for Dimmer Curve cells, writing the chosen FirmwareDalriRioDimmerCurve
        /// value.
        /// </summary>
        private void DalriRioDimmer_ValueChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < this.dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (this.dataGridView.SelectedCells[i].ReadOnly)
                {
                    continue;
                }

                int colIndex = this.dataGridView.SelectedCells[i].ColumnIndex;

                if (this.dataGridView.Columns[colIndex].HeaderText == "Dimmer Curve")
                {
                    this.dataGridView.SelectedCells[i].Value = ((ComboBox) sender).SelectedItem;
                }
            }
        }

        /// <summary>
        /// Same pattern for Relay cells, writing the chosen RelayType value.
        /// </summary>
        private void FrescoRelay_ValueChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < this.dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (this.dataGridView.SelectedCells[i].ReadOnly)
                {
                    continue;
                }

                int colIndex = this.dataGridView.SelectedCells[i].ColumnIndex;

                if (this.dataGridView.Columns[colIndex].HeaderText == "Relay")
                {
                    this.dataGridView.SelectedCells[i].Value = ((ComboBox) sender).SelectedItem;
                }
            }
        }

        /// <summary>
        /// Same pattern for Dimmer cells, writing the chosen DimmerCurve value.
        /// </summary>
        private void FrescoDimmer_ValueChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < this.dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (this.dataGridView.SelectedCells[i].ReadOnly)
                {
                    continue;
                }

                int colIndex = this.dataGridView.SelectedCells[i].ColumnIndex;

                if (this.dataGridView.Columns[colIndex].HeaderText == "Dimmer")
                {
                    this.dataGridView.SelectedCells[i].Value = ((ComboBox) sender).SelectedItem;
                }
            }
        }

        /// <summary>
        /// Writes the spinner's decimal value into every editable selected Threshold cell. The
        /// first change also makes the hidden text visible.
        /// </summary>
        private void Threshold_ValueChanged(object sender, EventArgs e)
        {
            // The -1 "not chosen" value is never written. If the user steps back down to -1, the
            // value is forced to 0. That assignment raises ValueChanged again, so the nested call
            // writes 0, and then this call writes 0 as well.
            if (((NumericUpDown) sender).Value == -1M)
            {
                ((NumericUpDown) sender).Value = 0M;
            }

            ((NumericUpDown) sender).ForeColor = DefaultForeColor;

            for (int i = 0; i < this.dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (this.dataGridView.SelectedCells[i].ReadOnly)
                {
                    continue;
                }

                int colIndex = this.dataGridView.SelectedCells[i].ColumnIndex;

                if (this.dataGridView.Columns[colIndex].HeaderText == "Threshold")
                {
                    // Every editable selected Threshold cell receives the same value, from 0 to
                    // 100 once the -1 case is handled.
                    this.dataGridView.SelectedCells[i].Value = ((NumericUpDown) sender).Value;
                }
            }
        }

        /// <summary>
        /// Stores the list Key in tenths of a volt, not the label. It writes every editable
        /// selected Low Set cell on a low-voltage row. LowSetHV_ValueChanged does the
        /// same with the high-voltage keys on the other rows.
        /// </summary>
        private void LowSetLV_ValueChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < this.dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (this.dataGridView.SelectedCells[i].ReadOnly)
                {
                    continue;
                }

                int colIndex = this.dataGridView.SelectedCells[i].ColumnIndex;

                // Both tests must pass. A Low Set cell on a high-voltage row is left for
                // LowSetHV_ValueChanged, so choosing a low-voltage key never reaches a
                // high-voltage row.
                if (this.dataGridView.Columns[colIndex].HeaderText == "Low Set" && this.IsLowVoltageRow(this.dataGridView.SelectedCells[i].RowIndex))
                {
                    this.dataGridView.SelectedCells[i].Value = ((ComboBox) sender).SelectedValue;
                }
            }
        }

        /// <summary>
        /// Mirror of LowSetLV_ValueChanged for High Set cells on low-voltage rows. It writes the
        /// chosen Key, in tenths of a volt.
        /// </summary>
        private void HighSetLV_ValueChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < this.dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (this.dataGridView.SelectedCells[i].ReadOnly)
                {
                    continue;
                }

                int colIndex = this.dataGridView.SelectedCells[i].ColumnIndex;

                if (this.dataGridView.Columns[colIndex].HeaderText == "High Set" && this.IsLowVoltageRow(this.dataGridView.SelectedCells[i].RowIndex))
                {
                    this.dataGridView.SelectedCells[i].Value = ((ComboBox) sender).SelectedValue;
                }
            }
        }

        /// <summary>
        /// Reads the row's cell in the column whose Name is OutputType; this is the column name,
        /// not its header text. It is called once per matching selected cell in each voltage
        /// handler and once per Low Set or High Set cell in the constructor.
        /// </summary>
        private bool IsLowVoltageRow(int rowIndex)
        {
            OutputTypeEnum value = (OutputTypeEnum)this.dataGridView.Rows[rowIndex].Cells["OutputType"].Value;
            // Only these two output types count as low voltage; every other OutputTypeEnum value
            // is treated as high voltage.
            return value == OutputTypeEnum.DalriRioLowVoltageDimmer || value == OutputTypeEnum.DalriRioRelay;
        }

        /// <summary>
        /// Low Set cells on high-voltage rows get the chosen Key, which is whole volts from 10 to
        /// 120.
        /// </summary>
        private void LowSetHV_ValueChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < this.dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (this.dataGridView.SelectedCells[i].ReadOnly)
                {
                    continue;
                }

                int colIndex = this.dataGridView.SelectedCells[i].ColumnIndex;

                if (this.dataGridView.Columns[colIndex].HeaderText == "Low Set" && !this.IsLowVoltageRow(this.dataGridView.SelectedCells[i].RowIndex))
                {
                    this.dataGridView.SelectedCells[i].Value = ((ComboBox) sender).SelectedValue;
                }
            }
        }

        /// <summary>
        /// High Set cells on high-voltage rows get the chosen whole-volt Key. This is the
        /// counterpart of HighSetLV_ValueChanged.
        /// </summary>
        private void HighSetHV_ValueChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < this.dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (this.dataGridView.SelectedCells[i].ReadOnly)
                {
                    continue;
                }

                int colIndex = this.dataGridView.SelectedCells[i].ColumnIndex;

                if (this.dataGridView.Columns[colIndex].HeaderText == "High Set" && !this.IsLowVoltageRow(this.dataGridView.SelectedCells[i].RowIndex))
                {
                    this.dataGridView.SelectedCells[i].Value = ((ComboBox) sender).SelectedValue;
                }
            }
        }

        /// <summary>
        /// Only closes the form. Values were already written to the grid as each editor changed, so
        /// there is nothing to apply or roll back.
        /// </summary>
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Disposes the designer container, which holds bindingSource1, then lets the base form
        /// dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the static layout: tableLayoutPanel2 stacks tableLayoutPanel1 above button1, and
        /// the form and both panels auto-size. tableLayoutPanel1 starts with one row and gains a
        /// row for each editor the constructor adds, because the default grow style adds rows. Its
        /// white ForeColor is inherited by the labels.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.buttonClose = new Button();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.button1 = new Button();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.bindingSource1 = new BindingSource(this.components);
            this.tableLayoutPanel2.SuspendLayout();
            ((ISupportInitialize) this.bindingSource1).BeginInit();
            this.SuspendLayout();

            // buttonClose
            this.buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonClose.Location = new System.Drawing.Point(176, 3);
            this.buttonClose.Margin = new Padding(4);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(100, 28);
            this.buttonClose.TabIndex = 9;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += this.ButtonClose_Click;

            // tableLayoutPanel1
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.ForeColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 2);
            this.tableLayoutPanel1.Margin = new Padding(2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(230, 1);
            this.tableLayoutPanel1.TabIndex = 0;

            // button1
            this.button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button1.Location = new System.Drawing.Point(156, 17);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 9;
            this.button1.Text = "Close";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += this.ButtonClose_Click;

            // tableLayoutPanel2
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.button1, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(234, 43);
            this.tableLayoutPanel2.TabIndex = 10;

            // OutputMassChangeForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.FromArgb(133, 143, 154);
            this.ClientSize = new System.Drawing.Size(234, 43);
            this.Controls.Add(this.tableLayoutPanel2);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Margin = new Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OutputMassChangeForm";
            this.Opacity = 0.95D;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Edit Outputs";
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((ISupportInitialize) this.bindingSource1).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
