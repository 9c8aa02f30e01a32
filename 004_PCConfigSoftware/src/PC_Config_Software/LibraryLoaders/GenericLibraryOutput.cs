/*
 * Holds one library output's capability flags and repeat count, and moves them between XML and an
 * OutputCapabilityViewModel. LoadFromXML reads the catalogue form: it takes only the repeat count
 * itself and passes the whole node on to the capability model. LoadnLightFromXML builds the flags
 * from a dalriRio output node's TypeId, Capabilities and Property children. SaveToXml writes a
 * LibraryOutput element whose repeat attribute LoadFromXML can read back. LoadnLightFromXML only
 * ever sets flags to true, so calling it on an instance that already holds flags adds to them
 * rather than replacing them.
 */
using PC_Config_Software.LibraryLoaders.ViewModel;
using PC_Config_Software.Utility;
using System;
using System.Xml;

using static PC_Config_Software.Utility.Constants;

namespace PC_Config_Software.LibraryLoaders
{
    /// <summary>
    /// One library output as read from the module catalogue: its control capabilities plus how many
    /// times it repeats. It can be loaded from the catalogue or dalriRio XML and saved back as a
    /// "LibraryOutput" element.
    /// </summary>
    public class GenericLibraryOutput
    {
        /// <summary>
        /// Element name that SaveToXml opens; NormanModuleLibrary passes lower-case "output" nodes
        /// to LoadFromXML, so the two names differ.
        /// </summary>
        public const string XmlNodeName = "LibraryOutput";
        /// <summary>
        /// The setter allows this to be replaced, even with null, which is why SaveToXml checks it
        /// before writing.
        /// </summary>
        public OutputCapabilityViewModel OutputCapability { get; set; }
        /// <summary>
        /// Stays 0 unless a repeat attribute is read or a value is set, and a count of 0 or less is
        /// left out when saving.
        /// </summary>
        public int Repeats { get; set; }
        public GenericLibraryOutput()
        { 
            // Created here so both loaders can set flags on it without a null check.
            OutputCapability = new OutputCapabilityViewModel();
        }

        /// <summary>
        /// Written as the Version attribute on every save; LoadFromXML does not read it back.
        /// </summary>
        private const double CurrentVersion = 0.001;

        /// <summary>
        /// Two outputs match only when the capability model's own comparison and the repeat count
        /// both agree.
        /// </summary>
        public bool IsEqual(GenericLibraryOutput output)
        {
            if (OutputCapability.IsEqual(output.OutputCapability) && Repeats == output.Repeats)
            {
                return true;
            }
            return false;
        }

        public void LoadFromXML(XmlNode node)
        {
            // The repeat attribute is optional: when it is absent, Repeats keeps its current
            // value, which is 0 for a new instance. A present but non-numeric value makes
            // Convert.ToInt32 throw.
            if (node.Attributes["repeat"] != null)
            {
                Repeats = Convert.ToInt32(node.Attributes["repeat"].Value);
            }
            // All other attributes of the node are left to the capability model to parse.
            OutputCapability.LoadFromXML(node);
        }

