using NLog;
using PC_Config_Software.App;
using PC_Config_Software.Area;
using PC_Config_Software.CustomControls;
using PC_Config_Software.Group;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.Room;
using PC_Config_Software.Scene;
using PC_Config_Software.Utility;
using PC_Config_Software.Zone;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace PC_Config_Software.Inputs
{
    // Ignore Spelling: Checkbox
    // Ignore Spelling: Groupbox
    // Ignore Spelling: Dropdown
    // Ignore Spelling: Spinner
    /// <summary>
    /// The input grid view control.
    /// </summary>
    public partial class InputGridViewControl : UserControl
    {
        #region - Private Fields -

        /// <summary>
        /// The main document
        /// </summary>
        private MainDocumentClass mainDocument;

        /// <summary>
        /// bool to suppress notify property changed events while populating the grid
        /// </summary>
        private bool suppressUpdating;

        /// <summary>
        /// The flag to indicate whether we are dealing with global inputs
        /// </summary>
        private bool globalMode;

        /// <summary>
        /// The collection of fresco models whose inputs we have.
        /// </summary>
        private ObservableCollection<Frescos.FrescoModel> frescos;

        #endregion - Private Fields -

        #region - Properties -

        /// <summary>
        /// Gets or sets the previous zone or group value.
        /// </summary>
        /// <value>
        /// The previous zone or group value.
        /// </value>
        private object PreviousZoneOrGroupValue { get; set; }

        #endregion - Properties -

        #region - Construction / Destruction -

        /// <summary>
        /// Initializes a new instance of the <see cref="InputGridViewControl"/> class.
        /// </summary>
        public InputGridViewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the 'Leave' event of the 'DataGridView1' control to end editing.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="EventArgs" /> instance containing the event data.
        /// </param>
        private void InputGridViewControl_Leave(object sender, EventArgs e)
        {
            if (Grid.IsCurrentCellInEditMode)
            {
                // EndEdit commits the value in the cell rather than discarding it.
                Grid.EndEdit();
            }
        }

        /// <summary>
        /// Handles the 'VisibleChanged' event of the 'InputGridViewControl'
        /// to end editing if the current cell is in edit mode
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="EventArgs" /> instance containing the event data.
        /// </param>
        private void InputGridViewControl_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                if (Grid.IsCurrentCellInEditMode)
                {
                    Grid.CancelEdit();
                }

                // The grid is refreshed on becoming visible, so column visibility and cell state
                // reflect changes made while it was hidden.
                SetActiveCells();
            }
        }

        #endregion - Construction / Destruction -

        #region - Public Functions -

        /// <summary>
        /// Gets or sets the main document.  This holds the
        /// zones and groups to be used in the drop downs.
        /// </summary>
        /// <value>
        /// The main document.
        /// </value>
        public MainDocumentClass MainDocument
        {
            get => mainDocument; set
            {
                mainDocument = value;
                if (mainDocument != null && mainDocument.SystemData != null)
                {
                    // The zone list is rebuilt each time a document with SystemData is assigned. A
                    // null document or null SystemData leaves the previous list bound.
                    ConfigureModelBindingSources();

                    // Unsubscribe from the event before subscribing to prevent multiple subscriptions.
                    mainDocument.SystemData.Zones.Collection.CollectionChanged -= Collection_CollectionChanged;
                    // FillDataGrid sets MainDocument on every call. Removing the handler first
                    // keeps it attached once rather than once per fill, and removing a handler
                    // that is not attached does nothing.
                    mainDocument.SystemData.Zones.Collection.CollectionChanged += Collection_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Configures the data source for the zone model binding source.
        /// Create lists designed to be exactly what the dropdown cells need.
        /// Any changes to the collections that spawn the lists won't be reflected
        /// therein, so we should recreate them when they change.
        ///
        /// An alternative approach that might be better would be to handle the change
        /// event on the underlying list properties and then just recreate this datasource.
        /// Which we do in this case -- kinda.
        /// </summary>
        private void ConfigureModelBindingSources()
        {
            // Zones with Id 65535 sort first, because false orders before true, and the rest
            // follow by Id. For example, Ids 3, 65535, 1 become 65535, 1, 3. The list is a
            // snapshot and does not track later changes to the zone collection.
            this.zoneModelBindingSource.DataSource = new SortableBindingList<ZoneModel>(this.mainDocument.SystemData.Zones
                .Collection
                .OrderBy(z => z.Id != 65535).ThenBy(x => x.Id));
        }

        /// <summary>
        /// Sets the visibility of the defaultNamePreambleDataGridViewTextBoxColumn.
        /// </summary>
        /// <param name="value">
        /// if true, makes it visible
        /// </param>
        public void ShowDeviceTypeColumn(bool value)
        {
            // The column Name set in the designer is the key, so it must stay unique within
            // Grid.Columns.
            Grid.Columns[defaultNamePreambleDataGridViewTextBoxColumn.Name].Visible = value;
        }

        /// <summary>
        /// Sets the visibility of the DeviceName DataGridView column.
        /// </summary>
        /// <param name="value">
        /// if true, makes it visible.
        /// </param>
        public void ShowDeviceNameColumn(bool value)
        {
            Grid.Columns[DeviceName.Name].Visible = value;
        }

        /// <summary>
        /// Fills the data grid view with the displayable input objects of the given list.
        /// </summary>
        /// <param name="mainDocument">The main document.</param>
        /// <param name="inputList">The inputs to display.</param>
        /// <param name="globalMode">if true, display global inputs in all devices; if false display
        /// device inputs only for the switch selected in the device list</param>
        public void FillDataGrid(MainDocumentClass mainDocument, IEnumerable<InputViewModel> inputList, bool globalMode = false)
        {
            MainDocument = mainDocument;
            // Returns before anything is bound when the first area has no room collection, so the
            // grid keeps the rows it showed before. MainDocument has already been replaced at this
            // point.
            if (MainDocument?.SystemData?.Areas?.Collection?.FirstOrDefault()?.RoomCollection == null)
            {
                return;
            }

            suppressUpdating = true;

            Initialize(this.MainDocument);

            SortableBindingList<InputViewModel> inputs = new SortableBindingList<InputViewModel>();
            if (inputList != null)
            {
                foreach (InputViewModel input in inputList)
                {
                    // Inputs that are not displayable are left out of the grid but stay in the
                    // caller's list.
                    if (input.IsDisplayable)
                    {
                        inputs.Add(input);
                    }
                }
            }
            else
            {
                // A null list still binds an empty list below, which clears the grid.
                Log.Warn("Invalid input list passed to the input grid view control");
            }
            // The flag is cleared before the DataSource is assigned, so notifications raised by
            // binding and by SetActiveCells fall outside this span. SetActiveCellsInRow sets the
            // flag again for its own work.
            suppressUpdating = false;

            this.inputModelBindingSource.DataSource = inputs;
            SetActiveCells();

            // Store this for updating the grid when global/local settings are updated.
            this.globalMode = globalMode;
        }

        /// <summary>
        /// Called to set the active cells for this grid view
        /// </summary>
        public void SetActiveCells()
        {
            Grid.SuspendLayout();

            // Ignore Spelling: combo
            if (Grid.Columns.Count > 0)
            {
                // Columns are found by nameof(field), which works only because the designer gives
                // each column a Name equal to its field name. A renamed field whose Name is not
                // changed to match makes the indexer return null, and the next member access then
                // throws.
                Grid.Columns[nameof(ControlAttributeType)].Visible = false;
                Grid.Columns[nameof(controlIdComboBoxColumn)].Visible = false;
                Grid.Columns[nameof(roomIdComboBoxColumn)].Visible = false;
                Grid.Columns[nameof(timeoutComboBoxColumn)].Visible = false;
                Grid.Columns[nameof(TimeoutInMinutes)].Visible = false;
                Grid.Columns[nameof(occupancyModeComboBoxColumn)].Visible = false;
                Grid.Columns[nameof(Setpoint)].Visible = false;
                Grid.Columns[nameof(DimWarn)].Visible = false;
                Grid.Columns[nameof(WarnTime)].Visible = false;
                Grid.Columns[nameof(ButtonType)].Visible = false;
                Grid.Columns[nameof(Microphonics)].Visible = false;
                Grid.Columns[nameof(MicrophonicsGracePeriod)].Visible = false;
                Grid.Columns[nameof(LEDBehavior)].Visible = false;
                Grid.Columns[nameof(ScriptController)].Visible = false;
                Grid.Columns[nameof(ScriptNumber)].Visible = false;
                Grid.Columns[nameof(AnalogInputMode)].Visible = false;
                Grid.Columns[nameof(AnalogInputLowSetpoint)].Visible = false;
                Grid.Columns[nameof(AnalogInputMidSetpoint)].Visible = false;
                Grid.Columns[nameof(AnalogInputHighSetpoint)].Visible = false;
                Grid.Columns[nameof(AnalogInputDeadbandSetting)].Visible = false;
                Grid.Columns[nameof(BACnetAttributeType)].Visible = false;
                Grid.Columns[nameof(BACnetSubscriptionMode)].Visible = false;
                Grid.Columns[nameof(BACnetObjectInstance)].Visible = false;
                Grid.Columns[nameof(BACnetThreshold)].Visible = false;
                Grid.Columns[nameof(BACnetPollingRate)].Visible = false;
                Grid.Columns[nameof(BACnetCOVTimeout)].Visible = false;
            }

            foreach (DataGridViewRow row in Grid.Rows)
            {
                // The LED behaviour list is filled for every row before SetActiveCellsInRow runs.
                // That method then disables the LED cell before any per-type setup.
                DataGridViewDisableComboBoxCell cell = (DataGridViewDisableComboBoxCell)row.Cells[nameof(LEDBehavior)];
                InputViewModel input = (InputViewModel)row.DataBoundItem;
                SetLEDBehaviorComboBox(cell, input);

                SetActiveCellsInRow(row);
            }

            Grid.ResumeLayout();
        }

        /// <summary>
        /// Sets the active cells within the specified row.
        /// </summary>
        /// <param name="row">The row.</param>
        private void SetActiveCellsInRow(DataGridViewRow row)
        {
            if (row == null)
            {
                return;
            }

            // Index is -1 for a row that is not part of the grid, such as a shared row. Such rows
            // are skipped.
            if (row.Index < 0)
            {
                return;
            }
            suppressUpdating = true;
            Grid.SuspendLayout();
            InputViewModel input = (InputViewModel)row.DataBoundItem;

            if (input == null)
            {
                Grid.ResumeLayout();
                suppressUpdating = false;
                return;
            }

            // The timeout columns are not in the reset list below, so their cell state comes from
            // SetTimeOut alone.
            SetTimeOut(row);

            ((DataGridViewDisableComboBoxCell)row.Cells[nameof(ControlAttributeType)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableComboBoxCell)row.Cells[nameof(controlIdComboBoxColumn)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableComboBoxCell)row.Cells[nameof(roomIdComboBoxColumn)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableComboBoxCell)row.Cells[nameof(occupancyModeComboBoxColumn)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableComboBoxCell)row.Cells[nameof(Setpoint)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableComboBoxCell)row.Cells[nameof(ButtonType)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableComboBoxCell)row.Cells[nameof(Microphonics)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableComboBoxCell)row.Cells[nameof(MicrophonicsGracePeriod)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableComboBoxCell)row.Cells[nameof(LEDBehavior)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableComboBoxCell)row.Cells[nameof(ScriptController)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableComboBoxCell)row.Cells[nameof(ScriptNumber)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableComboBoxCell)row.Cells[nameof(AnalogInputMode)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableNumericUpDownCell)row.Cells[nameof(AnalogInputLowSetpoint)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableNumericUpDownCell)row.Cells[nameof(AnalogInputMidSetpoint)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableNumericUpDownCell)row.Cells[nameof(AnalogInputHighSetpoint)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableComboBoxCell)row.Cells[nameof(AnalogInputDeadbandSetting)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableComboBoxCell)row.Cells[nameof(BACnetAttributeType)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableComboBoxCell)row.Cells[nameof(BACnetSubscriptionMode)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableTextBoxCell)row.Cells[nameof(BACnetObjectInstance)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableNumericUpDownCell)row.Cells[nameof(BACnetThreshold)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableNumericUpDownCell)row.Cells[nameof(BACnetPollingRate)]).Enabled = EnableEnum.Disabled;
            ((DataGridViewDisableNumericUpDownCell)row.Cells[nameof(BACnetCOVTimeout)]).Enabled = EnableEnum.Disabled;

            // This runs after every conditional cell in the row has been disabled, so each Setup
            // method only has to enable what its control type uses. A null cell value throws when
            // unboxed to the enum. An unlisted type leaves every conditional cell disabled.
            switch ((FrescoFileUtilities.FirmwareControlType2)row.Cells[nameof(controlTypeComboBoxColumn)].Value)
            {
                case FrescoFileUtilities.FirmwareControlType2.Zone:
                    SetupZoneRow(row, input);
                    break;

                case FrescoFileUtilities.FirmwareControlType2.Group:
                    SetupGroupRow(row, input);
                    break;

                case FrescoFileUtilities.FirmwareControlType2.Scene:
                    SetupSceneRow(row, input);
                    break;

                case FrescoFileUtilities.FirmwareControlType2.Script:
                    SetupScriptRow(row, input);
                    break;

                case FrescoFileUtilities.FirmwareControlType2.Channel:
                    SetupChannelRow(row, input);
                    break;

                case FrescoFileUtilities.FirmwareControlType2.Link:
                    SetupLinkRow(row, input);
                    break;

                default:
                    break;
            }

            // The row index is checked again after the type-specific setup. A row whose Index is
            // now -1 skips the BACnet settings and the repaints below.
            if (row.Index == -1)
            {
                Grid.ResumeLayout();
                suppressUpdating = false;
                return;
            }

            // BACnet columns are shown for the whole grid once any BACnet row is processed, but
            // cells are enabled only in that row. COV enables both the COV timeout and the polling
            // rate. Polling enables only the polling rate, and any other mode enables neither.
            // Both columns are still shown for every BACnet row.
            if (input.SwitchType == FrescoFileUtilities.FirmwareInputType.BACnetInput)
            {
                ((DataGridViewDisableComboBoxCell)row.Cells[nameof(BACnetAttributeType)]).Enabled = EnableEnum.Enabled;
                Grid.Columns[nameof(BACnetAttributeType)].Visible = true;
                ((DataGridViewDisableComboBoxCell)row.Cells[nameof(BACnetSubscriptionMode)]).Enabled = EnableEnum.Enabled;
                Grid.Columns[nameof(BACnetSubscriptionMode)].Visible = true;
                ((DataGridViewDisableTextBoxCell)row.Cells[nameof(BACnetObjectInstance)]).Enabled = EnableEnum.Enabled;
                Grid.Columns[nameof(BACnetObjectInstance)].Visible = true;

                // The threshold column is shown only when at least one BACnet row has a threshold.
                if (input.HasBacnetThreshold)
                {
                    ((DataGridViewDisableNumericUpDownCell)row.Cells[nameof(BACnetThreshold)]).Enabled = EnableEnum.Enabled;
                    Grid.Columns[nameof(BACnetThreshold)].Visible = true;
                }

                if (input.BACnetSubscriptionMode == FrescoFileUtilities.BACnetSubscriptionMode.COV)
                {
                    ((DataGridViewDisableNumericUpDownCell)row.Cells[nameof(BACnetCOVTimeout)]).Enabled = EnableEnum.Enabled;
                    ((DataGridViewDisableNumericUpDownCell)row.Cells[nameof(BACnetPollingRate)]).Enabled = EnableEnum.Enabled;
                }
                else if (input.BACnetSubscriptionMode == FrescoFileUtilities.BACnetSubscriptionMode.Polling)
                {
                    ((DataGridViewDisableNumericUpDownCell)row.Cells[nameof(BACnetPollingRate)]).Enabled = EnableEnum.Enabled;
                }

                if (input.HasButtonType)
                {
                    ((DataGridViewDisableComboBoxCell)row.Cells[nameof(ButtonType)]).Enabled = EnableEnum.Enabled;
                    SetButtonTypeComboBox((DataGridViewDisableComboBoxCell)row.Cells[nameof(ButtonType)], input);
                }

                Grid.Columns[nameof(BACnetCOVTimeout)].Visible = true;
                Grid.Columns[nameof(BACnetPollingRate)].Visible = true;
            }

            // Enabled was changed directly on the cells, so each one is invalidated to repaint
            // with its new state.
            Grid.InvalidateCell((DataGridViewDisableComboBoxCell)row.Cells[nameof(ControlAttributeType)]);
            Grid.InvalidateCell((DataGridViewDisableComboBoxCell)row.Cells[nameof(controlIdComboBoxColumn)]);
            Grid.InvalidateCell((DataGridViewDisableComboBoxCell)row.Cells[nameof(roomIdComboBoxColumn)]);
            Grid.InvalidateCell((DataGridViewDisableComboBoxCell)row.Cells[nameof(occupancyModeComboBoxColumn)]);
            Grid.InvalidateCell((DataGridViewDisableComboBoxCell)row.Cells[nameof(Setpoint)]);
            Grid.InvalidateCell((DataGridViewDisableComboBoxCell)row.Cells[nameof(ButtonType)]);
            Grid.InvalidateCell((DataGridViewDisableComboBoxCell)row.Cells[nameof(Microphonics)]);
            Grid.InvalidateCell((DataGridViewDisableComboBoxCell)row.Cells[nameof(MicrophonicsGracePeriod)]);
            Grid.InvalidateCell((DataGridViewDisableComboBoxCell)row.Cells[nameof(LEDBehavior)]);
            Grid.InvalidateCell((DataGridViewDisableComboBoxCell)row.Cells[nameof(ScriptController)]);
            Grid.InvalidateCell((DataGridViewDisableComboBoxCell)row.Cells[nameof(ScriptNumber)]);
            Grid.InvalidateCell((DataGridViewDisableComboBoxCell)row.Cells[nameof(AnalogInputMode)]);
            Grid.InvalidateCell((DataGridViewDisableNumericUpDownCell)row.Cells[nameof(AnalogInputLowSetpoint)]);
            Grid.InvalidateCell((DataGridViewDisableNumericUpDownCell)row.Cells[nameof(AnalogInputMidSetpoint)]);
            Grid.InvalidateCell((DataGridViewDisableNumericUpDownCell)row.Cells[nameof(AnalogInputHighSetpoint)]);
            Grid.InvalidateCell((DataGridViewDisableComboBoxCell)row.Cells[nameof(AnalogInputDeadbandSetting)]);
            Grid.InvalidateCell((DataGridViewDisableTextBoxCell)row.Cells[nameof(BACnetObjectInstance)]);
            Grid.InvalidateCell((DataGridViewDisableComboBoxCell)row.Cells[nameof(BACnetAttributeType)]);
            Grid.InvalidateCell((DataGridViewDisableComboBoxCell)row.Cells[nameof(BACnetSubscriptionMode)]);
            Grid.InvalidateCell((DataGridViewDisableNumericUpDownCell)row.Cells[nameof(BACnetThreshold)]);
            Grid.InvalidateCell((DataGridViewDisableNumericUpDownCell)row.Cells[nameof(BACnetPollingRate)]);
            Grid.InvalidateCell((DataGridViewDisableNumericUpDownCell)row.Cells[nameof(BACnetCOVTimeout)]);

            Grid.ResumeLayout();
            suppressUpdating = false;
        }

        #endregion - Public Functions -
    }
}
