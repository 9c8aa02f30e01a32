/*
 * Builds an editable grid of per-output light settings, either default rows for every group and
 * zone or rows taken from a scene's channel attributes, and lets the user pick a color per row.
 * FillSceneGrid replaces the caller's DataTable, binds it to the grid and adds only the Id and
 * Name columns up front. AddDataGridRow then adds each optional capability column the first time
 * any row supports it and unlocks that row's cells, and the Include column is added last. The
 * column objects, support flags, document and grid are static, so all callers share them and each
 * FillSceneGrid call resets them. The CellClick handler uses the stored document and grid to open
 * the color selector and write the chosen color back to the bound row.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml.Serialization;
using PC_Config_Software.Room;
using PC_Config_Software.App;
using PC_Config_Software.CustomControls;
using System.Data;
using PC_Config_Software.LibraryLoaders.ViewModel;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Scene
{
    /// <summary>
    /// Fills a data grid with the channels of a scene
    /// </summary>
    public static class SceneUtility
    {
        #region Static Variables

        /// <summary>
        /// Start color for rows built from groups and zones. This class never reassigns it, so
        /// those rows start black.
        /// </summary>
        private static Color tempColor = Color.Black;

        /// <summary>
        /// Column objects are created again on each FillSceneGrid call. They are kept static so
        /// AddDataGridRow can add them to the grid when a row first needs them.
        /// </summary>
        static DataGridViewDisableButtonColumn colorButton;
        static DataGridViewDisableTextBoxColumn colorSample;
        static DataGridViewDisableNumericUpDownColumn intensity;
        static DataGridViewDisableNumericUpDownColumn pan;
        static DataGridViewDisableNumericUpDownColumn tilt;
        static DataGridViewDisableNumericUpDownColumn zoom;
        static DataGridViewDisableNumericUpDownColumn focus;
        static DataGridViewDisableNumericUpDownColumn colorTemp;
        static DataGridViewDisableNumericUpDownColumn deltaUV;
        static DataGridViewCheckBoxColumn include;

        /// <summary>
        /// One flag per optional column. Each stays false until the first row whose capability
        /// supports that attribute, and then the column is added. FillSceneGrid clears them, so a
        /// later call starts with no optional columns.
        /// </summary>
        static bool supportsColor = false;
        static bool supportsIntensity = false;
        static bool supportsPan = false;
        static bool supportsTilt = false;
        static bool supportsZoom = false;
        static bool supportsFocus = false;
        static bool supportsColorTemp = false;
        static bool supportsDeltaUV = false;

        #endregion

        #region Static Fields

        /// <summary>
        /// Set by FillSceneGrid for the click handler, which receives only event arguments. A later
        /// call replaces them, so the handler acts on the most recently filled grid and document.
        /// </summary>
        static MainDocumentClass mainDocument;
        static DataGridView dataGridView;
        static ColorDialog colorDialog1;

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the grid from scratch. With scene null, rows come from every group and then
        /// every zone of the document, with default values. Otherwise rows come from the scene's
        /// channel attributes that map to a targeted channel assignment in room. The new DataTable
        /// is handed back through dataTable, and for scene rows its Node column holds the source
        /// ChannelAttributeModel; group and zone rows have null there.
        /// </summary>
        public static void FillSceneGrid(MainDocumentClass document, ref DataTable dataTable, DataGridView dataGridView1, RoomModel room, SceneModel scene = null)
        {
            mainDocument = document;
            dataGridView = dataGridView1;
            colorDialog1 = new ColorDialog();

            dataGridView1.Columns.Clear();
            dataTable = new DataTable();
            dataGridView1.DataSource = dataTable;
            // Removing the handler before adding it leaves exactly one handler when the same grid
            // is filled more than once. Without this, each refill would add another handler, and
            // one click would open the color dialog several times.
            dataGridView.CellClick -= DataGridView1_CellClick;
            dataGridView.CellClick += DataGridView1_CellClick;

            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToResizeRows = false;
            dataGridView1.MultiSelect = false;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.SelectionMode = DataGridViewSelectionMode.CellSelect;
            // AutoGenerateColumns is turned off before the table has any columns, so the grid
            // shows only the columns added explicitly below. Color and Node stay in the table but
            // get no visible column.
            dataGridView1.AutoGenerateColumns = false;

            supportsColor = false;
            supportsIntensity = false;
            supportsPan = false;
            supportsTilt = false;
            supportsZoom = false;
            supportsFocus = false;
            supportsColorTemp = false;
            supportsDeltaUV = false;

            #region Datatable

            // The column order here must match the object arrays passed to Rows.Add below, since
            // those arrays fill the columns by position.
            dataTable.Columns.Add("ChannelId", typeof(uint));
            dataTable.Columns.Add("ChannelName", typeof(string));
            dataTable.Columns.Add("Color", typeof(Color));
            dataTable.Columns.Add("Intensity", typeof(int));
            dataTable.Columns.Add("Pan", typeof(int));
            dataTable.Columns.Add("Tilt", typeof(int));
            dataTable.Columns.Add("Zoom", typeof(int));
            dataTable.Columns.Add("Focus", typeof(int));
            dataTable.Columns.Add("ColorTemp", typeof(int));
            dataTable.Columns.Add("DeltaUV", typeof(int));
            dataTable.Columns.Add("Include", typeof(bool));
            dataTable.Columns.Add("Node", typeof(ChannelAttributeModel));

            #endregion

            #region Columns

            // Only Id and Name are added to the grid before the rows. The optional columns are
            // added while rows are processed, and the rows receive their cells at that point.
            DataGridViewDisableTextBoxColumn id = new DataGridViewDisableTextBoxColumn();
            id.HeaderText = "Channel Id";
            id.Name = id.DataPropertyName = "ChannelId";
            id.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            id.Enabled = EnableEnum.ReadOnly;

            DataGridViewDisableTextBoxColumn name = new DataGridViewDisableTextBoxColumn();
            name.HeaderText = "Channel Name";
            name.Name = name.DataPropertyName = "ChannelName";
            name.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            name.Enabled = EnableEnum.Enabled;

            // The DataPropertyNames "Set Color" and "ColorSample" match no table column, so these
            // two columns are unbound. The button shows its column text, and the sample's color is
            // set per cell from the table's Color value.
            colorButton = new DataGridViewDisableButtonColumn();
            colorButton.HeaderText = colorButton.Text = "Set Color";
            colorButton.Name = colorButton.DataPropertyName = "Set Color";
            colorButton.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            colorButton.UseColumnTextForButtonValue = true;
            colorButton.Enabled = EnableEnum.Disabled;

            colorSample = new DataGridViewDisableTextBoxColumn();
            colorSample.HeaderText = " ";
            colorSample.Name = colorSample.DataPropertyName = "ColorSample";
            colorSample.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            colorSample.Enabled = EnableEnum.Disabled;

            // Every optional column starts Disabled, and AddDataGridRow enables only the cells of
            // rows whose output supports that attribute. The 0 to 100 range fits the stored
            // intensity divided by 1000, for example 100 for a new group row.
            intensity = new DataGridViewDisableNumericUpDownColumn();
            intensity.HeaderText = "Intensity";
            intensity.Name = intensity.DataPropertyName = "Intensity";
            intensity.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            intensity.Enabled = EnableEnum.Disabled;
            intensity.DecimalPlaces = 0;
            intensity.Maximum = 100;
            intensity.Minimum = 0;
            intensity.Increment = 1;
            intensity.ThousandsSeparator = false;
            intensity.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            // Pan is limited to 0 to 360 and tilt to 0 to 180, after division by their
            // multipliers.
            pan = new DataGridViewDisableNumericUpDownColumn();
            pan.HeaderText = "Pan";
            pan.Name = pan.DataPropertyName = "Pan";
            pan.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            pan.Enabled = EnableEnum.Disabled;
            pan.DecimalPlaces = 0;
            pan.Maximum = 360;
            pan.Minimum = 0;
            pan.Increment = 1;
            pan.ThousandsSeparator = false;
            pan.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            tilt = new DataGridViewDisableNumericUpDownColumn();
            tilt.HeaderText = "Tilt";
            tilt.Name = tilt.DataPropertyName = "Tilt";
            tilt.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            tilt.Enabled = EnableEnum.Disabled;
            tilt.DecimalPlaces = 0;
            tilt.Maximum = 180;
            tilt.Minimum = 0;
            tilt.Increment = 1;
            tilt.ThousandsSeparator = false;
            tilt.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            zoom = new DataGridViewDisableNumericUpDownColumn();
            zoom.HeaderText = "Zoom";
            zoom.Name = zoom.DataPropertyName = "Zoom";
            zoom.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            zoom.Enabled = EnableEnum.Disabled;
            zoom.DecimalPlaces = 0;
            zoom.Maximum = 100;
            zoom.Minimum = 0;
            zoom.Increment = 1;
            zoom.ThousandsSeparator = false;
            zoom.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            focus = new DataGridViewDisableNumericUpDownColumn();
            focus.HeaderText = "Focus";
            focus.Name = focus.DataPropertyName = "Focus";
            focus.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            focus.Enabled = EnableEnum.Disabled;
            focus.DecimalPlaces = 0;
            focus.Maximum = 100;
            focus.Minimum = 0;
            focus.Increment = 1;
            focus.ThousandsSeparator = false;
            focus.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            // No range or format is set on this column. Each enabled cell gets its own row's range
            // in AddDataGridRow.
            colorTemp = new DataGridViewDisableNumericUpDownColumn();
            colorTemp.HeaderText = "Color Temp";
            colorTemp.Name = colorTemp.DataPropertyName = "ColorTemp";
            colorTemp.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            colorTemp.Enabled = EnableEnum.Disabled;

            // Delta UV is the only signed column, from -50 to 50. Its value is stored and shown
            // without any division.
            deltaUV = new DataGridViewDisableNumericUpDownColumn();
            deltaUV.HeaderText = "Delta UV";
            deltaUV.Name = deltaUV.DataPropertyName = "DeltaUV";
            deltaUV.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            deltaUV.Enabled = EnableEnum.Disabled;
            deltaUV.DecimalPlaces = 0;
            deltaUV.Maximum = 50;
            deltaUV.Minimum = -50;
            deltaUV.Increment = 1;
            deltaUV.ThousandsSeparator = false;
            deltaUV.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            // A plain checkbox column that is editable on every row. It is added after the
            // optional columns, so it ends up rightmost whichever of them exist.
            include = new DataGridViewCheckBoxColumn();
            include.HeaderText = "Include";
            include.Name = include.DataPropertyName = "Include";
            include.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

            dataGridView1.Columns.Add(id);
            dataGridView1.Columns.Add(name);

            #endregion

            #region Populate Table

            if (scene == null)
            {
                int currentRow = 0;               

                foreach (var group in mainDocument.SystemData.Groups.Collection)
                {                    
                    // The defaults are the start color, intensity 100, every other attribute 0,
                    // included, and no attribute node.
                    dataTable.Rows.Add(new object[] { group.Id, group.Name, tempColor, 100, 0, 0, 0, 0, 0, 0, true, null });

                    // The row index lets AddDataGridRow reach the grid row that binding has just
                    // created. Table and grid rows are added in step, so index n means the same
                    // row in both.
                    AddDataGridRow(currentRow, group.OutputCapability(mainDocument.SystemData), dataGridView1, dataTable);

                    currentRow++;
                }

                // Zones follow groups and continue the same counter. For example, two groups and
                // one zone give rows 0, 1 and 2.
                foreach (var zone in mainDocument.SystemData.Zones.Collection)
                {                    
                    dataTable.Rows.Add(new object[] { zone.Id, zone.Name, tempColor, 100, 0, 0, 0, 0, 0, 0, true, null });

                    AddDataGridRow(currentRow,mainDocument.SystemData.GetZoneOutputCapability(zone.Id), dataGridView1, dataTable);

                    currentRow++;
                }
            }
            else
            {
                int currentRow = 0;

                foreach (var channelAtrribute in scene.ChannelAttributeCollection)
                {
                    ChannelAssignmentModel channel = room.GetChannelAssignment(channelAtrribute.ChannelNumber);

                    // Channels with no target, or not in the room, get no row and do not advance currentRow. This keeps
                    // the grid row index aligned with the table row index.
                    if (channel != null && channel.TargetType != Constants.ChannelTargetTypeEnum.NA)
                    {
                        // The stored intensity is divided by 1000 for display, so 75000 is shown
                        // as 75, and pan, tilt, zoom and focus by their multipliers, so a pan of
                        // 2500 is shown as 50. The attribute itself is kept in the last column.
                        dataTable.Rows.Add(new object[] { channel.TargetId, channel.Name, channelAtrribute.MyColor, channelAtrribute.Intensity / 1000, channelAtrribute.Pan / ChannelAttributeModel.PanMultiplier, channelAtrribute.Tilt / ChannelAttributeModel.TiltMultiplier, channelAtrribute.Zoom / ChannelAttributeModel.ZoomMultiplier, channelAtrribute.Focus / ChannelAttributeModel.FocusMultiplier, channelAtrribute.ColorTemp, channelAtrribute.DeltaUV, channelAtrribute.Include, channelAtrribute });

                        // The capability comes from the channel assignment and not from the scene,
                        // so the enabled cells reflect what the channel's target supports.
                        AddDataGridRow(currentRow, channel.GetChannelCapability(mainDocument.SystemData), dataGridView1, dataTable);

                        currentRow++;
                    }
                }
            }

            // Adding this column last also gives every row its checkbox cell, including rows added
            // before any optional column existed.
            dataGridView1.Columns.Add(include);

            // Cells cloned from a column's template keep its state without ReadOnly, as the
            // template has no row; set again on the placed cells, Disabled makes them read-only.
            foreach (DataGridViewRow row in dataGridView1.Rows)
                foreach (var cell in row.Cells.OfType<DataGridViewDisableTextBoxCell>())
                    cell.Enabled = cell.Enabled;

            // Redraws the grid so the per-cell back colors and enabled states set above are shown.
            dataGridView1.Refresh();

            #endregion
        }

        /// <summary>
        /// Adds any optional column this row is the first to need, then unlocks and fills the row's
        /// supported cells. Columns appear in order of first need: if row 0 supports only intensity
        /// and row 1 supports color, Intensity comes before Set Color and its sample. Cells for
        /// attributes the row does not support keep the column's Disabled state. For a color row,
        /// the sample's back color is copied from the row's Color value.
        /// </summary>
        private static void AddDataGridRow(int currentRow, OutputCapabilityViewModel outputCapability, DataGridView dataGridView1, DataTable dataTable)
        {
            if (outputCapability.ColorSupported)
            {
                // The button and sample are added as a pair, so the sample always sits directly
                // right of the button.
                if (!supportsColor)
                {
                    supportsColor = true;
                    dataGridView1.Columns.Add(colorButton);
                    dataGridView1.Columns.Add(colorSample);
                }

                ((DataGridViewDisableButtonCell)dataGridView1["Set Color", currentRow]).ReadOnly = false;
                ((DataGridViewDisableButtonCell)dataGridView1["Set Color", currentRow]).Enabled = EnableEnum.Enabled;
                ((DataGridViewDisableTextBoxCell)dataGridView1["ColorSample", currentRow]).Enabled = EnableEnum.Enabled;
                ((DataGridViewDisableTextBoxCell)dataGridView1["ColorSample", currentRow]).Style.BackColor = (Color)dataTable.Rows[currentRow]["Color"];
            }
            // Each of the following blocks repeats the color pattern for one attribute. The grid
            // cell's value is copied from the table row with the same index.
            if (outputCapability.IntensitySupported)
            {
                if (!supportsIntensity)
                {
                    supportsIntensity = true;
                    dataGridView1.Columns.Add(intensity);
                }

                ((DataGridViewDisableNumericUpDownCell)dataGridView1["Intensity", currentRow]).ReadOnly = false;
                ((DataGridViewDisableNumericUpDownCell)dataGridView1["Intensity", currentRow]).Enabled = EnableEnum.Enabled;
                ((DataGridViewDisableNumericUpDownCell)dataGridView1["Intensity", currentRow]).Value = dataTable.Rows[currentRow]["Intensity"];
            }
            if (outputCapability.PanSupported)
            {
                if (!supportsPan)
                {
                    supportsPan = true;
                    dataGridView1.Columns.Add(pan);
                }

                ((DataGridViewDisableNumericUpDownCell)dataGridView1["Pan", currentRow]).ReadOnly = false;
                ((DataGridViewDisableNumericUpDownCell)dataGridView1["Pan", currentRow]).Enabled = EnableEnum.Enabled;
                ((DataGridViewDisableNumericUpDownCell)dataGridView1["Pan", currentRow]).Value = dataTable.Rows[currentRow]["Pan"];
            }
            if (outputCapability.TiltSupported)
            {
                if (!supportsTilt)
                {
                    supportsTilt = true;
                    dataGridView1.Columns.Add(tilt);
                }

                ((DataGridViewDisableNumericUpDownCell)dataGridView1["Tilt", currentRow]).ReadOnly = false;
                ((DataGridViewDisableNumericUpDownCell)dataGridView1["Tilt", currentRow]).Enabled = EnableEnum.Enabled;
                ((DataGridViewDisableNumericUpDownCell)dataGridView1["Tilt", currentRow]).Value = dataTable.Rows[currentRow]["Tilt"];
            }
            if (outputCapability.ZoomSupported)
            {
                if (!supportsZoom)
                {
                    supportsZoom = true;
                    dataGridView1.Columns.Add(zoom);
                }

                ((DataGridViewDisableNumericUpDownCell)dataGridView1["Zoom", currentRow]).ReadOnly = false;
                ((DataGridViewDisableNumericUpDownCell)dataGridView1["Zoom", currentRow]).Enabled = EnableEnum.Enabled;
                ((DataGridViewDisableNumericUpDownCell)dataGridView1["Zoom", currentRow]).Value = dataTable.Rows[currentRow]["Zoom"];
            }
            if (outputCapability.FocusSupported)
            {
                if (!supportsFocus)
                {
                    supportsFocus = true;
                    dataGridView1.Columns.Add(focus);
                }

                ((DataGridViewDisableNumericUpDownCell)dataGridView1["Focus", currentRow]).ReadOnly = false;
                ((DataGridViewDisableNumericUpDownCell)dataGridView1["Focus", currentRow]).Enabled = EnableEnum.Enabled;
                ((DataGridViewDisableNumericUpDownCell)dataGridView1["Focus", currentRow]).Value = dataTable.Rows[currentRow]["Focus"];
            }
            // Color temperature is not divided, so the cell shows the stored value directly.
            if (outputCapability.ColorTempSupported)
            {
                if (!supportsColorTemp)
                {
                    supportsColorTemp = true;
                    dataGridView1.Columns.Add(colorTemp);
                }

                ((DataGridViewDisableTextBoxCell)dataGridView1["ColorTemp", currentRow]).ReadOnly = false;
                ((DataGridViewDisableTextBoxCell)dataGridView1["ColorTemp", currentRow]).Enabled = EnableEnum.Enabled;
                // The range is the row's output's, as the advanced attributes' slider has it.
                ((DataGridViewDisableNumericUpDownCell)dataGridView1["ColorTemp", currentRow]).Minimum = outputCapability.ColorTempRange.DisplayLow;
                ((DataGridViewDisableNumericUpDownCell)dataGridView1["ColorTemp", currentRow]).Maximum = outputCapability.ColorTempRange.DisplayHigh;
                ((DataGridViewDisableTextBoxCell)dataGridView1["ColorTemp", currentRow]).Value = dataTable.Rows[currentRow]["ColorTemp"];
            }
            if (outputCapability.DeltaUVSupported)
            {
                if (!supportsDeltaUV)
                {
                    supportsDeltaUV = true;
                    dataGridView1.Columns.Add(deltaUV);
                }

                ((DataGridViewDisableNumericUpDownCell)dataGridView1["DeltaUV", currentRow]).ReadOnly = false;
                ((DataGridViewDisableNumericUpDownCell)dataGridView1["DeltaUV", currentRow]).Enabled = EnableEnum.Enabled;
                ((DataGridViewDisableNumericUpDownCell)dataGridView1["DeltaUV", currentRow]).Value = dataTable.Rows[currentRow]["DeltaUV"];
            }
        }

        /// <summary>
        /// Reacts only to clicks in the Set Color column, and uses the static grid and document
        /// stored by the last FillSceneGrid call.
        /// </summary>
        private static void DataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index means the header was clicked, which has no data row to update.
            if (e.RowIndex >= 0)
            {
                #region Color Button Click

                // This is null when no row supported color, because the column was never added.
                // The column is looked up by name because its index depends on which optional
                // columns were added before it.
                DataGridViewColumn setColorColumn = dataGridView.Columns["Set Color"];

                if (setColorColumn != null && e.ColumnIndex == setColorColumn.Index)
                {
                    // The document's shared color selector is shown modally and then hidden.
                    mainDocument.ColorSelector.ShowDialog();
                    mainDocument.ColorSelector.Visible = false;

                    // If the selector reports no color, the row is left unchanged.
                    if (mainDocument.ColorSelector.withColor())
                    {
                        // FromArgb with three components gives a fully opaque color.
                        Color currentColor = Color.FromArgb(mainDocument.ColorSelector.returnColor().red, mainDocument.ColorSelector.returnColor().green, mainDocument.ColorSelector.returnColor().blue);

                        // Both the button cell and the sample cell show the new color. The next
                        // line writes it to the bound DataRow's Color column, so it reaches the
                        // DataTable the caller received.
                        dataGridView[e.ColumnIndex, e.RowIndex].Style.BackColor = currentColor;
                        dataGridView["ColorSample", e.RowIndex].Style.BackColor = currentColor;

                        ((DataRowView)dataGridView.Rows[e.RowIndex].DataBoundItem).Row["Color"] = currentColor;
                        // UseColumnTextForButtonValue is set on the column, so the button keeps
                        // showing "Set Color" even though its value is now the color.
                        dataGridView[e.ColumnIndex, e.RowIndex].Value = currentColor;
                    }
                }
                #endregion
            }
        }

        #endregion
    }
}
