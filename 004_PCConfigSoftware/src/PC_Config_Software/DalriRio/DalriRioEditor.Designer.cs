namespace PC_Config_Software.DalriRio
{
    partial class DalriRioEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.labelOutputTabBorder = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.labelDevice = new System.Windows.Forms.Label();
            this.labelInputs = new System.Windows.Forms.Label();
            this.labelOutputs = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.layeredPanels1 = new PC_Config_Software.CustomControls.LayeredPanels();
            this.tabPageDevice = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelDevice = new System.Windows.Forms.TableLayoutPanel();
            this.comboBoxRelayThrowDelay = new System.Windows.Forms.ComboBox();
            this.labelRelayThrowDelay = new System.Windows.Forms.Label();
            this.comboBoxMicrophonicsGracePeriod = new System.Windows.Forms.ComboBox();
            this.textBoxSerialAddress = new System.Windows.Forms.TextBox();
            this.textBoxDeviceName = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxBusType = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.textBoxSystemId = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.labelSerial = new System.Windows.Forms.Label();
            this.numericUpDownIdNumber = new System.Windows.Forms.NumericUpDown();
            this.textBoxUserName = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.labelPasswordProtection = new System.Windows.Forms.Label();
            this.labelScreenBacklightTimeout = new System.Windows.Forms.Label();
            this.comboBoxPasswordProtection = new System.Windows.Forms.ComboBox();
            this.comboBoxScreenBacklightTimeout = new System.Windows.Forms.ComboBox();
            this.comboBoxScreenOffTimeout = new System.Windows.Forms.ComboBox();
            this.comboBoxScreensaverMode = new System.Windows.Forms.ComboBox();
            this.labelScreensaverMode = new System.Windows.Forms.Label();
            this.labelIdleScreenTimeout = new System.Windows.Forms.Label();
            this.comboBoxScreenBrightness = new System.Windows.Forms.ComboBox();
            this.labelScreenOffTimeout = new System.Windows.Forms.Label();
            this.comboBoxIdleScreenBrightness = new System.Windows.Forms.ComboBox();
            this.labelIdleScreenBrightness = new System.Windows.Forms.Label();
            this.labelScreenBrightness = new System.Windows.Forms.Label();
            this.comboBoxScreenSaverTimeout = new System.Windows.Forms.ComboBox();
            this.labelMicrophonicsGracePeriod = new System.Windows.Forms.Label();
            this.labelMicrophonics = new System.Windows.Forms.Label();
            this.comboBoxMicrophonics = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanelPhotocell = new System.Windows.Forms.TableLayoutPanel();
            this.comboBoxTransitionTimeOff = new System.Windows.Forms.ComboBox();
            this.labelDualZoneMode = new System.Windows.Forms.Label();
            this.labelMode = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.labelSunlightDiscount = new System.Windows.Forms.Label();
            this.labelTransitionTimeOn = new System.Windows.Forms.Label();
            this.labelTransitionTimeOff = new System.Windows.Forms.Label();
            this.labelADCOnOffEnabled = new System.Windows.Forms.Label();
            this.labelCloudDetection = new System.Windows.Forms.Label();
            this.labelDualZoneOffPoint = new System.Windows.Forms.Label();
            this.comboBoxSunlightDiscount = new System.Windows.Forms.ComboBox();
            this.comboBoxADCOnOffEnabled = new System.Windows.Forms.ComboBox();
            this.comboBoxTransitionTimeOn = new System.Windows.Forms.ComboBox();
            this.comboBoxCloudDetection = new System.Windows.Forms.ComboBox();
            this.comboBoxMode = new System.Windows.Forms.ComboBox();
            this.comboBoxDualZoneMode = new System.Windows.Forms.ComboBox();
            this.comboBoxDualZoneOffPoint = new System.Windows.Forms.ComboBox();
            this.tabPageInput = new System.Windows.Forms.TabPage();
            this.tableLayoutInputs = new System.Windows.Forms.TableLayoutPanel();
            this.inputGridViewControl1 = new PC_Config_Software.Inputs.InputGridViewControl();
            this.tabPageOutput = new System.Windows.Forms.TabPage();
            this.outputGridViewControl1 = new PC_Config_Software.Outputs.OutputGridViewControl();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.layeredPanels1.SuspendLayout();
            this.tabPageDevice.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanelDevice.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownIdNumber)).BeginInit();
            this.tableLayoutPanelPhotocell.SuspendLayout();
            this.tabPageInput.SuspendLayout();
            this.tableLayoutInputs.SuspendLayout();
            this.tabPageOutput.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDelete.Location = new System.Drawing.Point(693, 818);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(75, 23);
            this.buttonDelete.TabIndex = 17;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.ButtonDelete_Click);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.BackColor = System.Drawing.Color.Black;
            this.tableLayoutPanel2.ColumnCount = 7;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 1F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 1F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 120F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 1F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.labelOutputTabBorder, 5, 0);
            this.tableLayoutPanel2.Controls.Add(this.label8, 3, 0);
            this.tableLayoutPanel2.Controls.Add(this.labelDevice, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.labelInputs, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.labelOutputs, 4, 0);
            this.tableLayoutPanel2.Controls.Add(this.label6, 6, 0);
            this.tableLayoutPanel2.Controls.Add(this.label5, 1, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(10, 10);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(10);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(758, 40);
            this.tableLayoutPanel2.TabIndex = 32;
            // 
            // labelOutputTabBorder
            // 
            this.labelOutputTabBorder.AutoSize = true;
            this.labelOutputTabBorder.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(73)))), ((int)(((byte)(85)))), ((int)(((byte)(109)))));
            this.labelOutputTabBorder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelOutputTabBorder.Location = new System.Drawing.Point(362, 0);
            this.labelOutputTabBorder.Margin = new System.Windows.Forms.Padding(0);
            this.labelOutputTabBorder.Name = "labelOutputTabBorder";
            this.labelOutputTabBorder.Size = new System.Drawing.Size(1, 40);
            this.labelOutputTabBorder.TabIndex = 37;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(73)))), ((int)(((byte)(85)))), ((int)(((byte)(109)))));
            this.label8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label8.Location = new System.Drawing.Point(241, 0);
            this.label8.Margin = new System.Windows.Forms.Padding(0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(1, 40);
            this.label8.TabIndex = 36;
            // 
            // labelDevice
            // 
            this.labelDevice.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(73)))), ((int)(((byte)(85)))), ((int)(((byte)(109)))));
            this.labelDevice.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelDevice.Font = PC_Config_Software.App.WinFormFonts.Header5BoldFont;
            this.labelDevice.ForeColor = System.Drawing.Color.White;
            this.labelDevice.Location = new System.Drawing.Point(0, 0);
            this.labelDevice.Margin = new System.Windows.Forms.Padding(0);
            this.labelDevice.Name = "labelDevice";
            this.labelDevice.Size = new System.Drawing.Size(200, 40);
            this.labelDevice.TabIndex = 31;
            this.labelDevice.Text = "dalriRio Editor";
            this.labelDevice.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelDevice.Click += new System.EventHandler(this.OnLabelDeviceClick);
            this.labelDevice.MouseEnter += new System.EventHandler(this.OnlabelDeviceMouseEnter);
            this.labelDevice.MouseLeave += new System.EventHandler(this.OnlabelDeviceMouseLeave);
            // 
            // labelInputs
            // 
            this.labelInputs.AutoSize = true;
            this.labelInputs.BackColor = System.Drawing.Color.Black;
            this.labelInputs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelInputs.Font = PC_Config_Software.App.WinFormFonts.Header5BoldFont;
            this.labelInputs.ForeColor = System.Drawing.Color.White;
            this.labelInputs.Location = new System.Drawing.Point(121, 0);
            this.labelInputs.Margin = new System.Windows.Forms.Padding(0);
            this.labelInputs.Name = "labelInputs";
            this.labelInputs.Size = new System.Drawing.Size(120, 40);
            this.labelInputs.TabIndex = 32;
            this.labelInputs.Text = "Inputs";
            this.labelInputs.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelInputs.Click += new System.EventHandler(this.OnLabelInputsClick);
            this.labelInputs.MouseEnter += new System.EventHandler(this.OnlabelInputsMouseEnter);
            this.labelInputs.MouseLeave += new System.EventHandler(this.OnlabelInputsMouseLeave);
            // 
            // labelOutputs
            // 
            this.labelOutputs.AutoSize = true;
            this.labelOutputs.BackColor = System.Drawing.Color.Black;
            this.labelOutputs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelOutputs.Font = PC_Config_Software.App.WinFormFonts.Header5BoldFont;
            this.labelOutputs.ForeColor = System.Drawing.Color.White;
            this.labelOutputs.Location = new System.Drawing.Point(242, 0);
            this.labelOutputs.Margin = new System.Windows.Forms.Padding(0);
            this.labelOutputs.Name = "labelOutputs";
            this.labelOutputs.Size = new System.Drawing.Size(120, 40);
            this.labelOutputs.TabIndex = 33;
            this.labelOutputs.Text = "Outputs";
            this.labelOutputs.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelOutputs.Click += new System.EventHandler(this.OnLabelOutputsClick);
            this.labelOutputs.MouseEnter += new System.EventHandler(this.OnlabelOutputsMouseEnter);
            this.labelOutputs.MouseLeave += new System.EventHandler(this.OnlabelOutputsMouseLeave);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.BackColor = System.Drawing.Color.Black;
            this.label6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label6.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.label6.Location = new System.Drawing.Point(363, 0);
            this.label6.Margin = new System.Windows.Forms.Padding(0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(395, 40);
            this.label6.TabIndex = 34;
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(73)))), ((int)(((byte)(85)))), ((int)(((byte)(109)))));
            this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label5.Location = new System.Drawing.Point(120, 0);
            this.label5.Margin = new System.Windows.Forms.Padding(0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(1, 40);
            this.label5.TabIndex = 35;
            // 
            // errorProvider1
            // 
            this.errorProvider1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProvider1.ContainerControl = this;
            // 
            // layeredPanels1
            // 
            this.layeredPanels1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.layeredPanels1.Controls.Add(this.tabPageDevice);
            this.layeredPanels1.Controls.Add(this.tabPageInput);
            this.layeredPanels1.Controls.Add(this.tabPageOutput);
            this.layeredPanels1.Location = new System.Drawing.Point(13, 63);
            this.layeredPanels1.Margin = new System.Windows.Forms.Padding(0);
            this.layeredPanels1.Name = "layeredPanels1";
            this.layeredPanels1.SelectedIndex = 0;
            this.layeredPanels1.Size = new System.Drawing.Size(755, 749);
            this.layeredPanels1.TabIndex = 33;
            // 
            // tabPageDevice
            // 
            this.tabPageDevice.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(73)))), ((int)(((byte)(85)))), ((int)(((byte)(109)))));
            this.tabPageDevice.Controls.Add(this.tableLayoutPanel1);
            this.tabPageDevice.Location = new System.Drawing.Point(4, 22);
            this.tabPageDevice.Margin = new System.Windows.Forms.Padding(0);
            this.tabPageDevice.Name = "tabPageDevice";
            this.tabPageDevice.Size = new System.Drawing.Size(747, 723);
            this.tabPageDevice.TabIndex = 0;
            this.tabPageDevice.Text = "Device";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanelDevice, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanelPhotocell, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 39F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(747, 723);
            this.tableLayoutPanel1.TabIndex = 32;
            // 
            // tableLayoutPanelDevice
            // 
            this.tableLayoutPanelDevice.AutoSize = true;
            this.tableLayoutPanelDevice.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(133)))), ((int)(((byte)(143)))), ((int)(((byte)(154)))));
            this.tableLayoutPanelDevice.ColumnCount = 5;
            this.tableLayoutPanelDevice.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelDevice.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelDevice.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelDevice.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelDevice.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelDevice.Controls.Add(this.comboBoxRelayThrowDelay, 1, 10);
            this.tableLayoutPanelDevice.Controls.Add(this.labelRelayThrowDelay, 0, 10);
            this.tableLayoutPanelDevice.Controls.Add(this.comboBoxMicrophonicsGracePeriod, 0, 9);
            this.tableLayoutPanelDevice.Controls.Add(this.textBoxSerialAddress, 3, 3);
            this.tableLayoutPanelDevice.Controls.Add(this.textBoxDeviceName, 3, 4);
            this.tableLayoutPanelDevice.Controls.Add(this.label1, 2, 4);
            this.tableLayoutPanelDevice.Controls.Add(this.label4, 0, 1);
            this.tableLayoutPanelDevice.Controls.Add(this.textBoxBusType, 1, 4);
            this.tableLayoutPanelDevice.Controls.Add(this.label7, 0, 4);
            this.tableLayoutPanelDevice.Controls.Add(this.label10, 2, 1);
            this.tableLayoutPanelDevice.Controls.Add(this.textBoxSystemId, 3, 1);
            this.tableLayoutPanelDevice.Controls.Add(this.label12, 0, 3);
            this.tableLayoutPanelDevice.Controls.Add(this.labelSerial, 2, 3);
            this.tableLayoutPanelDevice.Controls.Add(this.numericUpDownIdNumber, 1, 3);
            this.tableLayoutPanelDevice.Controls.Add(this.textBoxUserName, 1, 1);
            this.tableLayoutPanelDevice.Controls.Add(this.label15, 0, 0);
            this.tableLayoutPanelDevice.Controls.Add(this.labelPasswordProtection, 0, 5);
            this.tableLayoutPanelDevice.Controls.Add(this.labelScreenBacklightTimeout, 0, 6);
            this.tableLayoutPanelDevice.Controls.Add(this.comboBoxPasswordProtection, 1, 5);
            this.tableLayoutPanelDevice.Controls.Add(this.comboBoxScreenBacklightTimeout, 1, 6);
            this.tableLayoutPanelDevice.Controls.Add(this.comboBoxScreenOffTimeout, 1, 8);
            this.tableLayoutPanelDevice.Controls.Add(this.comboBoxScreensaverMode, 3, 5);
            this.tableLayoutPanelDevice.Controls.Add(this.labelScreensaverMode, 2, 5);
            this.tableLayoutPanelDevice.Controls.Add(this.labelIdleScreenTimeout, 0, 7);
            this.tableLayoutPanelDevice.Controls.Add(this.comboBoxScreenBrightness, 3, 6);
            this.tableLayoutPanelDevice.Controls.Add(this.labelScreenOffTimeout, 0, 8);
            this.tableLayoutPanelDevice.Controls.Add(this.comboBoxIdleScreenBrightness, 3, 7);
            this.tableLayoutPanelDevice.Controls.Add(this.labelIdleScreenBrightness, 2, 7);
            this.tableLayoutPanelDevice.Controls.Add(this.labelScreenBrightness, 2, 6);
            this.tableLayoutPanelDevice.Controls.Add(this.comboBoxScreenSaverTimeout, 1, 7);
            this.tableLayoutPanelDevice.Controls.Add(this.labelMicrophonicsGracePeriod, 0, 9);
            this.tableLayoutPanelDevice.Controls.Add(this.labelMicrophonics, 2, 9);
            this.tableLayoutPanelDevice.Controls.Add(this.comboBoxMicrophonics, 3, 9);
            this.tableLayoutPanelDevice.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelDevice.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelDevice.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelDevice.Name = "tableLayoutPanelDevice";
            this.tableLayoutPanelDevice.RowCount = 11;
            this.tableLayoutPanelDevice.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanelDevice.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelDevice.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelDevice.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelDevice.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelDevice.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelDevice.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelDevice.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelDevice.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelDevice.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelDevice.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelDevice.Size = new System.Drawing.Size(747, 280);
            this.tableLayoutPanelDevice.TabIndex = 30;
            // 
            // comboBoxRelayThrowDelay
            // 
            this.comboBoxRelayThrowDelay.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.comboBoxRelayThrowDelay.FormattingEnabled = true;
            this.comboBoxRelayThrowDelay.Location = new System.Drawing.Point(166, 256);
            this.comboBoxRelayThrowDelay.Name = "comboBoxRelayThrowDelay";
            this.comboBoxRelayThrowDelay.Size = new System.Drawing.Size(105, 21);
            this.comboBoxRelayThrowDelay.TabIndex = 52;
            this.comboBoxRelayThrowDelay.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxRelayThrowDelaySelectedIndexChanged);
            // 
            // labelRelayThrowDelay
            // 
            this.labelRelayThrowDelay.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelRelayThrowDelay.AutoSize = true;
            this.labelRelayThrowDelay.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelRelayThrowDelay.ForeColor = System.Drawing.Color.White;
            this.labelRelayThrowDelay.Location = new System.Drawing.Point(38, 260);
            this.labelRelayThrowDelay.Name = "labelRelayThrowDelay";
            this.labelRelayThrowDelay.Size = new System.Drawing.Size(122, 13);
            this.labelRelayThrowDelay.TabIndex = 51;
            this.labelRelayThrowDelay.Text = "Relay Throw Delay:";
            // 
            // comboBoxMicrophonicsGracePeriod
            // 
            this.comboBoxMicrophonicsGracePeriod.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.comboBoxMicrophonicsGracePeriod.FormattingEnabled = true;
            this.comboBoxMicrophonicsGracePeriod.Location = new System.Drawing.Point(3, 229);
            this.comboBoxMicrophonicsGracePeriod.Name = "comboBoxMicrophonicsGracePeriod";
            this.comboBoxMicrophonicsGracePeriod.Size = new System.Drawing.Size(105, 21);
            this.comboBoxMicrophonicsGracePeriod.TabIndex = 49;
            this.comboBoxMicrophonicsGracePeriod.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxMicrophonicsGracePeriodSelectedIndexChanged);
            // 
            // textBoxSerialAddress
            // 
            this.textBoxSerialAddress.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBoxSerialAddress.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.textBoxSerialAddress.Location = new System.Drawing.Point(537, 69);
            this.textBoxSerialAddress.Margin = new System.Windows.Forms.Padding(2);
            this.textBoxSerialAddress.MaxLength = 8;
            this.textBoxSerialAddress.Name = "textBoxSerialAddress";
            this.textBoxSerialAddress.Size = new System.Drawing.Size(89, 20);
            this.textBoxSerialAddress.TabIndex = 30;
            this.textBoxSerialAddress.TextChanged += new System.EventHandler(this.TextBoxSerialAddress_TextChanged);
            this.textBoxSerialAddress.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBoxSerialAddress_KeyPress);
            this.textBoxSerialAddress.Validating += new System.ComponentModel.CancelEventHandler(this.OnTextBoxSerialAddressValidating);
            // 
            // textBoxDeviceName
            // 
            this.textBoxDeviceName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tableLayoutPanelDevice.SetColumnSpan(this.textBoxDeviceName, 2);
            this.textBoxDeviceName.Enabled = false;
            this.textBoxDeviceName.Location = new System.Drawing.Point(538, 95);
            this.textBoxDeviceName.Name = "textBoxDeviceName";
            this.textBoxDeviceName.Size = new System.Drawing.Size(163, 20);
            this.textBoxDeviceName.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label1.AutoSize = true;
            this.label1.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(481, 98);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(51, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Device:";
            // 
            // label4
            // 
            this.label4.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label4.AutoSize = true;
            this.label4.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Location = new System.Drawing.Point(117, 46);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(43, 13);
            this.label4.TabIndex = 21;
            this.label4.Text = "Name:";
            // 
            // textBoxBusType
            // 
            this.textBoxBusType.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBoxBusType.Enabled = false;
            this.textBoxBusType.Location = new System.Drawing.Point(166, 95);
            this.textBoxBusType.Name = "textBoxBusType";
            this.textBoxBusType.Size = new System.Drawing.Size(131, 20);
            this.textBoxBusType.TabIndex = 14;
            // 
            // label7
            // 
            this.label7.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label7.AutoSize = true;
            this.label7.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.label7.ForeColor = System.Drawing.Color.White;
            this.label7.Location = new System.Drawing.Point(60, 98);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(100, 13);
            this.label7.TabIndex = 13;
            this.label7.Text = "Connection Bus:";
            // 
            // label10
            // 
            this.label10.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label10.AutoSize = true;
            this.label10.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.label10.ForeColor = System.Drawing.Color.White;
            this.label10.Location = new System.Drawing.Point(464, 46);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(68, 13);
            this.label10.TabIndex = 25;
            this.label10.Text = "System ID:";
            // 
            // textBoxSystemId
            // 
            this.textBoxSystemId.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBoxSystemId.Enabled = false;
            this.textBoxSystemId.Location = new System.Drawing.Point(538, 43);
            this.textBoxSystemId.MaxLength = 8;
            this.textBoxSystemId.Name = "textBoxSystemId";
            this.textBoxSystemId.Size = new System.Drawing.Size(88, 20);
            this.textBoxSystemId.TabIndex = 26;
            // 
            // label12
            // 
            this.label12.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label12.AutoSize = true;
            this.label12.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.label12.ForeColor = System.Drawing.Color.White;
            this.label12.Location = new System.Drawing.Point(92, 72);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(68, 13);
            this.label12.TabIndex = 23;
            this.label12.Text = "Device ID:";
            // 
            // labelSerial
            // 
            this.labelSerial.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelSerial.AutoSize = true;
            this.labelSerial.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelSerial.ForeColor = System.Drawing.Color.White;
            this.labelSerial.Location = new System.Drawing.Point(441, 72);
            this.labelSerial.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelSerial.Name = "labelSerial";
            this.labelSerial.Size = new System.Drawing.Size(92, 13);
            this.labelSerial.TabIndex = 27;
            this.labelSerial.Text = "Serial Address:";
            // 
            // numericUpDownIdNumber
            // 
            this.numericUpDownIdNumber.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.numericUpDownIdNumber.Location = new System.Drawing.Point(166, 69);
            this.numericUpDownIdNumber.Maximum = new decimal(new int[] {
            99999999,
            0,
            0,
            0});
            this.numericUpDownIdNumber.Minimum = new decimal(new int[] {
            99999999,
            0,
            0,
            -2147483648});
            this.numericUpDownIdNumber.Name = "numericUpDownIdNumber";
            this.numericUpDownIdNumber.Size = new System.Drawing.Size(42, 20);
            this.numericUpDownIdNumber.TabIndex = 11;
            this.numericUpDownIdNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownIdNumber.ValueChanged += new System.EventHandler(this.NumericUpDownIdNumber_ValueChanged);
            // 
            // textBoxUserName
            // 
            this.textBoxUserName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.textBoxUserName.Location = new System.Drawing.Point(166, 43);
            this.textBoxUserName.MaxLength = 32;
            this.textBoxUserName.Name = "textBoxUserName";
            this.textBoxUserName.Size = new System.Drawing.Size(206, 20);
            this.textBoxUserName.TabIndex = 22;
            this.textBoxUserName.TextChanged += new System.EventHandler(this.TextBoxUserName_TextChanged);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.BackColor = System.Drawing.Color.Black;
            this.tableLayoutPanelDevice.SetColumnSpan(this.label15, 5);
            this.label15.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label15.Font = PC_Config_Software.App.WinFormFonts.Header5Font;
            this.label15.ForeColor = System.Drawing.Color.White;
            this.label15.Location = new System.Drawing.Point(0, 0);
            this.label15.Margin = new System.Windows.Forms.Padding(0);
            this.label15.Name = "label15";
            this.label15.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.label15.Size = new System.Drawing.Size(747, 40);
            this.label15.TabIndex = 31;
            this.label15.Text = "dalriRio Device Settings";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelPasswordProtection
            // 
            this.labelPasswordProtection.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelPasswordProtection.AutoSize = true;
            this.labelPasswordProtection.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelPasswordProtection.ForeColor = System.Drawing.Color.White;
            this.labelPasswordProtection.Location = new System.Drawing.Point(33, 125);
            this.labelPasswordProtection.Name = "labelPasswordProtection";
            this.labelPasswordProtection.Size = new System.Drawing.Size(127, 13);
            this.labelPasswordProtection.TabIndex = 32;
            this.labelPasswordProtection.Text = "Password Protection:";
            // 
            // labelScreenBacklightTimeout
            // 
            this.labelScreenBacklightTimeout.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelScreenBacklightTimeout.AutoSize = true;
            this.labelScreenBacklightTimeout.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelScreenBacklightTimeout.ForeColor = System.Drawing.Color.White;
            this.labelScreenBacklightTimeout.Location = new System.Drawing.Point(3, 152);
            this.labelScreenBacklightTimeout.Name = "labelScreenBacklightTimeout";
            this.labelScreenBacklightTimeout.Size = new System.Drawing.Size(157, 13);
            this.labelScreenBacklightTimeout.TabIndex = 35;
            this.labelScreenBacklightTimeout.Text = "Screen Backlight Timeout:";
            // 
            // comboBoxPasswordProtection
            // 
            this.comboBoxPasswordProtection.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.comboBoxPasswordProtection.FormattingEnabled = true;
            this.comboBoxPasswordProtection.Location = new System.Drawing.Point(166, 121);
            this.comboBoxPasswordProtection.Name = "comboBoxPasswordProtection";
            this.comboBoxPasswordProtection.Size = new System.Drawing.Size(130, 21);
            this.comboBoxPasswordProtection.TabIndex = 39;
            this.comboBoxPasswordProtection.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxPasswordProtectionSelectedIndexChanged);
            // 
            // comboBoxScreenBacklightTimeout
            // 
            this.comboBoxScreenBacklightTimeout.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.comboBoxScreenBacklightTimeout.FormattingEnabled = true;
            this.comboBoxScreenBacklightTimeout.Location = new System.Drawing.Point(166, 148);
            this.comboBoxScreenBacklightTimeout.Name = "comboBoxScreenBacklightTimeout";
            this.comboBoxScreenBacklightTimeout.Size = new System.Drawing.Size(105, 21);
            this.comboBoxScreenBacklightTimeout.TabIndex = 41;
            this.comboBoxScreenBacklightTimeout.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxScreenBacklightTimeoutSelectedIndexChanged);
            // 
            // comboBoxScreenOffTimeout
            // 
            this.comboBoxScreenOffTimeout.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.comboBoxScreenOffTimeout.FormattingEnabled = true;
            this.comboBoxScreenOffTimeout.Location = new System.Drawing.Point(166, 202);
            this.comboBoxScreenOffTimeout.Name = "comboBoxScreenOffTimeout";
            this.comboBoxScreenOffTimeout.Size = new System.Drawing.Size(105, 21);
            this.comboBoxScreenOffTimeout.TabIndex = 44;
            this.comboBoxScreenOffTimeout.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxScreenOffTimeoutSelectedIndexChanged);
            // 
            // comboBoxScreensaverMode
            // 
            this.comboBoxScreensaverMode.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tableLayoutPanelDevice.SetColumnSpan(this.comboBoxScreensaverMode, 2);
            this.comboBoxScreensaverMode.FormattingEnabled = true;
            this.comboBoxScreensaverMode.Location = new System.Drawing.Point(538, 121);
            this.comboBoxScreensaverMode.Name = "comboBoxScreensaverMode";
            this.comboBoxScreensaverMode.Size = new System.Drawing.Size(105, 21);
            this.comboBoxScreensaverMode.TabIndex = 45;
            this.comboBoxScreensaverMode.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxScreensaverModeSelectedIndexChanged);
            // 
            // labelScreensaverMode
            // 
            this.labelScreensaverMode.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelScreensaverMode.AutoSize = true;
            this.labelScreensaverMode.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelScreensaverMode.ForeColor = System.Drawing.Color.White;
            this.labelScreensaverMode.Location = new System.Drawing.Point(415, 125);
            this.labelScreensaverMode.Name = "labelScreensaverMode";
            this.labelScreensaverMode.Size = new System.Drawing.Size(117, 13);
            this.labelScreensaverMode.TabIndex = 38;
            this.labelScreensaverMode.Text = "Screensaver Mode:";
            // 
            // labelIdleScreenTimeout
            // 
            this.labelIdleScreenTimeout.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelIdleScreenTimeout.AutoSize = true;
            this.labelIdleScreenTimeout.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelIdleScreenTimeout.ForeColor = System.Drawing.Color.White;
            this.labelIdleScreenTimeout.Location = new System.Drawing.Point(29, 179);
            this.labelIdleScreenTimeout.Name = "labelIdleScreenTimeout";
            this.labelIdleScreenTimeout.Size = new System.Drawing.Size(131, 13);
            this.labelIdleScreenTimeout.TabIndex = 33;
            this.labelIdleScreenTimeout.Text = "Screensaver Timeout:";
            // 
            // comboBoxScreenBrightness
            // 
            this.comboBoxScreenBrightness.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tableLayoutPanelDevice.SetColumnSpan(this.comboBoxScreenBrightness, 2);
            this.comboBoxScreenBrightness.FormattingEnabled = true;
            this.comboBoxScreenBrightness.Location = new System.Drawing.Point(538, 148);
            this.comboBoxScreenBrightness.Name = "comboBoxScreenBrightness";
            this.comboBoxScreenBrightness.Size = new System.Drawing.Size(105, 21);
            this.comboBoxScreenBrightness.TabIndex = 43;
            this.comboBoxScreenBrightness.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxScreenBrightnessSelectedIndexChanged);
            // 
            // labelScreenOffTimeout
            // 
            this.labelScreenOffTimeout.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelScreenOffTimeout.AutoSize = true;
            this.labelScreenOffTimeout.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelScreenOffTimeout.ForeColor = System.Drawing.Color.White;
            this.labelScreenOffTimeout.Location = new System.Drawing.Point(23, 206);
            this.labelScreenOffTimeout.Name = "labelScreenOffTimeout";
            this.labelScreenOffTimeout.Size = new System.Drawing.Size(137, 13);
            this.labelScreenOffTimeout.TabIndex = 36;
            this.labelScreenOffTimeout.Text = "Setup Screen Timeout:";
            // 
            // comboBoxIdleScreenBrightness
            // 
            this.comboBoxIdleScreenBrightness.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tableLayoutPanelDevice.SetColumnSpan(this.comboBoxIdleScreenBrightness, 2);
            this.comboBoxIdleScreenBrightness.FormattingEnabled = true;
            this.comboBoxIdleScreenBrightness.Location = new System.Drawing.Point(538, 175);
            this.comboBoxIdleScreenBrightness.Name = "comboBoxIdleScreenBrightness";
            this.comboBoxIdleScreenBrightness.Size = new System.Drawing.Size(105, 21);
            this.comboBoxIdleScreenBrightness.TabIndex = 42;
            this.comboBoxIdleScreenBrightness.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxIdleScreenBrightnessSelectedIndexChanged);
            // 
            // labelIdleScreenBrightness
            // 
            this.labelIdleScreenBrightness.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelIdleScreenBrightness.AutoSize = true;
            this.labelIdleScreenBrightness.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelIdleScreenBrightness.ForeColor = System.Drawing.Color.White;
            this.labelIdleScreenBrightness.Location = new System.Drawing.Point(393, 179);
            this.labelIdleScreenBrightness.Name = "labelIdleScreenBrightness";
            this.labelIdleScreenBrightness.Size = new System.Drawing.Size(139, 13);
            this.labelIdleScreenBrightness.TabIndex = 34;
            this.labelIdleScreenBrightness.Text = "Idle Screen Brightness:";
            // 
            // labelScreenBrightness
            // 
            this.labelScreenBrightness.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelScreenBrightness.AutoSize = true;
            this.labelScreenBrightness.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelScreenBrightness.ForeColor = System.Drawing.Color.White;
            this.labelScreenBrightness.Location = new System.Drawing.Point(378, 152);
            this.labelScreenBrightness.Name = "labelScreenBrightness";
            this.labelScreenBrightness.Size = new System.Drawing.Size(154, 13);
            this.labelScreenBrightness.TabIndex = 37;
            this.labelScreenBrightness.Text = "Active Screen Brightness:";
            // 
            // comboBoxScreenSaverTimeout
            // 
            this.comboBoxScreenSaverTimeout.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.comboBoxScreenSaverTimeout.FormattingEnabled = true;
            this.comboBoxScreenSaverTimeout.Location = new System.Drawing.Point(166, 175);
            this.comboBoxScreenSaverTimeout.Name = "comboBoxScreenSaverTimeout";
            this.comboBoxScreenSaverTimeout.Size = new System.Drawing.Size(105, 21);
            this.comboBoxScreenSaverTimeout.TabIndex = 46;
            this.comboBoxScreenSaverTimeout.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxScreenSaverTimeoutSelectedIndexChanged);
            // 
            // labelMicrophonicsGracePeriod
            // 
            this.labelMicrophonicsGracePeriod.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelMicrophonicsGracePeriod.AutoSize = true;
            this.labelMicrophonicsGracePeriod.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelMicrophonicsGracePeriod.ForeColor = System.Drawing.Color.White;
            this.labelMicrophonicsGracePeriod.Location = new System.Drawing.Point(208, 233);
            this.labelMicrophonicsGracePeriod.Name = "labelMicrophonicsGracePeriod";
            this.labelMicrophonicsGracePeriod.Size = new System.Drawing.Size(164, 13);
            this.labelMicrophonicsGracePeriod.TabIndex = 47;
            this.labelMicrophonicsGracePeriod.Text = "Microphonics Grace Period:";
            // 
            // labelMicrophonics
            // 
            this.labelMicrophonics.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelMicrophonics.AutoSize = true;
            this.labelMicrophonics.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelMicrophonics.ForeColor = System.Drawing.Color.White;
            this.labelMicrophonics.Location = new System.Drawing.Point(446, 233);
            this.labelMicrophonics.Name = "labelMicrophonics";
            this.labelMicrophonics.Size = new System.Drawing.Size(86, 13);
            this.labelMicrophonics.TabIndex = 48;
            this.labelMicrophonics.Text = "Microphonics:";
            // 
            // comboBoxMicrophonics
            // 
            this.comboBoxMicrophonics.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tableLayoutPanelDevice.SetColumnSpan(this.comboBoxMicrophonics, 2);
            this.comboBoxMicrophonics.FormattingEnabled = true;
            this.comboBoxMicrophonics.Location = new System.Drawing.Point(538, 229);
            this.comboBoxMicrophonics.Name = "comboBoxMicrophonics";
            this.comboBoxMicrophonics.Size = new System.Drawing.Size(105, 21);
            this.comboBoxMicrophonics.TabIndex = 50;
            this.comboBoxMicrophonics.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxMicrophonicsSelectedIndexChanged);
            // 
            // tableLayoutPanelPhotocell
            // 
            this.tableLayoutPanelPhotocell.AutoSize = true;
            this.tableLayoutPanelPhotocell.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(133)))), ((int)(((byte)(143)))), ((int)(((byte)(154)))));
            this.tableLayoutPanelPhotocell.ColumnCount = 5;
            this.tableLayoutPanelPhotocell.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelPhotocell.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelPhotocell.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelPhotocell.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelPhotocell.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelPhotocell.Controls.Add(this.comboBoxTransitionTimeOff, 3, 2);
            this.tableLayoutPanelPhotocell.Controls.Add(this.labelDualZoneMode, 0, 4);
            this.tableLayoutPanelPhotocell.Controls.Add(this.labelMode, 2, 3);
            this.tableLayoutPanelPhotocell.Controls.Add(this.label3, 0, 0);
            this.tableLayoutPanelPhotocell.Controls.Add(this.labelSunlightDiscount, 0, 1);
            this.tableLayoutPanelPhotocell.Controls.Add(this.labelTransitionTimeOn, 0, 2);
            this.tableLayoutPanelPhotocell.Controls.Add(this.labelTransitionTimeOff, 2, 2);
            this.tableLayoutPanelPhotocell.Controls.Add(this.labelADCOnOffEnabled, 2, 1);
            this.tableLayoutPanelPhotocell.Controls.Add(this.labelCloudDetection, 0, 3);
            this.tableLayoutPanelPhotocell.Controls.Add(this.labelDualZoneOffPoint, 2, 4);
            this.tableLayoutPanelPhotocell.Controls.Add(this.comboBoxSunlightDiscount, 1, 1);
            this.tableLayoutPanelPhotocell.Controls.Add(this.comboBoxADCOnOffEnabled, 3, 1);
            this.tableLayoutPanelPhotocell.Controls.Add(this.comboBoxTransitionTimeOn, 1, 2);
            this.tableLayoutPanelPhotocell.Controls.Add(this.comboBoxCloudDetection, 1, 3);
            this.tableLayoutPanelPhotocell.Controls.Add(this.comboBoxMode, 3, 3);
            this.tableLayoutPanelPhotocell.Controls.Add(this.comboBoxDualZoneMode, 1, 4);
            this.tableLayoutPanelPhotocell.Controls.Add(this.comboBoxDualZoneOffPoint, 3, 4);
            this.tableLayoutPanelPhotocell.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelPhotocell.Location = new System.Drawing.Point(0, 319);
            this.tableLayoutPanelPhotocell.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelPhotocell.Name = "tableLayoutPanelPhotocell";
            this.tableLayoutPanelPhotocell.RowCount = 5;
            this.tableLayoutPanelPhotocell.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanelPhotocell.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelPhotocell.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelPhotocell.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelPhotocell.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelPhotocell.Size = new System.Drawing.Size(747, 148);
            this.tableLayoutPanelPhotocell.TabIndex = 31;
            // 
            // comboBoxTransitionTimeOff
            // 
            this.comboBoxTransitionTimeOff.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.comboBoxTransitionTimeOff.FormattingEnabled = true;
            this.comboBoxTransitionTimeOff.Location = new System.Drawing.Point(433, 70);
            this.comboBoxTransitionTimeOff.Name = "comboBoxTransitionTimeOff";
            this.comboBoxTransitionTimeOff.Size = new System.Drawing.Size(148, 21);
            this.comboBoxTransitionTimeOff.TabIndex = 20;
            this.comboBoxTransitionTimeOff.SelectedValueChanged += new System.EventHandler(this.OnComboBoxTransitionTimeOffSelectedValueChanged);
            // 
            // labelDualZoneMode
            // 
            this.labelDualZoneMode.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelDualZoneMode.AutoSize = true;
            this.labelDualZoneMode.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelDualZoneMode.ForeColor = System.Drawing.Color.White;
            this.labelDualZoneMode.Location = new System.Drawing.Point(41, 128);
            this.labelDualZoneMode.Name = "labelDualZoneMode";
            this.labelDualZoneMode.Size = new System.Drawing.Size(101, 13);
            this.labelDualZoneMode.TabIndex = 16;
            this.labelDualZoneMode.Text = "Dual Zone Mode";
            this.labelDualZoneMode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelMode
            // 
            this.labelMode.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelMode.AutoSize = true;
            this.labelMode.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelMode.ForeColor = System.Drawing.Color.White;
            this.labelMode.Location = new System.Drawing.Point(389, 101);
            this.labelMode.Name = "labelMode";
            this.labelMode.Size = new System.Drawing.Size(38, 13);
            this.labelMode.TabIndex = 14;
            this.labelMode.Text = "Mode";
            this.labelMode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Black;
            this.tableLayoutPanelPhotocell.SetColumnSpan(this.label3, 5);
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Font = PC_Config_Software.App.WinFormFonts.Header5Font;
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Margin = new System.Windows.Forms.Padding(0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(747, 40);
            this.label3.TabIndex = 0;
            this.label3.Text = "Photocell Settings";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelSunlightDiscount
            // 
            this.labelSunlightDiscount.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelSunlightDiscount.AutoSize = true;
            this.labelSunlightDiscount.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelSunlightDiscount.ForeColor = System.Drawing.Color.White;
            this.labelSunlightDiscount.Location = new System.Drawing.Point(3, 47);
            this.labelSunlightDiscount.Name = "labelSunlightDiscount";
            this.labelSunlightDiscount.Size = new System.Drawing.Size(139, 13);
            this.labelSunlightDiscount.TabIndex = 1;
            this.labelSunlightDiscount.Text = "Sunlight Discount Factor";
            this.labelSunlightDiscount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelTransitionTimeOn
            // 
            this.labelTransitionTimeOn.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelTransitionTimeOn.AutoSize = true;
            this.labelTransitionTimeOn.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelTransitionTimeOn.ForeColor = System.Drawing.Color.White;
            this.labelTransitionTimeOn.Location = new System.Drawing.Point(28, 74);
            this.labelTransitionTimeOn.Name = "labelTransitionTimeOn";
            this.labelTransitionTimeOn.Size = new System.Drawing.Size(114, 13);
            this.labelTransitionTimeOn.TabIndex = 5;
            this.labelTransitionTimeOn.Text = "Transition Time On";
            this.labelTransitionTimeOn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelTransitionTimeOff
            // 
            this.labelTransitionTimeOff.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelTransitionTimeOff.AutoSize = true;
            this.labelTransitionTimeOff.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelTransitionTimeOff.ForeColor = System.Drawing.Color.White;
            this.labelTransitionTimeOff.Location = new System.Drawing.Point(312, 74);
            this.labelTransitionTimeOff.Name = "labelTransitionTimeOff";
            this.labelTransitionTimeOff.Size = new System.Drawing.Size(115, 13);
            this.labelTransitionTimeOff.TabIndex = 8;
            this.labelTransitionTimeOff.Text = "Transition Time Off";
            this.labelTransitionTimeOff.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelADCOnOffEnabled
            // 
            this.labelADCOnOffEnabled.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelADCOnOffEnabled.AutoSize = true;
            this.labelADCOnOffEnabled.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelADCOnOffEnabled.ForeColor = System.Drawing.Color.White;
            this.labelADCOnOffEnabled.Location = new System.Drawing.Point(302, 47);
            this.labelADCOnOffEnabled.Name = "labelADCOnOffEnabled";
            this.labelADCOnOffEnabled.Size = new System.Drawing.Size(125, 13);
            this.labelADCOnOffEnabled.TabIndex = 9;
            this.labelADCOnOffEnabled.Text = "ADC On/Off Enabled";
            this.labelADCOnOffEnabled.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelCloudDetection
            // 
            this.labelCloudDetection.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelCloudDetection.AutoSize = true;
            this.labelCloudDetection.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelCloudDetection.ForeColor = System.Drawing.Color.White;
            this.labelCloudDetection.Location = new System.Drawing.Point(44, 101);
            this.labelCloudDetection.Name = "labelCloudDetection";
            this.labelCloudDetection.Size = new System.Drawing.Size(98, 13);
            this.labelCloudDetection.TabIndex = 11;
            this.labelCloudDetection.Text = "Cloud Detection";
            this.labelCloudDetection.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelDualZoneOffPoint
            // 
            this.labelDualZoneOffPoint.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labelDualZoneOffPoint.AutoSize = true;
            this.labelDualZoneOffPoint.Font = PC_Config_Software.App.WinFormFonts.ExtraSmallBoldFont;
            this.labelDualZoneOffPoint.ForeColor = System.Drawing.Color.White;
            this.labelDualZoneOffPoint.Location = new System.Drawing.Point(307, 128);
            this.labelDualZoneOffPoint.Name = "labelDualZoneOffPoint";
            this.labelDualZoneOffPoint.Size = new System.Drawing.Size(120, 13);
            this.labelDualZoneOffPoint.TabIndex = 15;
            this.labelDualZoneOffPoint.Text = "Dual Zone Off Point";
            this.labelDualZoneOffPoint.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // comboBoxSunlightDiscount
            // 
            this.comboBoxSunlightDiscount.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.comboBoxSunlightDiscount.FormattingEnabled = true;
            this.comboBoxSunlightDiscount.Location = new System.Drawing.Point(148, 43);
            this.comboBoxSunlightDiscount.Name = "comboBoxSunlightDiscount";
            this.comboBoxSunlightDiscount.Size = new System.Drawing.Size(148, 21);
            this.comboBoxSunlightDiscount.TabIndex = 17;
            this.comboBoxSunlightDiscount.SelectedValueChanged += new System.EventHandler(this.OnComboBoxSunlightDiscountSelectedValueChanged);
            // 
            // comboBoxADCOnOffEnabled
            // 
            this.comboBoxADCOnOffEnabled.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.comboBoxADCOnOffEnabled.FormattingEnabled = true;
            this.comboBoxADCOnOffEnabled.Location = new System.Drawing.Point(433, 43);
            this.comboBoxADCOnOffEnabled.Name = "comboBoxADCOnOffEnabled";
            this.comboBoxADCOnOffEnabled.Size = new System.Drawing.Size(148, 21);
            this.comboBoxADCOnOffEnabled.TabIndex = 18;
            this.comboBoxADCOnOffEnabled.SelectedValueChanged += new System.EventHandler(this.OnComboBoxADCOnOffEnabledSelectedValueChanged);
            // 
            // comboBoxTransitionTimeOn
            // 
            this.comboBoxTransitionTimeOn.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.comboBoxTransitionTimeOn.FormattingEnabled = true;
            this.comboBoxTransitionTimeOn.Location = new System.Drawing.Point(148, 70);
            this.comboBoxTransitionTimeOn.Name = "comboBoxTransitionTimeOn";
            this.comboBoxTransitionTimeOn.Size = new System.Drawing.Size(148, 21);
            this.comboBoxTransitionTimeOn.TabIndex = 19;
            this.comboBoxTransitionTimeOn.SelectedValueChanged += new System.EventHandler(this.OnComboBoxTransitionTimeOnSelectedValueChanged);
            // 
            // comboBoxCloudDetection
            // 
            this.comboBoxCloudDetection.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.comboBoxCloudDetection.FormattingEnabled = true;
            this.comboBoxCloudDetection.Location = new System.Drawing.Point(148, 97);
            this.comboBoxCloudDetection.Name = "comboBoxCloudDetection";
            this.comboBoxCloudDetection.Size = new System.Drawing.Size(148, 21);
            this.comboBoxCloudDetection.TabIndex = 21;
            this.comboBoxCloudDetection.SelectedValueChanged += new System.EventHandler(this.OnComboBoxCloudDetectionSelectedValueChanged);
            // 
            // comboBoxMode
            // 
            this.comboBoxMode.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.comboBoxMode.FormattingEnabled = true;
            this.comboBoxMode.Location = new System.Drawing.Point(433, 97);
            this.comboBoxMode.Name = "comboBoxMode";
            this.comboBoxMode.Size = new System.Drawing.Size(148, 21);
            this.comboBoxMode.TabIndex = 22;
            this.comboBoxMode.SelectedValueChanged += new System.EventHandler(this.OnComboBoxModeSelectedValueChanged);
            // 
            // comboBoxDualZoneMode
            // 
            this.comboBoxDualZoneMode.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.comboBoxDualZoneMode.FormattingEnabled = true;
            this.comboBoxDualZoneMode.Location = new System.Drawing.Point(148, 124);
            this.comboBoxDualZoneMode.Name = "comboBoxDualZoneMode";
            this.comboBoxDualZoneMode.Size = new System.Drawing.Size(148, 21);
            this.comboBoxDualZoneMode.TabIndex = 23;
            this.comboBoxDualZoneMode.SelectedValueChanged += new System.EventHandler(this.OnComboBoxDualZoneModeSelectedValueChanged);
            // 
            // comboBoxDualZoneOffPoint
            // 
            this.comboBoxDualZoneOffPoint.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.comboBoxDualZoneOffPoint.FormattingEnabled = true;
            this.comboBoxDualZoneOffPoint.Location = new System.Drawing.Point(433, 124);
            this.comboBoxDualZoneOffPoint.Name = "comboBoxDualZoneOffPoint";
            this.comboBoxDualZoneOffPoint.Size = new System.Drawing.Size(148, 21);
            this.comboBoxDualZoneOffPoint.TabIndex = 24;
            this.comboBoxDualZoneOffPoint.SelectedValueChanged += new System.EventHandler(this.OnComboBoxDualZoneOffPointSelectedValueChanged);
            // 
            // tabPageInput
            // 
            this.tabPageInput.Controls.Add(this.tableLayoutInputs);
            this.tabPageInput.Location = new System.Drawing.Point(4, 22);
            this.tabPageInput.Margin = new System.Windows.Forms.Padding(0);
            this.tabPageInput.Name = "tabPageInput";
            this.tabPageInput.Size = new System.Drawing.Size(747, 723);
            this.tabPageInput.TabIndex = 1;
            this.tabPageInput.Text = "Input";
            this.tabPageInput.UseVisualStyleBackColor = true;
            // 
            // tableLayoutInputs
            // 
            this.tableLayoutInputs.AutoSize = true;
            this.tableLayoutInputs.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(73)))), ((int)(((byte)(85)))), ((int)(((byte)(109)))));
            this.tableLayoutInputs.ColumnCount = 3;
            this.tableLayoutInputs.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutInputs.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutInputs.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutInputs.Controls.Add(this.inputGridViewControl1, 2, 0);
            this.tableLayoutInputs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutInputs.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutInputs.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutInputs.MinimumSize = new System.Drawing.Size(0, 228);
            this.tableLayoutInputs.Name = "tableLayoutInputs";
            this.tableLayoutInputs.RowCount = 1;
            this.tableLayoutInputs.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutInputs.Size = new System.Drawing.Size(747, 723);
            this.tableLayoutInputs.TabIndex = 29;
            // 
            // inputGridViewControl1
            // 
            this.inputGridViewControl1.AutoSize = true;
            this.inputGridViewControl1.BackColor = System.Drawing.Color.Transparent;
            this.inputGridViewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.inputGridViewControl1.Location = new System.Drawing.Point(0, 0);
            this.inputGridViewControl1.MainDocument = null;
            this.inputGridViewControl1.Margin = new System.Windows.Forms.Padding(0);
            this.inputGridViewControl1.Name = "inputGridViewControl1";
            this.inputGridViewControl1.Size = new System.Drawing.Size(747, 723);
            this.inputGridViewControl1.TabIndex = 0;
            // 
            // tabPageOutput
            // 
            this.tabPageOutput.Controls.Add(this.outputGridViewControl1);
            this.tabPageOutput.Location = new System.Drawing.Point(4, 22);
            this.tabPageOutput.Margin = new System.Windows.Forms.Padding(0);
            this.tabPageOutput.Name = "tabPageOutput";
            this.tabPageOutput.Size = new System.Drawing.Size(747, 723);
            this.tabPageOutput.TabIndex = 2;
            this.tabPageOutput.Text = "Output";
            this.tabPageOutput.UseVisualStyleBackColor = true;
            // 
            // outputGridViewControl1
            // 
            this.outputGridViewControl1.AutoSize = true;
            this.outputGridViewControl1.BackColor = System.Drawing.Color.Transparent;
            this.outputGridViewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outputGridViewControl1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.outputGridViewControl1.Location = new System.Drawing.Point(0, 0);
            this.outputGridViewControl1.MainDocument = null;
            this.outputGridViewControl1.Margin = new System.Windows.Forms.Padding(0);
            this.outputGridViewControl1.Name = "outputGridViewControl1";
            this.outputGridViewControl1.Size = new System.Drawing.Size(747, 723);
            this.outputGridViewControl1.TabIndex = 0;
            // 
            // DalriRioEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(73)))), ((int)(((byte)(85)))), ((int)(((byte)(109)))));
            this.Controls.Add(this.layeredPanels1);
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.buttonDelete);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "DalriRioEditor";
            this.Size = new System.Drawing.Size(778, 845);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.layeredPanels1.ResumeLayout(false);
            this.tabPageDevice.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanelDevice.ResumeLayout(false);
            this.tableLayoutPanelDevice.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownIdNumber)).EndInit();
            this.tableLayoutPanelPhotocell.ResumeLayout(false);
            this.tableLayoutPanelPhotocell.PerformLayout();
            this.tabPageInput.ResumeLayout(false);
            this.tabPageInput.PerformLayout();
            this.tableLayoutInputs.ResumeLayout(false);
            this.tableLayoutInputs.PerformLayout();
            this.tabPageOutput.ResumeLayout(false);
            this.tabPageOutput.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.TableLayoutPanel tableLayoutInputs;
        private PC_Config_Software.Outputs.OutputGridViewControl outputGridViewControl1;
        private System.Windows.Forms.NumericUpDown numericUpDownIdNumber;
        private System.Windows.Forms.TextBox textBoxUserName;
        private System.Windows.Forms.TextBox textBoxSystemId;
        private System.Windows.Forms.TextBox textBoxBusType;
        private System.Windows.Forms.TextBox textBoxDeviceName;
        private System.Windows.Forms.TextBox textBoxSerialAddress;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelDevice;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label labelSerial;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label labelDevice;
        private System.Windows.Forms.Label labelInputs;
        private System.Windows.Forms.Label labelOutputs;
        private System.Windows.Forms.Label label6;
        private PC_Config_Software.CustomControls.LayeredPanels layeredPanels1;
        private System.Windows.Forms.TabPage tabPageDevice;
        private System.Windows.Forms.TabPage tabPageInput;
        private System.Windows.Forms.TabPage tabPageOutput;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelPhotocell;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labelMode;
        private System.Windows.Forms.Label labelSunlightDiscount;
        private System.Windows.Forms.Label labelTransitionTimeOn;
        private System.Windows.Forms.Label labelTransitionTimeOff;
        private System.Windows.Forms.Label labelADCOnOffEnabled;
        private System.Windows.Forms.Label labelCloudDetection;
        private System.Windows.Forms.Label labelDualZoneMode;
        private System.Windows.Forms.Label labelDualZoneOffPoint;
        private System.Windows.Forms.ComboBox comboBoxSunlightDiscount;
        private System.Windows.Forms.ComboBox comboBoxADCOnOffEnabled;
        private System.Windows.Forms.ComboBox comboBoxTransitionTimeOn;
        private System.Windows.Forms.ComboBox comboBoxTransitionTimeOff;
        private System.Windows.Forms.ComboBox comboBoxCloudDetection;
        private System.Windows.Forms.ComboBox comboBoxMode;
        private System.Windows.Forms.ComboBox comboBoxDualZoneMode;
        private System.Windows.Forms.ComboBox comboBoxDualZoneOffPoint;
        private System.Windows.Forms.Label labelOutputTabBorder;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelPasswordProtection;
        private System.Windows.Forms.Label labelIdleScreenTimeout;
        private System.Windows.Forms.Label labelIdleScreenBrightness;
        private System.Windows.Forms.Label labelScreenBacklightTimeout;
        private System.Windows.Forms.Label labelScreenBrightness;
        private System.Windows.Forms.Label labelScreensaverMode;
        private System.Windows.Forms.ComboBox comboBoxPasswordProtection;
        private System.Windows.Forms.ComboBox comboBoxScreenBacklightTimeout;
        private System.Windows.Forms.ComboBox comboBoxIdleScreenBrightness;
        private System.Windows.Forms.ComboBox comboBoxScreenBrightness;
        private System.Windows.Forms.ComboBox comboBoxScreensaverMode;
        private System.Windows.Forms.ComboBox comboBoxScreenSaverTimeout;
        private System.Windows.Forms.ComboBox comboBoxMicrophonicsGracePeriod;
        private System.Windows.Forms.ComboBox comboBoxScreenOffTimeout;
        private System.Windows.Forms.Label labelScreenOffTimeout;
        private System.Windows.Forms.Label labelMicrophonicsGracePeriod;
        private System.Windows.Forms.Label labelMicrophonics;
        private System.Windows.Forms.ComboBox comboBoxMicrophonics;
        private PC_Config_Software.Inputs.InputGridViewControl inputGridViewControl1;
        private System.Windows.Forms.ComboBox comboBoxRelayThrowDelay;
        private System.Windows.Forms.Label labelRelayThrowDelay;
        private System.Windows.Forms.ErrorProvider errorProvider1;
    }
}
