/*
 * Describes what a device output can do: one flag per capability, an output type and seven ranges
 * that map display values to DMX values. LoadFromXML reads the XML attributes that SaveToXml
 * writes, and a flag appears there only when true. GetBinaryAttributeFlags and
 * ParseBinaryAttributeFlags pack and unpack a bit mask, and Description gives a readable list.
 * ResetOutputAbility clears the flags and nulls the ranges, and ParseBinaryAttributeFlags relies
 * on it so that only the given bits survive. Clone copies the ranges so that a copy and its source
 * can change independently.
 */
using PC_Config_Software.Utility;
using System;
using System.ComponentModel;
using System.Reflection;

namespace PC_Config_Software.LibraryLoaders.ViewModel
{
    [Serializable]
    public class OutputCapabilityViewModel
    {
        /// <summary>
        /// Every range starts as an empty RangeClass, so a new instance has non-null ranges. Only
        /// ResetOutputAbility, called directly or through ParseBinaryAttributeFlags, or a range
        /// setter makes them null.
        /// </summary>
        private RangeClass intensityRange = new RangeClass();
        private RangeClass colorTempRange = new RangeClass();
        private RangeClass deltaUVRange = new RangeClass();
        private RangeClass panRange = new RangeClass();
        private RangeClass tiltRange = new RangeClass();
        private RangeClass zoomRange = new RangeClass();
        private RangeClass focusRange = new RangeClass();

        #region Range Properties
        /// <summary>
        /// The setters accept null, which SaveToXml treats as no range and writes none of that
        /// range's four attributes.
        /// </summary>
        public RangeClass IntensityRange { get { return intensityRange; } set { intensityRange = value; } }
        public RangeClass ColorTempRange { get { return colorTempRange; } set { colorTempRange = value; } }
        public RangeClass DeltaUVRange { get { return deltaUVRange; } set { deltaUVRange = value; } }
        public RangeClass PanRange { get { return panRange; } set { panRange = value; } }
        public RangeClass TiltRange { get { return tiltRange; } set { tiltRange = value; } }
        public RangeClass ZoomRange { get { return zoomRange; } set { zoomRange = value; } }
        public RangeClass FocusRange { get { return focusRange; } set { focusRange = value; } }
        #endregion

        #region Physical Properties
        private Constants.OutputTypeEnum outputType;

        /// <summary>
        /// ResetOutputAbility clears each of these 27 flags, and SaveToXml writes each one only
        /// when it is true.
        /// </summary>
        private bool intensitySupported;
        private bool shadeSupported;
        private bool virtualIntensitySupported;
        private bool rgbSupported;
        private bool cmySupported;
        private bool hueSupported;
        private bool phaseSupported;
        private bool addressSupported;
        private bool threshold;
        private bool highLow;
        private bool digitalHighLow;
        private bool photocellFollowModeSupported;
        private bool colorSupported;
        private bool panSupported;
        private bool tiltSupported;
        private bool colorTempSupported;
        private bool deltaUVSupported;
        private bool focusSupported;
        private bool zoomSupported;
        private bool whiteSupported;
        private bool amberSupported;
        private bool coolSupported;
        private bool neutralSupported;
        private bool hslSupported;
        private bool warmSupported;
        private bool photocellDualZoneOffsetSupported;
        private bool dimmingRateSupported;

        /// <summary>
        /// LoadFromXML sets this from device_output_type, and SaveToXml writes it back in lower
        /// case unless it is NA. ResetOutputAbility leaves it as it is.
        /// </summary>
        public Constants.OutputTypeEnum OutputType { get { return outputType; } set { outputType = value; } }

