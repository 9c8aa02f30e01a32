namespace PC_Config_Software.ButtonStation.ViewModel
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Xml;

    using PC_Config_Software.App;
    using PC_Config_Software.HardwareModels;
    using PC_Config_Software.LibraryLoaders;
    using PC_Config_Software.Utility;

    /// <summary>
    /// Contains the model for a Button Station.
    /// </summary>
    public class ButtonStationViewModel : ControllerModel
    {
        /// <summary>
        /// XML node name for the Button Station XML Node.
        /// </summary>
        public const string XmlNodeName = "BUTTON_STATION_MODEL";

        /// <summary>
        /// XML node name for the Lever Controller XML Node.
        /// </summary>
        public const string XmlNodeName1 = "LEVER_CONTROLLER_MODEL";

        /// <summary>
        /// The current file version for the Button Station.
        /// </summary>
        private const double CurrentFileVersion = 1.0;

        /// <summary>
        /// The fresco core area.
        /// </summary>
        private byte area;

        /// <summary>
        /// The fresco core room id
        /// </summary>
        private uint roomId;

        /// <summary>
        /// The fresco core status LED brightness.
        /// </summary>
        private byte statusLEDBrightness = 100;

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonStationViewModel"/> class.
        /// </summary>
        public ButtonStationViewModel()
        {
            // The parameterless constructor sets the hardware type here; the library-node
            // constructor leaves that to the base class.
            this.HardwareType = Constants.HardwareNodeType.Button_Station;
            this.DeviceId = 0;
        }

        public ButtonStationViewModel(ControllerLibraryNode controllerLibraryNode, SystemDataModel systemData) : base(controllerLibraryNode, systemData)
        {
            this.DeviceId = 0;
            // The input count to show is taken from the library node this station is built from.
            this.NumberOfInputsToDisplay = controllerLibraryNode.NumberOfInputsToDisplay;
        }

        /// <summary>
        /// Gets or sets the area.
        /// </summary>
        /// <value>The area.</value>
        public byte Area
        {
            get
            {
                return this.area;
            }

            set
            {
                // Assigning the same value returns early, so no change notification is raised for
                // a no-op set.
                if (this.area == value)
                {
                    return;
                }

                var old = this.Area;
                this.area = value;
                var new1 = this.Area;

                this.NotifyPropertyChanged("Area", old, new1);
            }
        }

        /// <summary>
        /// Gets or sets the room identifier.
        /// </summary>
        /// <value>The room identifier.</value>
        public uint RoomID
        {
            get
            {
                return this.roomId;
            }

            set
            {
                if (this.roomId == value)
                {
                    return;
                }

                var old = this.RoomID;
                this.roomId = value;
                var new1 = this.RoomID;

                this.NotifyPropertyChanged("RoomID", old, new1);
            }
        }

        public byte StatusLedBrightness
        {
            get => this.statusLEDBrightness;
            set
            {
                // Unlike Area and RoomID, this notification passes only the property name without
                // old and new values.
                if (this.statusLEDBrightness == value)
                {
                    return;
                }

                this.statusLEDBrightness = value;
                this.NotifyPropertyChanged("StatusLedBrightness");
            }
        }

        /// <summary>
        /// Gets the current file version for the button station.
        /// </summary>
        /// <value>The current file version for the button station.</value>
        protected override double FileVersion => CurrentFileVersion;

        /// <summary>
        /// Determines whether [is equal to the specified value].
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if [is equal to the specified value]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsEqual(object value)
        {
            if (value == null)
            {
                return false;
            }

            // An exact type match is required, so a subclass instance never equals a plain
            // ButtonStationViewModel even with identical fields.
            if (value.GetType() != this.GetType())
            {
                return false;
            }

            var buttonStationModel = (ButtonStationViewModel)value;

            // The base comparison runs first so common controller data is checked before the
            // station-specific fields; any single mismatch makes the stations unequal.
            if (!base.IsEqual(buttonStationModel) || this.RoomID != buttonStationModel.RoomID
                || this.Area != buttonStationModel.Area || this.StatusLedBrightness != buttonStationModel.statusLEDBrightness)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves to XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="systemData">The system data.</param>
        public override void SaveToXml(XmlWriter writer, SystemDataModel systemData)
        {
            // Writes the start element but no end element; the closing tag is left to
            // base.SaveToXml, so the attributes here must be written before the base call adds any
            // child content.
            writer.WriteStartElement(XmlNodeName);
            writer.WriteAttributeString("StatusLEDBrightness", Convert.ToString(this.statusLEDBrightness));

            writer.WriteAttributeString("Area", this.Area.ToString());
            writer.WriteAttributeString("Room", this.RoomID.ToString());
            base.SaveToXml(writer, systemData);
        }

        /// <summary>
        /// Loads from XML.
        /// </summary>
        /// <param name="xmlNode">The XML node.</param>
        /// <param name="systemData">The system data.</param>
        /// <returns></returns>
        public override bool LoadFromXml(XmlNode xmlNode, SystemDataModel systemData)
        {
            try
            {
                // Each attribute is optional: a missing one leaves the current value, so older
                // files keep the default brightness of 100 and the existing area and room.
                if (xmlNode.Attributes["StatusLEDBrightness"] != null)
                {
                    // Convert.ToByte throws on text outside 0 to 255, such as "300" or "abc"; the
                    // catch below then reports a file error and the load fails.
                    this.StatusLedBrightness = Convert.ToByte(xmlNode.Attributes["StatusLEDBrightness"].Value);
                }

                if (xmlNode.Attributes["Room"] != null)
                {
                    // Room is read as an unsigned 32-bit value, so a negative number in the file
                    // throws and fails the load.
                    this.RoomID = Convert.ToUInt32(xmlNode.Attributes["Room"].Value);
                }

                if (xmlNode.Attributes["Area"] != null)
                {
                    this.Area = Convert.ToByte(xmlNode.Attributes["Area"].Value);
                }

                // Only a successful base load makes this method succeed; the station values set
                // above stay assigned even when it returns false.
                if (base.LoadFromXml(xmlNode, systemData))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any parse or base-load exception is reported through the error handler instead
                // of propagating, and the caller only sees false.
                ErrorHandler.ErrorMessage("Error loading "
                                          + " component.", ErrorTypes.FileError, MethodBase.GetCurrentMethod().Name, ex, TraceEventType.Error);
                return false; // fail
            }

            return false; // fail
        }
    }
}
