/*
 * Edits the settings of one controller hardware node in a WPF user control. Initialize binds a
 * node and copies its FrescoModel values into the name, type, network, room, serial, Ethernet and
 * screen-setting controls. After that, each control's change handler writes the edited value
 * straight back into that same model object and sets Dirty, which forwards true to
 * MainDocument.Dirty. While BeginUpdating is in effect, in the constructor and in Initialize,
 * Dirty ignores writes, so filling the controls does not mark the document as changed; the
 * initializing and suppressEventHandling flags guard the timeout fields and the serial address box
 * in the same way. Network and controller id edits check the hardware tree for uniqueness and move
 * to the nearest free id in the direction of the change, and MainDocument property events refresh
 * the serial address and the room list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Forms.Integration;
using System.Windows.Input;

using System.Text.RegularExpressions;
using System.Net;
using System.Linq;
using System.ComponentModel;


using PC_Config_Software.App;
using PC_Config_Software.Area;
using PC_Config_Software.HardwareTree;
using PC_Config_Software.Utility;
using PC_Config_Software.Room;
using static PC_Config_Software.Utility.FrescoFileUtilities;
using PC_Config_Software.Frescos.Settings;
using PC_Config_Software.Frescos.View;
using PC_Config_Software.Frescos.ViewModel;
using PC_Config_Software.User.View;
using Core;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.ViewModel;
using PC_Config_Software.User;
using PC_Config_Software.NetworkTools;

namespace PC_Config_Software.Frescos
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : System.Windows.Controls.UserControl
    {
        #region Constants
        private const int NumberOfButtons = 40;
        #endregion

        #region Private members
        /// <summary>
        /// Document that owns the system data and hardware tree; it is set by the constructor, the
        /// MainDocument setter and ScreenInitialize.
        /// </summary>
        private MainDocumentClass mainDocument;
        /// <summary>
        /// Node being edited; null until Initialize succeeds, and LocalFrescoModel and every
        /// handler read their model through it.
        /// </summary>
        HardwareNode currentNode;
        /// <summary>
        /// Room id to formatted name for the current area, rebuilt by each FillRoomComboBox call
        /// and bound to comboBoxRoom through its Key and Value paths.
        /// </summary>
        Dictionary<uint, string> roomCollection;
        /// <summary>
        /// This control's own changed flag; it is written only through the Dirty property so that
        /// suppression is respected.
        /// </summary>
        private bool dirty;
        /// <summary>
        /// While true, the Dirty setter discards writes and the room and type combo handlers skip
        /// their model updates, so that filling controls from the model is not taken as a user
        /// edit.
        /// </summary>
        private bool suppressDirtyIndicator;
        /// <summary>
        /// Re-entry guard for the serial address box: set while its TextChanged handler rewrites
        /// the text, and checked by the document event handler before it refreshes that box or the
        /// room list.
        /// </summary>
        private bool suppressEventHandling;
        /// <summary>
        /// Same FrescoModel as LocalFrescoModel, stored by ScreenInitialize; all settings-tab
        /// handlers write through this field instead of the node.
        /// </summary>
        private FrescoModel master;
        /// <summary>
        /// True only while ScreenInitialize copies values into the settings tab; the timeout
        /// handlers skip their recompute, and HandleSettingShowLightsButton does not record an
        /// automatic check.
        /// </summary>
        private bool initializing;
        /// <summary>
        /// Records that the show-lights box was checked and disabled by
        /// HandleSettingShowLightsButton and not by the user, so it can be unchecked again once
        /// Shades and RoomLink are both off.
        /// </summary>
        private bool automaticSetShowLightsButton = false;
        /// <summary>
        /// One view model per control, shared by the location tab and the virtual inputs view so
        /// both work on the same editor state.
        /// </summary>
        private readonly FrescoEditorViewModel frescoEditor;
        #endregion

        #region Constructor

        /// <summary>
        /// Builds the control for one document and subscribes to its property events; Initialize
        /// must still be called with a node before any handler that reads LocalFrescoModel runs.
        /// </summary>
        public SettingsControl(MainDocumentClass document)
        {
            // Started before InitializeComponent so that change events raised while the XAML
            // controls are created cannot mark the document dirty.
            BeginUpdating();

            mainDocument = document;
            mainDocument.PropertyChanged += new PropertyChangedEventHandler(MainDocument_PropertyChanged);
            frescoEditor = new FrescoEditorViewModel(document);
            
            InitializeComponent();
            
            // The IP type list holds the description text of each FirmwareIPType value, in enum
            // order; CombbIPType_SelectionChanged turns the selected text back into the enum.
            combbIPType.Items.Clear();
            foreach (FirmwareIPType ipType in Enum.GetValues(typeof(FirmwareIPType)))
            {
                combbIPType.Items.Add(EnumUtils.GetDescription(ipType));
            }

            // Only library entries of the ZENROTROController node type are offered, matching the
            // only node type Initialize accepts.
            comboBoxFrescoType.ItemsSource = ControllerLibrary.LibraryNodeCollection.Where(node => node.NodeType == Constants.HardwareNodeType.ZENROTROController);

            // The area selector starts hidden; its item list is still filled by Initialize.
            comboBoxArea.Visibility = Visibility.Hidden;

            EndUpdating();
        }
        #endregion

        #region Public members

        // Get or sets the mainDocument
        public virtual MainDocumentClass MainDocument
        {
            get
            {
                return mainDocument;
            }
            set
            {
                mainDocument = value;
            }
        }

        #endregion

        #region Interface properties

        /// <summary>
        /// Gets the local fresco model
        /// </summary>
        protected FrescoModel LocalFrescoModel
        {
            // Returns null when no node is bound, or when the node's DataObject is not a
            // FrescoModel, because of the as cast.
            get
            {
                if (currentNode == null)
                {
                    return null;
                }

                return currentNode.DataObject as FrescoModel;
            }
        }

        /// <summary>
        /// Gets or sets whether to suppress the dirty indicator
        ///
        /// If the dirty indicator is suppressed, it will not reflect any internal 
        /// changes to this dialog.  While external changes that are processed will 
        /// be reflected by events from the MainDocument, internal changes that
        /// are suppressed do not generate an event and are therefore not reflected
        /// by the UI.
        ///
        /// </summary>
        protected bool SuppressDirtyIndicator
        {
            get { return suppressDirtyIndicator; }
            set
            {
                suppressDirtyIndicator = value;
            }
        }


        /// <summary>
        /// Gets or sets whether this dialog is dirty
        /// </summary>
        protected bool Dirty
        {
            get { return dirty; }
            set
            {
                // Always update the dirty indicator except when we are in the middle
                // of a sequence to populate the UI from the data model where the
                // opposite should be true.
                if (!suppressDirtyIndicator)
                {
                    dirty = value;
                    // Only true is pushed to the document; setting false clears this control's
                    // flag but leaves MainDocument.Dirty as it was.
                    if (value)
                    {
                        MainDocument.Dirty = true;
                    }
                }
            }
        }

        protected HardwareNode CurrentNode
        {
            get { return currentNode; }
            set { currentNode = value; }
        }

        #endregion

        #region Initialization of the editor



        /// <summary>
        /// Binds the editor to a controller node and fills every tab from its model. It returns
        /// false, after logging through ErrorHandler, for a null node or a node of any other type,
        /// and true once all controls are populated.
        /// </summary>
        public bool Initialize(HardwareNode node)
        {
            // A non-null node of the wrong type is rejected before BeginUpdating runs.
            if (node != null && node.NodeType != Constants.HardwareNodeType.ZENROTROController)
            {
                ErrorHandler.ErrorMessage("Passed in node is not a Fresco LCD Master", ErrorTypes.InvalidData, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                return false;
            }

            BeginUpdating();

            // The null case is checked after BeginUpdating, so on this path suppression remains
            // set when the method returns false.
            if (node == null)
            {
                PC_Config_Software.Utility.ErrorHandler.ErrorMessage("Passed in node is null", PC_Config_Software.Utility.ErrorTypes.InvalidData, System.Reflection.MethodInfo.GetCurrentMethod().Name);
                return false;
            }

            currentNode = node;
            Dirty = false;

            textBoxName.Text = LocalFrescoModel.Name;
            comboBoxFrescoType.SelectedValue = LocalFrescoModel.ControllerLibraryKey;

            ControllerLibrary.GetNode(LocalFrescoModel.ControllerLibraryKey);
            
            // A negative network id cannot be shown in the up-down, so it is displayed as 0 while
            // the model keeps the negative value.
            if (LocalFrescoModel.NetworkId < 0)
                numUpDnNetID.Value = 0;
            else
                numUpDnNetID.Value = LocalFrescoModel.NetworkId;       

            numUpDnControllerID.Value = LocalFrescoModel.ControllerId;
            // Controller id 1 marks the master: its id is locked (disabled and greyed) and the
            // master label is shown; SetEthernetViewable uses the same test to show the BACnet
            // fields.
            if (LocalFrescoModel.ControllerId == 1)
            {
                numUpDnControllerID.IsEnabled = false;
                numUpDnControllerID.Foreground = System.Windows.Media.Brushes.DimGray;
                MasterControllerIDLabel.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                numUpDnControllerID.IsEnabled = true;
                // Any other id re-enables the up-down and restores a white foreground parsed from
                // the ARGB string.
                numUpDnControllerID.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFromString("#FFFFFFFF"));
                MasterControllerIDLabel.Visibility = System.Windows.Visibility.Collapsed;
            }

            textBoxNote.Text = LocalFrescoModel.Notes;

            // Rooms are filled for the model's stored area before the area list is built, so the
            // room selection reflects the saved area and room numbers.
            FillRoomComboBox(LocalFrescoModel.AreaNumber);

            comboBoxArea.Items.Clear();
            for (int i = 0; i < MainDocument.SystemData.Areas.Count; i++)
            {
                comboBoxArea.Items.Add(MainDocument.SystemData.Areas[i].Id);
            }

            SetSerialAddressTextBox();

            // For a model that is not Ethernet capable, this also clears its IP, subnet, broadcast
            // and IP type; the Dirty write is suppressed here.
            SetEthernetViewable(LocalFrescoModel.EthernetCapable);

            // Handle location tab
            locationSettings.Initialize(MainDocument, node, frescoEditor);

            // Passes the same FrescoModel as LocalFrescoModel, so the settings tab and the other
            // tabs edit one object.
            ScreenInitialize(MainDocument, (FrescoModel)node.DataObject);

            checkBoxBluetooth.IsChecked = LocalFrescoModel.Bluetooth;
            // The flash-to-find prompt and button are hidden on every Initialize.
            FlashToFindText.Visibility = System.Windows.Visibility.Hidden;
            BtnFlashToFind.Visibility = System.Windows.Visibility.Hidden;

            // Suppression ends only after every control has been set, so the change events raised
            // by the assignments above do not mark the document dirty.
            EndUpdating();

            return true;
        }

        #endregion

        #region Handling Suppression of UI

        /// <summary>
        /// Not counted: a single EndUpdating clears suppression even after nested BeginUpdating
        /// calls. FillRoomComboBox and ButtonAddRoom_Click instead save and restore the previous
        /// value.
        /// </summary>
        protected void BeginUpdating()
        {
            suppressDirtyIndicator = true;
        }

        protected void EndUpdating()
        {
            suppressDirtyIndicator = false;
        }

        #endregion

        static bool IsValidIP(string addr)
        {
            Regex regex = new Regex(@"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$");

            bool valid = false;
            if (addr == String.Empty)
            {
                valid = false;
            }
            else
            {
                valid = regex.IsMatch(addr);
            }
            return valid;
        }

        #region validity Check for only numeric input

        /// <summary>
        /// Used for PreviewTextInput. A lone "-" or "." is refused, and any text holding a
        /// character other than digits, "." or "-" is refused, so "12a" is rejected and "12" is
        /// accepted.
        /// </summary>
        static bool IsTextAllowed(string text)
        {
            if (text == "-" || text == ".")
            {
                return false;
            }

            // Allow an empty string...  we'll catch it later on
            Regex regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text

            return !regex.IsMatch(text);
        }

        #endregion

        #region Supporting Methods

        #region Serial Address

        /// <summary>
        /// Shows the serial address as upper-case hex, for example 6699 as "1A2B". UInt32.MaxValue
        /// is the unassigned marker and is shown as the word "Unassigned"; nothing happens when no
        /// node is bound.
        /// </summary>
        private void SetSerialAddressTextBox()
        {
            if (LocalFrescoModel != null)
            {
                if (LocalFrescoModel.SerialAddress != UInt32.MaxValue)
                {
                    textBoxSerialAddress.Text = string.Format("{0:x}", LocalFrescoModel.SerialAddress).ToUpper(); ;
                }
                else
                {
                    textBoxSerialAddress.Text = "Unassigned";
                }
            }
        }

        #endregion

        #region Command Handlers

        /// <summary>
        /// Deletes the bound node from the hardware tree, then clears the editors, hides this
        /// control and clears the document's selection, so the control holds a deleted node until
        /// Initialize is called again.
        /// </summary>
        private void ButtonDelete_Click(object sender, RoutedEventArgs e)
        {
            this.MainDocument.SystemData.HardwareNodes.DeleteHardwareNode(this.currentNode);
            
            MainDocument.ClearEditors();
            Visibility = Visibility.Collapsed;

            MainDocument.SelectedHardwareNode = null;
            
            
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Event handler when the maindocument properties changes
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">event args from the property event</param>
        private void MainDocument_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only while a node is bound. The serial address and room list refreshes are
            // skipped while suppressEventHandling is set by the serial address handler.
            if (LocalFrescoModel != null)
            {
                if (e.PropertyName.Equals("EVENT_SERIAL_ADDRESS_CHANGED"))
                {
                    if (!suppressEventHandling)
                    {
                        SetSerialAddressTextBox();
                    }
                }

                // An area or room-name change rebuilds the room list for the model's stored area
                // and reselects its room.
                if ((e.PropertyName.Equals("EVENT_AREAS_UPDATED")) ||
                    (e.PropertyName.Equals("EVENT_ROOM_NAME_CHANGED")))
                {
                    if (!suppressEventHandling)
                    {
                        FillRoomComboBox(LocalFrescoModel.AreaNumber);
                    }
                }
            }
        }

        #endregion

        #region Methods

        private void SetEthernetViewable(bool value)
        {
            if (!value)
            {
                LocalFrescoModel.IP = new IPAddress(0);
                LocalFrescoModel.IPSubnet = new IPAddress(0);
                LocalFrescoModel.IPBroadcast = new IPAddress(0);
                LocalFrescoModel.IPType = FirmwareIPType.Disabled;
            }
            // Selects by description text, the same form the list was filled with in the
            // constructor.
            combbIPType.SelectedItem = EnumUtils.GetDescription(LocalFrescoModel.IPType);
            GetIpOctet(LocalFrescoModel.IP.ToString());
            GetMaskOctet(LocalFrescoModel.IPSubnet.ToString());

            txtFrescoPort.Text = LocalFrescoModel.FrescoPort.ToString();

            // The BACnet id and port fields and their labels are shown only for controller id 1;
            // for any other id they are hidden but keep their old text.
            if (LocalFrescoModel.ControllerId == 1)
            {
                txtBacNetID.Text = LocalFrescoModel.FormattedBACnetID.ToString();
                txtBacNetPort.Text = LocalFrescoModel.FormattedBACnetPort.ToString();

                txtBacNetID.Visibility = Visibility.Visible;
                txtBacNetPort.Visibility = Visibility.Visible;

                labelBACnetID.Visibility = Visibility.Visible;
                labelBACnetPort.Visibility = Visibility.Visible;
            }
            else
            {
                txtBacNetID.Visibility = Visibility.Hidden;
                txtBacNetPort.Visibility = Visibility.Hidden;

                labelBACnetID.Visibility = Visibility.Hidden;
                labelBACnetPort.Visibility = Visibility.Hidden;
            }

            // The tab is collapsed, not only hidden, so it also disappears from the tab strip.
            if (value)
            {
                tabitemNetwork.Visibility = Visibility.Visible;
            }
            else
            {
                tabitemNetwork.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Accepts ids from 1 to 4194303 (2^22 - 1). Zero, larger numbers, and text that Convert
        /// cannot read as an unsigned integer all restore the model's current value into the box.
        /// </summary>
        private void TxtBacNetID_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                uint result = Convert.ToUInt32(txtBacNetID.Text);
                if (result > 0 && result <= 4194303)
                {
                    LocalFrescoModel.FormattedBACnetID = result;
                    Dirty = true;
                }
                else
                {
                    // Restoring the text raises this handler again; it then finds the model's own
                    // value and stores it again.
                    txtBacNetID.Text = LocalFrescoModel.FormattedBACnetID.ToString();
                }
            }
            catch (Exception)
            {
                txtBacNetID.Text = LocalFrescoModel.FormattedBACnetID.ToString();
            }
        }

        /// <summary>
        /// Convert.ToUInt16 throws for anything above 65535 or non-numeric, and the catch restores
        /// the stored port, so only ports 1 to 65535 reach the model. For example, "70000" reverts
        /// to the previous value.
        /// </summary>
        private void TxtFrescoPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ushort result = Convert.ToUInt16(txtFrescoPort.Text);
                if (result > 0 && result <= 65535)
                {
                    LocalFrescoModel.FrescoPort = result;
                    Dirty = true;
                }
                else
                {
                    txtFrescoPort.Text = LocalFrescoModel.FrescoPort.ToString();
                }
            }
            catch (Exception)
            {
                txtFrescoPort.Text = LocalFrescoModel.FrescoPort.ToString();
            }
        }

        /// <summary>
        /// Resets the port to Constants.DefaultFrescoPort; the text assignment also runs
        /// TxtFrescoPort_TextChanged, which stores the same value.
        /// </summary>
        private void BtnDefaultFrescoPort_Click(object sender, RoutedEventArgs e)
        {
            LocalFrescoModel.FrescoPort = Constants.DefaultFrescoPort;
            txtFrescoPort.Text = LocalFrescoModel.FrescoPort.ToString();
            Dirty = true;
        }

        /// <summary>
        /// Same checks as the controller port: only 1 to 65535 is stored, and anything else reverts
        /// to the model's formatted BACnet port.
        /// </summary>
        private void TxtBacNetPort_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ushort result = Convert.ToUInt16(txtBacNetPort.Text);
                if (result > 0 && result <= 65535)
                {
                    LocalFrescoModel.FormattedBACnetPort = result;
                    Dirty = true;
                }
                else
                {
                    txtBacNetPort.Text = LocalFrescoModel.FormattedBACnetPort.ToString();
                }
            }
            catch (Exception)
            {
                txtBacNetPort.Text = LocalFrescoModel.FormattedBACnetPort.ToString();
            }
        }
        /// <summary>
        /// Fills the four IP octet boxes only when the text has exactly three dots and splits into
        /// four non-empty parts; anything else leaves the boxes unchanged.
        /// </summary>
        private void GetIpOctet(string text)
        {
            if (Regex.Matches(text, @"\.").Count == 3)
            {
                string[] stringOct = new string[] { "." };
                // RemoveEmptyEntries drops empty parts, so "1..2.3" with three dots yields three
                // parts and is skipped by the length check.
                var stringArray = text.Split(stringOct, StringSplitOptions.RemoveEmptyEntries);

                if (stringArray.Length == 4)
                    if (stringArray[0] != string.Empty && stringArray[1] != string.Empty && stringArray[2] != string.Empty && stringArray[3] != string.Empty)
                    {
                        // Each assignment raises TxtbxIP_TextChanged, which normalizes that box
                        // and stores the address once all four boxes form a valid one.
                        txtbxIP1.Text = stringArray[0];
                        txtbxIP2.Text = stringArray[1];
                        txtbxIP3.Text = stringArray[2];
                        txtbxIP4.Text = stringArray[3];
                    }
            }
        }
        /// <summary>
        /// Same splitting as GetIpOctet, but targets the four subnet mask boxes.
        /// </summary>
        private void GetMaskOctet(string text)
        {
            if (Regex.Matches(text, @"\.").Count == 3)
            {
                string[] stringOct = new string[] { "." };
                var stringArray = text.Split(stringOct, StringSplitOptions.RemoveEmptyEntries);

                if (stringArray.Length == 4)
                    if (stringArray[0] != string.Empty && stringArray[1] != string.Empty && stringArray[2] != string.Empty && stringArray[3] != string.Empty)
                    {
                        txtbxMask1.Text = stringArray[0];
                        txtbxMask2.Text = stringArray[1];
                        txtbxMask3.Text = stringArray[2];
                        txtbxMask4.Text = stringArray[3];
                    }
            }
        }

        /// <summary>
        /// Name and notes are copied to the model on every keystroke, with no validation.
        /// </summary>
        private void TextBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            LocalFrescoModel.Name = textBoxName.Text;
            Dirty = true;
        }

        private void TextBoxNote_TextChanged(object sender, TextChangedEventArgs e)
        {
            LocalFrescoModel.Notes = textBoxNote.Text;
            Dirty = true;
        }

        private void CombbIPType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LocalFrescoModel != null)
            {
                // Enum.Parse reads the selected text as a FirmwareIPType member name, so the
                // descriptions put in the list must match those names for the parse to succeed.
                LocalFrescoModel.IPType = (FirmwareIPType)Enum.Parse(typeof(FirmwareIPType), (string)combbIPType.SelectedItem);
                Dirty = true;
            }
        }


        /// <summary>
        /// Filters typed characters for the hex serial address box.
        /// </summary>
        private void TextBoxSerialAddress_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int hex;

            // Each typed character must parse as a hex number; for example, "G" or "-" is
            // swallowed and "a" is let through.
            e.Handled = (!int.TryParse(e.Text, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out hex));
            // The first accepted character replaces the "Unassigned" placeholder with an empty
            // box, so it is not appended to the word.
            if (!e.Handled && (textBoxSerialAddress.Text.Equals("Unassigned")))
            {
                textBoxSerialAddress.Text = string.Empty;
            }
        }

        /// <summary>
        /// Converts the box text into the model's serial address. Empty text stores the
        /// UInt32.MaxValue unassigned marker, and text that does not convert is replaced by the
        /// previous value.
        /// </summary>
        private void TextBoxSerialAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!suppressEventHandling)
            {
                // Every text assignment below raises this handler again; the flag makes those
                // nested calls do nothing.
                suppressEventHandling = true;

                // Applies only to a Backspace press while the model is still unassigned and some
                // text remains.
                if (Keyboard.IsKeyDown(Key.Back) && (LocalFrescoModel.SerialAddress == UInt32.MaxValue) && (textBoxSerialAddress.Text != string.Empty))
                {
                    // This will clear the edit box when the user deletes the last 'F' or '1' that
                    // was generated by the restore 'UNASSIGNED' code.  The user may have to hit 
                    // the backspace key twice if the current setting is all F's.
                    textBoxSerialAddress.Text = string.Empty;
                    suppressEventHandling = false;
                    return;
                }

                // The placeholder word and the empty box are not parsed as hex.
                if ((textBoxSerialAddress.Text != string.Empty) && (!textBoxSerialAddress.Text.Equals("Unassigned")))
                {
                    try
                    {
                        // Hex parse: "1A2B" gives 6699. More than eight hex digits overflows
                        // UInt32 and lands in the catch.
                        LocalFrescoModel.SerialAddress = Convert.ToUInt32(textBoxSerialAddress.Text, 16);
                    }
                    catch (System.Exception exception)
                    {
                        if (LocalFrescoModel.SerialAddress != uint.MaxValue)
                        {
                            // Default to real address since that's what the user is typinig over
                            textBoxSerialAddress.Text = string.Format("{0:x}", LocalFrescoModel.SerialAddress).ToUpper();
                        }
                        else
                        {
                            // Default to empy string unless the address is actually assigned
                            textBoxSerialAddress.Text = string.Empty;
                        }
                    }
                }
                else
                {
                    // An empty box or the placeholder word means unassigned.
                    LocalFrescoModel.SerialAddress = UInt32.MaxValue;
                }

                // Runs on every pass that is not guarded or returned early, including after a
                // failed parse.
                Dirty = true;
                suppressEventHandling = false;
            }
        }

        /// <summary>
        /// Writes the selected room id into the model only for a user selection; programmatic
        /// selections made under suppression are ignored.
        /// </summary>
        private void ComboBoxRoom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((sender as ComboBox).SelectedItem != null)
                && (!suppressDirtyIndicator))
            {
                // SelectedValue is the Key of the bound dictionary entry, which is the room id.
                LocalFrescoModel.RoomNumber = (uint)(sender as ComboBox).SelectedValue;
                Dirty = true;
            }
        }

        /// <summary>
        /// Rebuilds the room list for the chosen area, clears the room selection and stores the
        /// area number in the model.
        /// </summary>
        private void ComboBoxArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FillRoomComboBox(Convert.ToByte(comboBoxArea.SelectedItem));
            comboBoxRoom.SelectedIndex = -1;
            // The unboxing cast requires the selected item to be a boxed byte; Convert.ToByte in
            // the line above accepts any numeric type.
            LocalFrescoModel.AreaNumber = (byte)comboBoxArea.SelectedItem;
            Dirty = true;
        }
        /// <summary>
        /// Rebuilds the room list for one area and reselects the model's stored room under
        /// suppression, so the reselection does not count as an edit.
        /// </summary>
        private void FillRoomComboBox(byte areaId)
        {
            roomCollection = new Dictionary<uint, string>();

            // The area is looked up by indexing Areas with the area id; a null result leaves the
            // list empty.
            AreaModel area = MainDocument.SystemData.Areas[areaId];
            if (area != null)
            {

                for (int i = 0; i < area.RoomCount; i++)
                {
                    RoomModel room = area.GetRoomByIndex(i);
                    // Rooms with id 0 are left out of the list.
                    if (room.Id != 0)
                    {
                        roomCollection.Add(room.Id, room.FormattedName);
                    }
                }
            }

            // Binds the dictionary so that items show the room name and SelectedValue works with
            // the room id.
            comboBoxRoom.DisplayMemberPath = "Value";
            comboBoxRoom.SelectedValuePath = "Key";
            comboBoxRoom.ItemsSource = roomCollection;

            if (LocalFrescoModel != null)
            {
                // The previous flag value is restored, not cleared, so this also works when called
                // inside BeginUpdating and EndUpdating.
                bool priorDirtyIndicator = suppressDirtyIndicator;
                suppressDirtyIndicator = true;
                comboBoxRoom.SelectedValue = LocalFrescoModel.RoomNumber;
                suppressDirtyIndicator = priorDirtyIndicator;
            }

        }

        /// <summary>
        /// Opens the modal user account editor for this model, then returns focus to the notes box.
        /// </summary>
        private void BtnUserAcountEdit_Click(object sender, RoutedEventArgs e)
        {
            using (UserEditor dlg = new UserEditor(MainDocument))
            {
                // Initialize the form
                dlg.Initialize(LocalFrescoModel);
                dlg.ShowDialog();
            }

            textBoxNote.Focus();
            // The document is marked dirty whenever the dialog closes, whatever was done in it.
            Dirty = true;
        }

        /// <summary>
        /// Passes the application's main form and the bound model to the network flash routine.
        /// </summary>
        private void BtnFlashToFind_Click(object sender, RoutedEventArgs e)
        {
            NetworkFunctions.Flash(mainDocument.MainAppForm, LocalFrescoModel);
        }

        /// <summary>
        /// Normalizes one IP octet box and then, if all four boxes form a valid address, stores it
        /// in the model.
        /// </summary>
        private void TxtbxIP_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txt = sender as TextBox;

            if (txt != null)
            {
                // Removing spaces changes Text and raises this handler again, so the nested call
                // normalizes the cleaned text.
                if (txt.Text.Contains(" "))
                {
                    txt.Text = txt.Text.Replace(" ", string.Empty);
                }

                if (txt.Text != string.Empty)
                {
                    // Leading zeros are stripped from multi-digit text. For example, "0300"
                    // becomes "300", and the nested call clamps it to "255"; "00" trims to empty,
                    // and the next nested call sets "0".
                    if (txt.Text.Length > 1)
                        if (txt.Text.StartsWith("0"))
                            txt.Text = txt.Text.TrimStart('0');

                    // Values above 255 are clamped to "255".
                    if (Convert.ToInt64(txt.Text) > 255)
                        txt.Text = "255";
                }
                else
                {
                    // An empty box becomes "0".
                    txt.Text = "0";
                }
                // Text assignments move the caret to the start, so it is moved to the end to let
                // typing continue.
                txt.CaretIndex = txt.Text.Length;
            }

            var ipAddr = GroupIpOctets();

            // Addresses that fail IsValidIP, such as any with first octet 0, are not written; the
            // model keeps its previous IP.
            if (IsValidIP(ipAddr))
            {
                LocalFrescoModel.IP = IPAddress.Parse(ipAddr);
                Dirty = true;
            }
        }
        private string GroupIpOctets()
        {
            return txtbxIP1.Text + "." + txtbxIP2.Text + "." + txtbxIP3.Text + "." + txtbxIP4.Text;
        }

        /// <summary>
        /// Same normalization as the IP boxes, applied to the mask octets and stored as the model's
        /// subnet.
        /// </summary>
        private void TxtbxMask_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txt = sender as TextBox;

            if (txt != null)
            {
                if (txt.Text.Contains(" "))
                {
                    txt.Text = txt.Text.Replace(" ", string.Empty);
                }

                if (txt.Text != string.Empty)
                {
                    if (txt.Text.Length > 1)
                        if (txt.Text.StartsWith("0"))
                            txt.Text = txt.Text.TrimStart('0');

                    if (Convert.ToInt64(txt.Text) > 255)
                        txt.Text = "255";
                }
                else
                {
                    txt.Text = "0";
                }
                txt.CaretIndex = txt.Text.Length;
            }

            var ipAddr = GroupMaskOctets();

            // The mask is checked with the IP rule, so a mask whose first octet is 0 is never
            // stored.
            if (IsValidIP(ipAddr))
            {
                LocalFrescoModel.IPSubnet = IPAddress.Parse(ipAddr);
                Dirty = true;
            }
        }

        private string GroupMaskOctets()
        {
            return txtbxMask1.Text + "." + txtbxMask2.Text + "." + txtbxMask3.Text + "." + txtbxMask4.Text;
        }

        /// <summary>
        /// Handles text edits in the network id up-down. It ignores unchanged values, refuses
        /// changes for nodes that are not at the root of the tree, and otherwise applies the
        /// requested id or the nearest free one.
        /// </summary>
        private void NumUpDnNetID_TxtNum_TextChanged(object sender, RoutedEventArgs e)
        {
            if (LocalFrescoModel != null)
            {
                // Writing back the model's own id raises this handler again; this check ends that
                // nested call.
                if (numUpDnNetID.Value == LocalFrescoModel.NetworkId)
                    return;

                // A node with a parent has its displayed id reset to the model's value, before and
                // after the warning.
                if (CurrentNode.Parent != null)
                {
                    numUpDnNetID.Value = LocalFrescoModel.NetworkId;
                    System.Windows.MessageBox.Show("The network id cannot be changed for this Fresco because it is not at the root level.  " +
                        "Drag and drop this device to the root level in the hardware tree and then change the network id.", "Important Note", MessageBoxButton.OK, MessageBoxImage.Warning);
                    numUpDnNetID.Value = LocalFrescoModel.NetworkId;
                    return;
                }

                // A short is used so the search below can step past 255 and below 1 without
                // wrapping before the bounds are checked.
                short trialNetworkId = (short)numUpDnNetID.Value;
                if (!MainDocument.SystemData.HardwareNodes.CheckNetworkIdUniqueness((byte)trialNetworkId, CurrentNode))
                {
                    // When the requested id is taken, the search moves in the direction of the
                    // change. For example, with current id 3, a request for 5 and ids 5 and 6
                    // taken, the result is 7.
                    if (trialNetworkId > LocalFrescoModel.NetworkId)
                    {
                        do
                        {
                            trialNetworkId++;
                        } while (!MainDocument.SystemData.HardwareNodes.CheckNetworkIdUniqueness((byte)trialNetworkId, CurrentNode) && trialNetworkId < byte.MaxValue + 1);

                        // No free id was found up to 255, so the display reverts to the model's
                        // id.
                        if (trialNetworkId < byte.MaxValue + 1)
                        {
                            numUpDnNetID.Value = (byte)trialNetworkId;
                            MainDocument.SystemData.HardwareNodes.UpdateAllNetworkIds((byte)trialNetworkId, CurrentNode);
                            Dirty = true;
                        }
                        else
                        {
                            numUpDnNetID.Value = LocalFrescoModel.NetworkId;
                        }
                    }
                    else
                    {
                        // Going down, the search stops at 0, and 0 itself is never accepted; the
                        // display reverts instead.
                        do
                        {
                            trialNetworkId--;
                        } while (!MainDocument.SystemData.HardwareNodes.CheckNetworkIdUniqueness((byte)trialNetworkId, CurrentNode) && trialNetworkId > 0);

                        if (trialNetworkId > 0)
                        {
                            numUpDnNetID.Value = (byte)trialNetworkId;
                            MainDocument.SystemData.HardwareNodes.UpdateAllNetworkIds((byte)trialNetworkId, CurrentNode);
                            Dirty = true;
                        }
                        else
                        {
                            numUpDnNetID.Value = LocalFrescoModel.NetworkId;
                        }
                    }
                 }
                else
                {
                    // A free id is applied through the hardware tree's UpdateAllNetworkIds,
                    // together with the bound node.
                    MainDocument.SystemData.HardwareNodes.UpdateAllNetworkIds((byte)trialNetworkId, CurrentNode);
                    Dirty = true;
                }
            }
        }

        /// <summary>
        /// Opens the add-room dialog. On OK, it rebuilds the room list for the model's area and
        /// selects the new room.
        /// </summary>
        private void ButtonAddRoom_Click(object sender, RoutedEventArgs e)
        {
            using (AddRoomForm dlg = new AddRoomForm(MainDocument))
            {
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The list is refilled first so that the new room exists in it before it is
                    // selected.
                    FillRoomComboBox(LocalFrescoModel.AreaNumber);
                    LocalFrescoModel.RoomNumber = dlg.RoomId;
                    // The selection is made under suppression, so ComboBoxRoom_SelectionChanged
                    // does not write the room a second time.
                    bool priorDirtyIndicator = suppressDirtyIndicator;
                    suppressDirtyIndicator = true;
                    comboBoxRoom.SelectedValue = LocalFrescoModel.RoomNumber;
                    suppressDirtyIndicator = priorDirtyIndicator;
                }
            }
        }

        /// <summary>
        /// Changes the library type of the controller after a Yes/No confirmation, and carries over
        /// Ethernet and DMX capability from the chosen library entry.
        /// </summary>
        private void ComboBoxFrescoType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skipped while suppression is on, for example when Initialize sets the selection, and
            // when the selection already matches the model's key.
            if ((!SuppressDirtyIndicator) && (!comboBoxFrescoType.SelectedValue.Equals(LocalFrescoModel.ControllerLibraryKey)))
            {
                MessageBoxResult message = MessageBox.Show("Changing the Fresco type may remove some configuration information.  Do you wish to proceed?", "Warning", MessageBoxButton.YesNo);
                if (message == MessageBoxResult.Yes)
                {
                    LocalFrescoModel.ControllerLibraryKey = (string)comboBoxFrescoType.SelectedValue;
                    // A change in Ethernet capability reloads the network tab; losing it also
                    // resets the model's IP settings in SetEthernetViewable.
                    if (LocalFrescoModel.EthernetCapable != ((ControllerLibraryNode)comboBoxFrescoType.SelectedItem).EthernetCapable)
                    {
                        LocalFrescoModel.EthernetCapable = ((ControllerLibraryNode)comboBoxFrescoType.SelectedItem).EthernetCapable;
                        SetEthernetViewable(LocalFrescoModel.EthernetCapable);
                    }
                    // Capability is compared against the node, and a DMX bus is added to or
                    // removed from the hardware tree under this node to match the new type.
                    if (CurrentNode.DMXCapable != ((ControllerLibraryNode)comboBoxFrescoType.SelectedItem).DMXCapable)
                    {
                        if (((ControllerLibraryNode)comboBoxFrescoType.SelectedItem).DMXCapable)
                        {
                            MainDocument.SystemData.HardwareNodes.AddDMXBus(CurrentNode);
                        }
                        else
                        {
                            MainDocument.SystemData.HardwareNodes.RemoveDMXBus(CurrentNode);
                        }
                    }
                    Dirty = true;
                    MainDocument.EnableMenu();
                }
                else
                {
                    // On No, the model's key is selected again; that raises this handler once
                    // more, and the key now matches, so no second prompt appears.
                    comboBoxFrescoType.SelectedValue = LocalFrescoModel.ControllerLibraryKey;
                    return;
                }
            }
        }

        /// <summary>
        /// Checked and Unchecked both copy the box state, so one pair of handlers keeps the model's
        /// Bluetooth flag in step.
        /// </summary>
        private void CheckBoxBluetooth_Checked(object sender, RoutedEventArgs e)
        {
            LocalFrescoModel.Bluetooth = (bool)this.checkBoxBluetooth.IsChecked;
            Dirty = true;
        }

        private void CheckBoxBluetooth_Unchecked(object sender, RoutedEventArgs e)
        {
            LocalFrescoModel.Bluetooth = (bool)this.checkBoxBluetooth.IsChecked;
            Dirty = true;
        }

        #endregion

        #endregion

        #region tabItem SettingsTab
        /// <summary>
        /// Loads the settings tab from the model while initializing is true. Each timeout stored in
        /// seconds is split into hours, minutes and seconds.
        /// </summary>
        private void ScreenInitialize(MainDocumentClass document, FrescoModel master)
        {
            // Raised before any control is set, so the timeout handlers do not rebuild totals from
            // partly filled boxes.
            initializing = true;
            // Initialize the protected values
            mainDocument = document;
            this.master = master;

            // For the timer duration controls, we need to convert from seconds 
            // into hours, minutes and seconds for display

            // Setting up activity timeout
            numericUpDownTimeoutHours.NumValue = (int)this.master.ActivityTimeout / 3600;
            // Minutes are what remains after whole hours. For example, 3725 seconds gives 1 hour,
            // then (3725 - 3600) / 60 = 2 minutes.
            numericUpDownTimeoutMinutes.NumValue = ((int)this.master.ActivityTimeout - (numericUpDownTimeoutHours.NumValue * 60 * 60)) / 60;
            // Seconds are the final remainder; in that example, 3725 - 3600 - 120 = 5.
            numericUpDownTimeoutSeconds.NumValue = (int)this.master.ActivityTimeout -((numericUpDownTimeoutHours.NumValue * 60 * 60) + (numericUpDownTimeoutMinutes.NumValue * 60));

            // Setting up dim timeout
            numericUpDownDimHours.NumValue = (int)this.master.ScreenTimeoutToDim / 3600;
            numericUpDownDimMinutes.NumValue = ((int)this.master.ScreenTimeoutToDim - (numericUpDownDimHours.NumValue * 60 * 60)) / 60;
            numericUpDownDimSeconds.NumValue = (int)this.master.ScreenTimeoutToDim - ((numericUpDownDimHours.NumValue * 60 * 60) + (numericUpDownDimMinutes.NumValue * 60));

            // Setting up off timeout
            numericUpDownOffHours.NumValue = (int)this.master.ScreenTimeoutToOff / 3600;
            numericUpDownOffMinutes.NumValue = ((int)this.master.ScreenTimeoutToOff - (numericUpDownOffHours.NumValue * 60 * 60)) / 60;
            numericUpDownOffSeconds.NumValue = (int)this.master.ScreenTimeoutToOff - ((numericUpDownOffHours.NumValue * 60 * 60) + (numericUpDownOffMinutes.NumValue * 60));

            numericUpDownBacklightIntensity.NumValue = this.master.BrightnessLevel;

            // compute back to percent value
            float percentValue = ((this.master.ProximityThreshold - 15) / 85f) * 100;
            // Converts the stored threshold (15 to 100) into the displayed percent: a threshold of
            // 15 shows 100, and a threshold of 100 shows 0.
            numericUpDownProximity.NumValue = 100 - ((int)Math.Round(percentValue));

            // Setting these check boxes raises their Checked handlers. Those handlers write the
            // same values back, and their Dirty writes are suppressed during Initialize.
            this.checkBxLightsButton.IsChecked = this.master.DisplayLightButton;
            this.checkBxShowAV.IsChecked = this.master.AV;
            this.checkBxShowShades.IsChecked = this.master.Shades;
            this.checkBxShowClimate.IsChecked = this.master.Climate;
            this.checkBxShowRoomLink.IsChecked = this.master.RoomLink;
            this.checkBxLightsOn.IsChecked = this.master.StartWithLightsOn;
            this.checkBxLogo.IsChecked = this.master.LogoEnabled;

            initializing = false;
        }

        /// <summary>
        /// Every hours, minutes and seconds handler rebuilds the full total from all three boxes.
        /// For example, 1 h 2 min 5 s becomes 3600 + 120 + 5 = 3725 seconds.
        /// </summary>
        private void NumericUpDownTimeoutHours_TxtNum_TextChanged(object sender, RoutedEventArgs e)
        {
            if(!initializing)
            {
                this.master.ActivityTimeout = (uint)((numericUpDownTimeoutHours.NumValue * 60 * 60) +
                                                    (numericUpDownTimeoutMinutes.NumValue * 60) +
                                                    (numericUpDownTimeoutSeconds.NumValue));
                this.Dirty = true;
            }
        }

        private void NumericUpDownTimeoutMinutes_TxtNum_TextChanged(object sender, RoutedEventArgs e)
        {
            if(!initializing)
            {
                this.master.ActivityTimeout = (uint)((numericUpDownTimeoutHours.NumValue * 60 * 60) +
                                                    (numericUpDownTimeoutMinutes.NumValue * 60) +
                                                    (numericUpDownTimeoutSeconds.NumValue));
                this.Dirty = true;
            }
        }

        private void NumericUpDownTimeoutSeconds_TxtNum_TextChanged(object sender, RoutedEventArgs e)
        {
            if(!initializing)
            {
                this.master.ActivityTimeout = (uint)((numericUpDownTimeoutHours.NumValue * 60 * 60) +
                                                    (numericUpDownTimeoutMinutes.NumValue * 60) +
                                                    (numericUpDownTimeoutSeconds.NumValue));
                this.Dirty = true;
            }
        }

        /// <summary>
        /// Same total, stored as the screen dim timeout.
        /// </summary>
        private void NumericUpDownDimHours_TxtNum_TextChanged(object sender, RoutedEventArgs e)
        {
            if(!initializing)
            {
                this.master.ScreenTimeoutToDim = (uint)((numericUpDownDimHours.NumValue * 60 * 60) +
                                                    (numericUpDownDimMinutes.NumValue * 60) +
                                                    (numericUpDownDimSeconds.NumValue));
                this.Dirty = true;
            }
        }

        private void NumericUpDownDimMinutes_TxtNum_TextChanged(object sender, RoutedEventArgs e)
        {
            if(!initializing)
            {
                this.master.ScreenTimeoutToDim = (uint)((numericUpDownDimHours.NumValue * 60 * 60) +
                                         (numericUpDownDimMinutes.NumValue * 60) +
                                         (numericUpDownDimSeconds.NumValue));
                this.Dirty = true;
            }
        }

        private void NumericUpDownDimSeconds_TxtNum_TextChanged(object sender, RoutedEventArgs e)
        {
            if(!initializing)
            {
                this.master.ScreenTimeoutToDim = (uint)((numericUpDownDimHours.NumValue * 60 * 60) +
                                         (numericUpDownDimMinutes.NumValue * 60) +
                                         (numericUpDownDimSeconds.NumValue));
                this.Dirty = true;
            }
        }

        /// <summary>
        /// Same total, stored as the screen off timeout.
        /// </summary>
        private void NumericUpDownOffHours_TxtNum_TextChanged(object sender, RoutedEventArgs e)
        {
            if(!initializing)
            {
                this.master.ScreenTimeoutToOff = (uint)((numericUpDownOffHours.NumValue * 60 * 60) +
                                         (numericUpDownOffMinutes.NumValue * 60) +
                                         (numericUpDownOffSeconds.NumValue));
                this.Dirty = true;
            }
        }

        private void NumericUpDownOffMinutes_TxtNum_TextChanged(object sender, RoutedEventArgs e)
        {
            if(!initializing)
            {
                this.master.ScreenTimeoutToOff = (uint)((numericUpDownOffHours.NumValue * 60 * 60) +
                                         (numericUpDownOffMinutes.NumValue * 60) +
                                         (numericUpDownOffSeconds.NumValue));
                this.Dirty = true;
            }
        }

        private void NumericUpDownOffSeconds_TxtNum_TextChanged(object sender, RoutedEventArgs e)
        {
            if(!initializing)
            {
                this.master.ScreenTimeoutToOff = (uint)((numericUpDownOffHours.NumValue * 60 * 60) +
                                         (numericUpDownOffMinutes.NumValue * 60) +
                                         (numericUpDownOffSeconds.NumValue));
                this.Dirty = true;
            }
        }

        /// <summary>
        /// Not guarded by initializing; the value is copied unchanged, and its Dirty write is
        /// suppressed during Initialize.
        /// </summary>
        private void NumericUpDownBacklightIntensity_TxtNum_TextChanged(object sender, RoutedEventArgs e)
        {
            this.master.BrightnessLevel = numericUpDownBacklightIntensity.NumValue;
            this.Dirty = true;
        }

        /// <summary>
        /// Maps the displayed percent back to a threshold. For example, 100 % gives 0 + 15.5,
        /// truncated to 15 ("MAX"); 0 % gives 85 + 15.5 = 100.5, truncated to 100 ("MIN"); 50 %
        /// gives 42.5 + 15.5 = 58 ("MED").
        /// </summary>
        private void NumericUpDownProximity_TxtNum_TextChanged(object sender, RoutedEventArgs e)
        {
            // compute force value from percent.
            this.master.ProximityThreshold = (int)((((float)(100 - numericUpDownProximity.NumValue) * 85f) / 100f) + 15.5f);
            // The label suffix is chosen from the stored threshold, so it always matches what was
            // just written.
            ProximityLabel.Text = "%";
            // The order matters: 100 is tested before the "LOW" band above 71, and 15 before the
            // "HIGH" fallback, which covers 16 to 42.
            if (master.ProximityThreshold == 100)
            {
                ProximityLabel.Text = "%   MIN";
            }
            else if (master.ProximityThreshold > 71)
            {
                ProximityLabel.Text = "%   LOW";
            }
            else if (master.ProximityThreshold > 42)
            {
                ProximityLabel.Text = "%   MED";
            }
            else if (master.ProximityThreshold == 15)
            {
                ProximityLabel.Text = "%   MAX";
            }
            else
            {
                ProximityLabel.Text = "%   HIGH";
            }
            this.Dirty = true;
        }

        /// <summary>
        /// A user change to the box writes the lights-button flag directly;
        /// HandleSettingShowLightsButton disables the box while Shades or RoomLink require it.
        /// </summary>
        private void CheckBxShowLights_Checked(object sender, RoutedEventArgs e)
        {
            this.master.DisplayLightButton = (bool)this.checkBxLightsButton.IsChecked;
            this.Dirty = true;
        }

        private void CheckBxShowLights_Unchecked(object sender, RoutedEventArgs e)
        {
            this.master.DisplayLightButton = (bool)this.checkBxLightsButton.IsChecked;
            this.Dirty = true;
        }

        private void CheckBxShowAV_Checked(object sender, RoutedEventArgs e)
        {
            this.master.AV = (bool)this.checkBxShowAV.IsChecked;
            this.Dirty = true;
        }

        private void CheckBxShowAV_Unchecked(object sender, RoutedEventArgs e)
        {
            this.master.AV = (bool)this.checkBxShowAV.IsChecked;
            this.Dirty = true;
        }

        /// <summary>
        /// Turning Shades on also sets the lights-button flag in the model before the helper
        /// updates the check box.
        /// </summary>
        private void CheckBxShowShades_Checked(object sender, RoutedEventArgs e)
        {
            this.master.Shades = (bool)this.checkBxShowShades.IsChecked;
            this.master.DisplayLightButton = true;
            HandleSettingShowLightsButton();
            this.Dirty = true;
        }

        /// <summary>
        /// Turning Shades off lets the helper release an automatically checked lights button if
        /// RoomLink is also off.
        /// </summary>
        private void CheckBxShowShades_Unchecked(object sender, RoutedEventArgs e)
        {
            this.master.Shades = (bool)this.checkBxShowShades.IsChecked;
            HandleSettingShowLightsButton();
            this.Dirty = true;
        }

        private void CheckBxLightsOn_Checked(object sender, RoutedEventArgs e)
        {
            this.master.StartWithLightsOn = (bool)this.checkBxLightsOn.IsChecked;
            this.Dirty = true;
        }

        private void CheckBxLightsOn_Unchecked(object sender, RoutedEventArgs e)
        {
            this.master.StartWithLightsOn = (bool)this.checkBxLightsOn.IsChecked;
            this.Dirty = true;
        }

        private void CheckBxShowClimate_Checked(object sender, RoutedEventArgs e)
        {
            this.master.Climate = (bool)this.checkBxShowClimate.IsChecked;
            this.Dirty = true;
        }

        private void CheckBxShowClimate_Unchecked(object sender, RoutedEventArgs e)
        {
            this.master.Climate = (bool)this.checkBxShowClimate.IsChecked;
            this.Dirty = true;
        }

        /// <summary>
        /// RoomLink has the same effect on the lights button as Shades, through the shared helper.
        /// </summary>
        private void CheckBxShowRoomLink_Checked(object sender, RoutedEventArgs e)
        {
            this.master.RoomLink = (bool)this.checkBxShowRoomLink.IsChecked;
            HandleSettingShowLightsButton();
            this.Dirty = true;
        }

        private void CheckBxShowRoomLink_Unchecked(object sender, RoutedEventArgs e)
        {
            this.master.RoomLink = (bool)this.checkBxShowRoomLink.IsChecked;
            HandleSettingShowLightsButton();
            this.Dirty = true;
        }

        private void CheckBxLogo_Checked(object sender, RoutedEventArgs e)
        {
            this.master.LogoEnabled = (bool)this.checkBxLogo.IsChecked;
            this.Dirty = true;
        }

        private void CheckBxLogo_Unchecked(object sender, RoutedEventArgs e)
        {
            this.master.LogoEnabled = (bool)this.checkBxLogo.IsChecked;
            this.Dirty = true;
        }

        /// <summary>
        /// Shared preview filter: input refused by IsTextAllowed is marked handled, so it never
        /// reaches the box.
        /// </summary>
        private void PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }


        /// <summary>
        /// Value-change form of the network id logic. When the requested id is free, it also moves
        /// the BACnet network over and refreshes the BACnet id box.
        /// </summary>
        private void NumUpDnNetID_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // NumUpDnNetID is receiving a ValueChanged on init.  We check for this case here and ignore it
            if (LocalFrescoModel != null)
            {
                // Also ends the nested call raised when the value is reset to the model's id
                // below.
                if (numUpDnNetID.Value == LocalFrescoModel.NetworkId)
                    return;

                // Nodes that are not at the root of the tree keep their id, as in
                // NumUpDnNetID_TxtNum_TextChanged.
                if (CurrentNode.Parent != null)
                {
                    numUpDnNetID.Value = LocalFrescoModel.NetworkId;
                    System.Windows.MessageBox.Show("The network id cannot be changed for this Fresco because it is not at the root level.  " +
                        "Drag and drop this device to the root level in the hardware tree and then change the network id.", "Important Note", MessageBoxButton.OK, MessageBoxImage.Warning);
                    numUpDnNetID.Value = LocalFrescoModel.NetworkId;
                    return;
                }

                // The same search as the text-changed handler: step up or down from the requested
                // id to the first free one, or revert once the search reaches 256 or 0.
                short trialNetworkId = (short)numUpDnNetID.Value;
                if (!MainDocument.SystemData.HardwareNodes.CheckNetworkIdUniqueness((byte)trialNetworkId, CurrentNode))
                {
                    if (trialNetworkId > LocalFrescoModel.NetworkId)
                    {
                        do
                        {
                            trialNetworkId++;
                        } while (!MainDocument.SystemData.HardwareNodes.CheckNetworkIdUniqueness((byte)trialNetworkId, CurrentNode) && trialNetworkId < byte.MaxValue + 1);

                        if (trialNetworkId < byte.MaxValue + 1)
                        {
                            numUpDnNetID.Value = (byte)trialNetworkId;
                            MainDocument.SystemData.HardwareNodes.UpdateAllNetworkIds((byte)trialNetworkId, CurrentNode);
                            Dirty = true;
                        }
                        else
                        {
                            numUpDnNetID.Value = LocalFrescoModel.NetworkId;
                        }
                    }
                    else
                    {
                        do
                        {
                            trialNetworkId--;
                        } while (!MainDocument.SystemData.HardwareNodes.CheckNetworkIdUniqueness((byte)trialNetworkId, CurrentNode) && trialNetworkId > 0);

                        if (trialNetworkId > 0)
                        {
                            numUpDnNetID.Value = (byte)trialNetworkId;
                            MainDocument.SystemData.HardwareNodes.UpdateAllNetworkIds((byte)trialNetworkId, CurrentNode);
                            Dirty = true;
                        }
                        else
                        {
                            numUpDnNetID.Value = LocalFrescoModel.NetworkId;
                        }
                    }
                }
                else
                {
                    // Update the BACnet network
                    MainDocument.SystemData.BACNet.ChangeNetworkId(CurrentNode.DataObject.NetworkId, (byte)trialNetworkId);

                    // ChangeNetworkId on the line above is given the id still on the node as the
                    // old id, and the trial id as the new one.
                    MainDocument.SystemData.HardwareNodes.UpdateAllNetworkIds((byte)trialNetworkId, CurrentNode);

                    // set the displayed BACnet ID to the new native value if it had been native before
                    if (LocalFrescoModel.NativeBACnetID == 0)
                    {
                        // The box is refreshed only when the native BACnet id is 0, because only
                        // then does the formatted id shown there follow the network id.
                        txtBacNetID.Text = LocalFrescoModel.FormattedBACnetID.ToString();
                    }

                    Dirty = true;           
                }

            }
        }

        /// <summary>
        /// Applies a controller id change with the same search as network ids. It has no root-level
        /// restriction and no early return, so the up-down is always written back, even when the id
        /// is unchanged.
        /// </summary>
        private void NumUpDnControllerID_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (CurrentNode != null)
            {
                // For example, with current id 4, a request for 3 and id 3 taken, the search tries
                // 2, 1 and so on; if it reaches 0, the display reverts to 4.
                short trialControllerId = (short)numUpDnControllerID.Value;
                if (!MainDocument.SystemData.HardwareNodes.CheckControllerIdUniqueness((byte)trialControllerId, CurrentNode))
                {
                    if (trialControllerId > LocalFrescoModel.ControllerId)
                    {
                        do
                        {
                            trialControllerId++;
                        } while (!MainDocument.SystemData.HardwareNodes.CheckControllerIdUniqueness((byte)trialControllerId, CurrentNode) && trialControllerId < byte.MaxValue + 1);

                        if (trialControllerId < byte.MaxValue + 1)
                        {
                            numUpDnControllerID.Value = (byte)trialControllerId;
                            MainDocument.SystemData.HardwareNodes.UpdateAllControllerIds((byte)trialControllerId, CurrentNode);
                            Dirty = true;
                        }
                        else
                        {
                            numUpDnControllerID.Value = LocalFrescoModel.ControllerId;
                        }
                    }
                    else
                    {
                        do
                        {
                            trialControllerId--;
                        } while (!MainDocument.SystemData.HardwareNodes.CheckControllerIdUniqueness((byte)trialControllerId, CurrentNode) && trialControllerId > 0);

                        if (trialControllerId > 0)
                        {
                            numUpDnControllerID.Value = (byte)trialControllerId;
                            MainDocument.SystemData.HardwareNodes.UpdateAllControllerIds((byte)trialControllerId, CurrentNode);
                            Dirty = true;
                        }
                        else
                        {
                            numUpDnControllerID.Value = LocalFrescoModel.ControllerId;
                        }
                    }
                }
                else
                {
                    // A free id is written back to the up-down and then applied across the
                    // hardware tree.
                    numUpDnControllerID.Value = (byte)trialControllerId;
                    MainDocument.SystemData.HardwareNodes.UpdateAllControllerIds((byte)trialControllerId, CurrentNode);
                    Dirty = true;
                }
            }
        }

        #region New styling

        #region Initialization
        /// <summary>
        /// The virtual inputs view, over the same FrescoEditorViewModel as the location tab, is
        /// created on every Loaded event, so a reload adds another view.
        /// </summary>
        private void SettingsControlLoaded(object sender, RoutedEventArgs e)
        {
            VirtualInputsGrid.Children.Add(new VirtualInputsView { DataContext = frescoEditor });
        }


        #endregion

        #endregion

        #region Station Configuration
        /// <summary>
        /// Keeps the lights button on whenever Shades or RoomLink is on. If the user had the box
        /// unchecked, it is checked and disabled and remembered as automatic; once both are off
        /// again, an automatic check is undone and the box re-enabled.
        /// </summary>
        private void HandleSettingShowLightsButton()
        {
            // Only an automatic check is undone. While either Shades or RoomLink is still on,
            // nothing changes.
            if (automaticSetShowLightsButton)
            {
                if (!this.master.Shades && !this.master.RoomLink)
                {
                    this.checkBxLightsButton.IsEnabled = true;
                    this.checkBxLightsButton.IsChecked = false;
                    this.master.DisplayLightButton = false;
                    automaticSetShowLightsButton = false;
                }
            }
            else
            {
                // Checking the box here raises CheckBxShowLights_Checked, which writes the same
                // true value into the model and sets Dirty.
                if (this.checkBxLightsButton.IsChecked == false)
                {
                    if (this.master.Shades || this.master.RoomLink)
                    {
                        this.checkBxLightsButton.IsEnabled = false;
                        this.checkBxLightsButton.IsChecked = true;
                        this.master.DisplayLightButton = true;
                        // Checks made during ScreenInitialize are not recorded as automatic, so a
                        // loaded configuration keeps its checked lights button even after Shades
                        // and RoomLink are turned off.
                        if (!initializing)
                        {
                            automaticSetShowLightsButton = true;
                        }
                    }
                    else
                    {
                        this.checkBxLightsButton.IsEnabled = true;
                    }
                }
                else
                {
                    // A box the user checked is only disabled or enabled; it is never unchecked
                    // here.
                    if (this.master.Shades || this.master.RoomLink)
                    {
                        this.checkBxLightsButton.IsEnabled = false;
                    }
                    else
                    {
                        this.checkBxLightsButton.IsEnabled = true;
                    }
                }
            }
        }
        #endregion
    }
}
#endregion
