using System;
using System.Globalization;
using System.Xml;
using PC_Config_Software.App;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Utility;
using PC_Config_Software.ViewModel;

namespace PC_Config_Software.HardwareModels
{
    /// <summary>
    /// Base of the controllers on a network (Fresco, AVI, lever, button station): the library
    /// model it was made from and how many inputs and outputs its editors show.
    /// </summary>
    public class ControllerModel : ComponentViewModel
    {
        /// <summary>Controller option bits of the settings file's AttributeFlags.</summary>
        [Flags]
        public enum BinaryAttribute : uint
        {
            None = 0,
            Logo = 1 << 0,
            StartOnLightsOn = 1 << 1,
            Climate = 1 << 2,
            DisplayLightButton = 1 << 3,
            RoomLink = 1 << 4,
            Shades = 1 << 5,
            AV = 1 << 6,
            Bluetooth = 1 << 7,
            RequiresOutputDevices = 1 << 8,
            CustomChannelMapping = 1 << 9,
            ImmediateOutputModules = 1 << 10,
            IsGroup = 1 << 11,
            AlwaysOn = 1 << 12,
            AlwaysOff = 1 << 13,
            // Cleared by the settings writers before writing; their bits were chosen.
            SecurityTrippedX = 1 << 14,
            Temp_Display_Fehrnheit = 1 << 15
        }

        private int numberOfInputsToDisplay = -1;
        private int numberOfOutputsToDisplay = -1;

        public ControllerModel()
        {
        }

        public ControllerModel(ControllerLibraryNode controllerLibraryNode)
        {
            if (controllerLibraryNode == null) return;
            DeviceName = controllerLibraryNode.Name;
            DefaultNamePreamble = controllerLibraryNode.Name;
            LibraryKey = controllerLibraryNode.Model;
            HardwareType = controllerLibraryNode.NodeType;
            numberOfInputsToDisplay = controllerLibraryNode.NumberOfInputsToDisplay;
            numberOfOutputsToDisplay = controllerLibraryNode.NumberOfOutputsToDisplay;
        }

        public ControllerModel(ControllerLibraryNode controllerLibraryNode, SystemDataModel systemData) : this(controllerLibraryNode)
        {
        }

        /// <summary>Version written with the controller and checked on load.</summary>
        protected virtual double FileVersion => 0;

        public virtual int NumberOfInputsToDisplay
        {
            get { return numberOfInputsToDisplay; }
            set { if (numberOfInputsToDisplay == value) return; numberOfInputsToDisplay = value; NotifyPropertyChanged(nameof(NumberOfInputsToDisplay)); }
        }

        public virtual int NumberOfOutputsToDisplay
        {
            get { return numberOfOutputsToDisplay; }
            set { if (numberOfOutputsToDisplay == value) return; numberOfOutputsToDisplay = value; NotifyPropertyChanged(nameof(NumberOfOutputsToDisplay)); }
        }

        /// <summary>Index of the controller's input that the editors show first.</summary>
        public uint InputIndex { get; set; }

        public string NameAndHotel => $"{Name} ({HotelNumber})";

        /// <summary>The controller library model (LibraryKey), under the name the controller editor uses.</summary>
        public string ControllerLibraryKey
        {
            get => LibraryKey;
            set => LibraryKey = value;
        }

        /// <summary>True while a load or import fills the model; cleared by EndUpdateAndFireEvent.</summary>
        public bool Updating { get; set; }

        /// <summary>Starts a load or import; EndUpdateAndFireEvent ends it.</summary>
        public void BeginUpdate() => Updating = true;

        /// <summary>Bytes of the controller's settings record that this version does not understand, written back unchanged.</summary>
        public byte[] UndefinedData { get; set; }

        public override bool IsEqual(object value)
        {
            return value is ControllerModel other && base.IsEqual(value) && NumberOfInputsToDisplay == other.NumberOfInputsToDisplay
                && NumberOfOutputsToDisplay == other.NumberOfOutputsToDisplay && InputIndex == other.InputIndex;
        }

        public override void SaveToXml(XmlWriter writer, SystemDataModel systemData)
        {
            writer.WriteAttributeString("ControllerFileVersion", FileVersion.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("NumberOfInputsToDisplay", numberOfInputsToDisplay.ToString());
            writer.WriteAttributeString("NumberOfOutputsToDisplay", numberOfOutputsToDisplay.ToString());
            writer.WriteAttributeString("InputIndex", InputIndex.ToString());
            if (UndefinedData != null) writer.WriteAttributeString("UndefinedData", Convert.ToBase64String(UndefinedData));
            base.SaveToXml(writer, systemData);
        }

        public override bool LoadFromXml(XmlNode xmlNode, SystemDataModel systemData)
        {
            var version = xmlNode.Attributes?["ControllerFileVersion"]?.Value;
            if (version != null && double.Parse(version, CultureInfo.InvariantCulture) > FileVersion)
            {
                ErrorHandler.ErrorMessage("This version of Fresco Studio is not compatible with this project, please upgrade.", ErrorTypes.FileError, nameof(LoadFromXml), null, System.Diagnostics.TraceEventType.Error);
                return false;
            }
            if (xmlNode.Attributes?["NumberOfInputsToDisplay"] != null) numberOfInputsToDisplay = Convert.ToInt32(xmlNode.Attributes["NumberOfInputsToDisplay"].Value);
            if (xmlNode.Attributes?["NumberOfOutputsToDisplay"] != null) numberOfOutputsToDisplay = Convert.ToInt32(xmlNode.Attributes["NumberOfOutputsToDisplay"].Value);
            if (xmlNode.Attributes?["InputIndex"] != null) InputIndex = Convert.ToUInt32(xmlNode.Attributes["InputIndex"].Value);
            if (xmlNode.Attributes?["UndefinedData"] != null) UndefinedData = Convert.FromBase64String(xmlNode.Attributes["UndefinedData"].Value);
            return base.LoadFromXml(xmlNode, systemData);
        }
    }

    /// <summary>A bus under a controller (DMX, dalriRio, LMP, Ethernet, Fresco, BACnet clients).</summary>
    public class BusModel : ComponentViewModel
    {
        public const string XmlNodeName = "bus";

        public BusModel()
        {
            HardwareType = Constants.HardwareNodeType.Bus;
        }

        public BusModel(ComponentViewModel controller, Constants.BusTypes bus) : this()
        {
            NetworkId = controller.NetworkId;
            ControllerId = controller.ControllerId;
            Bus = bus;
            Name = Core.EnumUtils.GetDescription(bus);
        }

        /// <summary>Index of the bus's icon in the tree's 16x16 image list.</summary>
        public int ImageIndex16 => (int)Bus;

        public override string HotelNumber => $"{NetworkId}.{ControllerId}";

        public override void SaveToXml(XmlWriter writer, SystemDataModel systemData)
        {
            writer.WriteStartElement(XmlNodeName);
            base.SaveToXml(writer, systemData);
        }
    }
}