        /// <summary>
        /// Builds the capabilities from an dalriRio output node. It maps TypeId to an output type,
        /// Capabilities to one supported control, and each Property child to a feature flag.
        /// </summary>
        public void LoadnLightFromXML(XmlNode node)
        {
            // TypeId is parsed as a 16-bit number and cast to the enum. Any value outside the
            // three cases below, including numbers the enum does not define, sets the type to NA.
            if (node.Attributes["TypeId"] != null)
            {
                switch ((DalriRioLibraryOutputType)Convert.ToInt16(node.Attributes["TypeId"].Value))
                {
                    case DalriRioLibraryOutputType.OUTPUT_TYPE_DALRIRIO_DIMMER:
                        OutputCapability.OutputType = OutputTypeEnum.DalriRioDimmer;
                        break;
                    case DalriRioLibraryOutputType.OUTPUT_TYPE_DALRIRIO_LVDIMMER:
                        OutputCapability.OutputType = OutputTypeEnum.DalriRioLowVoltageDimmer;
                        break;
                    case DalriRioLibraryOutputType.OUTPUT_TYPE_DALRIRIO_RELAY:
                        OutputCapability.OutputType = OutputTypeEnum.DalriRioRelay;
                        break;
                    default:
                        OutputCapability.OutputType = OutputTypeEnum.NA;
                        break;
                }
            }
            else
            {
                // A missing TypeId is reported but loading carries on, so OutputType keeps its
                // previous value and the capabilities below are still read.
                ErrorHandler.ErrorMessage("dalriRio Library Output Type is missing", ErrorTypes.InvalidData, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

            // Intensity is set for every dalriRio output before Capabilities is read. A
            // colour-temperature output, for example, ends up with both intensity and colour
            // temperature supported.
            OutputCapability.IntensitySupported = true;

            // Capabilities holds a single control as a byte, so each dalriRio node adds at most
            // one of the controls below, and a value with no matching case adds none.
            FrescoFileUtilities.FirmwareControlAttributeType firmwareControlType
                = (FrescoFileUtilities.FirmwareControlAttributeType)Convert.ToByte(node.Attributes["Capabilities"].Value);
            switch (firmwareControlType)
            {
                case FrescoFileUtilities.FirmwareControlAttributeType.Intensity:
                    OutputCapability.IntensitySupported = true;
                    break;
                case FrescoFileUtilities.FirmwareControlAttributeType.ColorTemp:
                    OutputCapability.ColorTempSupported = true;
                    // Colour temperature gets a fixed range of 2700 to 16500 for both the
                    // displayed and the DMX limits, so a value maps one to one between them; for
                    // example, 4000 on screen is 4000 in DMX.
                    OutputCapability.ColorTempRange = new RangeClass()
                    {
                        DisplayHigh = 16500,
                        DisplayLow = 2700,
                        DMXHigh = 16500,
                        DMXLow = 2700
                    }; 
                    break;
                case FrescoFileUtilities.FirmwareControlAttributeType.DeltaUV:
                    OutputCapability.DeltaUVSupported = true;
                    // Delta UV here, and pan, tilt, zoom and focus below, get all-zero ranges, so
                    // only their supported flag is set to a meaningful value.
                    OutputCapability.DeltaUVRange = new RangeClass()
                    {
                        DisplayHigh = 0,
                        DisplayLow = 0,
                        DMXHigh = 0,
                        DMXLow = 0
                    };
                    break;
                case FrescoFileUtilities.FirmwareControlAttributeType.Pan:
                    OutputCapability.PanSupported = true;
                    OutputCapability.PanRange = new RangeClass()
                    {
                        DisplayHigh = 0,
                        DisplayLow = 0,
                        DMXHigh = 0,
                        DMXLow = 0
                    };
                    break;
                case FrescoFileUtilities.FirmwareControlAttributeType.Tilt:
                    OutputCapability.TiltSupported = true;
                    OutputCapability.TiltRange = new RangeClass()
                    {
                        DisplayHigh = 0,
                        DisplayLow = 0,
                        DMXHigh = 0,
                        DMXLow = 0
                    };
                    break;
                case FrescoFileUtilities.FirmwareControlAttributeType.Zoom:
                    OutputCapability.ZoomSupported = true;
                    OutputCapability.ZoomRange = new RangeClass()
                    {
                        DisplayHigh = 0,
                        DisplayLow = 0,
                        DMXHigh = 0,
                        DMXLow = 0
                    };
                    break;
                case FrescoFileUtilities.FirmwareControlAttributeType.Focus:
                    OutputCapability.FocusSupported = true;
                    OutputCapability.FocusRange = new RangeClass()
                    {
                        DisplayHigh = 0,
                        DisplayLow = 0,
                        DMXHigh = 0,
                        DMXLow = 0
                    };
                    break;
                // Colour and shade only set their flag; no range is assigned for them.
                case FrescoFileUtilities.FirmwareControlAttributeType.Color:
                    OutputCapability.ColorSupported = true;
                    break;
                case FrescoFileUtilities.FirmwareControlAttributeType.Shade:
                    OutputCapability.ShadeSupported = true;
                    break;
            }

            // Every Property child is checked. IDs with no case are ignored, and a repeated ID
            // just sets the same flag again.
            foreach (XmlNode suport in node.SelectNodes("./Property"))
            {
                if (suport.Attributes["ID"] != null)
                {
                    switch ((DalriRioLibraryPropertyType)Convert.ToInt16(suport.Attributes["ID"].Value))
                    {
                        case DalriRioLibraryPropertyType.PROPERTY_THRESHOLD:
                            OutputCapability.ThresholdSupported = true;
                            break;
                        // The high and low set-points share one flag, so either property alone
                        // marks high/low as supported; the digital pair below works the same way.
                        case DalriRioLibraryPropertyType.PROPERTY_HI_SET:
                        case DalriRioLibraryPropertyType.PROPERTY_LO_SET:
                            OutputCapability.HighLowSupported = true;
                            break;
                        case DalriRioLibraryPropertyType.PROPERTY_DIGITAL_HI_SET:
                        case DalriRioLibraryPropertyType.PROPERTY_DIGITAL_LO_SET:
                            OutputCapability.DigitalHighLowSupported = true;
                            break;
                        case DalriRioLibraryPropertyType.PROPERTY_DALRIRIO_DUALZONE_OFFSET:
                            OutputCapability.PhotocellDualZoneOffsetSupported = true;
                            break;
                        case DalriRioLibraryPropertyType.PROPERTY_DALRIRIO_FOLLOW_PHOTOCELL_MODE:
                            OutputCapability.PhotocellFollowModeSupported = true;
                            break;
                        case DalriRioLibraryPropertyType.PROPERTY_DALRIRIO_DIMMING_RATE:
                            OutputCapability.DimmingRateSupported = true;
                            break;
                        case DalriRioLibraryPropertyType.PROPERTY_ALARM_INPUT:
                            OutputCapability.AlarmInputSupported = true;
                            break;
                        case DalriRioLibraryPropertyType.PROPERTY_RELAY_MODE:
                            OutputCapability.RelayModeSupported = true;
                            break;
                        case DalriRioLibraryPropertyType.PROPERTY_DALRIRIO_RELAY_END_STATE:
                            OutputCapability.RelayEndStateSupported = true;
                            break;
                        case DalriRioLibraryPropertyType.PROPERTY_DALRIRIO_RELAY_THROW_DELAY:
                            OutputCapability.RelayThrowDelaySupported = true;
                            break;
                        case DalriRioLibraryPropertyType.PROPERTY_DALRIRIO_FADE_ON_TIME:
                            OutputCapability.RelayFadeTimeOnSupported = true;
                            break;
                        case DalriRioLibraryPropertyType.PROPERTY_DALRIRIO_FADE_OFF_TIME:
                            OutputCapability.RelayFadeTimeOffSupported = true;
                            break;
                    }
                }
                else
                {
                    // A Property without an ID is reported and skipped, and the remaining
                    // properties are still read.
                    ErrorHandler.ErrorMessage("Property ID is missing", ErrorTypes.InvalidData, System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            writer.WriteAttributeString("Version", Convert.ToString(CurrentVersion));
            // A repeat count of 0 or below is omitted, so when the element is read back,
            // LoadFromXML leaves Repeats at its default.
            if(Repeats > 0)
                writer.WriteAttributeString("repeat", Repeats.ToString().ToLower());
            if (OutputCapability != null)
            {
                // The capability model writes its own content inside this element, before the
                // element is closed.
                OutputCapability.SaveToXml(writer);
            }
            writer.WriteEndElement();
        }
    }
}