        public bool IntensitySupported { get { return intensitySupported; } set { intensitySupported = value; } }
        public bool ShadeSupported { get { return shadeSupported; } set { shadeSupported = value; } }
        public bool VirtualIntensitySupported { get { return virtualIntensitySupported; } set { virtualIntensitySupported = value; } }
        public bool RGBSupported { get { return rgbSupported; } set { rgbSupported = value; } }
        public bool CMYSupported { get { return cmySupported; } set { cmySupported = value; } }
        public bool HueSupported { get { return hueSupported; } set { hueSupported = value; } }
        public bool PhaseSupported { get { return phaseSupported; } set { phaseSupported = value; } }
        public bool AddressSupported { get { return addressSupported; } set { addressSupported = value; } }
        /// <summary>
        /// This property is backed by the field threshold, and HighLowSupported and
        /// DigitalHighLowSupported are backed by highLow and digitalHighLow. Their XML attribute
        /// names are threshold, highlow and digitalhighlow.
        /// </summary>
        public bool ThresholdSupported { get { return threshold; } set { threshold = value; } }
        public bool PhotocellDualZoneOffsetSupported { get { return photocellDualZoneOffsetSupported; } set { photocellDualZoneOffsetSupported = value; } }
        public bool HighLowSupported { get { return highLow; } set { highLow = value; } }
        public bool DigitalHighLowSupported { get { return digitalHighLow; } set { digitalHighLow = value; } }
        public bool PhotocellFollowModeSupported { get { return photocellFollowModeSupported; } set { photocellFollowModeSupported = value; } }
        public bool ColorSupported { get { return colorSupported; } set { colorSupported = value; } }
        public bool PanSupported { get { return panSupported; } set { panSupported = value; } }
        public bool TiltSupported { get { return tiltSupported; } set { tiltSupported = value; } }
        public bool ColorTempSupported { get { return colorTempSupported; } set { colorTempSupported = value; } }
        public bool DeltaUVSupported { get { return deltaUVSupported; } set { deltaUVSupported = value; } }
        public bool FocusSupported { get { return focusSupported; } set { focusSupported = value; } }
        public bool ZoomSupported { get { return zoomSupported; } set { zoomSupported = value; } }
        public bool WhiteSupported { get { return whiteSupported; } set { whiteSupported = value; } }
        public bool AmberSupported { get { return amberSupported; } set { amberSupported = value; } }
        public bool CoolSupported { get { return coolSupported; } set { coolSupported = value; } }
        public bool NeutralSupported { get { return neutralSupported; } set { neutralSupported = value; } }
        public bool HSLSupported { get { return hslSupported; } set { hslSupported = value; } }
        public bool WarmSupported { get { return warmSupported; } set { warmSupported = value; } }
        /// <summary>
        /// These six flags have no backing field. ResetOutputAbility does not clear them, and
        /// LoadFromXML, SaveToXml, IsEqual and the bit mask do not read or write them. Clone copies
        /// them with the rest.
        /// </summary>
        public bool AlarmInputSupported { get; set; }
        public bool RelayModeSupported { get; set; }
        public bool RelayEndStateSupported { get; set; }
        public bool RelayThrowDelaySupported { get; set; }
        public bool RelayFadeTimeOnSupported { get; set; }
        public bool RelayFadeTimeOffSupported { get; set; }

        /// <summary>A copy with its own ranges, so a device output can change its copy without changing the library's.</summary>
        public OutputCapabilityViewModel Clone()
        {
            // MemberwiseClone copies every flag and OutputType by value, but it would leave the
            // clone sharing the seven RangeClass objects, which the following lines replace.
            var clone = (OutputCapabilityViewModel)MemberwiseClone();
            // Null stays null, so a clone of a reset capability is also reset. A non-null range is
            // rebuilt from its four values, so a pan range of 0-540 over DMX 0-255 comes out as a
            // new object with the same numbers.
            RangeClass Copy(RangeClass r) => r == null ? null : new RangeClass { DisplayLow = r.DisplayLow, DisplayHigh = r.DisplayHigh, DMXLow = r.DMXLow, DMXHigh = r.DMXHigh };
            clone.intensityRange = Copy(intensityRange);
            clone.colorTempRange = Copy(colorTempRange);
            clone.deltaUVRange = Copy(deltaUVRange);
            clone.panRange = Copy(panRange);
            clone.tiltRange = Copy(tiltRange);
            clone.zoomRange = Copy(zoomRange);
            clone.focusRange = Copy(focusRange);
            return clone;
        }
        /// <summary>
        /// The setter only stores the value. ResetOutputAbility, IsEqual, LoadFromXML and SaveToXml
        /// treat this like the other flags, but the bit mask does not carry it.
        /// </summary>
        public bool DimmingRateSupported
        {
            get { return dimmingRateSupported; }
            set
            {
                dimmingRateSupported = value;
            }
        }

