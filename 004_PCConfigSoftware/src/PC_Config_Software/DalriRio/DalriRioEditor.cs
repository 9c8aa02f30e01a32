/*
 * Shows and edits one dalriRio device node. Initialize takes a HardwareNode, casts its DataObject
 * to DalriRioDeviceModel and loads the device's inputs and outputs from MainDocument.SystemData.
 * FillControls and ConfigureFields then copy model values into the controls, showing only the
 * settings the device's library node supports. Edits go the other way: each change handler writes
 * straight into the model and sets Dirty, which also marks MainDocument dirty. A single
 * suppressDirtyIndicator flag, set by BeginUpdating and cleared by EndUpdating around programmatic
 * fills, stops those fills from being written back as edits. The serial address and device ID
 * fields add their own checks: hex-only typing, overlap checks across the bus, and stepping to the
 * next free ID.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.Utility;
using PC_Config_Software.App;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.RelayPanel.Utility;
using PC_Config_Software.HardwareTree;
using Core;
using NLog;
using static PC_Config_Software.Utility.FrescoFileUtilities;

namespace PC_Config_Software.DalriRio
{
    /// <summary>
    /// Composite control for display/editing dalriRio device node information.
    /// </summary>
    public partial class DalriRioEditor : UserControl
    {
        #region Private Instance variables
        /// <summary>
        /// Only used to record a failed hex parse in the serial address Validating handler.
        /// </summary>
        private static Logger Log { get; } =  LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Model of the loaded node, set by Initialize; FillControls does nothing while it is null,
        /// but the change handlers read it directly.
        /// </summary>
        private DalriRioDeviceModel currentDeviceModel;
        private HardwareNode currentHardwareNode;
        /// <summary>
        /// True between BeginUpdating and EndUpdating. While set, the change handlers skip writing
        /// to the model and the Dirty setter ignores every assignment. It is a plain bool with no
        /// nesting count, so an inner EndUpdating clears it for the outer caller too.
        /// </summary>
        private bool suppressDirtyIndicator;
        private bool dirty;
        /// <summary>
        /// Inputs and outputs of the current device; FillControls reads their Count, so Initialize
        /// must set both before filling.
        /// </summary>
        private SortedTrulyObservableCollection<PC_Config_Software.Inputs.ViewModel.InputViewModel> inputs;
        private SortedTrulyObservableCollection<PC_Config_Software.Outputs.ViewModel.OutputViewModel> outputs;
        private MainDocumentClass mainDocument;
        #endregion

        #region Constructor / Destructor
        /// <summary>
        /// MainDocument is assigned first so the property-changed subscription exists before any
        /// control is built.
        /// </summary>
        public DalriRioEditor(MainDocumentClass mainDocument)
        {
            MainDocument = mainDocument;
            // Binding a DataSource below selects the first item and raises the selection events
            // wired in InitializeComponent. With the flag set, those handlers skip their bodies,
            // which would otherwise write into currentDeviceModel, still null at this point.
            BeginUpdating();
            InitializeComponent();
            // Each combo lists enum entries: DisplayMember "Value" is the text shown, ValueMember
            // "Key" is what SelectedValue returns, and the handlers cast that Key back to the same
            // enum type.
            comboBoxSunlightDiscount.DataSource = Core.EnumUtils.ToList(typeof(DalriRioSunlightDiscountValue));
            comboBoxSunlightDiscount.DisplayMember = "Value";
            comboBoxSunlightDiscount.ValueMember = "Key";

            comboBoxADCOnOffEnabled.DataSource = EnumUtils.ToList(typeof(DalriRioADCPhotocellOnOffEnabled));
            comboBoxADCOnOffEnabled.DisplayMember = "Value";
            comboBoxADCOnOffEnabled.ValueMember = "Key";

            comboBoxTransitionTimeOn.DataSource = EnumUtils.ToList(typeof(DalriRioPhotocellTransitionTime));
            comboBoxTransitionTimeOn.DisplayMember = "Value";
            comboBoxTransitionTimeOn.ValueMember = "Key";

            // The on and off transition combos use the same enum but get separate ToList calls,
            // and so separate lists.
            comboBoxTransitionTimeOff.DataSource = EnumUtils.ToList(typeof(DalriRioPhotocellTransitionTime));
            comboBoxTransitionTimeOff.DisplayMember = "Value";
            comboBoxTransitionTimeOff.ValueMember = "Key";

            comboBoxCloudDetection.DataSource = EnumUtils.ToList(typeof(DalriRioEnabledState));
            comboBoxCloudDetection.DisplayMember = "Value";
            comboBoxCloudDetection.ValueMember = "Key";

            comboBoxMode.DataSource = EnumUtils.ToList(typeof(DalriRioPhotocellMode));
            comboBoxMode.DisplayMember = "Value";
            comboBoxMode.ValueMember = "Key";

            comboBoxDualZoneMode.DataSource = EnumUtils.ToList(typeof(DalriRioPhotocellDualZoneMode));
            comboBoxDualZoneMode.DisplayMember = "Value";
            comboBoxDualZoneMode.ValueMember = "Key";

            comboBoxDualZoneOffPoint.DataSource = EnumUtils.ToList(typeof(DalriRioDualZoneOffPoint));
            comboBoxDualZoneOffPoint.DisplayMember = "Value";
            comboBoxDualZoneOffPoint.ValueMember = "Key";

            comboBoxPasswordProtection.DataSource = EnumUtils.ToList(typeof(FirmwareDalriRioGfxPasswordProtectionType));
            comboBoxPasswordProtection.DisplayMember = "Value";
            comboBoxPasswordProtection.ValueMember = "Key";

            // Screensaver, backlight and setup-screen timeouts all draw from
            // FirmwareDalriRioGfxScreenTimeout, each with its own ToList call.
            comboBoxScreenSaverTimeout.DataSource = EnumUtils.ToList(typeof(FirmwareDalriRioGfxScreenTimeout));
            comboBoxScreenSaverTimeout.DisplayMember = "Value";
            comboBoxScreenSaverTimeout.ValueMember = "Key";

            comboBoxScreenBacklightTimeout.DataSource = EnumUtils.ToList(typeof(FirmwareDalriRioGfxScreenTimeout));
            comboBoxScreenBacklightTimeout.DisplayMember = "Value";
            comboBoxScreenBacklightTimeout.ValueMember = "Key";

            comboBoxIdleScreenBrightness.DataSource = EnumUtils.ToList(typeof(FirmwareDalriRioGfxIdleScreenBrightness));
            comboBoxIdleScreenBrightness.DisplayMember = "Value";
            comboBoxIdleScreenBrightness.ValueMember = "Key";

            comboBoxScreenBrightness.DataSource = EnumUtils.ToList(typeof(FirmwareDalriRioGfxActiveScreenBrightness));
            comboBoxScreenBrightness.DisplayMember = "Value";
            comboBoxScreenBrightness.ValueMember = "Key";

            comboBoxScreenOffTimeout.DataSource = EnumUtils.ToList(typeof(FirmwareDalriRioGfxScreenTimeout));
            comboBoxScreenOffTimeout.DisplayMember = "Value";
            comboBoxScreenOffTimeout.ValueMember = "Key";

            comboBoxScreensaverMode.DataSource = EnumUtils.ToList(typeof(FirmwareDalriRioScreenSaverMode));
            comboBoxScreensaverMode.DisplayMember = "Value";
            comboBoxScreensaverMode.ValueMember = "Key";
            comboBoxMicrophonics.DataSource = EnumUtils.ToList(typeof(DalriRioMicrophonics));
            comboBoxMicrophonics.DisplayMember = "Value";
            comboBoxMicrophonics.ValueMember = "Key";
            comboBoxMicrophonicsGracePeriod.DataSource = EnumUtils.ToList(typeof(DalriRioMicrophonicsGracePeriod));
            comboBoxMicrophonicsGracePeriod.DisplayMember = "Value";
            comboBoxMicrophonicsGracePeriod.ValueMember = "Key";

            comboBoxRelayThrowDelay.DataSource = EnumUtils.ToList(typeof(DalriRioRelayThrowDelay));
            comboBoxRelayThrowDelay.DisplayMember = "Value";
            comboBoxRelayThrowDelay.ValueMember = "Key";

            // From here on, user changes to the controls are written to the model and mark the
            // document dirty.
            EndUpdating();
        }
        #endregion

        #region Public Properties
        public MainDocumentClass MainDocument
        {
            get { return mainDocument; }
            set
            {
                mainDocument = value;
                if (mainDocument != null)
                {
                    // Removing before adding means the handler is attached once, even if the same
                    // document is assigned again; removing a handler that was never attached does
                    // nothing.
                    mainDocument.PropertyChanged -= new PropertyChangedEventHandler(OnMainDocumentPropertyChanged);
                    mainDocument.PropertyChanged += new PropertyChangedEventHandler(OnMainDocumentPropertyChanged);
                }
            }
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Local dirty state. Setting it is ignored entirely while updates are suppressed. Setting
        /// true also marks MainDocument dirty, while setting false only resets the local flag and
        /// leaves the document flag as it was.
        /// </summary>
        private bool Dirty
        {
            get { return dirty; }
            set
            {
                if (!suppressDirtyIndicator)
                {
                    dirty = value;
                    if (value)
                    {
                        MainDocument.Dirty = true;
                    }
                }
            }

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Loads a node into the editor. node.DataObject must be an DalriRioDeviceModel, because it
        /// is cast without a check.
        /// </summary>
        public void Initialize(HardwareNode node)
        {
            // The local flag is reset while suppression is still off, so the assignment takes
            // effect.
            Dirty = false;
            BeginUpdating();
            // On null, the error is reported and the method returns without loading anything;
            // currentHardwareNode and currentDeviceModel keep whatever they held before.
            if (node == null)
            {
                ErrorHandler.ErrorMessage("HardwareNode cannot be null", ErrorTypes.InvalidData, System.Reflection.MethodBase.GetCurrentMethod().Name, null, TraceEventType.Error);
                return;
            }
            currentHardwareNode = node;

            currentDeviceModel = (DalriRioDeviceModel)node.DataObject;

            // Inputs come back from GetInputs as they are, while outputs are wrapped in a new
            // SortedTrulyObservableCollection.
            inputs = MainDocument.SystemData.Inputs.GetInputs(currentDeviceModel);
            outputs = new SortedTrulyObservableCollection<PC_Config_Software.Outputs.ViewModel.OutputViewModel>(MainDocument.SystemData.Outputs.GetOutputs(currentDeviceModel));
            FillControls();
            // Requests a repaint after the fill.
            Invalidate();

            EndUpdating();
        }

        /// <summary>
        /// Refreshes the controls only for the two property names below, only once a device is
        /// loaded, and only while this editor is not Visible. While visible, it ignores these
        /// notifications.
        /// </summary>
        protected void OnMainDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("EVENT_HARDWARE_NLIGHTDEVICE_CHANGED")
                || e.PropertyName.Equals("SerialAddress"))
            {
                if (currentDeviceModel != null && !Visible)
                {
                    // Wrapping the refill keeps the programmatic control updates from being
                    // written back to the model as edits.
                    BeginUpdating();
                    FillControls();
                    EndUpdating();
                }
            }
        }
        /// <summary>
        /// Fills the grids and header labels first, then the text fields, and last ConfigureFields
        /// for the library-dependent combos. It must run inside BeginUpdating/EndUpdating, because
        /// setting control values raises the change handlers.
        /// </summary>
        private void FillControls()
        {
            if (currentDeviceModel != null)
            {
                // With no outputs, the Outputs header is hidden. If the output page is the one
                // showing, SelectDevice switches to the device page so a hidden tab is not left
                // open. The input block below works the same way.
                if (outputs.Count > 0)
                {
                    outputGridViewControl1.FillDataGrid(this.MainDocument, outputs);
                    this.labelOutputs.Visible = true;
                }
                else
                {
                    this.labelOutputs.Visible = false;
                    if (layeredPanels1.SelectedTab == tabPageOutput)
                    {
                        this.SelectDevice();
                    }
                }
                if(inputs.Count > 0)
                {
                    inputGridViewControl1.FillDataGrid(this.MainDocument, inputs, false);
                    labelInputs.Visible = true;
                }else
                {
                    labelInputs.Visible = false;
                    if(layeredPanels1.SelectedTab == tabPageInput)
                    {
                        this.SelectDevice();
                    }
                }
                textBoxDeviceName.Text = currentDeviceModel.DeviceName;
                // An empty Name shows DefaultName instead. Because suppression is on, TextChanged
                // does not copy that default into the model.
                if (string.IsNullOrEmpty(currentDeviceModel.Name))
                {
                    textBoxUserName.Text = currentDeviceModel.DefaultName;
                }
                else
                {
                    textBoxUserName.Text = currentDeviceModel.Name;
                }
                textBoxBusType.Text = currentDeviceModel.Bus.ToString();
                // This raises ValueChanged. That handler has no suppress check, but when DeviceId
                // is between 0 and 255 the new value equals DeviceId, so it finds nothing to
                // change.
                numericUpDownIdNumber.Value = (decimal)currentDeviceModel.DeviceId;

                // HotelNumber is shown as the read-only System ID.
                textBoxSystemId.Text = currentDeviceModel.HotelNumber;
                // Devices with a parent serial have no serial field of their own, so the label and
                // box are hidden.
                if (currentDeviceModel.HasParentSerial)
                {
                    textBoxSerialAddress.Visible = false;
                    labelSerial.Visible = false;
                }
                else
                {
                    labelSerial.Visible = true;
                    textBoxSerialAddress.Visible = true;
                }
                // uint.MaxValue marks an unassigned serial. Any other value is shown as lowercase
                // hex without leading zeros; for example, 1234 shows as "4d2".
                if (currentDeviceModel.SerialAddress != uint.MaxValue)
                {
                    textBoxSerialAddress.Text = $"{currentDeviceModel.SerialAddress:x}";
                }
                else
                {
                    textBoxSerialAddress.Text = "Unassigned";
                }
                // ARP relays and DC2DC sub-devices cannot have their serial edited here, and
                // values below 128 are shown as Unassigned. The Validating handler likewise skips
                // overlap checks below 128.
                if ((currentDeviceModel.IsArpRelay) || (currentDeviceModel.IsDc2DcSubDevice))
                {
                    textBoxSerialAddress.Enabled = false;
                    if (currentDeviceModel.SerialAddress < 128)
                    {
                        textBoxSerialAddress.Text = "Unassigned";
                    }
                }
                else
                {
                    textBoxSerialAddress.Enabled = true;
                }

                // The control's Text becomes the node's address in the hardware tree.
                this.Text = HardwareNodeCollection.GetNodeAddress(currentHardwareNode);
                ConfigureFields();
            }

        }
        #endregion
        #region Form Event Handlers

        #region Main Form Event Handlers
        /// <summary>
        /// Deletes the node from the system data and then closes all editors. This editor's fields
        /// still reference the deleted node afterward.
        /// </summary>
        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            MainDocument.SystemData.HardwareNodes.DeleteHardwareNode(currentHardwareNode);
            MainDocument.ClearEditors();
        }


        /// <summary>
        /// Pair every call with EndUpdating; see the suppressDirtyIndicator field for the rules.
        /// </summary>
        private void BeginUpdating()
        {
            suppressDirtyIndicator = true;
        }
        private void EndUpdating()
        {
            suppressDirtyIndicator = false;
        }

        #endregion

        #region Form Validating Handlers
        /// <summary>
        /// Filters typing in the serial box. Backspace (0x8) on an unassigned serial first clears
        /// the "Unassigned" text, so the user starts from an empty box. Other control keys pass
        /// through, and any printable non-hex character is swallowed. MaxLength 8 from the designer
        /// limits input to 8 hex digits, the most a UInt32 holds; FFFFFFFF equals uint.MaxValue,
        /// the unassigned marker.
        /// </summary>
        private void TextBoxSerialAddress_KeyPress(object sender, KeyPressEventArgs e)
        {

            if (e.KeyChar == 0x8)
            {
                if (currentDeviceModel.SerialAddress == uint.MaxValue)
                {
                    textBoxSerialAddress.Text = string.Empty;
                }
            }
            else if (!Char.IsControl(e.KeyChar) && !Uri.IsHexDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Copies the name into the model on every keystroke, but only for user edits, not
        /// programmatic fills.
        /// </summary>
        private void TextBoxUserName_TextChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.Name = textBoxUserName.Text;
                Dirty = true;
            }
        }

        /// <summary>
        /// Reacts to the device ID spinner. Values above 255 become the sentinel 255, and only 1 to
        /// 127 is accepted; anything else snaps the spinner back to the model's DeviceId. loNumber
        /// keeps the system ID from before the change so it can be passed with the new one at the
        /// end.
        /// </summary>
        private void NumericUpDownIdNumber_ValueChanged(object sender, EventArgs e)
        {
            int id = 255;
            string loNumber = currentDeviceModel.HotelNumber;
            if (numericUpDownIdNumber.Value <= 255)
            {
                id = (byte)numericUpDownIdNumber.Value;
            }

            if (id != currentDeviceModel.DeviceId)
            {
                if ((id <= 127) && (id > 0))
                {
                    // Only update id if it is in the valid range
                    if (!MainDocument.SystemData.HardwareNodes.CheckDeviceIdUniqueness(id, this.currentHardwareNode))
                    {
                        // If the chosen ID is taken, the search steps in the direction the user
                        // moved until it finds a free ID. Example: DeviceId 5, user steps to 6, 6
                        // is taken and 7 is free, so the result is 7. If the search reaches 128,
                        // or 0 going down, the spinner reverts to DeviceId.
                        if (id > currentDeviceModel.DeviceId)
                        {
                            do
                            {
                                id++;  // Bump to next id for user since this one is taken
                            } while (!MainDocument.SystemData.HardwareNodes.CheckDeviceIdUniqueness(id, this.currentHardwareNode) && (id < 128));
                            if (id <= 127)
                            {
                                // The spinner is updated before the model, so this assignment
                                // re-enters this handler. The nested call sees a free ID that
                                // differs from DeviceId and runs the main branch, including the
                                // parent sync and the system ID reassignment; then this call sets
                                // the same ID again.
                                numericUpDownIdNumber.Value = id;
                                currentDeviceModel.DeviceId = id;
                                Dirty = true;
                            }
                            else
                            {
                                // Reverting to DeviceId re-enters the handler, but the value then
                                // matches the model, so the nested call does nothing.
                                numericUpDownIdNumber.Value = currentDeviceModel.DeviceId;
                            }
                        }
                        else
                        {
                            do
                            {
                                id--;  // Bump to next id down for user since this one is taken
                            } while (!MainDocument.SystemData.HardwareNodes.CheckDeviceIdUniqueness(id, this.currentHardwareNode) && (id > 0));
                            if (id > 0)
                            {
                                numericUpDownIdNumber.Value = id;
                                currentDeviceModel.DeviceId = id;
                                Dirty = true;
                            }
                            else
                            {
                                numericUpDownIdNumber.Value = currentDeviceModel.DeviceId;
                            }
                        }
                    }
                    else  //This is the main branch for updating the device id in the data object
                    {
                        currentDeviceModel.DeviceId = (byte)numericUpDownIdNumber.Value;

                        // Check the dalriRio 526s and Mains to determine of their id's match
                        // and if so, update the device id of both to the correct value
                        if ((currentDeviceModel.LibraryKey == "526") && (currentDeviceModel.CardNumber == 1) &&
                            (currentHardwareNode.Parent != null) && (currentHardwareNode.Parent.DataObject.IsVirtual))
                        {
                            // This is a Main, since the parent is a virtual
                            currentHardwareNode.Parent.DataObject.DeviceId = currentDeviceModel.DeviceId;
                        }
                        Dirty = true;
                    }
                }
                else
                {
                    // Out-of-range IDs (0, 128 to 255, or the 255 sentinel for larger values) are
                    // undone by restoring the model's ID.
                    numericUpDownIdNumber.Value = currentDeviceModel.DeviceId;
                }

                // HotelNumber is read again after any ID change, and the old and new values are
                // passed on. On a revert, both may be the same.
                textBoxSystemId.Text = currentDeviceModel.HotelNumber;
                mainDocument.SystemData.ChangeHotelNumberOfAssignment(loNumber, currentDeviceModel.HotelNumber);
            }

        }
        /// <summary>
        /// Any text change clears the error icon left by an earlier failed validation. The Dirty
        /// setter ignores this while a fill is in progress.
        /// </summary>
        private void TextBoxSerialAddress_TextChanged(object sender, EventArgs e)
        {
            errorProvider1.Clear();
            Dirty = true;

        }
        #endregion
        #endregion

        #region Navigation events
        private void OnLabelDeviceClick(object sender, EventArgs e)
        {
            SelectDevice();
        }
        /// <summary>
        /// Shows page 0, the device page. The selected header takes the page background colour (73,
        /// 85, 109) so it blends into the page, and the other headers go black. Indexes 0, 1 and 2
        /// follow the order in which the device, input and output pages were added to
        /// layeredPanels1.
        /// </summary>
        private void SelectDevice()
        {
            layeredPanels1.SelectedIndex = 0;
            labelDevice.BackColor = Color.FromArgb(73, 85, 109);
            labelInputs.BackColor = Color.Black;
            labelOutputs.BackColor = Color.Black;
        }
        private void OnLabelInputsClick(object sender, EventArgs e)
        {
            layeredPanels1.SelectedIndex = 1;
            labelDevice.BackColor = Color.Black;
            labelInputs.BackColor = Color.FromArgb(73, 85, 109);
            labelOutputs.BackColor = Color.Black;
        }
        /// <summary>
        /// Hover highlighting is skipped for the selected header so it keeps its page colour; the
        /// other hover handlers follow the same rule.
        /// </summary>
        private void OnlabelInputsMouseEnter(object sender, EventArgs e)
        {
            if (layeredPanels1.SelectedIndex != 1)
            {
                labelInputs.BackColor = Color.Gray;
            }
        }
        private void OnlabelInputsMouseLeave(object sender, EventArgs e)
        {
            if (layeredPanels1.SelectedIndex != 1)
            {
                labelInputs.BackColor = Color.Black;
            }
        }
        private void OnlabelOutputsMouseEnter(object sender, EventArgs e)
        {
            if (layeredPanels1.SelectedIndex != 2)
            {
                labelOutputs.BackColor = Color.Gray;
            }
        }
        private void OnlabelOutputsMouseLeave(object sender, EventArgs e)
        {
            if (layeredPanels1.SelectedIndex != 2)
            {
                labelOutputs.BackColor = Color.Black;
            }
        }
        private void OnlabelDeviceMouseEnter(object sender, EventArgs e)
        {
            if (layeredPanels1.SelectedIndex != 0)
            {
                labelDevice.BackColor = Color.Gray;
            }
        }
        private void OnlabelDeviceMouseLeave(object sender, EventArgs e)
        {
            if (layeredPanels1.SelectedIndex != 0)
            {
                labelDevice.BackColor = Color.Black;
            }
        }
        private void OnLabelOutputsClick(object sender, EventArgs e)
        {
            layeredPanels1.SelectedIndex = 2;
            labelDevice.BackColor = Color.Black;
            labelInputs.BackColor = Color.Black;
            labelOutputs.BackColor = Color.FromArgb(73, 85, 109);
        }
        #endregion

        /// <summary>
        /// Shows or hides each optional setting according to the flags on the device's library
        /// node, and selects the model's current value in every combo that is shown. It is only
        /// called from FillControls, so these SelectedValue assignments happen while suppressed and
        /// are not written back. If no library node is found, it reports an error and returns,
        /// leaving every field's visibility as it was.
        /// </summary>
        private void ConfigureFields()
        {
            DalriRioLibraryNode libraryNode = currentDeviceModel.LibraryNode;
            if (libraryNode == null)
            {
                ErrorHandler.ErrorMessage("Failed to locate library record for this dalriRio device (" + currentDeviceModel.DefaultName +
                    ").  Library key is " + currentDeviceModel.LibraryKey, ErrorTypes.InvalidData, System.Reflection.MethodBase.GetCurrentMethod().Name,
                    null, TraceEventType.Error);
                return;
            }

            // Set when any photocell setting is supported; the whole photocell panel is hidden
            // only when none is.
            bool togglePhotocellPanelVisibility = false;
            //Photocell Section
            if (libraryNode.SunlightDiscountSupported)
            {
                this.comboBoxSunlightDiscount.Visible = true;
                // SelectedValue matches against each item's Key, so the model's enum value picks
                // the entry with the same Key.
                this.comboBoxSunlightDiscount.SelectedValue = currentDeviceModel.SunlightDiscountFactor;
                this.labelSunlightDiscount.Visible = true;
                togglePhotocellPanelVisibility = true;
            }
            else
            {
                this.comboBoxSunlightDiscount.Visible = false;
                this.labelSunlightDiscount.Visible = false;
            }

            if (libraryNode.PhotocellOnOffSupported)
            {
                this.comboBoxADCOnOffEnabled.Visible = true;
                this.comboBoxADCOnOffEnabled.SelectedValue = currentDeviceModel.AdcPhotocellOnOffEnabled;
                this.labelADCOnOffEnabled.Visible = true;
                togglePhotocellPanelVisibility = true;
            }
            else
            {
                this.comboBoxADCOnOffEnabled.Visible = false;
                this.labelADCOnOffEnabled.Visible = false;
            }

            if (libraryNode.PhotocellTransitionOnSupported)
            {
                this.comboBoxTransitionTimeOn.Visible = true;
                this.comboBoxTransitionTimeOn.SelectedValue = currentDeviceModel.PhotocellTransitionOn;
                this.labelTransitionTimeOn.Visible = true;
                togglePhotocellPanelVisibility = true;
            }
            else
            {
                this.comboBoxTransitionTimeOn.Visible = false;
                this.labelTransitionTimeOn.Visible = false;
            }

            if (libraryNode.PhotocellTransitionOffSupported)
            {
                this.comboBoxTransitionTimeOff.Visible = true;
                this.comboBoxTransitionTimeOff.SelectedValue = currentDeviceModel.PhotocellTransitionOff;
                this.labelTransitionTimeOff.Visible = true;
                togglePhotocellPanelVisibility = true;
            }
            else
            {
                this.comboBoxTransitionTimeOff.Visible = false;
                this.labelTransitionTimeOff.Visible = false;
            }

            if (libraryNode.CloudDetectionSupported)
            {
                this.comboBoxCloudDetection.Visible = true;
                this.comboBoxCloudDetection.SelectedValue = currentDeviceModel.CloudDetection;
                this.labelCloudDetection.Visible = true;
                togglePhotocellPanelVisibility = true;
            }
            else
            {
                this.comboBoxCloudDetection.Visible = false;
                this.labelCloudDetection.Visible = false;
            }

            if (libraryNode.PhotocellModeSupported)
            {
                this.comboBoxMode.Visible = true;
                this.comboBoxMode.SelectedValue = currentDeviceModel.PhotocellMode;
                this.labelMode.Visible = true;
                togglePhotocellPanelVisibility = true;
            }
            else
            {
                this.comboBoxMode.Visible = false;
                this.labelMode.Visible = false;
            }

            if (libraryNode.PhotocellDualZoneMode)
            {
                this.comboBoxDualZoneMode.Visible = true;
                this.comboBoxDualZoneMode.SelectedValue = currentDeviceModel.DualZonePhotocellMode;
                this.labelDualZoneMode.Visible = true;
                togglePhotocellPanelVisibility = true;
            }
            else
            {
                this.comboBoxDualZoneMode.Visible = false;
                this.labelDualZoneMode.Visible = false;
            }

            if (libraryNode.PhotocellDualZoneOffpoint)
            {
                this.comboBoxDualZoneOffPoint.Visible = true;
                this.comboBoxDualZoneOffPoint.SelectedValue = currentDeviceModel.DualZoneOffPoint;
                this.labelDualZoneOffPoint.Visible = true;
                togglePhotocellPanelVisibility = true;
            }
            else
            {
                this.comboBoxDualZoneOffPoint.Visible = false;
                this.labelDualZoneOffPoint.Visible = false;
            }
            // The device-screen and relay settings below sit in the always-visible device panel,
            // so only their own label and combo are toggled.
            this.tableLayoutPanelPhotocell.Visible = togglePhotocellPanelVisibility;

            if (libraryNode.PasswordProtection)
            {
                this.labelPasswordProtection.Visible = true;
                this.comboBoxPasswordProtection.Visible = true;
                this.comboBoxPasswordProtection.SelectedValue = currentDeviceModel.GfxPasswordProtection;
            }
            else
            {
                this.labelPasswordProtection.Visible = false;
                this.comboBoxPasswordProtection.Visible = false;
            }

            if (libraryNode.ScreenSaverTimeout)
            {
                this.labelIdleScreenTimeout.Visible = true;
                this.comboBoxScreenSaverTimeout.Visible = true;
                this.comboBoxScreenSaverTimeout.SelectedValue = currentDeviceModel.ScreenSaverTimeout;
            }
            else
            {
                this.labelIdleScreenTimeout.Visible = false;
                this.comboBoxScreenSaverTimeout.Visible = false;
            }

            if (libraryNode.ScreenBacklightTimeout)
            {
                this.labelScreenBacklightTimeout.Visible = true;
                this.comboBoxScreenBacklightTimeout.Visible = true;
                this.comboBoxScreenBacklightTimeout.SelectedValue = currentDeviceModel.BacklightTimeout;
            }
            else
            {
                this.labelScreenBacklightTimeout.Visible = false;
                this.comboBoxScreenBacklightTimeout.Visible = false;
            }

            if (libraryNode.IdleScreenBrightness)
            {
                this.labelIdleScreenBrightness.Visible = true;
                this.comboBoxIdleScreenBrightness.Visible = true;
                this.comboBoxIdleScreenBrightness.SelectedValue = currentDeviceModel.IdleScreenBrightness;
            }
            else
            {
                this.labelIdleScreenBrightness.Visible = false;
                this.comboBoxIdleScreenBrightness.Visible = false;
            }

            if (libraryNode.ScreenOffTimeout)
            {
                this.labelScreenOffTimeout.Visible = true;
                this.comboBoxScreenOffTimeout.Visible = true;
                this.comboBoxScreenOffTimeout.SelectedValue = currentDeviceModel.ScreenOffTimeout;
            }
            else
            {
                this.labelScreenOffTimeout.Visible = false;
                this.comboBoxScreenOffTimeout.Visible = false;
            }

            if (libraryNode.ScreenBrightness)
            {
                this.labelScreenBrightness.Visible = true;
                this.comboBoxScreenBrightness.Visible = true;
                this.comboBoxScreenBrightness.SelectedValue = currentDeviceModel.ScreenBrightness;
            }
            else
            {
                this.labelScreenBrightness.Visible = false;
                this.comboBoxScreenBrightness.Visible = false;
            }

            if (libraryNode.GfxScreenSaverMode)
            {
                this.labelScreensaverMode.Visible = true;
                this.comboBoxScreensaverMode.Visible = true;
                this.comboBoxScreensaverMode.SelectedValue = currentDeviceModel.ScreenSaverMode;
            }
            else
            {
                this.labelScreensaverMode.Visible = false;
                this.comboBoxScreensaverMode.Visible = false;
            }

            if (libraryNode.Microphonics)
            {
                labelMicrophonics.Visible = true;
                comboBoxMicrophonics.Visible = true;
                comboBoxMicrophonics.SelectedValue = currentDeviceModel.Microphonics;
            }else
            {
                labelMicrophonics.Visible = false;
                comboBoxMicrophonics.Visible = false;
            }

            if (libraryNode.MicrophonicsGracePeriod)
            {
                this.labelMicrophonicsGracePeriod.Visible = true;
                this.comboBoxMicrophonicsGracePeriod.Visible = true;
                this.comboBoxMicrophonicsGracePeriod.SelectedValue = currentDeviceModel.MicrophonicsGracePeriod;
            }else
            {
                this.labelMicrophonicsGracePeriod.Visible = false;
                this.comboBoxMicrophonicsGracePeriod.Visible = false;
            }
            if (libraryNode.RelayThrowDelay)
            {
                this.labelRelayThrowDelay.Visible = true;
                this.comboBoxRelayThrowDelay.Visible = true;
                this.comboBoxRelayThrowDelay.SelectedValue = currentDeviceModel.RelayThrowDelay;
            }else
            {
                this.labelRelayThrowDelay.Visible = false;
                this.comboBoxRelayThrowDelay.Visible = false;
            }
        }

        /// <summary>
        /// Photocell combos report changes through SelectedValueChanged, and the device-screen
        /// combos further down through SelectedIndexChanged. Every handler writes the cast
        /// SelectedValue into the matching model property and marks dirty, but only for user
        /// changes.
        /// </summary>
        private void OnComboBoxSunlightDiscountSelectedValueChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.SunlightDiscountFactor = (DalriRioSunlightDiscountValue)comboBoxSunlightDiscount.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxADCOnOffEnabledSelectedValueChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.AdcPhotocellOnOffEnabled = (DalriRioADCPhotocellOnOffEnabled)comboBoxADCOnOffEnabled.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxTransitionTimeOnSelectedValueChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.PhotocellTransitionOn = (DalriRioPhotocellTransitionTime)comboBoxTransitionTimeOn.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxCloudDetectionSelectedValueChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.CloudDetection = (DalriRioEnabledState)comboBoxCloudDetection.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxModeSelectedValueChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.PhotocellMode = (DalriRioPhotocellMode)this.comboBoxMode.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxDualZoneModeSelectedValueChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.DualZonePhotocellMode = (DalriRioPhotocellDualZoneMode)comboBoxDualZoneMode.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxDualZoneOffPointSelectedValueChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.DualZoneOffPoint = (DalriRioDualZoneOffPoint)comboBoxDualZoneOffPoint.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxTransitionTimeOffSelectedValueChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.PhotocellTransitionOff = (DalriRioPhotocellTransitionTime)comboBoxTransitionTimeOff.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxPasswordProtectionSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.GfxPasswordProtection = (FirmwareDalriRioGfxPasswordProtectionType)comboBoxPasswordProtection.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxScreensaverModeSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.ScreenSaverMode = (FirmwareDalriRioScreenSaverMode)comboBoxScreensaverMode.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxScreenBacklightTimeoutSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.BacklightTimeout = (FirmwareDalriRioGfxScreenTimeout)comboBoxScreenBacklightTimeout.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxScreenBrightnessSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.ScreenBrightness = (FirmwareDalriRioGfxActiveScreenBrightness)comboBoxScreenBrightness.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxIdleScreenBrightnessSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.IdleScreenBrightness = (FirmwareDalriRioGfxIdleScreenBrightness)comboBoxIdleScreenBrightness.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxScreenOffTimeoutSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.ScreenOffTimeout = (FirmwareDalriRioGfxScreenTimeout)comboBoxScreenOffTimeout.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxScreenSaverTimeoutSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.ScreenSaverTimeout = (FirmwareDalriRioGfxScreenTimeout)comboBoxScreenSaverTimeout.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxMicrophonicsGracePeriodSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.MicrophonicsGracePeriod = (DalriRioMicrophonicsGracePeriod)comboBoxMicrophonicsGracePeriod.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxRelayThrowDelaySelectedIndexChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.RelayThrowDelay = (DalriRioRelayThrowDelay)comboBoxRelayThrowDelay.SelectedValue;
                Dirty = true;
            }
        }

        private void OnComboBoxMicrophonicsSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!suppressDirtyIndicator)
            {
                currentDeviceModel.Microphonics = (DalriRioMicrophonics)comboBoxMicrophonics.SelectedValue;
                Dirty = true;
            }
        }

        /// <summary>
        /// Runs when focus leaves the serial box. The parse, the card update and the mirroring of
        /// the unassigned marker run only outside a fill, while the overlap check below runs in
        /// either case. If the text is not hex (for example "Unassigned"), the error is logged and
        /// serial stays 0, which is still passed to UpdateCardSerial.
        /// </summary>
        private void OnTextBoxSerialAddressValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            UInt32 serial = 0;
            if (!suppressDirtyIndicator)
            {
                try
                {
                    serial = Convert.ToUInt32(textBoxSerialAddress.Text, 16);
                }
                catch (Exception ex)
                {
                    Log.Warn(ex, ex.Message);
                }
                CardUtility.UpdateCardSerial(currentHardwareNode, serial);
                // When the card utility leaves the node's DataObject unassigned, the model is set
                // to the same marker so the overlap check is skipped.
                if (currentHardwareNode.DataObject.SerialAddress == UInt32.MaxValue)
                {
                    currentDeviceModel.SerialAddress = UInt32.MaxValue;
                }
            }
            // Only assigned serials of 128 or more are checked for overlaps.
            if (currentDeviceModel.SerialAddress != uint.MaxValue)
            {
                if (currentDeviceModel.SerialAddress >= 128)
                {
                    // Check to see whether this serial is within 8 of any other serial
                    string err = CheckForOverlaps();
                    if (!string.IsNullOrEmpty(err))
                    {
                        // Cancelling keeps focus in the box, and the whole text is selected so it
                        // can be retyped. The message always ends in ", ", so two characters are
                        // trimmed before it is shown.
                        e.Cancel = true;
                        textBoxSerialAddress.Select(0, textBoxSerialAddress.Text.Length);
                        this.errorProvider1.SetError(textBoxSerialAddress, err.Substring(0, err.Length - 2));
                    }
                }
            }
        }

        /// <summary>
        /// check to see if the new serial address of this dalriRio overlapss the serial addresses
        /// of another.
        /// </summary>
        private string CheckForOverlaps()
        {
            // Walks up from this node to its Bus ancestor. The node must sit under a Bus node,
            // because if none is found busNode ends up null before its Nodes are read. Children of
            // the bus are checked, one level deeper for virtual nodes, and the first conflict
            // found is returned.
            string message = string.Empty;
            HardwareNode busNode = currentHardwareNode;
            while (busNode != null)
            {
                if (busNode.NodeType == Constants.HardwareNodeType.Bus)
                {
                    break;  // leave busNode referencing the Bus node
                }
                busNode = busNode.Parent;
            }
            foreach (HardwareNode node in busNode.Nodes)
            {
                if (node.DataObject.IsVirtual)
                {
                    foreach (HardwareNode childNode in node.Nodes)
                    {
                        // The method returns as soon as message is non-empty, so it never holds
                        // more than one CheckSerial result.
                        message += CheckSerial(childNode);
                        if (!string.IsNullOrEmpty(message))
                        {
                            return message;
                        }
                    }
                }
                else
                {
                    message += CheckSerial(node);
                    if (!string.IsNullOrEmpty(message))
                    {
                        return message;
                    }
                }
            }
            return message;
        }

        /// <summary>
        /// Returns an empty string when node is not an dalriRio device or does not conflict.
        /// Otherwise it returns a message ending in ", ".
        /// </summary>
        private string CheckSerial(HardwareNode node)
        {
            // Only dalriRio device nodes are compared; other node types give an empty string.
            string message = string.Empty;
            if (node.NodeType == Constants.HardwareNodeType.DalriRioDevice)
            {
                DalriRioDeviceModel dalriRioDeviceModel = (DalriRioDeviceModel)node.DataObject;
                if (currentDeviceModel.LibraryKey == "526")
                {
                    // For a 526, nodes with the same parent and card number count as this card,
                    // including the current node itself, and are skipped. For any other node, a
                    // serial from the current one up to 8 above counts as a conflict. Example:
                    // current 0x100 (256); another card at 0x105 (261) conflicts, one at 0x109
                    // (265) does not.
                    if (!(node.Parent == currentHardwareNode.Parent && dalriRioDeviceModel.CardNumber == currentDeviceModel.CardNumber))
                    {
                        if (dalriRioDeviceModel.SerialAddress >= currentDeviceModel.SerialAddress &&
                            dalriRioDeviceModel.SerialAddress <= currentDeviceModel.SerialAddress + 8)
                        {
                            if (string.IsNullOrEmpty(message))
                            {
                                message = "Card serial numbers overlaps serial number of ";
                            }
                            message += dalriRioDeviceModel.NameAndHotel + ", ";
                        }
                    }
                }
                else  // For everything but 526s, simply check for overlapping serial address
                {
                    // Other models conflict only on an exact serial match with a different model
                    // object; the reference check excludes the current device itself.
                    if (dalriRioDeviceModel != currentDeviceModel && dalriRioDeviceModel.SerialAddress == currentDeviceModel.SerialAddress)
                    {
                        if (string.IsNullOrEmpty(message))
                        {
                            message = "Duplicates serial number of ";
                        }
                        message += dalriRioDeviceModel.NameAndHotel + ", ";
                    }
                }
            }
            return message;
        }
    }
}
