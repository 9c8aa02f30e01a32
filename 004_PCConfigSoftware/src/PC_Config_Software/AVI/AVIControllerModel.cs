using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Xml;
using System.Linq;
using PC_Config_Software.App;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.Inputs.ViewModel;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Outputs.ViewModel;
using PC_Config_Software.Utility;
using static PC_Config_Software.Utility.Constants;


namespace PC_Config_Software.AVI
{
    /// <summary>
    /// Controller that links the lighting system to a third-party shade or audio-visual system. The
    /// driver chosen decides whether it exposes 36 keypad inputs with matching outputs, or only 36
    /// shade outputs.
    /// </summary>
    public class AVIControllerModel : ControllerModel
    {
        #region Constants

        public const string XmlNodeName = "AVI_CONTROLLER_MODEL";
        private const double CurrentFileVersion = 0.001;

        /// <summary>
        /// Backed by a byte, with explicit values. The Description text is what the user sees.
        /// Saving writes the member name and loading parses it without regard to case, so renaming
        /// a member breaks files that were already saved.
        /// </summary>
        public enum AviDriver : byte
        {
            [Description("Lutron QSE")]
            LutronQSE = 0x00,

            [Description("AVI")]
            AVI = 0x01,

            [Description("MechoSystems MNI")]
            MechoSystemsMni = 0x02,

            [Description("Somfy Connect UAI")]
            SomfyConnectUAI = 0x03
        }

        /// <summary>
        /// Rates the user can pick from. Both constructors default to index 4, which is 115200.
        /// Reordering this list changes that default.
        /// </summary>
        public static IReadOnlyList<uint> BaudRates { get; } = new uint[] { 9600, 19200, 38400, 57600, 115200, 230400, 250000 };

        #endregion Constants

        #region Instance Variables

        private AviDriver driver = AviDriver.LutronQSE;
        private byte area;
        private uint roomId;
        private uint baud;

        #endregion Instance Variables

        #region Constructor

        /// <summary>
        /// Default constructor used by the Fresco System Controller model.  Upon
        /// instantiation, it will set itself as an AVI Controller.
        /// </summary>
        public AVIControllerModel()
        {
            HardwareType = HardwareNodeType.AVIController;
            Bus = BusTypes.Fresco;
            DeviceId = 0;
            // This goes through the Driver setter, so it raises change notifications while the
            // object is being built. It does not create any default IO; callers must run
            // CreateDefaultIO with the system data.
            Driver = AviDriver.AVI;
            Baud = BaudRates[4];
            Area = 0;
        }