        #endregion
        #region Properties
        /// <summary>
        /// Lists the user-facing capabilities in a fixed order, separated by commas.
        /// ColorTempSupported and ZoomSupported give "Color Temperature, Zoom". Flags such as white
        /// or intensity add nothing, and when none of the listed flags is set the result is an
        /// empty string.
        /// </summary>
        public string Description
        {
            get
            {
                // The text is built by appending a name and ", " for each set flag; the trailing
                // separator is removed at the end.
                string sDescription = string.Empty;
                if (ShadeSupported)
                {
                    sDescription += "Shades, ";
                }
                // RGB support is shown with the same word as general color support, so having both
                // set still adds "Color" only once.
                if (ColorSupported || RGBSupported)
                {
                    sDescription += "Color, ";
                }
                if (CMYSupported)
                {
                    sDescription += "CMY, ";
                }
                if (HueSupported)
                {
                    sDescription += "Hue, ";
                }
                if (ColorTempSupported)
                {
                    sDescription += "Color Temperature, ";
                }
                if (DeltaUVSupported)
                {
                    sDescription += "Delta UV, ";
                }
                if (PanSupported)
                {
                    sDescription += "Pan, ";
                }
                if (TiltSupported)
                {
                    sDescription += "Tilt, ";
                }
                if (ZoomSupported)
                {
                    sDescription += "Zoom, ";
                }
                if (FocusSupported)
                {
                    sDescription += "Focus, ";
                }
                // With none of these flags set, string.Empty is returned untouched.
                if (sDescription != string.Empty)
                {
                    // Removes the ", " left after the last entry, so "Shades, Pan, " becomes
                    // "Shades, Pan".
                    sDescription = sDescription.TrimEnd(new char[] { ',', ' ' });
                }
                return sDescription;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Clears each of the 27 field-backed flags and nulls all seven ranges. OutputType and the
        /// six relay and alarm flags keep their values.
        /// </summary>
        public void ResetOutputAbility()
        {
            PhaseSupported = false;
            AddressSupported = false;
            ThresholdSupported = false;
            HighLowSupported = false;
            DigitalHighLowSupported = false;
            PhotocellFollowModeSupported = false;
            PhotocellDualZoneOffsetSupported = false;
            ColorSupported = false;
            PanSupported = false;
            TiltSupported = false;
            ColorTempSupported = false;
            DeltaUVSupported = false;
            FocusSupported = false;
            ZoomSupported = false;
            WhiteSupported = false;
            AmberSupported = false;
            CoolSupported = false;
            NeutralSupported = false;
            HSLSupported = false;
            WarmSupported = false;
            DimmingRateSupported = false;
            IntensitySupported = false;
            ShadeSupported = false;
            VirtualIntensitySupported = false;
            RGBSupported = false;
            CMYSupported = false;
            HueSupported = false;

            //Clear out ranges because not all outputs are going to have ranges and we need to make sure
            //that for outputs that has capabilities that need no range we don't keep previous settings.
            IntensityRange = null;
            // With all seven ranges null after a reset, SaveToXml writes no range attributes.
            // LoadFromXML only creates a range again when all four of its attributes are present.
            ColorTempRange = null;
            DeltaUVRange = null;
            PanRange = null;
            TiltRange = null;
            ZoomRange = null;
            FocusRange = null;
        }

        /// <summary>
        /// Compares 25 flags and then the seven ranges through RangeClass.IsEqual. PhaseSupported,
        /// AddressSupported, OutputType and the six relay and alarm flags are not compared, so two
        /// outputs that differ only in PhaseSupported count as equal. The &amp;&amp; chain stops at
        /// the first difference, so the range comparisons run only when every compared flag
        /// matches.
        /// </summary>
        public virtual bool IsEqual(OutputCapabilityViewModel output)
        {
            if (ThresholdSupported == output.ThresholdSupported
            && DigitalHighLowSupported == output.DigitalHighLowSupported
            && HighLowSupported == output.HighLowSupported
            && PhotocellFollowModeSupported == output.PhotocellFollowModeSupported
            && PhotocellDualZoneOffsetSupported == output.PhotocellDualZoneOffsetSupported
            && ColorSupported == output.ColorSupported
            && PanSupported == output.PanSupported
            && TiltSupported == output.TiltSupported
            && ColorTempSupported == output.ColorTempSupported
            && DeltaUVSupported == output.DeltaUVSupported
            && FocusSupported == output.FocusSupported
            && ZoomSupported == output.ZoomSupported
            && WhiteSupported == output.WhiteSupported
            && AmberSupported == output.AmberSupported
            && CoolSupported == output.CoolSupported
            && NeutralSupported == output.NeutralSupported
            && HSLSupported == output.HSLSupported
            && WarmSupported == output.WarmSupported
            && DimmingRateSupported == output.DimmingRateSupported
            && IntensitySupported == output.IntensitySupported
            && ShadeSupported == output.ShadeSupported
            && VirtualIntensitySupported == output.VirtualIntensitySupported
            && RGBSupported == output.RGBSupported
            && CMYSupported == output.CMYSupported
            && HueSupported == output.HueSupported
            && IntensityRange.IsEqual(output.IntensityRange)
            && ColorTempRange.IsEqual(output.ColorTempRange)
            && DeltaUVRange.IsEqual(output.DeltaUVRange)
            && PanRange.IsEqual(output.PanRange)
            && TiltRange.IsEqual(output.TiltRange)
            && ZoomRange.IsEqual(output.ZoomRange)
            && FocusRange.IsEqual(output.FocusRange)
            )
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Reads, from one element, the attributes that SaveToXml writes. It only ever sets values:
        /// a flag missing from the node keeps its current value and a present one becomes true. To
        /// get exactly the node's capabilities, start from a fresh or reset object.
        /// </summary>
        public virtual void LoadFromXML(System.Xml.XmlNode node)
        {
            // Without this attribute, OutputType keeps whatever value it had.
            if (node.Attributes["device_output_type"] != null)
            {
                // Matching is case-insensitive because SaveToXml writes the lower-cased enum name.
                // For example, DalriRioDimmer is written as "nlightdimmer" and read back into the
                // same value.
                switch (node.Attributes["device_output_type"].Value.ToLower())
                {
                    case "dimmer":
                        this.OutputType = Constants.OutputTypeEnum.Dimmer;
                        break;
                    // A DMX output also gains photocell follow mode and dual zone offset support,
                    // whether or not the node carries those attributes.
                    case "dmx":
                        this.OutputType = Constants.OutputTypeEnum.DMX;
                        this.PhotocellFollowModeSupported = true;
                        this.PhotocellDualZoneOffsetSupported = true;
                        break;
                    // The three names that start with nlight map to the DalriRio output types.
                    case "nlightdimmer":
                        this.OutputType = Constants.OutputTypeEnum.DalriRioDimmer;
                        break;
                    case "nlightlowvoltagedimmer":
                        this.OutputType = Constants.OutputTypeEnum.DalriRioLowVoltageDimmer;
                        break;
                    case "nlightrelay":
                        this.OutputType = Constants.OutputTypeEnum.DalriRioRelay;
                        break;
                    case "relay":
                        this.OutputType = Constants.OutputTypeEnum.Relay;
                        break;
                    case "avioutput":
                        this.OutputType = Constants.OutputTypeEnum.AviOutput;
                        break;
                    case "shadeoutput":
                        this.OutputType = Constants.OutputTypeEnum.ShadeOutput;
                        break;
                    default:
                        // The message quotes the attribute's text as written, before lower-casing.
                        // OutputType then becomes NA, which SaveToXml leaves out.
                        ErrorHandler.ErrorMessage("Output Type " + node.Attributes["device_output_type"].Value + " is not recognized", ErrorTypes.InvalidData, MethodBase.GetCurrentMethod().Name);
                        this.OutputType = Constants.OutputTypeEnum.NA;
                        break;
                }
            }

            // The attribute's presence alone sets the flag and its value is never read, which fits
            // SaveToXml writing only flags that are true.
            if (node.Attributes["phase"] != null)
            {
                this.PhaseSupported = true;
            }
            if (node.Attributes["address"] != null)
            {
                this.AddressSupported = true;
            }
            if (node.Attributes["threshold"] != null)
            {
                this.ThresholdSupported = true;
            }
            if (node.Attributes["highlow"] != null)
            {
                this.HighLowSupported = true;
            }
            if (node.Attributes["digitalhighlow"] != null)
            {
                this.DigitalHighLowSupported = true;
            }
            // This name is matched exactly, including its capital P, so it must keep the spelling
            // SaveToXml writes.
            if (node.Attributes["PhotocellFollowModeSupported"] != null)
            {
                this.PhotocellFollowModeSupported = true;
            }
            // This name starts with a lower-case p, unlike the attribute above, and must also
            // match SaveToXml exactly.
            if (node.Attributes["photocellDualZoneOffsetSupported"] != null)
            {
                this.PhotocellDualZoneOffsetSupported = true;
            }
            if (node.Attributes["color"] != null)
            {
                this.ColorSupported = true;
            }
            if (node.Attributes["pan"] != null)
            {
                this.PanSupported = true;
            }
            if (node.Attributes["tilt"] != null)
            {
                this.TiltSupported = true;
            }
            if (node.Attributes["cct"] != null)
            {
                this.ColorTempSupported = true;
            }
            if (node.Attributes["deltauv"] != null)
            {
                this.DeltaUVSupported = true;
            }
            if (node.Attributes["focus"] != null)
            {
                this.FocusSupported = true;
            }
            if (node.Attributes["zoom"] != null)
            {
                this.ZoomSupported = true;
            }
            if (node.Attributes["white"] != null)
            {
                this.WhiteSupported = true;
            }
            if (node.Attributes["amber"] != null)
            {
                this.AmberSupported = true;
            }
            if (node.Attributes["cool"] != null)
            {
                this.CoolSupported = true;
            }
            if (node.Attributes["neutral"] != null)
            {
                this.NeutralSupported = true;
            }
            if (node.Attributes["hsl"] != null)
            {
                this.HSLSupported = true;
            }
            if (node.Attributes["warm"] != null)
            {
                this.WarmSupported = true;
            }
            if (node.Attributes["intensity"] != null)
            {
                this.IntensitySupported = true;
            }
            if (node.Attributes["shade"] != null)
            {
                this.ShadeSupported = true;
            }
            if (node.Attributes["virtualintensity"] != null)
            {
                this.VirtualIntensitySupported = true;
            }
            if (node.Attributes["rgb"] != null)
            {
                this.RGBSupported = true;
            }
            if (node.Attributes["cmy"] != null)
            {
                this.CMYSupported = true;
            }
            if (node.Attributes["hue"] != null)
            {
                this.HueSupported = true;
            }
            if (node.Attributes["dimmingRate"] != null)
            {
                this.DimmingRateSupported = true;
            }

            // A range is read only when all four of its attributes are present; otherwise the
            // current range, which may be null, stays as it is. Convert.ToInt32 throws
            // FormatException on text that is not an integer.
            if (node.Attributes["IntensityDisplayHigh"] != null && node.Attributes["IntensityDisplayLow"] != null && node.Attributes["IntensityDMXHigh"] != null && node.Attributes["IntensityDMXLow"] != null)
            {
                // The range is created only when it is null; otherwise the existing object is
                // overwritten in place, and a clone does not share that object.
                if (this.IntensityRange == null)
                {
                    this.IntensityRange = new RangeClass();
                }
                this.IntensityRange.DisplayHigh = Convert.ToInt32(node.Attributes["IntensityDisplayHigh"].Value);
                this.IntensityRange.DisplayLow = Convert.ToInt32(node.Attributes["IntensityDisplayLow"].Value);
                this.IntensityRange.DMXHigh = Convert.ToInt32(node.Attributes["IntensityDMXHigh"].Value);
                this.IntensityRange.DMXLow = Convert.ToInt32(node.Attributes["IntensityDMXLow"].Value);
            }

            // Color temperature and every range after it follow the same rule: all four
            // attributes, or nothing is read.
            if (node.Attributes["ColorTempDisplayHigh"] != null && node.Attributes["ColorTempDisplayLow"] != null && node.Attributes["ColorTempDMXHigh"] != null && node.Attributes["ColorTempDMXLow"] != null)
            {
                if (this.ColorTempRange == null)
                {
                    this.ColorTempRange = new RangeClass();
                }
                this.ColorTempRange.DisplayHigh = Convert.ToInt32(node.Attributes["ColorTempDisplayHigh"].Value);
                this.ColorTempRange.DisplayLow = Convert.ToInt32(node.Attributes["ColorTempDisplayLow"].Value);
                this.ColorTempRange.DMXHigh = Convert.ToInt32(node.Attributes["ColorTempDMXHigh"].Value);
                this.ColorTempRange.DMXLow = Convert.ToInt32(node.Attributes["ColorTempDMXLow"].Value);
            }

            // Unlike the other ranges, the delta UV display ends are clamped to -100..100, while
            // the DMX ends are taken as given.
            if (node.Attributes["DeltaUVDisplayHigh"] != null && node.Attributes["DeltaUVDisplayLow"] != null && node.Attributes["DeltaUVDMXHigh"] != null && node.Attributes["DeltaUVDMXLow"] != null)
            {
                if (this.DeltaUVRange == null)
                {
                    this.DeltaUVRange = new RangeClass();
                }
                int DataHigh = Convert.ToInt32(node.Attributes["DeltaUVDisplayHigh"].Value);
                // A value of 150 becomes 100, -250 becomes -100, and 40 is kept.
                DataHigh = DataHigh > 100 ? 100 : DataHigh;
                DataHigh = DataHigh < -100 ? -100 : DataHigh;

                int DataLow = Convert.ToInt32(node.Attributes["DeltaUVDisplayLow"].Value);
                DataLow = DataLow > 100 ? 100 : DataLow;
                DataLow = DataLow < -100 ? -100 : DataLow;
                this.DeltaUVRange.DisplayHigh = DataHigh;
                this.DeltaUVRange.DisplayLow = DataLow;
                this.DeltaUVRange.DMXHigh = Convert.ToInt32(node.Attributes["DeltaUVDMXHigh"].Value);
                this.DeltaUVRange.DMXLow = Convert.ToInt32(node.Attributes["DeltaUVDMXLow"].Value);
            }

            if (node.Attributes["PanDisplayHigh"] != null && node.Attributes["PanDisplayLow"] != null && node.Attributes["PanDMXHigh"] != null && node.Attributes["PanDMXLow"] != null)
            {
                if (this.PanRange == null)
                {
                    this.PanRange = new RangeClass();
                }
                this.PanRange.DisplayHigh = Convert.ToInt32(node.Attributes["PanDisplayHigh"].Value);
                this.PanRange.DisplayLow = Convert.ToInt32(node.Attributes["PanDisplayLow"].Value);
                this.PanRange.DMXHigh = Convert.ToInt32(node.Attributes["PanDMXHigh"].Value);
                this.PanRange.DMXLow = Convert.ToInt32(node.Attributes["PanDMXLow"].Value);
            }

            if (node.Attributes["TiltDisplayHigh"] != null && node.Attributes["TiltDisplayLow"] != null && node.Attributes["TiltDMXHigh"] != null && node.Attributes["TiltDMXLow"] != null)
            {
                if (this.TiltRange == null)
                {
                    this.TiltRange = new RangeClass();
                }
                this.TiltRange.DisplayHigh = Convert.ToInt32(node.Attributes["TiltDisplayHigh"].Value);
                this.TiltRange.DisplayLow = Convert.ToInt32(node.Attributes["TiltDisplayLow"].Value);
                this.TiltRange.DMXHigh = Convert.ToInt32(node.Attributes["TiltDMXHigh"].Value);
                this.TiltRange.DMXLow = Convert.ToInt32(node.Attributes["TiltDMXLow"].Value);
            }

            if (node.Attributes["ZoomDisplayHigh"] != null && node.Attributes["ZoomDisplayLow"] != null && node.Attributes["ZoomDMXHigh"] != null && node.Attributes["ZoomDMXLow"] != null)
            {
                if (this.ZoomRange == null)
                {
                    this.ZoomRange = new RangeClass();
                }
                this.ZoomRange.DisplayHigh = Convert.ToInt32(node.Attributes["ZoomDisplayHigh"].Value);
                this.ZoomRange.DisplayLow = Convert.ToInt32(node.Attributes["ZoomDisplayLow"].Value);
                this.ZoomRange.DMXHigh = Convert.ToInt32(node.Attributes["ZoomDMXHigh"].Value);
                this.ZoomRange.DMXLow = Convert.ToInt32(node.Attributes["ZoomDMXLow"].Value);
            }

            if (node.Attributes["FocusDisplayHigh"] != null && node.Attributes["FocusDisplayLow"] != null && node.Attributes["FocusDMXHigh"] != null && node.Attributes["FocusDMXLow"] != null)
            {
                if (this.FocusRange == null)
                {
                    this.FocusRange = new RangeClass();
                }
                this.FocusRange.DisplayHigh = Convert.ToInt32(node.Attributes["FocusDisplayHigh"].Value);
                this.FocusRange.DisplayLow = Convert.ToInt32(node.Attributes["FocusDisplayLow"].Value);
                this.FocusRange.DMXHigh = Convert.ToInt32(node.Attributes["FocusDMXHigh"].Value);
                this.FocusRange.DMXLow = Convert.ToInt32(node.Attributes["FocusDMXLow"].Value);
            }
        }

        /// <summary>
        /// Writes attributes onto the element the writer currently has open, so the caller starts
        /// the element before this call and ends it after. A flag is written only when true, as
        /// "true". Each non-null range writes all four of its attributes whether or not its flag is
        /// set, which is what LoadFromXML needs to read it back.
        /// </summary>
        public virtual void SaveToXml(System.Xml.XmlWriter writer)
        {
            // NA is skipped, so reading the element back leaves OutputType at whatever the reader
            // already had.
            if (this.OutputType != Constants.OutputTypeEnum.NA)
            {
                writer.WriteAttributeString("device_output_type", this.OutputType.ToString().ToLower());
            }
            if (PhaseSupported == true)
            {
                writer.WriteAttributeString("phase", "true");
            }
            if (AddressSupported == true)
            {
                writer.WriteAttributeString("address", "true");
            }
            if (ThresholdSupported == true)
            {
                ThresholdSupported.ToString().ToLower();
                // bool.ToString gives "True", which is lowered to "true", the same text the other
                // flags write directly.
                writer.WriteAttributeString("threshold", ThresholdSupported.ToString().ToLower());
            }
            if (HighLowSupported == true)
            {
                HighLowSupported.ToString().ToLower();
                writer.WriteAttributeString("highlow", HighLowSupported.ToString().ToLower());
            }
            if (DigitalHighLowSupported == true)
            {
                DigitalHighLowSupported.ToString().ToLower();
                writer.WriteAttributeString("digitalhighlow", DigitalHighLowSupported.ToString().ToLower());
            }
            // This name and the next are spelled exactly as LoadFromXML looks them up: a capital P
            // here and a lower-case p on the next.
            if (PhotocellFollowModeSupported == true)
            {
                writer.WriteAttributeString("PhotocellFollowModeSupported", "true");
            }
            if (PhotocellDualZoneOffsetSupported == true)
            {
                writer.WriteAttributeString("photocellDualZoneOffsetSupported", "true");
            }
            if (ColorSupported == true)
            {
                writer.WriteAttributeString("color", "true");
            }
            if (PanSupported == true)
            {
                writer.WriteAttributeString("pan", "true");
            }
            if (TiltSupported == true)
            {
                writer.WriteAttributeString("tilt", "true");
            }
            if (ColorTempSupported == true)
            {
                writer.WriteAttributeString("cct", "true");
            }
            if (DeltaUVSupported == true)
            {
                writer.WriteAttributeString("deltauv", "true");
            }
            if (FocusSupported == true)
            {
                writer.WriteAttributeString("focus", "true");
            }
            if (ZoomSupported == true)
            {
                writer.WriteAttributeString("zoom", "true");
            }
            if (WhiteSupported == true)
            {
                writer.WriteAttributeString("white", "true");
            }
            if (AmberSupported == true)
            {
                writer.WriteAttributeString("amber", "true");
            }
            if (CoolSupported == true)
            {
                writer.WriteAttributeString("cool", "true");
            }
            if (NeutralSupported == true)
            {
                writer.WriteAttributeString("neutral", "true");
            }
            if (HSLSupported == true)
            {
                writer.WriteAttributeString("hsl", "true");
            }
            if (WarmSupported == true)
            {
                writer.WriteAttributeString("warm", "true");
            }
            if (DimmingRateSupported == true)
            {
                writer.WriteAttributeString("dimmingRate", "true");
            }
            if (IntensitySupported == true)
            {
                writer.WriteAttributeString("intensity", "true");
            }
            if (ShadeSupported == true)
            {
                writer.WriteAttributeString("shade", "true");
            }
            if (VirtualIntensitySupported == true)
            {
                writer.WriteAttributeString("virtualintensity", "true");
            }
            if (RGBSupported == true)
            {
                writer.WriteAttributeString("rgb", "true");
            }
            if (CMYSupported == true)
            {
                writer.WriteAttributeString("cmy", "true");
            }
            if (HueSupported == true)
            {
                writer.WriteAttributeString("hue", "true");
            }

            // Each range is written as four attributes named after the range, DisplayHigh,
            // DisplayLow, DMXHigh and DMXLow; LoadFromXML needs all four before it reads any of
            // them.
            if (this.IntensityRange != null)
            {
                writer.WriteAttributeString("IntensityDisplayHigh", this.IntensityRange.DisplayHigh.ToString());
                writer.WriteAttributeString("IntensityDisplayLow", this.IntensityRange.DisplayLow.ToString());
                writer.WriteAttributeString("IntensityDMXHigh", this.IntensityRange.DMXHigh.ToString());
                writer.WriteAttributeString("IntensityDMXLow", this.IntensityRange.DMXLow.ToString());
            }


            if (this.ColorTempRange != null)
            {
                writer.WriteAttributeString("ColorTempDisplayHigh", this.ColorTempRange.DisplayHigh.ToString());
                writer.WriteAttributeString("ColorTempDisplayLow", this.ColorTempRange.DisplayLow.ToString());
                writer.WriteAttributeString("ColorTempDMXHigh", this.ColorTempRange.DMXHigh.ToString());
                writer.WriteAttributeString("ColorTempDMXLow", this.ColorTempRange.DMXLow.ToString());
            }

            // The delta UV display ends are written as stored, so a value clamped on load is
            // written back clamped; a file's 150 comes back as 100.
            if (this.DeltaUVRange != null)
            {
                writer.WriteAttributeString("DeltaUVDisplayHigh", this.DeltaUVRange.DisplayHigh.ToString());
                writer.WriteAttributeString("DeltaUVDisplayLow", this.DeltaUVRange.DisplayLow.ToString());
                writer.WriteAttributeString("DeltaUVDMXHigh", this.DeltaUVRange.DMXHigh.ToString());
                writer.WriteAttributeString("DeltaUVDMXLow", this.DeltaUVRange.DMXLow.ToString());
            }

            if (this.PanRange != null)
            {
                writer.WriteAttributeString("PanDisplayHigh", this.PanRange.DisplayHigh.ToString());
                writer.WriteAttributeString("PanDisplayLow", this.PanRange.DisplayLow.ToString());
                writer.WriteAttributeString("PanDMXHigh", this.PanRange.DMXHigh.ToString());
                writer.WriteAttributeString("PanDMXLow", this.PanRange.DMXLow.ToString());
            }

            if (this.TiltRange != null)
            {
                writer.WriteAttributeString("TiltDisplayHigh", this.TiltRange.DisplayHigh.ToString());
                writer.WriteAttributeString("TiltDisplayLow", this.TiltRange.DisplayLow.ToString());
                writer.WriteAttributeString("TiltDMXHigh", this.TiltRange.DMXHigh.ToString());
                writer.WriteAttributeString("TiltDMXLow", this.TiltRange.DMXLow.ToString());
            }

            if (this.ZoomRange != null)
            {
                writer.WriteAttributeString("ZoomDisplayHigh", this.ZoomRange.DisplayHigh.ToString());
                writer.WriteAttributeString("ZoomDisplayLow", this.ZoomRange.DisplayLow.ToString());
                writer.WriteAttributeString("ZoomDMXHigh", this.ZoomRange.DMXHigh.ToString());
                writer.WriteAttributeString("ZoomDMXLow", this.ZoomRange.DMXLow.ToString());
            }

            if (this.FocusRange != null)
            {
                writer.WriteAttributeString("FocusDisplayHigh", this.FocusRange.DisplayHigh.ToString());
                writer.WriteAttributeString("FocusDisplayLow", this.FocusRange.DisplayLow.ToString());
                writer.WriteAttributeString("FocusDMXHigh", this.FocusRange.DMXHigh.ToString());
                writer.WriteAttributeString("FocusDMXLow", this.FocusRange.DMXLow.ToString());
            }
        }

        /// <summary>
        /// Each capability has one bit, a distinct power of two, so flags combine with | and are
        /// tested with &amp;. This packed form is what GetBinaryAttributeFlags produces and
        /// ParseBinaryAttributeFlags reads.
        /// </summary>
        public enum BinaryAttributeFlags : int
        {
            None = 0,
            Intensity = 1,
            ColorTemp = 2,
            DeltaUV = 4,
            Pan = 8,
            Tilt = 0x10,
            Zoom = 0x20,
            Focus = 0x40,
            Color = 0x80,
            Shade = 0x100,
            VitualIntensity = 0x200,
            RGB = 0x400,
            CMY = 0x800,
            Hue = 0x1000,
            HSL = 0x2000,
            NeutralSlot = 0x4000,
        };

        /// <summary>
        /// Sets a bit for each of 13 capability flags and returns the mask as a uint.
        /// IntensitySupported and PanSupported give 1 | 8 = 9, and Color with RGB gives 0x80 |
        /// 0x400 = 0x480. Ranges, OutputType and the other flags are not packed, so a round trip
        /// through ParseBinaryAttributeFlags drops them.
        /// </summary>
        public uint GetBinaryAttributeFlags()
        {
            // The mask starts from None (0), so with no supported flag the result is 0.
            BinaryAttributeFlags flags = BinaryAttributeFlags.None;
            if (IntensitySupported) flags = flags | BinaryAttributeFlags.Intensity;
            if (ShadeSupported) flags = flags | BinaryAttributeFlags.Shade;
            if (ColorTempSupported) flags = flags | BinaryAttributeFlags.ColorTemp;
            if (DeltaUVSupported) flags = flags | BinaryAttributeFlags.DeltaUV;
            if (PanSupported) flags = flags | BinaryAttributeFlags.Pan;
            if (TiltSupported) flags = flags | BinaryAttributeFlags.Tilt;
            if (ZoomSupported) flags = flags | BinaryAttributeFlags.Zoom;
            if (FocusSupported) flags = flags | BinaryAttributeFlags.Focus;
            if (ColorSupported) flags = flags | BinaryAttributeFlags.Color;
            if (VirtualIntensitySupported) flags = flags | BinaryAttributeFlags.VitualIntensity;
            if (RGBSupported) flags = flags | BinaryAttributeFlags.RGB;
            if (CMYSupported) flags = flags | BinaryAttributeFlags.CMY;
            if (HueSupported) flags = flags | BinaryAttributeFlags.Hue;
            // The enum is int-based; the cast to uint keeps the same bits, which fit because the
            // highest bit set here is 0x1000.
            return (uint)flags;
        }
        /// <summary>
        /// Resets first, so every capability not in the mask ends false and every range ends null.
        /// A mask of 0x401 leaves only IntensitySupported and RGBSupported true, and bits outside
        /// the 13 it tests are ignored.
        /// </summary>
        public void ParseBinaryAttributeFlags(uint flag)
        {
            ResetOutputAbility();
            // Each test masks one bit, so bits given together, such as 0x0A (ColorTemp | Pan),
            // each set their own flag independently.
            if ((flag & (uint)BinaryAttributeFlags.Intensity) != 0) IntensitySupported = true;
            if ((flag & (uint)BinaryAttributeFlags.Shade) != 0) ShadeSupported = true;
            if ((flag & (uint)BinaryAttributeFlags.VitualIntensity) != 0) VirtualIntensitySupported = true; ;
            if ((flag & (uint)BinaryAttributeFlags.Color) != 0) ColorSupported = true;
            if ((flag & (uint)BinaryAttributeFlags.RGB) != 0) RGBSupported = true;
            if ((flag & (uint)BinaryAttributeFlags.CMY) != 0) CMYSupported = true;
            if ((flag & (uint)BinaryAttributeFlags.Hue) != 0) HueSupported = true;
            if ((flag & (uint)BinaryAttributeFlags.ColorTemp) != 0) ColorTempSupported = true;
            if ((flag & (uint)BinaryAttributeFlags.DeltaUV) != 0) DeltaUVSupported = true;
            if ((flag & (uint)BinaryAttributeFlags.Pan) != 0) PanSupported = true;
            if ((flag & (uint)BinaryAttributeFlags.Tilt) != 0) TiltSupported = true;
            if ((flag & (uint)BinaryAttributeFlags.Zoom) != 0) ZoomSupported = true;
            if ((flag & (uint)BinaryAttributeFlags.Focus) != 0) FocusSupported = true;
        }
        #endregion
    }
}
