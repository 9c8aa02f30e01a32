using PC_Config_Software.Utility;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml;

namespace PC_Config_Software.Scene
{
    /// <summary>
    /// Implementation class for ChannelAttributes.
    /// </summary>
    public class ChannelAttributeModel  : INotifyPropertyChanged, IComparable<ChannelAttributeModel>
    {
        #region consts
        public const string XmlNodeName = "ChannelAttributeModel";
        #endregion
        #region Events
        /// <summary>
        /// Event for property changed.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region consts
        public const int IntensityMultiplier = 1000;
        public const int ShadeMultiplier = 1;
        public const int DeltaUVMultiplier = 100000;
        public const int PanMultiplier = 50;
        public const int TiltMultiplier = 100;
        public const int ZoomMultiplier = 100;
        public const int FocusMultiplier = 100;
        public const int ColorTempMultiplier = 1; // use whole color temp numbers.
        #endregion
        #region Properties
        /// <summary>
        /// Gets or sets the Channel this attribute is for.
        /// </summary>
        public byte ChannelNumber
        {
            get => channelNumber;
            set
            {
                if (channelNumber != value)
                {
                    channelNumber = value;
                    NotifyPropertyChanged(nameof(ChannelNumber));
                }
            }
        }

        /// <summary>
        /// Gets or sets the color associated with this channel.
        /// </summary>
        public Color MyColor
        {
            get => color;
            set
            {
                if (color != value)
                {
                    color = value;
                    NotifyPropertyChanged(nameof(MyColor));
                    // Raised under both names, so bindings on either MyColor or Color refresh.
                    NotifyPropertyChanged("Color");
                }
            }
        }

        /// <summary>
        /// Gets or sets the intensity level of this channel.
        /// </summary>
        public int Intensity
        {
            get => intensity;
            set
            {
                if (intensity != value)
                {
                    intensity = value;
                    NotifyPropertyChanged(nameof(Intensity));
                }
            }
        }

        /// <summary>
        /// Gets or sets the shade level of this channel.
        /// </summary>
        public int Shade
        {
            get => shade;
            set
            {
                if (shade != value)
                {
                    shade = value;
                    NotifyPropertyChanged(nameof(Shade));
                }
            }
        }

        /// <summary>
        /// Gets or sets the pan level of this channel.
        /// </summary>
        public int Pan
        {
            get => pan;
            set
            {
                if (pan != value)
                {
                    pan = value;
                    NotifyPropertyChanged(nameof(Pan));
                }
            }
        }

        /// <summary>
        /// Gets or sets the tilt level of this channel.
        /// </summary>
        public int Tilt
        {
            get => tilt;
            set
            {
                if (tilt != value)
                {
                    tilt = value;
                    NotifyPropertyChanged(nameof(Tilt));
                }
            }
        }

        /// <summary>
        /// Gets or sets the zoom level of this channel.
        /// </summary>
        public int Zoom
        {
            get => zoom;
            set
            {
                if (zoom != value)
                {
                    zoom = value;
                    NotifyPropertyChanged(nameof(Zoom));
                }
            }
        }

        /// <summary>
        /// Gets or sets the focus level of this channel.
        /// </summary>
        public int Focus
        {
            get => focus;
            set
            {
                if (focus != value)
                {
                    focus = value;
                    NotifyPropertyChanged(nameof(Focus));
                }
            }
        }

        /// <summary>
        /// Gets or sets the color temperature level of this channel.
        /// </summary>
        public int ColorTemp
        {
            get => colorTemp;
            set
            {
                if (colorTemp != value)
                {
                    colorTemp = value;
                    NotifyPropertyChanged(nameof(ColorTemp));
                }
            }
        }

