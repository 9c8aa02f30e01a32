/*
 * Lets the user set one value across many selected cells of a channel grid at once. The
 * constructor scans the grid's selected, editable cells and groups them by column header text. It
 * then adds one editor row for each attribute it found: intensity, color, pan, tilt, zoom, focus,
 * color temperature, delta UV and include. Each editor's change handler walks the grid's live
 * selection again and writes its value into every editable selected cell under the matching
 * header, so the targets follow whatever is selected at that moment. ChannelMergeModel is the row
 * object the color handler expects behind each grid row; it joins a channel's assignment and
 * attribute data and scales stored attribute values to the units shown in the grid.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PC_Config_Software;
using PC_Config_Software.App;
using PC_Config_Software.CustomControls;
using PC_Config_Software.Group;
using PC_Config_Software.Group.ViewModel;
using PC_Config_Software.Zone;
using PC_Config_Software.Utility;
using GalaSoft.MvvmLight.Messaging;

namespace PC_Config_Software.Scene
{
    public class SceneChannelMassChangeForm : Form
    {
        /// <summary>
        /// Grid owned by the caller; the form reads its selection, writes cell values and clears
        /// its selection on close.
        /// </summary>
        private DataGridView dataGridView;
        /// <summary>
        /// Supplies the shared ColorSelector dialog used by ColorButton_Click.
        /// </summary>
        private MainDocumentClass mainDocument;
        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and Dispose only runs the base
        /// disposal.
        /// </summary>
        private IContainer components;
        private Button buttonClose;
        /// <summary>
        /// Two-column panel (label, editor) that the constructor fills with one row per attribute
        /// found in the selection.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel1;
        /// <summary>
        /// Outer one-column panel holding the editor panel in row 0 and the Close button in row 1.
        /// </summary>
        private TableLayoutPanel tableLayoutPanel2;

        /// <summary>
        /// document and dataGridView must be non-null. The grid's selection at construction decides
        /// which editor rows appear, and every handler reads that selection again later.
        /// </summary>
        public SceneChannelMassChangeForm(MainDocumentClass document, DataGridView dataGridView)
        {
            mainDocument = document;
            this.dataGridView = dataGridView;

            // Must run first so that tableLayoutPanel1 exists before rows are added below.
            InitializeComponent();

            // The counters are only tested for being above zero, so they act as presence flags.
            uint intensityFlagCount = 0;

            bool isColorEdit = false;

            uint panFlagCount = 0;
            int minPan = 0;
            int maxPan = 0;

            uint tiltFlagCount = 0;
            int minTilt = 0;
            int maxTilt = 0;

            uint zoomFlagCount = 0;
            int minZoom = 0;
            int maxZoom = 0;

            uint focusFlagCount = 0;
            int minFocus = 0;
            int maxFocus = 0;

            uint colorTempFlagCount = 0;
            int minColorTemp = 0;
            int maxColorTemp = 0;

            uint deltaUVFlagCount = 0;
            int minDeltaUV = 0;
            int maxDeltaUV = 0;

            uint includeFlagCount = 0;

            // The count of selected cells matches SelectedCells, so i indexes it directly.
            // Read-only cells are skipped here and in every handler, so they never produce a row
            // or receive a value.
            for (int i = 0; i < this.dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (this.dataGridView.SelectedCells[i].ReadOnly == false)
                {
                    int column = this.dataGridView.SelectedCells[i].ColumnIndex;

                    // Cells are classified by exact header text. A renamed header silently drops
                    // that attribute, and the handlers match the same strings again.
                    switch (this.dataGridView.Columns[column].HeaderText)
                    {
                        case "Intensity":
                            intensityFlagCount++;
                            break;
                        // Both color columns map to a single color editor row.
                        case "Color (R,G,B)":
                            isColorEdit = true;
                            break;
                        case "Edit Color":
                            isColorEdit = true;
                            break;
                        case "Pan":
                            // Cells under this and the following numeric headers must be
                            // DataGridViewDisableNumericUpDownCell, or the cast throws. Each
                            // matching cell overwrites the min and max, so with several selected
                            // cells the last one in SelectedCells order sets the range.
                            minPan = (int)((DataGridViewDisableNumericUpDownCell)this.dataGridView.SelectedCells[i]).Minimum;
                            maxPan = (int)((DataGridViewDisableNumericUpDownCell)this.dataGridView.SelectedCells[i]).Maximum;
                            panFlagCount++;
                            break;
                        case "Tilt":
                            minTilt = (int)((DataGridViewDisableNumericUpDownCell)this.dataGridView.SelectedCells[i]).Minimum;
                            maxTilt = (int)((DataGridViewDisableNumericUpDownCell)this.dataGridView.SelectedCells[i]).Maximum;
                            tiltFlagCount++;
                            break;
                        case "Zoom":
                            minZoom = (int)((DataGridViewDisableNumericUpDownCell)this.dataGridView.SelectedCells[i]).Minimum;
                            maxZoom = (int)((DataGridViewDisableNumericUpDownCell)this.dataGridView.SelectedCells[i]).Maximum;
                            zoomFlagCount++;
                            break;
                        case "Focus":
                            minFocus = (int)((DataGridViewDisableNumericUpDownCell)this.dataGridView.SelectedCells[i]).Minimum;
                            maxFocus = (int)((DataGridViewDisableNumericUpDownCell)this.dataGridView.SelectedCells[i]).Maximum;
                            focusFlagCount++;
                            break;
                        case "Color Temp":
                            minColorTemp = (int)((DataGridViewDisableNumericUpDownCell)this.dataGridView.SelectedCells[i]).Minimum;
                            maxColorTemp = (int)((DataGridViewDisableNumericUpDownCell)this.dataGridView.SelectedCells[i]).Maximum;
                            colorTempFlagCount++;
                            break;
                        case "Delta UV":
                            minDeltaUV = (int)((DataGridViewDisableNumericUpDownCell)this.dataGridView.SelectedCells[i]).Minimum;
                            maxDeltaUV = (int)((DataGridViewDisableNumericUpDownCell)this.dataGridView.SelectedCells[i]).Maximum;
                            deltaUVFlagCount++;
                            break;
                        case "Include":
                            includeFlagCount++;
                            break;
                    }
                }
            }

            // Rows are added in a fixed order, whatever the selection order is; position is the
            // next free row.
            int position = 0;
            if (intensityFlagCount > 0)
            {
                Label label = new Label();
                label.Text = "Intensity:";
                label.TextAlign = ContentAlignment.MiddleRight;

                NumericUpDown intensityNumericUpDown = new NumericUpDown();
                // The intensity range is fixed at 0..100 rather than read from the cells. -1 is a
                // blank sentinel below the real range.
                intensityNumericUpDown.Minimum = -1;
                intensityNumericUpDown.Maximum = 100;
                intensityNumericUpDown.Value = -1;
                // Matching the fore and back colors hides the sentinel, so the box looks empty
                // until it is edited.
                intensityNumericUpDown.ForeColor = intensityNumericUpDown.BackColor;
                intensityNumericUpDown.Anchor = AnchorStyles.Left;
                // Handlers are attached after Value is set to the sentinel, so that initial
                // assignment writes nothing to the grid.
                intensityNumericUpDown.ValueChanged += new EventHandler(Intensity_ValueChanged);
                intensityNumericUpDown.GotFocus += new EventHandler(OnIntensityNumericUpDownGotFocus);
                intensityNumericUpDown.Click += new System.EventHandler(OnIntensityNumericUpDownClick);

                tableLayoutPanel1.Controls.Add(label, 0, position);
                tableLayoutPanel1.Controls.Add(intensityNumericUpDown, 1, position);
                position++;
            }

            if (isColorEdit)
            {
                Label label = new Label();
                label.Text = "Color:";
                label.TextAlign = ContentAlignment.MiddleRight;
                label.Anchor = AnchorStyles.Right;

                // Starts white because the selected rows may hold different colors.
                EditColorControl editColorControl = new EditColorControl(Color.White);
                editColorControl.Text = "Edit Color";
                // Removing the handler before adding it keeps exactly one subscription; on a new
                // control the removal does nothing.
                editColorControl.Click -= new System.EventHandler(ColorButton_Click);
                editColorControl.Click += new System.EventHandler(ColorButton_Click);

                tableLayoutPanel1.Controls.Add(label, 0, position);
                tableLayoutPanel1.Controls.Add(editColorControl, 1, position);
                position++;
            }

            if (panFlagCount > 0)
            {
                Label label = new Label();
                label.Text = "Pan:";
                label.TextAlign = ContentAlignment.MiddleRight;

                NumericUpDown panNumericUpDown = new NumericUpDown();
                // One below the selected cells' minimum is a hidden blank sentinel. For example, a
                // cell range of 0..360 gives a control range of -1..360 that starts at -1. Tilt,
                // zoom, focus, color temp and delta UV use the same scheme.
                panNumericUpDown.Minimum = minPan - 1;
                panNumericUpDown.Maximum = maxPan;
                panNumericUpDown.Value = minPan - 1;
                panNumericUpDown.ForeColor = panNumericUpDown.BackColor;
                // Attached after the sentinel Value is set, so construction writes nothing to the
                // grid.
                panNumericUpDown.ValueChanged += new EventHandler(Pan_ValueChanged);

                tableLayoutPanel1.Controls.Add(label, 0, position);
                tableLayoutPanel1.Controls.Add(panNumericUpDown, 1, position);
                position++;
            }

            if (tiltFlagCount > 0)
            {
                Label label = new Label();
                label.Text = "Tilt:";
                label.TextAlign = ContentAlignment.MiddleRight;

                NumericUpDown tiltNumericUpDown = new NumericUpDown();
                tiltNumericUpDown.Minimum = minTilt - 1;
                tiltNumericUpDown.Maximum = maxTilt;
                tiltNumericUpDown.Value = minTilt - 1;
                tiltNumericUpDown.ForeColor = tiltNumericUpDown.BackColor;
                tiltNumericUpDown.ValueChanged += new EventHandler(Tilt_ValueChanged);

                tableLayoutPanel1.Controls.Add(label, 0, position);
                tableLayoutPanel1.Controls.Add(tiltNumericUpDown, 1, position);
                position++;
            }

            if (zoomFlagCount > 0)
            {
                Label label = new Label();
                label.Text = "Zoom:";
                label.TextAlign = ContentAlignment.MiddleRight;

                NumericUpDown zoomNumericUpDown = new NumericUpDown();
                zoomNumericUpDown.Minimum = minZoom - 1;
                zoomNumericUpDown.Maximum = maxZoom;
                zoomNumericUpDown.Value = minZoom - 1;
                zoomNumericUpDown.ForeColor = zoomNumericUpDown.BackColor;
                zoomNumericUpDown.ValueChanged += new EventHandler(Zoom_ValueChanged);

                tableLayoutPanel1.Controls.Add(label, 0, position);
                tableLayoutPanel1.Controls.Add(zoomNumericUpDown, 1, position);
                position++;
            }

            if (focusFlagCount > 0)
            {
                Label label = new Label();
                label.Text = "Focus:";
                label.TextAlign = ContentAlignment.MiddleRight;

                NumericUpDown focusNumericUpDown = new NumericUpDown();
                focusNumericUpDown.Minimum = minFocus - 1;
                focusNumericUpDown.Maximum = maxFocus;
                focusNumericUpDown.Value = minFocus - 1;
                focusNumericUpDown.ForeColor = focusNumericUpDown.BackColor;
                focusNumericUpDown.ValueChanged += new EventHandler(Focus_ValueChanged);

                tableLayoutPanel1.Controls.Add(label, 0, position);
                tableLayoutPanel1.Controls.Add(focusNumericUpDown, 1, position);
                position++;
            }

            if (colorTempFlagCount > 0)
            {
                Label label = new Label();
                label.Text = "Color Temp:";
                label.TextAlign = ContentAlignment.MiddleRight;

                NumericUpDown colorTempNumericUpDown = new NumericUpDown();
                colorTempNumericUpDown.Minimum = minColorTemp - 1;
                colorTempNumericUpDown.Maximum = maxColorTemp;
                colorTempNumericUpDown.Value = minColorTemp - 1;
                colorTempNumericUpDown.ForeColor = colorTempNumericUpDown.BackColor;
                colorTempNumericUpDown.ValueChanged += new EventHandler(ColorTemp_ValueChanged);

                tableLayoutPanel1.Controls.Add(label, 0, position);
                tableLayoutPanel1.Controls.Add(colorTempNumericUpDown, 1, position);
                position++;
            }

            if (deltaUVFlagCount > 0)
            {
                Label label = new Label();
                label.Text = "Delta UV:";
                label.TextAlign = ContentAlignment.MiddleRight;

                NumericUpDown deltaUVNumericUpDown = new NumericUpDown();
                deltaUVNumericUpDown.Minimum = minDeltaUV - 1;
                deltaUVNumericUpDown.Maximum = maxDeltaUV;
                deltaUVNumericUpDown.Value = minDeltaUV - 1;
                deltaUVNumericUpDown.ForeColor = deltaUVNumericUpDown.BackColor;
                deltaUVNumericUpDown.ValueChanged += new EventHandler(DeltaUV_ValueChanged);

                tableLayoutPanel1.Controls.Add(label, 0, position);
                tableLayoutPanel1.Controls.Add(deltaUVNumericUpDown, 1, position);
                position++;
            }

            if (includeFlagCount > 0)
            {
                // There is no separate label; the checkbox text serves as one, in the editor
                // column. It starts unchecked whatever the cells hold, so the first click writes
                // true to every selected Include cell.
                CheckBox checkBox = new CheckBox();
                checkBox.Text = "Include:";
                checkBox.Checked = false;
                checkBox.CheckedChanged += new EventHandler(IncludeChannel_ValueChanged);

                tableLayoutPanel1.Controls.Add(checkBox, 1, position);
                position++;
            }
        }

        /// <summary>
        /// Selects the whole text on click so that typing replaces the number.
        /// </summary>
        private void OnIntensityNumericUpDownClick(object sender, EventArgs e)
        {
            ((NumericUpDown)sender).Select(0, ((NumericUpDown)sender).Text.Length);
        }

        /// <summary>
        /// The sentinel -1 means nothing has been chosen yet. On first focus the value drops to 0
        /// and Minimum rises to 0, so -1 can no longer be reached. Setting Value raises
        /// ValueChanged, so merely focusing the blank box writes 0 into the selected Intensity
        /// cells.
        /// </summary>
        private void OnIntensityNumericUpDownGotFocus(object sender, EventArgs e)
        {
            if (((NumericUpDown)sender).Value == (System.Decimal)(-1))
            {
                ((NumericUpDown)sender).Value = (System.Decimal)0;
                ((NumericUpDown)sender).Minimum = (System.Decimal)0;
            }

            ((NumericUpDown)sender).ForeColor = System.Windows.Forms.Control.DefaultForeColor;
        }

        /// <summary>
        /// Writes the control's decimal value straight into every editable selected cell whose
        /// header is exactly Intensity.
        /// </summary>
        private void Intensity_ValueChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (dataGridView.SelectedCells[i].ReadOnly == false)
                {
                    int column = dataGridView.SelectedCells[i].ColumnIndex;

                    if (dataGridView.Columns[column].HeaderText == "Intensity")
                    {
                        // Intensity gets no clamping here. The control's own Minimum of -1 is raised
                        // to 0 on focus, so the hidden value is never written.
                        dataGridView.SelectedCells[i].Value = ((NumericUpDown)sender).Value;
                    }
                }
            }
        }

        /// <summary>
        /// ShowDialog blocks until the selector closes. The button and the rows are updated only
        /// when withColor() reports that a color was picked.
        /// </summary>
        private void ColorButton_Click(object sender, EventArgs e)
        {
            mainDocument.ColorSelector.ShowDialog();
            mainDocument.ColorSelector.Visible = false;

            if (mainDocument.ColorSelector.withColor())
            {
                //Update the colors
                ((EditColorControl)sender).SetColor(Color.FromArgb(mainDocument.ColorSelector.returnColor().red, mainDocument.ColorSelector.returnColor().green, mainDocument.ColorSelector.returnColor().blue));

                // Each selected cell in either color column updates its row's model. A row with
                // both color cells selected is set twice, with the same color.
                for (int i = 0; i < dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
                {
                    if (dataGridView.SelectedCells[i].ReadOnly == false)
                    {

                        int column = dataGridView.SelectedCells[i].ColumnIndex;
                        int row = dataGridView.SelectedCells[i].RowIndex;

                        // Matches by column Name rather than header text, unlike the other
                        // handlers. Columns named ColorAsString and EditColor must both exist in
                        // the grid.
                        if ((dataGridView.Columns["ColorAsString"].Index == column) || (dataGridView.Columns["EditColor"].Index == column))
                        {
                            // The color goes to the bound ChannelMergeModel rather than to the
                            // cell. Its MyColor setter raises PropertyChanged for MyColor and
                            // ColorAsString, so a listening binding can refresh both columns. Any
                            // exception is swallowed and that row is skipped; this includes a
                            // DataBoundItem of another type failing the cast.
                            try
                            {
                                ChannelMergeModel channelMergeModel = (ChannelMergeModel)dataGridView.Rows[row].DataBoundItem;
                                if (channelMergeModel != null)
                                {
                                    channelMergeModel.MyColor = Color.FromArgb(mainDocument.ColorSelector.returnColor().red, mainDocument.ColorSelector.returnColor().green, mainDocument.ColorSelector.returnColor().blue);
                                }
                            }
                            catch
                            { }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A value stepped down onto the sentinel Minimum snaps back to Minimum+1, the lowest real
        /// value; for example, range -1..360 snaps -1 to 0. That assignment re-enters this handler,
        /// which writes 0 to the cells, and the outer call then writes the same value again. The
        /// first change also reveals the number by restoring the default ForeColor.
        /// </summary>
        private void Pan_ValueChanged(object sender, EventArgs e)
        {
            if (((NumericUpDown)sender).Value == ((NumericUpDown)sender).Minimum)
            {
                ((NumericUpDown)sender).Value = ((NumericUpDown)sender).Minimum + 1;
            }
            ((NumericUpDown)sender).ForeColor = System.Windows.Forms.Control.DefaultForeColor;

            // Writes the value into every editable selected cell whose header is exactly Pan.
            for (int i = 0; i < dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (dataGridView.SelectedCells[i].ReadOnly == false)
                {
                    int column = dataGridView.SelectedCells[i].ColumnIndex;

                    if (dataGridView.Columns[column].HeaderText == "Pan")
                    {
                        dataGridView.SelectedCells[i].Value = ((NumericUpDown)sender).Value;
                    }
                }
            }
        }

        /// <summary>
        /// Same sentinel snap and write as Pan_ValueChanged, for cells under the Tilt header.
        /// </summary>
        private void Tilt_ValueChanged(object sender, EventArgs e)
        {
            if (((NumericUpDown)sender).Value == ((NumericUpDown)sender).Minimum)
            {
                ((NumericUpDown)sender).Value = ((NumericUpDown)sender).Minimum + 1;
            }
            ((NumericUpDown)sender).ForeColor = System.Windows.Forms.Control.DefaultForeColor;

            for (int i = 0; i < dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (dataGridView.SelectedCells[i].ReadOnly == false)
                {
                    int column = dataGridView.SelectedCells[i].ColumnIndex;

                    if (dataGridView.Columns[column].HeaderText == "Tilt")
                    {
                        dataGridView.SelectedCells[i].Value = ((NumericUpDown)sender).Value;
                    }
                }
            }
        }

        /// <summary>
        /// Same sentinel snap and write as Pan_ValueChanged, for cells under the Zoom header.
        /// </summary>
        private void Zoom_ValueChanged(object sender, EventArgs e)
        {
            if (((NumericUpDown)sender).Value == ((NumericUpDown)sender).Minimum)
            {
                ((NumericUpDown)sender).Value = ((NumericUpDown)sender).Minimum + 1;
            }
            ((NumericUpDown)sender).ForeColor = System.Windows.Forms.Control.DefaultForeColor;

            for (int i = 0; i < dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (dataGridView.SelectedCells[i].ReadOnly == false)
                {
                    int column = dataGridView.SelectedCells[i].ColumnIndex;

                    if (dataGridView.Columns[column].HeaderText == "Zoom")
                    {
                        dataGridView.SelectedCells[i].Value = ((NumericUpDown)sender).Value;
                    }
                }
            }
        }

        /// <summary>
        /// Same sentinel snap and write as Pan_ValueChanged, for cells under the Focus header.
        /// </summary>
        private void Focus_ValueChanged(object sender, EventArgs e)
        {
            if (((NumericUpDown)sender).Value == ((NumericUpDown)sender).Minimum)
            {
                ((NumericUpDown)sender).Value = ((NumericUpDown)sender).Minimum + 1;
            }
            ((NumericUpDown)sender).ForeColor = System.Windows.Forms.Control.DefaultForeColor;

            for (int i = 0; i < dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (dataGridView.SelectedCells[i].ReadOnly == false)
                {
                    int column = dataGridView.SelectedCells[i].ColumnIndex;

                    if (dataGridView.Columns[column].HeaderText == "Focus")
                    {
                        dataGridView.SelectedCells[i].Value = ((NumericUpDown)sender).Value;
                    }
                }
            }
        }

        /// <summary>
        /// Same sentinel snap and write as Pan_ValueChanged, for cells under the Color Temp header.
        /// </summary>
        private void ColorTemp_ValueChanged(object sender, EventArgs e)
        {
            if (((NumericUpDown)sender).Value == ((NumericUpDown)sender).Minimum)
            {
                ((NumericUpDown)sender).Value = ((NumericUpDown)sender).Minimum + 1;
            }
            ((NumericUpDown)sender).ForeColor = System.Windows.Forms.Control.DefaultForeColor;

            for (int i = 0; i < dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (dataGridView.SelectedCells[i].ReadOnly == false)
                {
                    int column = dataGridView.SelectedCells[i].ColumnIndex;

                    if (dataGridView.Columns[column].HeaderText == "Color Temp")
                    {
                        dataGridView.SelectedCells[i].Value = ((NumericUpDown)sender).Value;
                    }
                }
            }
        }

        /// <summary>
        /// Same sentinel snap and write as Pan_ValueChanged, for cells under the Delta UV header.
        /// </summary>
        private void DeltaUV_ValueChanged(object sender, EventArgs e)
        {
            if (((NumericUpDown)sender).Value == ((NumericUpDown)sender).Minimum)
            {
                ((NumericUpDown)sender).Value = ((NumericUpDown)sender).Minimum + 1;
            }
            ((NumericUpDown)sender).ForeColor = System.Windows.Forms.Control.DefaultForeColor;

            for (int i = 0; i < dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (dataGridView.SelectedCells[i].ReadOnly == false)
                {
                    int column = dataGridView.SelectedCells[i].ColumnIndex;

                    if (dataGridView.Columns[column].HeaderText == "Delta UV")
                    {
                        dataGridView.SelectedCells[i].Value = ((NumericUpDown)sender).Value;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the checkbox state into the selected Include cells. There is no sentinel here, so
        /// both true and false are written.
        /// </summary>
        private void IncludeChannel_ValueChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < dataGridView.GetCellCount(DataGridViewElementStates.Selected); i++)
            {
                if (dataGridView.SelectedCells[i].ReadOnly == false)
                {
                    int column = dataGridView.SelectedCells[i].ColumnIndex;

                    if (dataGridView.Columns[column].HeaderText == "Include")
                    {
                        dataGridView.SelectedCells[i].Value = ((CheckBox)sender).Checked;
                    }
                }
            }

            // Reloads the current cell's value into its editor, so a cell already in edit mode
            // shows the new state.
            dataGridView.RefreshEdit();
        }

        /// <summary>
        /// The selection is cleared before closing, so the cells just edited are no longer selected
        /// in the grid.
        /// </summary>
        private void ButtonClose_Click(object sender, EventArgs e)
        {
            dataGridView.ClearSelection();
            Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// tableLayoutPanel1 starts with one row and grows as the constructor adds rows. AutoSize
        /// on the panels and on the form lets the dialog grow to fit them.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SceneChannelMassChangeForm));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonClose = new System.Windows.Forms.Button();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.ForeColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 2);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(246, 1);
            this.tableLayoutPanel1.TabIndex = 34;
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonClose.Location = new System.Drawing.Point(172, 20);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 9;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.buttonClose, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(250, 46);
            this.tableLayoutPanel2.TabIndex = 35;
            // 
            // SceneChannelMassChangeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(133)))), ((int)(((byte)(143)))), ((int)(((byte)(154)))));
            this.ClientSize = new System.Drawing.Size(250, 46);
            this.Controls.Add(this.tableLayoutPanel2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SceneChannelMassChangeForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Edit Channel Attributes";
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

    /// <summary>
    /// Passes reads and writes through to the wrapped assignment and attribute objects while
    /// scaling the attribute units, so edits change those objects directly.
    /// </summary>
    public class ChannelMergeModel : INotifyPropertyChanged
    {
        private ChannelAssignmentModel channelAssignment;
        private ChannelAttributeModel channelAttribute;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when there is a subscriber. Only MyColor calls it, so the
        /// other properties change without any notification.
        /// </summary>
        protected void NotifyPropertyChanged(String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Resolves a display name once from the group or zone list. If the target is not found, or
        /// is of another type, TargetName stays null and Assignment falls back.
        /// </summary>
        public ChannelMergeModel(ChannelAssignmentModel channelAssignment, ChannelAttributeModel channelAttribute, SystemDataModel systemData)
        {
            this.channelAssignment = channelAssignment;
            this.channelAttribute = channelAttribute;

            if(this.channelAssignment.TargetType == Constants.ChannelTargetTypeEnum.Group)
            {
                GroupModel group = systemData.Groups.GetGroup(this.channelAssignment.TargetId);
                if (group != null)
                {
                    TargetName = group.FormattedName;
                }
            }
            else if (this.channelAssignment.TargetType == Constants.ChannelTargetTypeEnum.Zone)
            {
                ZoneModel zone = systemData.Zones.GetZone(this.channelAssignment.TargetId);
                if (zone != null)
                {
                    TargetName = zone.FormattedName;
                }
            }
        }

        public byte ChannelNumber
        {
            // The stored number is zero-based and shown one-based: stored 0 shows as 1. The byte
            // cast wraps a sum of 256 to 0.
            get { return (byte)(channelAssignment.ChannelNumber + 1); }
        }

        public Constants.ChannelTargetTypeEnum TargetType
        {
            get { return channelAssignment.TargetType; }
            // The TargetType and TargetId setters do not touch TargetName, so Assignment keeps the
            // name resolved in the constructor.
            set { channelAssignment.TargetType = value; }
        }

        public UInt32 TargetId
        {
            get { return channelAssignment.TargetId; }
            set { channelAssignment.TargetId = value; }
        }

        public string Assignment
        {
            get
            {
                // Order of preference: the resolved name, then Zone or Group with the id (for
                // example "Zone 5"), otherwise Unassigned.
                if (String.IsNullOrEmpty(TargetName) == false)
                {
                    return TargetName;
                }
                else if (channelAssignment.TargetType == Constants.ChannelTargetTypeEnum.Zone)
                {
                    return "Zone " + channelAssignment.TargetId.ToString();
                }
                else if (channelAssignment.TargetType == Constants.ChannelTargetTypeEnum.Group)
                {
                    return "Group " + channelAssignment.TargetId.ToString();
                }

                return "Unassigned";
            }
        }

        public string Name
        {
            get { return channelAssignment.Name; }
            set { channelAssignment.Name = value; }
        }

        public Color MyColor
        {
            get { return channelAttribute.MyColor; }
            set
            {
                // Both notifications fire because ColorAsString is derived from MyColor.
                channelAttribute.MyColor = value;
                NotifyPropertyChanged("MyColor");
                NotifyPropertyChanged("ColorAsString");
            }
        }

        public String ColorAsString
        {
            get
            {
                // Formats the color as "R, G, B", for example 255, 128, 0; alpha is not shown.
                return channelAttribute.MyColor.R.ToString() + ", "
                    + channelAttribute.MyColor.G.ToString() + ", "
                    + channelAttribute.MyColor.B.ToString();
            }
        }

        public int Intensity
        {
            // Stored in thousandths: stored 75000 reads 75, and setting 75 stores 75000. Integer
            // division truncates, so 75999 also reads 75.
            get { return channelAttribute.Intensity / 1000; }
            set { channelAttribute.Intensity = value * 1000; }
        }

        public int Shade
        {
            // Dividing by 1 leaves Shade unscaled.
            get { return channelAttribute.Shade / 1; }
            set { channelAttribute.Shade = value; }
        }

        public int Pan
        {
            // Stored in fiftieths: stored 9000 reads 180, and setting 180 stores 9000. Remainders
            // below 50 are dropped on read.
            get { return channelAttribute.Pan / 50; }
            set { channelAttribute.Pan = value * 50; }
        }

        public int Tilt
        {
            // Tilt, Zoom and Focus all scale by 100: stored 4550 reads 45, and setting 45 stores
            // 4500.
            get { return channelAttribute.Tilt / 100; }
            set { channelAttribute.Tilt = value * 100; }
        }

        public int Zoom
        {
            get { return channelAttribute.Zoom / 100; }
            set { channelAttribute.Zoom = value * 100; }
        }

        public int Focus
        {
            get { return channelAttribute.Focus / 100; }
            set { channelAttribute.Focus = value * 100; }
        }

        public int ColorTemp
        {
            // ColorTemp and DeltaUV pass through unscaled.
            get { return channelAttribute.ColorTemp / 1; }
            set { channelAttribute.ColorTemp = value; }
        }

        public int DeltaUV
        {
            get { return channelAttribute.DeltaUV; }
            set { channelAttribute.DeltaUV = value; }
        }

        public bool Include
        {
            get { return channelAttribute.Include; }
            set { channelAttribute.Include = value; }
        }

        /// <summary>
        /// Set only in the constructor; null when no group or zone was found.
        /// </summary>
        private string TargetName
        {
            get;
            set;
        }
    }
}