        /// <summary>
        /// Constructor is used by FactoryHardwareSettings to clone a hardware node
        /// </summary>
        public AVIControllerModel(ControllerLibraryNode controllerLibraryNode, SystemDataModel systemData) 
            : base(controllerLibraryNode, systemData)
        {
            Bus = BusTypes.Fresco;
            DeviceId = 0;
            Driver = AviDriver.AVI;
            Baud = BaudRates[4];
            Area = 0;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Used as the area for all the LED lighting modules when a new scene is made.
        /// Theoretically the user could override the Area for capable Hardware Lists, but this should never be used
        /// </summary>

        public byte Area
        {
            get
            {
                return area;
            }
            set
            {
                if (area == value)
                {
                    return;
                }
                byte old = area;
                area = value;
                NotifyPropertyChanged(nameof(Area), old, area);
            }
        }

        /// <summary>
        /// Used as the room ID for all LED lighting modules when a new scene is made.
        /// Theoretically the user could override the RoomID for capable Hardware Lists, but this should never be used
        /// </summary>
        public uint RoomID
        {
            get
            {
                return roomId;
            }
            set
            {
                if (roomId == value)
                {
                    return;
                }
                uint old = roomId;
                roomId = value;
                NotifyPropertyChanged(nameof(RoomID), old, roomId);
            }
        }

        /// <summary>
        /// Used as the baud rate for all processors and LED modules. 
        /// </summary>
        public uint Baud
        {
            get
            {
                return baud;
            }
            set
            {
                if (baud == value)
                {
                    return;
                }
                uint old = baud;
                baud = value;
                NotifyPropertyChanged(nameof(Baud), old, baud);
            }
        }

        public AviDriver Driver
        {
            get
            {
                return driver;
            }
            set
            {
                // The old input count is captured before the field changes, because
                // NumberOfInputsToDisplay depends on the current driver. The count notification is
                // raised before the Driver notification, so listeners reacting to Driver already
                // see the new count.
                AviDriver oldDriver = Driver;
                int oldNumberOfInputsToDisplay = NumberOfInputsToDisplay;

                if (driver != value)
                {
                    driver = value;
                    int newNumberOfInputsToDisplay = NumberOfInputsToDisplay;
                    NotifyPropertyChanged(nameof(NumberOfInputsToDisplay), oldNumberOfInputsToDisplay, newNumberOfInputsToDisplay);

                    AviDriver newDriver = Driver;
                    NotifyPropertyChanged(nameof(Driver), oldDriver, newDriver);
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Only the AVI driver exposes inputs. For AVI this is 36, which matches the loop count in
        /// CreateDefaultIO; keep the two in step.
        /// </summary>
        public override int NumberOfInputsToDisplay
        {
            get
            {
                if (Driver == AviDriver.AVI)
                {
                    // The entire Keypad based inputs are always available
                    return 36;
                }
                else
                {
                    // Other drivers only use a single input for communication.
                    return 0;
                }
            }
        }

        protected override double FileVersion
        {
            get
            {
                return CurrentFileVersion;
            }
        }

        /// <summary>
        /// This method will configure this particular Hardware device to have its
        /// default inputs and outputs.  This allows inputs and outputs to be defaulted
        /// properly when a user changes the driver type.
        /// </summary>
        /// <param name="systemData">This needs to be passed in as SystemData is sometimes null.
        ///  This assigned there because SelectedHardware can throw a null reference exception when
        ///  an event is triggered.  Therefore we need to directly access SystemData to delete
        ///  the previous inputs and outputs.</param>
        public void CreateDefaultIO(SystemDataModel systemData)
        {
            switch (driver)
            {
                case AviDriver.AVI:
                    systemData.Inputs.DeleteInputs(this);
                    systemData.Outputs.DeleteOutputs(this);

                    // For each node generate a switch input that is a keypad link.
                    for (uint InputIteration = 0; InputIteration < 36; InputIteration++)
                    {
                        InputViewModel CurrentInput = new InputViewModel(this)
                        {
                            SwitchType = FrescoFileUtilities.FirmwareInputType.Input,
                            InputIndex = InputIteration + 1
                        };
                        systemData.Inputs.Add(CurrentInput, true);

                        GenericLibraryOutput CurrentLightingOutput = new GenericLibraryOutput();
                        // AVI outputs support thresholds. Shade outputs below support addresses
                        // instead.
                        CurrentLightingOutput.OutputCapability.ThresholdSupported = true;
                        OutputViewModel CurrentOutput = new OutputViewModel(this, InputIteration + 1, CurrentLightingOutput)
                        {
                            OutputType = OutputTypeEnum.AviOutput
                        };
                        systemData.Outputs.Add(CurrentOutput, true);
                    }
                    break;

                case AviDriver.LutronQSE:
                case AviDriver.MechoSystemsMni:
                case AviDriver.SomfyConnectUAI:
                    systemData.Inputs.DeleteInputs(this);
                    systemData.Outputs.DeleteOutputs(this);

                    // For each node generate outputs that can send addresses.
                    for (uint outputIteration = 0; outputIteration < 36; ++outputIteration)
                    {
                        GenericLibraryOutput currentShadeOutput = new GenericLibraryOutput();
                        currentShadeOutput.OutputCapability.AddressSupported = true;
                        OutputViewModel currentOutput = new OutputViewModel(this, outputIteration + 1, currentShadeOutput)
                        {
                            OutputType = OutputTypeEnum.ShadeOutput
                        };
                        systemData.Outputs.Add(currentOutput, true);
                    }
                    break;

                default:
                    break;
            }
            NotifyPropertyChanged("EVENT_HARDWARE_CONTROLLER_CHANGED");
        }

        /// <summary>
        /// Compares this AviControllerModel to the provided value.
        /// </summary>
        public override bool IsEqual(object value)
        {
            if (value == null)
            {
                return false;
            }
            // Checks to make sure the types match.
            if (!(value.GetType() == GetType()))
            {
                return false;
            }

            // The cast is safe because the exact runtime type was checked above. A subclass
            // instance never compares equal.
            AVIControllerModel test = (AVIControllerModel)value;
            if (!base.IsEqual(test) ||
                RoomID != test.RoomID ||
                Area != test.Area ||
                Baud != test.Baud ||
                Driver != test.Driver
                )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves the Hardware node to XML so it can be saved into the Fresco File.
        /// </summary>
        /// <param name="writer">XML writer that allows the input to be sent to the file.</param>
        public override void SaveToXml(XmlWriter writer, SystemDataModel systemData)
        {
            writer.WriteStartElement(XmlNodeName);
            writer.WriteAttributeString("BaudRate", Convert.ToString(Baud));
            writer.WriteAttributeString("Driver", Driver.ToString());
            writer.WriteAttributeString("Area", Area.ToString());
            writer.WriteAttributeString("Room", RoomID.ToString());
            // No end element is written here. It is left to base.SaveToXml, so the element opened
            // above must be closed there.
            base.SaveToXml(writer, systemData);
        }

        /// <summary>
        /// Loads a Hardware node from the XML node provided.
        /// </summary>
        /// <param name="xmlNode">Node that contains all the hardware information that needs to be loaded.</param>
        public override bool LoadFromXml(XmlNode xmlNode, SystemDataModel systemData)
        {
            // Driver is applied first, through its setter, so the inputs-to-display notification
            // fires while loading. Missing attributes keep the constructor defaults. The result is
            // true only when the base load also succeeds.
            try
            {
                if (xmlNode.Attributes["Driver"] != null)
                {
                    // Any bad value throws FormatException, OverflowException or
                    // ArgumentException. This includes a driver name that is not defined, or an
                    // area outside the range 0 to 255. All of these are caught below, and the load
                    // reports false. Values assigned before the failure stay set.
                    Driver = (AviDriver)Enum.Parse(typeof(AviDriver), xmlNode.Attributes["Driver"].Value, true);
                }
                if (xmlNode.Attributes["BaudRate"] != null)
                {
                    Baud = Convert.ToUInt32(xmlNode.Attributes["BaudRate"].Value);
                }
                if (xmlNode.Attributes["Room"] != null)
                {
                    RoomID = Convert.ToUInt32(xmlNode.Attributes["Room"].Value);
                }
                if (xmlNode.Attributes["Area"] != null)
                {
                    Area = Convert.ToByte(xmlNode.Attributes["Area"].Value);
                }
                if (base.LoadFromXml(xmlNode, systemData))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorMessage("Error loading  component.", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, e, System.Diagnostics.TraceEventType.Error);
                return false;
            }
            return false;
        }

        #endregion Methods

    }
}
