namespace PC_Config_Software.Inputs
{
    // Ignore Spelling: Checkbox

    /// <summary>
    /// The input grid view control.
    /// </summary>
    partial class InputGridViewControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Component Designer generated code
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            this.AnalogInputHighSetpoint = new PC_Config_Software.CustomControls.DataGridViewDisableNumericUpDownColumn();
            this.AnalogInputDeadbandSetting = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.TimeoutInMinutes = new PC_Config_Software.CustomControls.DataGridViewDisableNumericUpDownColumn();
            this.timeoutComboBoxColumn = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.occupancyModeComboBoxColumn = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.occSensitivityDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Microphonics = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.MicrophonicsGracePeriod = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.Setpoint = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.DimWarn = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.WarnTime = new PC_Config_Software.CustomControls.DataGridViewDisableNumericUpDownColumn();
            this.fileVersionDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.defaultNameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.inputIndexDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ParentDevice = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.networkIdDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.controllerIdDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.busDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.deviceIdDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.HasTimeout = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.BACnetObjectInstance = new PC_Config_Software.CustomControls.DataGridViewDisableTextBoxColumn();
            this.BACnetAttributeType = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.BACnetSubscriptionMode = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.BACnetCOVTimeout = new PC_Config_Software.CustomControls.DataGridViewDisableNumericUpDownColumn();
            this.BACnetPollingRate = new PC_Config_Software.CustomControls.DataGridViewDisableNumericUpDownColumn();
            this.BACnetThreshold = new PC_Config_Software.CustomControls.DataGridViewDisableNumericUpDownColumn();
            this.Grid = new PC_Config_Software.CustomControls.GenericDataGridView();
            this.DeviceName = new PC_Config_Software.CustomControls.DataGridViewDisableTextBoxColumn();
            this.SwitchType = new PC_Config_Software.CustomControls.DataGridViewDisableTextBoxColumn();
            this.nameDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.defaultNamePreambleDataGridViewTextBoxColumn = new PC_Config_Software.CustomControls.DataGridViewDisableTextBoxColumn();
            this.ControlAttributeType = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.controlIdComboBoxColumn = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.controlTypeComboBoxColumn = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.roomIdComboBoxColumn = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.ScriptController = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.ScriptNumber = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.ButtonType = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.LEDBehavior = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.AnalogInputMode = new PC_Config_Software.CustomControls.DataGridViewDisableComboBoxColumn();
            this.AnalogInputLowSetpoint = new PC_Config_Software.CustomControls.DataGridViewDisableNumericUpDownColumn();
            this.AnalogInputMidSetpoint = new PC_Config_Software.CustomControls.DataGridViewDisableNumericUpDownColumn();
            this.inputModelBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.zoneModelBindingSource = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.inputModelBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.zoneModelBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
            this.SuspendLayout();
            // 
            // AnalogInputHighSetpoint
            // 
            dataGridViewCellStyle8.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.AnalogInputHighSetpoint.DefaultCellStyle = dataGridViewCellStyle8;
            this.AnalogInputHighSetpoint.HeaderText = "AnalogInputHighSetpoint";
            this.AnalogInputHighSetpoint.Name = "AnalogInputHighSetpoint";
            this.AnalogInputHighSetpoint.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.AnalogInputHighSetpoint.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // AnalogInputDeadbandSetting
            // 
            this.AnalogInputDeadbandSetting.Font = new System.Drawing.Font("Lato", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.AnalogInputDeadbandSetting.HeaderText = "AnalogDeadband";
            this.AnalogInputDeadbandSetting.Name = "AnalogInputDeadbandSetting";
            // 
            // TimeoutInMinutes
            // 
            this.TimeoutInMinutes.HeaderText = "TimeoutInMinutes";
            this.TimeoutInMinutes.Name = "TimeoutInMinutes";
            // 
            // timeoutComboBoxColumn
            // 
            this.timeoutComboBoxColumn.Font = new System.Drawing.Font("Lato", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.timeoutComboBoxColumn.HeaderText = "Timeout";
            this.timeoutComboBoxColumn.Name = "timeoutComboBoxColumn";
            // 
            // occupancyModeComboBoxColumn
            // 
            this.occupancyModeComboBoxColumn.Font = new System.Drawing.Font("Lato", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.occupancyModeComboBoxColumn.HeaderText = "OccupancyMode";
            this.occupancyModeComboBoxColumn.Name = "occupancyModeComboBoxColumn";
            // 
            // occSensitivityDataGridViewTextBoxColumn
            // 
            this.occSensitivityDataGridViewTextBoxColumn.DataPropertyName = "OccSensitivity";
            this.occSensitivityDataGridViewTextBoxColumn.HeaderText = "OccSensitivity";
            this.occSensitivityDataGridViewTextBoxColumn.Name = "occSensitivityDataGridViewTextBoxColumn";
            // 
            // Microphonics
            // 
            this.Microphonics.Font = new System.Drawing.Font("Lato", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.Microphonics.HeaderText = "Microphonics";
            this.Microphonics.Name = "Microphonics";
            // 
            // MicrophonicsGracePeriod
            // 
            this.MicrophonicsGracePeriod.HeaderText = "MicrophonicsGracePeriod";
            this.MicrophonicsGracePeriod.Name = "MicrophonicsGracePeriod";
            // 
            // Setpoint
            // 
            this.Setpoint.Font = new System.Drawing.Font("Lato", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.Setpoint.HeaderText = "Setpoint";
            this.Setpoint.Name = "Setpoint";
            // 
            // DimWarn
            // 
            this.DimWarn.HeaderText = "DimWarn";
            this.DimWarn.Name = "DimWarn";
            // 
            // WarnTime
            // 
            this.WarnTime.HeaderText = "WarnTime";
            this.WarnTime.Name = "WarnTime";
            // 
            // fileVersionDataGridViewTextBoxColumn
            // 
            this.fileVersionDataGridViewTextBoxColumn.DataPropertyName = "FileVersion";
            this.fileVersionDataGridViewTextBoxColumn.HeaderText = "FileVersion";
            this.fileVersionDataGridViewTextBoxColumn.Name = "fileVersionDataGridViewTextBoxColumn";
            // 
            // defaultNameDataGridViewTextBoxColumn
            // 
            this.defaultNameDataGridViewTextBoxColumn.DataPropertyName = "DefaultName";
            this.defaultNameDataGridViewTextBoxColumn.HeaderText = "DefaultName";
            this.defaultNameDataGridViewTextBoxColumn.Name = "defaultNameDataGridViewTextBoxColumn";
            // 
            // inputIndexDataGridViewTextBoxColumn
            // 
            this.inputIndexDataGridViewTextBoxColumn.DataPropertyName = "InputIndex";
            this.inputIndexDataGridViewTextBoxColumn.HeaderText = "InputIndex";
            this.inputIndexDataGridViewTextBoxColumn.Name = "inputIndexDataGridViewTextBoxColumn";
            // 
            // ParentDevice
            // 
            this.ParentDevice.DataPropertyName = "ParentDevice";
            this.ParentDevice.HeaderText = "ParentDevice";
            this.ParentDevice.Name = "ParentDevice";
            // 
            // networkIdDataGridViewTextBoxColumn
            // 
            this.networkIdDataGridViewTextBoxColumn.DataPropertyName = "NetworkId";
            this.networkIdDataGridViewTextBoxColumn.HeaderText = "NetworkId";
            this.networkIdDataGridViewTextBoxColumn.Name = "networkIdDataGridViewTextBoxColumn";
            // 
            // controllerIdDataGridViewTextBoxColumn
            // 
            this.controllerIdDataGridViewTextBoxColumn.DataPropertyName = "ControllerId";
            this.controllerIdDataGridViewTextBoxColumn.HeaderText = "ControllerId";
            this.controllerIdDataGridViewTextBoxColumn.Name = "controllerIdDataGridViewTextBoxColumn";
            // 
            // busDataGridViewTextBoxColumn
            // 
            this.busDataGridViewTextBoxColumn.DataPropertyName = "Bus";
            this.busDataGridViewTextBoxColumn.HeaderText = "Bus";
            this.busDataGridViewTextBoxColumn.Name = "busDataGridViewTextBoxColumn";
            // 
            // deviceIdDataGridViewTextBoxColumn
            // 
            this.deviceIdDataGridViewTextBoxColumn.DataPropertyName = "DeviceId";
            this.deviceIdDataGridViewTextBoxColumn.HeaderText = "DeviceId";
            this.deviceIdDataGridViewTextBoxColumn.Name = "deviceIdDataGridViewTextBoxColumn";
            // 
            // HasTimeout
            // 
            this.HasTimeout.HeaderText = "HasTimeout";
            this.HasTimeout.Name = "HasTimeout";
            this.HasTimeout.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // BACnetObjectInstance
            // 
            this.BACnetObjectInstance.HeaderText = "ObjectInstance";
            this.BACnetObjectInstance.Name = "BACnetObjectInstance";
            // 
            // BACnetAttributeType
            // 
            this.BACnetAttributeType.Font = new System.Drawing.Font("Lato", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.BACnetAttributeType.HeaderText = "AttributeType";
            this.BACnetAttributeType.Name = "BACnetAttributeType";
            // 
            // BACnetSubscriptionMode
            // 
            this.BACnetSubscriptionMode.Font = new System.Drawing.Font("Lato", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.BACnetSubscriptionMode.HeaderText = "SubscriptionMode";
            this.BACnetSubscriptionMode.Name = "BACnetSubscriptionMode";
            // 
            // BACnetCOVTimeout
            // 
            this.BACnetCOVTimeout.HeaderText = "COVTimeout";
            this.BACnetCOVTimeout.Name = "BACnetCOVTimeout";
            this.BACnetCOVTimeout.ThousandsSeparator = true;
            // 
            // BACnetPollingRate
            // 
            this.BACnetPollingRate.HeaderText = "PollingRate";
            this.BACnetPollingRate.Name = "BACnetPollingRate";
            // 
            // BACnetThreshold
            // 
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle8.Format = "N0";
            this.BACnetThreshold.HeaderText = "Threshold";
            this.BACnetThreshold.Name = "BACnetThreshold";
            this.BACnetThreshold.ReadOnly = true;
            // 
            // Grid
            // 
            this.Grid.AllowUserToAddRows = false;
            this.Grid.AllowUserToDeleteRows = false;
            this.Grid.AllowUserToResizeColumns = false;
            this.Grid.AllowUserToResizeRows = false;
            this.Grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.Grid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            this.Grid.BackgroundColor = System.Drawing.Color.WhiteSmoke;
            this.Grid.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Grid.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.Grid.ColumnAutoSizeOnBinding = true;
            this.Grid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.Grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.Grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.defaultNamePreambleDataGridViewTextBoxColumn,
            this.DeviceName,
            this.SwitchType,
            this.nameDataGridViewTextBoxColumn,
            this.ControlAttributeType,
            this.controlIdComboBoxColumn,
            this.controlTypeComboBoxColumn,
            this.roomIdComboBoxColumn,
            this.ScriptController,
            this.ScriptNumber,
            this.ButtonType,
            this.timeoutComboBoxColumn,
            this.TimeoutInMinutes,
            this.occupancyModeComboBoxColumn,
            this.occSensitivityDataGridViewTextBoxColumn,
            this.Microphonics,
            this.MicrophonicsGracePeriod,
            this.Setpoint,
            this.DimWarn,
            this.WarnTime,
            this.fileVersionDataGridViewTextBoxColumn,
            this.defaultNameDataGridViewTextBoxColumn,
            this.inputIndexDataGridViewTextBoxColumn,
            this.ParentDevice,
            this.networkIdDataGridViewTextBoxColumn,
            this.controllerIdDataGridViewTextBoxColumn,
            this.busDataGridViewTextBoxColumn,
            this.deviceIdDataGridViewTextBoxColumn,
            this.LEDBehavior,
            this.HasTimeout,
            this.AnalogInputMode,
            this.AnalogInputLowSetpoint,
            this.AnalogInputMidSetpoint,
            this.AnalogInputHighSetpoint,
            this.AnalogInputDeadbandSetting,
            this.BACnetObjectInstance,
            this.BACnetAttributeType,
            this.BACnetSubscriptionMode,
            this.BACnetCOVTimeout,
            this.BACnetPollingRate,
            this.BACnetThreshold});
            this.Grid.DataSource = this.inputModelBindingSource;
            this.Grid.Dock = System.Windows.Forms.DockStyle.None;
            this.Grid.GridColor = System.Drawing.Color.WhiteSmoke;
            this.Grid.Location = new System.Drawing.Point(0, 0);
            this.Grid.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Grid.Name = "Grid";
            this.Grid.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.Grid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.EnableResizing;
            this.Grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.Grid.Size = new System.Drawing.Size(884, 261);
            this.Grid.TabIndex = 0;
            // 
            // DeviceName
            // 
            this.DeviceName.DataPropertyName = "DeviceName";
            this.DeviceName.HeaderText = "Switch Name";
            this.DeviceName.Name = "DeviceName";
            this.DeviceName.ReadOnly = true;
            this.DeviceName.ToolTipText = "Switch Name";
            // 
            // SwitchType
            // 
            this.SwitchType.DataPropertyName = "SwitchType";
            this.SwitchType.HeaderText = "Switch Type";
            this.SwitchType.Name = "SwitchType";
            this.SwitchType.ReadOnly = true;
            this.SwitchType.ToolTipText = "Switch Type";
            // 
            // nameDataGridViewTextBoxColumn
            // 
            this.nameDataGridViewTextBoxColumn.DataPropertyName = "Name";
            this.nameDataGridViewTextBoxColumn.HeaderText = "Switch Description";
            this.nameDataGridViewTextBoxColumn.Name = "nameDataGridViewTextBoxColumn";
            // 
            // defaultNamePreambleDataGridViewTextBoxColumn
            // 
            this.defaultNamePreambleDataGridViewTextBoxColumn.DataPropertyName = "DefaultName";
            this.defaultNamePreambleDataGridViewTextBoxColumn.HeaderText = "InputDefaultName";
            this.defaultNamePreambleDataGridViewTextBoxColumn.Name = "defaultNamePreambleDataGridViewTextBoxColumn";
            this.defaultNamePreambleDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // ControlAttributeType
            // 
            this.ControlAttributeType.HeaderText = "ControlAttributeType";
            this.ControlAttributeType.Name = "ControlAttributeType";
            // 
            // controlIdComboBoxColumn
            // 
            this.controlIdComboBoxColumn.Font = new System.Drawing.Font("Lato", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.controlIdComboBoxColumn.HeaderText = "Control";
            this.controlIdComboBoxColumn.Name = "controlIdComboBoxColumn";
            // 
            // controlTypeComboBoxColumn
            // 
            this.controlTypeComboBoxColumn.DataPropertyName = "ControlType";
            this.controlTypeComboBoxColumn.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.controlTypeComboBoxColumn.HeaderText = "Control Type";
            this.controlTypeComboBoxColumn.Name = "controlTypeComboBoxColumn";
            // 
            // roomIdComboBoxColumn
            // 
            this.roomIdComboBoxColumn.Font = new System.Drawing.Font("Lato", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.roomIdComboBoxColumn.HeaderText = "Room";
            this.roomIdComboBoxColumn.Name = "roomIdComboBoxColumn";
            // 
            // ScriptController
            // 
            this.ScriptController.HeaderText = "ScriptController";
            this.ScriptController.Name = "ScriptController";
            // 
            // ScriptNumber
            // 
            this.ScriptNumber.HeaderText = "ScriptNumber";
            this.ScriptNumber.Name = "ScriptNumber";
            // 
            // ButtonType
            // 
            this.ButtonType.Font = new System.Drawing.Font("Lato", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.ButtonType.HeaderText = "ButtonType";
            this.ButtonType.Name = "ButtonType";
            // 
            // LEDBehavior
            // 
            this.LEDBehavior.DataPropertyName = "LedBehavior";
            this.LEDBehavior.HeaderText = "SwitchLedBehavior";
            this.LEDBehavior.Name = "LEDBehavior";
            // 
            // AnalogInputMode
            // 
            this.AnalogInputMode.Font = new System.Drawing.Font("Lato", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.AnalogInputMode.HeaderText = "AnalogInputMode";
            this.AnalogInputMode.Name = "AnalogInputMode";
            // 
            // AnalogInputLowSetpoint
            // 
            dataGridViewCellStyle8.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.AnalogInputLowSetpoint.DefaultCellStyle = dataGridViewCellStyle8;
            this.AnalogInputLowSetpoint.HeaderText = "AnalogInputLowSetpoint";
            this.AnalogInputLowSetpoint.Name = "AnalogInputLowSetpoint";
            this.AnalogInputLowSetpoint.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.AnalogInputLowSetpoint.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // AnalogInputMidSetpoint
            // 
            dataGridViewCellStyle8.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.AnalogInputMidSetpoint.DefaultCellStyle = dataGridViewCellStyle8;
            this.AnalogInputMidSetpoint.HeaderText = "AnalogInputMidSetpoint";
            this.AnalogInputMidSetpoint.Name = "AnalogInputMidSetpoint";
            this.AnalogInputMidSetpoint.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.AnalogInputMidSetpoint.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // inputModelBindingSource
            // 
            this.inputModelBindingSource.DataSource = typeof(PC_Config_Software.Inputs.ViewModel.InputViewModel);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.HeaderText = "";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            // 
            // zoneModelBindingSource
            // 
            this.zoneModelBindingSource.DataSource = typeof(PC_Config_Software.Zone.ZoneModel);
            // 
            // InputGridViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this.Grid);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Size = new System.Drawing.Size(884, 261);
            this.VisibleChanged += new System.EventHandler(this.InputGridViewControl_VisibleChanged);
            this.Leave += new System.EventHandler(this.InputGridViewControl_Leave);
            ((System.ComponentModel.ISupportInitialize)(this.inputModelBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.zoneModelBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        private System.Windows.Forms.BindingSource inputModelBindingSource;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.BindingSource zoneModelBindingSource;
        internal CustomControls.GenericDataGridView Grid;
        private CustomControls.DataGridViewDisableComboBoxColumn dataGridViewDisableComboBoxColumn1;
        private CustomControls.DataGridViewDisableTextBoxColumn dataGridViewDisableTextBoxColumn1;
        private CustomControls.DataGridViewDisableComboBoxColumn dataGridViewDisableComboBoxColumn2;
        private CustomControls.DataGridViewDisableComboBoxColumn dataGridViewDisableComboBoxColumn3;
        private CustomControls.DataGridViewDisableComboBoxColumn dataGridViewDisableComboBoxColumn4;
        private CustomControls.DataGridViewDisableComboBoxColumn dataGridViewDisableComboBoxColumn5;
        private CustomControls.DataGridViewDisableComboBoxColumn dataGridViewDisableComboBoxColumn6;
        private CustomControls.DataGridViewDisableComboBoxColumn dataGridViewDisableComboBoxColumn7;
        private CustomControls.DataGridViewDisableNumericUpDownColumn dataGridViewDisableNumericUpDownColumn1;
        private CustomControls.DataGridViewDisableNumericUpDownColumn dataGridViewDisableNumericUpDownColumn2;
        private CustomControls.DataGridViewDisableNumericUpDownColumn dataGridViewDisableNumericUpDownColumn3;
        private CustomControls.DataGridViewDisableComboBoxColumn dataGridViewDisableComboBoxColumn8;
        private CustomControls.DataGridViewDisableNumericUpDownColumn dataGridViewDisableNumericUpDownColumn4;
        private CustomControls.DataGridViewDisableComboBoxColumn dataGridViewDisableComboBoxColumn9;
        private CustomControls.DataGridViewDisableComboBoxColumn dataGridViewDisableComboBoxColumn10;
        private CustomControls.DataGridViewDisableComboBoxColumn dataGridViewDisableComboBoxColumn11;
        private CustomControls.DataGridViewDisableCheckBoxColumn dataGridViewDisableCheckBoxColumn1;
        private CustomControls.DataGridViewDisableNumericUpDownColumn dataGridViewDisableNumericUpDownColumn5;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private CustomControls.DataGridViewDisableTextBoxColumn numberDataGridViewTextBoxColumn;
        private CustomControls.DataGridViewDisableTextBoxColumn defaultNamePreambleDataGridViewTextBoxColumn;
        private CustomControls.DataGridViewDisableTextBoxColumn DeviceName;
        private CustomControls.DataGridViewDisableTextBoxColumn SwitchType;
        private System.Windows.Forms.DataGridViewTextBoxColumn nameDataGridViewTextBoxColumn;
        private CustomControls.DataGridViewDisableComboBoxColumn controlTypeComboBoxColumn;
        private CustomControls.DataGridViewDisableComboBoxColumn roomIdComboBoxColumn;
        private CustomControls.DataGridViewDisableComboBoxColumn controlIdComboBoxColumn;
        private CustomControls.DataGridViewDisableComboBoxColumn ScriptController;
        private CustomControls.DataGridViewDisableComboBoxColumn ScriptNumber;
        private CustomControls.DataGridViewDisableComboBoxColumn ControlAttributeType;
        private CustomControls.DataGridViewDisableComboBoxColumn ButtonType;
        private CustomControls.DataGridViewDisableComboBoxColumn LEDBehavior;
        private CustomControls.DataGridViewDisableComboBoxColumn AnalogInputMode;
        private CustomControls.DataGridViewDisableNumericUpDownColumn AnalogInputLowSetpoint;
        private CustomControls.DataGridViewDisableNumericUpDownColumn AnalogInputMidSetpoint;
        private CustomControls.DataGridViewDisableNumericUpDownColumn AnalogInputHighSetpoint;
        private CustomControls.DataGridViewDisableComboBoxColumn AnalogInputDeadbandSetting;
        private CustomControls.DataGridViewDisableNumericUpDownColumn TimeoutInMinutes;
        private CustomControls.DataGridViewDisableComboBoxColumn timeoutComboBoxColumn;
        private CustomControls.DataGridViewDisableComboBoxColumn occupancyModeComboBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn occSensitivityDataGridViewTextBoxColumn;
        private CustomControls.DataGridViewDisableComboBoxColumn Microphonics;
        private CustomControls.DataGridViewDisableComboBoxColumn MicrophonicsGracePeriod;
        private CustomControls.DataGridViewDisableComboBoxColumn Setpoint;
        private CustomControls.DataGridViewDisableComboBoxColumn DimWarn;
        private CustomControls.DataGridViewDisableNumericUpDownColumn WarnTime;
        private System.Windows.Forms.DataGridViewTextBoxColumn fileVersionDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn defaultNameDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn inputIndexDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ParentDevice;
        private System.Windows.Forms.DataGridViewTextBoxColumn networkIdDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn controllerIdDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn busDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn deviceIdDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn HasTimeout;
        private CustomControls.DataGridViewDisableTextBoxColumn BACnetObjectInstance;
        private CustomControls.DataGridViewDisableComboBoxColumn BACnetAttributeType;
        private CustomControls.DataGridViewDisableComboBoxColumn BACnetSubscriptionMode;
        private CustomControls.DataGridViewDisableNumericUpDownColumn BACnetCOVTimeout;
        private CustomControls.DataGridViewDisableNumericUpDownColumn BACnetPollingRate;
        private CustomControls.DataGridViewDisableNumericUpDownColumn BACnetThreshold;
    }
}
