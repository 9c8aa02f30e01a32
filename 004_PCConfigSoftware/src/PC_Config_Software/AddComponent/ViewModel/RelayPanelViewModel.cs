namespace PC_Config_Software.AddComponent.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using App;
    using FrescoUI.Utility;
    using GalaSoft.MvvmLight;
    using HardwareModels;
    using HardwareTree;
    using LibraryLoaders;
    using NLog;
    using Utility;

    /// <summary>
    /// ViewModel for the Add Relay Panel dialog
    /// </summary>
    public class RelayPanelViewModel : ViewModelBase
    {
        /// <summary>
        /// Six serial entry fields, matching Serial1 to Serial6 and the up to six cards of a
        /// 48-relay panel.
        /// </summary>
        private const byte MaxNumberOfSerialNumbers = 6;

        /// <summary>
        /// The supported features of an enclosure or a card.
        /// </summary>
        private const ulong PanelSupports = 9641129280805011506;

        /// <summary>
        /// The supported features of a relay.
        /// </summary>
        private const ulong RelaySupports = 9641129280805011513;

        private readonly SystemDataModel systemData;
        private readonly HardwareNode parent;

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private DelegateCommand processSave;
        private int numberOfCards;
        private readonly string[] serialNumbers;
        private bool serialNumberError;

        /// <summary>
        ///     Gets the library being used.
        /// </summary>
        /// <value>
        ///     The library.
        /// </value>
        private DalriRioLibrary Library { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayPanelViewModel"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="systemData">The system data.</param>
        /// <param name="library">The library.</param>
        public RelayPanelViewModel(HardwareNode parent, SystemDataModel systemData, DalriRioLibrary library)
        {
            this.parent = parent;
            this.systemData = systemData;
            // Every slot starts empty, not null, so parsing and comparisons never see null.
            this.serialNumbers = new string[MaxNumberOfSerialNumbers];
            for (byte i = 0; i < MaxNumberOfSerialNumbers; i++)
            {
                this.serialNumbers[i] = string.Empty;
            }

            this.SerialNumberError = false;

            this.Library = library;
        }

        /// <summary>
        /// Gets or sets the number of cards.
        /// </summary>
        /// <value>
        /// The number of cards.
        /// </value>
        public int NumberOfCards
        {
            get { return this.numberOfCards; }

            set
            {
                if (this.numberOfCards == value)
                {
                    return;
                }

                this.numberOfCards = value;

                // SaveCommand's CanExecute reads NumberOfCards, so bindings are told to requery
                // it.
                this.RaisePropertyChanged("SaveCommand");
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the serial 1.
        /// </summary>
        /// <value>
        /// The serial 1.
        /// </value>
        public string Serial1
        {
            get { return this.serialNumbers[0]; }
            set
            {
                if (string.Equals(this.Serial1, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.serialNumbers[0] = value;

                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the serial 2.
        /// </summary>
        /// <value>
        /// The serial 2.
        /// </value>
        public string Serial2
        {
            get { return this.serialNumbers[1]; }
            set
            {
                if (string.Equals(this.Serial2, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.serialNumbers[1] = value;

                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the serial 3.
        /// </summary>
        /// <value>
        /// The serial 3.
        /// </value>
        public string Serial3
        {
            get { return this.serialNumbers[2]; }
            set
            {
                if (string.Equals(this.Serial3, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.serialNumbers[2] = value;

                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the serial 4.
        /// </summary>
        /// <value>
        /// The serial 4.
        /// </value>
        public string Serial4
        {
            get { return this.serialNumbers[3]; }
            set
            {
                if (string.Equals(this.Serial4, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.serialNumbers[3] = value;

                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the serial 5.
        /// </summary>
        /// <value>
        /// The serial 5.
        /// </value>
        public string Serial5
        {
            get { return this.serialNumbers[4]; }
            set
            {
                if (string.Equals(this.Serial5, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.serialNumbers[4] = value;

                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the serial 6.
        /// </summary>
        /// <value>
        /// The serial 6.
        /// </value>
        public string Serial6
        {
            get { return this.serialNumbers[5]; }
            set
            {
                if (string.Equals(this.Serial6, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.serialNumbers[5] = value;

                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets the process add command.
        /// </summary>
        /// <value>
        /// The process save command.
        /// </value>
        public ICommand SaveCommand
        {
            // Created once and cached, unlike the add-device command.
            get { return this.processSave ?? (this.processSave = new DelegateCommand(this.ProcessSave, this.CanExecuteProcessSave)); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [serial number error].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [serial number error]; otherwise, <c>false</c>.
        /// </value>
        public bool SerialNumberError
        {
            get { return this.serialNumberError; }
            set
            {
                if (this.serialNumberError == value)
                {
                    return;
                }

                this.serialNumberError = value;

                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Handles the Save/OK button press
        /// </summary>
        /// <param name="obj">The object.</param>
        private void ProcessSave(object obj)
        {
            this.AddRelayPanel();
        }

        /// <summary>
        /// Determines whether this instance [can execute process save].
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can execute process save]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteProcessSave(object obj)
        {
            // First, create an ordered list of serial numbers
            // Serial numbers can't overlap by more than 9 digits
            var maxSerialNumber = 0u;

            // With no cards selected, Save stays disabled and no serial error is shown.
            if (NumberOfCards > 0)
            {
                var serials = new List<uint>();
                for (var i = 0; i < NumberOfCards; i++)
                {
                    // Empty fields are skipped; they fall back to generated serials later.
                    if (!String.IsNullOrEmpty(this.serialNumbers[i]))
                    {
                        uint serial;
                        try
                        {
                            // Parsed as hexadecimal; input that fails to parse or overflows counts
                            // as 0 and is ignored like an empty field.
                            serial = Convert.ToUInt32(this.serialNumbers[i], 16);
                        }
                        catch
                        {
                            serial = 0;
                        }

                        if (serial > 0)
                        {
                            serials.Add(serial);
                        }
                    }
                }
                // Sorting lets each serial be checked against only its predecessor.
                serials.Sort();

                for (var i = 0; i < serials.Count; i++)
                {
                    // Each card occupies its serial plus the following relay addresses, so
                    // consecutive serials must differ by more than 9; e.g. 0x100 followed by 0x109
                    // is rejected, 0x10A is accepted.
                    if ((serials[i] > maxSerialNumber + 9) || maxSerialNumber == 0)
                    {
                        maxSerialNumber = serials[i];
                    }
                    else
                    {
                        // Reporting the error also disables Save by returning false.
                        this.SerialNumberError = true;
                        return false;
                    }
                }

                this.SerialNumberError = false;
                return true;
            }

            this.SerialNumberError = false;
            return false;
        }


        /// <summary>
        /// Adds the relay panel.
        /// </summary>
        private void AddRelayPanel()
        {
            // Need to add an Enclosure with 8 * n relays
            // Enclosure serial can be provided in SerialNumber of the first panel
            HardwareNode enclosureNode = null;

            // Check to make sure we haven't maxed out the number of allowed devices
            if (127 - this.parent.Descendants().Count(x => x.NodeType == Constants.HardwareNodeType.DalriRioDevice) < this.NumberOfCards * 9)
            {
                // Each card adds nine devices (one card, eight relays), and the controller allows
                // 127; e.g. with 120 present only zero cards fit.
                MessageBox.Show("Cannot add the relay panel because the Fresco has reached the maximum number of attached dalriRio devices.",
                    "Error adding dalriRio device");
                return;
            }

            uint enclosureSerial = 0;

            // The first serial doubles as the enclosure serial; blank, invalid or zero input falls
            // back to the lowest free device number.
            if (!uint.TryParse(this.serialNumbers[0], NumberStyles.HexNumber, null, out enclosureSerial) || enclosureSerial == 0)
            {
                enclosureSerial = (uint) this.systemData.HardwareNodes.GetLowestAvailableDeviceNumber(this.parent, Constants.HardwareNodeType.DalriRioDevice).Value;
            }

            // We will use the first serial number as the enclosure's serial number
            this.AddEnclosureNode(enclosureSerial, out enclosureNode, this.NumberOfCards * 8);

            // Create the cards
            var cards = new List<HardwareNode>();
            // Column is set to 0 if number of panels is 2 or less

            byte cardColumn = 0;
            // Panels with more than two cards use the column-ordered relay layout.
            if (this.NumberOfCards > 2)
            {
                cardColumn = 1;
            }

            // Card numbers are 1-based and each reads the serial entered at the matching
            // zero-based slot.
            for (byte i = 1; i <= this.NumberOfCards; i++)
            {
                // Create the card
                var card = this.AddCard(this.serialNumbers[i - 1], enclosureSerial, i, cardColumn, enclosureNode);
                cards.Add(card);
            }

            // Relays are added after all cards so their serials can be derived from each card's
            // serial address.
            this.AddAllRelaysForPanel(cards);
        }

        /// <summary>
        /// Adds all relays for the physical panel(s) provided/created.
        /// </summary>
        /// <param name="cards">The list of cards.</param>
        private void AddAllRelaysForPanel(List<HardwareNode> cards)
        {
            // 16 relays per panel. Numbers numbered 1-8 going down the left column, 9-16 going down the right column
            // Cards are horizontal with cards being 0-5
            // 0, 1 are cards for relays 1-16
            // 2, 3 are cards for relays 17-32
            // 4, 5 are cards for relays 33-48
            var numberOfRelays = cards.Count * 8;

            if (this.NumberOfCards > 2)
            {
                // If we have more than 2 panels, the numbering format has the second set of relays in the luminaire going in column order
                // Instead of number in card order. Ridiculous, but not a huge deal here.
                for (byte i = 0; i < numberOfRelays; i++)
                {
                    // Relays are in "rows", 2 rows per card, panel cards are in "rows" horizontally
                    // 8 cars should be filled by this process
                    var row = (byte)(i / 16);
                    // Even relay indices go to column 0, odd to column 1.
                    var column = (byte)(i % 2);
                    // Innerloop sticks them i to the right column array accounting for cards 0-5
                    var innerLoop = (byte)((row * 2) + column);
                    // Outer loop will represent the serial of the 
                    var outerLoop = (uint)((i / 2) + 1) - (row * 8);
                    uint serialNumber;

                    if (column == 0)
                    {
                        // Right
                        serialNumber = (uint)(cards[innerLoop].DataObject.SerialAddress + (9 - outerLoop));
                    }
                    else
                    {
                        // Left
                        serialNumber = (uint)(cards[innerLoop].DataObject.SerialAddress + outerLoop);
                    }

                    this.AddRelay(cards[innerLoop], (byte)(i + 1), 1, serialNumber);
                }
            }
            else
            {
                for (byte i = 0; i < numberOfRelays; i++)
                {
                    var row = (byte)(i / 8);
                    // Card index is i / 8; e.g. relay index 9 uses card 1 with serial address +
                    // 10.
                    var serialNumber = cards[row].DataObject.SerialAddress + i + 1;

                    this.AddRelay(cards[row], (byte)(i + 1), 0, serialNumber);
                }
            }
        }

        #region Panel Creation

        /// <summary>
        /// Adds the enclosure node.
        /// </summary>
        /// <param name="parentSerial">The parent serial.</param>
        /// <param name="enclosureNode"></param>
        /// <param name="numberOfRelays">The number of relays.</param>
        /// <returns><c>true</c> if successful; otherwise, <c>false</c></returns>
        private bool AddEnclosureNode(uint parentSerial, out HardwareNode enclosureNode, int numberOfRelays)
        {
            // Out parameter is null whenever the method returns false, leaving cards without an
            // enclosure parent.
            enclosureNode = null;

            // Zero is treated as no serial; no enclosure is created.
            if (parentSerial == 0)
            {
                return false;
            }

            // Cards are defined in library.xml at ModelId 526 (as well as Luminaire Data Card)
            // Enclosures are defined in library.xml as Model Id 5026
            var device = this.Library.GetNodeByModelId("526");

            if (device != null)
            {
                // The enclosure takes the lowest free device number, so it must be added before
                // cards request theirs.
                var deviceModel = new DalriRioDeviceModel(device, this.parent.DataObject.NetworkId,
                    this.parent.DataObject.ControllerId,
                    this.systemData.HardwareNodes.GetLowestAvailableDeviceNumber(this.parent, Constants.HardwareNodeType.DalriRioDevice).Value, this.systemData, false)
                {
                    Name = "ARP-NLT-" + numberOfRelays,
                    DeviceName = "ARP-NLT",
                    SerialAddress = parentSerial,
                    ParentSerial = parentSerial,
                    IsVirtual = true,
                    Supports = PanelSupports
                };

                enclosureNode = new HardwareNode(deviceModel);

                enclosureNode.Expand();

                this.systemData.HardwareNodes.AddHardwareNode(this.parent, enclosureNode);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds the card.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="parentSerial">The parent serial.</param>
        /// <param name="cardNumber">The card number.</param>
        /// <param name="cardColumn">The card column.</param>
        /// <param name="parentNode">The parent node.</param>
        /// <returns>
        /// A HardwareNode of the created card.
        /// </returns>
        private HardwareNode AddCard(string serialNumber, uint parentSerial, byte cardNumber, byte cardColumn, HardwareNode parentNode)
        {
            HardwareNode returnNode = null;

            // Serial Numbers are in hex, not base 10
            uint hexValue;
            try
            {
                if (!string.IsNullOrEmpty(serialNumber))
                {
                    hexValue = Convert.ToUInt32(serialNumber, 16);
                }
                else
                {
                    hexValue = 0;
                }
            }
            catch
            {
                hexValue = 0;
            }

            try
            {
                // Cards are defined in library.xml at ModelId 526 (as well as Luminaire Data Card)
                // Enclosures are defined in library.xml as Model Id 5026
                var device = this.Library.GetNodeByModelId("526");

                if (device != null)
                {
                    int deviceId;
                    // The first card shares the enclosure's device id instead of consuming a new
                    // number.
                    if (cardNumber == 1)
                    {
                        deviceId = parentNode.DataObject.DeviceId;
                    }
                    else
                    {
                        deviceId = this.systemData.HardwareNodes.GetLowestAvailableDeviceNumber(this.parent, Constants.HardwareNodeType.DalriRioDevice).Value;
                    }

                    var deviceModel = new DalriRioDeviceModel(device, this.parent.DataObject.NetworkId,
                        this.parent.DataObject.ControllerId,
                        deviceId, this.systemData, true);

                    // Without a usable entered serial the card uses its device id as serial
                    // address; AddRelay detects this equality.
                    if (hexValue != 0)
                    {
                        deviceModel.SerialAddress = hexValue;
                    }
                    else
                    {
                        deviceModel.SerialAddress = (uint)deviceModel.DeviceId;

                    }
                    deviceModel.ParentSerial = parentSerial;
                    deviceModel.CardNumber = cardNumber;
                    deviceModel.CardColumn = cardColumn;
                    deviceModel.Supports = PanelSupports;

                    returnNode = new HardwareNode(deviceModel);

                    returnNode.Expand();

                    // With no enclosure the card is attached directly under the parent controller.
                    if (parentNode == null)
                    {
                        this.systemData.HardwareNodes.AddHardwareNode(this.parent, returnNode);
                    }
                    else
                    {
                        if (cardNumber == 1)
                        {
                            returnNode.DataObject.DeviceId = parentNode.DataObject.DeviceId;
                        }

                        // Cards are nested under the enclosure node.
                        parentNode.Nodes.Add(returnNode);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and null is returned, which makes later relay creation for
                // this card throw.
                Log.Warn(ex, "Unable to add a card");
            }


            return returnNode;
        }

        /// <summary>
        /// Adds the relay node.
        /// </summary>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="relayNumber">The relay number.</param>
        /// <param name="column">The column.</param>
        /// <param name="serialNumber">The serial number.</param>
        private void AddRelay(HardwareNode parentNode, byte relayNumber, byte column, uint serialNumber)
        {
            try
            {
                // Relays are defined in library.xml at ModelId 527 
                // Enclosures are defined in library.xml as Model Id 5026
                var device = this.Library.GetNodeByModelId("527");

                if (device != null)
                {
                    var deviceModel = new DalriRioDeviceModel(device, parentNode.DataObject.NetworkId,
                        parentNode.DataObject.ControllerId,
                        this.systemData.HardwareNodes.GetLowestAvailableDeviceNumber(this.parent, Constants.HardwareNodeType.DalriRioDevice).Value, this.systemData, true);

                    // Sometimes the serial is the same as the parent (if we didn't know the serial). If so, start at 1 so we're not colliding
                    if (parentNode.DataObject.DeviceId == (long)parentNode.DataObject.SerialAddress)
                    {
                        deviceModel.SerialAddress = (uint)deviceModel.DeviceId;
                    }
                    else
                    {
                        deviceModel.SerialAddress = serialNumber;
                    }

                    deviceModel.ParentSerial = ((DalriRioDeviceModel)parentNode.DataObject).ParentSerial;
                    deviceModel.CardNumber = ((DalriRioDeviceModel)parentNode.DataObject).CardNumber;
                    deviceModel.CardColumn = column;
                    deviceModel.RelayPosition = relayNumber;
                    deviceModel.Supports = RelaySupports;

                    var deviceNode = new HardwareNode(deviceModel);

                    deviceNode.Expand();
                    deviceNode.Text = deviceNode.DataObject.DefaultNamePreamble = "Relay " + deviceModel.RelayPosition;

                    // Relays are added as siblings of the card under the card's parent, not as its
                    // children.
                    parentNode.Parent.Nodes.Add(deviceNode);
                }
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "Unable to add a relay panel");
            }
        }
        #endregion
    }
}
