/*
 * Models one lever controller on top of ControllerModel. It adds a status LED brightness, an area
 * byte and a room number, and includes them in equality checks and in XML save and load. Saving
 * opens the LEVER_CONTROLLER_MODEL element, writes these three values as attributes, then passes
 * the same writer to the base class. Loading reads whichever attributes are present before calling
 * the base loader, whose result decides success.
 */
using System;
using System.Xml;

using PC_Config_Software.App;
using PC_Config_Software.HardwareModels;
using PC_Config_Software.LibraryLoaders;
using PC_Config_Software.Utility;

namespace PC_Config_Software.Lever
{
    /// <summary>
    /// A single lever controller 
    /// </summary>
    [Serializable]
    public class LeverControllerModel : ControllerModel
    {
        #region Fields

        public const string XmlNodeName = "LEVER_CONTROLLER_MODEL";
        /// <summary>
        /// Reported through the FileVersion override as the format version of this type's saved
        /// data.
        /// </summary>
        private const double CurrentFileVersion = 1.000;

        /// <summary>
        /// Defaults to 100 until it is set or loaded; as a byte it holds 0 to 255.
        /// </summary>
        private byte statusLEDBrightness = 100;

        #endregion

        #region Constructors

        public LeverControllerModel() : base()
        {
            this.HardwareType = Constants.HardwareNodeType.LeverController;
            this.DeviceId = 0;
        }
        /// <summary>
        /// Unlike the parameterless constructor, this one does not set HardwareType itself, and it
        /// takes the number of inputs to display from the library node.
        /// </summary>
        public LeverControllerModel(ControllerLibraryNode controllerLibraryNode, SystemDataModel systemData)
            : base(controllerLibraryNode, systemData)
        {
            this.DeviceId = 0;
            this.NumberOfInputsToDisplay = controllerLibraryNode.NumberOfInputsToDisplay;   // overrides hard coded value in base class
        }

        #endregion

        #region Properties

        // Defines Unique LeverControllers on a bus.
        public byte Area
        {
            get;
            set;
        }
        // Defines EISC number.
        public uint RoomID
        {
            get;
            set;
        }

        public byte StatusLedBrightness
        {
            get 
            {
                return this.statusLEDBrightness;
            }
            set
            {
                this.statusLEDBrightness = value;
                // Raises the change notification only after the new value is stored, so listeners
                // read the updated brightness.
                base.NotifyPropertyChanged("StatusLedBrightness");
            }
        }
        protected override double FileVersion
        {
            get 
            { 
                return CurrentFileVersion;
            }
        }

        #endregion

        #region Methods

        public override bool IsEqual(object value)
        {
            if (value == null)
            {
                return (false);
            }

            // Requires an exact type match, so a derived type with the same values is not equal.
            if (value.GetType() != this.GetType())
            {
                return (false);
            }

            LeverControllerModel model = (LeverControllerModel)value;  // cast to this Type

            // Base fields are compared first; the other model's brightness is read from its
            // backing field rather than its property.
            if ((!base.IsEqual(model))
                 || (this.RoomID != model.RoomID)
                 || (this.Area != model.Area)
                 || (this.StatusLedBrightness != model.statusLEDBrightness))
            {
                return (false);
            }

            return (true);
        }	    
        public override void SaveToXml(XmlWriter writer, SystemDataModel systemData)
        {
            writer.WriteStartElement(LeverControllerModel.XmlNodeName);

            writer.WriteAttributeString("StatusLEDBrightness", Convert.ToString(this.statusLEDBrightness));
            writer.WriteAttributeString("Area", this.Area.ToString());
            writer.WriteAttributeString("Room", this.RoomID.ToString());

            // The base content is written inside the element still open here; this method does not
            // close it.
            base.SaveToXml(writer, systemData);
        }
        public override bool LoadFromXml(XmlNode xmlNode, SystemDataModel systemData)
        {
            try
            { 
                // Each attribute is optional, and a missing one keeps the current value, such as
                // brightness 100. An out-of-range value such as 300 makes Convert.ToByte throw,
                // which ends in the catch block.
                if (xmlNode.Attributes["StatusLEDBrightness"] != null)
                {
                    this.StatusLedBrightness = Convert.ToByte(xmlNode.Attributes["StatusLEDBrightness"].Value);
                }
                if (xmlNode.Attributes["Room"] != null)
                {
                    this.RoomID = Convert.ToUInt32(xmlNode.Attributes["Room"].Value);
                }
                if (xmlNode.Attributes["Area"] != null)
                {
                    this.Area = Convert.ToByte(xmlNode.Attributes["Area"].Value);
                }

                // The attributes are applied before the base load, so they stay changed even when
                // the base load returns false.
                if (base.LoadFromXml(xmlNode, systemData))
                {
                    return (true);
                }
            }
            catch (Exception exception)
            {
                // Any exception, including one from the base loader, is reported and the method
                // returns false.
                ErrorHandler.ErrorMessage("Error loading  component.", ErrorTypes.FileError, System.Reflection.MethodBase.GetCurrentMethod().Name, exception, System.Diagnostics.TraceEventType.Error);
                return (false);
            }

            return (false);
        }
        #endregion
    }
}