        /// <summary>
        /// Gets or sets the delta UV level of this channel.
        /// </summary>
        public int DeltaUV
        {
            get => deltaUV;
            set
            {
                if (deltaUV != value)
                {
                    deltaUV = value;
                    NotifyPropertyChanged(nameof(DeltaUV));
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this channel is included in this scene.
        /// </summary>
        public bool Include
        {
            get => include;
            set
            {
                if (include != value)
                {
                    include = value;
                    NotifyPropertyChanged(nameof(Include));
                }
            }
        }
        #endregion
        #region Constructors
        public ChannelAttributeModel()
        {
        }

        internal ChannelAttributeModel(byte channelNumber,
            FrescoFileUtilities.FirmwareSceneChannelAttributeStruct firmwareSceneChannelAttributeStruct) : this()
        {
            ChannelNumber = channelNumber;
            ColorTemp = firmwareSceneChannelAttributeStruct.ColorTemp;
            DeltaUV = firmwareSceneChannelAttributeStruct.DeltaUV;
            Focus = firmwareSceneChannelAttributeStruct.Focus;
            // Any non-zero firmware value counts as included.
            if (firmwareSceneChannelAttributeStruct.Included == 0)
            {
                Include = false;
            }
            else
            {
                Include = true;
            }

            Intensity = firmwareSceneChannelAttributeStruct.Intensity;
            Shade = firmwareSceneChannelAttributeStruct.Shade;
            // Each component is divided by 256, e.g. 65535 becomes 255. Color.FromArgb throws if
            // any result is above 255.
            MyColor = Color.FromArgb(255,
                firmwareSceneChannelAttributeStruct.Red / 256,
                firmwareSceneChannelAttributeStruct.Green / 256,
                firmwareSceneChannelAttributeStruct.Blue / 256);

            Pan = firmwareSceneChannelAttributeStruct.Pan;
            Tilt = firmwareSceneChannelAttributeStruct.Tilt;
            Zoom = firmwareSceneChannelAttributeStruct.Zoom;
        }

        #endregion
        #region Utility Methods
        public bool IsEqual(object value)
        {
            if (value == null)
            {
                return false;
            }

            if (value.GetType() != GetType())
            {
                return false;
            }

            ChannelAttributeModel testObj = (ChannelAttributeModel)value;

            // Include is not part of the comparison.
            if (ChannelNumber == testObj.ChannelNumber &&
                MyColor == testObj.MyColor &&
                Intensity == testObj.Intensity &&
                Shade == testObj.Shade &&
                Pan == testObj.Pan &&
                Tilt == testObj.Tilt &&
                Zoom == testObj.Zoom &&
                Focus == testObj.Focus &&
                ColorTemp == testObj.ColorTemp &&
                DeltaUV == testObj.DeltaUV)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This method is responsible for raising the event for property changed.
        /// </summary>
        /// <param name="propertyName">Name of property changed.</param>
        protected void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        
        #region Xml implementation

        /// <summary>
        /// Simple Implementation of saving to an xml.
        /// </summary>
        /// <param name="writer">XmlWriter stream to write to.</param>
        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNodeName);
            
            if(! MyColor.Equals(Color.Empty))
                writer.WriteAttributeString("Color", $"{System.Drawing.ColorTranslator.ToHtml(MyColor)}");
            // -1 leaves the attribute out of the file. On load, a missing attribute keeps the field
            // default, so a saved -1 intensity comes back as 100000. DeltaUV is always written,
            // because its whole range -100 to 100 is valid. An empty colour comes back as White.
            if (Intensity != -1)
                writer.WriteAttributeString("Intensity", Intensity.ToString());
            if (Shade != -1)
                writer.WriteAttributeString("Shade", Shade.ToString());
            if (Pan != -1)
                writer.WriteAttributeString("Pan", Pan.ToString());
            if (Tilt != -1)
                writer.WriteAttributeString("Tilt", Tilt.ToString());
            if (Zoom != -1)
                writer.WriteAttributeString("Zoom", Zoom.ToString());
            if (Focus != -1)
                writer.WriteAttributeString("Focus", Focus.ToString());
            if (ColorTemp != -1)
                writer.WriteAttributeString("ColorTemp", ColorTemp.ToString());
            writer.WriteAttributeString("DeltaUV", DeltaUV.ToString());
            // Written as "True" or "False"; Convert.ToBoolean reads these back case-insensitively.
            writer.WriteAttributeString("Include", Include.ToString());
            writer.WriteAttributeString("ChannelNumber", ChannelNumber.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Simple Implementation of loading from an xml.
        /// </summary>
        /// <param name="xmlNode">XmlNode to load from.</param>
        /// <returns>status indicating if the load was successful.</returns>
        public bool LoadFromXml(XmlNode xmlNode)
        {
                // Only attributes present in the node are applied; every other field keeps its
                // current value.
                if (xmlNode.Attributes?["Color"] != null)
                    MyColor = System.Drawing.ColorTranslator.FromHtml(xmlNode.Attributes["Color"].Value);
                if (xmlNode.Attributes?["Intensity"] != null)
                    Intensity = Convert.ToInt32(xmlNode.Attributes["Intensity"].Value);
                if (xmlNode.Attributes?["Shade"] != null)
                    Shade = Convert.ToInt32(xmlNode.Attributes["Shade"].Value);
                if (xmlNode.Attributes?["Pan"] != null)
                    Pan = Convert.ToInt32(xmlNode.Attributes["Pan"].Value);
                if (xmlNode.Attributes?["Tilt"] != null)
                    Tilt = Convert.ToInt32(xmlNode.Attributes["Tilt"].Value);
                if (xmlNode.Attributes?["Zoom"] != null)
                    Zoom = Convert.ToInt32(xmlNode.Attributes["Zoom"].Value);
                if (xmlNode.Attributes?["Focus"] != null)
                    Focus = Convert.ToInt32(xmlNode.Attributes["Focus"].Value);
                if (xmlNode.Attributes?["ColorTemp"] != null)
                    ColorTemp = Convert.ToInt32(xmlNode.Attributes["ColorTemp"].Value);
                if (xmlNode.Attributes?["DeltaUV"] != null)
                {
                    // Clamped to -100..100, e.g. 150 loads as 100.
                    int uv = Convert.ToInt32(xmlNode.Attributes["DeltaUV"].Value);
                    uv = uv > 100 ? 100 : uv;
                    uv = uv < -100 ? -100 : uv;
                    DeltaUV = uv;
                }
                if (xmlNode.Attributes?["Include"] != null)
                    Include = Convert.ToBoolean(xmlNode.Attributes["Include"].Value);
                // Convert.ToByte throws for values above 255.
                if (xmlNode.Attributes?["ChannelNumber"] != null)
                    ChannelNumber = Convert.ToByte(xmlNode.Attributes["ChannelNumber"].Value);
            return true;
        }
        #endregion
        #region IComparable
        /// <summary>
        /// Orders by ChannelNumber so the sorted collection keeps channels in number order. A null
        /// other sorts before this one.
        /// </summary>
        public int CompareTo(ChannelAttributeModel other)
        {
            if (other == null) return 1;
            return ChannelNumber.CompareTo(other.ChannelNumber);
        }
        #endregion
        #region privates
        private int shade;
        private byte channelNumber;
        private Color color = Color.White;
        /// <summary>
        /// Stored values are scaled by the multipliers: intensity 100 * 1000 = 100000, pan 50 * 50
        /// = 2500, and tilt, zoom and focus 50 * 100 = 5000 each.
        /// </summary>
        private int intensity = 100* IntensityMultiplier;
        private int pan = 50 * PanMultiplier;
        private int tilt = 50 * TiltMultiplier;
        private int zoom = 50 * ZoomMultiplier;
        private int focus = 50 * FocusMultiplier;
        private int colorTemp = 3400;
        private int deltaUV = 50; 
        private bool include = true;
        #endregion
    }
}
